/*
 * Holds the static, player and game data in static properties. It loads and saves player data and
 * numbered game slots as JSON in PlayerPrefs, and announces each load through EventDispatcher.
 * LoadStaticData must run before any GameData is built, because the GameData constructor reads
 * StaticData. When a slot has no usable JSON, LoadGameData falls back to NewGameData, so
 * GameDataLoadedEvent fires in either case.
 */
using FENRANO.EventsService;
using System;
using UnityEngine;

public static class DataCenter
{
    #region Data Accessors

    public static StaticData StaticData { get; private set; }
    public static PlayerData PlayerData { get; private set; }
    public static GameData GameData { get; private set; }
    #endregion

    public static void LoadStaticData()
    {
        StaticData = new StaticData();

        EventDispatcher.Raise(new StaticDataLoadedEvent());
    }

    public static void LoadPlayerData()
    {
        string json = PlayerPrefs.GetString("PlayerData");

        PlayerData = JsonUtility.FromJson<PlayerData>(json);
        if (PlayerData == null)
        {
            PlayerData = new PlayerData();
        }
        EventDispatcher.Raise(new PlayerDataLoadedEvent());
    }

    public static void SavePlayerData()
    {
        if (PlayerData != null)
        {
            // Writes the running app version into the record before each save.
            PlayerData.version = Application.version;
            string json = JsonUtility.ToJson(PlayerData);
            PlayerPrefs.SetString("PlayerData", json);
        }
        else
        {
            Debug.LogWarning("Trying to save game data but is null!");
        }
    }

    /// <summary>
    /// Slot id that SaveGameData appends to its GameData_ key. LoadGameData and NewGameData both
    /// set it before they save or announce anything.
    /// </summary>
    private static int _currentGameId = -1;
    public static void LoadGameData(int id = 0)
    {
        _currentGameId = id;
        string json = PlayerPrefs.GetString(string.Format("GameData_{0}", id));
        GameData = JsonUtility.FromJson<GameData>(json);
        if (GameData == null)
        {
            NewGameData(id: id);
        }
        else
        {
            EventDispatcher.Raise(new GameDataLoadedEvent());
        }
    }

    public static void NewGameData(int level = -1, int id = 0)
    {
        _currentGameId = id;
        // A negative level means no seed was given. Unity's generator is then seeded with the
        // current frame count, and a seed from 0 to int.MaxValue-1 is drawn, because the int Range
        // excludes its upper bound.
        if (level < 0)
        {
            UnityEngine.Random.InitState(Time.frameCount);
            level = UnityEngine.Random.Range(0, int.MaxValue);
        }
        GameData = new GameData();
        GameData.seed = level;
        // The new game is written to its slot before listeners receive GameDataLoadedEvent.
        SaveGameData();
        EventDispatcher.Raise(new GameDataLoadedEvent());
    }

    public static void SaveGameData()
    {
        if (GameData != null)
        {
            // Tutorial games are never written to PlayerPrefs.
            if (GameData.IsTutorial)
                return;


            string json = JsonUtility.ToJson(GameData);
            PlayerPrefs.SetString(string.Format("GameData_{0}",_currentGameId), json);
        }
        else
        {
            Debug.LogWarning("Trying to save game data but is null!");
        }
    }

    public static void ResetData()
    {
        PlayerData = null;
        GameData = null;
    }

    public static string TimeAttackString(int time)
    {
        if (time == 0)
            return "-:--";
        // Seconds become minutes and zero-padded seconds, so 125 gives 2:05 and 59 gives 0:59.
        return String.Format("{0}:{1:d2}", time / 60, time % 60);
    }
}
