/*
 * Moves an enemy forward each frame unless it is in its special move. It may start that move 0.4 s
 * after its last off-ground report, or when it is stuck; a stuck enemy that does not start it
 * turns around.
 */
using System.Linq;
using UnityEngine;
using UniRx;
using UniRx.Triggers;

[RequireComponent(typeof(DigdugEnemy))]
public class Pooka : MonoBehaviour {

	DigdugEnemy enemy;

	/// <summary>
	/// Percent chance checked against Random.Range(0, 100), so 0 disables it and 100 or more always
	/// triggers it.
	/// </summary>
	[Tooltip("目移動の発生確率")]
	public int specialMoveRate;
	
	// Use this for initialization
	void Awake () {
		enemy = GetComponent<DigdugEnemy>();
		enemy.OnInit += () => {
			enemy.TowardTarget();
		};
	}

	void Start() {
		enemy.groundStream
			.Where(ground => !enemy.IsSpecial && !ground)
			.Throttle(System.TimeSpan.FromSeconds(0.4f))
			.Where(_ => Random.Range(0, 100) < specialMoveRate)
			.Subscribe(_ => enemy.SpecialMoveStart());

		this
			.UpdateAsObservable()
			.Where(_ => !enemy.IsSpecial)
			.Subscribe(_ => enemy.MoveForward());

		Observable.Interval(System.TimeSpan.FromSeconds(0.5))
			.Select(_ => transform.position)
			.Buffer(2, 1)
			.Where(x => x.Count == 2)
			.Select(x => x[0]-x[1])
			.Select(x => x.magnitude)
			.Where(x => x < 0.1f)
			.Subscribe(_ => {
				if (Random.Range(0, 100) < specialMoveRate) {
					enemy.SpecialMoveStart();
				}
				else {
					enemy.TurnAround();
				}
			})
			.AddTo(gameObject);
	}
}
