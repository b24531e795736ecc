/*
 * Keeps two particle effects' line limits in step with the combo factor. Awake subscribes to the
 * game-loaded and combo-update events and OnDestroy removes both handlers. Either event ends in
 * the same recompute, which reads the factor from DataCenter.GameData rather than from the event.
 */
using FENRANO.EventsService;
using UnityEngine;

public class ComboVFX : MonoBehaviour
{
    public ParticlePlexus slowParticles;
    public ParticlePlexus fastParticles;

    private IEventHandler<GameDataLoadedEvent> gameDataLoadedEventHandler;
    private IEventHandler<ComboFactorUpdateEvent> comboFactorUpdateEventHandler;

    public void Awake()
    {
        gameDataLoadedEventHandler = EventDispatcher.RegisterEventHandler<GameDataLoadedEvent>(HandleGameDataLoadedEvent);
        comboFactorUpdateEventHandler = EventDispatcher.RegisterEventHandler<ComboFactorUpdateEvent>(HandleComboFactorUpdateEvent);
    }

    private void OnDestroy()
    {
        EventDispatcher.UnregisterEventHandler(gameDataLoadedEventHandler);
        EventDispatcher.UnregisterEventHandler(comboFactorUpdateEventHandler);
    }

    private void HandleGameDataLoadedEvent(GameDataLoadedEvent evt)
    {
        // Null is passed because the update handler never reads its argument.
        HandleComboFactorUpdateEvent(null);
    }
    
    private void HandleComboFactorUpdateEvent(ComboFactorUpdateEvent evt)
    {
        // A factor of 1 or less gives 0 lines. A factor of 4 gives 3*3=9 slow and 3*4=12 fast. The
        // clamp stops growth at factor 11, which gives 30 and 40.
        slowParticles.maxLineRenderers = Mathf.Clamp(DataCenter.GameData.comboFactor - 1, 0, 10) * 3;
        fastParticles.maxLineRenderers = Mathf.Clamp(DataCenter.GameData.comboFactor - 1, 0, 10) * 4;
    }
}
