/*
 * Asks the player to confirm a restart. Confirming marks the game as restarting and raises a
 * level-failed event, the same path a finished game takes.
 */
using UnityEngine;
using FENRANO.EventsService;

public class RestartPopup : Menu<RestartPopup>
{
    public void Confirm()
    {
        DataCenter.GameData.IsRestarting = true;
        EventDispatcher.Raise(new LevelFailedEvent());
        Menu<RestartPopup>.Close();
    }
    public void Dismiss()
    {
        Menu<RestartPopup>.Close();
    }
}
