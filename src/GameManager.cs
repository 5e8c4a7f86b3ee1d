/*
 * Runs a play session. Awake publishes the single instance. Start then loads the mode's high
 * score, mirrors coins into SaveData, spawns or reuses the player, applies skill score rates and
 * creates object pools; when no Stage exists it loads the mode's course through RoundManager.
 * InitOnStage prepares each stage with music, transition, camera and a tutorial or round message.
 * Stage clear and player death freeze Time.timeScale and use stopStream to wait a span of real
 * time. Continue, GotoSpecial and ExitToResult save progress, play the transition and leave for
 * another scene; the transition.onTransitionComplete listeners are shared across these paths.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using UniRx;
using UniRx.Triggers;

/**
 * ゲームのコア
 */
public class GameManager : MonoBehaviour {

  private const long continueScore = 10000;
  private const float continueHighScoreRate = 0.8f;

  public static GameManager instance { get; private set; }

  [HideInInspector]
  public Stage currentStage { get; private set; }

	public EMTransition transition;
  public GameObject loadingView;

  /// <summary>
  /// Running total of real seconds across Update frames, unaffected by Time.timeScale, so it keeps
  /// counting while the game is frozen at scale 0. Each subscription starts its own total at zero.
  /// </summary>
  private IObservable<float> stopStream;

  /// <summary>
  /// Coin count; every change is written to SaveData.coin by the subscription in Start.
  /// </summary>
  private ReactiveProperty<int> coin = new ReactiveProperty<int>(0);
  public IObservable<int> CoinObservable { get { return coin.AsObservable(); } }

  [HideInInspector]
  public bool isPaused = false;

  public GameStartTutorial gameStartTutorial;
  /// <summary>
  /// These flags keep each tutorial from showing more than once during this manager's life, even if
  /// InitOnStage runs again.
  /// </summary>
  private bool normalTutorialFlag = false;

  public SpecialTutorial specialTutorial;

  public RoundText roundText;

  private bool specialTutorialFlag = false;

  void Awake () {
    instance = this;
  }
  
