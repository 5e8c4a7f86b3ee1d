/*
 * Drives the main menu scene. Start copies saved progress and settings into the canvas, hides the
 * popup panels, starts the menu music and sets up timed and per-frame reactive streams. After
 * that, UI button handlers open panels or launch a game mode. Game launches follow one pattern:
 * take the global GameContext.buttonLock, play a sound, increment a play counter in SaveData and
 * save, run the transition, set GameContext.mode and round, then load the RoundStart scene 1.5
 * seconds later. Each panel that opens points BackKey.instance.onBack at its own close method, and
 * each close method resets it to null.
 */
using UnityEngine;
using System;
using UnityEngine.UI;
using UniRx;
using UniRx.Triggers;

public class MainMenuController : MonoBehaviour
{
	[SerializeField]
	private Transform configPanelIos;
	[SerializeField]
	private Transform configPanelAndroid;
	public Transform canvas;
	public Sprite soundOn;
	public Sprite soundOff;
	public Sprite keyOn;
	public Sprite[] subtitleAnimSprite;
	public EMTransition transition;
	
	/// <summary>
	/// Start sets this to configPanelAndroid; in this class configPanelIos is only ever hidden.
	/// </summary>
	private Transform configPanel;
	private Transform creditPanel;
	private Transform helpPanel;
	private Transform termsPanel;
	private Transform soundSetting;
	private Transform newGameConfirm;
	private Transform normalDialog;
	private Transform firstTutorial;
	private PlayerForMenu player;
	/// <summary>
	/// Animator of the highest-numbered lit key, set by the loop in Start. OnSelectSpecial plays
	/// its "Use" animation, and it stays unset when no key is held, a case OnSelectSpecial returns
	/// on before touching it.
	/// </summary>
	private Animator currentKey;

