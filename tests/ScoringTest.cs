/*
 * Checks how items and enemies add to the score in combos, what the combo labels and popups show,
 * and when the high score text follows the score.
 */
using Xunit;

public class ScoringTest : StageTest
{
    /// <summary>
    /// Path prefix of the combo labels and point popups under the shared canvas.
    /// </summary>
    const string C = "Common/Canvas/Combo/";
    static string Score { get { return Text("Common/Canvas/Status/Score"); } }

    [Fact]
    public void CombosMultiplyWithTheirLabelsAndPopupsAndRaiseTheHighScore()
    {
        SaveData.normalHighScore = 700;
        SaveData.SaveAll();
        Play(1);
        Run("touch " + P + " Item1");
        // One item leaves the score below 700, so the saved high score still shows.
        Assert.Equal("700", Text("Common/Canvas/Status/HighScore"));
        Run("touch " + P + " Item2", "touch " + P + " Item3");
        // Item1 and Item2 make 625 (see StatusTest), so Item3 adds 900: its 300 points times combo
        // rate 3, as the popup and its Rate text show.
        Assert.Equal("1525", Score);
        Assert.Equal("1525", Text("Common/Canvas/Status/HighScore"));
        Assert.Equal("3", Text(C + "ItemCombo/Num"));
        Assert.Equal("300×", Text(C + "ItemPointEffect(Clone)"));
        Assert.Equal("3", Text(C + "ItemPointEffect(Clone)/Rate"));
        var items = Find(C + "ItemCombo").transform;
        var x = items.localPosition.x;
        Run("touch " + P + " PowerDoor/Front", "touch DoorWave(Clone) Mewkies", "touch DoorWave(Clone) Pooka");
        Assert.Equal("2", Text(C + "EnemyCombo/Num"));
        var enemies = Find(C + "EnemyCombo").transform;
        var y = enemies.localPosition.x;
        // Waiting ends the enemy combo: 1730 - 1525 = 205, the enemy popup value. The item label
        // then moves 500 right and the enemy label 500 left.
        Run("wait 2");
        Assert.Equal("1730", Score);
        Assert.Equal("205", Text(C + "EnemyPointEffect(Clone)"));
        Assert.Equal(x + 500, items.localPosition.x);
        Assert.Equal(y - 500, enemies.localPosition.x);
    }

    /// <summary>
    /// In the second row, 205×2 = 410, so the popup shows base and rate, while the first row shows
    /// one figure.
    /// </summary>
    [Theory]
    [InlineData(1, 5, "Mewkies Pooka", "255", "255")]
    [InlineData(3, 3, "Nyamco Mewkies", "410", "205×2")]
    public void TheEnemyComboPaysItsBonusAtItsEnd(int stage, int id, string enemies, string bonus, string popup)
    {
        Play(stage, id);
        // Character 3 attacks by holding Space for 0.3 s and makes Hammer(Clone) objects. The
        // others open the power door, which makes DoorWave(Clone).
        Run(id == 3 ? "key Space 0.3" : "touch " + P + " PowerDoor/Front");
        foreach (var e in enemies.Split(' ')) Run("touch " + (id == 3 ? "Hammer(Clone) " : "DoorWave(Clone) ") + e);
        Assert.Equal("0", Score);
        Run("wait 1.1");
        Assert.Equal(bonus, Score);
        Assert.Equal(popup, Text(C + "EnemyPointEffect(Clone)"));
    }
}
