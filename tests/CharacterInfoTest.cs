using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class CharacterInfoTest : GameTest
{
    // Nothing in this project shows the skill text, the skill icon, the rarity or the hidden sprite (the character
    // screens are not here): they are read from the character the game plays, after each of two games.
    [Fact]
    public void TheChosenCharacterShowsItsIconAndItsSkillAtItsLevelInEveryGame()
    {
        PlayerPrefs.SetString("playerLevels", "1,11");
        PlayerPrefs.SetInt("currentPlayerId", 1);
        SaveData.Load();
        Run("load MainMenu");
        Assert.Equal("Sprite/Player/pc_icon_1", Find("Canvas/PlayerFrame/Player").GetComponent<Image>().sprite.name);
        for (int game = 0; game < 2; game++)
        {
            Run("load Stage1", "wait 2");
            var player = GameManager.instance.player;
            var skill = player.skillSet.skills[0];
            Assert.Equal("4", Text("Common/Canvas/TouchArea/Action/Count"));
            Assert.Equal("Sprite/Player/pc_icon_1", Find("Common/Canvas/TouchArea/Action/Player").GetComponent<Image>().sprite.name);
            Assert.Equal("ACTIONボタン:ジャンプ\n<color=yellow>4回</color> [MAX7回]", skill.GetEffectStr());
            Assert.Equal("Sprite/Skill/UI_CharaChange_SkillIcon03", skill.GetTypeSprite().name);
            Assert.Equal("Sprite/Rarity/UI_CharaChange_RarityNormal", player.rarity.GetSprite().name);
        }
        Assert.Equal("Sprite/Player/pc_hide_1", Player.GetHiddenSprite(1).name);
    }

    // A skill at a level: its base value (a score rate or a count) raised by addPerLevel a level above 1, counts
    // floored; its maximum is the value at level 50. Icons: 1 score, 2 attack, 3 jump, 4 defence, 5 others.
    [Theory]
    [InlineData(SkillType.ItemScoreBoost, EnemyProperty.All, 1.25f, 0.02f, 11, 1, "ラジオ/テレビ\n<color=yellow>×1.45</color> [MAX×2.23]")]
    [InlineData(SkillType.EnemyScoreBoost, EnemyProperty.Miewkies, 1.5f, 0.02f, 50, 1, "敵スコアUP(ミューキーズ)\n<color=yellow>×2.48</color> [MAX×2.48]")]
    [InlineData(SkillType.EnemyScoreBoost, EnemyProperty.Nyamco, 1.2f, 0.02f, 1, 1, "敵スコアUP(ニャームコ)\n<color=yellow>×1.2</color> [MAX×2.18]")]
    [InlineData(SkillType.EnemyScoreBoost, EnemyProperty.All, 2, 0.1f, 6, 1, "全ての敵スコアUP\n<color=yellow>×2.5</color> [MAX×6.9]")]
    [InlineData(SkillType.VerticalSword, EnemyProperty.All, 3, 0.1f, 10, 2, "ACTIONボタン:攻撃\n<color=yellow>3回</color> [MAX7回]")]
    [InlineData(SkillType.Throw, EnemyProperty.All, 5, 0.1f, 50, 2, "ACTIONボタン:攻撃\n<color=yellow>9回</color> [MAX9回]")]
    [InlineData(SkillType.ButtonJump, EnemyProperty.All, 3, 0.1f, 1, 3, "ACTIONボタン:ジャンプ\n<color=yellow>3回</color> [MAX7回]")]
    [InlineData(SkillType.Armor, EnemyProperty.Fire, 2, 0.05f, 21, 4, "シールド(ファイアーのみ)\n<color=yellow>3回</color> [MAX4回]")]
    [InlineData(SkillType.Armor, EnemyProperty.Miewkies, 1, 0.05f, 11, 4, "シールド\n<color=yellow>1回</color> [MAX3回]")]
    [InlineData(SkillType.SpawnInvincible, EnemyProperty.All, 3, 0.05f, 11, 4, "ラウンド開始時無敵(ノーマルゲーム)\n<color=yellow>3.5秒</color> [MAX5.45秒]")]
    [InlineData(SkillType.SpeedUp, EnemyProperty.All, 1, 0.1f, 11, 5, "スピードUP")]
    [InlineData(SkillType.SlowFall, EnemyProperty.All, 1, 0.1f, 11, 5, "ふわっと落下")]
    public void ASkillsTextAndIconFollowItsTypeAndLevel(SkillType type, EnemyProperty prop, float value, float add, int level, int icon, string text)
    {
        var skill = new PlayerSkill
        {
            type = type, enemyPropParam = prop, scoreRate = value, countParam = value, addPerLevel = add,
            itemIdParam = new[] { ItemID.Radio, ItemID.Television }
        };
        skill.SetLevel(level);
        Assert.Equal(text, skill.GetEffectStr());
        Assert.Equal("Sprite/Skill/UI_CharaChange_SkillIcon0" + icon, skill.GetTypeSprite().name);
    }
}
