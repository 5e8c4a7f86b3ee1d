// The RoundStart scene: the game. `Common` (Singleton, BackKey) with its Canvas (combo, pause, result pane,
// continue dialog, status, touch areas, tutorials, round text, loading view, transition, debug tools), the
// GameManager object (GameManager, RoundManager, Scorer), the main camera and the EventSystem.
// UI positions are screen pixels (the stand-in's screen is 1080x1920); the touch areas' colliders and the
// buttons' boxes are tested there.
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using static Build;

static class RoundStartScene
{
    public static void Build()
    {
        var common = Obj("Common");
        common.Add<Singleton>();
        common.Add<BackKey>();
        var canvas = Rect("Canvas", common.transform);

        var game = Obj("GameManager");
        var gm = game.Add<GameManager>();
        game.Add<RoundManager>();
        game.Add<Scorer>(new { itemComboDurationSec = 2f, enemyComboDurationSec = 1f, itemComboRate = new[] { 1, 2, 3, 4, 5 }, enemyComboRateMax = 8 });
        var camera = Obj("Main Camera", null, 0, 0, "MainCamera");
        // At z -10 the camera looks along +z at the z 0 plane the game objects sit on.
        camera.transform.position = new Vector3(0, 0, -10);
        // orthographicSize is half the view height, so the view is 10 world units high and 5.625
        // wide on the 1080x1920 screen.
        camera.Add<Camera>(new { orthographic = true, orthographicSize = 5f });
        camera.Add<FocusCamera>();
        // Without an EventSystem the canvas buttons receive no clicks.
        Obj("EventSystem").Add<EventSystem>();

        var combo = Node(canvas, "Combo").transform;
        Texts(combo, "ItemCombo=ITEM COMBO", "ItemCombo/Num", "EnemyCombo=ENEMY COMBO", "EnemyCombo/Num");
        Node(combo, "EnemyPointStart");
        combo.gameObject.Add<ComboPresenter>();

        var pause = Node(canvas, "Pause").transform;
        Node(pause, "BG");
        UI<Image>(pause, "Image");
        Texts(pause, "Text=TAP TO RESUME");
        var pc = pause.gameObject.Add<PauseController>(new { sprites = new[] { Sprite("UI/pause"), Sprite("UI/count_3"), Sprite("UI/count_2"), Sprite("UI/count_1") } });
        Wire(canvas, pc, "PauseButton:Pause");
        // With a centre pivot this spans x 940–1060 and y 1780–1900, the top right of the screen.
        Place(canvas, "PauseButton", 1000, 1840, 120, 120);

        var touch = Node(canvas, "TouchArea").transform;
        // Left spans x 0–540 and Right x 540–1080, both y 0–960, the lower half of the screen; Box
        // gets the same 540x960.
        Place(touch, "Left", 270, 480, 540, 960).Box(540, 960, true);
        Place(touch, "Right", 810, 480, 540, 960).Box(540, 960, true);
        UI<Button>(touch, "Action");
        UI<Image>(touch, "Action", "Action/Player", "ActionOverlay");
        Texts(touch, "Action/Count");
        // Action and its overlay share one 240 square around 900,200 (x 780–1020, y 80–320),
        // inside the Right area; ActionOverlay, made later, draws on top.
        Place(touch, "Action", 900, 200, 240, 240);
        Place(touch, "ActionOverlay", 900, 200, 240, 240);

        // Later canvas children draw over earlier ones, so the dialogs and tutorials made below
        // cover the result pane.
        ResultPane(canvas, gm);

        var dialog = Node(canvas, "ContinueDialog").Add<ContinueDialog>();
        Texts(dialog.transform, "Score", "HighScore");
        Wire(dialog.transform, dialog, "EndButton:OnEnd", "ContinueButton:OnContinue");

        var tutorial = Node(canvas, "GameStartTutorial").Add<GameStartTutorial>();
        UI<Image>(tutorial.transform, "image1", "image2");
        Wire(tutorial.transform, tutorial, "NextButton:Next", "GameStart:Close");
        var special = Node(canvas, "SpecialTutorial").Add<SpecialTutorial>();
        UI<Image>(special.transform, "image1", "image2");
        Wire(special.transform, special, "CloseButton:Close");
        var roundText = Node(canvas, "RoundText").Add<RoundText>();
        Texts(roundText.transform, "Text");
        Wire(roundText.transform, roundText, "CloseButton:Close");

        Status(canvas);
        Node(canvas, "StageNumber").Add<Text>().gameObject.Add<StageNumber>();
        Node(canvas, "Fps").Add<Text>().gameObject.Add<FpsCounter>();
        // A child of Common, not of the canvas; it is handed the canvas instead.
        var debug = Obj("DebugManager", common.transform).Add<DebugManager>(new { canvas });
        UI<Button>(canvas, "DebugButton");
        // The mirror of PauseButton in the top left: x 20–140, y 1780–1900.
        Place(canvas, "DebugButton", 80, 1840, 120, 120);
        Wire(canvas, debug, "DebugPanel/Invincible:AddInvincible(10)", "DebugPanel/ForceClear:ForceClear",
            "DebugPanel/Suicide:Suicide", "DebugPanel/AddScore:AddScore(1000)");
        var slow = Node(canvas, "DebugPanel/Slow").transform;
        UI<Toggle>(slow, "Toggle");
        UI<Button>(slow, "Up", "Down");
        Texts(slow, "Rate");
        slow.gameObject.Add<SlowDebug>();

        var loading = Node(canvas, "Loading");
        var transition = Node(canvas, "Transition").Add<EMTransition>();
        Set(gm, new { transition, loadingView = loading, gameStartTutorial = tutorial, specialTutorial = special, roundText });
        // Shown by GameManager.InitUI.
        foreach (var path in new[] { "Combo", "Pause", "PauseButton", "ResultPane" }) canvas.Find(path).gameObject.SetActive(false);
    }

