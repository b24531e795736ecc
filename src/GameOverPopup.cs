/*
 * Popup whose buttons only raise undo and restart press events. While enabled, it closes itself
 * when an undo starts or the level fails.
 */
using UnityEngine;
using FENRANO.EventsService;

public class GameOverPopup : Menu<GameOverPopup>
{
    void OnEnable()
    {
        // Handlers are added on enable and removed on disable, so a hidden popup stops reacting
        // and a reopened one registers again.
        undoStartEventHandler = EventDispatcher.RegisterEventHandler<UndoStartEvent>(
            (evt) => Menu<GameOverPopup>.Close());

        levelFailedEventHandler = EventDispatcher.RegisterEventHandler<LevelFailedEvent>(
            (evt) => Menu<GameOverPopup>.Close());
    }

    void OnDisable()
    {
        EventDispatcher.UnregisterEventHandler(undoStartEventHandler);
        EventDispatcher.UnregisterEventHandler(levelFailedEventHandler);
    }

    public void UseUndo()
    {
        EventDispatcher.Raise(new PressUndoButtonEvent());
    }
    public void UseRestart()
    {
        EventDispatcher.Raise(new PressRestartButtonEvent());
    }


    IEventHandler<UndoStartEvent> undoStartEventHandler;
    IEventHandler<LevelFailedEvent> levelFailedEventHandler;

}
