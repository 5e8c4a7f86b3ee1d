/*
 * Drives an enemy that waits startWaitSec, then walks forward every frame and turns around when it
 * gets stuck. On landing or touching a trampoline it chooses a direction relative to its target. A
 * timer flips which rule that choice uses every five seconds.
 */
using System.Linq;
using UnityEngine;
using UniRx;
using UniRx.Triggers;

[RequireComponent(typeof(Enemy))]
public class Nyamco : MonoBehaviour {

	Enemy enemy;

	[Tooltip("この距離内にプレイヤーが近づくと逃げる")]
	public float distance;

	[Tooltip("登場から行動開始するまでのウェイト秒")]
	public float startWaitSec;

	bool patternChange = false;

	void Awake() {
		enemy = GetComponent<Enemy>();
	}

	// Use this for initialization
	void Start () {
		int patternChangeIntervalSec = 5;
		var stop = true;

		Observable.Timer(System.TimeSpan.FromSeconds(startWaitSec))
			.Subscribe(_ => {stop = false;})
			.AddTo(gameObject);
		
		enemy
			.OnTriggerEnter2DAsObservable()
			.Where(col => col.gameObject.tag == "Trampoline")
			.Throttle(System.TimeSpan.FromSeconds(0.15f))
			.Subscribe(_ => Toward());

		enemy.OnDoorTouch = () => true;

		// Random.Range with ints excludes the upper bound, so 79 of the 99 possible values pass
		// and most landings trigger a decision.
		enemy.groundStream
			.Where(b => b == true)
			.Where(_ => Random.Range(1, 100) < 80)
			.Subscribe(_ => Toward());

		enemy
			.UpdateAsObservable()
			.Where(_ => !stop)
			.Subscribe(_ => enemy.MoveForward());

		// Pairs positions sampled 0.5 s apart, and a move of under 0.1 units between them counts
		// as stuck.
		Observable.Interval(System.TimeSpan.FromSeconds(0.5))
			.Where(_ => !stop)
			.Select(_ => transform.position)
			.Buffer(2, 1)
			.Where(x => x.Count == 2)
			.Select(x => x[0]-x[1])
			.Select(x => x.magnitude)
			.Where(x => x < 0.1f)
			.Subscribe(x => enemy.TurnAround())
			.AddTo(gameObject);

		Observable.Timer(System.TimeSpan.FromSeconds(startWaitSec), System.TimeSpan.FromSeconds(patternChangeIntervalSec))
			.Subscribe(_ => patternChange = !patternChange)
			.AddTo(gameObject);
	}
	
	void Toward() {
		// Flees only while patternChange is false and the target is within distance; otherwise it
		// heads toward the target.
		if(patternChange || (transform.position - enemy.target.position).magnitude > distance) {
			enemy.TowardTarget();
		}
		else {
			enemy.TowardTargetInverse();
		}
	}
}
