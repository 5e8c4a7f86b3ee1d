/// <summary>
/// Enemy kinds as flags. As a skill's target, All (0) matches every enemy.
/// </summary>
[System.Flags]
public enum EnemyProperty
{
    All = 0,
    Miewkies = 1,
    Nyamco = 2,
    Fire = 4,
}
