// The prefabs: the characters Prefabs/Player/Player0..5, whose skill sets between them hold every skill that
// Player acts on (a thrown hammer is made with its character, so it is an asset too), the gimmicks, the enemy
// shots and boss children, and the UI effects.
using UnityEngine;
using UnityEngine.UI;
using static Build;

static class Prefabs
{
    public static void Register()
    {
        Player(0, "Collector", () => new[] { new PlayerSkill { type = SkillType.ItemScoreBoost, itemIdParam = new[] { ItemID.Radio, ItemID.Television }, scoreRate = 1.25f, addPerLevel = 0.02f } });
        Player(1, "Jumper", () => new[] { new PlayerSkill { type = SkillType.ButtonJump, countParam = 3, jumpPower = 350, addPerLevel = 0.1f } });
        Player(2, "Swordsman", () => new[] { new PlayerSkill { type = SkillType.VerticalSword, countParam = 3, jumpPower = 350, addPerLevel = 0.1f } });
        Player(3, "Thrower", () => new[] { new PlayerSkill { type = SkillType.Throw, countParam = 5, waitParam = 0.2f, addPerLevel = 0.1f, prefabParam = Shot("Hammer", 8, "Player_Attack", false, true) } });
        Player(4, "Guard", () => new[] {
            new PlayerSkill { type = SkillType.Armor, countParam = 1, enemyPropParam = EnemyProperty.All, addPerLevel = 0.05f },
            new PlayerSkill { type = SkillType.SpawnInvincible, countParam = 3, addPerLevel = 0.05f } });
        Player(5, "Hunter", () => new[] {
            new PlayerSkill { type = SkillType.EnemyScoreBoost, enemyPropParam = EnemyProperty.Miewkies, scoreRate = 1.5f, addPerLevel = 0.02f },
            new PlayerSkill { type = SkillType.Armor, countParam = 2, enemyPropParam = EnemyProperty.Fire, addPerLevel = 0.05f } });

        Prefab("Gimmick/DoorWave", () => Shot("DoorWave", 0, "Player_Attack", false, false).Add<DoorWave>(new { speed = 6f }).gameObject);
        Prefab("Gimmick/BarrelExplode", () =>
        {
            var g = Shot("BarrelExplode", 0, "Player_Attack", false, true);
            g.Add<Animator>(); // `event PATH AnimEnd` ends it
            g.GetComponent<BoxCollider2D>().size = new Vector2(2, 2);
            return g;
        });
        // The sword's hit zone beside the player while it slashes.
        Prefab("Gimmick/SwordHit", () => Shot("SwordHit", 0, "Player_Attack", false, true));
        // The help item where the stage's helpItemPos is.
        Prefab("Gimmick/PatrolCar", () => Shot("PatrolCar", 0, "Default", false, false).Add<PatrolCar>().gameObject);
        // The plain door a power door turns into (`event PATH ChangeToNormalDoor`).
        Prefab("Gimmick/Door", () => Things.Door(null, 0, 0, Door.Type.Normal));
        Prefab("Enemy/FygarFire", () => Shot("FygarFire", 4, "Enemy_Attack", true, false));
        Prefab("Enemy/BossFygarFire", () => Shot("BossFygarFire", 5, "Enemy_Attack", true, false));
        Prefab("Enemy/MeteorAncestors", () => Shot("MeteorAncestors", 0, "Enemy_Attack", true, false).Add<MeteorAncestors>(new { speed = 4f }).gameObject);
        Prefab("Enemy/Ancestors", () => Things.Ancestors(null, 0, 0));
        Prefab("Enemy/GhostRed", () => Things.GhostRed(null, 0, 0));
        Prefab("Enemy/Nyamco", () => Things.Nyamco(null, 0, 0));

        Prefab("UI/ItemPointEffect", () =>
        {
            var g = Rect("ItemPointEffect");
            g.gameObject.Add<Text>();
            Texts(g, "Rate");
            return g.gameObject.Add<ItemPointEffect>().gameObject;
        });
        Prefab("UI/EnemyPointEffect", () => Rect("EnemyPointEffect").gameObject.Add<Text>().gameObject.Add<EnemyPointEffect>().gameObject);
        Prefab("UI/CoinEffect", () => Rect("CoinEffect").gameObject.Add<Image>().gameObject.Add<CoinEffect>().gameObject);
        Prefab("UI/MeteorWarning", () => Rect("MeteorWarning").gameObject.Add<Image>().gameObject);
    }

    static void Prefab(string path, System.Func<GameObject> build) { EngineHost.RegisterPrefab("Prefabs/" + path, build); }

    // A character: tag Player, the components Player takes, its foot probes (inside the floor it stands on)
    // and jump probes (further out, so that one leaves a ledge first), its skills, and the PlayerController.
    static void Player(int id, string name, System.Func<PlayerSkill[]> skills)
    {
        Prefab("Player/Player" + id, () =>
        {
            var p = Obj("Player" + id, null, 0, 0, "Player", "Player");
            p.Add<Animator>();
            p.Add<Rigidbody2D>();
            p.Add<SpriteRenderer>();
            p.Box(0.8f, 1);
            Transform Probe(string probe, float x) { return Obj(probe, p.transform, x, -0.55f).transform; }
            p.Add<Player>(new
            {
                name, moveSpeed = 3f, jumpMoveSpeed = 2f, jumpIntoPower = 150f, spawnInvincibleSec = 2f, groundOnInvincibleSec = 0.5f,
                skillSet = new SkillSet { skills = skills() },
                footLeft = Probe("FootLeft", -0.2f), footRight = Probe("FootRight", 0.2f),
                jumpLeft = Probe("JumpLeft", -0.45f), jumpRight = Probe("JumpRight", 0.45f)
            });
            p.Add<PlayerController>();
            return p;
        });
    }

    // A small trigger object: a shot moving along its right (FygarFire) when speed > 0, tag Enemy when it
    // hurts the player, BarrelExplode when it beats the enemies it touches (the one script that does).
    static GameObject Shot(string name, float speed, string layer, bool hurtsPlayer, bool beatsEnemies)
    {
        var g = Obj(name, null, 0, 0, hurtsPlayer ? "Enemy" : null, layer);
        g.Add<SpriteRenderer>();
        g.Box(0.8f, 0.8f, true);
        if (speed > 0) g.Add<FygarFire>(new { speed });
        if (beatsEnemies) g.Add<BarrelExplode>();
        return g;
    }
}
