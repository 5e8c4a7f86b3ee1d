/*
 * Drives the player through movement, spawn invincibility, its layer around landings, extra-action
 * charges and armor. Each step runs input or touch commands and then reads the player's X
 * position, layer or components. Touch first waits out an enemy's safety time so that touching it
 * has an effect.
 */
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class PlayerTest : StageTest
{
    [Fact]
    public void KeysAndTouchAreasMoveItADoorStunsItAndThePatrolCarRunsItOffALedge()
    {
        // The later touch on PatrolCar(Clone) needs the car, which the help-item start supplies.
        GameContext.startWithHelpItem = true;
        Play(1);
        Assert.Equal(Layers.PlayerInvincible, Find(P).layer);
        Run("key RightArrow 1");
        Assert.Equal(-6, X(P), 2);
        // A 0.5 s tap at (270, 480) moves it 1.5 left, from -6 to -7.5, which is 3 units a second.
        Run("tap 270 480 0.5");
        Assert.Equal(-7.5, X(P), 2);
        // The door stun takes the first 0.2 s of key press. After 0.4 s in all, 0.2 s of key moves
        // it 0.6, at the same 3 units a second.
        Run("touch " + P + " Door/Front", "key RightArrow 0.2");
        Assert.Equal(-7.5, X(P), 2);
        Run("wait 0.2", "key RightArrow 0.2");
        Assert.Equal(-6.9, X(P), 2);
        Assert.Equal(Layers.Player, Find(P).layer);

        var body = Get<Rigidbody2D>(P);
        // The car carries the player to about -3.8 within 0.5 s, invincible and with no vertical
        // speed. Later it moves upward, and after 4 s more its X no longer changes.
        Run("touch " + P + " PatrolCar(Clone)", "wait 0.5");
        Assert.Equal(-3.8, X(P), 1);
        Assert.Equal(Layers.PlayerInvincible, Find(P).layer);
        Assert.Equal(0, body.velocity.y);
        Run("wait 1");
        Assert.True(body.velocity.y > 0);
        Run("wait 4");
        var x = X(P);
        Run("wait 1");
        Assert.Equal(x, X(P));
    }

    [Fact]
    public void SpawnInvincibilityKeepsEnemiesOffUntilItEnds()
    {
        Play(1);
        // A touch at 1 s is survived and one at 2 s kills, so spawn invincibility ends between
        // them.
        Run("wait 1", "touch " + P + " Mewkies");
        Assert.True(Get<Player>(P).IsAlive);
        Run("wait 1", "touch " + P + " Mewkies");
        Assert.False(Get<Player>(P).IsAlive);
    }

    // Off a ledge the player is on Player_Jump; a moment after it lands it is back on Player.
    [Fact]
    public void ALandingGivesThePlayerItsLayerBack()
    {
        Play(1);
        // After 2 s still and 2.8 s walking right the player has left the ledge. It lands within
        // 1.2 s more but keeps Player_Jump until 0.5 s later.
        Run("wait 2", "key RightArrow 2.8");
        Assert.Equal(Layers.PlayerJump, Find(P).layer);
        Run("key RightArrow 1.2");
        Assert.True(Get<Player>(P).IsGrounded);
        Assert.Equal(Layers.PlayerJump, Find(P).layer);
        Run("wait 0.5");
        Assert.Equal(Layers.Player, Find(P).layer);
    }

    [Theory]
    [InlineData(1, 3, 1f)]
    [InlineData(2, 3, 1f)]
    [InlineData(3, 5, 1.7f)]
    public void AnExtraActionSpendsAChargeThenWaitsOutTheCooldownGauge(int id, int charges, float cooldown)
    {
        Play(1, id);
        const string count = "Common/Canvas/TouchArea/Action/Count";
        var gauge = Get<Image>("Common/Canvas/TouchArea/ActionOverlay");
        Assert.Equal(charges + "", Text(count));
        // The second press falls within the cooldown, so two presses spend only one charge. After
        // 0.2 s the gauge is filled between half and 95 %.
        Run("key Space 0.1", "key Space 0.1");
        Assert.Equal(charges - 1 + "", Text(count));
        Assert.True(gauge.enabled);
        Assert.InRange(gauge.fillAmount, 0.5f, 0.95f);
        Run("wait " + cooldown);
        Assert.False(gauge.enabled);
        // The first hammer is sent to Hell so that the next Find gets the new one.
        if (id == 3) Run("touch Hammer(Clone) Hell");
        // Walks right, uses the on-screen Action button and keeps walking. Character 1 must then
        // rise at 17, and the others' sword or hammer must beat Pooka.
        Run("key RightArrow 2.5", "click Common/Canvas/TouchArea/Action", "key RightArrow 0.3");
        Assert.Equal(charges - 2 + "", Text(count));
        if (id == 1) Assert.Equal(17, Get<Rigidbody2D>(P).velocity.y, 3);
        else
        {
            Run("touch " + (id == 2 ? "SwordHit(Clone)" : "Hammer(Clone)") + " Pooka");
            Assert.False(Get<Enemy>("Pooka").IsAlive);
        }
    }

    [Theory]
    [InlineData(1, 4, "Mewkies", 1)]
    [InlineData(1, 5, "Fygar", 2)]
    [InlineData(3, 5, "FireMewkies", 2)]
    [InlineData(1, 5, "Pooka", 0)]
    public void ArmorBlocksTheEnemiesItCoversWhileChargesLast(int stage, int id, string enemy, int charges)
    {
        Play(stage, id);
        Run("wait 2.5");
        // At 2.5 s character 4 is still invincible while 5 is already on the Player layer.
        Assert.Equal(id == 4 ? Layers.PlayerInvincible : Layers.Player, Find(P).layer);
        Run("wait 0.6");
        // Each covered touch is blocked, spends one charge and gives invincibility that ends
        // within 2.1 s. The touch after the last charge kills. Pooka with 0 charges kills at once.
        for (int i = 0; i < charges; i++)
        {
            Touch(enemy);
            Assert.True(Get<Player>(P).IsAlive);
            Assert.Equal(Layers.PlayerInvincible, Find(P).layer);
            Run("wait 2.1");
        }
        Touch(enemy);
        Assert.False(Get<Player>(P).IsAlive);
    }

    // An enemy in the safety time after a blink move (Fygar's come at random) cannot touch the player: wait it out.
    void Touch(string enemy)
    {
        // Waits up to 50 steps of 0.1 s, 5 s in all, while Player collisions with the enemy's
        // layer are ignored. It then touches even if the wait ran out.
        for (int i = 0; i < 50 && Physics2D.GetIgnoreLayerCollision(Layers.Player, Find(enemy).layer); i++) Run("wait 0.1");
        Run("touch " + P + " " + enemy);
    }
}
