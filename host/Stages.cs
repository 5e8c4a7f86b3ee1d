// The stage scenes Stage1..Stage8 (1-4 normal, 5-8 boss stages) and the things placed in them. Each stage:
// a `Common` object (Singleton first, then DummyCommon) so that the scene can be played alone, and the Stage
// (tag Stage) with its floors (layer Ground; two segments a level, a gap in the middle), the Hell trigger
// below, CameraEdge/Left and Right, the player's start, respawn points, meteor times and its things.
// Floor level f has its top at y = -4 + 3f; the player's and enemies' foot probes sit just inside it.
using System;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;
using static Build;

static class Stages
{
    // Stage number, boss stage, things: "Kind x level". Every normal stage has Item1 on the bottom floor near the
    // player's start and a Mewkies, as every round of the game has.
    static readonly (int n, bool boss, string[] things)[] Table =
    {
        (1, false, new[] { "Item -6 0", "Item 5 0", "Item -5 1", "Item 7 2", "Coin 9 0", "Mewkies 9 1", "Pooka 6 0", "Fygar -4 2",
            "Door -3 0", "PowerDoor 4 1", "Trampoline 0 0", "Bell 3 1" }),
        (2, false, new[] { "Item -6 0", "Item 8 0", "Item -7 1", "Item 6 2", "Mewkies 9 0", "GhostRed 8 1", "GhostBlue -5 2",
            "Door -3 0", "SuperPowerDoor 3 0", "BalloonBarrel -6 1", "Barrel 9 2", "BeltConveyor 7 1",
            "Bumper 10 0", "Trampoline 0 0" }),
        (3, false, new[] { "Item -6 0", "Item 6 0", "Item -6 1", "Item 6 2", "Mewkies 8 0", "FireMewkies -6 1",
            "FlyingMewkies 5 0", "Nyamco 8 2", "Door 3 0", "Trampoline 0 0" }),
        (4, false, new[] { "Item -6 0", "Item 6 0", "Item 4 1", "Item -6 2", "Mewkies 9 1", "Ancestors 8 0", "Willowisp -6 1",
            "Icicle 7 0", "PowerDoor 3 0", "SafeTrampoline 0 0" }),
        (5, true, new[] { "BossAncestors 7 0", "PowerDoor 3 0", "Bell -4 1", "Trampoline 0 0" }),
        (6, true, new[] { "BossFygar 7 0", "PowerDoor 3 0", "Bell -4 1", "Trampoline 0 0" }),
        (7, true, new[] { "BossGhostRed 7 0", "PowerDoor 3 0", "Bell -4 1", "Trampoline 0 0" }),
        (8, true, new[] { "BossNyamco 7 0", "SuperPowerDoor 3 0", "Bell -4 1", "Trampoline 0 0" }),
    };

    public static void Register()
    {
        foreach (var (n, boss, things) in Table) EngineHost.RegisterScene("Stage" + n, () => Build(boss, things));
    }

    public static float Top(int level) { return -4 + 3 * level; }

    static void Build(bool boss, string[] things)
    {
        var common = Obj("Common");
        common.Add<Singleton>();
        common.Add<DummyCommon>();
        var s = Obj("Stage", null, 0, 0, "Stage").transform;
        for (int f = 0; f < 3; f++)
            foreach (var x in new[] { -6.5f, 6.5f })
                Obj("Floor" + f, s, x, Top(f) - 0.2f, layer: "Ground").Box(11, 0.4f);
        Obj("Hell", s, 0, -8, "Hell", "Hell").Box(60, 1, true);
        var edge = Obj("CameraEdge", s).transform;
        Obj("Left", edge, -12);
        Obj("Right", edge, 12);
        int items = 0;
        foreach (var thing in things)
        {
            var p = thing.Split(' ');
            float x = float.Parse(p[1], CultureInfo.InvariantCulture), y = Top(int.Parse(p[2]));
            // Items cycle through the item kinds, each worth 100 more than the one before.
            var g = p[0] == "Item" ? Things.Item(s, x, y, (ItemID)(items % 5)) : Kinds[p[0]](s, x, y);
            if (p[0] == "Item" || p[0] == "Coin") g.name = p[0] + ++items;
        }
        s.gameObject.Add<Stage>(new
        {
            isBossStage = boss,
            playerStartPos = Obj("PlayerStart", s, -9, Top(0) + 0.5f).transform,
            enemyRespawnSec = 3f,
            enemyRespawnPoints = new[] { Obj("RespawnPoint1", s, -10, Top(2) + 0.5f).transform, Obj("RespawnPoint2", s, 10, Top(2) + 0.5f).transform },
            itemRespawnPoints = new[] { Obj("ItemRespawnPoint", s, -8, Top(1) + 0.5f).transform },
            meteorTimes = new[] { new MeteorTime { startSec = 60, intervalSec = 6 }, new MeteorTime { startSec = 90, intervalSec = 2 } },
            helpItemPos = Obj("HelpItemPos", s, -7, Top(0) + 0.5f).transform
        });
    }

