using FENRANO.EventsService;
using UnityEngine;
using UnityEngine.UI;

public class OpenMenuButton : MonoBehaviour
{
    [SerializeField] private Button button;

    private void Awake()
    {
        EventDispatcher.RegisterEventHandler<InputBlockEvent>(evt =>
        {
            // Disabled while input is blocked, re-enabled when the block lifts.
            button.interactable = !evt.block;
        });
    }
    
    public void OpenMenu()
    {
        Menu<MainMenu>.Open();
    }
}