	// Use this for initialization
	void Start()
	{
		// ボタンのロックを解除
		GameContext.buttonLock = false;

		// フレームレートを設定
		Application.targetFrameRate = GlobalSetting.frameCount;

		UnityAdsUtility.Init();
		TapjoyUtility.Init();

		// Authenticates with the ranking service on the first launch only, and saves the flag
		// right away so later launches skip it.
		if(!SaveData.rankingUtilityAuthOnce) {
			RankingUtility.Auth();
			SaveData.rankingUtilityAuthOnce = true;
			SaveData.SaveAll();
		}

		Time.timeScale = 1f;

		canvas.Find("DebugButton").gameObject.SetActive(GlobalSetting.isDebug);
		canvas.Find("SoundCheck").gameObject.SetActive(GlobalSetting.isDebug);
		canvas.Find("StageCheck").gameObject.SetActive(GlobalSetting.isDebug);
		canvas.Find("Status/HighScore").GetComponent<Text>().text = SaveData.normalHighScore.ToString();
		canvas.Find("Status/Coin").GetComponent<Text>().text = SaveData.coin.ToString();
		// The gacha button needs at least 200 coins; CheckReview repeats this check after it
		// grants coins.
		canvas.Find("GachaButton").GetComponent<Button>().interactable = SaveData.coin >= 200;
		canvas.Find("Version").GetComponent<Text>().text = "v" + Version.GetAppVersion();

		configPanelIos.gameObject.SetActive(false);
		configPanelAndroid.gameObject.SetActive(false);
		configPanel = configPanelAndroid;
		soundSetting = configPanel.Find("SoundButton");
		soundSetting.GetComponent<Image>().sprite = SaveData.enableSound ? soundOn : soundOff;
		soundSetting.GetChild(0).GetComponent<Text>().text = "サウンド" + (SaveData.enableSound ? "ON" : "OFF");

		creditPanel = canvas.Find("CreditPanel");
		creditPanel.gameObject.SetActive(false);

		helpPanel = canvas.Find("HelpPanel");
		helpPanel.gameObject.SetActive(false);

		termsPanel = canvas.Find("TermsPanel");
		termsPanel.gameObject.SetActive(false);

		newGameConfirm = canvas.Find("NewGameConfirm");
		newGameConfirm.gameObject.SetActive(false);

		canvas.Find("PlayerFrame/Player").GetComponent<Image>().sprite = Player.GetIconSprite(SaveData.currentPlayerId);

		transition.gameObject.SetActive(false);

		normalDialog = canvas.Find("NormalGameDialog");
		normalDialog.gameObject.SetActive(false);

		canvas.Find("SpecialButton").GetComponent<Button>().interactable = SaveData.specialKey > 0;
		// Lights one key per held special key, up to three. Example: with specialKey = 2, Key1 and
		// Key2 play "Enable", currentKey ends as Key2, and Key3 keeps its default look. Only when
		// no key is held are all three tinted black.
		for (int i = 1; i <= 3; i++) {
			var key = canvas.Find("SpecialButton/Key" + i);
			if (i <= SaveData.specialKey) {
				currentKey = key.GetComponent<Animator>();
				currentKey.Play("Enable");
			} else if (SaveData.specialKey == 0) {
				key.GetComponent<Image>().color = Color.black;
			}
		}

		var subtitle = canvas.Find("Subtitle").GetComponent<Image>();
		int subtitleAnimIndex = 0;
		// Steps the subtitle sprite every 0.2 seconds, wrapping with the modulo, so with four
		// sprites the indices run 1, 2, 3, 0, 1. AddTo(this) ends the stream when this component
		// is destroyed.
		Observable.Interval(TimeSpan.FromSeconds(0.2f)).Subscribe(_ => {
			subtitleAnimIndex = (subtitleAnimIndex + 1) % subtitleAnimSprite.Length;
			subtitle.sprite = subtitleAnimSprite[subtitleAnimIndex];

		}).AddTo(this);

		var errorMessage = canvas.Find("ErrorMessage");
		errorMessage.gameObject.SetActive(GameContext.hasErrorMessage);

		// A pending error message is shown once: the flag is cleared at once, and the first
		// mouse-button press after that hides the panel.
		if (GameContext.hasErrorMessage) {
			GameContext.hasErrorMessage = false;

			errorMessage.Find("Panel/Text").GetComponent<Text>().text = GameContext.errorMessage;
			this.UpdateAsObservable()
				.Where(_ => Input.GetMouseButtonDown(0))
				.Take(1)
				.Subscribe(_ => {
					errorMessage.gameObject.SetActive(false);
				});
		}

		SoundManager.StopJingle();
		SoundManager.SetBgmVolume(1f);
		SoundManager.PlayBgm(Sound.BGM_Menu);

		var niconicoButton = canvas.Find("NicoNicoButton") as RectTransform;
		var niconicoPos = niconicoButton.anchoredPosition;
		// While NicoNicoUtility.isPublishing is true, the button sits 90 units left of its layout
		// position. DistinctUntilChanged moves it only when the flag flips, and the first frame
		// applies whichever value is current.
		this.UpdateAsObservable()
			.Select(_ => NicoNicoUtility.isPublishing)
			.DistinctUntilChanged()
			.Subscribe(b => {
				if (b) {
					var vec = niconicoPos;
					vec.x -= 90;
					niconicoButton.anchoredPosition = vec;
				} else {
					niconicoButton.anchoredPosition = niconicoPos;
				}
			});

		CheckReview();

		// Polls every frame until the Tapjoy app-launch content reports ready, shows it once, then
		// stops after that single emission.
		this.UpdateAsObservable()
			.Where(_ => TapjoyUtility.CheckReadyAppLaunch())
			.Take(1)
			.Subscribe(_ => TapjoyUtility.ShowAppLaunch());

		// 初回起動ならチュートリアルを表示する
		firstTutorial = canvas.Find("FirstTutorial");
		firstTutorial.gameObject.SetActive(!SaveData.menuTutorialFlag);

		// On a first run the back key closes the tutorial, which also records that it was seen.
		if (!SaveData.menuTutorialFlag) {
			BackKey.instance.onBack = TutorialClose;
		}

		// 隠しモードに入る
		var title = canvas.Find("Title").GetComponent<Button>();
		// Counts taps on the title: each tap maps to 1 and Scan keeps the running total, shaking
		// the title at 8, 15 and 21 taps. Take(21) completes on the 21st tap, Last then emits, and
		// 100 ms later the Event1 mode starts; fewer than 21 taps never start it.
		title.OnClickAsObservable()
			.Take(21)
			.Select(_ => 1)
			.Scan((a, b) => a + b)
			.Do(x => {
				switch (x) {
				case 8:
				case 15:
				case 21:
					title.transform.shake(0.15f, Vector3.one * 1.8f);
					break;
				}
			})
			.Last()
			.Delay(TimeSpan.FromMilliseconds(100))
			.Subscribe(_ => {
				Debug.Log("喫茶876モード開始");
				OnSelectEvent1();
			});
	}

