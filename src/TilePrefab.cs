/*
 * Drives how one board tile looks. Setting Tile picks the mesh at the tile's type index, and
 * MainColor reads the color at the same index, so both arrays need an entry for every type.
 * Setting State switches the frame, the renderer and the material. Compression squashes the tile
 * downward and shows the dissolve overlay. SetPrefabPosition places the tile at its column and row
 * in local units.
 */
using UnityEngine;


public class TilePrefab : MonoBehaviour
{
    [SerializeField] Mesh[] meshes;

    [SerializeField] Material normalMaterial;
    [SerializeField] Material ghostMaterial;
    [SerializeField] Material dissolveMaterial;

    [SerializeField] GameObject frame;
    [SerializeField] GameObject dissolve;

    [SerializeField] Color[] colors;
    [SerializeField] Color selectionColor;

    [SerializeField] MeshFilter meshFilter;
    [SerializeField] Renderer tileRenderer;

    [SerializeField] GameObject explodeVFX;

    public Tile Tile
    {
        get { return tile; }
        set
        {
            tile = value;
            meshFilter.mesh = meshes[tile.type];
        }
    }
    public TilePrefabState State
    {
        get { return state; }
        set
        {
            state = value;
            switch (state)
            {
                // Normal is the only state that resets compression, frame, renderer and material,
                // so it undoes every other state.
                case TilePrefabState.Normal:
                    Compression = 0;
                    frame.SetActive(false);
                    tileRenderer.gameObject.SetActive(true);
                    tileRenderer.sharedMaterial = normalMaterial;
                    break;
                // Marker only swaps the material and leaves the frame as it was.
                case TilePrefabState.Marker:
                    tileRenderer.sharedMaterial = ghostMaterial;
                    break;
                case TilePrefabState.Pointer:
                    frame.SetActive(true);
                    break;
                case TilePrefabState.Grabbed:
                    frame.SetActive(true);
                    break;
                case TilePrefabState.Match:
                    frame.SetActive(true);
                    break;
                // Blank hides the tile mesh but keeps the frame, so only the outline shows.
                case TilePrefabState.Blank:
                    frame.SetActive(true);
                    tileRenderer.gameObject.SetActive(false);
                    break;
            }
        }
    }
    public Color MainColor
    {
        get { return colors[Tile.type]; }
    }
    public float Compression
    {
        set
        {
            // At 0.4 the mesh and overlay scale to 0.6 tall and move down 0.2; at 0 the overlay is
            // hidden and the scale returns to 1.
            dissolve.SetActive(value > 0);
            // The float is set on the serialized material itself, so every renderer using that
            // material shows the last value set.
            dissolveMaterial.SetFloat("_Alpha", value);

            Vector3 scale = tileRenderer.transform.localScale;
            scale.y = 1 - value;
            tileRenderer.transform.localScale = scale;
            dissolve.transform.localScale = scale;

            Vector3 position = tileRenderer.transform.localPosition;
            position.y = -value / 2f;
            tileRenderer.transform.localPosition = position;
            dissolve.transform.localPosition = position;
        }
    }


    Tile tile;
    TilePrefabState state;


    public override string ToString()
    {
        return Tile.ToString();
    }
    public void SetPrefabPosition(int column, int row)
    {
        transform.localPosition = new Vector3(column, row, 0);
    }
}
