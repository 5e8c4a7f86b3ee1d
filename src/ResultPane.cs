/*
 * Builds and drives the end-of-game results screen. Init adds a bonus to the raw score, scaled by
 * the saved total level, and posts the result to a leaderboard. It then picks a score rank from
 * the inspector settings, updates the per-mode high score and coins, saves them, and animates the
 * score counting up on a real-time interval. When the count-up completes or a click skips it, the
 * pane shows a first-play reward, a high-score dialog or nothing, and CheckButtons sets up the
 * follow-up buttons. The handlers share GameContext.buttonLock to ignore repeated presses, and
 * each dialog routes the back key to its own close method, which routes it back to GotoMainMenu.
 */
using System;
using System.Linq;
using UnityEngine;
using UniRx;
using UniRx.Triggers;
using UnityEngine.UI;

public class ResultPane : MonoBehaviour
{
    /// <summary>
    /// Set in Awake so other code can reach the single live pane.
    /// </summary>
    public static ResultPane instance;

    /// <summary>
    /// One setting per mode. GetScoreRank reads its data array, which must be non-empty and ordered
    /// from the lowest rank to the highest.
    /// </summary>
    [Tooltip("ノーマルモードのスコアランク設定")]
    public ScoreRankSetting normalScoreRank;
    [Tooltip("スペシャルモードのスコアランク設定")]
    public ScoreRankSetting specialScoreRank;
    [Tooltip("チャレンジモードのスコアランク設定")]
    public ScoreRankSetting challengeScoreRank;
    [Tooltip("喫茶876モードのスコアランク設定")]
    public ScoreRankSetting event1ScoreRank;

    /// <summary>
    /// Dialog transforms are found by child name in Init and start hidden. The close methods,
    /// GetBonusCoin and GetSpecialKey use them, so Init must run first.
    /// </summary>
    private Transform highScoreDialog;

    private Transform bonusCoinDialog;

    private Transform specialKeyDialog;

    private Transform adContinueTutorial;

    /// <summary>
    /// Final score kept for ShareHighScore, which runs after Init has returned.
    /// </summary>
    private long shareScore;

    /// <summary>
    /// Limits the share reward in ShareHighScore to once per component lifetime; Init does not
    /// reset it.
    /// </summary>
    private bool sharedHighScore;

    /// <summary>
    /// Ad components are added at runtime, and the banner is hidden again in OnDestroy.
    /// </summary>
    private ZucksAdNetworkBanner banner;

    private ZucksAdNetworkInterstitial interstitial;

    void Awake()
    {
        ResultPane.instance = this;
    }

    // Use this for initialization
    void Start()
    {
        // The pane starts hidden and only appears when Init activates it.
        gameObject.SetActive(false);
    }

