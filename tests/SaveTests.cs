/*
 * Checks what reaches the prefs file between runs, read back with Game.Pref as JSON text under the
 * keys GameData_0 and PlayerData. It also checks that a reloaded game carries on as an
 * uninterrupted run would.
 */
using System.Linq;
using Xunit;

[Collection("engine")]
public class SaveTests
{
    [Fact]
    public void SavedGameComesBackAndGoesOnWithTheSameLines()
    {
        string prefs = Game.NewPrefs();
        Game.Play(prefs, Game.Level1.Append("drag 2 4").ToArray());
        Assert.Matches("\"seed\":1,\"lineNumber\":5,.*\"score\":4,\"comboFactor\":1,.*\"undosAvailable\":7,\"undosUsed\":0,\"gameTime\":[1-9]", Game.Pref(prefs, "GameData_0"));
        string reloaded = Game.LastScreen(Game.Play(prefs, "wait 2", "drag 0 1"));
        string together = Game.LastScreen(Game.Play(Game.NewPrefs(), Game.Level1.Concat(new[] { "drag 2 4", "drag 0 1" }).ToArray()));
        // Playing the second drag after a reload must give the same board as one uninterrupted
        // run.
        Assert.Equal(Game.Board(together), Game.Board(reloaded));
        Assert.Contains("[HUD] Score: 4; UndoCounter: 7;", reloaded);
    }

    [Fact]
    public void PlayerDataIsSavedOnPauseAndQuitAndTimeAndPausesAreCounted()
    {
        string prefs = Game.SavedGame(Game.Chain, 10);
        // A kill without a pause loses the music toggle, while a pause before the kill stores it.
        Game.Play(prefs, "wait 2", "click MenuButton", "click Options", "click Music", "click CloseMenu", "kill");
        Assert.Contains("\"musicOn\":true", Game.Pref(prefs, "PlayerData"));
        Game.Play(prefs, "wait 2", "click MenuButton", "click Options", "click Music", "click CloseMenu", "pause", "kill");
        Assert.Contains("\"musicOn\":false", Game.Pref(prefs, "PlayerData"));
        // A pause and resume counts one intermission, and sixty seconds of play add one minute.
        Game.Play(prefs, "wait 2", "pause", "resume", "drag 3 2", "wait 60");
        Assert.Contains("\"intermissions\":1", Game.Pref(prefs, "GameData_0"));
        Assert.Contains("\"totalMinutes\":1,", Game.Pref(prefs, "PlayerData"));
    }

    [Fact]
    public void TurnsFailuresAndTimeAttacksFeedTheStatsButNotInTheTutorial()
    {
        string prefs = Game.SavedGame(Game.Chain, 10, g => g.score = 990, p =>
        {
            p.hasPostedHighScore = true;
            p.statsData.lastScores.AddRange(Enumerable.Range(1, 10));
        });
        // 1002 becomes the high score and its time attack is 4 seconds. lastScores stays at ten
        // entries by dropping the oldest, 1, and appending 1002, and hasPostedHighScore goes back
        // to false.
        Game.Play(prefs, "wait 2", "drag 3 2", "click UndoButton", "drag 3 2", "click RestartButton", "click RestartConfirm", "wait 8");
        string player = Game.Pref(prefs, "PlayerData");
        Assert.Contains("\"hasPostedHighScore\":false", player);
        Assert.Contains("\"highScore\":1002,\"timeAttack\":4,\"highestCombo\":2,\"totalMinutes\":0,\"totalGames\":1,\"totalLines\":2,\"totalUndos\":1,\"lastScores\":[2,3,4,5,6,7,8,9,10,1002]", player);
        prefs = Game.SavedGame(Game.Chain, 10, g => g.score = 990);
        // A demo game leaves every stat at zero.
        Game.Play(prefs, "wait 2", "click MenuButton", "click Options", "click Autoplay", "wait 10");
        Assert.Contains("\"highScore\":0,\"timeAttack\":0,\"highestCombo\":0,\"totalMinutes\":0,\"totalGames\":0,\"totalLines\":0", Game.Pref(prefs, "PlayerData"));
    }

    [Fact]
    public void NothingSavedOrDataThatReadsAsNothingGivesANewPlayerAndTheTutorialIsNotSaved()
    {
        string prefs = Game.NewPrefs();
        System.IO.File.WriteAllText(prefs, "{\"PlayerData\":\"null\",\"GameData_0\":\"\"}");
        string output = Game.Play(prefs, "wait 10");
        Assert.Contains("Welcome!", output);
        Assert.Contains("sound: NextLine", output);
        Assert.Contains("\"lineNumber\":0,", Game.Pref(prefs, "GameData_0"));
        Assert.Contains("\"isNewPlayer\":true", Game.Pref(prefs, "PlayerData"));
    }
}
