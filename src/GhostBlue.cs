/*
 * Moves the ghost forward every frame and re-aims it on trampoline contact and on landing. It
 * heads for the target when farther than distance and away from it otherwise. Open doors and being
 * stuck turn it around. On landing, ThrottleFirst lets one value through per second, and Range(1,
 * 100) passes 79 of 99 values.
 */
using System.Linq;
using UniRx;
using UniRx.Triggers;
using UnityEngine;

[RequireComponent(typeof(Enemy))]
public class GhostBlue : MonoBehaviour
{
    Enemy enemy;

    [Tooltip("この距離内にプレイヤーが近づくと逃げる")]
    public float distance;

    void Awake()
    {
        enemy = GetComponent<Enemy>();
        enemy.OnInit += Toward;
    }

    void Start()
    {
        // Throttle waits until 0.15 s pass with no further trampoline contact, so a burst of
        // contacts re-aims only once.
        enemy.OnTriggerEnter2DAsObservable()
            .Where(col => col.gameObject.tag == "Trampoline")
            .Throttle(System.TimeSpan.FromSeconds(0.15))
            .Subscribe(_ => { Toward(); });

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
            .Subscribe(_ => { Toward(); });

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
                // Two samples 0.5 s apart closer than 0.1 count as stuck.
                enemy.TurnAround();
            }).AddTo(gameObject);
    }

    //状況によってプレイヤーに近づくか逃げる
    void Toward()
    {
        // Strictly farther than distance approaches. At exactly distance or closer it flees.
        if ((transform.position - enemy.target.position).magnitude > distance)
        {
            enemy.TowardTarget();
        }
        else
        {
            enemy.TowardTargetInverse();
        }
    }
}
