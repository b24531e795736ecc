/*
 * Fills the statistics texts from a StatsData that its owner assigns. Refresh formats counts with
 * a space as the thousands separator and shows zero for last and average score when no scores
 * exist. It turns total minutes into days, hours and minutes with a localized format. OnEnable
 * refreshes only once StatsData is set.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using FENRANO.Localization;
using System.Globalization;
using System.Linq;

public class StatsPanel : MonoBehaviour
{
    [SerializeField]
    Text highScore;
    [SerializeField]
    Text avgScore;
    [SerializeField]
    Text lastScore;
    [SerializeField]
    Text timeAttack;
    [SerializeField]
    Text highestCombo;
    [SerializeField]
    Text totalTime;
    [SerializeField]
    Text totalGames;
    [SerializeField]
    Text totalLines;
    [SerializeField]
    Text totalUndos;

    NumberFormatInfo nfi;

    public StatsData StatsData { get; set; }

    private void Awake()
    {
        //define number separator
        nfi = (NumberFormatInfo)CultureInfo.InvariantCulture.NumberFormat.Clone();
        // Cloning makes the invariant format writable; with N0, 1234567 then prints as "1 234
        // 567".
        nfi.NumberGroupSeparator = " ";
    }

    void OnEnable()
    {
        if (StatsData != null)
        {
            Refresh();
        }
    }

    public void Refresh()
    {
        highScore.text = this.StatsData.highScore.ToString("N0", nfi);

        // A null or empty score list shows "0" for both values instead of reading an element or
        // averaging nothing.
        if (StatsData.lastScores == null || StatsData.lastScores.Count == 0)
        {
            lastScore.text = "0";
            avgScore.text = "0";
        }
        else
        {
            int lastScoreValue = StatsData.lastScores[StatsData.lastScores.Count - 1];
            // The cast truncates, so scores 10 and 15 average to 12.
            int averageScore = (int)StatsData.lastScores.Average();
            lastScore.text = lastScoreValue.ToString("N0", nfi);
            avgScore.text = averageScore.ToString("N0", nfi);
        }

        timeAttack.text = DataCenter.TimeAttackString(this.StatsData.timeAttack);
        highestCombo.text = this.StatsData.highestCombo.ToString();

        // TimeSpan carries minutes upward: 1500 minutes give 1 day, 1 hour, 0 minutes.
        TimeSpan span = new TimeSpan(0, StatsData.totalMinutes, 0);
        // The localized format takes days, hours and minutes as arguments 0, 1 and 2.
        string f = Localization.GetString("DAY_HOUR_MINUTE");
        totalTime.text = string.Format(f, span.Days, span.Hours, span.Minutes);

        totalGames.text = this.StatsData.totalGames.ToString("N0", nfi);
        totalLines.text = this.StatsData.totalLines.ToString("N0", nfi);
        totalUndos.text = this.StatsData.totalUndos.ToString("N0", nfi);
    }

}
