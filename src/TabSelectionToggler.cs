/*
 * Links each child Toggle to the tab at the same index. When a toggle turns on, its tab is shown
 * and becomes the scroll view's content. Toggles are found in hierarchy order, so tabs needs at
 * least as many entries, in matching order.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public class TabSelectionToggler : MonoBehaviour
{
    [SerializeField] private ScrollRect scrollRect;
    [SerializeField] private RectTransform[] tabs;

    private Toggle[] toggles;
    
    private void Awake()
    {
        toggles = GetComponentsInChildren<Toggle>();
        for (int i = 0; i < toggles.Length; i++)
        {
            // The tab is copied to a local so that each listener captures its own tab rather than
            // the shared loop index.
            RectTransform content = tabs[i];
            toggles[i].onValueChanged.AddListener((isOn) =>
            {
                SelectTab(content, isOn);
            });
            // A toggle that was on fires the new listener here and hides its tab; a toggle that
            // was already off fires nothing.
            toggles[i].isOn = false;
        }
    }

    private void OnEnable()
    {
        if (toggles != null)
        {
            // If no toggle is on, the first tab is selected, so the view opens with content.
            if (!toggles.Any(t => t.isOn))
            {
                toggles[0].isOn = true;
            }
        }
    }

    public void SelectTab(RectTransform content, bool isOn)
    {
        content.gameObject.SetActive(isOn);
        if (isOn)
        {
            scrollRect.content = content;
        }
    }
}