  void Start () {
    Debug.Log("GameManager Start()");
    InitUI();

    switch (GameContext.mode) {
      case GameMode.Normal:
        Scorer.instance.SetHighScore(SaveData.normalHighScore);
        break;
      case GameMode.Special:
        Scorer.instance.SetHighScore(SaveData.specialHighScore);
        break;
      case GameMode.Challenge:
        Scorer.instance.SetHighScore(SaveData.challengeHighScore);
        break;
      case GameMode.Event1:
        Scorer.instance.SetHighScore(SaveData.event1HighScore);
        break;
    }

    coin.Value = SaveData.coin;
    // ReactiveProperty pushes its current value on subscribe, so SaveData.coin is rewritten at
    // once and then again on each AddCoin.
    CoinObservable.Subscribe(x => {
      SaveData.coin = x;
    });

    GameObject player = GameObject.FindWithTag("Player");

    // A Player already in the scene is reused; otherwise the prefab for SaveData.currentPlayerId
    // is loaded from Resources.
    if (!player) {
      Debug.Log("プレイヤー生成");
      player = Instantiate(Resources.Load("Prefabs/Player/Player" + SaveData.currentPlayerId)) as GameObject;
    } 

    player.transform.SetParent(transform.parent);
    this.player = player.GetComponent<Player>();

    this.player.SetLevel(SaveData.GetPlayerLevel(SaveData.currentPlayerId));

    // Only ItemScoreBoost and EnemyScoreBoost skills affect the Scorer here; other skill types are
    // ignored.
    if (this.player.skillSet != null) {
      foreach (PlayerSkill skill in this.player.skillSet.skills) {
        if (skill.type == SkillType.ItemScoreBoost) {
          Scorer.instance.SetItemScoreRate(skill.itemIdParam, skill.scoreRate);
        } else if (skill.type == SkillType.EnemyScoreBoost) {
          Scorer.instance.SetEnemyScoreRate(skill.enemyPropParam, skill.scoreRate);
        }
      }
    }

    // Pool keys must match the ones DisablePoolObject clears between stages.
    ObjectPool.CreateRingBuffer("DoorWave", 20, Resources.Load("Prefabs/Gimmick/DoorWave") as GameObject);
    ObjectPool.CreateRingBuffer("Explode", 5, Resources.Load("Prefabs/Gimmick/BarrelExplode") as GameObject);
    ObjectPool.CreateBuffer("FygarFire", 7, Resources.Load("Prefabs/Enemy/FygarFire") as GameObject);
		ObjectPool.CreateBuffer("BossFygarFire", 6, Resources.Load("Prefabs/Enemy/BossFygarFire") as GameObject);
    ObjectPool.CreateBuffer("Meteor", 10, Resources.Load("Prefabs/Enemy/MeteorAncestors") as GameObject);

    // The player is deactivated here; InitOnStage later passes it the stage's start transform.
    player.SetActive(false);
    this.player.Init();
    
    // A Stage already in the scene skips course loading; otherwise the loading view shows while
    // RoundManager loads the mode's CourseSetting.
    if (GameObject.FindWithTag("Stage") == null) {
      loadingView.SetActive(true);

      CourseSetting courseSetting = null;

      switch (GameContext.mode) {
        case GameMode.Normal:
          courseSetting = Resources.Load("StageGroup/NormalModeSetting") as CourseSetting;
          break;
        case GameMode.Special:
          courseSetting = Resources.Load("StageGroup/SpecialModeSetting") as CourseSetting;
          break;
        case GameMode.Challenge:
          courseSetting = Resources.Load("StageGroup/ChallengeModeSetting") as CourseSetting;
          break;
        case GameMode.Event1:
          courseSetting = Resources.Load("StageGroup/Event1ModeSetting") as CourseSetting;
          break;
      }

      RoundManager.instance.Init(courseSetting);
      RoundManager.instance.LoadStage();
    }

    // Update emits real time. Buffer(2,1) pairs each frame with the previous one, Where drops the
    // short final buffer, and Scan sums the differences. At 60 fps each delta is about 0.0167 s,
    // so the total passes 0.7 after about 43 frames.
    stopStream = this.UpdateAsObservable().
      Select(x => Time.realtimeSinceStartup).
        Buffer(2, 1).
          Where(x => x.Count == 2).
            Select(x => x[1] - x[0]).
              Scan((x, y) => x + y);
              
    // Messages are keyed by round number, and InitOnStage shows one the first time that round is
    // reached. Dictionary.Add throws on a duplicate key, so each round may appear only once.
    if (GameContext.mode == GameMode.Normal) {
      roundTexts.Add(3, "みんなでかかれニャ！！！\n今度こそマッピーに\n負けないニャ！");
      roundTexts.Add(4, "フフフ、まさに袋のネズミ！\nパワーアップした姿をみせてやるニャ！！！");
      roundTexts.Add(7, "天井にもアイテムを隠したニャ…これならマッピーたちに気づかれないニャ！！");
      roundTexts.Add(8, "やられ続けたワレワレのウラミ、思い知らせてやるニャ！！");
      roundTexts.Add(11, "ここまでは小手調べニャ！\n覚悟するがいいニャ！！！");
      roundTexts.Add(13, "すばしっこい仲間を連れてきたニャ！これでマッピーたちを一網打尽ニャ！！");
      roundTexts.Add(16, "いい気になるのもここまでニャ！ご先祖さまのチカラ、思い知るがいいニャ！！！");
      roundTexts.Add(19, "風船にのってマッピーたちを翻弄するニャ！！！\nフフフ、今度は手強いニャ！");
      roundTexts.Add(21, "<color=yellow>【賞誉3級】\nネオニャームコ団事案、\n20件解決への健闘をたたえ、\nこれを賞する。</color>");
      roundTexts.Add(26, "なかなかやるニャ！\nだが、われわれはまだホンキを出してないニャ！");
      roundTexts.Add(31, "<color=yellow>【賞誉2級】\nネオニャームコ団事案、\n30件解決への健闘をたたえ、\nこれを賞する。\nよくやった！</color>");
      roundTexts.Add(36, "・・・ここまでくるとはニャ！\n半分ほどホンキを出してやるニャ！！");
      roundTexts.Add(41, "<color=yellow>【賞誉1級】\nネオニャームコ団事案、\n40件解決への健闘をたたえ、\nこれを賞する。\nGOODJOB！</color>");
      roundTexts.Add(46, "くっ…マッピーたちを甘く見すぎてたニャ！\nワレワレの真の力をみせてやるニャ！");
      roundTexts.Add(51, "<color=yellow>【賞詞3級】\nネオニャームコ団事案、\n50件解決への健闘をたたえ、\nこれを賞する。\nおみごと！</color>");
      roundTexts.Add(56, "まさかここまで来るとはニャ！\nワレワレの意地をみせてやるニャ！");
      roundTexts.Add(61, "<color=yellow>【賞詞2級】\nネオニャームコ団事案、\n60件解決への健闘をたたえ、\nこれを賞する。\nでかした！</color>");
      roundTexts.Add(66, "フフフ…ここまで来て勝ったつもりかニャ？\nご先祖さまのチカラで、まだまだパワーアップするニャ！");
      roundTexts.Add(81, "<color=yellow>【賞詞1級】\nネオニャームコ団事案、\n80件解決への健闘をたたえ、\nこれを賞する。\n感動した！</color>");
      roundTexts.Add(86, "やられっぱなしで、くやしいニャ！\nでも、ご先祖さまのチカラはこんなものじゃないニャ！");
      roundTexts.Add(101, "<color=yellow>【賞詞特級】\nネオニャームコ団事案、\n100件解決への健闘をたたえ、\nこれを賞する。\nあっぱれ！</color>");
      roundTexts.Add(106, "ご先祖さまのチカラがきかないニャと！？\nこうなったら禁断のチカラを目覚めさせるニャ！");
      roundTexts.Add(111, "【ご先祖さま】\nいにしえのニャームコ族のチカラ、ここに復活した…ニャ！\n我らの積年のウラミ、思い知るがいい…ニャ！");
      roundTexts.Add(121, "【ご先祖さま】\n１０００年ぶりに目覚めたワレのチカラ、まだまだこんなものではない…ニャ！");
      roundTexts.Add(131, "ご先祖様ガンバってるニャ！\nワレワレも負けずにガンバるニャ！");
      roundTexts.Add(141, "【ご先祖さま】\nワレの真のチカラでもかなわない…ニャと！？だが宿敵マッピーには負けはせん…ニャ！");
      roundTexts.Add(151, "<color=yellow>【警察功績章】\nネオニャームコ団事案、\n150件解決への健闘をたたえ、\nこれを賞する。\nビックリした！</color>");
      roundTexts.Add(161, "【ご先祖さま】\n ぬぬぬ、こしゃく…ニャ！\nこうなったら、奥の手…ニャ！");
      roundTexts.Add(171, "ボコボコにやられても、ネオニャームコ団の結束はマッピーたちにも負けないニャ！");
      roundTexts.Add(181, "【ご先祖さま】\nククク…ワレはモンスター一族のチカラを吸収した…ニャ！");
      roundTexts.Add(191, "【ご先祖様】\nおのれ…マッピー！\nワレの最後のチカラをみせてやる…ニャ！");
      roundTexts.Add(201, "<color=yellow>【警察功労賞】\nネオニャームコ団事案、\n200件解決への健闘をたたえ、\nこれを賞する。\n惚れ惚れした！</color>");
      roundTexts.Add(210, "ネオニャームコ団はくじけないニャ！\nご先祖さまだけに頼らずガンバるニャ！");
      roundTexts.Add(301, "<color=yellow>【警察勲功賞】\nネオニャームコ団事案、\n300件解決への健闘をたたえ、\nこれを賞する。\n驚愕した！</color>");
    } else if (GameContext.mode == GameMode.Event1) {
      roundTexts.Add(1, "まさかここが見つかるとはニャ！無事で帰れると思うニャ！！");
      roundTexts.Add(2, "なかなかやるニャ！しかしこの場所がオマエの墓場になるニャ！！");
      roundTexts.Add(3, "ここまでクリアするとはニャ…次はやっつけてやるから覚えてろニャ！");
    }
  }

