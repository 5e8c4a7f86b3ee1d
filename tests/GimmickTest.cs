using UnityEngine;
using Xunit;

public class GimmickTest : GameTest
{
    static int Waves()
    {
        return All("Untagged", "DoorWave(Clone)").Length;
    }

    [Fact]
    public void TheGimmicksMoveThePlayerAndBeatTheEnemies()
    {
        Run("load Stage2", "wait 3");
        var player = Find("Player0(Clone)").transform;
        var body = player.GetComponent<Rigidbody2D>();
        Run("touch Player0(Clone) SuperPowerDoor/Back", "touch DoorWave(Clone) GhostRed");
        Assert.Equal("DoorWave(Clone)", Find("GhostRed").transform.parent.name);
        var barrel = Find("HungBarrel").transform;
        var x = barrel.position.x;
        Run("touch Player0(Clone) Balloon/Body", "wait 0.5");
        Assert.InRange(barrel.position.x - x, 1.2f, 1.8f);
        var at = barrel.position;
        Run("touch HungBarrel GhostBlue");
        Assert.Null(Find("HungBarrel"));
        Assert.Equal(at, Find("BarrelExplode(Clone)").transform.position);
        Run("touch BarrelExplode(Clone) Mewkies", "event BarrelExplode(Clone) AnimEnd");
        Assert.False(Find("Mewkies").GetComponent<Enemy>().IsAlive);
        Assert.Null(Find("BarrelExplode(Clone)"));
        Run("touch Player0(Clone) Trampoline");
        Assert.Equal(new Vector2(0, 10), body.velocity);
        Run("touch Player0(Clone) Bumper");
        Assert.Equal(new Vector2(-5, 10), body.velocity);
        x = player.position.x;
        Run("touch Player0(Clone) BeltConveyor 1", "touch Item2 BeltConveyor 1");
        Assert.Equal(x + 1.5f, player.position.x, 1);
        Assert.Equal(8, Find("Item2").transform.position.x);
        Run("event SuperPowerDoor ChangeToNormalDoor");
        Assert.Null(Find("SuperPowerDoor"));
        Assert.Equal(Door.Type.Normal, Find("Door(Clone)").GetComponent<Door>().type);
    }

    // A door opened from the front stuns the player 0.3 s and pushes it off; opening, it stuns and knocks back an
    // enemy at it; a power door sends one wave, a super power door three; it stays open until the player has
    // passed its centre, then opens again.
    [Theory]
    [InlineData(1, "Door", "Front", 0)]
    [InlineData(1, "PowerDoor", "Back", 1)]
    [InlineData(2, "SuperPowerDoor", "Front", 3)]
    public void ADoorOpensFromEitherSideWithTheWavesOfItsType(int stage, string door, string side, int waves)
    {
        Run("load Stage" + stage, "wait 3", "touch Player0(Clone) " + door + "/" + side, "touch Mewkies " + door + "/EnemyHit");
        var player = Find("Player0(Clone)").GetComponent<Player>();
        bool front = side == "Front";
        Assert.Equal(front ? 4 : 0, player.GetComponent<Rigidbody2D>().velocity.x);
        Assert.Equal(!front, player.canMove);
        Assert.Equal(waves, Waves());
        Assert.True(Find("Mewkies").GetComponent<Enemy>().IsStun);
        Assert.Equal(2.5f, Find("Mewkies").GetComponent<Rigidbody2D>().velocity.x);
        Run("wait 0.3", "touch Player0(Clone) " + door + "/Back", "touch Player0(Clone) " + door + "/Center 0.1");
        var anim = Find(door).GetComponent<Animator>();
        Assert.True(player.canMove);
        Assert.Equal(waves, Waves());
        Run("touch Player0(Clone) " + door + "/Center 0.1");
        Assert.False(anim.GetBool("isOpen"));
        Run("touch Player0(Clone) " + door + "/Back");
        Assert.True(anim.GetBool("isOpen"));
        Assert.Equal(2 * waves, Waves());
    }

