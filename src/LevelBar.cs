/*
 * Declares a per-level line total and two methods, Awake and a new-line handler, whose bodies are
 * empty.
 */
using FENRANO;
using FENRANO.EventsService;
using UnityEngine;
using UnityEngine.UI;

public class LevelBar : MonoBehaviour
{
    private int totalNumberOfLineForCurrentLevel;
    
    public void Awake()
    {
    }

    private void HandleNewLineEvent()
    {
    }
}