  void InitUI () {
    var canvas = GameObject.Find("/Common/Canvas").transform;
    canvas.Find("Combo").gameObject.SetActive(true);
    canvas.Find("Pause").gameObject.SetActive(true);
    canvas.Find("PauseButton").gameObject.SetActive(true);
    canvas.Find("ResultPane").gameObject.SetActive(true);
  }

  public void InitOnStage (Stage stage) {
    SoundManager.SetBgmVolume(1f);

    if (stage.isBossStage) {
      SoundManager.PlayBgm(Sound.BGM_BossStage, false);
    } else {
      SoundManager.PlayBgm(GameContext.mode == GameMode.Special ? Sound.BGM_SpecialGame : Sound.BGM_NormalGame, false);
    }

		loadingView.SetActive(false);
    // Clearing the listeners drops any left by OnStageClear, so completing this transition only
    // hides it.
    transition.onTransitionComplete.RemoveAllListeners();
    transition.onTransitionComplete.AddListener( () => {
      transition.gameObject.SetActive(false);
    });
    transition.gameObject.SetActive(true);
    transition.Play();

    // currentStage must be set before InitCamera, which looks up its CameraEdge child.
    currentStage = stage;
    currentStage.Init();

    this.player.OnStageStart(currentStage.GetPlayerStartTransform());

		InitCamera();

    // At most one message branch runs per stage, checked in order: first-play tutorials, then
    // round messages. A play count of 1 marks the first play, for example normalPlayCount 1 with
    // challengePlayCount 0. Each branch waits 1.2 s, then sets isPaused and shows its panel.
    if (!normalTutorialFlag && (GameContext.mode == GameMode.Normal || GameContext.mode == GameMode.Challenge) && SaveData.normalPlayCount + SaveData.challengePlayCount == 1) {
      normalTutorialFlag = true;
      Observable.Timer(System.TimeSpan.FromSeconds(1.2f)).Subscribe(_ => {
        instance.isPaused = true;
        this.gameStartTutorial.Show();
      }).AddTo(this);
    } else if (!specialTutorialFlag && GameContext.mode == GameMode.Special && SaveData.specialPlayCount == 1) {
      specialTutorialFlag = true;
      Observable.Timer(System.TimeSpan.FromSeconds(1.2f)).Subscribe(_ => {
        instance.isPaused = true;
        this.specialTutorial.Show();
      }).AddTo(this);
    } else if (GameContext.mode == GameMode.Normal && SaveData.highestNormalRound < RoundManager.instance.Round && roundTexts.ContainsKey(RoundManager.instance.Round)) {
      Observable.Timer(System.TimeSpan.FromSeconds(1.2f)).Subscribe(_ => {
        instance.isPaused = true;
        roundText.Show(roundTexts[RoundManager.instance.Round]);
      }).AddTo(this);
    } else if (GameContext.mode == GameMode.Event1 && SaveData.highestEvent1Round < RoundManager.instance.Round && roundTexts.ContainsKey(RoundManager.instance.Round)) {
      Observable.Timer(System.TimeSpan.FromSeconds(1.2f)).Subscribe(_ => {
        instance.isPaused = true;
        roundText.Show(roundTexts[RoundManager.instance.Round]);
      }).AddTo(this);
    }

    // This update must follow the check above, which compares against the previous best.
    if (GameContext.mode == GameMode.Normal && SaveData.highestNormalRound < RoundManager.instance.Round) {
      SaveData.highestNormalRound = RoundManager.instance.Round;
      GameContext.updateNormalHighRound = true;
    }

    if (GameContext.mode == GameMode.Event1 && SaveData.highestEvent1Round < RoundManager.instance.Round) {
      SaveData.highestEvent1Round = RoundManager.instance.Round;
    }
  }

