/*
 * Drives an ordinary enemy: it faces its target on init and walks forward every frame. It faces
 * the target again after touching a trampoline (throttled to 0.15 s), and when groundStream emits
 * true, at most once a second, if a roll of 1 to 99 is under 80.
 */
using UnityEngine;
using UniRx;
using UniRx.Triggers;
using System;
using UniLinq;

[RequireComponent(typeof(Enemy))]
public class Ancestors : MonoBehaviour
{
    Enemy enemy;

    void Awake()
    {
        enemy = GetComponent<Enemy>();
        enemy.OnInit += () => {
            enemy.TowardTarget();
        };
    }

	void Start ()
    {
        enemy.OnTriggerEnter2DAsObservable()
            .Where(col => col.gameObject.tag == "Trampoline")
            .Throttle(TimeSpan.FromSeconds(0.15f))
            .Subscribe(_ =>
            {
                enemy.TowardTarget();
            });

        enemy.OnDoorTouch = () => true;

        enemy.groundStream
            .Where(b => b)
            .ThrottleFirst(TimeSpan.FromSeconds(1))
            .Where(_ => UnityEngine.Random.Range(1, 100) < 80)
            .Subscribe(_ => enemy.TowardTarget());

        enemy.UpdateAsObservable()
            .Subscribe(_ => enemy.MoveForward());

        // Buffer(2, 1) pairs each half-second position with the previous one, and the first
        // single-element window is dropped. A pair less than 0.1 units apart counts as stuck and
        // turns the enemy around.
        Observable.Interval(TimeSpan.FromSeconds(0.5d))
            .Select(_ => transform.position)
            .Buffer(2, 1)
            .Where(x => x.Count == 2)
            .Select(x => (x[0] - x[1]).magnitude)
            .Where(x => x < 0.1f)
            .Subscribe(x => enemy.TurnAround())
            .AddTo(gameObject);
	}
}