    public void Init()
    {
        // Released so the result buttons respond; each handler sets the lock while it acts.
        GameContext.buttonLock = false;

        BackKey.instance.onBack = GotoMainMenu;

        gameObject.SetActive(true);

        // 現在の累計レベルランク算出
        int totalLevel = SaveData.GetTotalLevel();
        // The bonus fraction is 0.05% per total level. For example, 40 levels give about 0.02
        // (2%), so a score of 10000 gains about 200, floored to a whole number.
        double totalBonusPer = totalLevel * 0.05f / 100f;
        long totalBonus = (long)System.Math.Floor(GameContext.score * totalBonusPer);
        // ファイナルスコア
        long finalScore = GameContext.score + totalBonus;
        shareScore = finalScore;

        // GameCenterにスコアを送る
        switch (GameContext.mode)
        {
            case GameMode.Normal:
                RankingUtility.SendScore(finalScore, "NORMAL_LEADERBOARD_ID");
                break;

            case GameMode.Special:
                RankingUtility.SendScore(finalScore, "SPECIAL_LEADERBOARD_ID");
                break;

            case GameMode.Challenge:
                RankingUtility.SendScore(finalScore, "CHALLENGE_LEADERBOARD_ID");
                break;

            // Event1 scores are not posted to any leaderboard.
            case GameMode.Event1:
                break;
        }

        // スコアランク
        ScoreRank gainedRank = GetScoreRank(GameContext.mode, GameContext.round, finalScore);
        // Coins granted for the rank reached; they are added to the saved total below.
        int bonusCoin = gainedRank.bonusCoin;

        // ハイスコアの判定
        bool updateHighScore = false;
        // oldHighScore keeps the previous best for display during the count-up, read before
        // SaveData is overwritten.
        long oldHighScore = 0;
        switch (GameContext.mode)
        {
            case GameMode.Normal:
                oldHighScore = SaveData.normalHighScore;
                // The test is strictly greater, so tying the old best does not count as a new high
                // score.
                if (SaveData.normalHighScore < finalScore)
                {
                    SaveData.normalHighScore = finalScore;
                    updateHighScore = true;
                }
                // Normal mode also stores the round reached.
                SaveData.currentNormalRound = GameContext.round;
                break;

            case GameMode.Special:
                oldHighScore = SaveData.specialHighScore;
                if (SaveData.specialHighScore < finalScore)
                {
                    SaveData.specialHighScore = finalScore;
                    updateHighScore = true;
                }
                break;

            case GameMode.Challenge:
                oldHighScore = SaveData.challengeHighScore;
                if (SaveData.challengeHighScore < finalScore)
                {
                    SaveData.challengeHighScore = finalScore;
                    updateHighScore = true;
                }
                break;

            case GameMode.Event1:
                oldHighScore = SaveData.event1HighScore;
                if (SaveData.event1HighScore < finalScore)
                {
                    SaveData.event1HighScore = finalScore;
                    updateHighScore = true;
                }
                break;
        }

        // ボーナスコイン加算
        SaveData.coin += bonusCoin;
        // 途中過程でロケハンを見る処理が入るので、この段階で保存しておく必要がある
        SaveData.SaveAll();
        SaveData.Flush();

        // 累積ボーナス
        Text totalLevelBonus = transform.Find("TotalLevelBonus").GetComponent<Text>();
        // The "P" format renders the bonus fraction as a percentage.
        totalLevelBonus.text = "Total" + totalLevel.ToString() + "Lv.BONUS[+" + totalBonusPer.ToString("P") + "]";
        Text bonusScore = transform.Find("BonusScore").GetComponent<Text>();
        bonusScore.text = totalBonus.ToString();

        // スコアランク
        Text rankBonus = transform.Find("RankBonus").GetComponent<Text>();
        // Replaces the @rank@ placeholder in the label's existing text, so this only takes effect
        // while the placeholder is still present.
        rankBonus.text = rankBonus.text.Replace("@rank@", gainedRank.rankName);
        Image bonusRankImage = transform.Find("ScoreRank").GetComponent<Image>();
        bonusRankImage.sprite = gainedRank.image;
        Text bonusCoinText = transform.Find("BonusCoin").GetComponent<Text>();
        bonusCoinText.text = bonusCoin.ToString();

        UpdateCoin();

        // ダイアログ
        highScoreDialog = transform.Find("HighScoreDialog");
        // All dialogs start hidden; each is shown later only by its own trigger.
        highScoreDialog.gameObject.SetActive(false);
        bonusCoinDialog = transform.Find("BonusCoinDialog");
        bonusCoinDialog.gameObject.SetActive(false);
        specialKeyDialog = transform.Find("SpecialKeyDialog");
        specialKeyDialog.gameObject.SetActive(false);
        adContinueTutorial = transform.Find("AdContinueTutorial");
        adContinueTutorial.gameObject.SetActive(false);

        // スコア
        transform.Find("Status/Round").GetComponent<Text>().text = GameContext.round.ToString();
        Text currentScoreText = transform.Find("Status/Score").GetComponent<Text>();
        Text highScoreText = transform.Find("Status/HighScore").GetComponent<Text>();
        // Shows the old best first; the count-up raises it once the counted value passes it.
        highScoreText.text = oldHighScore.ToString();

        // 最終版
        GameObject afterCountUp = transform.Find("AfterCountUp").gameObject;
        // Result buttons stay hidden until the count-up completes.
        afterCountUp.SetActive(false);
        // 初回プレイ用ダイアログ
        GameObject firstPlayDialog = transform.Find("FirstPlayDialog").gameObject;
        firstPlayDialog.SetActive(false);
        // 最終スコア
        Text finalScoreText = transform.Find("FinalScore").GetComponent<Text>();

        // スコアカウントアップ
        ReactiveProperty<long> countUp = new ReactiveProperty<long>(GameContext.score);
        // The value starts at the raw score and climbs to finalScore. Each new value updates the
        // score texts, and the Min keeps a final step that overshoots from showing more than
        // finalScore.
        countUp
            .AsObservable()
            .Select(x => System.Math.Min(finalScore, x))
            .Subscribe(x =>
        {
            currentScoreText.text = x.ToString();
            finalScoreText.text = x.ToString();
            if (oldHighScore < x)
            {
                highScoreText.text = x.ToString();
            }
        });
        // フレームレートに影響を受けないリアルタイムカウント処理
        // ５秒以内にカウントアップ終了
        int intervalMsec = 50;
        int quickEndCount = 11;
        int rapidCountMax = 5000;
        // The step size keeps the count-up within about 5 seconds of 50 ms ticks. A gap of 220
        // gives 1000 ms at about 11 per tick. A gap of 1100 or more is capped at 5000 ms (100
        // ticks), so a gap of 50000 adds 500 per tick. A gap below 11, including zero, is raised
        // to 11 so the step stays positive.
        float totalDiffScore = Mathf.Max(quickEndCount, (finalScore - countUp.Value));
        float rapidCount = Mathf.Min(rapidCountMax, ((totalDiffScore / quickEndCount) * intervalMsec));
        long add = (long)System.Math.Floor(totalDiffScore / (rapidCount / intervalMsec));
        Debug.Log("カウントアップ " + countUp + " to " + finalScore + ", " + totalDiffScore + " を " + rapidCount + " ミリ秒かけて " + add + " ずつ足し込む");
        // The sequence ends when the value reaches finalScore or on any click, whichever comes
        // first, and both paths run the completion callback. A ReactiveProperty hands its current
        // value to new subscribers, so a zero bonus completes at once.
        CreateRealTimeInterval(intervalMsec / 1000f)
            .Select(_ => add)
            .TakeUntil(countUp.AsObservable().Where(x => x >= finalScore))
            .TakeUntil(this.UpdateAsObservable().Where(_ => Input.GetMouseButtonDown(0)))
            .Subscribe(x => countUp.Value += x, () =>
        {
            Debug.Log("CountUp end");

            // finalScore is written directly because a click may have stopped the count short of
            // it.
            currentScoreText.text = finalScore.ToString();
            finalScoreText.text = finalScore.ToString("D");

            // A play count of 1 means this was the first game in that mode. The coin reward is
            // saved right away, and the high-score dialog is not shown in that case.
            if (GameContext.mode == GameMode.Normal && SaveData.normalPlayCount == 1)
            {
                // １回目のプレイ
                SaveData.coin += 500;
                SaveData.SaveAll();
                SaveData.Flush();
                UpdateCoin();
                firstPlayDialog.transform.Find("Normal").gameObject.SetActive(true);
                firstPlayDialog.transform.Find("Event1").gameObject.SetActive(false);
                firstPlayDialog.SetActive(true);
            }
            else if (GameContext.mode == GameMode.Event1 && SaveData.event1PlayCount == 1)
            {
                firstPlayDialog.SetActive(true);
                // １回目のプレイ
                SaveData.coin += 200;
                SaveData.SaveAll();
                SaveData.Flush();
                UpdateCoin();
                firstPlayDialog.transform.Find("Normal").gameObject.SetActive(false);
                firstPlayDialog.transform.Find("Event1").gameObject.SetActive(true);
                firstPlayDialog.SetActive(true);
            }
            else
            {
                // The high-score dialog appears only when this result beat the old best and no
                // first-play dialog was shown.
                if (updateHighScore)
                {
                    // ハイスコア関連
                    highScoreText.text = finalScore.ToString();

                    // ハイスコアチャレンジ
                    Text sc = highScoreDialog.Find("Score").GetComponent<Text>();
                    sc.text = finalScore.ToString();
                    // Blinks the score, 8 frames on and 8 off, for as long as that Text object
                    // lives.
                    sc.UpdateAsObservable()
                        .Subscribe(_ => sc.enabled = ((Time.frameCount / 8) % 2) == 0);

                    Text t = highScoreDialog.Find("Text").GetComponent<Text>();
                    // Fills the xx placeholder with 100, the same number of coins ShareHighScore
                    // grants on the first share.
                    t.text = t.text.Replace("xx", 100.ToString());

                    highScoreDialog.gameObject.SetActive(true);
                    BackKey.instance.onBack = CloseHighScoreDialog;
                }
            }

            // Buttons are set up only now, after the coins and saved data are final.
            CheckButtons();
            
            // リザルトボタンの表示
            afterCountUp.SetActive(true);
            // ZucksAd
            ShowZucksAdInterstitial();
        });


        // ZucksAd
        ShowZucksAdBanner();

        // Play statistics are reported here. Normal mode sends the highest round only when the
        // game flagged a new one, then clears the flag; any other mode sends the Special play
        // count.
        if (GameContext.mode == GameMode.Normal)
        {
            // 通常最大ラウンドの送信
            if (GameContext.updateNormalHighRound)
            {
                TapjoyUtility.SetHighestNormalRound(SaveData.highestNormalRound);
                GameContext.updateNormalHighRound = false;
            }
            TapjoyUtility.SetNormalCount(SaveData.normalPlayCount);
        }
        else
        {
            TapjoyUtility.SetSpecialCount(SaveData.specialPlayCount);
        }
    }

