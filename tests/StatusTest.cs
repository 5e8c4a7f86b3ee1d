/*
 * Checks the status row: the saved high score and coins show on a stage, a taken coin raises the
 * counter while its effect moves to it, and the high score text only changes once the score passes
 * it.
 */
using UnityEngine;
using Xunit;

public class StatusTest : StageTest
{
    const string S = "Common/Canvas/Status/";

    [Fact]
    public void StatusShowsTheFiguresAndATakenCoinFliesToTheCounter()
    {
        SaveData.coin = 10;
        SaveData.normalHighScore = 500;
        SaveData.SaveAll();
        Play(1);
        // Score 0, saved high score 500, round 1 and saved coins 10, joined by spaces.
        Assert.Equal("0 500 1 10", string.Join(" ", Text(S + "Score"), Text(S + "HighScore"), Text(S + "Round"), Text(S + "Coin")));
        Run("touch " + P + " Coin5");
        Assert.Equal("11", Text(S + "Coin"));
        var coin = Find(S + "CoinEffect(Clone)").transform;
        var target = Find(S + "Coin").transform.position;
        var far = (coin.position - target).magnitude;
        Run("wait 0.15");
        // After 0.15 s the effect has covered between a quarter and three quarters of its
        // distance, and by 0.35 s it is inactive.
        Assert.InRange((coin.position - target).magnitude, far / 4, far * 3 / 4);
        Run("wait 0.2");
        Assert.False(coin.gameObject.activeSelf);
    }

    [Fact]
    public void TheHighScoreTextHoldsUntilTheScorePassesIt()
    {
        SaveData.normalHighScore = 500;
        SaveData.SaveAll();
        Play(1);
        Run("touch " + P + " Item1");
        // 125 is below 500, so the high score text holds. Item2 lifts the score to 625, which
        // passes 500, so both show 625.
        Assert.Equal("125 500", Text(S + "Score") + " " + Text(S + "HighScore"));
        Run("touch " + P + " Item2");
        Assert.Equal("625 625", Text(S + "Score") + " " + Text(S + "HighScore"));
    }
}