	/// <summary>
	/// Offers a store review once per 30 normal plays until the player accepts. Example: with
	/// normalPlayCount 45 and reviewCounter 10 the gap is 35, so the dialog shows and reviewCounter
	/// becomes 45, making 75 plays the next trigger.
	/// </summary>
	void CheckReview()
	{
		// 既にレビュー完了済みならパスする
		if (SaveData.reviewed)
			return;

		if (SaveData.normalPlayCount - SaveData.reviewCounter < 30)
			return;

		// The counter is stored before the dialog opens, so cancelling or closing it still waits
		// another 30 plays.
		SaveData.reviewCounter = SaveData.normalPlayCount;
		SaveData.SaveAll();
		SaveData.Flush();

		Debug.Log("ストアレビュー誘導");
		DialogManager.Instance.SetLabel("OK", "CANCEL", "CLOSE");
		string message = "ちょっと手をとめて、レビューに協力してくれないかニャ！？\n書いてくれると、お礼にガチャが２回できるマッピーコイン" + 500 + "枚プレゼントするニャ！";
		DialogManager.Instance.ShowSelectDialog(message, b => {
			// Only the positive choice grants the 500 coins and sets reviewed, which stops all
			// later prompts.
			if (!b) {
				return;
			}

			SaveData.coin += 500;
			SaveData.reviewed = true;
			SaveData.SaveAll();
			SaveData.Flush();

			// Refreshes the coin label and gacha button, since Start set them only once.
			canvas.Find("Status/Coin").GetComponent<Text>().text = SaveData.coin.ToString();
			canvas.Find("GachaButton").GetComponent<Button>().interactable = SaveData.coin >= 200;

			// レビューへ遷移
			Application.OpenURL("market://details?id=com.valnerel.mappy");
		}); // DialogManager
	}

	/// <summary>
	/// ノーマルゲームの設定ダイアログを表示する
	/// </summary>
	public void ShowNormalDialog()
	{
		if (GameContext.buttonLock)
			return;

		// A saved round above 1 means a continue is possible, so the dialog is shown instead of
		// starting at once. At round 1 the game starts directly.
		if (SaveData.currentNormalRound > 1) {
			// ネクストラウンドから再開する場合はダイアログを表示する

			// ゲームオーバー後の動画広告あり再開かチェック
			var isAdContinue = GameContext.CheckAdContinue();

			var continueButton = normalDialog.Find("Panel/NormalContinue");
			continueButton.GetComponent<Button>().interactable = SaveData.currentNormalRound > 1;
			// When GameContext.CheckAdContinue reports an ad-backed continue, that button replaces
			// the plain continue button.
			continueButton.gameObject.SetActive(!isAdContinue);
			normalDialog.Find("Panel/NormalAdContinue").gameObject.SetActive(isAdContinue);

			normalDialog.gameObject.SetActive(true);
			BackKey.instance.onBack = CloseNormalDialog;
			return;
		}

		// Locks the buttons before starting, so repeated taps cannot launch a second game.
		GameContext.buttonLock = true;
		StartNoraml(false);
	}

	/// <summary>
	/// ノーマルゲームの設定ダイアログを閉じる
	/// </summary>
	public void CloseNormalDialog()
	{
		normalDialog.gameObject.SetActive(false);
		BackKey.instance.onBack = null;
	}

