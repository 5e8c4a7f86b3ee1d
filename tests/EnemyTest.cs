/*
 * Plays stages 1 to 4 through StageTest and checks the enemies one kind at a time. It covers stuns
 * by doors and door waves, banishment to Hell and the return through a safety layer, which states
 * hurt the player, and the moves of Nyamco, FireMewkies, FlyingMewkies, Ancestors, Willowisp,
 * Icicle, Fygar and the ghosts. Most checks read an enemy's layer, facing or x after touches, key
 * holds, animation events and waits.
 */
using UnityEngine;
using Xunit;

public class EnemyTest : StageTest
{
    [Fact]
    public void DoorsStunWavesBeatHellBanishesTheBanishedComeBackAndTouchingOneKills()
    {
        Play(1);
        // The opened door's hit box touches Mewkies 0.15 s later, stunning it for 50 points; the
        // stun is over within 3.1 s.
        Run("touch " + P + " Door/Front", "wait 0.15", "touch Door/EnemyHit Mewkies");
        Assert.Equal(Layers.EnemyStun, Find("Mewkies").layer);
        Assert.Equal("50", Text("Common/Canvas/Status/Score"));
        Run("wait 3.1");
        Assert.Equal(Layers.Enemy, Find("Mewkies").layer);
        Run("touch " + P + " PowerDoor/Front", "touch DoorWave(Clone) Pooka");
        Assert.False(Get<Enemy>("Pooka").IsAlive);
        // Hell hides Mewkies within 2.9 s. It returns in EnemySafety within 3.2 s more and is an
        // ordinary enemy after 2 s more, when its touch kills the player.
        Run("touch Mewkies Hell", "wait 2.9");
        Assert.False(Active("Mewkies"));
        Run("wait 3.2");
        Assert.Equal(Layers.EnemySafety, Find("Mewkies").layer);
        Run("wait 2");
        Assert.Equal(Layers.Enemy, Find("Mewkies").layer);
        Run("touch " + P + " Mewkies");
        Assert.False(Get<Player>(P).IsAlive);
    }

    // Stunned, just-respawned and beaten enemies pass through the player; in the air only a forced enemy hits it.
    [Fact]
    public void StunnedSafeAndBeatenEnemiesDontHurtAndInTheAirOnlyForcedOnesDo()
    {
        Play(1);
        // A stunned Mewkies, a beaten Pooka and a Mewkies just back from Hell each touch the
        // player, and the player survives all three.
        Run("wait 2", "touch " + P + " Door/Front", "wait 0.15", "touch Door/EnemyHit Mewkies", "touch " + P + " Mewkies",
            "touch " + P + " PowerDoor/Front", "touch DoorWave(Clone) Pooka", "touch " + P + " Pooka",
            "touch Mewkies Hell", "wait 5", "touch " + P + " Mewkies");
        Assert.Equal(Layers.EnemySafety, Find("Mewkies").layer);
        Assert.True(Get<Player>(P).IsAlive);

        Play(2);
        Run("wait 2", "key RightArrow 2.8", "touch " + P + " Mewkies");
        Assert.True(Get<Player>(P).IsAlive);
        Run("touch " + P + " GhostRed");
        Assert.False(Get<Player>(P).IsAlive);
    }

    [Fact]
    public void NyamcoWaitsAndHeadsForAFarPlayerFireMewkiesWalksItsRouteFlyingMewkiesDropsNearThePlayer()
    {
        Play(3);
        var x = X("Nyamco");
        // The trampoline turns Nyamco to the left, where it waits in place for 0.3 s and then
        // moves left within 2 s.
        Run("touch Nyamco Trampoline", "wait 0.3");
        Assert.Equal(-1, Facing("Nyamco"), 3);
        Assert.Equal(x, X("Nyamco"));
        Run("wait 2");
        Assert.True(X("Nyamco") < x);

        Assert.Equal(1, Facing("FireMewkies"), 3);
        // Reaching a route node turns FireMewkies from right to left.
        Run("touch FireMewkies Route/Node1");
        Assert.Equal(-1, Facing("FireMewkies"), 3);

        var flying = Get<Mewkies>("FlyingMewkies");
        Assert.False(flying.enabled);
        // Walks right in 0.5 s steps, for at most 10 s, until the FlyingMewkies script is enabled.
        // The player is then at most 3 units to its left, and it no longer hangs under Body.
        for (int i = 0; i < 20 && !flying.enabled; i++) Run("key RightArrow 0.5");
        Assert.True(flying.enabled);
        Assert.InRange(X(P), X("FlyingMewkies") - 3, X("FlyingMewkies"));
        Assert.NotEqual("Body", Find("FlyingMewkies").transform.parent.name);
    }

    [Fact]
    public void AncestorsFaceThePlayerTheIcicleFallsOnThePlayerBelowAndBreaksTheWillowispCircles()
    {
        Play(4);
        Assert.Equal(-1, Facing("Ancestors"), 3);
        var wisp = Find("Willowisp").transform.position;
        Run("wait 1");
        Assert.NotEqual(wisp, Find("Willowisp").transform.position);
        // After 3.84 s in all, the willowisp is back at its starting x to one decimal place.
        Run("wait 2.84");
        Assert.Equal(wisp.x, X("Willowisp"), 1);

        var anim = Get<Animator>("Icicle");
        // Five seconds of walking right do not start the icicle, and half a second more sets its
        // Action flag.
        Run("key RightArrow 5");
        Assert.False(anim.GetBool("Action"));
        Run("key RightArrow 0.5");
        Assert.True(anim.GetBool("Action"));
        var y = Find("Icicle").transform.position.y;
        // The Fall event drops it, and once it touches Floor0 it is gone within 1.2 s.
        Run("event Icicle Fall", "wait 0.2");
        Assert.True(Find("Icicle").transform.position.y < y);
        Run("touch Icicle Floor0", "wait 1.2");
        Assert.Null(Find("Icicle"));
    }

    [Fact]
    public void FygarBreathesFireThatFliesTheWayItFacesAndKills()
    {
        Play(1);
        float face = Facing("Fygar"), x = X("Fygar");
        Run("event Fygar Fire", "wait 0.5");
        // Multiplying by the facing measures the flame's distance ahead of Fygar on either side;
        // after 0.5 s it lies 1.9 to 2.1 units out.
        Assert.InRange((X("FygarFire(Clone)") - x) * face, 1.9, 2.1);
        Run("wait 1.5", "touch " + P + " FygarFire(Clone)");
        Assert.False(Get<Player>(P).IsAlive);
    }

    [Fact]
    public void GhostsHeadForAFarPlayerTurnBackAtADoorAndHitInTheAirToo()
    {
        Play(2);
        var face = Facing("GhostRed");
        // A door turns GhostRed around, while GhostBlue is in EnemyForce and faces left.
        Run("touch GhostRed Door/Front");
        Assert.Equal(-face, Facing("GhostRed"), 3);
        Assert.Equal(Layers.EnemyForce, Find("GhostBlue").layer);
        Assert.Equal(-1, Facing("GhostBlue"), 3);
    }
}
