/*
 * Sweeps a flash image across a masked icon from right to left, once or repeatedly. Awake computes
 * how far the image travels, Flash starts the sweep coroutine, and Stop ends every coroutine on
 * this component and puts the image back at its start position.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(Mask))]
public class IconFlash : MonoBehaviour
{
    [SerializeField] private bool loop;
    [SerializeField] private float scrollSpeed = 20f;
    
    [SerializeField] private float loopIntervalTime = 1f;
    [SerializeField] private RectTransform flashImage;

    private float scrollRadius;
    
    private void Awake()
    {
        // This is half of the two widths added together, so the image starts and ends fully
        // outside the mask. For example, widths 100 and 40 give 70, and the sweep runs from x=70
        // to x=-70.
        scrollRadius = ( GetComponent<RectTransform>().sizeDelta.x + flashImage.sizeDelta.x ) / 2;
    }
    
    public void Flash()
    {
        StartCoroutine(DoFlash());
    }
    
    private IEnumerator DoFlash()
    {
        // With loop false one sweep plays.
        do
        {
            flashImage.anchoredPosition = new Vector2(scrollRadius, 0);
            while (flashImage.anchoredPosition.x > -scrollRadius)
            {
                // The step is a fixed distance per frame, so how long a sweep takes depends on the
                // frame rate.
                flashImage.anchoredPosition = new Vector2(flashImage.anchoredPosition.x - scrollSpeed, 0);
                yield return null;
            }

            yield return new WaitForSeconds(loopIntervalTime);
        }
        while (loop);
    }

    public void Stop()
    {
        StopAllCoroutines();
        flashImage.anchoredPosition = new Vector2(scrollRadius, 0);
    }
}
