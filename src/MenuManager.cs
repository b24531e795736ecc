using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// Makes menus from the scene's prefabs under itself, runs their open and close sequences, keeps
/// the open ones in order and sends the back key to the last one opened.
/// </summary>
public class MenuManager : MonoBehaviour
{
    public static MenuManager Instance { get; private set; }

    [SerializeField] private Menu[] menuPrefabs;

    private List<Menu> openMenus = new List<Menu>();

    private void Awake()
    {
        Instance = this;
    }

    public void CreateInstance<T>() where T : Menu
    {
        Instantiate(menuPrefabs.OfType<T>().First(), transform);
    }

    public void OpenMenu(Menu instance)
    {
        openMenus.Remove(instance);
        openMenus.Add(instance);
        StartCoroutine(instance.OpenSequence());
    }

    public void CloseMenu(Menu instance)
    {
        openMenus.Remove(instance);
        StartCoroutine(instance.CloseSequence());
    }

    private void Update()
    {
        if (Input.GetKeyDown(KeyCode.Escape) && openMenus.Count > 0)
        {
            openMenus[openMenus.Count - 1].OnBackPressed();
        }
    }
}
