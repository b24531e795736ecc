using System;
using System.Diagnostics;
using System.IO;
using System.Linq;

/// <summary>
/// Starts the example's scene in its own process, types the commands and returns what it printed.
/// </summary>
public static class Game
{
    /// <summary>
    /// A board whose move from column 3 to 2 clears a chain of two, and whose D run clears alone.
    /// </summary>
    public static readonly string[] Chain = { "B......", "BB....D", "AA.ADDC", "CDCDCDC", "DCDCDCD", "CDCDCDC" };

    /// <summary>
    /// A full board of alternating colours: every move ends the game.
    /// </summary>
    public static readonly string[] Full = Enumerable.Range(0, 13).Select(r => string.Concat(Enumerable.Range(0, 7).Select(x => (x + r) % 2 == 0 ? 'A' : 'B'))).ToArray();

    /// <summary>
    /// From a first start to a game on level 1's seed.
    /// </summary>
    public static readonly string[] Level1 = { "wait 2", "click TutorialTap", "click EndTutorialYes", "levels", "click SelectLevel 1", "click RestartLevel" };

    public static string NewPrefs()
    {
        return Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".prefs.json");
    }

    /// <summary>
    /// Commands that start with -- are the example's own options, such as --screen 1080x2340.
    /// </summary>
    public static string Play(string prefs, params string[] commands)
    {
        ProcessStartInfo start = new ProcessStartInfo("dotnet")
        {
            RedirectStandardInput = true,
            RedirectStandardOutput = true,
        };
        start.ArgumentList.Add(Path.Combine(AppContext.BaseDirectory, "example.dll"));
        start.ArgumentList.Add("--prefs");
        start.ArgumentList.Add(prefs);
        foreach (string option in commands.Where(c => c.StartsWith("--")))
        {
            start.ArgumentList.Add(option.Split(' ')[0]);
            start.ArgumentList.Add(option.Split(' ')[1]);
        }
        using Process process = Process.Start(start);
        process.StandardInput.Write(string.Join("\n", commands.Where(c => !c.StartsWith("--"))) + "\n");
        process.StandardInput.Close();
        string output = process.StandardOutput.ReadToEnd();
        process.WaitForExit();
        return output;
    }

    /// <summary>
    /// What the screen showed last: the print after the last command.
    /// </summary>
    public static string LastScreen(string output)
    {
        return output.Substring(output.LastIndexOf("--- "));
    }

    /// <summary>
    /// The board rows of a screen, top row first, without the line above the preview rows.
    /// </summary>
    public static string Board(string screen)
    {
        return string.Join("\n", screen.Split('\n').Where(l => l.StartsWith("|")));
    }

    /// <summary>
    /// What the game stored under a key in the prefs file.
    /// </summary>
    public static string Pref(string prefs, string key)
    {
        return System.Text.Json.JsonDocument.Parse(File.ReadAllText(prefs)).RootElement.GetProperty(key).GetString();
    }

    /// <summary>
    /// A prefs file with a returning player and a game in slot 0 whose board has these rows, top
    /// row first and row 0 last, letters for colours, W for blank and dots for empty cells.
    /// </summary>
    public static string SavedGame(string[] rows, int lineNumber, Action<GameData> change = null, Action<PlayerData> player = null)
    {
        DataCenter.LoadStaticData();
        GameData game = new GameData { seed = 1, lineNumber = lineNumber };
        for (int r = 0; r < rows.Length; r++)
        {
            for (int x = 0; x < rows[r].Length; x++)
            {
                if (rows[r][x] != '.') game.grid[x, rows.Length - 1 - r] = new Tile("ABCDW".IndexOf(rows[r][x]), x, rows.Length - 1 - r);
            }
        }
        change?.Invoke(game);
        PlayerData playerData = new PlayerData { isNewPlayer = false };
        player?.Invoke(playerData);
        string prefs = NewPrefs();
        File.WriteAllText(prefs, System.Text.Json.JsonSerializer.Serialize(new System.Collections.Generic.Dictionary<string, string>
        {
            ["PlayerData"] = UnityEngine.JsonUtility.ToJson(playerData),
            ["GameData_0"] = UnityEngine.JsonUtility.ToJson(game),
        }));
        return prefs;
    }

    /// <summary>
    /// What each command printed, sounds included; the start's is first.
    /// </summary>
    public static string[] Parts(string output)
    {
        return output.Split("\n> ");
    }

    public static string[] Screens(string output)
    {
        return Parts(output).Select(LastScreen).ToArray();
    }
}
