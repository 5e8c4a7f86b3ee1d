/*
 * Checks the debug tools of a stage scene played on its own: the stage number, the frame rate, and
 * the panel buttons for score, invincibility, slow motion, forced clear and suicide. It also
 * checks that one Common object survives scene loads, and that a Normal game started from the menu
 * has none of these tools.
 */
using System.Globalization;
using System.Linq;
using UnityEngine;
using Xunit;

public class DebugTest : GameTest
{
    /// <summary>
    /// Common objects carry no tag, so they are found under Untagged by name; Single fails if there
    /// are none or more than one.
    /// </summary>
    static GameObject[] Commons()
    {
        return All("Untagged", "Common");
    }

    [Fact]
    public void AStagePlayedAloneShowsItsNumberFpsAndThePanelsToolsAndSlowMotion()
    {
        Run("load Stage3", "wait 2");
        Assert.Equal("Stage:3", Text("Common/Canvas/StageNumber"));
        // The Fps text's first four characters are skipped, and the rest is parsed with invariant
        // culture and expected near 60.
        Assert.InRange(float.Parse(Text("Common/Canvas/Fps").Substring(4), CultureInfo.InvariantCulture), 59, 61);
        Assert.False(Active("Common/Canvas/DebugPanel"));
        Run("click Common/Canvas/DebugButton", "click Common/Canvas/DebugPanel/AddScore", "click Common/Canvas/DebugPanel/Invincible");
        Assert.Equal("1000", Text("Common/Canvas/Status/Score"));
        var player = Find("Player0(Clone)");
        Assert.Equal(Layers.PlayerInvincible, player.layer);
        Run("click Common/Canvas/DebugPanel/Slow/Toggle");
        // Toggle turns slow motion on at 0.2, and Up raises it by 0.1, so 0.2 becomes 0.3.
        Assert.Equal(0.2f, Time.timeScale);
        Run("click Common/Canvas/DebugPanel/Slow/Up");
        Assert.Equal("x0.3", Text("Common/Canvas/DebugPanel/Slow/Rate"));
        Assert.Equal(0.3f, Time.timeScale, 3);
        Run("wait 10");
        // Invincibility still holds after 10 s of waiting in slow motion, and it has ended 7 s
        // after normal speed returns.
        Assert.Equal(Layers.PlayerInvincible, player.layer);
        Run("click Common/Canvas/DebugPanel/Slow/Toggle", "wait 7");
        Assert.Equal(1, Time.timeScale);
        Assert.Equal(Layers.Player, player.layer);
        Run("click Common/Canvas/DebugPanel/ForceClear", "wait 3");
        Assert.Equal("2", Text("Common/Canvas/Status/Round"));
        Assert.Equal("Stage:3", Text("Common/Canvas/StageNumber"));
        Run("click Common/Canvas/DebugPanel/Suicide", "wait 5");
        // The 1000 from AddScore carries through the forced clear into the result's final score.
        Assert.Equal("1000", Text("Common/Canvas/ResultPane/FinalScore"));
    }

    // Stage scenes played alone one after another, and a stage loaded again as the next round: one Common lives
    // each time, RoundStart's, and its pooled door waves work.
    [Fact]
    public void OneCommonLivesWhateverStageSceneIsLoaded()
    {
        Run("load Stage2", "wait 2", "click Common/Canvas/DebugButton", "click Common/Canvas/DebugPanel/ForceClear", "wait 3");
        Assert.Equal("2", Text("Common/Canvas/Status/Round"));
        // The Common that survives is the one with a Canvas, and exactly one is left after each
        // load.
        Assert.NotNull(Commons().Single().transform.Find("Canvas"));
        Run("load Stage1", "wait 2");
        Assert.NotNull(Commons().Single().transform.Find("Canvas"));
        Assert.Equal("Stage:1", Text("Common/Canvas/StageNumber"));
        Run("touch Player0(Clone) PowerDoor/Back");
        Assert.NotNull(Find("DoorWave(Clone)"));
    }

    [Fact]
    public void WithoutADebugBuildTheToolsAreGone()
    {
        StartNormalGame();
        foreach (var tool in new[] { "DebugButton", "DebugPanel", "StageNumber", "Fps" })
            Assert.Null(Find("Common/Canvas/" + tool));
    }
}
