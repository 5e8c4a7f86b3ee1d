// Builders of what stages hold and of the enemy prefabs: every enemy kind (tag Enemy, the components that
// Enemy.Init takes, a box collider and the Foot probe that Enemy.Start finds, then its Enemy class and the
// behaviour that drives it), the bosses with their treasure chest of coins, items, doors and the gimmicks.
// (x, y) is where the thing stands: y is the top of the floor under it.
using UnityEngine;
using static Build;

static class Things
{
    static readonly object EnemyDefaults = new
    {
        moveSpeed = 1.5f, jumpSpeed = 1f, enableStageSpeedRate = true, doorStun = true, stunRecoverSec = 3f, respawnable = true
    };

    static GameObject Creature(string name, Transform parent, float x, float y, float size = 0.8f, bool trigger = false)
    {
        var g = Obj(name, parent, x, y + size / 2, "Enemy", "Enemy");
        g.Add<Animator>();
        g.Add<Rigidbody2D>();
        g.Add<SpriteRenderer>();
        g.Box(size, size, trigger);
        Obj("Foot", g.transform, 0, -size / 2 - 0.05f);
        return g;
    }

    // The Enemy (sub)class with the defaults and `fields`, then the behaviour with `behaviour`'s fields.
    static GameObject Enemy<TEnemy, TBehaviour>(GameObject g, object fields, object behaviour = null)
        where TEnemy : Enemy where TBehaviour : Component
    {
        Set(g.Add<TEnemy>(EnemyDefaults), fields);
        g.Add<TBehaviour>(behaviour);
        return g;
    }

    public static GameObject Pooka(Transform s, float x, float y)
    {
        return Enemy<DigdugEnemy, Pooka>(Creature("Pooka", s, x, y), new { specialMoveSpeed = 3f }, new { specialMoveRate = 20 });
    }

    public static GameObject Fygar(Transform s, float x, float y)
    {
        return Enemy<DigdugEnemy, Fygar>(Creature("Fygar", s, x, y), new { prop = EnemyProperty.Fire, canFire = true, specialMoveSpeed = 3f },
            new { specialMoveRate = 20, fireIntervalSecMin = 4f, fireIntervalSecMax = 8f });
    }

    public static GameObject GhostRed(Transform s, float x, float y)
    {
        return Enemy<Enemy, GhostRed>(Creature("GhostRed", s, x, y), new { forceAttack = true });
    }

    public static GameObject GhostBlue(Transform s, float x, float y)
    {
        return Enemy<Enemy, GhostBlue>(Creature("GhostBlue", s, x, y), new { forceAttack = true }, new { distance = 3f });
    }

    public static GameObject Mewkies(Transform s, float x, float y)
    {
        return Enemy<Enemy, Mewkies>(Creature("Mewkies", s, x, y), new { prop = EnemyProperty.Miewkies }, new { doorOpenRate = 30 });
    }

    public static GameObject Nyamco(Transform s, float x, float y)
    {
        return Enemy<Enemy, Nyamco>(Creature("Nyamco", s, x, y), new { prop = EnemyProperty.Nyamco, scoreTwiceEffect = true },
            new { distance = 3f, startWaitSec = 2f });
    }

    public static GameObject Ancestors(Transform s, float x, float y)
    {
        return Enemy<Enemy, Ancestors>(Creature("Ancestors", s, x, y), new { moveSpeed = 2f });
    }

    // Walks its route: the trigger nodes Route/Node0..2 around where it starts.
    public static GameObject FireMewkies(Transform s, float x, float y)
    {
        var route = Obj("Route", s, x, y + 0.4f).transform;
        var nodes = new Collider2D[3];
        for (int i = 0; i < 3; i++) nodes[i] = Obj("Node" + i, route, new[] { 0f, 3f, -3f }[i]).Box(0.4f, 0.8f, true);
        return Enemy<Enemy, FireMewkies>(Creature("FireMewkies", s, x, y), new { prop = EnemyProperty.Miewkies | EnemyProperty.Fire }, new { nodes });
    }

    // Hangs under its balloon's body and waits there, its Mewkies disabled, until the player comes near.
    public static GameObject FlyingMewkies(Transform body)
    {
        var g = Enemy<Enemy, Mewkies>(Creature("FlyingMewkies", body, 0, -1.4f), new { prop = EnemyProperty.Miewkies }, new { doorOpenRate = 30 });
        g.Add<FlyingMewkies>(new { distance = 3f });
        return g;
    }

    // A balloon moving between Node0 and Node1; its Body carries the cargo as its first child.
    public static GameObject Balloon(Transform s, float x, float y, System.Action<Transform> cargo)
    {
        var b = Obj("Balloon", s, x, y + 2.5f);
        var nodes = new[] { Obj("Node0", b.transform, -2).transform, Obj("Node1", b.transform, 2).transform };
        var body = Obj("Body", b.transform);
        body.Add<BalloonBody>();
        body.Add<Animator>();
        body.Box(0.8f, 0.8f, true);
        cargo(body.transform);
        b.Add<Balloon>(new { speed = 1f, nodes });
        return b;
    }

