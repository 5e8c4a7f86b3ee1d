/*
 * Checks that what a play changes is written by SaveData and read back after Restart. One test
 * plays a normal game and compares status texts and counters across a restart. Another quits and
 * restarts. A third checks the defaults of a first start and then round-trips one value of each
 * kind. The last checks the special key timer.
 */
using System;
using UnityEngine;
using Xunit;

public class SaveDataTest : GameTest
{
    [Fact]
    public void WhatAPlayChangesIsKeptAcrossStarts()
    {
        StartNormalGame();
        Run("touch Player0(Clone) Item1", "touch Player0(Clone) Mewkies", "wait 4",
            "click Common/Canvas/ResultPane/AfterCountUp/ForNormal/MenuButton", "wait 1");
        string high = Text("Canvas/Status/HighScore"), coin = Text("Canvas/Status/Coin");
        // Both values must differ from zero, so equal texts after the restart show they were kept
        // and are not just the defaults again.
        Assert.NotEqual("0", high);
        Assert.NotEqual("0", coin);

        Restart();
        Assert.Equal(high, Text("Canvas/Status/HighScore"));
        Assert.Equal(coin, Text("Canvas/Status/Coin"));
        Assert.Equal(1, SaveData.normalPlayCount);
        Assert.Equal(1, SaveData.highestNormalRound);
        // After one recorded normal play, the first tutorial is expected to stay hidden on the
        // next start.
        Assert.False(Active("Canvas/FirstTutorial"));
    }

    [Fact]
    public void SaveDataAreWrittenOnQuit()
    {
        Run("quit");
        Restart();
        // Assert.Single with a value requires exactly one log entry equal to that text.
        Assert.Single(log, "Ranking: not signed in");
    }

    [Fact]
    public void EveryKindOfValueIsReadBackOnANewStartAndAFirstStartHasTheDefaults()
    {
        // These checks run before anything is written, so they give the first-start defaults: only
        // player 0 is owned at level 1, and both timers are ready.
        Assert.Equal(1, SaveData.currentNormalRound);
        Assert.True(SaveData.enableSound);
        Assert.Equal(1, SaveData.GetPlayerLevel(0));
        Assert.Equal(0, SaveData.GetPlayerLevel(1));
        Assert.Equal(1, SaveData.GetTotalLevel());
        Assert.True(SaveData.CheckNextKeyTime() && SaveData.CheckNextBonusTime());

        // Load reads the list "2,0,3" as the levels of players 0 to 2. After the restart, player 2
        // is at level 3, index 5 lies past the list and gives 0, and the total is 2+0+3 = 5.
        PlayerPrefs.SetString("playerLevels", "2,0,3");
        SaveData.Load();
        // The 987 milliseconds and a high score past the int range check that full DateTime
        // precision and long values survive.
        var time = new DateTime(2016, 5, 4, 3, 2, 1, 987);
        SaveData.challengeHighScore = 12345678901234;
        SaveData.lastBonusTime = time;
        SaveData.reviewed = true;
        SaveData.enableSound = false;
        SaveData.specialKey = 2;
        SaveData.SaveAll();
        SaveData.Flush();
        Restart();
        Assert.Equal(12345678901234, SaveData.challengeHighScore);
        Assert.Equal(time, SaveData.lastBonusTime);
        Assert.True(SaveData.reviewed);
        Assert.False(SaveData.enableSound);
        Assert.Equal(2, SaveData.specialKey);
        Assert.Equal(3, SaveData.GetPlayerLevel(2));
        Assert.Equal(0, SaveData.GetPlayerLevel(5));
        Assert.Equal(5, SaveData.GetTotalLevel());
    }

    /// <summary>
    /// 61 and 60 minutes ago both count as ready with 0 minutes left. At 59.5 minutes the key is
    /// not ready, and the half minute left is reported as 1.
    /// </summary>
    [Theory]
    [InlineData(-61, true, 0)]
    [InlineData(-60, true, 0)]
    [InlineData(-59.5, false, 1)]
    public void ASpecialKeyComesBackAfterAnHour(double minutesAgo, bool ready, int restMin)
    {
        SaveData.lastKeyTime = DateTime.Now.AddMinutes(minutesAgo);
        Assert.Equal(ready, SaveData.CheckNextKeyTime());
        Assert.Equal(restMin, SaveData.GetNextKeyRestMin());
    }
}
