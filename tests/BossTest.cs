/*
 * Loads each stage that has a boss, drives it with typed commands and checks the boss from its
 * start to its defeat. The checks cover the HP bar that door waves empty in thirds, the chest and
 * the next round that follow, the children some bosses bring out with their pushes, and the flames
 * and blink of BossFygar. Each test reads layers, texts, animator flags and the log that the base
 * class collects.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class BossTest : GameTest
{
    /// <summary>
    /// All finds only active objects tagged Enemy, so a child that is gone or inactive drops out of
    /// the count.
    /// </summary>
    static GameObject[] Named(string name)
    {
        return All("Enemy", name);
    }

    // Hell only sends a boss back to a respawn point, blinking; each door wave takes one life of three.
    [Fact]
    public void DoorWavesTakeTheBossLifeOnItsBarAndItsDefeatOpensTheChestOfCoins()
    {
        Run("load Stage5", "wait 1");
        var bar = Find("Common/Canvas/Status/BossHpBar").GetComponent<Image>();
        Assert.True(bar.gameObject.activeInHierarchy);
        // A fillAmount of 1 is a full bar, so the boss starts with all three lives.
        Assert.Equal(1, bar.fillAmount);
        Assert.False(Active("TreasureChest"));
        Run("touch BossAncestors Hell");
        // After Hell the boss must stand 10 units from the centre on either side, which is why the
        // x is taken as absolute; EnemySafety is its blinking state.
        Assert.Equal(10, System.Math.Abs(Find("BossAncestors").transform.position.x), 1);
        Assert.Equal(Layers.EnemySafety, Find("BossAncestors").layer);
        // Touching the back of the power door releases a wave. Each hit is followed by 1.2 s so it
        // has finished before the bar is read: one life of three leaves 2/3, checked to 3 places.
        Run("touch Player0(Clone) PowerDoor/Back", "touch DoorWave(Clone) BossAncestors", "wait 1.2");
        Assert.Equal(2f / 3, bar.fillAmount, 3);
        Run("touch DoorWave(Clone) BossAncestors", "wait 1.2", "touch DoorWave(Clone) BossAncestors");
        // The position is read before the last wait, because the boss object is gone afterwards
        // and the chest must appear at that spot.
        var at = Find("BossAncestors").transform.position;
        Run("wait 1.2");
        Assert.False(bar.gameObject.activeInHierarchy);
        Assert.Null(Find("BossAncestors"));
        Assert.Equal("2000", Text("Common/Canvas/Status/Score"));
        Assert.Equal(at, Find("TreasureChest").transform.position);
        // The chest drops five coins, Coin1 to Coin5, and each is picked up by touch.
        for (int i = 1; i <= 5; i++) Run("touch Player0(Clone) Coin" + i);
        Assert.Equal("5", Text("Common/Canvas/Status/Coin"));
        Run("wait 3");
        Assert.Equal("2", Text("Common/Canvas/Status/Round"));
    }

    // Over one jump or throw after the boss's start: its children and the push each got (x, y pairs); the boss
    // stands while they come out. The player stands to the boss's left.
    [Theory]
    [InlineData(5, "BossAncestors", "Ancestors(Clone)", 12.5, new[] { 0, 0f })]
    [InlineData(7, "BossGhostRed", "GhostRed(Clone)", 15, new[] { -3, 0.5f, 3, -0.5f, -3, 0.5f, 3, -0.5f, -3, 0.5f })]
    [InlineData(8, "BossNyamco", "Nyamco(Clone)", 11, new[] { -2.8f, 2.8f })]
    public void ABossBringsOutItsChildrenInItsPattern(int stage, string boss, string child, float end, float[] push)
    {
        Run("load Stage" + stage);
        var anim = Find(boss).GetComponent<Animator>();
        while (Named(child).Length == 0 && Time.time < end) Run("wait 0.1");
        Assert.False(anim.GetBool("IsMoving"));
        // Waits out the rest of the time up to the end. For example, end 12.5 at time 10.3 waits
        // 2.2 s, so every child of one pattern is out.
        Run("wait " + (end - Time.time));
        var children = Named(child);
        // Each child has two push numbers: the ten numbers in the GhostRed row mean five children.
        Assert.Equal(push.Length / 2, children.Length);
        for (int i = 0; i < children.Length; i++)
        {
            var v = children[i].GetComponent<Rigidbody2D>().velocity;
            Assert.Equal(push[2 * i], v.x, 1);
            Assert.Equal(push[2 * i + 1], v.y, 1);
        }
    }

    [Fact]
    public void BossFygarBreathesThreeFlamesAtThePlayerAndBlinksTowardIt()
    {
        Run("load Stage6", "wait 9.7");
        var boss = Find("BossFygar");
        var anim = boss.GetComponent<Animator>();
        var player = Find("Player0(Clone)").transform.position;
        Assert.True(anim.GetBool("Action"));
        // The boss faces the player when the player's x offset and the boss's facing have the same
        // sign, so their product is positive.
        Assert.True((player.x - boss.transform.position.x) * (boss.transform.rotation * Vector3.right).x > 0);
        Run("event BossFygar Fire");
        // The Fire event spawns the flames. Their directions' y parts, rounded and sorted, give
        // one flame straight ahead and two at 45 degrees up and down, since sin 45° ≈ 0.71.
        var ys = Named("BossFygarFire(Clone)").Select(f => System.Math.Round((f.transform.rotation * Vector3.right).y, 2));
        Assert.Equal(new[] { -0.71, 0, 0.71 }, ys.OrderBy(y => y));
        Run("wait 1.1");
        Assert.False(anim.GetBool("Action"));
        // Breathes whenever Action is on and otherwise steps 0.1 s, for at most 300 rounds, until
        // the boss enters EnemySpecialMove, its blink.
        for (int i = 0; i < 300 && boss.layer != Layers.EnemySpecialMove; i++)
            Run(anim.GetBool("Action") ? new[] { "event BossFygar Fire", "wait 1.1" } : new[] { "wait 0.1" });
        Assert.Equal(Layers.EnemySpecialMove, boss.layer);
        // During the blink, each 0.1 s step must bring the boss 0.25 to 0.35 units closer to where
        // the player stood. The step in which the layer changes back is not checked.
        for (var d = (player - boss.transform.position).magnitude; boss.layer == Layers.EnemySpecialMove; )
        {
            Run("wait 0.1");
            var left = (player - boss.transform.position).magnitude;
            if (boss.layer == Layers.EnemySpecialMove) Assert.InRange(d - left, 0.25f, 0.35f);
            d = left;
        }
    }

    // The blink falls due 1 + 6 s after the boss starts, with no fire before it; a stun then puts it off to the next
    // interval, not for good.
    [Fact]
    public void ABlinkDueWhileTheBossFygarIsStunnedComesLater()
    {
        Run("load Stage6");
        // Waits up to 5 s for the boss's initialisation log line, so that the intervals below are
        // set after it.
        for (int i = 0; i < 50 && !log.Contains("Enemy Init()"); i++) Run("wait 0.1");
        var boss = Find("BossFygar").GetComponent<BossFygar>();
        // Equal bounds make each blink interval exactly 6 s and push fire 60 s out, so no flame
        // comes before the blink.
        boss.specialMoveIntervalSecMin = boss.specialMoveIntervalSecMax = 6;
        boss.fireIntervalSecMin = boss.fireIntervalSecMax = 60;
        // The door wave stuns the boss just before the blink falls due, and a second later the
        // blink's start line is still absent from the log.
        Run("wait 6.5", "touch Player0(Clone) PowerDoor/Back", "touch DoorWave(Clone) BossFygar", "wait 1");
        Assert.DoesNotContain("目移動 Start", log);
        // Another 6 s covers the next interval, by which time the blink has started.
        Run("wait 6");
        Assert.Contains("目移動 Start", log);
    }
}