    /// <summary>
    /// フレームレートに影響を受けないリアルタイムインターバル
    /// </summary>
    /// <param name="sec"></param>
    /// <returns></returns>
    IObservable<Unit> CreateRealTimeInterval(float sec)
    {
        // Each frame measures the time since the previous frame with unscaled
        // realtimeSinceStartup, so ticks continue when timeScale is 0. Buffer(2,1) pairs
        // consecutive frames, and the Count check drops the first lone value. Elapsed time builds
        // up in total, which is shared by all subscribers of the returned sequence. Once total
        // passes sec, one tick is emitted per frame and the overshoot is carried over, so after a
        // long frame the remaining ticks follow on later frames.
        float total = 0f;
        return this.UpdateAsObservable()
            .Select(x => Time.realtimeSinceStartup)
            .Buffer(2, 1)
            .Where(x => x.Count == 2)
            .Select(x => x[1] - x[0])
            .Do(x => total += x)
            .Where(_ => total > sec)
            .Do(_ => total -= sec)
            .AsUnitObservable();
    }

    ScoreRank GetScoreRank(GameMode mode, int round, long score)
    {
        ScoreRankSetting setting = null;

        switch (GameContext.mode)
        {
            case GameMode.Normal:
                setting = normalScoreRank;
                break;
            case GameMode.Special:
                setting = specialScoreRank;
                break;
            case GameMode.Challenge:
                setting = challengeScoreRank;
                break;
            case GameMode.Event1:
                setting = event1ScoreRank;
                break;
        }

        // Scans from the top rank down and returns the first rank whose round and score minimums
        // are both met. With ranks needing (0,0), (5,1000) and (10,5000), round 7 with 6000 points
        // fails the last and gets (5,1000). If none match, data[0] is the fallback.
        for (int i = setting.data.Length - 1; i >= 0 ; i--)
        {
            ScoreRank rank = setting.data[i];
            if (round >= rank.round && score >= rank.score)
            {
                return rank;
            }
        }

        return setting.data[0];
    }

