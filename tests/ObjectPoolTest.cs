/*
 * Checks the object pools. Door waves and Fygar fire are hidden rather than destroyed when round 2
 * begins, and the same objects come back. The fire buffer logs one overflow and reuses a freed
 * slot. The score popups under Combo are tested as a ring.
 */
using System.Linq;
using Xunit;

public class ObjectPoolTest : StageTest
{
    [Fact]
    public void DoorWavesAndFireComeFromPoolsThatTheNextStageFindsHidden()
    {
        Play(1);
        Run("touch " + P + " PowerDoor/Front", "event Fygar Fire");
        var wave = Find("DoorWave(Clone)");
        var fire = Find("FygarFire(Clone)");
        Assert.True(wave.activeSelf && fire.activeSelf);
        foreach (var item in new[] { "Item1", "Item2", "Item3", "Item4", "Coin5" }) Run("touch " + P + " " + item);
        Run("wait 4");
        Assert.Equal("2", Text("Common/Canvas/Status/Round"));
        // The references taken in round 1 are now inactive, so the next round finds these same
        // objects in the pool.
        Assert.False(wave.activeSelf || fire.activeSelf);
        Run("event Fygar Fire");
        Assert.True(fire.activeSelf);
    }

    [Fact]
    public void AnExhaustedBufferGivesNoneAndARingBufferReusesItsOldest()
    {
        Play(1);
        // Eight fires in a row must log exactly one overflow line. After one fire is hidden by
        // Hell, the next fire reuses it and adds no second line.
        for (int i = 0; i < 8; i++) Run("event Fygar Fire");
        Assert.Single(log, l => l.Contains("上限オーバー FygarFire"));
        var fire = Find("FygarFire(Clone)");
        Run("touch FygarFire(Clone) Hell");
        Assert.False(fire.activeSelf);
        Run("event Fygar Fire");
        Assert.True(fire.activeSelf);
        Assert.Single(log, l => l.Contains("上限オーバー FygarFire"));

        var combo = Find("Common/Canvas/Combo").transform;
        Run("touch " + P + " PowerDoor/Front", "touch DoorWave(Clone) Mewkies", "wait 1.1");
        var first = Find("Common/Canvas/Combo/EnemyPointEffect(Clone)").transform;
        Run("touch DoorWave(Clone) Pooka", "wait 1.1", "touch DoorWave(Clone) Fygar", "wait 1.1");
        // Gathers the Combo children that share the first popup's name. Three defeats 1.1 s apart
        // leave two of them, and the first still lies left of the other.
        var popups = Enumerable.Range(0, combo.childCount).Select(combo.GetChild).Where(t => t.name == first.name).ToList();
        Assert.Equal(2, popups.Count);
        Assert.True(first.localPosition.x < popups.Single(t => t != first).localPosition.x);
    }
}
