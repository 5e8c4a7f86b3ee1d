/// <summary>
/// Kinds of skill; each value follows declaration order, from 0 upward.
/// </summary>
public enum SkillType
{
    ItemScoreBoost,
    EnemyScoreBoost,
    VerticalSword,
    Throw,
    ButtonJump,
    Armor,
    SpawnInvincible,
    SpeedUp,
    SlowFall,
}