    void UpdateCoin()
    {
        // Refreshes the coin display from SaveData; it is called after every coin change.
        transform.Find("Status/Coin").GetComponent<Text>().text = SaveData.coin.ToString();
    }

    private void CheckButtons()
    {
        // bonus means a gift coin is available for this mode. getKey means a special key can be
        // claimed outside Special mode: the key timer allows it and fewer than 3 keys are held.
        bool bonus = GameContext.CheckBonusCoin(GameContext.mode);
        bool getKey = GameContext.mode != GameMode.Special && SaveData.CheckNextKeyTime() && SaveData.specialKey < 3;

        var gift = transform.Find("AfterCountUp/GiftButton") as RectTransform;
        gift.gameObject.SetActive(bonus);

        var getKeyButton = transform.Find("AfterCountUp/GetKeyButton") as RectTransform;
        getKeyButton.gameObject.SetActive(getKey);
        // Without the gift button, the key controls are moved to x = 0 relative to their anchors.
        if (!bonus)
        {
            Vector2 v = getKeyButton.anchoredPosition;
            v.x = 0;
            getKeyButton.anchoredPosition = v;
        }

        var goSpecial = transform.Find("AfterCountUp/GoSpecialButton") as RectTransform;
        // The go-special button shows when a key is claimable now or already held.
        goSpecial.gameObject.SetActive(getKey || SaveData.specialKey > 0);
        if (!bonus)
        {
            Vector2 v = goSpecial.anchoredPosition;
            v.x = 0;
            goSpecial.anchoredPosition = v;
        }

        var keyTime = transform.Find("AfterCountUp/KeyTime") as RectTransform;
        var keyTimeText = keyTime.Find("Minute") as RectTransform;

        // Shows the minutes left until the next key, as computed by SaveData.
        keyTimeText.GetComponent<Text>().text = SaveData.GetNextKeyRestMin().ToString();

        if (!bonus)
        {
            Vector2 v = keyTime.anchoredPosition;
            v.x = 0;
            keyTime.anchoredPosition = v;
        }

        Transform forNormal = transform.Find("AfterCountUp/ForNormal");
        // ForNormal covers Normal, Challenge and Event1: Normal offers continue and the other two
        // offer retry. Special mode uses ForSpecial instead.
        forNormal.gameObject.SetActive(GameContext.mode != GameMode.Special);
        forNormal.Find("ContinueButton").gameObject.SetActive(GameContext.mode == GameMode.Normal);
        forNormal.Find("RetryButton").gameObject.SetActive(GameContext.mode == GameMode.Challenge || GameContext.mode == GameMode.Event1);

        Transform forSpecial = transform.Find("AfterCountUp/ForSpecial");
        forSpecial.gameObject.SetActive(GameContext.mode == GameMode.Special);

        if (GameContext.mode == GameMode.Normal)
        {
            // In Normal mode, the ad continue replaces the plain continue only when no gift coin
            // is on offer and GameContext.CheckAdContinue allows it.
            bool isAdContinue = !bonus && GameContext.CheckAdContinue(true);
            forNormal.Find("ContinueButton").gameObject.SetActive(!isAdContinue);
            forNormal.Find("AdContinueButton").gameObject.SetActive(isAdContinue);

            // 広告コンテニューチュートリアル
            if (isAdContinue && !SaveData.adTutorialFlag)
            {
                adContinueTutorial.gameObject.SetActive(true);
                this.UpdateAsObservable()
                    .Where(_ => Input.GetMouseButtonDown(0))
                    .Take(1)
                    .Subscribe(_ => CloseAdContinueTutorial());
                BackKey.instance.onBack = CloseAdContinueTutorial;
            }
        }

        var gacha = GameContext.mode != GameMode.Special ? transform.Find("AfterCountUp/ForNormal/GachaButton") : transform.Find("AfterCountUp/ForSpecial/GachaButton");
        // The gacha button needs at least 200 coins to be usable.
        gacha.GetComponent<Button>().interactable = SaveData.coin >= 200;
    }

