using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Text;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// Does the engine's part: loads the main scene, runs frames in game time, turns typed commands
/// into touches and clicks, and prints what the screen shows after each one.
/// </summary>
public static class Program
{
    static ColumnInput pressed;

    public static void Main(string[] args)
    {
        CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;
        for (int i = 0; i + 1 < args.Length; i += 2)
        {
            if (args[i] == "--screen")
            {
                string[] size = args[i + 1].Split('x');
                Screen.width = int.Parse(size[0]);
                Screen.height = int.Parse(size[1]);
            }
            else if (args[i] == "--prefs")
            {
                PlayerPrefs.FilePath = args[i + 1];
            }
        }

        foreach (string board in Scene.BoardScenes)
        {
            Engine.RegisterScene("Scenes/Boards/" + board, Scene.BuildBoard);
        }
        Engine.Load(Scene.BuildMain);
        foreach (MethodInfo method in typeof(BoardController).Assembly.GetTypes().SelectMany(t => t.GetMethods(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic)))
        {
            if (method.IsDefined(typeof(RuntimeInitializeOnLoadMethodAttribute))) method.Invoke(null, null);
        }

        RunUntilIdle();
        string line;
        while ((line = Console.ReadLine()) != null)
        {
            Console.WriteLine("> " + line);
            try
            {
                if (!Command(line.Split(' ', StringSplitOptions.RemoveEmptyEntries))) return;
            }
            catch (Exception e)
            {
                // As the engine's event system, log what a touch, click or command throws and go on.
                Debug.LogError(e.GetType().Name + ": " + e.Message);
            }
            RunUntilIdle();
        }
        Command(new[] { "quit" });
    }

    static bool Command(string[] words)
    {
        switch (words.FirstOrDefault())
        {
            case null:
                break;
            case "press":
                Touch(Column(words[1]), c => { pressed = c; c.OnPointerDown(new PointerEventData()); });
                break;
            case "enter":
                Touch(Column(words[1]), c => c.OnPointerEnter(new PointerEventData()));
                break;
            case "release":
                Touch(pressed, c => c.OnPointerUp(new PointerEventData()));
                break;
            case "drag":
                int from = int.Parse(words[1]), to = int.Parse(words[2]);
                Command(new[] { "press", words[1] });
                for (int c = from; c != to; c += Math.Sign(to - from))
                {
                    Frames(3);
                    Command(new[] { "enter", (c + Math.Sign(to - from)).ToString() });
                }
                Frames(3);
                Command(new[] { "release" });
                break;
            case "click":
                Click(words[1], words.Length > 2 ? int.Parse(words[2]) : 1);
                break;
            case "back":
                Input.PressKey(KeyCode.Escape);
                break;
            case "wait":
                Frames((int)Math.Round(float.Parse(words[1]) * Rate));
                break;
            case "pause":
            case "resume":
                Engine.SendToAll("OnApplicationPause", words[0] == "pause");
                break;
            case "levels":
                LevelsMenu.Show();
                break;
            case "quit":
                Engine.SendToAll("OnApplicationQuit");
                return false;
            case "kill":
                return false;
            default:
                Console.WriteLine("unknown command: " + string.Join(' ', words));
                break;
        }
        return true;
    }

    static int Rate
    {
        get { return Application.targetFrameRate > 0 ? Application.targetFrameRate : 60; }
    }

    static void Frames(int count)
    {
        for (int i = 0; i < count; i++) Engine.Step();
    }

    /// <summary>
    /// Runs frames until the board stops executing a turn or shows the game over, at least a second
    /// (a new board rises in that time) and at most a minute, then prints the screen.
    /// </summary>
    static void RunUntilIdle()
    {
        Frames(Rate);
        BoardController board = BoardController.Instance;
        for (int i = 0; i < 60 * Rate && board != null && board.IsExecutingCommands && !(board.IsGameOver && OpenMenus.OfType<GameOverPopup>().Any()); i++)
        {
            Engine.Step();
        }
        Console.Write(Screenshot());
    }

