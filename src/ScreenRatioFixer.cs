/*
 * Declares inspector-set camera positions and input-grid sizes, each in a standard and a stretched
 * variant.
 */
using UnityEngine;

public class ScreenRatioFixer : MonoBehaviour
{
    [Header("Cameras")]
    [SerializeField] Transform topGridCamera;
    [SerializeField] Transform mainGridCamera;
    [SerializeField] Transform vfxCamera;
    /// <summary>
    /// Each stretched field pairs with the standard field of the same name part.
    /// </summary>
    [SerializeField] Vector3 standardTopGridPostion;
    [SerializeField] Vector3 standardMainGridPostion;
    [SerializeField] Vector3 stretchedTopGridPostion;
    [SerializeField] Vector3 stretchedMainGridPostion;

    [Header("Input")]
    [SerializeField] RectTransform inputGrid;
    [SerializeField] Vector2 standardInputGridSize;
    [SerializeField] Vector2 stretchedInputGridSize;
}
