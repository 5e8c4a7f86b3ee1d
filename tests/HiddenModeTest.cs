/*
 * Checks the hidden entry to Event1 mode: twenty title taps leave the main menu in place, and the
 * twenty-first starts an Event1 game with its play count, a StageID:1 log line and the round text.
 */
using Xunit;

public class HiddenModeTest : GameTest
{
    [Fact]
    public void TwentyOneTapsOnTheTitleStartTheEvent1Mode()
    {
        Run("click Canvas/FirstTutorial/CloseButton");
        for (int i = 0; i < 20; i++) Run("click Canvas/Title");
        Run("wait 2");
        Assert.Equal("MainMenu", UnityEngine.Application.loadedLevelName);

        Run("click Canvas/Title", "wait 4");
        Assert.Equal(GameMode.Event1, GameContext.mode);
        Assert.Equal(1, SaveData.event1PlayCount);
        Assert.Contains(log, l => l.Contains("StageID:1"));
        Assert.StartsWith("まさかここが見つかるとはニャ", Text("Common/Canvas/RoundText/Text"));
        Assert.True(Active("Common/Canvas/RoundText"));
    }
}
