/*
 * Main menu with tabs that pauses the board while open and unpauses it on close. Opening passes
 * the player's stats to the stats panel and selects the default tab when no tab is active.
 * SelectTab hides the previous tab and shows the new one.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using FENRANO.EventsService;
using UnityEngine.SceneManagement;
using UnityEngine.UI;


public class MainMenu : Menu<MainMenu>
{
    [SerializeField] StatsPanel statsPanel;
    [SerializeField] Toggle defaultToggle;

    GameObject activeTab;

    public override IEnumerator OpenSequence()
    {
        BoardController.Instance.IsPaused = true;
        statsPanel.StatsData = DataCenter.PlayerData.statsData;

        // Only an opening with no active tab picks the default; later openings keep the tab last
        // selected.
        if (activeTab == null)
            SelectDefaultTab();

        return base.OpenSequence();
    }
    public override IEnumerator CloseSequence()
    {
        BoardController.Instance.IsPaused = false;
        return base.CloseSequence();
    }
    public void CloseMenu()
    {
        Menu<MainMenu>.Close();
    }

    public void SelectTab(GameObject tab)
    {
        // Reselecting the active tab returns early, so the tab is not hidden and then shown again.
        if (tab == activeTab) return;

        if (activeTab != null)
            activeTab.SetActive(false);

        activeTab = tab;
        activeTab.SetActive(true);
    }
    public void SelectDefaultTab()
    {
        defaultToggle.isOn = true;
    }
}
