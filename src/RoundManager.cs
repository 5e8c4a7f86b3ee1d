/*
 * Selects, preloads and starts the stages of a course, one additive scene load at a time.
 * LoadStage picks a stage ID for the next unloaded round and starts a 60-second timeout.
 * RegisterStage takes the loaded Stage, cancels the timeout, then hides and queues it. It then
 * loads another stage, or starts play once GlobalSetting.preLoadRound stages are queued.
 * PlayNextStage swaps in the oldest queued stage after the jingle ends and advances the round
 * counter.
 */
using UnityEngine;
using System.Collections;
using UniRx;
using UniRx.Triggers;
using System;
using System.Collections.Generic;
using System.Linq;

public class RoundManager : MonoBehaviour {
    public static RoundManager instance { get; private set; }

    // 直前に使われた stageId のキュー
    private const int prevStageIdQueueSize = 5;
    /// <summary>
    /// Holds the five most recent picked IDs and is passed to the course's stage selection.
    /// </summary>
    private Queue<int> prevStageIdQueue = new Queue<int>(prevStageIdQueueSize);

    // 現在プレイ中のラウンド(ステージ)数(負数はスタートしていない状況)
    private ReactiveProperty<int> round = new ReactiveProperty<int>(0);

    // ロード済みのステージを積み置くキュー
    private Queue<Stage> stageQueue = new Queue<Stage>();
 
    private CourseSetting courseSetting;

    private Stage currentStage;

    private IDisposable loadChecker;

    /// <summary>
    /// Only one load is tracked at a time, so LoadStage must not run again until RegisterStage has
    /// used this ID.
    /// </summary>
    private int loadingStageId;

    public int Round {
        get {
            return round.Value;
        }
    }

    public IObservable<int> RoundObservable {
        get {
            return round.AsObservable();
        }
    }

    public bool HasMoreStage
    {
        get {
            return stageQueue.Count > 0;
        }
    }

    void Awake ()
    {
        instance = this;
    }

    public void Init (CourseSetting setting)
    {
        courseSetting = setting;
        // Starts one below GameContext.round because PlayNextStage increments before showing a
        // stage, so the first stage played is at GameContext.round.
        round.Value = GameContext.round - 1;

        // ステージキュー初期化
        stageQueue.Clear();
    }

    // 次ステージの読み込みを開始する
    public void LoadStage ()
    {
        // コースからステージID選出
        loadingStageId = courseSetting.GetStageIdByRound(round.Value + stageQueue.Count + 1, prevStageIdQueue);
        // The round number counts queued stages too: with round 2 and one stage queued, this loads
        // round 4.
        Debug.Log("Round " + (round.Value + stageQueue.Count + 1) + " のステージ読み込み開始 StageID:" + loadingStageId);

        // The course's own pick is recorded before the debug override below, so the history never
        // holds a substituted ID.
        prevStageIdQueue.Enqueue(loadingStageId);
        if (prevStageIdQueue.Count > prevStageIdQueueSize)
        {
            prevStageIdQueue.Dequeue();
        }

        // デバッグ中なら、stageID 強制差し替えを行なっているかもしれないのを考慮して差し替える
        if (GlobalSetting.isDebug && DebugContext.stageId != -1) {
            loadingStageId = DebugContext.stageId;
            Debug.Log("デバッグ機能によりステージ差し替え StageID:" + loadingStageId);
        }

        // ステージ読み込み
        Application.LoadLevelAdditiveAsync("Stage" + loadingStageId);
        // If RegisterStage does not dispose this timer within 60 seconds, the load counts as
        // failed: an error message is stored, pooled objects are cleared and the main menu is
        // loaded.
        loadChecker = Observable.Timer(TimeSpan.FromSeconds(60))
                                .Subscribe(_ => {
                                    GameContext.hasErrorMessage = true;
                                    GameContext.errorMessage = "ステージ" + loadingStageId + "を読み込むことができませんでした。";
                                    ObjectPool.DeleteAll();
                                    Application.LoadLevel("MainMenu");
                                })
                                .AddTo(this);
    }

    // 次ステージの初期化を開始する
    public void RegisterStage(Stage stage)
    {
        Debug.Log("RegisterStage()");
        loadChecker.Dispose();

        stage.stageID = loadingStageId;
        // ステージ名を "RoundX" の形式で再登録する
        stage.gameObject.name = "Round" + (round.Value + stageQueue.Count + 1) + " " + stage.gameObject.name;

        // 非表示化する
        stage.gameObject.SetActive(false);

        // ステージキューにステージをのせる
        stageQueue.Enqueue(stage);

        // 単純に preLoadRound 数を満たしてなければ、次のステージをロードする
        if (stageQueue.Count < GlobalSetting.preLoadRound) {
            LoadStage();
        } else {
            PlayNextStage();
        }
    }

    // ロード済みのステージをプレイし始める
    public void PlayNextStage()
    {
        Debug.Log("PlayNextStage()");

        if (currentStage)
        {
            Debug.Log("currentStage がある");
            currentStage.gameObject.SetActive(false);
            // Destroy takes effect at the end of the frame, so deactivating first hides the old
            // stage at once.
            Destroy(currentStage.gameObject);
        }
            
        // ジングルが終わったタイミングで次ステージを出現させる
        this.UpdateAsObservable()
            .Where(_ => !SoundManager.IsJinglePlaying())
            .Take(1)
            .Delay(TimeSpan.FromSeconds(0.5))
            .Subscribe(_ => {
                // Runs once, 0.5 seconds after the first frame with no jingle playing; a stage
                // must be queued by then, since Dequeue throws on an empty queue.
                round.Value++;
                currentStage = stageQueue.Dequeue();
                currentStage.gameObject.SetActive(true);
                GameManager.instance.InitOnStage(currentStage);
            }, () => {
                Debug.Log("ステージ開始ストリーム completed");
            });
    }
}
