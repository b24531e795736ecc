/*
 * Checks start-up: the board scene chosen for the screen shape, the first-run welcome and demo,
 * leaving the tutorial, and a later start that brings back the saved game.
 */
using System.IO;
using Xunit;

public class StartTests
{
    [Fact]
    public void BoardSceneFollowsTheScreenShape()
    {
        // The screen's height over its width picks the scene. 2340 / 1080 ≈ 2.17 gives Ratio2.2,
        // and 2000 / 1000 = 2 gives Ratio2, where the newline rules out a longer name. 1920 / 1080
        // ≈ 1.78 gives Ratio1.8.
        Assert.Contains("Loading scene Scenes/Boards/Board2D_Ratio2.2", Game.Play(Game.NewPrefs(), "--screen 1080x2340"));
        Assert.Contains("Loading scene Scenes/Boards/Board2D_Ratio2\n", Game.Play(Game.NewPrefs(), "--screen 1000x2000"));
        string output = Game.Play(Game.NewPrefs(), "--screen 1080x1920", "wait 2");
        Assert.Contains("Loading scene Scenes/Boards/Board2D_Ratio1.8", output);
        Assert.Contains("mixer: MusicVolume 0 dB", output);
        Assert.Contains("sound: Music on MusicSource", output);
    }

    [Fact]
    public void FirstStartWelcomesThenPlaysTheDemoWithoutHud()
    {
        string output = Game.Play(Game.NewPrefs(), "wait 1", "wait 5");
        // The banner is up at the 1.0 s mark and gone by the end, and the demo never shows a HUD.
        Assert.Contains("--- 1.0s\n[MessageBanner] Title: Colour Stacks; Value: Welcome! Watch the demo, tap to play;", output);
        Assert.DoesNotContain("MessageBanner", Game.LastScreen(output));
        Assert.Contains("sound: NextLine", output);
        Assert.DoesNotContain("[HUD]", output);
        Assert.Matches("[A-D]", Game.Board(Game.LastScreen(output)));
    }

    [Fact]
    public void TapInTheTutorialAsksWhetherToEndIt()
    {
        string prefs = Game.NewPrefs();
        // Split on "> ", part 2 is the first tap, which asks whether to end the tutorial. No goes
        // back to a bare demo screen. Yes starts a real game with a HUD and stores isNewPlayer as
        // false.
        string output = Game.Play(prefs, "wait 3", "click TutorialTap", "click EndTutorialNo", "wait 3", "click TutorialTap", "click EndTutorialYes");
        string[] screens = output.Split("> ");
        Assert.Contains("[EndTutorialMenu]", screens[2]);
        Assert.DoesNotContain("[", Game.LastScreen(screens[3]));
        Assert.Contains("sound: NextLine", screens[4]);
        Assert.Contains("[HUD] Score: 0; UndoCounter: 7;", screens[6]);
        Assert.Contains("\"isNewPlayer\":false", Game.Pref(prefs, "PlayerData"));
    }

    [Fact]
    public void LaterStartShowsClassicBannerHudAndTheSavedGame()
    {
        string prefs = Game.NewPrefs();
        string first = Game.Play(prefs, "wait 2", "click TutorialTap", "click EndTutorialYes", "drag 0 3");
        string output = Game.Play(prefs, "wait 2");
        Assert.Contains("[MessageBanner] Title: Colour Stacks; Value: Classic mode;", output);
        Assert.Contains("[HUD]", Game.LastScreen(output));
        // The second run must show the board that the first run left after its drag.
        Assert.Equal(Game.Board(Game.LastScreen(first)), Game.Board(Game.LastScreen(output)));
    }
}