	/// <summary>
	/// 「最初から」を選択
	/// </summary>
	public void OnNormalNewGame()
	{
		// At round 1 there is no saved progress to lose, so the game starts at once; otherwise the
		// player must confirm in newGameConfirm.
		if (SaveData.currentNormalRound == 1) {
			// ノーマルゲームでゲーム開始
			if (GameContext.buttonLock)
				return;

			GameContext.buttonLock = true;
			StartNoraml(false);
			return;
		}

		newGameConfirm.gameObject.SetActive(true);
	}

	/// <summary>
	/// ニューゲーム開始確認画面を閉じる
	/// </summary>
	public void CloseNewGameConfirm()
	{
		newGameConfirm.gameObject.SetActive(false);
	}

	/// <summary>
	/// ノーマルゲーム開始
	/// </summary>
	public void StartNoraml(bool isContinue)
	{
		// ポップアップは閉じる
		CloseNewGameConfirm();
		// Both popups are hidden whichever one triggered the start, and CloseNormalDialog also
		// clears the back-key handler.
		CloseNormalDialog();

		// SE
		SoundManager.PlaySe(Sound.SE_Button);

		// BGM停止
		SoundManager.StopBgm();

		// ジングル再生
		Observable.Timer(TimeSpan.FromSeconds(0.5f)).Subscribe(_ => {
			SoundManager.PlayJingle(Sound.Jingle_GameStart);
		}).AddTo(this);

		// カウンター
		GameContext.adContinueCount++;
		SaveData.normalPlayCount++;
		SaveData.SaveAll();
        SaveData.Flush();

		// 画面切り替え
		transition.gameObject.SetActive(true);
		transition.Play();

		GameContext.mode = GameMode.Normal;
		// A continue resumes at the saved round; a new game resets both the context round and the
		// saved round to 1.
		if (isContinue) {
			GameContext.round = SaveData.currentNormalRound;
		} else {
			GameContext.round = 1;
			SaveData.currentNormalRound = 1;
		}

		// 1.5秒後にシーン切り替え
		Observable.Timer(TimeSpan.FromSeconds(1.5f)).Subscribe(_ => {
            Application.LoadLevelAsync("RoundStart");
        });
	}

	/// <summary>
	/// ノーマルゲームのネクストラウンドからスタート
	/// </summary>
	public void OnNormalContinue(bool playAd = false)
	{
		if (GameContext.buttonLock)
			return;
		GameContext.buttonLock = true;

		// With playAd and a ready ad, the game starts only when the ad is closed. The close
		// handler releases the lock and then calls StartNoraml(true), which does not check it. If
		// no ad is ready, the continue runs without one.
		if (playAd && UnityAdsUtility.CheckReady()) {
			SoundManager.StopBgm();
			UnityAdsUtility.Show(() => {
				Debug.Log("動画広告の再生終了");
				// A completed ad resets adContinueCount and flags the next round to begin with a
				// help item.
				GameContext.adContinueCount = 0;
				GameContext.startWithHelpItem = true;
			}, () => {
				Debug.Log("動画広告表示を閉じる");
				GameContext.buttonLock = false;
				this.StartNoraml(true);
			});
		} else {
			this.StartNoraml(true);
		}
	}


	/// <summary>
	/// スペシャルゲーム開始
	/// </summary>
	public void OnSelectSpecial()
	{
		if (SaveData.specialKey <= 0)
			return;

		// ボタン連打防止
		if (GameContext.buttonLock)
			return;
		GameContext.buttonLock = true;

		SoundManager.PlaySe(Sound.SE_Button);
		SoundManager.StopBgm();

		// ジングル再生
		Observable.Timer(TimeSpan.FromSeconds(0.5f)).Subscribe(_ => {
			SoundManager.PlayJingle(Sound.Jingle_GameStart);
		}).AddTo(this);

		// The key is spent and saved before the animation plays.
		SaveData.specialKey--;
		SaveData.specialPlayCount++;
		SaveData.SaveAll();
		SaveData.Flush();

		// currentKey, the highest lit key, plays "Use" and rises 50 units over 0.5 seconds. The
		// transition starts when that timer fires, and the scene loads 1.5 seconds later, 2
		// seconds after the tap.
		currentKey.Play("Use");
		var pos = currentKey.transform.localPosition;
		pos.y += 50.0f;
		currentKey.transform.localPositionTo(0.5f, pos);

		// 0.5秒後に表示開始
		Observable.Timer(TimeSpan.FromSeconds(0.5f)).Subscribe(_ => {
			transition.gameObject.SetActive(true);
			transition.Play();

			GameContext.mode = GameMode.Special;
			GameContext.round = 1;

			// 1.5秒後にシーン切り替え
			Observable.Timer(TimeSpan.FromSeconds(1.5f)).Subscribe(__ => {
				Application.LoadLevelAsync("RoundStart");
			});
		});
	}

