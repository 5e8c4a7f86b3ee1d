/*
 * Works like the blue ghost, but always heads for the target. It re-aims after trampoline contact
 * and, by chance, on landing. It turns around at open doors or when stuck, and moves forward every
 * frame.
 */
using System.Linq;
using UniRx;
using UniRx.Triggers;
using UnityEngine;

[RequireComponent(typeof(Enemy))]
public class GhostRed : MonoBehaviour
{
    Enemy enemy;

    void Awake()
    {
        enemy = GetComponent<Enemy>();
        enemy.OnInit += () => { enemy.TowardTarget(); };
    }

    void Start()
    {
        enemy.OnTriggerEnter2DAsObservable()
            .Where(col => col.gameObject.tag == "Trampoline")
            .Throttle(System.TimeSpan.FromSeconds(0.15))
            .Subscribe(_ =>
            {
                enemy.TowardTarget();
            });

        //開いているドアにぶつかったら戻る
        enemy.OnDoorTouch = () =>
        {
            enemy.TurnAround();
            return false;
        };

        //地上にいるとき確率でプレイヤーのほうを向く
        enemy.groundStream.Where(b => b)
            .ThrottleFirst(System.TimeSpan.FromSeconds(1))
            .Where(_ => UnityEngine.Random.Range(1, 100) < 80)
            .Subscribe(_ =>
            {
                // ThrottleFirst passes at most one grounded value per second. Range(1, 100) yields
                // 1 to 99, so 79 of 99 values re-aim.
                enemy.TowardTarget();
            });

        //移動
        enemy.UpdateAsObservable().Subscribe(_ =>
        {
            enemy.MoveForward();
        });

        //行き詰まり判定
        Observable.Interval(System.TimeSpan.FromSeconds(0.5))
            .Select(_ => transform.position)
            .Buffer(2, 1)
            .Where(x => x.Count == 2)
            .Select(x => (x[0] - x[1]).magnitude)
            .Where(x => x < 0.1f)
            .Subscribe(x =>
            {
                // Two samples 0.5 s apart closer than 0.1 count as stuck. AddTo disposes the
                // interval when the game object is destroyed.
                enemy.TurnAround();
            }).AddTo(gameObject);
    }
}