  /// <summary>
  /// Freezes the game and lowers the BGM under the clear jingle. After 0.7 s of real time it
  /// resumes, tells the stage and player, and plays the transition. When that completes, pooled
  /// objects are disabled and RoundManager either plays the next stage of the course or calls
  /// LoadStage.
  /// </summary>
  public void OnStageClear () {
    Debug.Log("OnStageClear()");

    Time.timeScale = 0;

    SoundManager.StopAllSe();
    SoundManager.SetBgmPitch(1);
    SoundManager.SetBgmVolume(0.25f);
    SoundManager.PlayJingle(Sound.Jingle_StageClear);

    // Take(1) ends the subscription after the first total above 0.7 s, so the callback runs once.
    stopStream.Where(x => x > 0.7f).Take(1).Subscribe( _ => {
      Time.timeScale = 1;
      currentStage.OnStageClear();
      this.player.OnStageClear();
      
      if (GameContext.mode == GameMode.Normal) {
        RankingUtility.CheckAchievement_NormalRound(RoundManager.instance.Round);
      }
      
      transition.onTransitionComplete.AddListener( () => {
        transition.gameObject.SetActive(false);
        DisablePoolObject();
        loadingView.SetActive(true);
        
        if (RoundManager.instance.HasMoreStage) {
          RoundManager.instance.PlayNextStage();
        } else {
          RoundManager.instance.LoadStage();
        }
      });

      transition.gameObject.SetActive(true);
      transition.Play();
    });
  }