    /// <summary>
    /// Each close method hides its dialog and hands the back key back to GotoMainMenu.
    /// </summary>
    public void CloseHighScoreDialog()
    {
        highScoreDialog.gameObject.SetActive(false);
        BackKey.instance.onBack = GotoMainMenu;
    }

    public void CloseBonusCoinDialog()
    {
        bonusCoinDialog.gameObject.SetActive(false);
        BackKey.instance.onBack = GotoMainMenu;
    }

    public void CloseAdContinueTutorial()
    {
        // Records that the tutorial was seen, so CheckButtons does not show it again.
        SaveData.MarkAdTutorialFlag();

        adContinueTutorial.gameObject.SetActive(false);
        BackKey.instance.onBack = GotoMainMenu;
    }

    public void CloseSpecialKeyDialog()
    {
        specialKeyDialog.gameObject.SetActive(false);
        BackKey.instance.onBack = GotoMainMenu;
    }

    public void GetBonusCoin(bool playAd = true)
    {
        // Guards against repeated presses. The lock is released at the end, or before the retry
        // when an ad is shown.
        if (GameContext.buttonLock)
        {
            return;
        }
        GameContext.buttonLock = true;

        // Outside Challenge mode the bonus timer must allow a claim. Challenge mode ignores the
        // timer and never stamps it.
        if (GameContext.mode != GameMode.Challenge && !SaveData.CheckNextBonusTime())
        {
            return;
        }

        // When an ad is ready, all sound stops and the ad is shown. Its second callback releases
        // the lock and calls this method again with playAd false, which grants the coins without
        // another ad. If no ad is ready, the coins are granted at once.
        if (playAd && UnityAdsUtility.CheckReady())
        {
            SoundManager.StopBgm();
            SoundManager.StopJingle();
            SoundManager.StopAllSe();
            UnityAdsUtility.Show(() => { }, () =>
            {
                GameContext.buttonLock = false;
                GetBonusCoin(false);
            });
            return;
        }

        Debug.Log("ボーナスコイン獲得処理");
        int[] amounts = new int[] {
            50,
            60,
            80,
            100,
            200
        };
        int[] rates = new int[]
        {
            60,
            35,
            15,
            5,
            1
        };

        // Weighted draw: the rates sum to 116, and ran falls in 0..115. The cumulative bands are
        // 0-59 for 50 coins, 60-94 for 60, 95-109 for 80, 110-114 for 100 and 115 for 200. For
        // example, ran 100 is not below 60 or 95 but is below 110, so it gets 80. The initial
        // amount of 1 is never kept, because ran is always below the sum.
        int sum = rates.Sum();
        int ran = UnityEngine.Random.Range(0, sum);

        int last = 0;
        int amount = 1;
        int i = 0;
        foreach (var x in rates)
        {
            if (ran < last + x)
            {
                amount = amounts[i];
                break;
            }
            last += x;
            i++;
        }


        SaveData.coin += amount;
        if (GameContext.mode != GameMode.Challenge)
        {
            SaveData.lastBonusTime = DateTime.Now;
        }
        SaveData.SaveAll();
        SaveData.Flush();

        // Claiming the gift resets the ad continue count in GameContext.
        GameContext.adContinueCount = 0;

        UpdateCoin();
                
        bonusCoinDialog.Find("Coin").GetComponent<Text>().text = amount.ToString();
        bonusCoinDialog.gameObject.SetActive(true);
        // The dialog closes on the next click or the back key.
        this.UpdateAsObservable()
            .Where(_ => Input.GetMouseButtonDown(0))
            .Take(1)
            .Subscribe(_ => CloseBonusCoinDialog());
        BackKey.instance.onBack = CloseBonusCoinDialog;

        {
            // Re-checks gacha affordability with the new total and hides the gift button so it
            // cannot be claimed twice here.
            var gacha = GameContext.mode != GameMode.Special ? transform.Find("AfterCountUp/ForNormal/GachaButton") : transform.Find("AfterCountUp/ForSpecial/GachaButton");
            gacha.GetComponent<Button>().interactable = SaveData.coin >= 200;

            transform.Find("AfterCountUp/GiftButton").gameObject.SetActive(false);
            transform.Find("Status/Coin").GetComponent<Text>().text = SaveData.coin.ToString(); // 時間差で書き換えといて「ん？」を誘う。
        }

        GameContext.buttonLock = false;
    }

