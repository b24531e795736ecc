/*
 * Shows the score, the combo factor and a preview of pending points, all read from
 * DataCenter.GameData. A loaded game resets every display and a combo update rewrites the factor.
 * A score-accumulate event shows the preview, and a score-update event hides it and counts the
 * shown total up to the new score over scoreUpdateTime seconds.
 */
using System.Collections;
using System.Globalization;
using FENRANO.EventsService;
using UnityEngine;
using UnityEngine.UI;

public class ScorePanel : MonoBehaviour {
    public Text scoreText;
    public Text comboText;
    public Text scoreAccumulatorText;

    /// <summary>
    /// This is the score currently on screen and the start point of the next count-up, so it can
    /// differ from GameData.score while a count-up runs.
    /// </summary>
    private int currentScore;
    private NumberFormatInfo nfi;
    private IEventHandler<GameDataLoadedEvent> gameDataLoadedEventHandler;
    private IEventHandler<ComboFactorUpdateEvent> comboFactorUpdateEventHandler;
    private IEventHandler<ScoreAccumulateEvent> scoreAccumulateEventHandler;
    private IEventHandler<ScoreUpdateEvent> scoreUpdateEventHandler;
    
    public float scoreUpdateTime = 1f;
    
    public void Awake()
    {
        gameDataLoadedEventHandler = EventDispatcher.RegisterEventHandler<GameDataLoadedEvent>(HandleGameDataLoadedEvent);
        comboFactorUpdateEventHandler = EventDispatcher.RegisterEventHandler<ComboFactorUpdateEvent>(HandleComboFactorUpdateEvent);
        scoreAccumulateEventHandler = EventDispatcher.RegisterEventHandler<ScoreAccumulateEvent>(HandleScoreAccumulateEvent);
        scoreUpdateEventHandler = EventDispatcher.RegisterEventHandler<ScoreUpdateEvent>(HandleScoreUpdateEvent);
        
        // Nothing in this class shows the combo text again; the handlers only change its text.
        comboText.gameObject.SetActive(false);

        // The invariant culture's format is read-only, so it is cloned before the separator is
        // changed. With this format, "N0" writes 1234567 as "1 234 567".
        nfi = (NumberFormatInfo)CultureInfo.InvariantCulture.NumberFormat.Clone();
        nfi.NumberGroupSeparator = " ";
    }

    private void OnDestroy()
    {
        EventDispatcher.UnregisterEventHandler(gameDataLoadedEventHandler);
        EventDispatcher.UnregisterEventHandler(comboFactorUpdateEventHandler);
        EventDispatcher.UnregisterEventHandler(scoreAccumulateEventHandler);
        EventDispatcher.UnregisterEventHandler(scoreUpdateEventHandler);
    }

    private void OnEnable()
    {
        // GameData can still be null at the first enable; in that case the loaded-game handler
        // fills in the display later.
        if (DataCenter.GameData != null)
        {
            currentScore = DataCenter.GameData.score;
            scoreText.text = currentScore.ToString("N0", nfi);
            scoreAccumulatorText.gameObject.SetActive(false);
        }
    }

    private void HandleGameDataLoadedEvent(GameDataLoadedEvent evt)
    {
        comboText.text = $"{DataCenter.GameData.comboFactor}x";
        currentScore = DataCenter.GameData.score;
        scoreText.text = currentScore.ToString("N0", nfi);
        scoreAccumulatorText.gameObject.SetActive(false);
    }

    private void HandleComboFactorUpdateEvent(ComboFactorUpdateEvent evt)
    {
        comboText.text = $"{DataCenter.GameData.comboFactor}x";
    }

    private void HandleScoreAccumulateEvent(ScoreAccumulateEvent evt)
    {
        scoreAccumulatorText.gameObject.SetActive(true);
        // The preview is the number of deleted tiles times the current factor; for example, 6
        // tiles at 3x shows 18.
        scoreAccumulatorText.text = (evt.deletedTilesCount * DataCenter.GameData.comboFactor).ToString();
    }

    private void HandleScoreUpdateEvent(ScoreUpdateEvent evt)
    {
        scoreAccumulatorText.gameObject.SetActive(false);
        
        // A coroutine cannot start on an inactive object. When the panel is inactive, OnEnable
        // resyncs the score instead.
        if (gameObject.activeInHierarchy)
        {
            // A running count-up is stopped first, so the new one starts from the value already on
            // screen.
            StopAllCoroutines();
            StartCoroutine(UpdateScore());
        }
    }
    
    private IEnumerator UpdateScore()
    {
        int startScore = currentScore;

        for (float t = 0; t < scoreUpdateTime; t += Time.deltaTime)
        {
            // The target score is read again each frame. The cast truncates: going from 100 to 200
            // at t/scoreUpdateTime = 0.25 shows 125.
            currentScore = (int)Mathf.Lerp(startScore, DataCenter.GameData.score, t / scoreUpdateTime);
            scoreText.text = currentScore.ToString("N0", nfi);
            yield return null;
        }

        // The loop ends before the blend reaches 1, so the exact final score is written here.
        currentScore = DataCenter.GameData.score;
        scoreText.text = currentScore.ToString("N0", nfi);
    }
}
