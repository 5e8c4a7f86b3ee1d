/*
 * Checks the result pane shown on death. It covers the bonus and final score, rank, coins, dialogs
 * and the buttons for each mode, plus the gift, key, share, ad-continue and special actions. Each
 * test sets SaveData or GameContext first. Die then waits 2 s, touches Mewkies and gives the pane
 * 4 s to count up.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Advertisements;
using Xunit;

public class ResultPaneTest : GameTest
{
    /// <summary>
    /// After holds the buttons that appear once the count-up is done.
    /// </summary>
    const string Pane = "Common/Canvas/ResultPane/", After = Pane + "AfterCountUp/";

    void Die()
    {
        Run("wait 2", "touch Player0(Clone) Mewkies", "wait 4");
    }

    // The player owns a second character at level 199: total level 200, a 10 % bonus.
    void OwnLevels(string levels)
    {
        PlayerPrefs.SetString("playerLevels", levels);
        // Load rereads PlayerPrefs, so the levels written here take effect before the game starts.
        SaveData.Load();
    }

    [Fact]
    public void DeathShowsTheFinalScoreRankFirstPlayGiftAndNormalButtons()
    {
        OwnLevels("1,199");
        StartNormalGame();
        Run("touch Player0(Clone) Item1");
        long score = Scorer.instance.GetScore();
        // Levels 1 and 199 make a 10 % bonus taken with integer division. A score of 125, for
        // example, would give 12 and a final 137.
        long final = score + score / 10;
        Die();
        Assert.Equal((score / 10).ToString(), Text(Pane + "BonusScore"));
        Assert.Equal(final.ToString(), Text(Pane + "FinalScore"));
        Assert.Equal("RANK 巡査 BONUS", Text(Pane + "RankBonus"));
        Assert.Equal("10", Text(Pane + "BonusCoin"));
        // Of the 510 coins, 10 are the rank bonus. The rest come on a fresh save, together with
        // the first-play dialog.
        Assert.Equal("510", Text(Pane + "Status/Coin"));
        Assert.True(Active(Pane + "FirstPlayDialog/Normal"));
        Assert.Equal(final.ToString(), PlayerPrefs.GetString("normalHighScore"));
        foreach (var b in new[] { "GiftButton", "GetKeyButton", "GoSpecialButton", "ForNormal/ContinueButton" })
            Assert.True(Active(After + b), b);
        foreach (var b in new[] { "ForNormal/RetryButton", "ForNormal/AdContinueButton", "ForSpecial" })
            Assert.False(Active(After + b), b);

        Run("click " + After + "ForNormal/MenuButton", "wait 1");
        Assert.Equal(final.ToString(), Text("Canvas/Status/HighScore"));
        Assert.Equal("510", Text("Canvas/Status/Coin"));
    }

    [Fact]
    public void ResultActionsGiveTheGiftKeyAndShareRewardOnceThenGoSpecial()
    {
        // One earlier normal play means this is not the first play. It starts from 300 coins.
        SaveData.normalPlayCount = 1;
        SaveData.coin = 300;
        SaveData.SaveAll();
        StartNormalGame();
        Run("touch Player0(Clone) Item1");
        Die();
        Assert.True(Active(Pane + "HighScoreDialog"));
        Run("click " + Pane + "HighScoreDialog/ShareButton", "click " + Pane + "HighScoreDialog/ShareButton");
        // 300 coins plus the 10 rank bonus make 310. Two share clicks reach only 410, so the 100
        // share reward is given once.
        Assert.Equal(410, SaveData.coin);
        Assert.Contains("ハイスコア", SocialConnector.lastText);
        Run("click " + Pane + "HighScoreDialog/CloseButton", "click " + After + "ForNormal/ShareButton");
        Assert.Contains("1ラウンドまで到達", SocialConnector.lastText);
        Run("click " + After + "ForNormal/RankingButton");
        Assert.Equal("Ranking: not signed in", log[log.Count - 1]);

        Run("click " + After + "GiftButton");
        // The gift is whatever was added beyond 410, and it must be one of the five draw amounts.
        int gift = SaveData.coin - 410;
        Assert.Contains(gift, new[] { 50, 60, 80, 100, 200 });
        Assert.Equal(gift.ToString(), Text(Pane + "BonusCoinDialog/Coin"));
        Assert.False(Active(After + "GiftButton"));
        Run("click " + After + "GetKeyButton");
        Assert.Equal(1, SaveData.specialKey);
        Assert.True(Active(Pane + "SpecialKeyDialog"));
        Assert.False(Active(After + "GetKeyButton"));

        Run("click " + After + "GoSpecialButton", "wait 4", "click Common/Canvas/SpecialTutorial/CloseButton");
        Assert.Equal(GameMode.Special, GameContext.mode);
        // Going special spends the key, from 1 back to 0.
        Assert.Equal(0, SaveData.specialKey);
        Die();
        Assert.True(Active(After + "ForSpecial"));
        Assert.False(Active(After + "ForNormal"));
        Run("click " + After + "ForSpecial/GachaButton");
        Assert.Contains("Level 'Gacha'", log[log.Count - 1]);
    }

    [Fact]
    public void ThePaneIsHiddenDuringPlay()
    {
        StartNormalGame();
        Assert.False(Active(Pane + "RankBonus"));
        // The pane is hidden during play, so clicking its gift button adds no coins.
        Run("click " + After + "GiftButton");
        Assert.Equal(0, SaveData.coin);
    }

    [Fact]
    public void GoSpecialWithNoKeyLeavesTheOtherButtonsWorking()
    {
        StartNormalGame();
        Die();
        // With no key, GoSpecial leaves the mode Normal, and the menu button still returns to the
        // menu, where Common no longer exists.
        Run("click " + After + "GoSpecialButton", "click " + After + "ForNormal/MenuButton", "wait 1");
        Assert.Equal(GameMode.Normal, GameContext.mode);
        Assert.Null(Find("Common"));
    }

    [Fact]
    public void AContinueAfterAVideoAdStartsWithTheHelpItem()
    {
        // A bonus time of now hides the gift button. Three ad continues with a ready ad show the
        // ad-continue button and its tutorial instead of the plain continue.
        SaveData.lastBonusTime = DateTime.Now;
        SaveData.SaveAll();
        GameContext.adContinueCount = 3;
        Advertisement.ready = true;
        StartNormalGame();
        Die();
        Assert.False(Active(After + "GiftButton"));
        Assert.False(Active(After + "ForNormal/ContinueButton"));
        Assert.True(Active(Pane + "AdContinueTutorial"));
        Run("click " + Pane + "AdContinueTutorial/CloseButton");
        Assert.True(SaveData.adTutorialFlag);
        Run("click " + After + "ForNormal/AdContinueButton", "wait 4");
        Assert.Equal(1, GameContext.adContinueCount);
        // The ad continue started a second normal play, which now begins with the patrol car.
        Assert.Equal(2, SaveData.normalPlayCount);
        Assert.NotNull(Find("PatrolCar(Clone)"));
    }

    [Theory]
    [InlineData(GameMode.Normal, "ContinueButton", 2, 1)]
    [InlineData(GameMode.Challenge, "RetryButton", 1, 0)]
    [InlineData(GameMode.Event1, "RetryButton", 2, 0)]
    public void ContinueKeepsOrResetsTheRoundByMode(GameMode mode, string button, int round, int adCount)
    {
        // A normal continue keeps round 2, a challenge retry goes back to 1, and an Event1 retry
        // stays on 2. Only the played mode's counter holds the single play.
        GameContext.mode = mode;
        GameContext.round = 2;
        Run("load RoundStart", "wait 4", "click Common/Canvas/RoundText/CloseButton");
        Die();
        Assert.Equal(mode == GameMode.Normal, Active(After + "ForNormal/ContinueButton"));
        Assert.Equal(mode != GameMode.Normal, Active(After + "ForNormal/RetryButton"));
        Run("click " + After + "ForNormal/" + button, "wait 4");
        Assert.Equal(round, RoundManager.instance.Round);
        Assert.Equal(mode, GameContext.mode);
        Assert.Equal(adCount, GameContext.adContinueCount);
        Assert.Equal(1, SaveData.normalPlayCount + SaveData.challengePlayCount + SaveData.event1PlayCount);
        Assert.Equal(1, mode == GameMode.Normal ? SaveData.normalPlayCount : mode == GameMode.Challenge ? SaveData.challengePlayCount : SaveData.event1PlayCount);
    }

    // The final score is the score plus total level x 0.05 %; the rank is the highest whose round and score are both met.
    [Theory]
    [InlineData(GameMode.Normal, 10, 27273, "1,199", 2727, "巡査部長", 30)]
    [InlineData(GameMode.Normal, 9, 40000, "1", 20, "巡査長", 20)]
    [InlineData(GameMode.Special, 30, 300000, "1", 150, "警視総監", 200)]
    [InlineData(GameMode.Challenge, 3, 4999, "1", 2, "巡査長", 20)]
    [InlineData(GameMode.Event1, 1, 0, "1", 0, "巡査", 10)]
    public void FinalScoreBonusAndRank(GameMode mode, int round, long score, string levels, long bonus, string rank, int coin)
    {
        // At 0.05 % a level: 200 levels on 27273 give 2727 (floored), level 1 on 40000 gives 20,
        // on 300000 gives 150, and on 4999 gives 2. Round 10 with 29000 ranks above round 9 with
        // 40020, so the round limits the rank.
        OwnLevels(levels);
        GameContext.mode = mode;
        Run("load RoundStart", "wait 1");
        GameContext.score = score;
        GameContext.round = round;
        // Score and round are set directly, then Init rebuilds the pane, and 6 s lets the count-up
        // finish.
        ResultPane.instance.Init();
        Run("wait 6");
        Assert.Equal(bonus.ToString(), Text(Pane + "BonusScore"));
        Assert.Equal((score + bonus).ToString(), Text(Pane + "FinalScore"));
        Assert.Equal("RANK " + rank + " BONUS", Text(Pane + "RankBonus"));
        Assert.Equal(coin, SaveData.coin);
        Assert.Equal(round.ToString(), Text(Pane + "Status/Round"));
    }

    [Fact]
    public void TheBonusCoinDrawGivesEveryAmountAndNothingElse()
    {
        GameContext.mode = GameMode.Challenge;
        Run("load RoundStart", "wait 1");
        ResultPane.instance.Init();
        Run("wait 3");
        var seen = new HashSet<int>();
        // 1500 draws are expected to hit every amount. Comparing the sets also shows that no other
        // amount ever comes up.
        for (int i = 0; i < 1500; i++)
        {
            int before = SaveData.coin;
            ResultPane.instance.GetBonusCoin(false);
            seen.Add(SaveData.coin - before);
        }
        Assert.Equal(new HashSet<int> { 50, 60, 80, 100, 200 }, seen);
    }
}