    public void GetSpecialKey()
    {
        // Returns silently if the key timer does not allow a claim. CheckButtons also requires
        // fewer than 3 keys before showing this button.
        if (!SaveData.CheckNextKeyTime())
        {
            return;
        }

        Debug.Log("スペシャルキー獲得処理");
        SoundManager.PlaySe(Sound.SE_SpecialKey, false);
        SaveData.specialKey++;
        SaveData.lastKeyTime = DateTime.Now;
        SaveData.SaveAll();
        SaveData.Flush();

        BackKey.instance.onBack = CloseSpecialKeyDialog;
        specialKeyDialog.gameObject.SetActive(true);
        this.UpdateAsObservable()
            .Where(_ => Input.GetMouseButtonDown(0))
            .Take(1)
            .Subscribe(_ => CloseSpecialKeyDialog());

        transform.Find("AfterCountUp/GetKeyButton").gameObject.SetActive(false);
    }

    public void ShareResult()
    {
        // Fills the mode name, player name and round reached into the share message template.
        string shareResultText = "【マッピー\u3000対決！ネオニャームコ団】<mode>を<name>で<round>ラウンドまで到達!!".Replace("<mode>", GameModeExt.GetName(GameContext.mode)).Replace("<name>", GameManager.instance.player.name).Replace("<round>", GameContext.round.ToString());
        Debug.Log(shareResultText);

        SocialConnector.Share(shareResultText, "■android版DL https://download.example/app #マッピー", Application.persistentDataPath + "/image.png");
    }

