/*
 * Counts log lines that start with "Ranking". The count shows that only the first start adds one
 * and a restart adds none. The service buttons leave the menu scene and the config panel open, and
 * the publishing flag moves the NicoNico button 90 left.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class MenuServicesTest : GameTest
{
    int RankingCalls() { return log.Count(l => l.StartsWith("Ranking")); }

    [Fact]
    public void ServiceButtonsCallTheServicesAndSignInIsTriedOnlyOnTheFirstStart()
    {
        Assert.Equal(1, RankingCalls());
        Run("click Canvas/FirstTutorial/CloseButton", "click Canvas/RankingButton", "click Canvas/AchievementButton",
            "click Canvas/NicoNicoButton", "click Canvas/SettingButton", "click Canvas/ConfigPanelAndroid/RestoreButton");
        // The clicks add two Ranking lines to the one logged on start.
        Assert.Equal(3, RankingCalls());
        Assert.True(Active("Canvas/ConfigPanelAndroid"));
        Assert.Equal("MainMenu", Application.loadedLevelName);

        Restart();
        Assert.Equal(3, RankingCalls());
        var nico = (RectTransform)Find("Canvas/NicoNicoButton").transform;
        float x = nico.anchoredPosition.x;
        // The finally puts the static flag back even when an assertion fails, so the tests that
        // follow do not start with it set.
        try
        {
            NicoNicoUtility.isPublishing = true;
            Run("wait 0.1");
            Assert.Equal(x - 90, nico.anchoredPosition.x);
        }
        finally { NicoNicoUtility.isPublishing = false; }
        Run("wait 0.1");
        Assert.Equal(x, nico.anchoredPosition.x);
    }
}
