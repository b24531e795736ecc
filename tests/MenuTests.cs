/*
 * Drives games through the menus. Game.SavedGame builds prefs, and its optional lambdas adjust the
 * game data and the player data first. Game.Play runs a command script on those prefs, and the
 * assertions read the screens, sounds and mixer lines it prints. Game.Screens splits the output so
 * that index k is the screen after the k-th command and index 0 is the launch screen.
 */
using System.Linq;
using Xunit;

[Collection("engine")]
public class MenuTests
{
    [Fact]
    public void RestartAsksFailsTheLevelCelebratesAHighScoreAndStartsANewGame()
    {
        string[] screens = Game.Screens(Game.Play(Game.SavedGame(Game.Chain, 10), "wait 2", "drag 3 2", "click RestartButton", "click RestartDismiss",
            "click RestartButton", "click RestartConfirm", "wait 5", "wait 1"));
        // Dismissing the popup resumes play, and by then the screen shows the drag's 12 points.
        // Confirming ends the game, and after the waits the high-score screen and then the menu
        // stats count that game.
        Assert.Contains("[RestartPopup]", screens[3]);
        Assert.Contains("[HUD] Score: 12;", screens[4]);
        Assert.DoesNotContain("RestartPopup", screens[4]);
        Assert.EndsWith("[HighScoreMenu] Message: New high score!; Score: 12;", screens[6]);
        Assert.DoesNotContain("HUD", screens[6]);
        Assert.Contains("[MainMenuClassicOffline] HighScore: 12; AvgScore: 12; LastScore: 12;", screens[7]);
        Assert.Contains("TotalGames: 1;", screens[7]);
        Assert.Contains("[HUD] Score: 0;", screens[8]);
        Assert.NotEqual(Game.Board(screens[2]), Game.Board(screens[8]));
        // Restarting from the game-over popup asks nothing and counts the game once.
        string afterGameOver = Game.Play(Game.SavedGame(Game.Full, 30), "wait 2", "drag 0 1", "click GameOverRestart");
        Assert.DoesNotContain("RestartPopup", afterGameOver);
        Assert.Contains("TotalGames: 1;", Game.LastScreen(afterGameOver));
    }

    [Fact]
    public void TimeAttackAtAThousandShowsTheTimeOnceAGameAndNeverInTheTutorial()
    {
        // 990 plus the drag's 12 crosses 1000, and resetOnTimeAttack makes the HUD show the timer.
        string prefs = Game.SavedGame(Game.Chain, 10, g => g.score = 990, p => p.resetOnTimeAttack = true);
        string[] screens = Game.Screens(Game.Play(prefs, "wait 2", "drag 3 2", "wait 1", "wait 1", "click TimeAttackContinue",
            "click UndoButton", "drag 3 2", "click MenuButton"));
        Assert.Contains("[HUD] Score: 990; UndoCounter: 7; Timer: 0:02;", screens[1]);
        Assert.Contains("[HUD] UndoCounter: 7; Timer: 0:04; TimeAttack: Fastest to 1000;\n[TimeAttackPopup] Time: 0:04;", screens[2]);
        Assert.Contains("[HUD] UndoCounter: 7; TimeAttack: 0:05;", screens[3]);
        // Scores of 1000 and up print with a space between the thousands.
        Assert.Contains("[HUD] Score: 1 002; UndoCounter: 7;\n", screens[4]);
        // Undoing and then repeating the winning drag shows no second popup, and the menu keeps
        // the first time of 0:04.
        Assert.DoesNotContain("TimeAttackPopup", screens[5] + screens[7]);
        Assert.Contains("TimeAttack: 0:04;", screens[8]);
        // The same save played as a demo never announces a time attack.
        string tutorial = Game.Play(Game.SavedGame(Game.Chain, 10, g => g.score = 990, p => p.resetOnTimeAttack = true),
            "wait 2", "click MenuButton", "click Options", "click Autoplay", "wait 3");
        Assert.DoesNotContain("Fastest", tutorial);
        Assert.DoesNotContain("TimeAttackPopup", tutorial);
    }

