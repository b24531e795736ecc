/*
 * Holds one game's saved state and updates it during play. It scores cleared tiles times the combo
 * factor, raises the combo, and spends and recharges undos, raising an event after each change.
 * The constructor reads StaticData, and the high-score properties read PlayerData, so both must be
 * loaded first.
 */
using FENRANO.EventsService;
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class GameData : ISerializationCallbackReceiver
{


    public int seed;
    public int lineNumber;
    public Grid grid;
    public int score;
    public int comboFactor;
    public float comboTimer;
    public int undosAvailable;
    public int undosUsed;
    public int gameTime;
    public int intermissions;
    public List<int> combos = new List<int>();
    /// <summary>
    /// This field is private and has no SerializeField, so, like the auto-properties, it is not
    /// saved and starts again at zero after a load.
    /// </summary>
    private int maxLineNumber;
    public bool IsTutorial { get; set; }
    public bool IsHighScore
    {
        get
        {
            return score >= DataCenter.PlayerData.statsData.highScore;
        }
    }
    public bool IsBestTimeAttack
    {
        get {
            // A stored timeAttack of zero means no best time yet, so any time counts as best.
            return gameTime < DataCenter.PlayerData.statsData.timeAttack || DataCenter.PlayerData.statsData.timeAttack == 0;
        }
    }
    public bool HasReachedTimeAttack { get; set; }
    public bool IsRestarting { get; set; }

    public GameData()
    {
        lineNumber = 0;

        score = 0;
        comboFactor = 1;
        comboTimer = 0f;
        HasReachedTimeAttack = false;
        
        undosAvailable = DataCenter.StaticData.UndoStartAmount;

        grid = new Grid(DataCenter.StaticData.BoardWidth, DataCenter.StaticData.BoardHeight * 2);
    }
    
    public void OnBeforeSerialize()
    {
    }

    public void OnAfterDeserialize()
    {
        // HasReachedTimeAttack is not serialized, so it is rebuilt from the score after loading. A
        // score exactly equal to TimeAttackScore gives false here.
        HasReachedTimeAttack = score > DataCenter.StaticData.TimeAttackScore;
    }

    public void AddScore(int deletedTilesCount)
    {
        // For example, 4 tiles at combo factor 3 add 12. The sum is clamped so it never goes below
        // zero.
        score = Mathf.Clamp(score + deletedTilesCount * comboFactor, 0, int.MaxValue);
        EventDispatcher.Raise(new ScoreUpdateEvent());
    }

    public void HandleComboUp(int combo)
    {
        // The factor only rises, and the timer is reset to ComboTimer seconds only when it does.
        if (combo > comboFactor)
        {
            comboFactor = combo;
            comboTimer = DataCenter.StaticData.ComboTimer;
            EventDispatcher.Raise(new ComboFactorUpdateEvent());
        }
    }

    public void UseUndo()
    {
        undosUsed++;
        undosAvailable--;
        // Records the highest line reached when any undo was used. RechargeUndo pays out only once
        // lineNumber passes this mark.
        maxLineNumber = Mathf.Max(maxLineNumber, lineNumber);
        EventDispatcher.Raise(new UndoCountUpdateEvent());
    }

    public bool RechargeUndo()
    {
        if (lineNumber > maxLineNumber)
        {
            // With the defaults, 2 undos left plus 7 is 9, which is clamped back to 7.
            undosAvailable += DataCenter.StaticData.UndoRechargeAmount;
            undosAvailable = Mathf.Clamp(undosAvailable, 0, DataCenter.StaticData.UndoMaxAmount);
            EventDispatcher.Raise(new UndoCountUpdateEvent());
            return true;
        }
        return false;
    } 
}
