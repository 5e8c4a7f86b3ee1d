using UnityEngine;
using Xunit;

public class AdsTest : GameTest
{
    [Fact]
    public void BannersShowWhilePausedAndOnTheResultWithAnInterstitialAfterItsCountUp()
    {
        StartNormalGame();
        var pause = Find("Common/Canvas/Pause").GetComponent<ZucksAdNetworkBanner>();
        Assert.False(pause.isShown);
        Run("click Common/Canvas/PauseButton", "wait 1");
        Assert.True(pause.isShown);
        Run("tap 500 500", "wait 3.5");
        Assert.False(pause.isShown);
        Run("touch Player0(Clone) Mewkies", "wait 5");
        var pane = Find("Common/Canvas/ResultPane");
        var banner = pane.GetComponent<ZucksAdNetworkBanner>();
        Assert.True(banner.isShown);
        Assert.True(pane.GetComponent<ZucksAdNetworkInterstitial>().isShown);
        Run("click Common/Canvas/ResultPane/AfterCountUp/ForNormal/ContinueButton");
        Assert.False(banner.isShown);
    }

    // A continue with a video ad, offered after three Normal plays when no gift is due: only an ad watched to its
    // end brings the help item (the patrol car) and starts the count of plays anew; any ad continues once closed.
    // With no ad ready there is no ad continue.
    [Theory]
    [InlineData("finished", true, 1)]
    [InlineData("skipped", false, 4)]
    [InlineData("failed", false, 4)]
    [InlineData("none", false, 3)]
    public void OnlyAVideoAdWatchedToItsEndRewardsTheContinue(string ad, bool helped, int plays)
    {
        SaveData.lastBonusTime = System.DateTime.Now;
        SaveData.adTutorialFlag = true;
        SaveData.SaveAll();
        GameContext.adContinueCount = 2;
        Run("ad finished", "ad " + ad, "load MainMenu");
        StartNormalGame();
        Run("touch Player0(Clone) Mewkies", "wait 5", "click Common/Canvas/ResultPane/AfterCountUp/ForNormal/AdContinueButton", "wait 4");
        Assert.Equal(plays, GameContext.adContinueCount);
        Assert.Equal(ad != "none", GameManager.instance.player.IsAlive);
        Assert.Equal(helped, Find("PatrolCar(Clone)") != null);
    }
}
