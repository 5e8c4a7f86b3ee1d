/*
 * Checks the review prompt. At 29 normal plays a yes opens nothing. At 30 it opens the store link
 * and gives 500 coins, and after a restart the coins and reviewed flag remain with no second
 * prompt.
 */
using Xunit;

public class ReviewTest : GameTest
{
    [Fact]
    public void AfterThirtyNormalPlaysAYesGives500CoinsAndOpensTheStore()
    {
        SaveData.normalPlayCount = 29;
        SaveData.SaveAll();
        Run("answer yes", "load MainMenu");
        Assert.DoesNotContain(log, l => l.StartsWith("OpenURL"));

        SaveData.normalPlayCount = 30;
        SaveData.SaveAll();
        Run("load MainMenu");
        Assert.Contains(log, l => l.StartsWith("OpenURL market://details?id="));
        Assert.Equal("500", Text("Canvas/Status/Coin"));
        Assert.True(Find("Canvas/GachaButton").GetComponent<UnityEngine.UI.Button>().interactable);

        Restart();
        Assert.Equal(500, SaveData.coin);
        Assert.True(SaveData.reviewed);
        Assert.Single(log, l => l.StartsWith("OpenURL"));
    }
}
