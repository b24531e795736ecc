using FENRANO.EventsService;
using UnityEngine;

/// <summary>
/// Enables the component only between UndoStartEvent and UndoFinishEvent, and plays the undo sound
/// when the undo starts.
/// </summary>
public class ActivateOnUndo : MonoBehaviour
{
    [SerializeField]
    private MonoBehaviour component;

	[SerializeField]
	private AudioClip undoSfx;

    void Awake()
    {
        EventDispatcher.RegisterEventHandler<UndoStartEvent>(HandleExecuteUndoStartEvent);
        EventDispatcher.RegisterEventHandler<UndoFinishEvent>(HandleExecuteUndoFinishEvent);
    }

    void HandleExecuteUndoStartEvent(UndoStartEvent evt)
    {
        component.enabled = true;
		SoundManager.instance.PlaySingle(undoSfx);

    }

    void HandleExecuteUndoFinishEvent(UndoFinishEvent evt)
    {
        component.enabled = false;
    }
}
