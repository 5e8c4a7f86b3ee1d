/*
 * Holds one serializable skill's settings, where each field applies only to the skill types noted
 * beside it. SetLevel scales the count or score-rate value to a level and records the level-50
 * maximum, which GetEffectStr shows beside the current value in a rich-text description.
 * GetTypeSprite and IsExtraAction classify the type for icons and for whether the skill drives the
 * Action button.
 */
using UnityEngine;

[System.Serializable]
public class PlayerSkill
{

    public SkillType type;

    // SkillType.ItemScoreBoost, SkillType.EnemyScoreBoost
    public float scoreRate;
    /// <summary>
    /// Set only by SetLevel and stays 0 until it runs.
    /// </summary>
    private float maxScoreRate;

    // SkillType.ItemScoreBoost
    public ItemID[] itemIdParam;

    // SkillType.EnemyScoreBoost
    public EnemyProperty enemyPropParam;

    // SkillType.Throw
    public GameObject prefabParam;

    // SkillType.VerticalSword, SkillType.Throw, SkillType.ButtonJump, SkillType.Armor
    public float countParam;
    private float maxCountParam;

    // SkillType.ButtonJump
    public float jumpPower;

    /// <summary>
    /// Amount added to the score rate, count or seconds for each level above 1.
    /// </summary>
    public float addPerLevel;

    // SkillType.SpawnInvincible
    public float waitParam;

    // 表示用
    public Sprite GetTypeSprite ()
    {
        // Types without a case, such as SpeedUp and SlowFall, keep icon 5; the number follows a
        // literal 0, giving names ending 01 to 05.
        var iconNumber = 5;
        switch (type) {
        case SkillType.ItemScoreBoost:
        case SkillType.EnemyScoreBoost:
            iconNumber = 1;
            break;
        case SkillType.VerticalSword:
        case SkillType.Throw:
            iconNumber = 2;
            break;
        case SkillType.ButtonJump:
            iconNumber = 3;
            break;
        case SkillType.Armor:
        case SkillType.SpawnInvincible:
            iconNumber = 4;
            break;
        }
        return Resources.Load<Sprite> ("Sprite/Skill/UI_CharaChange_SkillIcon0" + iconNumber);
    }

    public string GetEffectStr ()
    {
        switch (type) {
        case SkillType.ItemScoreBoost:
            string targetIdsStr = string.Empty;
            var i = 0;
            // Joins the target item names with slashes, putting no separator before the first.
            foreach (var itemId in itemIdParam) {
                targetIdsStr += (i++ != 0 ? "/" : string.Empty) + itemId.getName ();
            }
            // The ###.### format drops trailing zeros, so 1.50 prints as 1.5.
            return targetIdsStr + "\n<color=yellow>×" + scoreRate.ToString ("###.###") + "</color> [MAX×" + maxScoreRate.ToString ("###.###") + "]";
        case SkillType.EnemyScoreBoost:
            string targetEnemyStr = "全ての敵スコアUP";
            if (enemyPropParam == EnemyProperty.Miewkies) {
                targetEnemyStr = "敵スコアUP(ミューキーズ)";
            } else if (enemyPropParam == EnemyProperty.Nyamco) {
                targetEnemyStr = "敵スコアUP(ニャームコ)";
            }
            return targetEnemyStr + "\n<color=yellow>×" + scoreRate.ToString ("###.###") + "</color> [MAX×" + maxScoreRate.ToString ("###.###") + "]";
        case SkillType.VerticalSword:
        case SkillType.Throw:
            return "ACTIONボタン:攻撃\n<color=yellow>" + countParam + "回</color> [MAX" + maxCountParam + "回]";
        case SkillType.ButtonJump:
            return "ACTIONボタン:ジャンプ\n<color=yellow>" + countParam + "回</color> [MAX" + maxCountParam + "回]";
        case SkillType.Armor:
            string targetPropStr = "シールド";
            if (enemyPropParam == EnemyProperty.Fire) {
                targetPropStr += "(ファイアーのみ)";
            }
            return targetPropStr + "\n<color=yellow>"+ countParam + "回</color> [MAX" + maxCountParam + "回]";
        case SkillType.SpeedUp:
            return "スピードUP";
        case SkillType.SlowFall:
            return "ふわっと落下";
        case SkillType.SpawnInvincible:
            return "ラウンド開始時無敵(ノーマルゲーム)\n<color=yellow>" + countParam + "秒</color> [MAX" + maxCountParam + "秒]";
        default:
            return string.Empty;
        }
    }

    public bool IsExtraAction ()
    {
        return type == SkillType.ButtonJump || type == SkillType.VerticalSword || type == SkillType.Throw;
    }

    public void SetLevel (int level)
    {
        switch (type) {
        case SkillType.ItemScoreBoost:
        case SkillType.EnemyScoreBoost:
            // The maximum is taken from the unlevelled base before scoreRate is raised: base 1.2
            // with 0.01 per level gives MAX 1.69, and level 11 gives 1.3. Each call raises the
            // stored value again from its current amount.
            maxScoreRate = scoreRate + 49 * addPerLevel;
            scoreRate += (level - 1) * addPerLevel;
            break;
        case SkillType.Armor:
        case SkillType.ButtonJump:
        case SkillType.VerticalSword:
        case SkillType.Throw:
            // 50レベル揃っている状態を最大強化とする
            maxCountParam = Mathf.FloorToInt(countParam + 49 * addPerLevel);
            countParam = Mathf.FloorToInt(countParam + (level - 1) * addPerLevel);
            break;
        case SkillType.SpawnInvincible:
            // Seconds of invincibility are kept fractional, unlike the counts above.
            maxCountParam = countParam + 49 * addPerLevel;
            countParam += (level - 1) * addPerLevel;
            break;
        }
    }
}
