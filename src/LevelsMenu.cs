/*
 * Lists five levels in a frame and tracks the selected one. Show opens the menu and adds items for
 * levels 1 to 5, selecting the one whose number equals the current game's seed. AddItem places
 * each item under the list zone and wires its selection event to SetSelectedItem. RestartLevel
 * starts a new game for the selected level and closes the menu.
 */
using System.Collections.Generic;
using UnityEngine;

public class LevelsMenu : Menu<LevelsMenu>
{
    public LevelItem levelItemPrefab;

    public GameObject levelListZone;

    List<LevelItem> levelItemList;

    public LevelItem currentSelectedLevel;

    public static void Show()
    {
        Frame.Show("REACH infinity", "Levels");

        Menu<LevelsMenu>.Open();

        // A fresh list is assigned on every Show, while items from earlier calls stay under the
        // list zone.
        Menu<LevelsMenu>.Instance.levelItemList = new List<LevelItem>();
        for (int i = 0; i < 5; i++)
        {
            if (DataCenter.GameData != null && DataCenter.GameData.seed == i + 1)
            {
                Menu<LevelsMenu>.Instance.SetSelectedItem(AddItem(i + 1, 4242, 2));
            }
            else
            {
                // Unselected items get i times 4242 and stars cycling 1, 2, 3; level 3 (i = 2)
                // gets 8484 and 3 stars.
                AddItem(i + 1, i * 4242, (i % 3) + 1);
            }
        }
    }

    public static LevelItem AddItem(int level, int score, int stars)
    {
        var item = Instantiate(Menu<LevelsMenu>.Instance.levelItemPrefab);
        item.SetLevelItem(level, score, stars);
        item.transform.SetParent(Menu<LevelsMenu>.Instance.levelListZone.transform, false);
        item.OnItemSelected += Menu<LevelsMenu>.Instance.SetSelectedItem;
        return item;
    }

    public void SetSelectedItem(LevelItem item)
    {
        // The previous item is cleared first, so at most one item shows as selected.
        if (currentSelectedLevel != null)
            currentSelectedLevel.SetSelected(false);

        currentSelectedLevel = item;
        currentSelectedLevel.SetSelected(true);
    }

    public void RestartLevel()
    {
        // Needs a selection; currentSelectedLevel stays null if no level matched the seed and none
        // was tapped.
        DataCenter.NewGameData(currentSelectedLevel.levelID, 0);
        Menu<LevelsMenu>.Close();
    }

}