    static ColumnInput Column(string number)
    {
        return Engine.Objects.SelectMany(g => g.GetComponents<ColumnInput>()).FirstOrDefault(c => c.ColNumber == int.Parse(number));
    }

    /// <summary>
    /// Touches reach the columns only through an enabled raycaster.
    /// </summary>
    static void Touch(ColumnInput column, Action<ColumnInput> deliver)
    {
        GraphicRaycaster raycaster = Engine.Objects.SelectMany(g => g.GetComponents<GraphicRaycaster>()).FirstOrDefault();
        if (column != null && raycaster != null && raycaster.enabled && raycaster.gameObject.activeInHierarchy)
        {
            deliver(column);
        }
        else
        {
            Console.WriteLine("touch not delivered");
        }
    }

    static void Click(string name, int index)
    {
        Selectable target = Engine.Objects.Where(g => g.name == name && g.activeInHierarchy && OnScreen(g))
            .SelectMany(g => g.GetComponents<Selectable>()).Where(s => s.interactable && s.enabled).Skip(index - 1).FirstOrDefault();
        if (target is Button button) button.onClick.Invoke();
        else if (target is Toggle toggle) toggle.isOn = !toggle.isOn;
        else Console.WriteLine("nothing to click: " + name);
    }

    static List<Menu> OpenMenus
    {
        get
        {
            if (MenuManager.Instance == null) return new List<Menu>();
            return new List<Menu>((List<Menu>)typeof(MenuManager).GetField("openMenus", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(MenuManager.Instance));
        }
    }

    /// <summary>
    /// Parts of a menu are on screen only while the menu is open.
    /// </summary>
    static bool OnScreen(GameObject go)
    {
        Menu menu = go.GetComponentInParent<Menu>();
        return menu == null || OpenMenus.Contains(menu);
    }

    static string Screenshot()
    {
        StringBuilder screen = new StringBuilder();
        screen.AppendFormat("--- {0:F1}s\n", Time.time);
        BoardController board = BoardController.Instance;
        if (board != null && DataCenter.StaticData != null && DataCenter.GameData != null)
        {
            int width = DataCenter.StaticData.BoardWidth, height = DataCenter.StaticData.BoardTotalHeight;
            char[,] cells = new char[width, height];
            List<char>[] lifted = Enumerable.Range(0, width).Select(_ => new List<char>()).ToArray();
            foreach (TilePrefab tile in board.gridGameObject.GetComponentsInChildren<TilePrefab>())
            {
                int x = Mathf.RoundToInt(tile.transform.localPosition.x), y = Mathf.RoundToInt(tile.transform.localPosition.y);
                char c = "ABCDW"[tile.Tile.type];
                c = tile.State == TilePrefabState.Blank ? '#' : tile.State == TilePrefabState.Pointer ? '*' : tile.State == TilePrefabState.Marker ? char.ToLower(c) : c;
                if (x < 0 || x >= width || y < 0) continue;
                if (y >= height) lifted[x].Add(c);
                else cells[x, y] = c;
            }
            for (int row = lifted.Max(l => l.Count) - 1; row >= 0; row--)
            {
                screen.Append(' ').Append(string.Concat(lifted.Select(l => row < l.Count ? l[row] : ' '))).Append('\n');
            }
            for (int y = height - 1; y >= 0; y--)
            {
                if (y == DataCenter.StaticData.BoardPreviewRows - 1) screen.Append('+').Append('-', width).Append("+\n");
                screen.Append('|');
                for (int x = 0; x < width; x++) screen.Append(cells[x, y] == '\0' ? '.' : cells[x, y]);
                screen.Append("|\n");
            }
        }
        foreach (Menu menu in OpenMenus)
        {
            screen.Append('[').Append(menu.GetType().Name).Append(']');
            foreach (Text text in menu.GetComponentsInChildren<Text>().Where(t => t.enabled && t.text.Length > 0))
            {
                screen.AppendFormat(" {0}: {1};", text.name, text.text);
            }
            screen.Append('\n');
        }
        return screen.ToString();
    }
}