	/// <summary>
	/// チャレンジゲーム開始
	/// </summary>
	public void OnSelectChallenge()
	{
		// ボタン連打防止
		if (GameContext.buttonLock)
			return;
		GameContext.buttonLock = true;

		SoundManager.PlaySe(Sound.SE_Button);
		SoundManager.StopBgm();

		// ジングル再生
		Observable.Timer(TimeSpan.FromSeconds(0.5f)).Subscribe(_ => {
			SoundManager.PlayJingle(Sound.Jingle_GameStart);
		}).AddTo(this);

		// Follows the StartNoraml launch sequence, but always begins at round 1 with no dialog.
		SaveData.challengePlayCount++;
		SaveData.SaveAll();
        SaveData.Flush();

		transition.gameObject.SetActive(true);
		transition.Play();

		GameContext.mode = GameMode.Challenge;
		GameContext.round = 1;

		// 1.5秒後にシーン切り替え
		Observable.Timer(TimeSpan.FromSeconds(1.5f)).Subscribe(_ => {
			Application.LoadLevelAsync("RoundStart");
		});
	}

	/// <summary>
	/// イベント１開始
	/// </summary>
	private void OnSelectEvent1()
	{
		// ボタン連打防止
		if (GameContext.buttonLock)
			return;
		GameContext.buttonLock = true;

		SoundManager.PlaySe(Sound.SE_Button);
		SoundManager.StopBgm();

		// ジングル再生
		Observable.Timer(TimeSpan.FromSeconds(0.5f)).Subscribe(_ => {
			SoundManager.PlayJingle(Sound.Jingle_GameStart);
		}).AddTo(this);

		// Private; in this class it is called only from the title-tap sequence in Start.
		SaveData.event1PlayCount++;
		SaveData.SaveAll();
        SaveData.Flush();

		transition.gameObject.SetActive(true);
		transition.Play();

		GameContext.mode = GameMode.Event1;
		GameContext.round = 1;

		// 1.5秒後にシーン切り替え
		Observable.Timer(TimeSpan.FromSeconds(1.5f)).Subscribe(_ => {
            Application.LoadLevelAsync("RoundStart");
		});

	}

	/// <summary>
	/// プレイヤー変更画面に遷移
	/// </summary>
	public void GotoPlayerChange()
	{
		// ボタン連打防止
		if (GameContext.buttonLock)
			return;
		GameContext.buttonLock = true;
		// Loads synchronously with the lock held; Start clears buttonLock the next time the menu
		// scene runs.
		Application.LoadLevel("PlayerChange");
	}

	/// <summary>
	/// レアガチャ画面に遷移
	/// </summary>
	public void GotoGacha()
	{
		// ボタン連打防止
		if (GameContext.buttonLock)
			return;
		GameContext.buttonLock = true;
		Application.LoadLevel("Gacha");
	}

	/// <summary>
	/// 設定ダイアログを表示する
	/// </summary>
	public void ShowSettingDialog()
	{
		// Sets the back key to close this dialog before showing it.
		BackKey.instance.onBack = CloseSettingDialog;
		configPanel.gameObject.SetActive(true);
	}

	/// <summary>
	/// サウンド設定切り替え
	/// </summary>
	public void ToggleSoundSetting()
	{
		SaveData.ToggleEnableSound();
		// Turning sound back on restarts the menu music; the sprite and label then follow the same
		// rule Start uses.
		if (SaveData.enableSound)
			SoundManager.PlayBgm(Sound.BGM_Menu);

		soundSetting.GetComponent<Image>().sprite = SaveData.enableSound ? soundOn : soundOff;
		soundSetting.GetChild(0).GetComponent<Text>().text = "サウンド" + (SaveData.enableSound ? "ON" : "OFF");
	}

