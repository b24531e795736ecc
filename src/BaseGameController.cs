/*
 * Sets up the shared services of a game scene and reacts to restart and level-failed events. Awake
 * registers two event handlers, which OnDestroy unregisters. Awake also loads localization from
 * the serialized text asset and picks the device culture through a resolver built with EN_US and
 * given every culture the table defines. Start loads a board scene that matches the screen shape,
 * waits one frame, loads static and player data, and starts a coroutine that counts minutes
 * played. Player data is saved on quit and on pause. Subclasses override these methods and call
 * the base versions to keep this setup.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.SceneManagement;
using FENRANO.EventsService;
using FENRANO.Localization;
using FENRANO.Localization.Culture;

public class BaseGameController : MonoBehaviour
{
    [SerializeField]
    protected TextAsset loc;

    [SerializeField]
    protected AudioClip music;


    private IEventHandler<PressRestartButtonEvent> restartEventHandler;
    private IEventHandler<LevelFailedEvent> levelFailedEventHandler;

    protected virtual void Awake()
    {
        restartEventHandler = EventDispatcher.RegisterEventHandler<PressRestartButtonEvent>(HandleRestartEvent);

        // HandleLevelFailedEvent is a coroutine, so the lambda has to start it on this component,
        // and its three-second wait runs without holding up the raise.
        levelFailedEventHandler = EventDispatcher.RegisterEventHandler<LevelFailedEvent>(
            (evt) => StartCoroutine(HandleLevelFailedEvent()));

        Input.multiTouchEnabled = false;
        Application.targetFrameRate = 30;

        //Load Localization management
        Localization.Load(loc.bytes, "default");

        //Add Supported cultures
        DefaultCountryCodeResolver defaultCultureResolver = new DefaultCountryCodeResolver(LanguageCode.EN_US);
        HashSet<CultureDefinition> availableCultures = Localization.GetAllCultureDefinitions();
        foreach (var culture in availableCultures)
        {
            defaultCultureResolver.AddSupportedCulture(culture);
        }

        //Retrieve device culture
        Localization.Culture = CultureUtils.GetDeviceCulture(defaultCultureResolver);
    }
    protected virtual void OnDestroy()
    {
        EventDispatcher.UnregisterEventHandler(restartEventHandler);
        EventDispatcher.UnregisterEventHandler(levelFailedEventHandler);
    }
    protected virtual IEnumerator Start()
    {
        //Select appropriate scene shape
        float ratio = (float)Screen.height / Screen.width;
        // The ratio is height over width. A 1080x2340 screen gives 2.17 and loads the 2.2 board. A
        // 1080x2160 screen gives exactly 2 and falls to the second branch. A 1080x1920 screen
        // gives 1.78 and loads the 1.8 board.
        if (ratio > 2)
        {
            LoadBoardController("Board2D_Ratio2.2");
        }
        else if (ratio > 1.8f)
        {
            LoadBoardController("Board2D_Ratio2");
        }
        else
        {
            LoadBoardController("Board2D_Ratio1.8");
        }

        yield return null;   //Wait for all boards to get the call

        // Data is loaded only after that frame, so an additively loaded board scene has had a
        // frame to come up first.
        DataCenter.LoadStaticData();
        DataCenter.LoadPlayerData();

        StartCoroutine(UpdateTotalPlayTime());
    }
    protected void LoadBoardController(string type)
    {
        // No scene is loaded when a board already exists, so board scenes never stack.
        if (BoardController.Instance == null)
        {
            SceneManager.LoadScene("Scenes/Boards/" + type, LoadSceneMode.Additive);
        }
    }
    protected virtual IEnumerator HandleLevelFailedEvent()
    {
        yield return new WaitForSeconds(3f);
        //start new game on same difficulty
        DataCenter.NewGameData(-1, 0);
    }
    protected virtual void HandleRestartEvent(PressRestartButtonEvent evt)
    {
        // A finished game restarts at once through the level-failed path. Otherwise the player
        // must confirm in RestartPopup, whose Confirm raises the same event.
        if (BoardController.Instance.IsGameOver)
        {
            EventDispatcher.Raise(new LevelFailedEvent());
        }
        else
        {
            Menu<RestartPopup>.Open();
        }
    }

    IEnumerator UpdateTotalPlayTime()
    {
        while (true)
        {
            // One minute is added per 60 seconds of waiting, so a partial minute before the scene
            // ends is never counted.
            yield return new WaitForSeconds(60);
            DataCenter.PlayerData.statsData.totalMinutes++;
        }
    }

    private void OnApplicationQuit()
    {
        DataCenter.SavePlayerData();
    }

    void OnApplicationPause(bool pause)
    {
        // Data is saved only when the app enters pause, not when it resumes.
        if (pause)
        {
            DataCenter.SavePlayerData();
        }
    }
}
