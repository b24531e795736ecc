/*
 * A coroutine that fades the mask's CanvasGroup alpha from a to b over duration seconds, shaped by
 * easingCurve; callers run it with StartCoroutine.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using Random = UnityEngine.Random;

public class ScreenFade : MonoBehaviour
{
    public Image maskFadeOut;
    public AnimationCurve easingCurve;

    public IEnumerator Fade(float duration, int a, int b)
    {
        float currentTimeline = 0.0f;
 
        while (currentTimeline < duration)
        {
            // Time advances before sampling, so the curve is never read at 0 and its last read is
            // at 1 or later.
            currentTimeline += Time.deltaTime;
 
            float currentOffset = easingCurve.Evaluate(currentTimeline / duration);
 
            maskFadeOut.gameObject.GetComponent<CanvasGroup>().alpha = Mathf.Lerp(a, b, currentOffset);
 
            yield return new WaitForEndOfFrame();
        }
    }
}
