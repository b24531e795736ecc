using System.Collections;
using UnityEngine;
using UnityEngine.EventSystems;

/// <summary>
/// One per column. The drag state is static so a drag can cross columns.
/// </summary>
public class ColumnInput : MonoBehaviour, IPointerDownHandler, IPointerEnterHandler, IPointerUpHandler
{
    private BoardInputTouch columnInputController;
    private Color sourceColor;

    public int ColNumber { get; set; }

    public static bool Dragging { get; private set; }
    public static bool Waiting { get; private set; }
    public static int sourceColumn;       // Change to non static if multitouch supported
    public static int currentColumn;

    public void Initialize(BoardInputTouch cic)
    {
        columnInputController = cic;
    }

    public void OnPointerDown(PointerEventData ped)
    {
        // A new press cancels a drop still waiting in WaitNFramesAndDrop.
        Waiting = false;

        if (Dragging)
            return;

        sourceColumn = ColNumber;   // So the dragging is on all the touch zone
        currentColumn = ColNumber;
        // A drag only starts if a handler accepted the selection.
        Dragging = columnInputController.OnHold(ColNumber);
    }

    public void OnPointerUp(PointerEventData ped)
    {
        if (Dragging)
        {
            StartCoroutine(WaitNFramesAndDrop(3));
        }
    }

    IEnumerator WaitNFramesAndDrop(int nFrames)
    {
        Waiting = true;

        // Wait a few frames before dropping to give a chance to the TilePrefab to raise the pointer enter
        for (int i = 0; i < nFrames; i++)
        {
            yield return new WaitForEndOfFrame();
        }

        // Waiting is cleared by a press during the wait; in that case the drop is skipped.
        if (Waiting) {
            columnInputController.OnDrop(sourceColumn, currentColumn);
            Dragging = false;
        }
    }

    public void OnPointerEnter(PointerEventData ped)
    {
        if (currentColumn != ColNumber)
        {
            columnInputController.OnSlide(currentColumn, ColNumber);
            // Tracked even when not dragging; OnSlide ignores it unless Dragging is set.
            currentColumn = ColNumber;
        }

    }
}
