/*
 * On a time-attack event outside the tutorial, swaps the score panel for a text banner for 2.5
 * seconds. The banner shows a localized label for one second, then the formatted game time for 1.5
 * seconds, and then the score panel comes back. The handler is registered in Awake and removed in
 * OnDestroy.
 */
using System.Collections;
using FENRANO.EventsService;
using FENRANO.Localization;
using UnityEngine;
using UnityEngine.UI;

public class TimeAttackPanel : MonoBehaviour
{
    [SerializeField] private Text timeAttackText;
    [SerializeField] private GameObject scorePanel;
    
    private IEventHandler<TimeAttackEvent> timeAttackEventHandler;

    private void Awake()
    {
        timeAttackEventHandler = EventDispatcher.RegisterEventHandler<TimeAttackEvent>(evt =>
        {
            StartCoroutine(HandleTimeAttackEvent());
        });
    }

    private void OnDestroy()
    {
        EventDispatcher.UnregisterEventHandler(timeAttackEventHandler);
    }

    private IEnumerator HandleTimeAttackEvent()
    {
        if (DataCenter.GameData.IsTutorial)
            yield break;
        
        timeAttackText.enabled = true;
        
        timeAttackText.text = Localization.GetString("LEADERBOARD_FAST");
        scorePanel.SetActive(false);
        yield return new WaitForSeconds(1);
        timeAttackText.text = DataCenter.TimeAttackString(DataCenter.GameData.gameTime);
        yield return new WaitForSeconds(1.5f);
        timeAttackText.enabled = false;
        scorePanel.SetActive(true);
    }
}
