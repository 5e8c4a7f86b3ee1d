/*
 * Plays stage 1 round 1: an item sent to Hell comes back at the respawn point, two items score
 * 625, and the last item and coin lead to round 2 only after the clear delay.
 */
using Xunit;

public class ItemTest : StageTest
{
    [Fact]
    public void ItemsScoreAndTheLastClearsTheStageForTheNextRound()
    {
        Play(1);
        Run("touch Item2 Hell");
        Assert.Equal(Find("ItemRespawnPoint").transform.position, Find("Item2").transform.position);
        Run("touch " + P + " Item1", "touch " + P + " Item2");
        Assert.Equal("625", Text("Common/Canvas/Status/Score"));
        Run("touch " + P + " Item3", "touch " + P + " Item4", "touch " + P + " Coin5", "wait 1");
        Assert.Equal("1", Text("Common/Canvas/Status/Round"));
        Run("wait 3");
        Assert.Equal("2", Text("Common/Canvas/Status/Round"));
        Assert.True(Active("Item1"));
    }
}
