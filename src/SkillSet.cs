/*
 * ScriptableObject asset holding a list of PlayerSkill entries.
 */
using UnityEngine;

public class SkillSet : ScriptableObject
{
    public PlayerSkill[] skills;
}
