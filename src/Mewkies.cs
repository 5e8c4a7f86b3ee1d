/*
 * Moves the enemy forward unless a shared stop flag is set. Trampolines and time in the air may
 * set it, while landings and stuck detection clear it. Landings may also re-aim the enemy at the
 * target. At open doors, doorOpenRate percent opens them and the rest turn back.
 */
using System.Linq;
using UniRx;
using UniRx.Triggers;
using UnityEngine;

[RequireComponent(typeof(Enemy))]
public class Mewkies : MonoBehaviour
{
    Enemy enemy;

    [Tooltip("ドアを開ける確率")]
    public int doorOpenRate;

    const int trampolineIdleRate = 50;
    const int groundTowardTargetRate = 50;

    void Awake()
    {
        enemy = GetComponent<Enemy>();
        enemy.OnInit += () => { enemy.TowardTarget(); };
    }

    void Start()
    {
        // Every subscription below captures this one local. The grounded Do clears it on every
        // landing value, before ThrottleFirst can drop that value.
        bool stop = false;

        // The throttle delay is drawn once when the pipeline is built, so each instance keeps one
        // fixed delay between 0.1 and 0.2 s.
        enemy.OnTriggerEnter2DAsObservable()
            .Where(col => col.gameObject.tag == "Trampoline")
            .Throttle(System.TimeSpan.FromSeconds(UnityEngine.Random.Range(0.1f, 0.2f)))
            .Subscribe(_ =>
            {
                if (UnityEngine.Random.Range(0, 100) < trampolineIdleRate)
                {
                    stop = true;
                    enemy.Idle();
                }
                else
                {
                    stop = false;
                    enemy.TowardTarget();
                }
            });

        //開いているドアにぶつかったら確率で戻るか開ける
        enemy.OnDoorTouch = () =>
        {
            if (UnityEngine.Random.Range(0, 100) < doorOpenRate)
            {
                return true;
            }
            //ドアを開けないときは戻る
            enemy.TurnAround();
            return false;
        };

        //地上にいるとき確率でプレイヤーのほうを向く
        enemy.groundStream.Where(b => b)
            .Do(_ => { stop = false; })
            .ThrottleFirst(System.TimeSpan.FromSeconds(1))
            .Where(_ => UnityEngine.Random.Range(0, 100) < groundTowardTargetRate)
            .Subscribe(_ =>
            {
                enemy.TowardTarget();
            });

        //空中にいるとき確率で停止する
        enemy.groundStream.Where(b => !b)
            .Throttle(System.TimeSpan.FromSeconds(UnityEngine.Random.Range(0.1f, 0.3f)))
            .Where(_ => UnityEngine.Random.Range(0, 100) < 50)
            .Subscribe(_ =>
            {
                // This delay is also drawn once per instance. After that quiet time in the air,
                // the enemy halts with a 50 percent chance.
                stop = true;
                enemy.Idle();
            });

        //移動
        enemy.UpdateAsObservable()
            .Where(_ => !stop)
            .Subscribe(_ =>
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
                enemy.TurnAround();
                // Clearing stop here means a halted enemy resumes once two samples 0.5 s apart
                // differ by under 0.1.
                stop = false;
            }).AddTo(gameObject);
    }
}