	/// <summary>
	/// 製品購入を復帰する
	/// </summary>
	public void RestorePurchase()
	{
		StoreUtility.RestorePurchase();
	}

	/// <summary>
	/// クレジット表示
	/// </summary>
	public void ShowCredit()
	{
		// Closing the settings dialog first flushes save data and clears the back handler before
		// this panel sets its own.
		CloseSettingDialog();
		creditPanel.gameObject.SetActive(true);
		BackKey.instance.onBack = CloseCredit;
	}

	/// <summary>
	/// クレジット非表示
	/// </summary>
	public void CloseCredit()
	{
		creditPanel.gameObject.SetActive(false);
		BackKey.instance.onBack = null;
	}

	/// <summary>
	/// チュートリアル閲覧
	/// </summary>
	public void ShowTutorial()
	{
		// Only logs; no panel is shown.
		Debug.Log("チュートリアル表示");
	}

	/// <summary>
	/// ゲームのヘルプを表示する
	/// </summary>
	public void ShowHelp()
	{
		CloseSettingDialog();
		helpPanel.gameObject.SetActive(true);
		BackKey.instance.onBack = CloseHelp;
	}

	/// <summary>
	/// ゲームのヘルプを非表示にする
	/// </summary>
	public void CloseHelp()
	{
		helpPanel.gameObject.SetActive(false);
		BackKey.instance.onBack = null;
	}

	/// <summary>
	/// 利用規約を表示する
	/// </summary>
	/// <param name="page">表示するページ番号（1〜3）</param>
	public void ShowTerms(int page)
	{
		CloseSettingDialog();
		var platform = "android";

		// For a page from 1 to 3, only that page's "_android" text object is active and becomes
		// the scroll content. Any other page value hides all three and leaves the content
		// unchanged.
		for (int i = 1; i <= 3; ++i) {
			var text = termsPanel.Find("Panel/Text" + i + "_" + platform) as RectTransform;
			text.gameObject.SetActive(i == page);
			if (i == page) {
				termsPanel.Find("Panel").GetComponent<ScrollRect>().content = text;
			}
		}

		termsPanel.gameObject.SetActive(true);
		BackKey.instance.onBack = ClsoeTerms;
	}

	/// <summary>
	/// 利用規約を非表示にする
	/// </summary>
	public void ClsoeTerms()
	{
		termsPanel.gameObject.SetActive(false);
		BackKey.instance.onBack = null;
	}

	/// <summary>
	/// 設定ダイアログを閉じる
	/// </summary>
	public void CloseSettingDialog()
	{
		// Save data is flushed each time this panel closes, including when ShowCredit, ShowHelp or
		// ShowTerms close it.
		SaveData.Flush();
		configPanel.gameObject.SetActive(false);
		BackKey.instance.onBack = null;
	}

	/// <summary>
	/// This and the next two scenes are reached from buttons Start shows only when
	/// GlobalSetting.isDebug is set; unlike the other scene loads, they do not take buttonLock.
	/// </summary>
	public void GotoDebug()
	{
		Application.LoadLevel("DebugMenu");
	}

	public void GotoSoundCheck()
	{
		Application.LoadLevel("SoundCheck");
	}

	public void GotoStageCheck()
	{
		Application.LoadLevel("StageCheck");
	}

	public void ShowRanking()
	{
		RankingUtility.ShowLeaderboardUI("LEADERBOARD_ID_PLACEHOLDER");
    }

    public void ShowAchievement()
    {
		RankingUtility.ShowAchievement();
	}

	public void ShowNicoNicoPortal()
	{
		NicoNicoUtility.NicoNicoMainMenuButton();
	}

	public void TutorialClose()
	{
		// Recording the flag keeps Start from showing the tutorial on later launches.
		SaveData.MarkMenuTutorialFlag();

		firstTutorial.gameObject.SetActive(false);
		BackKey.instance.onBack = null;
	}
}
