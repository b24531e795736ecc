/*
 * Forwards game events to the statistics in DataCenter.PlayerData. While the tutorial demo runs,
 * it stops counting end-of-turn, level-failed and time-attack events. Those three handlers are
 * built once and kept in fields, so the same instances can be unregistered and registered again on
 * each TutorialEvent. Undo is counted in both cases, and OnDestroy unregisters all five handlers.
 */
using FENRANO.EventsService;

using UnityEngine;

public class StatsController : MonoBehaviour
{
    private IEventHandler<EndOfTurnEvent> endOfTurnEventHandler;
    private IEventHandler<LevelFailedEvent> levelFailedEventHandler;
    private IEventHandler<TimeAttackEvent> timeAttackEventHandler;
    private IEventHandler<TutorialEvent> tutorialEventHandler;
    private IEventHandler<UndoStartEvent> undoStartEventHandler;

    private void Awake()
    {
        tutorialEventHandler = EventDispatcher.RegisterEventHandler<TutorialEvent>(HandleTutorialEvent);
        undoStartEventHandler = EventDispatcher.RegisterEventHandler<UndoStartEvent>(HandleUndoEvent);

        // Built separately rather than through the registering overload, so that
        // HandleTutorialEvent can register these exact objects again.
        endOfTurnEventHandler = new GenericHandler<EndOfTurnEvent>(HandleEndOfTurnEvent);
        levelFailedEventHandler = new GenericHandler<LevelFailedEvent>(HandleLevelFailedEvent);
        timeAttackEventHandler = new GenericHandler<TimeAttackEvent>(HandleTimeAttackEvent);

        EventDispatcher.RegisterEventHandler(endOfTurnEventHandler);
        EventDispatcher.RegisterEventHandler(levelFailedEventHandler);
        EventDispatcher.RegisterEventHandler(timeAttackEventHandler);
    }

    private void OnDestroy()
    {
        EventDispatcher.UnregisterEventHandler(tutorialEventHandler);
        EventDispatcher.UnregisterEventHandler(undoStartEventHandler);
        EventDispatcher.UnregisterEventHandler(endOfTurnEventHandler);
        EventDispatcher.UnregisterEventHandler(levelFailedEventHandler);
        EventDispatcher.UnregisterEventHandler(timeAttackEventHandler);
    }

    private void HandleTutorialEvent(TutorialEvent evt)
    {
        if (evt.running)
        {
            // The demo raises the same gameplay events as a player, so these three are muted while
            // it runs.
            EventDispatcher.UnregisterEventHandler(endOfTurnEventHandler);
            EventDispatcher.UnregisterEventHandler(levelFailedEventHandler);
            EventDispatcher.UnregisterEventHandler(timeAttackEventHandler);
        }
        else
        {
            EventDispatcher.RegisterEventHandler(endOfTurnEventHandler);
            EventDispatcher.RegisterEventHandler(levelFailedEventHandler);
            EventDispatcher.RegisterEventHandler(timeAttackEventHandler);
        }
    }

    private void HandleEndOfTurnEvent(EndOfTurnEvent evt)
    {
        DataCenter.PlayerData.HandleEndOfTurnEvent();
    }

    private void HandleLevelFailedEvent(LevelFailedEvent evt)
    {
        DataCenter.PlayerData.HandleLevelFailedEvent();
    }

    private void HandleTimeAttackEvent(TimeAttackEvent evt)
    {
        DataCenter.PlayerData.HandleTimeAttackEvent();
    }

    private void HandleUndoEvent(UndoStartEvent evt)
    {
        DataCenter.PlayerData.HandleUndoEvent();
    }

    /// <summary>
    /// Only a pause, not a resume, counts, and only while game data exists.
    /// </summary>
    private void OnApplicationPause(bool pause)
    {
        // register an intermission when pausing only
        if (pause && DataCenter.GameData != null)
            DataCenter.GameData.intermissions++;
    }
}
