/*
 * Keeps the on-screen board of a column-dropping tile puzzle in step with the game state. It
 * listens for dispatcher events: data loaded, a column selected, slid or dropped, undo pressed,
 * and level failed. It asks BoardLogic to change the grid and animates pooled TilePrefab objects
 * to match. Each turn runs as a coroutine that pushes its move, remove, gravity, score and
 * new-line commands onto a stack and plays their animations in order. Undo pops that stack back to
 * the last move command and reverses each step. While a turn or undo runs, IsExecutingCommands
 * stays true, and DataCenter.GameData is read and written throughout.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using FENRANO.EventsService;

public class BoardController : MonoBehaviour
{
    /// <summary>
    /// Assigned in Awake, so the most recently awakened BoardController is the one other code
    /// reaches.
    /// </summary>
    public static BoardController Instance;


    public GameObject gridGameObject;
    public TilePool tilePool;
    public VFXPool vfxPool;
    public GameObject pointColumn;
    public Vector3 undoPosition;

    // Timing

    public float acceleration = 0.01f;
    /// <summary>
    /// Used only by FillBoard together with acceleration, and counted per frame rather than per
    /// second. The speed grows by acceleration each frame and is capped at this many units per
    /// frame, so with the defaults it takes 100 frames to reach full speed.
    /// </summary>
    public float maxSpeed = 1f;

    /// <summary>
    /// Passed as the whole duration in seconds of every SmoothMove in this class. It is not
    /// multiplied by the number of tiles moved.
    /// </summary>
    public float smoothMoveTimePerTile = 0.15f;
    /// <summary>
    /// Length in seconds of the compression animation run by SmoothDissolve, for both removals and
    /// new-line reveals.
    /// </summary>
    [SerializeField] private float dissolveTime = 0.15f;

    /// <summary>
    /// Maps normalized time (elapsed / duration) to the interpolation factor used by both
    /// SmoothMove and SmoothDissolve.
    /// </summary>
    [Header("Timing")]
    public AnimationCurve easingCurve;

    // Audio
    [Header("Audio")]

    public AudioClip[] matchAudioClip;
    /// <summary>
    /// nextLine is played when an ordinary line is added. whiteLine replaces it when the top
    /// visible line number is a multiple of WhiteLineFactor; see ProcessTurn.
    /// </summary>
    public AudioClip nextLine;
    public AudioClip death;
    public AudioClip whiteLine;

    // Runtime
    private List<TilePrefab> selectedTiles;
    /// <summary>
    /// One source marker and one point marker are acquired per selected tile. Both sets go back to
    /// the pool in ClearMarkers when the column is dropped.
    /// </summary>
    private List<TilePrefab> sourceMarkers;
    private List<TilePrefab> pointMarkers;
    /// <summary>
    /// Column of the latest selection. PointSequence compares against it to decide whether the
    /// point markers are hidden.
    /// </summary>
    private int sourceColumn;

    private bool isExecutingCommand;
    /// <summary>
    /// A turn pushes a MoveCommand first, then remove/gravity pairs, a ScoreCommand and possibly a
    /// NewLineCommand. Undo pops until it reaches a MoveCommand, so one undo reverts one turn. The
    /// stack is emptied whenever game data is loaded.
    /// </summary>
    private Stack<GameCommand> allCommands = new Stack<GameCommand>();

    private BoardLogic boardLogic;
    /// <summary>
    /// Handler tokens are kept only so OnDestroy can unregister each one.
    /// </summary>
    private IEventHandler<StaticDataLoadedEvent> staticDataLoadedEventHandler;
    private IEventHandler<GameDataLoadedEvent> gameDataLoadedEventHandler;
    private IEventHandler<LevelFailedEvent> levelFailedEventHandler;
    private IEventHandler<ColumnSelectedEvent> columnSelectedEventHandler;
    private IEventHandler<ColumnSlideEvent> columnSlideEventHandler;
    private IEventHandler<ColumnDropEvent> columnDropEventHandler;
    private IEventHandler<PressUndoButtonEvent> pressUndoButtonEventHandler;

    public bool IsExecutingCommands
    {
        get
        {
            return isExecutingCommand;
        }

        set
        {
            // Raising only on an actual change means repeated sets to the same value produce no
            // extra InputBlockEvent.
            if (isExecutingCommand != value)
            {
                isExecutingCommand = value;
                EventDispatcher.Raise<InputBlockEvent>(new InputBlockEvent(isExecutingCommand));
            }
        }
    }

    /// <summary>
    /// Has a public setter. While true, SmoothMove and SmoothDissolve keep yielding frames without
    /// advancing, and UpdateCurrentGameTime stops counting.
    /// </summary>
    public bool IsPaused { get; set; }

    /// <summary>
    /// Set true by HandleGameOver and false on a game-data load or a game-over undo.
    /// HandleGameOver's row fade aborts as soon as it sees false.
    /// </summary>
    public bool IsGameOver { get; private set; }

    #region Initialization

    /// <summary>
    /// The marker and selection lists are created only in HandleStaticDataLoadedEvent. Static data
    /// must therefore arrive before game data or any column event, otherwise those lists are still
    /// null.
    /// </summary>
    private void Awake()
    {
        Instance = this;
        boardLogic = new BoardLogic();

        staticDataLoadedEventHandler = EventDispatcher.RegisterEventHandler<StaticDataLoadedEvent>(HandleStaticDataLoadedEvent);
        gameDataLoadedEventHandler = EventDispatcher.RegisterEventHandler<GameDataLoadedEvent>(HandleGameDataLoadedEvent);
        levelFailedEventHandler = EventDispatcher.RegisterEventHandler<LevelFailedEvent>((evt) => 
        {
            // Stops every coroutine on this object, including the combo and game-time loops. They
            // restart only on the next game-data load.
            StopAllCoroutines();
        });
        columnSelectedEventHandler = EventDispatcher.RegisterEventHandler<ColumnSelectedEvent>(HandleColumnSelectedEvent);
        columnSlideEventHandler = EventDispatcher.RegisterEventHandler<ColumnSlideEvent>(HandleColumnSlideEvent);
        columnDropEventHandler = EventDispatcher.RegisterEventHandler<ColumnDropEvent>(HandleColumnDropEvent);
        pressUndoButtonEventHandler = EventDispatcher.RegisterEventHandler<PressUndoButtonEvent>((evt) =>
        {
            // Always starts the coroutine; ProcessUndo itself decides whether the undo may
            // proceed.
            StartCoroutine(ProcessUndo());
        });
    }

    private void OnDestroy()
    {
        EventDispatcher.UnregisterEventHandler(staticDataLoadedEventHandler);
        EventDispatcher.UnregisterEventHandler(gameDataLoadedEventHandler);
        EventDispatcher.UnregisterEventHandler(levelFailedEventHandler);
        EventDispatcher.UnregisterEventHandler(columnSelectedEventHandler);
        EventDispatcher.UnregisterEventHandler(columnSlideEventHandler);
        EventDispatcher.UnregisterEventHandler(columnDropEventHandler);
        EventDispatcher.UnregisterEventHandler(pressUndoButtonEventHandler);
    }

    /// <summary>
    /// Runs once per frame for the object's lifetime. The countdown pauses while commands execute.
    /// Each time it reaches zero with a factor above 1, the timer is refilled from
    /// StaticData.ComboTimer and the factor drops by one. Example: factor 3 and ComboTimer 2 give
    /// factor 2 after 2 seconds and 1 after 4 seconds, after which nothing more changes.
    /// </summary>
    private IEnumerator UpdateComboFactor()
    {
        while(true)
        {
            if (DataCenter.GameData != null)
            {
                if (!IsExecutingCommands)
                {
                    DataCenter.GameData.comboTimer -= Time.deltaTime;
                    if (DataCenter.GameData.comboTimer <=0 && DataCenter.GameData.comboFactor > 1)
                    {
                        DataCenter.GameData.comboTimer = DataCenter.StaticData.ComboTimer;
                        DataCenter.GameData.comboFactor--;
                        EventDispatcher.Raise<ComboFactorUpdateEvent>(new ComboFactorUpdateEvent());
                    }
                }
            }
            yield return null;
        }
    }

    private IEnumerator UpdateCurrentGameTime()
    {
        WaitForSeconds waitForOneSecond = new WaitForSeconds(1);
        while(true)
        {
            // The initial fill leaves lineNumber at BoardPreviewRows + 1, so time starts counting
            // only after the first turn adds a line. With BoardPreviewRows 4, counting starts once
            // lineNumber reaches 6.
            while (DataCenter.GameData == null || DataCenter.GameData.lineNumber <= DataCenter.StaticData.BoardPreviewRows + 1 || IsPaused)
            {
                yield return null;
            }

            // Incremented before the one-second wait, so the first second is counted as soon as
            // the wait condition clears.
            DataCenter.GameData.gameTime++;
            yield return waitForOneSecond;
        }
    }
    #endregion

    #region EventHandlers

    private void HandleStaticDataLoadedEvent(StaticDataLoadedEvent evt)
    {
        sourceMarkers = new List<TilePrefab>();
        pointMarkers = new List<TilePrefab>();
        selectedTiles = new List<TilePrefab>();
    }

    private void HandleGameDataLoadedEvent(GameDataLoadedEvent evt)
    {
        IsGameOver = false;

        // Reset update methods
        StopAllCoroutines();
        // StopAllCoroutines above also cancels any running turn, fill or undo animation. That is
        // why both background loops must be started again here.
        StartCoroutine(UpdateComboFactor());
        StartCoroutine(UpdateCurrentGameTime());

        // Init board
        boardLogic.SetGrid(DataCenter.GameData.grid);
        boardLogic.SetLevel(DataCenter.GameData.seed);

        // A fresh game (lineNumber 0) generates BoardPreviewRows + 1 lines at once, passing 0, 1,
        // 2… through the post-increment. A loaded save with a non-zero lineNumber keeps its stored
        // grid. These lines are not pushed onto allCommands, so undo never removes them.
        if (DataCenter.GameData.lineNumber == 0)
        {
            for (int i = 0; i < DataCenter.StaticData.BoardPreviewRows + 1; i++)
            {
                boardLogic.PerformNewLine(DataCenter.GameData.lineNumber++);
            }
        }

        // Every prefab from the previous board is returned to the pool before FillBoard acquires
        // fresh ones for the loaded grid.
        tilePool.ReleaseAllTiles();
        sourceMarkers.Clear();
        pointMarkers.Clear();
        selectedTiles.Clear();

        pointColumn.SetActive(false);

        // Undo history does not survive a reload.
        allCommands.Clear();

        StartCoroutine(FillBoard());
    }

    /// <summary>
    /// Spawns a prefab for every grid tile and drops all of them below the board by the tallest
    /// column's height. It then raises them with a per-frame speed that grows by acceleration.
    /// Example: height 10 with acceleration 0.01 moves 0.01, 0.02 … 0.44 (9.9 in total over 44
    /// frames). The 45th step is clamped from 0.45 to the remaining 0.1. An empty grid (height 0)
    /// skips the loop.
    /// </summary>
    private IEnumerator FillBoard()
    {
        // Create tiles
        List<Tile> tiles = DataCenter.GameData.grid.GetAllTiles();
        for (int i = 0; i < tiles.Count; i++)
        {
            TilePrefab newTilePrefab = tilePool.AcquireTile(tiles[i], true);
            newTilePrefab.transform.SetParent(gridGameObject.transform, false);
        }

        float distance = DataCenter.GameData.grid.MaxHeight();
        float speed = 0;
        List<TilePrefab> prefabs = tilePool.GetAllGridPrefabs();
        prefabs.ForEach((p) =>
        {
            p.transform.Translate(0, -distance, 0);
        });

        while (distance > 0)
        {
            speed += acceleration;
            speed = Mathf.Clamp(speed, 0, maxSpeed);
            // Clamping to the remaining distance makes the last step land exactly instead of
            // overshooting.
            speed = Mathf.Clamp(speed, 0, distance);
            distance -= speed;

            prefabs.ForEach((p) =>
                {
                    p.transform.Translate(0f, speed, 0f, Space.Self);
                });

            yield return null;
        }

        // Snaps every prefab to its tile coordinates, removing any float drift from the many small
        // Translate steps.
        prefabs.ForEach((p) =>
        {
            p.transform.localPosition = new Vector3(p.Tile.position.x, p.Tile.position.y, 0);
        });

        // The board is ready, so input is unblocked.
        IsExecutingCommands = false;
    }
    
    /// <summary>
    /// The result keeps the input order: entry i is the prefab for tiles[i]. Callers rely on this
    /// to pair prefabs with the parallel lists in each command.
    /// </summary>
    private List<TilePrefab> GetPrefabsFromTiles(List<Tile> tiles)
    {
        List<TilePrefab> result = new List<TilePrefab>(tiles.Count);

        for (int i=0;i<tiles.Count;i++)
        {
            result.Add(tilePool.GetPrefabAt(tiles[i]));
        }

        return result;
    }

    /// <summary>
    /// Same index pairing as GetPrefabsFromTiles, but looked up by grid cell instead of tile.
    /// </summary>
    private List<TilePrefab> GetPrefabsFromPositions(List<IntVector2> positions)
    {
        List<TilePrefab> result = new List<TilePrefab>(positions.Count);

        for (int i=0;i<positions.Count;i++)
        {
            result.Add(tilePool.GetPrefabAt(positions[i]));
        }

        return result;
    }

    /// <summary>
    /// Writes IsColumnSelected back into the event so the raiser learns whether anything was
    /// picked. An empty column yields false and nothing else changes.
    /// </summary>
    private void HandleColumnSelectedEvent(ColumnSelectedEvent evt)
    {
        sourceColumn = evt.columnId;

        selectedTiles = GetPrefabsFromTiles(DataCenter.GameData.grid.GetTilesInColumn(sourceColumn));

        if (selectedTiles.Count > 0)
        {
            // The selected tiles stay in the grid; only their prefabs are marked Grabbed and
            // lifted.
            evt.IsColumnSelected = true;

            pointColumn.SetActive(true);

            List<Vector3> belowPositions = new List<Vector3>(selectedTiles.Count);

            // Generate markers below selected tiles
            for (int i = 0; i < selectedTiles.Count; i++)
            {
                // Source marker

                TilePrefab sourceMarker = tilePool.AcquireTile(selectedTiles[i].Tile, false);
                sourceMarker.transform.SetParent(gridGameObject.transform, false);
                sourceMarker.State = TilePrefabState.Marker;

                sourceMarkers.Add(sourceMarker);

                // Point marker

                TilePrefab pointMarker = tilePool.AcquireTile(selectedTiles[i].Tile, false);
                pointMarker.transform.SetParent(gridGameObject.transform, false);
                pointMarker.State = TilePrefabState.Pointer;

                pointMarkers.Add(pointMarker);

                // Variables for animation

                selectedTiles[i].State = TilePrefabState.Grabbed;

                // Stacks the grabbed tiles just above the board. Example: 3 tiles with
                // BoardTotalHeight 10 go to y 10, 10.1, 10.2 and z 0, 0.001, 0.002, so each gets a
                // distinct depth.
                belowPositions.Add(new Vector3(sourceColumn, DataCenter.StaticData.BoardTotalHeight + i * 0.1f, 0.001f * i));
            }

            // PointSequence finishes its work before its first yield, so StartCoroutine applies it
            // immediately.
            StartCoroutine(PointSequence(sourceColumn));
            // changeX is false, so this lift never overwrites the x that PointSequence writes when
            // the player slides to another column.
            StartCoroutine(SmoothMove(selectedTiles, belowPositions, smoothMoveTimePerTile, false));
        }
        else
        {
            evt.IsColumnSelected = false;
        }
    }

    /// <summary>
    /// Each slide recomputes markers and the beam for the new destination column.
    /// </summary>
    private void HandleColumnSlideEvent(ColumnSlideEvent evt)
    {
        StartCoroutine(PointSequence(evt.destColumnId));
    }

    /// <summary>
    /// Puts the point markers on the landing rows, starting one above the column's top tile. Over
    /// the source column they are parked at (-100, -100). It then stretches pointColumn over the
    /// free space and shifts the grabbed tiles sideways. Example: BoardTotalHeight 10, MaxHeight 3
    /// (row 4) and 2 selected tiles elsewhere give size 4 and y 7.5, spanning 5.5 to 9.5.
    /// </summary>
    public IEnumerator PointSequence(int column)
    {
        int row = DataCenter.GameData.grid.MaxHeight(column) + 1;

        // Show point marker
        for (int i = 0; i < pointMarkers.Count; i++)
        {
            if (column == sourceColumn)
            {
                pointMarkers[i].SetPrefabPosition(-100, -100);
            }
            else
            {
                pointMarkers[i].SetPrefabPosition(column, row + i);
            }
        }

        float size = DataCenter.StaticData.BoardTotalHeight - row;
        if (column != sourceColumn)
            size -= selectedTiles.Count;

        float y = DataCenter.StaticData.BoardTotalHeight - 0.5f * (size + 1);

        pointColumn.transform.localPosition = new Vector3(column, y, 0);
        pointColumn.transform.localScale = new Vector3(1, size, 1);
        // Reads selectedTiles[0], so it is only reached with a non-empty selection. The selection
        // handler checks this, and slides follow a selection.
        pointColumn.GetComponentInChildren<Renderer>().material.SetColor("_EmisColor", selectedTiles[0].MainColor);

        for (int i = 0; i < selectedTiles.Count; i++)
        {
            Vector3 pos = selectedTiles[i].transform.localPosition;
            pos.x = column;
            selectedTiles[i].transform.localPosition = pos;
        }

        // All the work is done above this single-frame yield.
        yield return 0;
    }

    /// <summary>
    /// Markers and the beam are removed on every drop. Dropping on the source column cancels the
    /// move. Otherwise the selection list is emptied and the turn starts; HandleMoveCommand finds
    /// the same prefabs again through the command's original tiles.
    /// </summary>
    private void HandleColumnDropEvent(ColumnDropEvent evt)
    {
        ClearMarkers();

        pointColumn.SetActive(false);

        if (evt.sourceColumnId == evt.destColumnId)
        {
            // Perform smooth move to origin position
            StartCoroutine(CancelMove());
        }
        else
        {
            selectedTiles.Clear();
            StartCoroutine(ProcessTurn(evt.sourceColumnId, evt.destColumnId));
        }
    }

    /// <summary>
    /// The grabbed prefabs' Tile positions never changed, so SmoothMove(selectedTiles) brings them
    /// back to their original cells.
    /// </summary>
    public IEnumerator CancelMove()
    {
        IsExecutingCommands = true;
        for (int i = 0; i < selectedTiles.Count; i++)
        {
            selectedTiles[i].State = TilePrefabState.Normal;
        }
        yield return SmoothMove(selectedTiles);
        selectedTiles.Clear();

        IsExecutingCommands = false;
    }
    
    /// <summary>
    /// Returns both marker sets to the pool and empties the lists, ready for the next selection.
    /// </summary>
    private void ClearMarkers()
    {
        for (int i = 0; i < sourceMarkers.Count; i++)
        {
            tilePool.ReleaseTile(sourceMarkers[i]);
        }

        sourceMarkers.Clear();

        for (int i = 0; i < pointMarkers.Count; i++)
        {
            tilePool.ReleaseTile(pointMarkers[i]);
        }

        pointMarkers.Clear();
    }

    #endregion

    #region Controllers
    #region MainGame

    /// <summary>
    /// Blocks input for the whole turn. Combos are first looked for among the moved tiles, then
    /// among the tiles gravity moved in the previous round. The loop ends when gravity moves
    /// nothing or a round finds no combo. comboCount numbers the rounds 1, 2, 3…, and
    /// deletedTilesCount is the running total sent with each ScoreAccumulateEvent.
    /// </summary>
    private IEnumerator ProcessTurn(int source, int dest)
    {
        IsExecutingCommands = true;

        MoveCommand moveCommand = boardLogic.PerformMove(source, dest);
        allCommands.Push(moveCommand);

        yield return HandleMoveCommand(moveCommand);

        int comboCount = 0;
        int deletedTilesCount = 0;
        List<Tile> movedTiles = moveCommand.movedTiles;
        while (movedTiles.Count > 0)
        {
            // Try to find combos
            RemoveCommand removeCommand = boardLogic.PerformCombo(movedTiles);

            if (removeCommand.tiles.Count == 0)
            {
                break; // No more combos
            }
            allCommands.Push(removeCommand);

            DataCenter.GameData.HandleComboUp(++comboCount);
            deletedTilesCount += removeCommand.tiles.Count;

            EventDispatcher.Raise<ScoreAccumulateEvent>(new ScoreAccumulateEvent(deletedTilesCount));

            // Clip index is the combo factor clamped to the array length, minus one. Example:
            // factor 5 with 3 clips plays index 2; factor 1 plays index 0.
            int comboAudioCounter = Mathf.Min(DataCenter.GameData.comboFactor, matchAudioClip.Length) - 1;
            SoundManager.instance.PlaySingle(matchAudioClip[comboAudioCounter]);

            yield return HandleRemoveCommand(removeCommand);

            // Find gravity
            GravityCommand gravityCommand = boardLogic.PerformGravity();
            allCommands.Push(gravityCommand);

            yield return HandleGravityCommand(gravityCommand);

            movedTiles = gravityCommand.updatedTiles;
        }

        DataCenter.GameData.combos.Add(comboCount);
        DataCenter.GameData.AddScore(deletedTilesCount);

        // Undo later subtracts exactly this product, using the combo factor as it stands after
        // this turn's combos.
        allCommands.Push(new ScoreCommand(deletedTilesCount * DataCenter.GameData.comboFactor));

        // No new line is added if the combos left the logic in a game-over state.
        if (!boardLogic.IsGameOver)
        {
            int topLineNumber = DataCenter.GameData.lineNumber - DataCenter.StaticData.BoardPreviewRows;
            bool isWhiteLine = topLineNumber % DataCenter.StaticData.WhiteLineFactor == 0;

            SoundManager.instance.PlaySingle(isWhiteLine ? whiteLine : nextLine);
                
            // The post-increment hands the command the current number and advances the counter.
            // UndoNewLineCommand decrements it back.
            NewLineCommand newLineCommand = boardLogic.PerformNewLine(DataCenter.GameData.lineNumber++);
            allCommands.Push(newLineCommand);
            
            yield return HandleNewLineCommand(newLineCommand, isWhiteLine);
            
            EventDispatcher.Raise<EndOfTurnEvent>(new EndOfTurnEvent());
        }

        // Checked again because the added line can itself end the game. On game over nothing is
        // saved and input stays blocked; only a game-over undo lifts the block.
        if (!boardLogic.IsGameOver)
        {
            DataCenter.SaveGameData();
            IsExecutingCommands = false;
        }
        else
        {
            yield return HandleGameOver();
        }
    }

    /// <summary>
    /// Requires both a remaining undo charge and recorded history.
    /// </summary>
    bool CanUseUndo
    {
        get
        {
            return (DataCenter.GameData.undosAvailable > 0) && (allCommands.Count > 0);
        }
    }
    
    /// <summary>
    /// After a game over, undo is allowed even though input is still blocked. Clearing IsGameOver
    /// makes HandleGameOver's fade stop within two frames; this coroutine waits one frame, then
    /// restores tile states row by row from the bottom. In normal play, undo is refused while a
    /// turn is animating.
    /// </summary>
    IEnumerator ProcessUndo()
    {
        if (!CanUseUndo)
        {
            yield break;
        }

        if (IsGameOver)
        {
            IsGameOver = false;
            yield return null;

            EventDispatcher.Raise<UndoStartEvent>(new UndoStartEvent());

            int maxLine = DataCenter.GameData.grid.MaxHeight();
            List<TilePrefab> prefabs = tilePool.GetAllPrefabs();

            for (int line = 0; line <= maxLine; line++)
            {
                for (int j = 0; j < prefabs.Count; j++)
                {
                    if (prefabs[j].Tile.position.y == line)
                    {
                        prefabs[j].State = TilePrefabState.Normal;
                    }
                }

                yield return null;
            }
        }
        else
        {
            if (IsExecutingCommands)
            {
                yield break;
            }

            EventDispatcher.Raise<UndoStartEvent>(new UndoStartEvent());
        }

        IsExecutingCommands = true;

        DataCenter.GameData.UseUndo();
        // Undo resets the combo factor to 2 with an empty timer. UpdateComboFactor is frozen until
        // input unblocks; on its next frame it sees the timer at or below zero and can lower the
        // factor again.
        DataCenter.GameData.comboFactor = 2; // x2
        DataCenter.GameData.comboTimer = 0;

        // Pops in reverse push order: the new line first, then the score, then gravity/remove
        // pairs newest first, and finally the move, which ends the loop. Because gravity is undone
        // before its remove, the cells are free again when the removed tiles are put back.
        while (allCommands.Count > 0)
        {
            GameCommand command = allCommands.Pop();
            if (command is MoveCommand)
            {
                yield return UndoMoveCommand(command as MoveCommand);
                break;
            }
            else if (command is RemoveCommand)
            {
                yield return UndoRemoveCommand(command as RemoveCommand);
            }
            else if (command is GravityCommand)
            {
                yield return UndoGravityCommand(command as GravityCommand);
            }
            else if (command is NewLineCommand)
            {
                yield return UndoNewLineCommand(command as NewLineCommand);
            }
            else if (command is ScoreCommand)
            {
                DataCenter.GameData.score -= (command as ScoreCommand).score;
                EventDispatcher.Raise<ScoreUpdateEvent>(new ScoreUpdateEvent());
            }
            else if (command is RestartCommand)
            {
                break;
            }
        }
        
        DataCenter.SaveGameData();

        EventDispatcher.Raise<UndoFinishEvent>(new UndoFinishEvent());

        IsExecutingCommands = false;
    }

    /// <summary>
    /// Prefabs are found through the pre-move tiles and paired by index with movedTiles. Both lists
    /// must therefore share order, and movedTiles must be no longer than originalTiles. Setting
    /// Normal ends the Grabbed look before the prefabs glide to their new cells.
    /// </summary>
    private IEnumerator HandleMoveCommand(MoveCommand mc)
    {
        List<TilePrefab> prefabs = GetPrefabsFromTiles(mc.originalTiles);

        for (int i = 0; i < mc.movedTiles.Count; i++)
        {
            prefabs[i].Tile = new Tile(mc.movedTiles[i]);
            prefabs[i].State = TilePrefabState.Normal;
        }

        yield return SmoothMove(prefabs);
    }

    /// <summary>
    /// The grid is restored before any animation. The prefabs then move in three stages: straight
    /// up above the board in the current column, across to the original column, and down into the
    /// original cells. The first stage's x target is the current x, so only y changes there.
    /// </summary>
    private IEnumerator UndoMoveCommand(MoveCommand mc)
    {
        List<TilePrefab> tiles = GetPrefabsFromTiles(mc.movedTiles);

        List<Vector3> positions = new List<Vector3>(tiles.Count);

        // Step 1: set locals

        DataCenter.GameData.grid.RemoveTiles(mc.movedTiles);
        DataCenter.GameData.grid.SetTiles(mc.originalTiles);

        for (int i=0;i<tiles.Count;i++)
        {
            positions.Add(new Vector3(tiles[i].transform.localPosition.x, DataCenter.StaticData.BoardTotalHeight + 0.1f * i, 0.001f * i));
        }

        yield return SmoothMove(tiles, positions, smoothMoveTimePerTile, true, true);

        for (int i = 0; i < tiles.Count; i++)
        {
            positions[i] = new Vector3(mc.originalTiles[i].position.x, DataCenter.StaticData.BoardTotalHeight + 0.1f * i, 0.001f * i);
        }

        yield return SmoothMove(tiles, positions, smoothMoveTimePerTile, true, true);

        for (int i = 0; i < tiles.Count; i++)
        {
            // SmoothMove(tiles) below reads each prefab's Tile.position, so the positions must be
            // restored before that call.
            tiles[i].Tile.position = mc.originalTiles[i].position;
        }

        yield return SmoothMove(tiles);
    }

    /// <summary>
    /// Shows the match state for 0.2 s, then starts dissolving (release plus explosion effect) in
    /// parallel with a collapse. Example: matched tiles in one column at rows 3, 4 and 5 all slide
    /// to y 3, while matched tiles in other columns keep their own lowest row. Only 0.05 s is
    /// awaited afterwards, so gravity begins while the dissolve is still running.
    /// </summary>
    private IEnumerator HandleRemoveCommand(RemoveCommand command)
    {
        List<TilePrefab> newPrefabs = GetPrefabsFromTiles(command.tiles);

        for (int i = 0; i < newPrefabs.Count; i++)
        {
            newPrefabs[i].State = TilePrefabState.Match;
        }

        yield return new WaitForSeconds(0.2f);

        StartCoroutine(SmoothDissolve(newPrefabs, DissolveOptions.Explode | DissolveOptions.Release));

        List<Vector3> positions = new List<Vector3>(newPrefabs.Count);

        for (int i = 0; i < newPrefabs.Count; i++)
        {
            Vector3 endPosition = newPrefabs[i].transform.localPosition;
            for (int j = 0; j < newPrefabs.Count; j++)
            {
                if (newPrefabs[i] == newPrefabs[j])
                    continue;

                if (newPrefabs[i].Tile.position.x == newPrefabs[j].Tile.position.x)
                {
                    if (newPrefabs[j].Tile.position.y < endPosition.y)
                    {
                        endPosition.y = newPrefabs[j].Tile.position.y;
                    }
                }
            }

            positions.Add(endPosition);
        }

        StartCoroutine(SmoothMove(newPrefabs, positions, smoothMoveTimePerTile, true, true));

        yield return new WaitForSeconds(0.05f);
    }
    /// <summary>
    /// The original prefabs were released by SmoothDissolve, so fresh ones are acquired at the
    /// restored tiles' positions and appear without animation.
    /// </summary>
    private IEnumerator UndoRemoveCommand(RemoveCommand rc)
    {
        DataCenter.GameData.grid.SetTiles(rc.tiles);

        for (int i = 0; i < rc.tiles.Count; i++)
        {
            TilePrefab newTilePrefab = tilePool.AcquireTile(rc.tiles[i], true);
            newTilePrefab.transform.SetParent(gridGameObject.transform, false);
        }
        yield return 0;
    }

    /// <summary>
    /// startPositions[i] pairs with updatedTiles[i]. Prefabs are looked up at their old cells
    /// before being retargeted to the new ones.
    /// </summary>
    private IEnumerator HandleGravityCommand(GravityCommand command)
    {
        List<TilePrefab> prefabs = GetPrefabsFromPositions(command.startPositions);
        
        for (int i = 0; i < prefabs.Count; i++)
        {
            prefabs[i].Tile.position = command.updatedTiles[i].position;
        }

        yield return SmoothMove(prefabs);
    }

    /// <summary>
    /// The grid is reverted first: moved tiles are taken out and written back at their starting
    /// cells. Their prefabs are then found at the final cells and sent back to the start positions.
    /// </summary>
    private IEnumerator UndoGravityCommand(GravityCommand gc)
    {
        // Do locals
        DataCenter.GameData.grid.RemoveTiles(gc.updatedTiles);
        for (int i = 0; i < gc.updatedTiles.Count; i++)
        {
            DataCenter.GameData.grid[gc.startPositions[i].x, gc.startPositions[i].y] = gc.updatedTiles[i];
        }

        List<TilePrefab> prefabs = GetPrefabsFromPositions(gc.finalPositions);

        for (int i = 0; i < prefabs.Count; i++)
        {
            prefabs[i].Tile.position = gc.startPositions[i];
        }

        yield return SmoothMove(prefabs);
    }

    private IEnumerator HandleNewLineCommand(NewLineCommand nlc, bool isWhiteLine)
    {
        // Collected before the new row is acquired, so only the existing tiles are shifted up a
        // row.
        List<TilePrefab> currentBoard = tilePool.GetAllGridPrefabs();
        List<TilePrefab> newLines = new List<TilePrefab>();

        currentBoard.ForEach((t) =>
        {
            t.Tile.position.y++;
        });

        // Reads BoardWidth entries from nlc.tiles, so the command must hold at least one tile per
        // column.
        for (int i = 0; i < DataCenter.StaticData.BoardWidth; i++)
        {
            TilePrefab newTile = tilePool.AcquireTile(nlc.tiles[i], true);
            newTile.transform.SetParent(gridGameObject.transform, false);
            newLines.Add(newTile);
        }

        // The reversed dissolve lets the new row appear while the board rises. Only the rise is
        // awaited.
        StartCoroutine(SmoothDissolve(newLines, DissolveOptions.Reversed));

        yield return SmoothMove(currentBoard);

        if (isWhiteLine)
        {
            // Happens after the rise animation has finished.
            DataCenter.GameData.RechargeUndo();
        }
    }

    private IEnumerator UndoNewLineCommand(NewLineCommand nlc)
    {
        // Both prefab lists are gathered before the grid changes.
        List<TilePrefab> currentBoard = tilePool.GetAllGridPrefabs();
        List<TilePrefab> newLines = GetPrefabsFromTiles(nlc.tiles);

        DataCenter.GameData.grid.RemoveTiles(nlc.tiles);
        DataCenter.GameData.grid.ApplyGravity(null, null);

        currentBoard.ForEach((t) =>
        {
            t.Tile.position.y--;
        });

        yield return SmoothMove(currentBoard);

        newLines.ForEach((t) =>
        {
            tilePool.ReleaseTile(t);
        });

        // Mirrors the post-increment done when the line was added.
        DataCenter.GameData.lineNumber--;
    }

    /// <summary>
    /// Blanks the board from the top row down, two frames per row. It exits quietly if an undo
    /// clears IsGameOver meanwhile. The tutorial raises LevelFailedEvent, whose handler from Awake
    /// stops every coroutine on this object; other games open GameOverPopup.
    /// </summary>
    private IEnumerator HandleGameOver()
    {
        IsGameOver = true;
        SoundManager.instance.PlaySingle(death);
        EventDispatcher.Raise<GameOverEvent>(new GameOverEvent());

        int line = DataCenter.GameData.grid.MaxHeight();
        List<TilePrefab> prefabs = tilePool.GetAllPrefabs();
        while (line >= 0)
        {
            for (int j = 0; j < prefabs.Count; j++)
            {
                if (prefabs[j].Tile.position.y == line)
                {
                    prefabs[j].State = TilePrefabState.Blank;
                }
            }

            yield return null;
            yield return null;

            if (!IsGameOver)
            {
                yield break;
            }

            line--;
        }

        if (!DataCenter.GameData.IsTutorial)
        {
            Menu<GameOverPopup>.Open();
        }
        else
        {
            EventDispatcher.Raise<LevelFailedEvent>(new LevelFailedEvent());
        }
    }

    #endregion

    #region Animations

    /// <summary>
    /// Values are distinct bits, so options combine with |, as in Explode | Release.
    /// </summary>
    public enum DissolveOptions
    {
        None = 0,
        Reversed = 1,
        Release = 2,
        Explode = 4,
    }

    /// <summary>
    /// Drives Compression from 0 toward 1 along easingCurve, or from 1 toward 0 with Reversed, over
    /// dissolveTime seconds. Pausing holds the current value. With Release, each prefab is returned
    /// to the pool after the last step, with a colored effect first when Explode is also set.
    /// </summary>
    public IEnumerator SmoothDissolve(List<TilePrefab> prefabs, DissolveOptions options)
    {
        float currentTimeline = 0;
        while (currentTimeline < dissolveTime)
        {
            currentTimeline += Time.deltaTime;
            float currentOffset = easingCurve.Evaluate(currentTimeline / dissolveTime);
            if ((options & DissolveOptions.Reversed) > 0)
            {
                currentOffset = 1 - currentOffset;
            }

            for (int i = 0; i < prefabs.Count; i++)
            {
                prefabs[i].Compression = currentOffset;
            }

            do
            {
                yield return null;
            } while (IsPaused);
        }

        if ((options & DissolveOptions.Release) > 0)
        {
            for (int i = 0; i < prefabs.Count; i++)
            {
                if ((options & DissolveOptions.Explode) > 0)
                {
                    vfxPool.ShowVFX(prefabs[i].transform.position, prefabs[i].transform.rotation, prefabs[i].MainColor);
                }

                tilePool.ReleaseTile(prefabs[i]);
            }
        }
    }

    /// <summary>
    /// Targets each prefab's Tile.position with z 0, using smoothMoveTimePerTile as the duration.
    /// </summary>
    public IEnumerator SmoothMove(List<TilePrefab> prefabs)
    {
        List<Vector3> endPositions = new List<Vector3>();
        for (int i = 0; i < prefabs.Count; i++)
        {
            endPositions.Add(new Vector3(prefabs[i].Tile.position.x, prefabs[i].Tile.position.y, 0));
        }

        return SmoothMove(prefabs, endPositions, smoothMoveTimePerTile);
    }

    /// <summary>
    /// Start positions are captured when the coroutine first runs, not when it is created. Each
    /// frame x and y are interpolated between start and end, while z keeps its current value. The
    /// last step evaluates the curve at a ratio of 1 or slightly above, and no separate snap
    /// follows. A duration of 0 or less moves nothing.
    /// </summary>
    public IEnumerator SmoothMove(List<TilePrefab> prefabs, List<Vector3> endPositions, float duration, bool changeX = true, bool changeY = true)
    {
        List<Vector3> startPositions = new List<Vector3>();
        for (int i = 0; i < prefabs.Count; i++)
        {
            startPositions.Add(prefabs[i].transform.localPosition);
        }
        
        float currentTimeline = 0;
        while (currentTimeline < duration)
        {
            currentTimeline += Time.deltaTime;
            float currentOffset = easingCurve.Evaluate(currentTimeline / duration);

            for (int i = 0; i < prefabs.Count; i++)
            {
                Vector3 newPos = prefabs[i].transform.localPosition;

                if (changeX)
                {
                    newPos.x = Mathf.Lerp(startPositions[i].x, endPositions[i].x, currentOffset);
                }

                if (changeY)
                {
                    newPos.y = Mathf.Lerp(startPositions[i].y, endPositions[i].y, currentOffset);
                }

                prefabs[i].transform.localPosition = newPos;
            }

            do
            {
                yield return null;
            } while (IsPaused);
        }
    }

    /// <summary>
    /// Fades preview rows linearly toward the top. Example: BoardPreviewRows 5 gives max 4, so row
    /// 0 yields 1 - (1/8)·4 = 0.5 and row 4 yields 1. Rows outside 0 to max are clamped first.
    /// </summary>
    private float GetTopGridAlpha(int row)
    {
        int max = DataCenter.StaticData.BoardPreviewRows - 1;
        row = Mathf.Clamp(row, 0, max);
        return 1f - ((1f / (max * 2)) * (max - row));
    }

    #endregion
    #endregion
}
