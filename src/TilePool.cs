/*
 * Pre-creates poolSize inactive TilePrefab objects under a child root and hands them out from a
 * stack. AcquireTile activates one, positions it, gives it its own Tile copy, resets its state and
 * tracks it as a grid tile or another in-use tile. ReleaseTile returns a prefab from either list.
 * Lookups search grid tiles only, by position.
 */
using System.Collections.Generic;
using UnityEngine;

public class TilePool : MonoBehaviour
{
    [SerializeField] private TilePrefab tilePrefab;
    [SerializeField] private int poolSize = 100;

    private Stack<TilePrefab> availableTiles = new Stack<TilePrefab>();
    private List<TilePrefab> usedTiles = new List<TilePrefab>();
    private List<TilePrefab> gridTiles = new List<TilePrefab>();

    private Transform root;

    void Awake()
    {
        root = new GameObject("TilePool").transform;
        root.parent = this.transform;
        for (int i = 0; i < poolSize; i++)
        {
            TilePrefab tp = Instantiate(tilePrefab, root);
            tp.name = "T" + i;
            tp.gameObject.SetActive(false);
            availableTiles.Push(tp);
        }
    }

    public TilePrefab AcquireTile(Tile t, bool isGrid = false)
    {
        // The pool does not grow; Stack.Pop throws InvalidOperationException once all poolSize
        // prefabs are out.
        TilePrefab prefab = availableTiles.Pop();
        prefab.gameObject.SetActive(true);
        prefab.SetPrefabPosition(t.position.x, t.position.y);
        prefab.Tile = new Tile(t);
        prefab.State = TilePrefabState.Normal;

        if (isGrid)
        {
            gridTiles.Add(prefab);
        }
        else
        {
            usedTiles.Add(prefab);
        }

        return prefab;
    }

    public void ReleaseTile(TilePrefab tilePrefab)
    {
        // Reparenting undoes any parent change made while the prefab was in use.
        tilePrefab.transform.SetParent(root, false);
        tilePrefab.gameObject.SetActive(false);

        // Removes from both lists, so callers need not know how the prefab was acquired.
        gridTiles.Remove(tilePrefab);
        usedTiles.Remove(tilePrefab);
        availableTiles.Push(tilePrefab);
    }

    public void ReleaseAllTiles()
    {
        while (usedTiles.Count > 0)
        {
            // ReleaseTile removes the entry, so index 0 moves on to the next prefab each pass.
            ReleaseTile(usedTiles[0]);
        }

        while (gridTiles.Count > 0)
        {
            ReleaseTile(gridTiles[0]);
        }
    }

    public TilePrefab GetPrefabAt(Tile tile)
    {
        for (int i = 0; i < gridTiles.Count; i++)
        {
            // Returns the first grid prefab at the same position, in acquisition order.
            if (gridTiles[i].Tile.position == tile.position)
            {
                return gridTiles[i];
            }
        }

        return null;
    }

    public TilePrefab GetPrefabAt(IntVector2 position)
    {
        for (int i = 0; i < gridTiles.Count; i++)
        {
            if (gridTiles[i].Tile.position == position)
            {
                return gridTiles[i];
            }
        }

        return null;
    }

    public List<TilePrefab> GetAllGridPrefabs()
    {
        // A new list, so callers can release prefabs while iterating it.
        return new List<TilePrefab>(gridTiles);
    }

    public List<TilePrefab> GetAllPrefabs()
    {
        List<TilePrefab> allPrefabs = new List<TilePrefab>(gridTiles);
        allPrefabs.AddRange(usedTiles);
        return allPrefabs;
    }
}
