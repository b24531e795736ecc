/*
 * Applies the board rules to whichever Grid was last passed to SetGrid. Each Perform method
 * changes that grid and returns a command object that records the change. A turn is PerformMove
 * followed by PerformCombo and PerformGravity, repeated on the tiles that moved. PerformNewLine
 * pushes a row from the loaded LevelMap in at the bottom, so SetLevel must precede it.
 */
using FENRANO.EventsService;
using System.Collections.Generic;

public class BoardLogic
{
    protected Grid grid;

    // Properties
    public LevelMap levelMap { get; private set; }

    public bool IsGameOver
    {
        get
        {
            // MaxHeight is the highest occupied row index, or -1 on an empty grid.
            return grid.MaxHeight() >= DataCenter.StaticData.BoardTotalHeight;
        }
    }

    // Initializer
    public BoardLogic()
    {
    }

    // Methods
    public void SetGrid(Grid grid)
    {
        this.grid = grid;
    }

    public void SetLevel(int level)
    {
        levelMap = new LevelMap();
        levelMap.LoadLevel(level);
    }

    public NewLineCommand PerformNewLine(int line)
    {
        List<int> typeColumn = levelMap.GetLine(line);
        List<Tile> newTiles = new List<Tile>(DataCenter.StaticData.BoardWidth);

        // A null line, past the end of a finite level, inserts nothing and gives an empty command.
        if (typeColumn != null)
        {
            for (int c = 0; c < DataCenter.StaticData.BoardWidth; c++)
            {
                Tile tile = new Tile(typeColumn[c], c, 0);  // Create the tile in the bottom line (rowID = 0)
                // InsertTile shifts the column up one row and stores a copy, so the tiles in
                // newTiles are not the grid's own instances.
                grid.InsertTile(tile);
                newTiles.Add(tile);
            }
        }

        return new NewLineCommand(newTiles);
    }

    public MoveCommand PerformMove(int source, int dest)
    {
        List<Tile> fromTiles = grid.GetTilesInColumn(source);
        // Taken before the tiles are moved, because placing them through the grid indexer rewrites
        // each tile's position.
        List<Tile> oldTiles = GameCommand.CopyTilesList(fromTiles);
        grid.RemoveTiles(fromTiles);

        for (int i = 0; i < fromTiles.Count; i++)
        {
            // Each tile lands on top of whatever dest holds, so the run keeps stacking upward.
            grid.PlaceAtBottom(fromTiles[i], dest);
        }
        return new MoveCommand(oldTiles, fromTiles);
    }

    public RemoveCommand PerformCombo(List<Tile> movedTiles)
    {
        List<Tile> tilesToRemove = new List<Tile>();

        for (int t = 0; t < movedTiles.Count; t++)
        {
            if (tilesToRemove.Contains(movedTiles[t]))
                continue;

            List<Tile> connectedTiles = grid.GetConnectedTiles(movedTiles[t]);

            // Only groups of three or more connected same-type tiles are removed. Tiles already
            // queued are skipped, so overlapping groups are counted once.
            if (connectedTiles.Count >= 3)
            {
                for (int ct = 0; ct < connectedTiles.Count; ct++)
                {
                    if (!tilesToRemove.Contains(connectedTiles[ct]))
                    {
                        tilesToRemove.Add(connectedTiles[ct]);
                    }
                }
            }
        }

        grid.RemoveTiles(tilesToRemove);
        return new RemoveCommand(tilesToRemove);
    }

    public GravityCommand PerformGravity()
    {
        List<IntVector2> initialPositions = new List<IntVector2>();
        List<IntVector2> finalPositions = new List<IntVector2>();
        List<Tile> updatedTiles = grid.ApplyGravity(initialPositions, finalPositions);

        return new GravityCommand(updatedTiles, initialPositions, finalPositions);
    }
}