    public void ShareHighScore()
    {
        string shareHighScoreText = "【マッピー\u3000対決！ネオニャームコ団】<mode>を<name>でハイスコア<score>点獲得!!".Replace("<mode>", GameModeExt.GetName(GameContext.mode)).Replace("<name>", GameManager.instance.player.name).Replace("<score>", shareScore.ToString("D"));
        Debug.Log(shareHighScoreText);

        SocialConnector.Share(shareHighScoreText, "■android版DL https://download.example/app #マッピー", Application.persistentDataPath + "/image.png");

        // Only the first high-score share per component lifetime grants 100 coins, which are saved
        // right away.
        if (!sharedHighScore)
        {
            SaveData.coin += 100;
            SaveData.SaveAll();
            SaveData.Flush();
            UpdateCoin();
            sharedHighScore = true;
        }
    }

    public void GotoGacha()
    {
        if (GameContext.buttonLock)
        {
            return;
        }
        GameContext.buttonLock = true;

        // Clears pooled objects and restores normal time scale before leaving the scene.
        ObjectPool.DeleteAll();
        Time.timeScale = 1.0f;
        Application.LoadLevel("Gacha");
    }

    public void ShowRanking()
    {
        switch (GameContext.mode)
        {
            case GameMode.Normal:
                RankingUtility.ShowLeaderboardUI("NORMAL_LEADERBOARD_ID");
                break;

            case GameMode.Special:
                RankingUtility.ShowLeaderboardUI("SPECIAL_LEADERBOARD_ID");
                break;

            case GameMode.Challenge:
                RankingUtility.ShowLeaderboardUI("CHALLENGE_LEADERBOARD_ID");
                break;

            case GameMode.Event1:
                RankingUtility.ShowLeaderboardUI("NORMAL_LEADERBOARD_ID");
                break;
        }
    }

    public void GotoMainMenu()
    {
        if (GameContext.buttonLock)
        {
            return;
        }
        GameContext.buttonLock = true;

        ObjectPool.DeleteAll();
        Time.timeScale = 1.0f;

        // In debug builds, a stored scene name in interceptToResult takes priority. It is cleared
        // before loading, so it is used only once.
        if (GlobalSetting.isDebug)
        {
            DebugContext.stageId = -1;
            if (DebugContext.interceptToResult != null)
            {
                string tmpStage = DebugContext.interceptToResult;
                DebugContext.interceptToResult = null;
                Application.LoadLevelAsync(tmpStage);
                return;
            }
        }
        // Clears the back handler before the main menu loads.
        BackKey.instance.onBack = null;
        Application.LoadLevel("MainMenu");
    }

    void ShowZucksAdBanner()
    {
        // No ads are added while the publishing flag is set.
        if (NicoNicoUtility.isPublishing)
        {
            return;
        }

        // A 320x50 banner is placed at the bottom center with an offset.
        banner = this.gameObject.AddComponent<ZucksAdNetworkBanner>();
        int width = 320;
        int height = 50;
        banner.Position = new BannerPosition[] { BannerPosition.BOTTOM_CENTER, BannerPosition.OFFSET };
        banner.ShowRelative(width, height, "ZUCKS_BANNER_ID");
    }

    public void HideZucksAd()
    {
        if (banner != null)
        {
            banner.Hide();
        }
    }

    void ShowZucksAdInterstitial()
    {
        if (NicoNicoUtility.isPublishing)
        {
            return;
        }

        // A new interstitial component is added on each call.
        interstitial = this.gameObject.AddComponent<ZucksAdNetworkInterstitial>();
        interstitial.ShowInterstitial("ZUCKS_INTERSTITIAL_ID", null);
    }

    void OnDestroy()
    {
        // Hides the banner when the pane is destroyed.
        HideZucksAd();
    }
}
