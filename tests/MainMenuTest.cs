/*
 * Checks the main menu on a fresh save: zero high score and coins, the version text and the first
 * tutorial showing. Escape closes the tutorial and the help panel, and the config panel's help
 * button swaps in the help panel.
 */
using Xunit;

public class MainMenuTest : GameTest
{
    [Fact]
    public void MenuOpensWithTheSavedFiguresAndItsPanelsCloseWithTheBackKey()
    {
        Assert.Equal("0", Text("Canvas/Status/HighScore"));
        Assert.Equal("0", Text("Canvas/Status/Coin"));
        Assert.Equal("v1.0.0", Text("Canvas/Version"));
        Assert.True(Active("Canvas/FirstTutorial"));

        Run("key Escape 0.1");
        Assert.False(Active("Canvas/FirstTutorial"));

        Run("click Canvas/SettingButton");
        Assert.True(Active("Canvas/ConfigPanelAndroid"));
        Run("click Canvas/ConfigPanelAndroid/HelpButton");
        Assert.False(Active("Canvas/ConfigPanelAndroid"));
        Assert.True(Active("Canvas/HelpPanel"));
        Run("key Escape 0.1");
        Assert.False(Active("Canvas/HelpPanel"));
    }
}
