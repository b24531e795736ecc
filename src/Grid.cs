using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Flat array with index x + y * width and row 0 at the bottom. With width 7, cell (2, 3) is index
/// 23.
/// </summary>
[System.Serializable]
public class Grid
{
    // Properties
    [field: SerializeField]
    public int width { get; private set; }

    [field: SerializeField]
    public int height { get; private set; }

    [SerializeField] private Tile[] tiles;

    // Initializer
    public Grid(int w, int h)
    {
        width = w;
        height = h;
        tiles = new Tile[width * height];
    }

    public Grid(Grid grid)
    {
        width = grid.width;
        height = grid.height;
        tiles = new Tile[width * height];
        for (int w = 0; w < width; w++)
        {
            for (int h = 0; h < height; h++)
            {
                // Deep copy, so simulating moves on the copy leaves the source untouched.
                this[w, h] = (grid[w, h] == null) ? null : new Tile(grid[w, h]);
            }
        }
    }

    // Indexer
    public Tile this[int x, int y]
    {
        get { return tiles[x + y * width]; }
        set
        {
            tiles[x + y * width] = value;
            if (value != null)
            {
                // Keeps each tile's position equal to its cell. Writing null leaves the removed
                // tile's position unchanged.
                value.position = new IntVector2(x, y);
            }
        }
    }

    // Methods
    public int MaxHeight(int column)
    {
        // -1 for an empty column, so MaxHeight + 1 gives row 0.
        int maxRow = -1;
        for (int y = 0; y < height; ++y)
        {
            if (this[column, y] != null)
                maxRow = y;
        }
        return maxRow;
    }

    public int MaxHeight()
    {
        int maxRow = -1;
        for (int x = 0; x < width; x++)
        {
            if (MaxHeight(x) > maxRow)
                maxRow = MaxHeight(x);
        }
        return maxRow;
    }

    public List<Tile> GetAllTiles()
    {
        List<Tile> allTiles = new List<Tile>();

        for (int x = 0; x < width; x++)
        {
            for (int y = 0; y < height; y++)
            {
                Tile tile = this[x, y];

                if (tile != null)
                {
                    allTiles.Add(tile);
                }
            }
        }
        return allTiles;
    }

    public void InsertTile(Tile tile)
    {
        int column = tile.position.x;

        // Rows from the tile's row upward shift up by one, and the tile in the top row is
        // overwritten.
        for (int y = height - 2; y >= tile.position.y; --y)
        {
            this[column, y + 1] = this[column, y]; // Move the tiles up one position from that above row
        }

        this[column, tile.position.y] = new Tile(tile);      // A copy of the new tile takes the freed row
    }

    public void PlaceAtBottom(Tile tile, int columnID)
    {
        // Places the tile just above the highest occupied cell, not at row 0.
        int row = MaxHeight(columnID);
        this[columnID, row + 1] = tile;
    }

    public void SetTiles(List<Tile> tiles)
    {
        for (int i = 0; i < tiles.Count; i++)
        {
            this[tiles[i].position.x, tiles[i].position.y] = new Tile(tiles[i]);
        }
    }

    /// <summary>
    /// Relies on each tile's position matching its cell.
    /// </summary>
    public void RemoveTiles(List<Tile> tiles)
    {
        for (int i = 0; i < tiles.Count; i++)
        {
            this[tiles[i].position.x, tiles[i].position.y] = null;
        }
    }

    /// <summary>
    /// Move all tiles down until there is no space
    /// </summary>
    /// <param name="initialPositions">Pass null if you don't need this function's outputs</param>
    /// <param name="finalPositions">Pass null if you don't need this function's outputs</param>
    public List<Tile> ApplyGravity(List<IntVector2> initialPositions, List<IntVector2> finalPositions)
    {
        List<Tile> updatedTiles = new List<Tile>();

        for (int x = 0; x < width; x++)
        {
            // Each tile drops by the number of empty cells below it. Tiles at rows 0 and 3 with
            // rows 1 and 2 empty: the second tile moves from 3 to 1.
            int spaces = 0;

            for (int y = 0; y < height; y++)
            {
                Tile tile = this[x, y];

                if (tile == null)
                {
                    spaces++;
                }
                else if (spaces > 0)
                {
                    this[x, y - spaces] = tile;
                    this[x, y] = null;
                    updatedTiles.Add(tile);
                    // Both lists grow in step with updatedTiles, in the same order.
                    if (initialPositions != null)
                        initialPositions.Add(new IntVector2(x, y));
                    if (finalPositions != null)
                        finalPositions.Add(new IntVector2(x, y - spaces));
                }
            }
        }

        return updatedTiles;
    }

    public List<Tile> GetTilesInColumn(int column)
    {
        List<Tile> tilesInColumn = new List<Tile>();

        int type = -1;
        // Returns the topmost contiguous same-type run, top to bottom, skipping empty cells and
        // never looking below BoardPreviewRows. An empty column gives an empty list.
        for (int r = height - 1; r >= DataCenter.StaticData.BoardPreviewRows; r--)
        {
            Tile tile = this[column, r];

            if (tile != null)
            {
                if (type == -1)
                {
                    type = tile.type;
                }

                if (tile.type == type)
                {
                    tilesInColumn.Add(tile);
                }
                else
                {
                    break;
                }
            }
        }
        return tilesInColumn;
    }

    /// <summary>
    /// Find all connected Tile from a given one
    /// </summary>
    /// <param name="tile"></param>
    /// <returns></returns>
    public List<Tile> GetConnectedTiles(Tile tile)
    {
        List<Tile> connectedTiles = new List<Tile>();       // All connected tiles for this function
        List<Tile> connectedTilesScanned = new List<Tile>();// All connected tiles for the scan algorithm
        Tile scannedTile;                          // Currently scanned Tile
        int type = tile.type;                      // Assuming every tile is of the same type, use this to prevent looking for other tiles' index
        const int offsets = 8;                     // {column, row} pairs
        // Four neighbours as (dx, dy) pairs: below, left, right, above.
        int[] scanPattern = { 0, -1, -1, 0, 1, 0, 0, 1};

        tile = this[tile.position.x, tile.position.y];      // Set the start tile to the reference in the grid
        connectedTilesScanned.Add(tile);                    // Marks the start tile as being scanned
        connectedTiles.Add(tile);                           // And part of the connected ones

        while (connectedTilesScanned.Count > 0)
        {
            scannedTile = connectedTilesScanned[0];
            // Breadth-first queue. Tiles leave it once their neighbours are examined.
            connectedTilesScanned.RemoveAt(0);

            for (int o = 0; o < offsets; o += 2)  // Scan around for identical adjacent tiles
            {
                int x = scannedTile.position.x + scanPattern[o];
                int y = scannedTile.position.y + scanPattern[o + 1];

                // Preview rows are excluded, matching GetTilesInColumn.
                if (x < 0 || x >= width || y < DataCenter.StaticData.BoardPreviewRows || y >= height)          // Out of bounds
                {
                    continue;
                }

                Tile tileAt = this[x, y];

                if (tileAt != null && tileAt.type == type && !connectedTiles.Contains(tileAt))    // If the new tile is of same type and not already scanned
                {
                    // Add the tile to the rotation of tiles to scan
                    connectedTilesScanned.Add(tileAt);
                    connectedTiles.Add(tileAt);
                }
            }
        }
        return connectedTiles;
    }
}
