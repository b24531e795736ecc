/// <summary>
/// Holds the player's saved profile: name, sound settings, flags and a StatsData record, which
/// DataCenter saves as JSON. The Handle methods fold the current DataCenter.GameData into the stats
/// at turn end, on failure, on a time attack and on undo, so game data must be loaded when they
/// run. The sound setters raise SoundDataModifiedEvent only when the value actually changes.
/// </summary>
[System.Serializable]
public class PlayerData
{
    public string version;
    public string name = "Anonymous";
    public bool isNewPlayer = true;
    public bool hasPostedHighScore = false;
    public bool resetOnTimeAttack = false;
    public StatsData statsData = new StatsData();

    public bool sfxOn = true;
    public bool musicOn = true;
    
    public PlayerData()
    {
        
    }

    public void HandleEndOfTurnEvent()
    {
        if (DataCenter.GameData.score > statsData.highScore)
        {
            statsData.highScore = DataCenter.GameData.score;
            // A new high score marks the score as not yet posted.
            hasPostedHighScore = false;
        }
        statsData.totalLines++;
        if(DataCenter.GameData.comboFactor > statsData.highestCombo)
        {
            statsData.highestCombo = DataCenter.GameData.comboFactor;
        }
    }

    public void HandleLevelFailedEvent()
    {
        statsData.lastScores.Add(DataCenter.GameData.score);
        // Keeps only the ten most recent scores, dropping the oldest first.
        if(statsData.lastScores.Count > 10)
        {
            statsData.lastScores.RemoveAt(0);
        }
        statsData.totalGames++;
    }

    public void HandleTimeAttackEvent()
    {
        // A stored time of zero means no time has been recorded yet, so the first result is always
        // taken.
        if (statsData.timeAttack == 0
            || DataCenter.GameData.gameTime < statsData.timeAttack)
        {
            statsData.timeAttack = DataCenter.GameData.gameTime;
        }
    }

    public void HandleUndoEvent()
    {
        statsData.totalUndos++;
    }

    public void SetSfx(bool on)
    {
        if (sfxOn != on)
        {
            sfxOn = on;
            FENRANO.EventsService.EventDispatcher.Raise(new FENRANO.EventsService.SoundDataModifiedEvent());
        }
    }
    public void SetMusic(bool on)
    {
        if (musicOn != on)
        {
            musicOn = on;
            FENRANO.EventsService.EventDispatcher.Raise(new FENRANO.EventsService.SoundDataModifiedEvent());
        }
    }
}
