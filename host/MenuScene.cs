// The MainMenu scene: MainMenuController with its canvas, a BackKey, and the DebugManager with its button and
// panel (both destroyed again unless GlobalSetting.isDebug).
using UnityEngine;
using UnityEngine.UI;
using static Build;

static class MenuScene
{
    public static void Build()
    {
        // Built first: DebugManager takes it below, and every path after this is under it.
        var canvas = Rect("Canvas");
        var mm = Obj("MainMenu").Add<MainMenuController>();
        Obj("BackKey").Add<BackKey>();
        Obj("DebugManager").Add<DebugManager>(new { canvas });

        // Both platform panels get the same buttons and handlers; Set below hands both panels to
        // mm.
        foreach (var panel in new[] { "ConfigPanelAndroid", "ConfigPanelIos" })
        {
            Texts(canvas, panel + "/SoundButton/Text"); // the Text is the button's first child
            UI<Image>(canvas, panel + "/SoundButton");
            Wire(canvas.Find(panel), mm, "SoundButton:ToggleSoundSetting", "CreditButton:ShowCredit",
                "HelpButton:ShowHelp", "TutorialButton:ShowTutorial", "TermsButton1:ShowTerms(1)",
                "TermsButton2:ShowTerms(2)", "TermsButton3:ShowTerms(3)", "RestoreButton:RestorePurchase",
                "CloseButton:CloseSettingDialog");
        }
        Texts(canvas, "Status/HighScore", "Status/Coin", "Version", "ErrorMessage/Panel/Text",
            "TermsPanel/Panel/Text1_android=Terms 1", "TermsPanel/Panel/Text2_android=Terms 2",
            "TermsPanel/Panel/Text3_android=Terms 3");
        UI<ScrollRect>(canvas, "TermsPanel/Panel");
        UI<Image>(canvas, "PlayerFrame/Player", "Subtitle", "SpecialButton/Key1", "SpecialButton/Key2", "SpecialButton/Key3");
        UI<Animator>(canvas, "SpecialButton/Key1", "SpecialButton/Key2", "SpecialButton/Key3");
        UI<Button>(canvas, "Title", "DebugButton");
        // Each entry is path:handler on mm, with an argument where one is given; keep the handler
        // names exactly as spelled here.
        Wire(canvas, mm, "NormalButton:ShowNormalDialog", "SpecialButton:OnSelectSpecial",
            "ChallengeButton:OnSelectChallenge", "GachaButton:GotoGacha", "PlayerFrame:GotoPlayerChange",
            "SettingButton:ShowSettingDialog", "RankingButton:ShowRanking", "AchievementButton:ShowAchievement",
            "NicoNicoButton:ShowNicoNicoPortal", "SoundCheck:GotoSoundCheck", "StageCheck:GotoStageCheck",
            "NormalGameDialog/Panel/NormalContinue:OnNormalContinue",
            "NormalGameDialog/Panel/NormalAdContinue:OnNormalContinue(true)",
            "NormalGameDialog/Panel/NormalNewGame:OnNormalNewGame", "NormalGameDialog/CloseButton:CloseNormalDialog",
            "NewGameConfirm/YesButton:StartNoraml(false)", "NewGameConfirm/NoButton:CloseNewGameConfirm",
            "CreditPanel/CloseButton:CloseCredit", "HelpPanel/CloseButton:CloseHelp",
            "TermsPanel/CloseButton:ClsoeTerms", "FirstTutorial/CloseButton:TutorialClose",
            "DebugPanel/DebugMenuButton:GotoDebug");

        var transition = Node(canvas, "Transition").Add<EMTransition>();
        // Must run after the panels above exist: Transform.Find returns null for a missing child,
        // which would leave that field null.
        Set(mm, new
        {
            canvas,
            configPanelIos = canvas.Find("ConfigPanelIos"),
            configPanelAndroid = canvas.Find("ConfigPanelAndroid"),
            soundOn = Sprite("UI/sound_on"),
            soundOff = Sprite("UI/sound_off"),
            keyOn = Sprite("UI/key_on"),
            subtitleAnimSprite = new[] { Sprite("UI/subtitle_0"), Sprite("UI/subtitle_1"), Sprite("UI/subtitle_2") },
            transition
        });
    }
}
