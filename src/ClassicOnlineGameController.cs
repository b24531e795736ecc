/*
 * Runs classic mode on top of the base controller. After the base Start finishes, it creates the
 * main menu and shows a two-second banner. A new player then gets the tutorial; anyone else gets
 * the HUD and saved game 0. Score updates trigger time attack once the score reaches the static
 * threshold. Tutorial events hide the HUD while the tutorial runs and load the game when it ends.
 * On level failure it can show a high score celebration before starting a new game.
 */
using UnityEngine;
using System.Collections;
using FENRANO.EventsService;
using FENRANO.Localization;

public class ClassicOnlineGameController : BaseGameController
{
    private IEventHandler<ScoreUpdateEvent> scoreUpdateEventHandler;
    private IEventHandler<TutorialEvent> tutorialEventHandler;

    protected override void Awake()
    {
        base.Awake();

        scoreUpdateEventHandler = EventDispatcher.RegisterEventHandler<ScoreUpdateEvent>(HandleScoreUpdateEvent);
        tutorialEventHandler = EventDispatcher.RegisterEventHandler<TutorialEvent>(HandleTutorialEvent);
    }
    protected override void OnDestroy()
    {
        base.OnDestroy();
        EventDispatcher.UnregisterEventHandler(scoreUpdateEventHandler);
        EventDispatcher.UnregisterEventHandler(tutorialEventHandler);
    }
    protected override IEnumerator Start()
    {
        // Yielding the base coroutine waits until player data is loaded, which the isNewPlayer
        // check below needs.
        yield return base.Start();


        MenuManager.Instance.CreateInstance<MainMenuClassicOffline>();

        if (DataCenter.PlayerData.isNewPlayer)
        {
            yield return StartCoroutine(MessageBanner.SetTitle(
                Localization.GetString("TITLE_MAIN"),
                Localization.GetString("TITLE_WELCOME")));

            // The HUD is opened only later, when HandleTutorialEvent gets a TutorialEvent with
            // running false.
            EventDispatcher.Raise(new TutorialEvent(true));
        }
        else
        {
            yield return StartCoroutine(MessageBanner.SetTitle(
                Localization.GetString("TITLE_MAIN"),
                Localization.GetString("TITLE_CLASSIC")));

            Menu<HUD>.Open();
            DataCenter.LoadGameData(0);
        }

        SoundManager.instance.PlayMusic(music);
    }
    protected override IEnumerator HandleLevelFailedEvent()
    {
        yield return null; // wait one frame to cope with simultaneous HighScore event
        if (!DataCenter.GameData.IsTutorial)
        {
            // The celebration is awaited, so the new game starts only after about 7.1 s of menus:
            // 6 s, then 0.1 s, then 1 s.
            if (DataCenter.GameData.IsHighScore)
            {
                yield return StartCoroutine(HighScoreMenu.Celebrate(HighScoreMenu.Mode.HighScore));
            }

            //start new game on same difficulty
            DataCenter.NewGameData(-1, 0);
        }
        else
        {
            //cancels tutorial
            DataCenter.NewGameData(-1, 0);
            // The flag is set again after NewGameData, so the fresh game also stays a tutorial
            // game.
            DataCenter.GameData.IsTutorial = true;
        }
    }

    void HandleScoreUpdateEvent(ScoreUpdateEvent evt)
    {
        // HasReachedTimeAttack is set right after the raise, so the event fires once per game even
        // though later scores stay above the threshold.
        if (!DataCenter.GameData.HasReachedTimeAttack && //not reached time attack
            !DataCenter.GameData.IsTutorial && //not in tutorial mode
            DataCenter.GameData.score >= DataCenter.StaticData.TimeAttackScore) //can reach
        {
            EventDispatcher.Raise(new TimeAttackEvent());
            DataCenter.GameData.HasReachedTimeAttack = true;

            // The popup opens only when the player's option is on; the event has been raised
            // either way.
            if (DataCenter.PlayerData.resetOnTimeAttack)
            {
                Menu<TimeAttackPopup>.Open();
            }
        }
    }
    void HandleTutorialEvent(TutorialEvent evt)
    {
        if (evt.running)
        {
            Menu<HUD>.Close();
        }
        else
        {
            Menu<HUD>.Open();

            // Clearing isNewPlayer sends the next Start into the classic branch instead of the
            // tutorial.
            DataCenter.PlayerData.isNewPlayer = false;
            DataCenter.LoadGameData(0);
        }
    }
}
