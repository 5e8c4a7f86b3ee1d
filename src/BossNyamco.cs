/*
 * Runs a boss that walks, periodically stops, faces the player and throws one child enemy. Start
 * waits startWaitSec and then calls Init. Init starts re-aiming, per-frame movement and stall
 * turning, all paused while the shared throwing flag is set. A separate timer flips patternChange
 * every 5 seconds, and the 4-second re-aim reads it to face either toward or away from the player.
 * The throw cycle reschedules itself after each throw.
 */
using System;
using UnityEngine;
using UniRx;
using UniRx.Triggers;
using Random = UnityEngine.Random;

[RequireComponent(typeof(BossEnemy))]
public class BossNyamco : MonoBehaviour
{
	BossEnemy enemy;

	[Tooltip("登場から行動開始するまでのウェイト秒")]
	public float startWaitSec = 0f;
	
	[Tooltip("ザコ排出間隔秒の下限値")]
	public float childIntervalSecMin;

	[Tooltip("ザコ排出間隔秒の上限値")]
	public float childIntervalSecMax;

	[Tooltip("ザコを投げる強さ")]
	public float throwPower;

	[Tooltip("ザコを投げる角度")]
	public float throwAngle = 0f;

	bool throwing;

	bool patternChange;


	private void Awake()
	{
		enemy = GetComponent<BossEnemy>();
		enemy.OnInit += () =>
		{
			enemy.TowardTarget();
		};
	}

	private void Start()
	{
		Observable.Timer(TimeSpan.FromSeconds(startWaitSec))
		.Subscribe(_ =>
		{
			Init();
		})
		.AddTo(this);
	}
	
	void Init()
	{
		// The pattern flag starts false, so re-aims before the first flip face away from the
		// player.
		var patternChangeIntervalSec = 5;
		throwing = false;


		Observable.Interval(TimeSpan.FromSeconds(4))
		.Where(_ => !throwing)
		.Subscribe(_ =>
		{
			if (patternChange)
			{
				enemy.TowardTarget();
			}
			else
			{
				enemy.TowardTargetInverse();
			}
		})
		.AddTo(gameObject);
		
		enemy.UpdateAsObservable()
		.Where(_ => !throwing)
		.Subscribe(_ =>
		{
			enemy.MoveForward();
		});

		// The stall check pairs consecutive half-second positions. A move of less than 0.1 units
		// between them triggers a turn.
		Observable.Interval(TimeSpan.FromSeconds(0.5f))
		.Select(_ => transform.position)
		.Buffer(2,1)
		.Where(x => x.Count == 2)

		// 検知: 動いていない
		.Select(x => (x[0] - x[1]).magnitude)
		.Where(x => x < 0.1f)
		.Where(_ => !throwing)

		// 反転
		.Subscribe(x => 
		{
			enemy.TurnAround();
		})
		.AddTo(gameObject);

		// 向き切り替えパターン
		Observable.Interval(TimeSpan.FromSeconds(patternChangeIntervalSec))
		.Subscribe(_ => 
		{
			patternChange = !patternChange;
		})
		.AddTo(gameObject);

		StartThrowTimer();
	}

	void StartThrowTimer()
	{
		// After a random wait, each cycle stops and faces the player, throws at 2 s, and at 3 s
		// clears throwing and schedules the next cycle. One cycle therefore lasts the wait plus 3
		// s.
		Observable.Timer(TimeSpan.FromSeconds(Random.Range(childIntervalSecMin, childIntervalSecMax)))
		.Subscribe(_ =>
		{
			throwing = true;
			enemy.Idle();
			enemy.TowardTarget();

			Observable.Timer(TimeSpan.FromSeconds(2))
			.Subscribe(__ => 
			{
				CreateChild();
			})
			.AddTo(gameObject);

			Observable.Timer(TimeSpan.FromSeconds(3))
			.Subscribe(__ => 
			{
				throwing = false;

				StartThrowTimer();
			})
			.AddTo(gameObject);

		})
		.AddTo(gameObject);
	}

	void CreateChild()
	{
		var child = enemy.GetChildEnemy();
		if (child == null) return;

		child.gameObject.SetActive(true);
		child.transform.position = transform.position;
		child.Init();

		var rigidbody = child.GetComponent<Rigidbody2D>();

		// throwAngle is rotated about z and then by the boss's own rotation, so the throw follows
		// whichever way the boss faces. With throwAngle 0 the child goes straight ahead.
		var rotation = Quaternion.AngleAxis(throwAngle, Vector3.forward);
		var direction = transform.rotation * rotation * Vector3.right;

		rigidbody.AddForce(direction * throwPower, ForceMode2D.Impulse);
	}
}
