/*
 * Checks pause in a normal game. The pause button stops time, a tap starts a real-time 3-2-1
 * countdown before play resumes, and losing focus pauses again.
 */
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class PauseTest : GameTest
{
    /// <summary>
    /// The pause screen is showing exactly when this background is active.
    /// </summary>
    const string Bg = "Common/Canvas/Pause/BG";

    [Fact]
    public void PauseStopsTheGameATapCountsBackAndLosingFocusPausesAgain()
    {
        StartNormalGame();
        Run("click Common/Canvas/PauseButton", "wait 0.5");
        Assert.True(Active(Bg));
        Assert.Equal(0, Time.timeScale);
        // The countdown lasts three seconds, so 3.2 s lets it end and time run again.
        Run("tap 540 960", "wait 3.2");
        Assert.False(Active(Bg));
        Assert.Equal(1, Time.timeScale);
        Run("focus off", "wait 0.1");
        Assert.True(Active(Bg));
        Assert.Equal(0, Time.timeScale);
    }

    [Fact]
    public void TheCountdownShowsThreeTwoOneASecondEachInRealTime()
    {
        StartNormalGame();
        var image = Find("Common/Canvas/Pause/Image").GetComponent<Image>();
        Run("click Common/Canvas/PauseButton", "wait 0.5", "tap 540 960", "wait 0.5");
        var time = Time.time;
        var seen = image.sprite.name;
        Run("wait 1");
        seen += " " + image.sprite.name;
        // Losing focus during count_2 restarts the countdown at count_3, so five sprites are seen
        // in all. Time.time does not change, which shows the count runs on real time while game
        // time stands still.
        Run("focus off", "wait 0.5");
        seen += " " + image.sprite.name;
        for (int i = 0; i < 2; i++)
        {
            Run("wait 1");
            seen += " " + image.sprite.name;
        }
        Assert.Equal("count_3 count_2 count_3 count_2 count_1".Replace("count", "Sprite/UI/count"), seen);
        Assert.Equal(time, Time.time);
        Assert.True(Active(Bg));
        Run("wait 1");
        Assert.False(Active(Bg));
        Assert.True(Time.time > time);
    }
}
