using UnityEngine;
using UnityEngine.Advertisements;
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
    [Theory]
    [InlineData(ShowResult.Finished, true, 1)]
    [InlineData(ShowResult.Skipped, false, 4)]
    [InlineData(ShowResult.Failed, false, 4)]
    public void OnlyAVideoAdWatchedToItsEndRewardsTheContinue(ShowResult result, bool helped, int plays)
    {
        SaveData.lastBonusTime = System.DateTime.Now;
        SaveData.adTutorialFlag = true;
        SaveData.SaveAll();
        GameContext.adContinueCount = 2;
        Advertisement.ready = true;
        Advertisement.result = result;
        Run("load MainMenu");
        StartNormalGame();
        Run("touch Player0(Clone) Mewkies", "wait 5", "click Common/Canvas/ResultPane/AfterCountUp/ForNormal/AdContinueButton", "wait 4");
        Assert.Equal(plays, GameContext.adContinueCount);
        Assert.True(GameManager.instance.player.IsAlive);
        Assert.Equal(helped, Find("PatrolCar(Clone)") != null);
    }
}
