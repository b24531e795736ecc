/*
 * Player statistics saved inside PlayerData, which trims lastScores to the ten latest scores.
 */
using System.Collections.Generic;

[System.Serializable]
public class StatsData
{
    public int highScore;
    public int timeAttack;
    public int highestCombo;
    public int totalMinutes;
    public int totalGames;
    public int totalLines;
    public int totalUndos;
    public List<int> lastScores = new List<int>();
}