    public static GameObject Barrel(Transform parent, float x, float y, string name = "Barrel")
    {
        var g = Obj(name, parent, x, y);
        g.Add<Rigidbody2D>();
        g.Add<Animator>();
        g.Add<SpriteRenderer>();
        g.Box(0.7f, 0.7f, true);
        g.Add<Barrel>(new { speed = 3f, lifeSec = 5f });
        return g;
    }

    // A will-o'-the-wisp (a hazard, not an Enemy) circling the nodes of WillowispRoute.
    public static GameObject Willowisp(Transform s, float x, float y)
    {
        var route = Obj("WillowispRoute", s, x, y + 1.5f).transform;
        var nodes = new Transform[4];
        for (int i = 0; i < 4; i++) nodes[i] = Obj("Node" + i, route, new[] { -1.5f, 0, 1.5f, 0 }[i], new[] { 0, 1.2f, 0, -1.2f }[i]).transform;
        var g = Obj("Willowisp", s, x - 1.5f, y + 1.5f, "Enemy", "Enemy_Force");
        g.Add<SpriteRenderer>();
        g.Box(0.6f, 0.6f, true);
        g.Add<Willowisp>(new { nodes, speed = 2f });
        return g;
    }

    // Hangs under the floor above; `event Icicle Fall` is its animation event.
    public static GameObject Icicle(Transform s, float x, float y)
    {
        return Enemy<Enemy, Icicle>(Creature("Icicle", s, x, y + 1.8f, 0.8f, true),
            new { respawnable = false, doorWaveDamage = false, doorStun = false, forceAttack = true },
            new { fallSpeed = 6f, sensitivity = 1f });
    }

    // A boss and its TreasureChest holding five coins; defeated, it opens the chest where it stands.
    public static GameObject Boss<TEnemy, TBehaviour>(string name, Transform s, float x, float y, object fields, object behaviour)
        where TEnemy : BossEnemy where TBehaviour : Component
    {
        var chest = Obj("TreasureChest", s, x, y + 0.5f, "TreasureChest");
        chest.Add<SpriteRenderer>();
        for (int i = 1; i <= 5; i++) Coin(chest.transform, 0, -0.5f, true).name = "Coin" + i;
        var g = Creature(name, s, x, y, 1.6f);
        Set(g.Add<TEnemy>(EnemyDefaults), new
        {
            life = 3, score = 2000, treasureChest = chest.Add<TreasureChest>(), moveSpeed = 1f,
            respawnable = false, doorWaveSnatch = false, doorStun = false, forceAttack = true
        });
        Set(g.GetComponent<TEnemy>(), fields);
        g.Add<TBehaviour>(behaviour);
        return g;
    }

    public static GameObject Item(Transform parent, float x, float y, ItemID id)
    {
        var g = Obj("Item", parent, x, y + 0.3f, "Item");
        g.Add<Item>(new { id, score = id == ItemID.Coin ? 100 : 100 * ((int)id + 1) });
        g.Add<Rigidbody2D>();
        g.Add<SpriteRenderer>();
        g.Box(0.6f, 0.6f, true);
        return g;
    }

    public static GameObject Coin(Transform parent, float x, float y, bool inTreasureChest)
    {
        var g = Item(parent, x, y, ItemID.Coin);
        g.Add<Coin>(new { inTreasureChest });
        return g;
    }

    // A door: its body blocks; the Front, Back, Center and EnemyHit triggers are the parts Door.Start finds.
    public static GameObject Door(Transform s, float x, float y, Door.Type type)
    {
        var d = Obj(type == global::Door.Type.Normal ? "Door" : type + "Door", s, x, y + 1);
        d.Add<Animator>();
        d.Box(0.3f, 2);
        foreach (var (part, dx, w) in new[] { ("Front", 0.6f, 0.4f), ("Back", -0.6f, 0.4f), ("Center", 0f, 1f), ("EnemyHit", 0f, 1.6f) })
            Obj(part, d.transform, dx).Box(w, 2, true);
        d.Add<Door>(new
        {
            pushBackPower = 200f, type,
            normalDoorPrefab = type == global::Door.Type.Normal ? null : Resources.Load("Prefabs/Gimmick/Door") as GameObject
        });
        return d;
    }

    public static GameObject Trampoline(Transform s, float x, float y, bool noDamage)
    {
        var g = Obj("Trampoline", s, x, y - 0.6f, "Trampoline");
        g.Add<SpriteRenderer>();
        g.Box(1.6f, 0.3f, true);
        g.Add<Trampoline>(new { noDamage });
        return g;
    }

    public static GameObject Bell(Transform s, float x, float y)
    {
        var g = Obj("Bell", s, x, y + 2.3f);
        g.Add<SpriteRenderer>();
        g.Box(0.8f, 0.8f, true);
        g.Add<Bell>(new { fallSpeed = 5f });
        return g;
    }

    public static GameObject BeltConveyor(Transform s, float x, float y)
    {
        var g = Obj("BeltConveyor", s, x, y + 0.15f);
        g.Box(4, 0.3f, true);
        g.Add<BeltConveyor>(new { speed = 1.5f, isRight = true });
        return g;
    }

    public static GameObject Bumper(Transform s, float x, float y)
    {
        var g = Obj("Bumper", s, x, y + 0.5f);
        g.Box(0.6f, 1);
        g.Add<Bumper>(new { power = 5f });
        return g;
    }
}
