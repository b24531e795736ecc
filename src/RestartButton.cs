/*
 * Raises a restart-press event when used and drives an icon flash: game over starts the flash, and
 * an undo start or a level failure stops it. Handlers are registered in Awake and removed in
 * OnDestroy, so the dispatcher keeps none for a destroyed button.
 */
using FENRANO.EventsService;
using UnityEngine;
using UnityEngine.UI;

public class RestartButton : MonoBehaviour
{
    [SerializeField] private IconFlash iconFlash;

    private IEventHandler<GameOverEvent> gameOverEventHandler;
    private IEventHandler<UndoStartEvent> undoStartEventHandler;
    private IEventHandler<LevelFailedEvent> levelFailedEventHandler;

    private void Awake()
    {
        gameOverEventHandler = EventDispatcher.RegisterEventHandler<GameOverEvent>(evt =>
        {
            // The flash repeats only if the IconFlash has loop set; otherwise a single sweep
            // plays.
            iconFlash.Flash();
        });
        
        undoStartEventHandler = EventDispatcher.RegisterEventHandler<UndoStartEvent>(evt =>
        {
            iconFlash.Stop();
        });
        
        levelFailedEventHandler = EventDispatcher.RegisterEventHandler<LevelFailedEvent>(evt =>
        {
            iconFlash.Stop();
        });
    }
    
    private void OnDestroy()
    {
        EventDispatcher.UnregisterEventHandler(gameOverEventHandler);
        EventDispatcher.UnregisterEventHandler(undoStartEventHandler);
        EventDispatcher.UnregisterEventHandler(levelFailedEventHandler);
    }
    
    public void Use()
    {
        EventDispatcher.Raise(new PressRestartButtonEvent());
    }
}
