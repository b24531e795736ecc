/*
 * Popup shown when time attack is reached. Opening fills in the current game time and syncs the
 * toggle with the player's reset option. Restart raises a level-failed event; Continue only closes
 * the popup.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using FENRANO.EventsService;

public class TimeAttackPopup : Menu<TimeAttackPopup>
{
    [SerializeField]
    Text timeValue;
    [SerializeField]
    Toggle timeAttackToggle;

    public bool ResetOnTimeAttack
    {
        get { return  DataCenter.PlayerData.resetOnTimeAttack; }
        set
        {
            DataCenter.PlayerData.resetOnTimeAttack = value;
        }
    }

    public override IEnumerator OpenSequence()
    {
        // Values are filled in before the base open animation starts, so the popup never shows
        // stale text.
        timeValue.text = DataCenter.TimeAttackString(DataCenter.GameData.gameTime);
        timeAttackToggle.isOn = ResetOnTimeAttack;
        return base.OpenSequence();
    }

    public void Restart()
    {
        EventDispatcher.Raise(new LevelFailedEvent());
        Menu<TimeAttackPopup>.Close();
    }
    public void Continue()
    {
        Menu<TimeAttackPopup>.Close();
    }
}
