using Xunit;

// Nothing in the game calls ContinueDialog.Show; it is reached as an animation event would reach it, first after
// a death, when the result has freed the button lock that a game's start takes.
public class ContinueDialogTest : GameTest
{
    const string Dialog = "Common/Canvas/ContinueDialog";

    [Fact]
    public void TheContinueDialogContinuesOrEndsToTheResult()
    {
        SaveData.normalHighScore = 900;
        StartNormalGame();
        Run("touch Player0(Clone) Item1", "touch Player0(Clone) Mewkies", "wait 4", "event " + Dialog + " Show");
        Assert.True(Active(Dialog));
        Assert.Equal(Text("Common/Canvas/Status/Score"), Text(Dialog + "/Score"));
        Assert.Equal("900", Text(Dialog + "/HighScore"));

        Run("click " + Dialog + "/ContinueButton", "wait 4");
        Assert.False(Active(Dialog));
        Assert.Equal(2, SaveData.normalPlayCount);
        Assert.Equal("0", Text("Common/Canvas/Status/Score"));

        Run("touch Player0(Clone) Item1");
        long score = Scorer.instance.GetScore();
        Run("event " + Dialog + " Show", "click " + Dialog + "/EndButton", "wait 3");
        Assert.Equal(score, GameContext.score);
        Assert.Contains(log, l => l.Contains("Level 'GameResult'"));
    }
}