    // Gives a UI object its screen position and size.
    static GameObject Place(Transform root, string path, float x, float y, float w, float h)
    {
        // The cast below throws InvalidCastException unless Node gives a RectTransform; sizeDelta
        // equals the size only while the anchors meet at one point.
        var g = Node(root, path);
        g.transform.localPosition = new Vector3(x, y, 0);
        ((RectTransform)g.transform).sizeDelta = new Vector2(w, h);
        return g;
    }

    static void ResultPane(Transform canvas, GameManager gm)
    {
        var pane = Node(canvas, "ResultPane").transform;
        Texts(pane, "TotalLevelBonus", "BonusScore", "RankBonus=RANK @rank@ BONUS", "BonusCoin", "FinalScore",
            "Status/Round", "Status/Score", "Status/HighScore", "Status/Coin", "HighScoreDialog/Score",
            "HighScoreDialog/Text=SHARE FOR xx COINS", "BonusCoinDialog/Coin", "AfterCountUp/KeyTime/Minute");
        UI<Image>(pane, "ScoreRank");
        UI<RectTransform>(pane, "SpecialKeyDialog", "FirstPlayDialog/Normal", "FirstPlayDialog/Event1");
        // Resources.Load gives null for a missing asset without an error, so a renamed rank asset
        // leaves its field null.
        var rp = pane.gameObject.Add<ResultPane>(new
        {
            normalScoreRank = Resources.Load("ScoreRank/NormalScoreRank"),
            specialScoreRank = Resources.Load("ScoreRank/SpecialScoreRank"),
            challengeScoreRank = Resources.Load("ScoreRank/ChallengeScoreRank"),
            event1ScoreRank = Resources.Load("ScoreRank/Event1ScoreRank")
        });
        Wire(pane, rp, "HighScoreDialog/CloseButton:CloseHighScoreDialog", "HighScoreDialog/ShareButton:ShareHighScore",
            "BonusCoinDialog/CloseButton:CloseBonusCoinDialog", "SpecialKeyDialog/CloseButton:CloseSpecialKeyDialog",
            "AdContinueTutorial/CloseButton:CloseAdContinueTutorial", "AfterCountUp/GiftButton:GetBonusCoin",
            "AfterCountUp/GetKeyButton:GetSpecialKey");
        // Both mode panels wire the same four ResultPane handlers.
        foreach (var mode in new[] { "AfterCountUp/ForNormal/", "AfterCountUp/ForSpecial/" })
            Wire(pane, rp, mode + "GachaButton:GotoGacha", mode + "MenuButton:GotoMainMenu",
                mode + "ShareButton:ShareResult", mode + "RankingButton:ShowRanking");
        // These go to GameManager, not ResultPane; Retry and Continue call the same method, and
        // the ad button passes true.
        Wire(pane, gm, "AfterCountUp/GoSpecialButton:GotoSpecial", "AfterCountUp/ForNormal/ContinueButton:Continue",
            "AfterCountUp/ForNormal/AdContinueButton:Continue(true)", "AfterCountUp/ForNormal/RetryButton:Continue");
        // Closes the dialog by calling SetActive(false) on it directly, with no ResultPane
        // handler.
        Wire(pane, pane.Find("FirstPlayDialog").gameObject, "FirstPlayDialog/CloseButton:SetActive(false)");
    }

    // StatusPresenter and the texts it shows.
    static void Status(Transform canvas)
    {
        var status = Node(canvas, "Status").transform;
        Texts(status, "Score", "HighScore", "Round", "Coin", "HurryUp=HURRY UP!");
        UI<Image>(status, "BossHpBar");
        status.gameObject.Add<StatusPresenter>();
    }
}
