/*
 * Runs a boss that walks toward the player, turns around when it stalls, and repeatedly jumps,
 * hovers and launches five child enemies. Start waits startWaitSec and then calls Init. Init sets
 * up a re-aim every four seconds, a forward move on every frame and a stall detector, and then
 * starts the jump cycle. All three behaviours skip their work while the jumping flag is set. Each
 * jump round ends by scheduling the next, so the cycle repeats for as long as the object lives.
 */
using System;
using UnityEngine;
using UniRx;
using UniRx.Triggers;
using Random = UnityEngine.Random;

[RequireComponent(typeof(BossEnemy))]
public class BossGhostRed : MonoBehaviour
{
	BossEnemy enemy;

	[Tooltip("登場から行動開始するまでのウェイト秒")]
	public float startWaitSec = 0f;
	
	[Tooltip("ジャンプ間隔秒の下限値")]
	public float jumpIntervalSecMin;

	[Tooltip("ジャンプ間隔秒の上限値")]
	public float jumpIntervalSecMax;

	bool jumping;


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
		jumping = false;


		// Re-aims at the player every 4 seconds, but not during a jump, so the boss keeps its
		// facing mid-air.
		Observable.Interval(TimeSpan.FromSeconds(4))
		.Where(_ => !jumping)
		.Subscribe(_ =>
		{
			enemy.TowardTarget();
		})
		.AddTo(gameObject);
		
		enemy.UpdateAsObservable()
		.Where(_ => !jumping)
		.Subscribe(_ =>
		{
			enemy.MoveForward();
		});

		// Samples the position every 0.5 s and pairs each sample with the previous one. For
		// example, samples at x=2.00 and x=2.05 differ by 0.05, which is below 0.1, so the boss is
		// treated as blocked and turns around.
		Observable.Interval(TimeSpan.FromSeconds(0.5f))
		.Select(_ => transform.position)
		.Buffer(2,1)
		.Where(x => x.Count == 2)

		// 検知: 動いていない
		.Select(x => (x[0] - x[1]).magnitude)
		.Where(x => x < 0.1f)
		.Where(_ => !jumping)

		// 反転
		.Subscribe(x => 
		{
			enemy.TurnAround();
		})
		.AddTo(gameObject);

		StartJumpTimer();
	}

	void StartJumpTimer()
	{
		// Waits a random time between the two bounds, then runs a fixed timeline from the jump.
		// The hover starts at 0.5 s, children spawn at 2, 2.5, 3, 3.5 and 4 s, and the hover ends
		// at 2 + 0.5*4 + 2 = 6 s, when movement resumes and the next wait is drawn.
		Observable.Timer(TimeSpan.FromSeconds(Random.Range(jumpIntervalSecMin, jumpIntervalSecMax)))
		.Subscribe(_ =>
		{
			jumping = true;
			enemy.Idle();

			enemy.Jump(6f);

			Observable.Timer(TimeSpan.FromSeconds(0.5f))
			.Subscribe(__ => 
			{
				enemy.HoverStart();
			})
			.AddTo(gameObject);

			var waitSec = 0.5f;

			Observable.Timer(TimeSpan.FromSeconds(2 + waitSec * 0))
			.Subscribe(__ => 
			{
				CreateChild(170);
			})
			.AddTo(gameObject);

			Observable.Timer(TimeSpan.FromSeconds(2 + waitSec * 1))
			.Subscribe(__ => 
			{
				CreateChild(-10);
			})
			.AddTo(gameObject);
			
			Observable.Timer(TimeSpan.FromSeconds(2 + waitSec * 2))
			.Subscribe(__ => 
			{
				CreateChild(170);
			})
			.AddTo(gameObject);

			Observable.Timer(TimeSpan.FromSeconds(2 + waitSec * 3))
			.Subscribe(__ => 
			{
				CreateChild(-10);
			})
			.AddTo(gameObject);
			
			Observable.Timer(TimeSpan.FromSeconds(2 + waitSec * 4))
			.Subscribe(__ => 
			{
				CreateChild(170);
			})
			.AddTo(gameObject);
			
			Observable.Timer(TimeSpan.FromSeconds(2 + waitSec * 4 + 2))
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

	/// <summary>
	/// The child's launch angle is measured from world +x about z and ignores the boss's facing.
	/// 170 sends it left and slightly up, and -10 sends it right and slightly down.
	/// </summary>
	void CreateChild(float angle)
	{
		var child = enemy.GetChildEnemy();
		// A null child means none is available, and that spawn is skipped.
		if (child == null) return;

		child.gameObject.SetActive(true);
		child.transform.position = transform.position;
		child.Init();

		var rigidbody = child.GetComponent<Rigidbody2D>();

		var rotation = Quaternion.AngleAxis(angle, Vector3.forward);
		var direction = rotation * Vector3.right;

		var force = 3;
		rigidbody.AddForce(direction * force, ForceMode2D.Impulse);
	}
}
