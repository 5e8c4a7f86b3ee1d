/*
 * Runs the fire-breathing boss through BossDigdugEnemy. After startWaitSec it walks, faces the
 * target every 4 seconds and turns when stuck, all paused during a special action, and starts two
 * random, self-rescheduling timers. The special-move timer retries while firing or stunned and is
 * otherwise restarted only by OnSpecialMoveEnd; the fire timer sets firing, cancels any special
 * move, faces the target and calls FireStart, and OnFireEnd restarts it. OnFire spawns three
 * pooled flames at 0° and ±45° and plays the fire sound three times, 150 ms apart.
 */
using UnityEngine;
using UnityEngine.UI;
using UniRx;
using UniRx.Triggers;
using System.Linq;
using System;

[RequireComponent(typeof(BossDigdugEnemy))]
public class BossFygar : MonoBehaviour
{
    BossDigdugEnemy enemy;
    [Tooltip("登場から行動開始するまでのウェイト秒")]
    public float startWaitSec;
    [Tooltip("炎を吐く間隔秒の下限値")]
    public float fireIntervalSecMin;
    [Tooltip("炎を吐く間隔秒の上限値")]
    public float fireIntervalSecMax;
    [Tooltip("目移動する間隔秒の下限値")]
    public float specialMoveIntervalSecMin;
    [Tooltip("目移動する間隔秒の上限値")]
    public float specialMoveIntervalSecMax;

    bool firing;
    bool specialMoving;

    void Awake()
    {
        enemy = GetComponent<BossDigdugEnemy>();
        enemy.OnInit += () => {
            enemy.TowardTarget();
        };
    }

    void Start()
    {
        // 登場したら、急降下のDigdugと同じパラメータで開始する
        Observable.Timer(TimeSpan.FromSeconds(startWaitSec))
            .Subscribe(_ => Init())
            .AddTo(this);
    }

    void Init()
    {
        firing = false;

        /// 一定間隔でプレイヤーの方を見る
        Observable.Interval(TimeSpan.FromSeconds(4f))
            .Where(_ => !enemy.IsSpecial)
            .Subscribe(_ => enemy.TowardTarget())
            .AddTo(gameObject);

        /// 絶えず前に進む
        enemy.UpdateAsObservable()
            .Where(_ => !enemy.IsSpecial)
            .Subscribe(_ => enemy.MoveForward());

        /// ターン条件を満たすと反転
        Observable.Interval(TimeSpan.FromSeconds(0.5d))
            .Select(_ => transform.position)
            .Buffer(2, 1)
            .Where(x => x.Count == 2)
            .Select(x => (x[0] - x[1]).magnitude)
            .Where(x => x < 0.1f)
            .Where(_ => !enemy.IsSpecial)
            .Subscribe(x => enemy.TurnAround())
            .AddTo(gameObject);

        // Every finished special move schedules the next one from here; a boss that dies mid-move
        // never raises this event, so the chain stops.
        enemy.OnSpecialMoveEnd = () => StartSpecialMoveTimer();
        enemy.OnFire = () =>
        {
            {
                GameObject obj;

                obj = ObjectPool.GetBufferedObject("BossFygarFire");
                // With no flame left in the pool the whole handler returns, so the remaining
                // flames and the sounds are skipped too.
                if (obj == null) { return; }
                obj.transform.position = transform.position;
                obj.transform.rotation = transform.rotation;
                obj.SetActive(true);
            }
            {
                // The side flames use the boss's rotation turned 45° either way about the z axis.
                var rotate = Quaternion.AngleAxis(45f, Vector3.forward) * transform.rotation;
                var obj = ObjectPool.GetBufferedObject("BossFygarFire");
                if (obj == null) { return; }
                obj.transform.position = transform.position;
                obj.transform.rotation = rotate;
                obj.SetActive(true);
            }
            {
                var rotate = Quaternion.AngleAxis(-45f, Vector3.forward) * transform.rotation;
                var obj = ObjectPool.GetBufferedObject("BossFygarFire");
                if (obj == null) { return; }
                obj.transform.position = transform.position;
                obj.transform.rotation = rotate;
                obj.SetActive(true);
            }

            // 0.15秒毎に炎を吐く音を3回鳴らす
            SoundManager.PlaySe(Sound.SE_FygarFire);
            Observable.Timer(TimeSpan.FromMilliseconds(150d))
                .Subscribe(_ => SoundManager.PlaySe(Sound.SE_FygarFire))
                .AddTo(this);
            Observable.Timer(TimeSpan.FromMilliseconds(150d * 2))
                .Subscribe(_ => SoundManager.PlaySe(Sound.SE_FygarFire))
                .AddTo(this);
        };
        enemy.OnFireEnd = () =>
        {
            firing = false;
            StartFireTimer();
        };

        // 目移動のタイマーを起動開始
        StartSpecialMoveTimer();
        StartFireTimer();
    }

    /// <summary>
    /// 一定秒数が経過すると目移動を開始する
    /// </summary>
    void StartSpecialMoveTimer()
    {
        var waitSec = UnityEngine.Random.Range(specialMoveIntervalSecMin, specialMoveIntervalSecMax);

        Observable.Timer(TimeSpan.FromSeconds(waitSec))
            .Subscribe(_ =>
            {
                // 火を吹くタイマーが継続してるか気絶中ならリキャストに回す
                if (firing || enemy.IsStun) {
                    StartSpecialMoveTimer();
                }
                else {
                    enemy.SpecialMoveStart();
                }
            })
            .AddTo(gameObject);
    }

    /// <summary>
    /// 一定秒数が経過すると炎を吐く
    /// </summary>
    void StartFireTimer()
    {
        var waitSec = UnityEngine.Random.Range(fireIntervalSecMin, fireIntervalSecMax);

        Observable.Timer(TimeSpan.FromSeconds(waitSec))
            .Subscribe(_ =>
            {
                // firing stays set until OnFireEnd clears it, so special moves wait through the
                // whole fire sequence.
                firing = true;
                // intervalSec becomes 1 when a special move is cut short and stays 0 otherwise,
                // delaying FireStart by that many seconds after Idle and TowardTarget.
                var intervalSec = 0;

                // 目移動中なら止めて振り向かせてから火を吹く
                if (enemy.IsSpecial && enemy.IsMoving) {
                    enemy.SpecialMoveEnd();
                    intervalSec = 1;
                }

                enemy.Idle();
                enemy.TowardTarget();

                Observable.Timer(TimeSpan.FromSeconds(intervalSec))
                    .Subscribe(__ => enemy.FireStart())
                    .AddTo(gameObject);
            })
            .AddTo(gameObject);
    }
}
