/*
 * Shows a timed celebration for a new high score or best time attack. Celebrate hides the HUD and
 * the main menu and fills the texts from player stats. After six seconds it closes, reopens the
 * main menu on its default tab, and a second later opens the HUD. Callers can yield it to wait for
 * the whole sequence.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using FENRANO.EventsService;
using FENRANO.Localization;

public class HighScoreMenu : Menu<HighScoreMenu>
{
    public enum Mode
    {
        HighScore,
        BestTimeAttack
    }

    [SerializeField]
    Text message;

    [SerializeField]
    Text score;


    public static IEnumerator Celebrate(Mode mode)
    {
        Menu<HighScoreMenu>.Open();
        Menu<HUD>.Close();
        // The main menu object is deactivated directly rather than closed, which needs
        // Menu<MainMenu>.Instance to exist and leaves its open flag untouched.
        Menu<MainMenu>.Instance.gameObject.SetActive(false);

        if (mode == Mode.HighScore)
        {
            Menu<HighScoreMenu>.Instance.message.text = Localization.GetString("NEW_HIGHSCORE");
            // N0 formatting uses the current culture's thousands separator here, unlike
            // StatsPanel.
            Menu<HighScoreMenu>.Instance.score.text = DataCenter.PlayerData.statsData.highScore.ToString("N0");
        }
        else if (mode == Mode.BestTimeAttack)
        {
            Menu<HighScoreMenu>.Instance.message.text = Localization.GetString("NEW_TIME_ATTACK");
            Menu<HighScoreMenu>.Instance.score.text = DataCenter.TimeAttackString(DataCenter.PlayerData.statsData.timeAttack);
        }

        yield return new WaitForSeconds(6f);
        Menu<HighScoreMenu>.Close();
        yield return new WaitForSeconds(0.1f);
        Menu<MainMenu>.Open();
        Menu<MainMenu>.Instance.SelectDefaultTab();
        yield return new WaitForSeconds(1f);
        Menu<HUD>.Open();
    }

}
