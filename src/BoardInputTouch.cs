/*
 * Turns pointer input on per-column ColumnInput objects into board events. Once static data is
 * loaded, it creates one ColumnInput per board column under touchZone. Only then does it start
 * listening for InputBlockEvent, which switches the GraphicRaycaster off so a blocked board
 * receives no pointer events. ColumnInput calls OnHold, OnSlide and OnDrop, which raise the
 * select, slide and drop events.
 */
using FENRANO.EventsService;
using UnityEngine;
using UnityEngine.UI;

public class BoardInputTouch: MonoBehaviour
{
    [SerializeField] private GraphicRaycaster graphicRaycaster;
    [SerializeField] private GameObject touchZone;
    [SerializeField] private ColumnInput columnInput;
    private IEventHandler<StaticDataLoadedEvent> staticDataLoadedEventHandler;
    private IEventHandler<InputBlockEvent> inputBlockEventHandler;

    private void Awake()
    {
        staticDataLoadedEventHandler = EventDispatcher.RegisterEventHandler<StaticDataLoadedEvent>(HandleStaticDataLoadedEvent);
    }

    private void HandleStaticDataLoadedEvent(StaticDataLoadedEvent evt)
    {
        for (int i = 0; i < DataCenter.StaticData.BoardWidth; i++)
        {
            ColumnInput ci = Instantiate(columnInput);
            // Passing false keeps the prefab's local layout rather than its world position.
            ci.transform.SetParent(touchZone.transform, false);
            // The index must be set before Initialize, as every later callback from the input
            // reports it.
            ci.ColNumber = i;
            ci.Initialize(this);
        }

        inputBlockEventHandler = EventDispatcher.RegisterEventHandler<InputBlockEvent>(HandleInputBlockEvent);
    }

    private void OnDestroy()
    {
        EventDispatcher.UnregisterEventHandler(staticDataLoadedEventHandler);
        EventDispatcher.UnregisterEventHandler(inputBlockEventHandler);
    }

    private void HandleInputBlockEvent(InputBlockEvent evt)
    {
        graphicRaycaster.enabled = !evt.block;
    }

    /// <summary>
    /// Returns IsColumnSelected as left by the event's handlers. ColumnInput stores it as Dragging,
    /// so a refused selection starts no drag.
    /// </summary>
    public bool OnHold(int columnId)
    {
        ColumnSelectedEvent evt = new ColumnSelectedEvent(columnId);
        EventDispatcher.Raise(evt);
        return evt.IsColumnSelected;
    }

    public void OnSlide(int currentColumn, int destColumn)
    {
        // Slides are forwarded only while a drag is active, so pointer-enter events without a held
        // column are ignored.
        if (ColumnInput.Dragging)
        {
            EventDispatcher.Raise(new ColumnSlideEvent(currentColumn, destColumn));
        }
    }

    public void OnDrop(int source, int current)
    {
        EventDispatcher.Raise(new ColumnDropEvent(source, current));
    }
}
