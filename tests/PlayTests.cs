/*
 * Checks the board rules by playing scripts and reading the text board that Game.Board cuts out of
 * a screen. Rows sit inside | |, tiles are letters, empty cells are dots, * is the pointer and #
 * marks a blanked board. One test reads LevelMap lines directly after loading the static data.
 */
using System.Linq;
using Xunit;

[Collection("engine")]
public class PlayTests
{
    [Fact]
    public void NewGameRisesWithTheFourLinesOfItsSeed()
    {
        // A new game ends Level1 with these four seeded rows at the bottom.
        string board = Game.Board(Game.Screens(Game.Play(Game.NewPrefs(), Game.Level1)).Last());
        Assert.EndsWith("|.......|\n|AABCBBB|\n|CABAAAC|\n|CBABCCC|\n|AABCACA|", board);
    }

    [Fact]
    public void LinesFollowTheColourAndBlankRulesAndReplayFromTheSeed()
    {
        DataCenter.LoadStaticData();
        LevelMap map = new LevelMap();
        map.LoadLevel(42);
        var lines = Enumerable.Range(0, 60).Select(map.GetLine).ToList();
        Assert.All(lines.Take(10), l => Assert.All(l, t => Assert.InRange(t, 0, 2)));
        Assert.Contains(3, lines.Skip(10).Where((l, i) => (i + 10) % 25 != 0).SelectMany(l => l));
        Assert.Equal(new[] { 4, 4, 4, 4, 4, 4, 4 }, lines[25]);
        Assert.Equal(new[] { 4, 4, 4, 4, 4, 4, 4 }, lines[50]);
        Assert.Equal(lines[12], map.GetLine(12));
        Assert.Equal(lines[30], map.GetLine(30));
    }

    [Fact]
    public void SelectLiftsTheTopRunSlideMovesThePointerAndReleaseOverTheSourceCancels()
    {
        // Level1 fills screens 1 to 6, so screen 7 follows press 2 and shows column 2's top B
        // lifted above the board and drawn lowercase in its row. Screen 8 moves the tile and the
        // pointer to column 3. Returning to column 2 hides the pointer, and the release restores
        // the board.
        string[] screens = Game.Screens(Game.Play(Game.NewPrefs(), Game.Level1.Concat(new[] { "press 2", "enter 3", "enter 2", "release" }).ToArray()));
        Assert.Contains("  B    \n", screens[7]);
        Assert.Contains("|AAbCBBB|", screens[7]);
        Assert.Contains("|...*...|", screens[8]);
        Assert.Contains("   B   \n", screens[8]);
        Assert.DoesNotContain("*", screens[9]);
        Assert.Equal(Game.Board(screens[6]), Game.Board(screens[10]));
    }

    [Fact]
    public void MoveClearsChainsScoresByFactorAndTheFactorDecays()
    {
        // Splitting on "> drag" puts the first drag and its waits in turns[1]. That drag sounds
        // Match1 then Match2, lifts a new line and scores 12. turns[2], after wait 5, has only
        // Match1.
        string output = Game.Play(Game.SavedGame(Game.Chain, 10), "wait 2", "press 2", "enter 3", "release", "drag 3 2", "wait 1", "wait 5", "drag 6 5");
        string[] screens = Game.Screens(output), turns = output.Split("> drag");
        Assert.Equal(Game.Board(screens[1]), Game.Board(screens[3]));
        Assert.DoesNotContain("*", screens[3]);
        Assert.Contains("sound: Match1 on Effects2\nsound: Match2 on Effects1\nsound: NextLine on Effects2\n", turns[1]);
        Assert.Contains("|......D|\n|....DDC|\n|CDCDCDC|\n+-------+\n|DCDCDCD|\n|CDCDCDC|\n|DAAABDB|", turns[1]);
        Assert.Contains("Score: 12;", turns[1]);
        Assert.Contains("sound: Match1", turns[2]);
        Assert.DoesNotContain("Match2", turns[2]);
        // A preset comboFactor of 7 with a running comboTimer turns one match into Match5 and a
        // score of 21.
        output = Game.Play(Game.SavedGame(Game.Chain, 10, g => { g.comboFactor = 7; g.comboTimer = 100; }), "wait 2", "drag 6 5", "wait 1");
        Assert.Contains("sound: Match5", output);
        Assert.Contains("Score: 21;", Game.LastScreen(output));
    }

