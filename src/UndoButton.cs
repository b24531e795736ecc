/*
 * Shows the remaining undo count, raises an undo-press event when used, and drives an icon flash:
 * game over starts it, and an undo start or a level failure stops it. Refresh enables the button
 * only while undos remain and syncs the counter. It either jumps straight to the stored count or,
 * when animating an increase, steps up by one per call with a recharge trigger.
 */
using FENRANO.EventsService;
using UnityEngine;
using UnityEngine.UI;

public class UndoButton : MonoBehaviour
{
    [SerializeField]
    private Button button;
    [SerializeField]
    private Text counter;
    [SerializeField]
    private IconFlash iconFlash;
    [SerializeField]
    private Animator animator;

    /// <summary>
    /// This is the count shown on the counter. It can stay below undosAvailable while animated
    /// refreshes step it up.
    /// </summary>
    private int currentUndoAmount;
    private bool hasRecharged;
    
    private IEventHandler<GameDataLoadedEvent> gameDataLoadedEventHandler;
    private IEventHandler<UndoCountUpdateEvent> undoCountUpdateEventHandler;
    private IEventHandler<GameOverEvent> gameOverEventHandler;
    private IEventHandler<UndoStartEvent> undoStartEventHandler;
    private IEventHandler<LevelFailedEvent> levelFailedEventHandler;

    private void Awake()
    {
        gameDataLoadedEventHandler = EventDispatcher.RegisterEventHandler<GameDataLoadedEvent>(evt =>
        {
            // A loaded game jumps straight to the stored count without animating.
            Refresh(false);
        });
        
        undoCountUpdateEventHandler = EventDispatcher.RegisterEventHandler<UndoCountUpdateEvent>(evt =>
        {
            // A count update animates, so a gain shows as a single step plus the recharge trigger.
            Refresh(true);
        });
        
        gameOverEventHandler = EventDispatcher.RegisterEventHandler<GameOverEvent>(evt =>
        {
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
        EventDispatcher.UnregisterEventHandler(gameDataLoadedEventHandler);
        EventDispatcher.UnregisterEventHandler(undoCountUpdateEventHandler);
        EventDispatcher.UnregisterEventHandler(gameOverEventHandler);
        EventDispatcher.UnregisterEventHandler(undoStartEventHandler);
        EventDispatcher.UnregisterEventHandler(levelFailedEventHandler);
    }

    public void Refresh()
    {
        Refresh(true);
    }
    
    public void Refresh(bool animate)
    {
        // The button enables only with at least one undo left, whatever the counter currently
        // shows.
        button.interactable = DataCenter.GameData.undosAvailable > 0;

        // Only increases animate, one step per call. For example, with 1 shown and 3 available,
        // one call shows 2 and fires the trigger, and 3 appears only on a later Refresh(true). A
        // decrease, or any call with animate false, takes the else branch and jumps straight to
        // the stored value.
        if (animate && currentUndoAmount < DataCenter.GameData.undosAvailable)
        {
            currentUndoAmount++;
            counter.text = currentUndoAmount.ToString();
            animator.SetTrigger("Recharge");
        }
        else
        {
            currentUndoAmount = DataCenter.GameData.undosAvailable;
            counter.text = currentUndoAmount.ToString();
        }
    }

    public void UseUndo()
    {
        EventDispatcher.Raise(new PressUndoButtonEvent());
    }
}