    [Fact]
    public void StatsTabShowsThePlayersStatsAndTheBackKeyClosesTheMenu()
    {
        // The stats are seeded directly so the menu's formatting can be checked. AvgScore shows
        // 102 for (100 + 105) / 2 = 102.5, a TimeAttack of 125 seconds prints as 2:05, and 1500
        // minutes is 1440 + 60, which prints as 1 d 1 h 0 min.
        string prefs = Game.SavedGame(Game.Chain, 10, null, p =>
        {
            p.statsData.highScore = 1234567;
            p.statsData.lastScores.AddRange(new[] { 100, 105 });
            p.statsData.timeAttack = 125;
            p.statsData.highestCombo = 4;
            p.statsData.totalMinutes = 1500;
            p.statsData.totalGames = 1234;
            p.statsData.totalLines = 56789;
            p.statsData.totalUndos = 3;
        });
        string[] screens = Game.Screens(Game.Play(prefs, "wait 2", "click MenuButton", "back"));
        Assert.Contains("[MainMenuClassicOffline] HighScore: 1 234 567; AvgScore: 102; LastScore: 105; TimeAttack: 2:05; HighestCombo: 4; " +
            "TotalTime: 1 d 1 h 0 min; TotalGames: 1 234; TotalLines: 56 789; TotalUndos: 3;", screens[2]);
        Assert.DoesNotContain("MainMenu", screens[3]);
        Assert.Contains("[HUD]", screens[3]);
    }

    [Fact]
    public void OptionsSetTheMixerTheTimeAttackOptionAndStartTheDemo()
    {
        // Split on a newline plus "> ", part k holds the output of the k-th command. Part 4 mutes
        // the music to -80 dB, part 5 mutes the effects and part 6 brings the music back to 0 dB.
        string output = Game.Play(Game.SavedGame(Game.Chain, 10), "wait 2", "click MenuButton", "click Options", "click Music", "click Sound",
            "click Music", "click ResetOnTimeAttack", "click CloseMenu", "click MenuButton", "click Autoplay", "wait 3");
        string[] parts = output.Split("\n> ");
        Assert.Contains("mixer: MusicVolume -80 dB", parts[4]);
        Assert.Contains("mixer: SFXVolume -80 dB", parts[5]);
        Assert.Contains("mixer: MusicVolume 0 dB", parts[6]);
        // After the time-attack toggle the HUD shows a timer. Part 10 starts the demo with no
        // panel on screen, and part 11 plays a two-match chain.
        Assert.Contains("Timer: ", Game.LastScreen(parts[8]));
        Assert.DoesNotContain("[", Game.LastScreen(parts[10]));
        Assert.Contains("sound: Match2", parts[11]);
    }

    [Fact]
    public void LevelsMenuSelectsTheCurrentLevelAndRestartsOnTheChosenOne()
    {
        // The levels command marks the current level, Level 1. Choosing Level 3 moves the marker,
        // and RestartLevel starts a new board with a score of 0.
        string[] screens = Game.Screens(Game.Play(Game.SavedGame(Game.Chain, 10), "wait 2", "levels", "click SelectLevel 3", "click RestartLevel"));
        Assert.Contains("[Frame] TopTitle: REACH infinity; MenuTitle: Levels;", screens[2]);
        Assert.Contains("[LevelsMenu] Name: Level 1; LevelScore: 4242; Star1: *; Star2: *; Selected: <; Name: Level 2; LevelScore: 4242; " +
            "Star1: *; Star2: *; Name: Level 3; LevelScore: 8484; Star1: *; Star2: *; Star3: *; Name: Level 4; LevelScore: 12726; Star1: *; " +
            "Name: Level 5; LevelScore: 16968; Star1: *; Star2: *;", screens[2]);
        Assert.Contains("Name: Level 1; LevelScore: 4242; Star1: *; Star2: *; Name: Level 2;", screens[3]);
        Assert.Contains("Name: Level 3; LevelScore: 8484; Star1: *; Star2: *; Star3: *; Selected: <;", screens[3]);
        Assert.DoesNotContain("LevelsMenu", screens[4]);
        Assert.Contains("[HUD] Score: 0;", screens[4]);
        Assert.NotEqual(Game.Board(screens[3]), Game.Board(screens[4]));
    }

    [Fact]
    public void HudScoreCountsUpAndTheUndoButtonIsOffWithoutUndos()
    {
        // The counter reads 0, the shown score climbs from 2 to 12 over one second, and clicking
        // undo leaves the board as it was.
        string[] screens = Game.Screens(Game.Play(Game.SavedGame(Game.Chain, 10, g => g.undosAvailable = 0), "wait 2", "drag 3 2", "wait 1", "click UndoButton"));
        Assert.Contains("[HUD] Score: 2; UndoCounter: 0;", screens[2]);
        Assert.Contains("[HUD] Score: 12; UndoCounter: 0;", screens[3]);
        Assert.Equal(Game.Board(screens[3]), Game.Board(screens[4]));
    }
}
