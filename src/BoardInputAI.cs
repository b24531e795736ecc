/*
 * Runs a self-playing tutorial demo of the board. A TutorialEvent with running set starts the Play
 * coroutine. Each turn it scores every pair of source and destination columns on fresh copies of
 * the saved grid, then raises the same column selected, slide and drop events as touch input while
 * moving a hand graphic across the columns. FindBestMove hands its choice to Play through the
 * sourceColumn and destColumn fields. InputBlockEvent keeps isInputBlocked current, so a new turn
 * starts only once the board stops blocking input.
 */
using FENRANO.EventsService;
using FENRANO.Math;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class BoardInputAI : MonoBehaviour
{
    [SerializeField] private GameObject canvas;

    [Header("Hand")]
    [SerializeField] private RectTransform handTransform;

    /// <summary>
    /// Delay ranges for the demo's steps, read again for each wait.
    /// </summary>
    [SerializeField] private MinMaxFloat timeBeforeMoving;
    [SerializeField] private MinMaxFloat timeBeforeSliding;
    [SerializeField] private MinMaxFloat timeBetweenSlides;

    [SerializeField] private MinMaxFloat timeBeforeDropping;

    private BoardLogic boardLogic;
    /// <summary>
    /// Set while FindBestMove searches; Play will not start a move while it is set.
    /// </summary>
    private bool isCalculating = false;
    private bool isInputBlocked = false;

    private int sourceColumn;
    private int destColumn;
    /// <summary>
    /// Width in anchored UI units that the hand travels across; Play divides it by the board width
    /// to get one column's width.
    /// </summary>
    [SerializeField] private float gridSize = 556;
    private IEventHandler<InputBlockEvent> inputBlockEventHandler;
    private IEventHandler<TutorialEvent> tutorialEventHandler;

    private void Awake()
    {
        boardLogic = new BoardLogic();
        // Hides the canvas and hand until a tutorial starts.
        StopPlaying();

        inputBlockEventHandler = EventDispatcher.RegisterEventHandler<InputBlockEvent>((evt) => isInputBlocked = evt.block);
        tutorialEventHandler = EventDispatcher.RegisterEventHandler<TutorialEvent>(HandleTutorialEvent);
    }

    private void OnDestroy()
    {
        EventDispatcher.UnregisterEventHandler(inputBlockEventHandler);
        EventDispatcher.UnregisterEventHandler(tutorialEventHandler);
    }

    private void HandleTutorialEvent(TutorialEvent evt)
    {
        if (evt.running)
            StartPlaying();
        else
            StopPlaying();
    }

    /// <summary>
    /// Stops any earlier run, keeps the screen awake and marks the game data as a tutorial. It then
    /// loads the level from the data's seed and starts Play; the default turn count makes the demo
    /// run until StopPlaying.
    /// </summary>
    private void StartPlaying(int numberOfTurns = int.MaxValue)
    {
        StopPlaying();
        Screen.sleepTimeout = SleepTimeout.NeverSleep;

        // Existing game data is saved before the demo uses it; without any, a new one is made so
        // GameData.grid and seed exist for the search.
        if (DataCenter.GameData != null)
        {
            DataCenter.SaveGameData();
        }
        else
        {
            DataCenter.NewGameData(-1, 0);
        }

        DataCenter.GameData.IsTutorial = true;
        boardLogic.SetLevel(DataCenter.GameData.seed);

        canvas.SetActive(true);

        StartCoroutine(Play(numberOfTurns));
    }

    /// <summary>
    /// Ends the demo by resetting both flags, hiding the canvas and hand, restoring the system
    /// sleep setting and stopping every coroutine on this component.
    /// </summary>
    private void StopPlaying()
    {
        isCalculating = false;
        isInputBlocked = false;

        canvas.SetActive(false);
        handTransform.gameObject.SetActive(false);

        Screen.sleepTimeout = SleepTimeout.SystemSetting;
        StopAllCoroutines();
    }

    /// <summary>
    /// Any press on the demo canvas opens EndTutorialMenu.
    /// </summary>
    public void OnPointerDown()
    {
        Menu<EndTutorialMenu>.Open();
    }

    private IEnumerator Play(int numberOfTurns)
    {
        float columnSize = gridSize / DataCenter.StaticData.BoardWidth;
        // Centre of column 0. If BoardWidth were 7, columnSize would be 556 / 7 ≈ 79.43 and the
        // hand would start at -(556 - 79.43) / 2 ≈ -238.29.
        float handStartPosition = -(gridSize - columnSize) / 2;

        while (numberOfTurns > 0)
        {
            float startTime = Time.time;
            FindBestMove();

            // Waits at least timeBeforeMoving after the search began, and while isCalculating is
            // set.
            while (Time.time - startTime < timeBeforeMoving || isCalculating)
            {
                yield return null;
            }

            EventDispatcher.Raise(new ColumnSelectedEvent(sourceColumn));
            handTransform.gameObject.SetActive(true);
            handTransform.anchoredPosition = new Vector2(handStartPosition + sourceColumn * columnSize,
                                                         handTransform.anchoredPosition.y);

            yield return new WaitForSeconds(timeBeforeSliding.Value);

            int currentColumn = sourceColumn;
            // A step of -1 or +1 toward the destination. For example, 1 to 4 raises slide events
            // (1,2), (2,3) and (3,4), one per column crossed.
            int direction = sourceColumn > destColumn ? -1 : 1;
            while (currentColumn != destColumn)
            {
                EventDispatcher.Raise(new ColumnSlideEvent(currentColumn, currentColumn + direction));
                currentColumn += direction;

                float duration = timeBetweenSlides.Value;
                Vector2 startPosition = handTransform.anchoredPosition;
                Vector2 endPosition = new Vector2(startPosition.x + columnSize * direction, startPosition.y);

                // Moves the hand one column over the step's duration.
                for (float t = 0; t < duration; t += Time.deltaTime)
                {
                    handTransform.anchoredPosition = Vector2.Lerp(startPosition, endPosition, t / duration);
                    yield return null;
                }

                // The last frame stops short of t == duration, so the hand is snapped to the exact
                // end point.
                handTransform.anchoredPosition = endPosition;
            }

            yield return new WaitForSeconds(timeBeforeDropping.Value);
            // The drop names the original source and the final column, not the last slide step.
            EventDispatcher.Raise(new ColumnDropEvent(sourceColumn, destColumn));
            handTransform.gameObject.SetActive(false);

            // Waits for whatever the drop started to clear the input block before the next turn.
            while (isInputBlocked)
            {
                yield return null;
            }

            numberOfTurns--;
        }
    }

    /// <summary>
    /// Searches every ordered pair of distinct columns. Only a strictly higher score replaces the
    /// choice, so on a tie the earliest pair wins. If nothing scores, it takes the first pair whose
    /// destination then shows more than one same-type tile at its top. If neither search finds a
    /// pair, both columns stay 0.
    /// </summary>
    private void FindBestMove()
    {
        int maxScore = 0;
        lock (this)
        {
            isCalculating = true;
        }

        sourceColumn = destColumn = 0;

        // Try out the combos and gravity for each possible pair of column moves
        for (int sc = 0; sc < DataCenter.StaticData.BoardWidth; sc++)
        {
            for (int dc = 0; dc < DataCenter.StaticData.BoardWidth; dc++)
            {
                if (sc == dc) continue;
                // Each trial runs on a new deep copy of the saved grid, so trials never see each
                // other's changes or alter the game data.
                boardLogic.SetGrid(new Grid(DataCenter.GameData.grid));

                int score = ProcessTurn(sc, dc);

                if (score > maxScore)
                {
                    sourceColumn = sc;
                    destColumn = dc;
                    maxScore = score;
                }
            }
        }

        if (maxScore == 0)
        {
            for (int sc = 0; sc < DataCenter.StaticData.BoardWidth; sc++)
            {
                for (int dc = 0; dc < DataCenter.StaticData.BoardWidth; dc++)
                {
                    if (sc == dc) continue;
                    Grid tempGrid = new Grid(DataCenter.GameData.grid);
                    boardLogic.SetGrid(tempGrid);

                    ProcessTurn(sc, dc);

                    // GetTilesInColumn returns the unbroken run of same-type tiles from the top of
                    // the column down to the preview rows.
                    List<Tile> tiles = tempGrid.GetTilesInColumn(dc);

                    if (tiles.Count > 1)
                    {
                        sourceColumn = sc;
                        destColumn = dc;
                        break;
                    }
                }
                if (sourceColumn != destColumn)
                {
                    break;
                }
            }
        }

        lock (this)
        {
            isCalculating = false;
        }
    }

    /// <summary>
    /// Scores a simulated move as the number of combo rounds times the tiles removed in all rounds.
    /// Each round checks the tiles that just moved or fell, and rounds end when gravity moves
    /// nothing. For example, rounds removing 3 and then 4 tiles score 2 × 7 = 14, and a move that
    /// clears nothing scores 0.
    /// </summary>
    private int ProcessTurn(int source, int dest)
    {

        MoveCommand moveCommand = boardLogic.PerformMove(source, dest);

        int totalCombos = 0;
        int removedTilesCount = 0;

        List<Tile> tilesToCheck = moveCommand.movedTiles;
        while (tilesToCheck.Count > 0)
        {
            RemoveCommand removeCommand = boardLogic.PerformCombo(tilesToCheck);
            GravityCommand gravityCommand = boardLogic.PerformGravity();

            tilesToCheck = gravityCommand.updatedTiles;

            removedTilesCount += removeCommand.tiles.Count;
            totalCombos++;
        }
        return totalCombos * removedTilesCount;
    }
}