  private void DisablePoolObject () {
    ObjectPool.DisableAllRingBufferedObject("DoorWave");
    ObjectPool.DisableAllRingBufferedObject("Explode");
    ObjectPool.DisableAllBufferedObject("FygarFire");
		ObjectPool.DisableAllBufferedObject("BossFygarFire");
    ObjectPool.DisableAllBufferedObject("Meteor");
	}

  //プレイヤー死亡時に呼ばれる
  public void OnPlayerDead () {
    // Freezes for 0.4 s of real time, then plays the miss jingle. It waits for the first Update
    // with no jingle playing and a further 0.5 s, then plays the mode's game-over jingle and opens
    // the result.
    Debug.Log("OnPlayerDead()");
    Application.CaptureScreenshot("image.png");
    
    SoundManager.StopAllSe();
    SoundManager.SetBgmPitch(1);
    SoundManager.StopBgm();
    Time.timeScale = 0;

    stopStream.Where(x => x > 0.4f).Take(1).Subscribe(x => {
      Time.timeScale = 1;
      SoundManager.PlayJingle(Sound.Jingle_PlayerMiss);
      
      this.UpdateAsObservable().
        Where(_ => !SoundManager.IsJinglePlaying()).
          Take(1).Delay(System.TimeSpan.FromSeconds(0.5f)).
            Subscribe(_ => {
              SoundManager.PlayJingle(GameContext.mode == GameMode.Special ? Sound.Jingle_GameOverSpecial : Sound.Jingle_GameOverNormal);
              ShowResult();
            });
    });
  }

  //コンティニューする
  public void Continue (bool playAd = false) {
    // buttonLock blocks repeat presses; this method sets it and does not clear it on the normal
    // path.
    if (GameContext.buttonLock) return;

    GameContext.buttonLock = true;

    ResultPane.instance.HideZucksAd();
    
    // With an ad ready, audio stops and the ad plays. The first callback resets adContinueCount
    // and sets startWithHelpItem. The second clears buttonLock before calling Continue(false),
    // because the guard above would otherwise return at once.
    if (playAd && UnityAdsUtility.CheckReady()) {
      SoundManager.StopBgm();
      SoundManager.StopJingle();
      SoundManager.StopAllSe();

      UnityAdsUtility.Show(() => {
        Debug.Log("動画広告の再生終了");
        GameContext.adContinueCount = 0;
        GameContext.startWithHelpItem = true;
      }, () => {
        Debug.Log("動画広告表示を閉じる");
        GameContext.buttonLock = false;
        Continue(false);
      });

      return;
    }
    
    SoundManager.StopJingle();
    SoundManager.PlayJingle(Sound.Jingle_GameStart);

    ResultPane.instance.gameObject.SetActive(false);
    PauseController.instance.UnPauseForce();

    // Only Normal counts toward adContinueCount; Challenge also restarts from round 1. Special
    // changes no counter here.
    switch (GameContext.mode) {
      case GameMode.Normal:
        GameContext.adContinueCount++;
        SaveData.normalPlayCount++;
        break;
      case GameMode.Challenge:
        SaveData.challengePlayCount++;
        GameContext.round = 1;
        break;
      case GameMode.Event1:
        SaveData.event1PlayCount++;
        break;
    }

    SaveData.SaveAll();
    SaveData.Flush();

    transition.gameObject.SetActive(true);
    transition.Play();
    transition.onTransitionComplete.AddListener( () => {
      transition.gameObject.SetActive(false);
      loadingView.SetActive(true);
    });

    // The scene load runs on a fixed 1.5 s timer, independent of the transition's completion.
    Observable.Timer(System.TimeSpan.FromSeconds(1.5f)).Subscribe(_ => {
      ObjectPool.DeleteAll();
      Application.LoadLevelAsync("RoundStart");
    });
  }

