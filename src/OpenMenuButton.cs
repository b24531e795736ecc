/*
 * Opens the main menu on click. The button is disabled while the latest input-block event says
 * input is blocked and enabled again when a later event clears the block.
 */
using FENRANO.EventsService;
using UnityEngine;
using UnityEngine.UI;

public class OpenMenuButton : MonoBehaviour
{
    [SerializeField] private Button button;

    private IEventHandler<InputBlockEvent> inputBlockEventHandler;

    private void Awake()
    {
        inputBlockEventHandler = EventDispatcher.RegisterEventHandler<InputBlockEvent>(evt =>
        {
            button.interactable = !evt.block;
        });
    }
    
    private void OnDestroy()
    {
        EventDispatcher.UnregisterEventHandler(inputBlockEventHandler);
    }
    
    public void OpenMenu()
    {
        Menu<MainMenu>.Open();
    }
}