    // A plain door opens to an enemy that will (Nyamco) and not to one that won't (GhostRed, who turns back); a
    // power door turns any enemy back.
    [Fact]
    public void EnemiesOpenOnlyAPlainDoorAndOnlyWhenTheyWill()
    {
        Run("load Stage2", "wait 3");
        float ghost = Facing("GhostRed"), mewkies = Facing("Mewkies");
        Run("touch GhostRed Door/Front", "touch Mewkies SuperPowerDoor/Back");
        Assert.Equal(-ghost, Facing("GhostRed"), 3);
        Assert.Equal(-mewkies, Facing("Mewkies"), 3);
        Assert.False(Find("Door").GetComponent<Animator>().GetBool("isOpen"));
        Assert.Equal(0, Waves());
        Run("load Stage3", "wait 3", "touch Nyamco Door/Back");
        Assert.True(Find("Door").GetComponent<Animator>().GetBool("isOpen"));
    }

    [Fact]
    public void TheBellFallsOnceRungBeatingTheEnemiesItMeetsUntilHell()
    {
        Run("load Stage1", "wait 3", "touch Bell Pooka");
        var pooka = Find("Pooka").GetComponent<Enemy>();
        Assert.True(pooka.IsAlive);
        var bell = Find("Bell").transform;
        var y = bell.position.y;
        Run("touch Player0(Clone) Bell", "wait 0.5");
        Assert.InRange(y - bell.position.y, 2.5f, 2.7f);
        Run("touch Bell Pooka", "touch Bell Fygar");
        Assert.False(pooka.IsAlive);
        Assert.False(Find("Fygar").GetComponent<Enemy>().IsAlive);
        Run("touch Bell Hell");
        Assert.Null(Find("Bell"));
    }

    // A trampoline gives way at the fifth bounce unless the player has landed on a floor since (crossing the gap
    // in the floor); one that takes no damage never does.
    [Theory]
    [InlineData(2, false, false)]
    [InlineData(2, true, true)]
    [InlineData(4, false, true)]
    public void ATrampolineBearsFourBouncesBetweenLandings(int stage, bool land, bool bears)
    {
        Run("load Stage" + stage, "wait 3");
        for (int i = 0; i < 5; i++) Run(i == 4 && land ? "key RightArrow 4" : "wait 0.1", "touch Player0(Clone) Trampoline");
        Assert.Equal(bears, Active("Trampoline"));
    }

    [Fact]
    public void ALoneBarrelRollsAwayFromThePlayerAndExplodesAfterItsLife()
    {
        Run("load Stage2", "wait 3");
        var barrel = Find("Barrel").transform;
        var x = barrel.position.x;
        Run("touch Player0(Clone) Barrel", "wait 4.8");
        Assert.InRange(barrel.position.x - x, 14, 15);
        Run("wait 0.3");
        Assert.Null(Find("Barrel"));
        Assert.NotNull(Find("BarrelExplode(Clone)"));
    }

    // The explosions come from a ring of five: the sixth, in round 3 (which opens with a round text), reuses
    // the first and sounds again.
    [Fact]
    public void AReusedExplosionSoundsAgain()
    {
        Run("load Stage2", "wait 3");
        for (int round = 1; round <= 3; round++)
        {
            if (round == 3) Run("click Common/Canvas/RoundText/CloseButton");
            Run("touch Player0(Clone) Balloon/Body", "wait 0.5", "touch HungBarrel GhostBlue", "touch Player0(Clone) Barrel", "wait 5.2");
            Assert.Null(Find("Barrel"));
            Assert.True(SoundTest.Playing("se"));
            foreach (var item in new[] { "Item1", "Item2", "Item3", "Item4" }) Run("touch Player0(Clone) " + item);
            Run("wait 4");
        }
        Assert.Equal("4", Text("Common/Canvas/Status/Round"));
    }
}
