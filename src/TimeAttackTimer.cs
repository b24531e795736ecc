/*
 * Shows a time-attack clock that refreshes every half second. Start polls forever, first waiting
 * frame by frame until player and game data both exist. The timer is shown only when
 * reset-on-time-attack is on and the score is below the static time-attack score, and the
 * formatted game time is written on every poll.
 */
using System.Collections;
using System.Collections.Generic;
using FENRANO.EventsService;
using UnityEngine;
using UnityEngine.UI;

public class TimeAttackTimer : MonoBehaviour
{
    [SerializeField] private Text timer;
        
    private IEventHandler<GameDataLoadedEvent> gameDataLoadedEventHandler;

    private void Awake()
    {
        timer.enabled = false;
        gameDataLoadedEventHandler = EventDispatcher.RegisterEventHandler<GameDataLoadedEvent>(HandleGameDataLoadedEvent);
    }

    private void OnDestroy()
    {
        EventDispatcher.UnregisterEventHandler(gameDataLoadedEventHandler);
    }

    IEnumerator Start()
    {
        // One wait object is reused on every pass instead of a new one being created each half
        // second.
        WaitForSeconds waitForHalfSecond = new WaitForSeconds(0.5f);
        while (true)
        {
            while (DataCenter.PlayerData == null || DataCenter.GameData == null)
            {
                yield return null;
            }

            timer.enabled = DataCenter.PlayerData.resetOnTimeAttack && DataCenter.GameData.score < DataCenter.StaticData.TimeAttackScore;
            
            timer.text = DataCenter.TimeAttackString(DataCenter.GameData.gameTime);
            
            yield return waitForHalfSecond;
        }
    }

    private void HandleGameDataLoadedEvent(GameDataLoadedEvent evt)
    {
        // The text is cleared when a game loads, and the next poll writes the time again.
        timer.text = string.Empty;
    }
}
