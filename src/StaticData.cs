/*
 * Game tuning values with their defaults, created by DataCenter.LoadStaticData. BoardTotalHeight
 * adds the preview rows to the board height, giving 13 with the defaults.
 */
using System;
using UnityEngine;

[Serializable]
public class StaticData
{


    public float ComboTimer = 5;
    public int BoardPreviewRows = 3;
    public int BoardWidth = 7;
    public int BoardHeight = 10;
    public int BlankColor = 4;
    public int WhiteLineFactor = 25;
    public int UndoStartAmount = 7;
    public int UndoRechargeAmount = 7;
    public int UndoMaxAmount = 7;
    public int TimeAttackScore = 1000;

    public int BoardTotalHeight { get { return BoardHeight + BoardPreviewRows; } }
}
