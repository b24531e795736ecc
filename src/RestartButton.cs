using FENRANO.EventsService;
using UnityEngine;
using UnityEngine.UI;

public class RestartButton : MonoBehaviour
{
    [SerializeField] private IconFlash iconFlash;

    private void Awake()
    {
        // Game over starts the sweep; undo starting or the level failing stops it and parks the
        // flash off-mask.
        EventDispatcher.RegisterEventHandler<GameOverEvent>(evt =>
        {
            iconFlash.Flash();
        });
        
        EventDispatcher.RegisterEventHandler<UndoStartEvent>(evt =>
        {
            iconFlash.Stop();
        });
        
        EventDispatcher.RegisterEventHandler<LevelFailedEvent>(evt =>
        {
            iconFlash.Stop();
        });
    }
    
    public void Use()
    {
        // Only raises the event; this button performs no restart itself.
        EventDispatcher.Raise(new PressRestartButtonEvent());
    }
}
