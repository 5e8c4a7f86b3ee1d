/*
 * Drives a Fygar. It walks while not in its special move and may enter that move when off the
 * ground or stuck. On a random timer it faces its target, waits to land and breathes fire.
 * prepareFire blocks new special moves from leaving one for a fire attempt until the landing wait
 * ends.
 */
using System;
using System.Linq;
using UniRx;
using UniRx.Triggers;
using UnityEngine;

[RequireComponent(typeof(DigdugEnemy))]
public class Fygar : MonoBehaviour
{
    DigdugEnemy enemy;

    bool prepareFire;

    [Tooltip("目移動の発生確率")]
    [SerializeField]
    int specialMoveRate;

    [Tooltip("炎を吐く間隔秒の下限値")]
    [SerializeField] float fireIntervalSecMin;
    [Tooltip("炎を吐く間隔秒の上限値")]
    [SerializeField] float fireIntervalSecMax;

    void Awake()
    {
        enemy = GetComponent<DigdugEnemy>();
        enemy.OnInit += () =>
        {
            enemy.TowardTarget();
        };
    }

    void Start()
    {
        // Throttle passes an off-ground value only after 0.4 s with no further ground change. With
        // specialMoveRate 30, Range(0, 100) yields 0 to 99, so 30 values in 100 trigger the move.
        prepareFire = false;

        //地上にいてはいけないときは目移動に移行
        enemy.groundStream.Where(ground => !enemy.IsSpecial && !ground)
            .Throttle(TimeSpan.FromSeconds(0.4))
            .Where(_ => UnityEngine.Random.Range(0, 100) < specialMoveRate)
            .Where(_ => !prepareFire)
            .Subscribe(_ => { enemy.SpecialMoveStart(); });

        //目移動以外のときは移動する
        this.UpdateAsObservable()
            .Where(_ => !enemy.IsSpecial)
            .Subscribe(_ => { enemy.MoveForward(); });

        //行き詰まり判定
        Observable.Interval(TimeSpan.FromSeconds(0.5))
            .Select(_ => transform.position)
            .Buffer(2, 1)
            .Where(x => x.Count == 2)
            .Select(x => (x[0] - x[1]).magnitude)
            .Where(x => x < 0.1f)
            .Where(_ => !enemy.IsSpecial)
            .Where(_ => !prepareFire)
            .Subscribe(_ =>
            {
                // Position is sampled every 0.5 s, and Buffer(2, 1) pairs each sample with the
                // previous one. A move under 0.1 between them counts as stuck and picks the
                // special move or a turn with the same chance.
                if (UnityEngine.Random.Range(0, 100) < specialMoveRate) enemy.SpecialMoveStart();
                else enemy.TurnAround();
            })
            .AddTo(this.gameObject);

        // Each finished fire restarts the timer, so fire attempts keep repeating.
        enemy.OnFireEnd = () => { StartFireTimer(); };
        StartFireTimer();
    }

    void StartFireTimer()
    {
        //一定間隔遅延させてプレイヤーのほうを向く
        Observable.Timer(TimeSpan.FromSeconds(UnityEngine.Random.Range(fireIntervalSecMin, fireIntervalSecMax)))
            .Subscribe(_ =>
            {
                enemy.TowardTarget();
                if (enemy.IsSpecial && enemy.IsMoving)
                {
                    prepareFire = true;
                    enemy.SpecialMoveEnd(false);
                }

                Debug.Log("炎を吐くのを着地まで待つ");
                // Fires on the first grounded value. If none arrives within 7 s, completion finds
                // the enemy still airborne and restarts the special move and the timer.
                enemy.groundStream
                    .Where(b => b)
                    .Take(1)
                    .TakeUntil(Observable.Timer(TimeSpan.FromSeconds(7)))
                    .Subscribe(__ => { enemy.FireStart(); },
                    () =>
                    {
                        prepareFire = false;
                        if (!enemy.IsGrounded)
                        {
                            Debug.Log("着地待ちのタイムアウト");
                            enemy.SpecialMoveStart();
                            StartFireTimer();
                        }
                    });

            }).AddTo(this.gameObject);
    }
}
