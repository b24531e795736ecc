/*
 * Turns the serialized component on while an undo runs and off when it ends, and plays the undo
 * sound when it starts. Both handlers are registered in Awake and removed in OnDestroy, so the
 * static dispatcher does not call back into a destroyed object.
 */
using FENRANO.EventsService;
using UnityEngine;

public class ActivateOnUndo : MonoBehaviour
{
    [SerializeField]
    private MonoBehaviour component;

	[SerializeField]
	private AudioClip undoSfx;

    private IEventHandler<UndoStartEvent> undoStartEventHandler;
    private IEventHandler<UndoFinishEvent> undoFinishEventHandler;

    void Awake()
    {
        // The returned handler objects are kept because the same objects must be passed to
        // UnregisterEventHandler.
        undoStartEventHandler = EventDispatcher.RegisterEventHandler<UndoStartEvent>(HandleExecuteUndoStartEvent);
        undoFinishEventHandler = EventDispatcher.RegisterEventHandler<UndoFinishEvent>(HandleExecuteUndoFinishEvent);
    }

    void OnDestroy()
    {
        EventDispatcher.UnregisterEventHandler(undoStartEventHandler);
        EventDispatcher.UnregisterEventHandler(undoFinishEventHandler);
    }

    void HandleExecuteUndoStartEvent(UndoStartEvent evt)
    {
        component.enabled = true;
		// This goes through the static SoundManager.instance, so a SoundManager must have woken
		// before an undo starts.
		SoundManager.instance.PlaySingle(undoSfx);

    }

    void HandleExecuteUndoFinishEvent(UndoFinishEvent evt)
    {
        component.enabled = false;
    }
}
