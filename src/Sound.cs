/// <summary>
/// Sound names; each is a clip at Resources "Sound/" + name.
/// </summary>
public enum Sound
{
    BGM_Menu,
    BGM_NormalGame,
    BGM_SpecialGame,
    BGM_BossStage,
    Jingle_GameStart,
    Jingle_StageClear,
    Jingle_PlayerMiss,
    Jingle_GameOverNormal,
    Jingle_GameOverSpecial,
    SE_Button,
    SE_Item,
    SE_HurryUp,
    SE_Meteor,
    SE_DoorWave,
    SE_Bell,
    SE_BallonBreak,
    SE_Explode,
    SE_FygarFire,
    SE_BossDamage,
    SE_SpecialKey,
}