    [Fact]
    public void UndoRevertsTheTurnAndWhiteLinesRechargeOnlyOnce()
    {
        // An undo before any turn plays no sound. The drag from the line-28 save raises a white
        // line that takes the counter from 3 to 7. Undoing restores the board and a score of 0 but
        // leaves 6 undos. Replaying the drag sounds WhiteLine again without recharging.
        string output = Game.Play(Game.SavedGame(Game.Chain, 28, g => g.undosAvailable = 3), "wait 2", "click UndoButton", "drag 3 2", "wait 1", "click UndoButton", "wait 1", "drag 3 2");
        string[] parts = Game.Parts(output), screens = Game.Screens(output);
        Assert.DoesNotContain("sound: Undo", parts[2]);
        Assert.Contains("UndoCounter: 3;", screens[2]);
        Assert.Contains("sound: WhiteLine", parts[3]);
        Assert.Contains("UndoCounter: 7;", screens[4]);
        Assert.Contains("sound: Undo", parts[5]);
        Assert.Equal(Game.Board(screens[1]), Game.Board(screens[6]));
        Assert.Contains("Score: 0; UndoCounter: 6;", screens[6]);
        Assert.Contains("sound: WhiteLine", parts[7]);
        Assert.Contains("UndoCounter: 6;", screens[7]);
    }

    [Fact]
    public void GameOverBlanksTheBoardAndUndoFromThePopupRestoresIt()
    {
        string output = Game.Play(Game.SavedGame(Game.Full, 30), "wait 2", "drag 0 1", "press 3", "click MenuButton", "click GameOverUndo");
        // Screens 3 and 4 come from the touch and the click that the game-over popup refuses, so
        // they are dropped, and the kept screen 3 follows GameOverUndo.
        string[] screens = Game.Screens(output).Where((s, i) => i < 3 || i > 4).ToArray();
        Assert.Contains("sound: Death", Game.Parts(output)[2]);
        Assert.Contains("touch not delivered", Game.Parts(output)[3]);
        Assert.Contains("nothing to click: MenuButton", Game.Parts(output)[4]);
        Assert.Contains("|#######|", screens[2]);
        Assert.Contains("[GameOverPopup]", screens[2]);
        Assert.Equal(Game.Board(screens[1]), Game.Board(screens[3]));
        Assert.DoesNotContain("GameOverPopup", screens[3]);
        Assert.Contains("UndoCounter: 6;", screens[3]);
        // With no undos left, the popup stays after GameOverUndo.
        Assert.Contains("[GameOverPopup]", Game.LastScreen(Game.Play(Game.SavedGame(Game.Full, 30, g => g.undosAvailable = 0), "wait 2", "drag 0 1", "click GameOverUndo")));
    }

    [Fact]
    public void DemoPlaysTheBestMoveAndATutorialGameOverStartsANewTutorialGame()
    {
        // On the Chain save the demo plays the chaining move. On the full board it dies and
        // restarts with an empty top row and no popup.
        string output = Game.Play(Game.SavedGame(Game.Chain, 10), "wait 2", "click MenuButton", "click Options", "click Autoplay", "wait 3");
        Assert.Contains("sound: Match1 on Effects2\nsound: Match2 on Effects1\n", output);
        output = Game.Play(Game.SavedGame(Game.Full, 30), "wait 2", "click MenuButton", "click Options", "click Autoplay", "wait 3");
        string[] screens = Game.Screens(output);
        Assert.Contains("sound: Death", Game.Parts(output)[5]);
        Assert.DoesNotContain("GameOverPopup", screens[5]);
        Assert.Contains("|.......|", Game.Board(screens[5]));
    }

    [Fact]
    public void PlayTimeCountsOnlyWhileTheMenuIsClosed()
    {
        // Ten seconds with the menu open leave the timer at 0:02.
        string prefs = Game.SavedGame(Game.Chain, 5, null, p => p.resetOnTimeAttack = true);
        string[] screens = Game.Screens(Game.Play(prefs, "wait 2", "click MenuButton", "wait 10", "click CloseMenu"));
        Assert.Contains("Timer: 0:02;", screens[1]);
        Assert.Contains("Timer: 0:02;", screens[3]);
        Assert.Contains("Timer: 0:03;", screens[4]);
    }
}
