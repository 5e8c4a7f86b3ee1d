/*
 * Controls a boss: after startWaitSec it walks forward each frame, faces the target every 4
 * seconds and turns around when it barely moved in half a second, all suppressed while jumping is
 * set. A self-rescheduling jump timer waits a random time between the min and max, then jumps,
 * hovers from 0.5 s, spawns a pooled child at 2 s, and at 3 s ends the hover and schedules the
 * next jump.
 */
using UnityEngine;
using UniRx;
using UniRx.Triggers;
using System;
using UniLinq;

[RequireComponent(typeof(BossEnemy))]
public class BossAncestors : MonoBehaviour
{
    BossEnemy enemy;
    [Tooltip("登場から行動開始するまでのウェイト秒")]
    public float startWaitSec;
    [Tooltip("ジャンプ間隔秒の下限値")]
    public float jumpIntervalSecMin;
    [Tooltip("ジャンプ間隔秒の上限値")]
    public float jumpIntervalSecMax;

    /// <summary>
    /// Stays set from the jump until HoverEnd at 3 s; the walk, face and turn streams all check it,
    /// so the boss neither moves nor turns while airborne.
    /// </summary>
    bool jumping;

    void Awake()
    {
        enemy = GetComponent<BossEnemy>();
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
        jumping = false;

        /// 一定間隔でプレイヤーの方を見る
        Observable.Interval(TimeSpan.FromSeconds(4f))
            .Where(_ => !jumping)
            .Subscribe(_ => enemy.TowardTarget())
            .AddTo(gameObject);

        /// 絶えず前に進む
        enemy.UpdateAsObservable()
            .Where(_ => !jumping)
            .Subscribe(_ => enemy.MoveForward());

        /// ターン条件を満たすと反転
        Observable.Interval(TimeSpan.FromSeconds(0.5d))
            .Select(_ => transform.position)
            .Buffer(2, 1)
            .Where(x => x.Count == 2)
            .Select(x => (x[0] - x[1]).magnitude)
            .Where(x => x < 0.1f)
            .Where(_ => !jumping)
            .Subscribe(x => enemy.TurnAround())
            .AddTo(gameObject);

        /// ジャンプタイマー開始
        StartJumpTimer();
    }

    void StartJumpTimer()
    {
        // The float overload of Random.Range includes both ends, e.g. min 3 and max 6 gives a wait
        // anywhere from 3 to 6 seconds.
        var waitSec = UnityEngine.Random.Range(jumpIntervalSecMin, jumpIntervalSecMax);

        Observable.Timer(TimeSpan.FromSeconds(waitSec))
            .Subscribe(_ =>
            {
                /// ジャンプする
                jumping = true;
                enemy.Idle();
                enemy.Jump(6f);

                Observable.Timer(TimeSpan.FromSeconds(0.5f))
                    .Subscribe(__ => enemy.HoverStart())
                    .AddTo(gameObject);

                Observable.Timer(TimeSpan.FromSeconds(2f))
                    .Subscribe(__ => CreateChild())
                    .AddTo(gameObject);

                Observable.Timer(TimeSpan.FromSeconds(3f))
                    .Subscribe(__ =>
                    {
                        enemy.HoverEnd();
                        jumping = false;
                        StartJumpTimer();
                    })
                    .AddTo(gameObject);
            })
            .AddTo(gameObject);
    }

    void CreateChild()
    {
        var child = enemy.GetChildEnemy();
        // GetChildEnemy returns null when the boss is dead or when no pooled child is free, and
        // then no child appears for this jump.
        if (child == null) return;

        // 一時的に生存状態にする
        child.gameObject.SetActive(true);
        child.transform.position = transform.position;
        child.Init();
    }
}
