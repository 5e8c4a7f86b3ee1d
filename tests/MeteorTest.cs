/*
 * Times the meteor phases from the stage load. It checks the hurry-up notice, the warning before
 * each meteor, where the meteor appears and which way it faces, and the gaps between the
 * spawn-preparation lines in the log.
 */
using System;
using System.Globalization;
using System.Linq;
using UnityEngine;
using Xunit;

public class MeteorTest : GameTest
{
    static GameObject[] Meteors()
    {
        return All("Enemy", "MeteorAncestors(Clone)");
    }

    // The stage starts about 0.55 s after the load; its meteor phases start at 60 s (every 6 s) and 90 s (every 2 s).
    [Fact]
    public void HurryUpComesFiveSecondsAheadThenMeteorsAfterAWarningOftenerInTheLastPhase()
    {
        // The hurry-up is due 5 s before the 60 s phase, at about 55.55 s after the load with the
        // 0.55 s start delay, so it is still hidden at 55 s and showing at 56 s.
        Run("load Stage1", "wait 55");
        Assert.False(Active("Common/Canvas/Status/HurryUp"));
        Run("wait 1");
        Assert.True(Active("Common/Canvas/Status/HurryUp"));
        Run("wait 4.8");
        Assert.NotNull(Find("MeteorWarning(Clone)"));
        Assert.Empty(Meteors());
        Run("wait 1");
        // Single also fails if more than one meteor appeared. The meteor sits level with the
        // player, and its rotated right vector points toward the player's side.
        var m = Meteors().Single().transform;
        var p = Find("Player0(Clone)").transform.position;
        Assert.Equal(p.y, m.position.y, 3);
        Assert.True((p.x - m.position.x) * (m.rotation * Vector3.right).x > 0);
        Run("wait 22");
        Assert.Equal(4, Meteors().Length);
        Run("wait 12");
        Assert.Equal(8, Meteors().Length);
    }

    [Fact]
    public void EachPhaseKeepsItsIntervalButTheLastShortensItToTheMinimum()
    {
        Run("load Stage2", "wait 103");
        // Reads the third space-separated field of each preparation line as a time, with the
        // invariant culture so the decimal point parses the same in every locale.
        var at = log.Where(l => l.StartsWith("メテオご先祖様 出現準備"))
            .Select(l => double.Parse(l.Split(' ')[2], CultureInfo.InvariantCulture)).ToArray();
        var gaps = at.Zip(at.Skip(1), (a, b) => b - a).ToArray();
        // Five 6 s gaps come first. The last phase then starts at 2 s and loses 0.2 s a gap down
        // to a 1 s floor, and each gap may differ by 0.15 s.
        var expected = new[] { 6, 6, 6, 6, 6, 2, 1.8, 1.6, 1.4, 1.2, 1, 1, 1, 1 };
        Assert.Equal(expected.Length, gaps.Length);
        for (int i = 0; i < gaps.Length; i++) Assert.InRange(gaps[i], expected[i] - 0.15, expected[i] + 0.15);
    }
}
