/*
 * Calls GameContext's gift and ad-continue checks directly, with the save time, play count and ad
 * readiness set by hand.
 */
using System;
using Xunit;

public class GameContextTest : GameTest
{
    [Theory]
    [InlineData(-30, GameMode.Normal, true)]
    [InlineData(-29.9, GameMode.Normal, false)]
    [InlineData(-29.9, GameMode.Challenge, true)]
    public void TheGiftComesBackAfterHalfAnHourButAlwaysInChallenge(double minutesAgo, GameMode mode, bool gift)
    {
        // In Normal, 30 minutes since the last bonus gives the gift and 29.9 does not; Challenge
        // gets it either way.
        SaveData.lastBonusTime = DateTime.Now.AddMinutes(minutesAgo);
        Assert.Equal(gift, GameContext.CheckBonusCoin(mode));
    }

    [Fact]
    public void AnAdContinueIsOfferedFromTheThirdPlayAndWithAReadyAdWhenAsked()
    {
        GameContext.adContinueCount = 2;
        Assert.False(GameContext.CheckAdContinue());
        GameContext.adContinueCount = 3;
        Assert.True(GameContext.CheckAdContinue());
        // Asking for the ad check also needs Advertisement.ready, which starts out false.
        Assert.False(GameContext.CheckAdContinue(true));
        UnityEngine.Advertisements.Advertisement.ready = true;
        Assert.True(GameContext.CheckAdContinue(true));
    }
}
