/*
 * Defines the event types passed through EventDispatcher. There are game commands that record a
 * turn's tile changes and points, load and settings notices, and gameplay and input signals, some
 * carrying a column id, a flag or a count. Commands build new Tile objects from their inputs
 * through CopyTilesList, so each recorded list and its Tile instances are separate from the
 * caller's.
 */
using System.Collections.Generic;

namespace FENRANO.EventsService
{
    public class GameCommand : IEvent
    {
        /// <summary>
        /// Builds a list of the same length and order, making each entry with Tile's copy
        /// constructor. An empty input gives an empty list, and a null input throws at tiles.Count.
        /// </summary>
        public static List<Tile> CopyTilesList(List<Tile> tiles)
        {
            List<Tile> creation = new List<Tile>();
            for (int i=0; i<tiles.Count; i++)
            {
                creation.Add(new Tile(tiles[i]));
            }
            return creation;
        }
    }

    public class MoveCommand : GameCommand
    {
        public List<Tile> originalTiles;
        public List<Tile> movedTiles;

        /// <summary>
        /// Copies both the tiles before the move and the tiles after it, so the command holds the
        /// two states side by side.
        /// </summary>
        public MoveCommand(List<Tile> originalTiles, List<Tile> moveTiles)
        {
            this.originalTiles = GameCommand.CopyTilesList(originalTiles);
            this.movedTiles = GameCommand.CopyTilesList(moveTiles);
        }
    }

    public class RemoveCommand : GameCommand
    {
        public List<Tile> tiles;

        public RemoveCommand(List<Tile> tiles)
        {
            this.tiles = GameCommand.CopyTilesList(tiles);
        }
    }

    public class GravityCommand : GameCommand
    {
        public List<Tile> updatedTiles;
        /// <summary>
        /// Unlike updatedTiles, the two position lists are stored as the caller's own list objects,
        /// so later changes the caller makes to them show up here.
        /// </summary>
        public List<IntVector2> startPositions;
        public List<IntVector2> finalPositions;

        public GravityCommand(List<Tile> impactedTiles, List<IntVector2> initialPositions, List<IntVector2> finalPositions)
        {
            this.startPositions = initialPositions;
            this.finalPositions = finalPositions;
            this.updatedTiles = GameCommand.CopyTilesList(impactedTiles);
        }
    }

    public class NewLineCommand : GameCommand
    {
        public List<Tile> tiles;

        public NewLineCommand(List<Tile> tiles)
        {
            this.tiles = GameCommand.CopyTilesList(tiles);
        }
    }

    /// <summary>
    /// The points a turn added, which undo takes off again.
    /// </summary>
    public class ScoreCommand : GameCommand
    {
        public int score;

        public ScoreCommand(int score)
        {
            // The stored amount is the value passed in, with no sign or range check.
            this.score = score;
        }
    }

    public class RestartCommand : GameCommand
    {
    }

    public class StaticDataLoadedEvent : IEvent { }
    public class PlayerDataLoadedEvent : IEvent { }
    public class GameDataLoadedEvent : IEvent { }
    public class SoundDataModifiedEvent : IEvent { }

    public class ComboFactorUpdateEvent : IEvent { }

    public class ScoreAccumulateEvent : IEvent
    {
        /// <summary>
        /// Number of tiles cleared. GameData.AddScore takes a count of the same name and multiplies
        /// it by comboFactor.
        /// </summary>
        public int deletedTilesCount;
        public ScoreAccumulateEvent(int deletedTilesCount)
        {
            this.deletedTilesCount = deletedTilesCount;
        }
    }
    public class ScoreUpdateEvent : IEvent { }
    public class EndOfTurnEvent : IEvent { }
    public class TimeAttackEvent : IEvent { }
    public class GameOverEvent : IEvent { }
    public class LevelFailedEvent : IEvent { }
    public class TimeAttackRestartEvent : IEvent { }

    public class TutorialEvent : IEvent
    {
        public bool running;
        public TutorialEvent(bool running)
        {
            this.running = running;
        }
    }

    public class PressRestartButtonEvent : IEvent { }
    public class PressUndoButtonEvent : IEvent { }
    public class UndoCountUpdateEvent : IEvent { }
    public class UndoStartEvent : IEvent { }
    public class UndoFinishEvent : IEvent { }
    public class ColumnSelectedEvent : IEvent 
    {
        public int columnId;
        /// <summary>
        /// Unlike columnId, this can be written after construction, and the constructor leaves it
        /// false. Every handler in one Raise receives the same object, so a value set by one
        /// handler is visible to the handlers after it and to the code that raised the event.
        /// </summary>
        public bool IsColumnSelected { get; set; }
        public ColumnSelectedEvent(int columnId)
        {
            this.columnId = columnId;
        }
    }

    public class ColumnSlideEvent : IEvent
    {
        public int sourceColumnId;
        /// <summary>
        /// Slide and drop events carry the same pair of column ids and differ only in their type,
        /// which decides which handlers receive them.
        /// </summary>
        public int destColumnId;
        public ColumnSlideEvent(int sourceColumnId, int destColumnId)
        {
            this.sourceColumnId = sourceColumnId;
            this.destColumnId = destColumnId;
        }
    }
    public class ColumnDropEvent : IEvent
    {
        public int sourceColumnId;
        public int destColumnId;
        public ColumnDropEvent(int sourceColumnId, int destColumnId)
        {
            this.sourceColumnId = sourceColumnId;
            this.destColumnId = destColumnId;
        }
    }

    public class InputBlockEvent : IEvent
    {
        /// <summary>
        /// Handlers receive true to block input and false to lift the block.
        /// </summary>
        public bool block;
        public InputBlockEvent(bool block)
        {
            this.block = block;
        }
    }

    public class AuthenticationChangeEvent : IEvent { }
}