    // Builders of the things a stage holds: (stage, x, floor top) -> the object, standing on that floor.
    static readonly Dictionary<string, Func<Transform, float, float, GameObject>> Kinds = new Dictionary<string, Func<Transform, float, float, GameObject>>
    {
        ["Coin"] = (s, x, y) => Things.Coin(s, x, y, false),
        ["Pooka"] = (s, x, y) => Things.Pooka(s, x, y),
        ["Fygar"] = (s, x, y) => Things.Fygar(s, x, y),
        ["GhostRed"] = (s, x, y) => Things.GhostRed(s, x, y),
        ["GhostBlue"] = (s, x, y) => Things.GhostBlue(s, x, y),
        ["Mewkies"] = (s, x, y) => Things.Mewkies(s, x, y),
        ["Nyamco"] = (s, x, y) => Things.Nyamco(s, x, y),
        ["Ancestors"] = (s, x, y) => Things.Ancestors(s, x, y),
        ["FireMewkies"] = (s, x, y) => Things.FireMewkies(s, x, y),
        ["FlyingMewkies"] = (s, x, y) => Things.Balloon(s, x, y, b => Things.FlyingMewkies(b)),
        ["BalloonBarrel"] = (s, x, y) => Things.Balloon(s, x, y, b => Things.Barrel(b, 0, -1, "HungBarrel")),
        ["Barrel"] = (s, x, y) => Things.Barrel(s, x, y + 0.4f),
        ["Willowisp"] = (s, x, y) => Things.Willowisp(s, x, y),
        ["Icicle"] = (s, x, y) => Things.Icicle(s, x, y),
        ["Door"] = (s, x, y) => Things.Door(s, x, y, Door.Type.Normal),
        ["PowerDoor"] = (s, x, y) => Things.Door(s, x, y, Door.Type.Power),
        ["SuperPowerDoor"] = (s, x, y) => Things.Door(s, x, y, Door.Type.SuperPower),
        ["Trampoline"] = (s, x, y) => Things.Trampoline(s, x, y, false),
        ["SafeTrampoline"] = (s, x, y) => Things.Trampoline(s, x, y, true),
        ["Bell"] = (s, x, y) => Things.Bell(s, x, y),
        ["BeltConveyor"] = (s, x, y) => Things.BeltConveyor(s, x, y),
        ["Bumper"] = (s, x, y) => Things.Bumper(s, x, y),
        ["BossAncestors"] = (s, x, y) => Things.Boss<BossEnemy, BossAncestors>("BossAncestors", s, x, y,
            new { childPrefab = Resources.Load("Prefabs/Enemy/Ancestors") },
            new { startWaitSec = 1f, jumpIntervalSecMin = 5f, jumpIntervalSecMax = 8f }),
        ["BossFygar"] = (s, x, y) => Things.Boss<BossDigdugEnemy, BossFygar>("BossFygar", s, x, y,
            new { prop = EnemyProperty.Fire, specialMoveSpeed = 3f },
            new { startWaitSec = 1f, fireIntervalSecMin = 4f, fireIntervalSecMax = 7f, specialMoveIntervalSecMin = 6f, specialMoveIntervalSecMax = 9f }),
        ["BossGhostRed"] = (s, x, y) => Things.Boss<BossEnemy, BossGhostRed>("BossGhostRed", s, x, y,
            new { childPrefab = Resources.Load("Prefabs/Enemy/GhostRed") },
            new { startWaitSec = 1f, jumpIntervalSecMin = 6f, jumpIntervalSecMax = 9f }),
        ["BossNyamco"] = (s, x, y) => Things.Boss<BossEnemy, BossNyamco>("BossNyamco", s, x, y,
            new { prop = EnemyProperty.Nyamco, childPrefab = Resources.Load("Prefabs/Enemy/Nyamco") },
            new { startWaitSec = 1f, childIntervalSecMin = 4f, childIntervalSecMax = 7f, throwPower = 4f, throwAngle = 45f }),
    };
}