  //スペシャルにいく
  public void GotoSpecial () {
    if (GameContext.buttonLock) return;

    // Entry needs at least one special key, which is spent below.
    if (SaveData.specialKey <= 0) return;

    GameContext.buttonLock = true;

    ResultPane.instance.HideZucksAd();

    SoundManager.StopJingle();
    SoundManager.PlayJingle(Sound.Jingle_GameStart);

    ResultPane.instance.gameObject.SetActive(false);
    PauseController.instance.UnPauseForce();

    // Switches the session to Special mode starting at round 1 before RoundStart reloads.
    GameContext.mode = GameMode.Special;
    GameContext.round = 1;

    SaveData.specialKey--;
    SaveData.specialPlayCount++;

    SaveData.SaveAll();
    SaveData.Flush();

    transition.gameObject.SetActive(true);
    transition.Play();
    transition.onTransitionComplete.AddListener( () => {
      transition.gameObject.SetActive(false);
      loadingView.SetActive(true);
    });

    Observable.Timer(System.TimeSpan.FromSeconds(1.5f)).Subscribe(_ => {
      ObjectPool.DeleteAll();
      Application.LoadLevelAsync("RoundStart");
    });
  }

  //リザルト画面を表示
  public void ShowResult () {
    // Stores the score, the round and whether the high score was beaten in GameContext, then
    // pauses for the result and initialises the pane.
    GameContext.score = Scorer.instance.GetScore();
    GameContext.round = RoundManager.instance.Round;
    GameContext.updateHighScore = Scorer.instance.highScoreUpdated;

    PauseController.instance.PauseForResult();

    ResultPane.instance.Init();
  }

  //リザルト画面に遷移する
  public void ExitToResult () {
    Debug.Log("ExitToResult() " + isPaused);

    // When GlobalSetting.isDebug is set, a pending interceptToResult scene is loaded instead, and
    // only once, since the field is cleared before loading.
    if (GlobalSetting.isDebug) {
      DebugContext.stageId = -1;
      if (DebugContext.interceptToResult != null) {
        string targetScene = DebugContext.interceptToResult;
        DebugContext.interceptToResult = null;
        ObjectPool.DeleteAll();
        Application.LoadLevelAsync(targetScene);
        return;
      }
    }

    // Results are copied as in ShowResult; the switch to GameResult waits for the transition to
    // complete.
    GameContext.score = Scorer.instance.GetScore();
    GameContext.round = RoundManager.instance.Round;
    GameContext.updateHighScore = Scorer.instance.highScoreUpdated;
    
    if (isPaused) {
      PauseController.instance.UnPauseForce();
    }

    transition.onTransitionComplete.AddListener( () => {
      transition.gameObject.SetActive(false);
      loadingView.SetActive(true);
      ObjectPool.DeleteAll();
      Application.LoadLevelAsync("GameResult");
    });

    transition.gameObject.SetActive(true);
    transition.Play();
  }

  public void InitCamera () {
    // Passes the player and the Left and Right transforms under the current stage's CameraEdge
    // child to FocusCamera.Init.
    FocusCamera camera = Camera.main.GetComponent<FocusCamera>();
    Transform cameraEdge = currentStage.transform.Find("CameraEdge");
    camera.Init(player.transform, cameraEdge.Find("Left"), cameraEdge.Find("Right"));
  }

  /// <summary>
  /// Negative values reduce the total; each change is saved through the subscription in Start.
  /// </summary>
  public void AddCoin (int value) {
    coin.Value += value;
  }

  /// <summary>
  /// Set in Start from the Player component; InitCamera and the stage callbacks use it.
  /// </summary>
  public Player player { get; private set; }

  public bool useContinued { get; private set; }

  private Dictionary<int, string> roundTexts = new Dictionary<int, string>();
}
