/*
 * Provides the shared enemy behaviour: a cached ground check, facing and forward movement, and the
 * damage, banish, stun and safety states with their callbacks. Start builds the grounded stream
 * and the Hell trigger. Init runs on the first Update and can also be called directly; it caches
 * components, resets state and raises OnInit. The states differ mainly in the physics layer they
 * set: Enemy or EnemyForce, EnemySafety, EnemyStun or Dead. Disable either deactivates the object
 * and hands it to the stage to respawn, or destroys it.
 */
using System;
using UnityEngine;
using UniRx;
using UniRx.Triggers;

public class Enemy : MonoBehaviour
{
	[HideInInspector] public Transform target;

	public EnemyProperty prop;
	
	[Tooltip("地上での移動速度")]
	public float moveSpeed;

	[Tooltip("空中での移動速度")]
	public float jumpSpeed;

	[Tooltip("ステージのスピード倍率がかかるかどうか")]
	public bool enableStageSpeedRate = false;

	[Tooltip("ドアウェーブで倒せるか")]
	public bool doorWaveDamage = true;

	[Tooltip("ドアウェーブで連れ去られるか")]
	public bool doorWaveSnatch = true;

	[Tooltip("ドアにより気絶するか")]
	public bool doorStun;

	[Tooltip("気絶からの復帰秒数")]
	public float stunRecoverSec;

	[Tooltip("リスポーンするか")]
	public bool respawnable;

	[Tooltip("空中でもプレイヤーに当たるか")]
	public bool forceAttack;
	
	[Tooltip("スコア2倍効果を持つか")]
	public bool scoreTwiceEffect;


	protected Animator anim;
	protected SpriteRenderer spriteRenderer;
	protected Rigidbody2D rigidbody2d;
	protected new Collider2D collider2d;
	
	Transform foot;

	bool checkedGroundInFrame;

	bool _isGrounded;
	/// <summary>
	/// The first read in each frame runs OverlapPoint at the Foot child, and later reads reuse that
	/// result. LateUpdate clears the flag so the next frame checks again. foot must already be
	/// found by Start.
	/// </summary>
	public bool IsGrounded
	{
		get
		{
			if (!checkedGroundInFrame)
			{
				_isGrounded = Physics2D.OverlapPoint(foot.position, Layers.GroundMask);
				checkedGroundInFrame = true;
			}
			return _isGrounded;
		}
	}

	public bool IsAlive{ get; protected set; }

	public bool IsStun{ get; protected set; }

	bool _isMoving;
	/// <summary>
	/// The setter keeps the Animator's IsMoving bool in step with movement.
	/// </summary>
	public bool IsMoving
	{
		get
		{
			return _isMoving;
		}
		protected set
		{
			_isMoving = value;
			anim.SetBool("IsMoving", value);
		}
	}

	public IObservable<bool> groundStream;

	protected IDisposable safetyTimer;


	protected virtual void Start()
	{
		foot = transform.Find("Foot");

		// DistinctUntilChanged makes the Animator see only landings and take-offs, not a value on
		// every frame.
		groundStream = this.UpdateAsObservable()
		.Select(_ => IsGrounded)
		.DistinctUntilChanged();

		groundStream.Subscribe(b =>
		{
			anim.SetBool("IsGrounded", b);
		});

		// HellTriggerに接触
		this.OnTriggerEnter2DAsObservable()
		.Where(col => col.gameObject.layer == Layers.Hell)
		.Subscribe(_ => 
		{
			Banish();
		});
	}

	bool initialized;

	/// <summary>
	/// Init is deferred to the first Update. Explicit calls, such as a boss spawning a child, run
	/// it again.
	/// </summary>
	void Update()
	{
		if (!initialized)
		{
			Init();
			initialized = true;
		}
	}
	
	public virtual void Init()
	{
		Debug.Log("Enemy Init()");

		anim = GetComponent<Animator>();
		rigidbody2d = GetComponent<Rigidbody2D>();
		collider2d = GetComponent<Collider2D>();
		spriteRenderer = GetComponent<SpriteRenderer>();

		IsAlive = true;
		IsStun = false;
		anim.speed = 1;
		rigidbody2d.isKinematic = false;
		gameObject.layer = !forceAttack ? Layers.Enemy : Layers.EnemyForce;
		
		target = GameManager.instance.player.transform;

		// The multiplication is applied to the stored value, so every Init call scales it again.
		// For example, rate 1.5 turns 2 into 3, and a second Init turns it into 4.5.
		if (enableStageSpeedRate)
		{
			moveSpeed *= GameManager.instance.currentStage.enemySpeedRate;
		}
		
		Idle();

		OnInit();
	}
	public System.Action OnInit = () => {};

	public System.Func<bool> OnDoorTouch = () => false;


	/// <summary>
	/// Switches to the EnemySafety layer and toggles the sprite every 50 ms for the given seconds,
	/// so time 2 gives about 40 toggles. Completion then shows the sprite, restores the normal
	/// layer and clears safetyTimer. The stored handle lets subclasses cancel the blink early.
	/// </summary>
	public void StartSafety(float time)
	{
		gameObject.layer = Layers.EnemySafety;
		
		safetyTimer = Observable.Interval(TimeSpan.FromMilliseconds(50))
		.TakeUntil(Observable.Timer(TimeSpan.FromSeconds(time)))
		.Subscribe
		(
			_ =>
			{
				spriteRenderer.enabled = !spriteRenderer.enabled;
			},
			() =>
			{
				spriteRenderer.enabled = true;

				gameObject.layer = !forceAttack ? Layers.Enemy : Layers.EnemyForce;
				safetyTimer = null;
			}
		)
		.AddTo(this);
	}
	
	

	void LateUpdate()
	{
		checkedGroundInFrame = false;
	}
	
	
	public void Idle()
	{
		IsMoving = false;
	}

	// プレイヤーの方向を見る
	public void TowardTarget()
	{
		if (IsStun || !IsAlive) return;

		Debug.Log(gameObject.name + " TowardTarget()");

		// With no target, the else branch is taken.
		if (target && target.position.x > transform.position.x)
		{
			transform.localRotation = new Quaternion(0, 0, 0, 0);

		}
		else
		{
			transform.localRotation = new Quaternion(0, 180, 0, 0);
		}
	}

	/// プレイヤーの方向と逆を見る
	public void TowardTargetInverse()
	{
		if (IsStun || !IsAlive) return;

		Debug.Log(gameObject.name + " TowardTargetInverse()");

		if (target && target.position.x > transform.position.x)
		{
			transform.localRotation = new Quaternion(0, 180, 0, 0);

		}
		else
		{
			transform.localRotation = new Quaternion(0, 0, 0, 0);
		}
	}

	/// <summary>
	/// Pre-multiplying by 180° about y reverses the current facing whatever it was.
	/// </summary>
	public void TurnAround()
	{
		if (IsStun || !IsAlive) return;

		Debug.Log(gameObject.name + " TurnAround()");

		var rotation = Quaternion.AngleAxis(180, Vector3.up);
		var newRotation = rotation * transform.localRotation;
		transform.localRotation = newRotation;
	}

	// 前に移動
	public void MoveForward()
	{
		// Translate is in local space, so the positive x step follows the current facing.
		if (IsStun || !IsAlive) return;

		IsMoving = true;

		// 地面にいる時はMoveSpeed、空中にいるときはJumpSpeed
		transform.Translate((IsGrounded ? moveSpeed : jumpSpeed) * Time.deltaTime, 0, 0);
	}

	
	/// <summary>
	/// A second call after death does nothing. Dying moves the enemy to the Dead layer, makes the
	/// body kinematic, scores 100 and freezes the animation. With blinkOut, 10 toggles at 0.1 s
	/// (one second) end in Disable. Without it, the enemy stays until something else disables it.
	/// </summary>
	public virtual void Damage(bool blinkOut = true)
	{
		// 既に死亡している場合はスキップ
		if(!IsAlive) return;

		Debug.Log("敵 ダメージ " + gameObject.name);

		IsAlive = false;
		
		gameObject.layer = Layers.Dead;

		rigidbody2d.isKinematic = true;

		Scorer.instance.AddScoreByEnemy(100, this);
		
		anim.speed = 0;

		if (blinkOut)
		{
			// 点滅
			Observable.Interval(TimeSpan.FromSeconds(0.1f))
			.Take(10)
			.Subscribe(
				_ =>
				{
					spriteRenderer.enabled = !spriteRenderer.enabled;
				},
				() =>
				{
					Disable();
				}
			)
			.AddTo(gameObject);
			
		}
	}
	
	/// <summary>
	/// Like Damage but with no score and no blink, and it disables at once.
	/// </summary>
	protected virtual void Banish()
	{
		// 既に死亡している場合はスキップ
		if(!IsAlive) return;

		Debug.Log("敵 Hellで消滅 " + gameObject.name);

		IsAlive = false;
		
		gameObject.layer = Layers.Dead;

		rigidbody2d.isKinematic = true;
		
		anim.speed = 0;

		Disable();
	}

	/// <summary>
	/// The activeInHierarchy check stops a second call from repeating the callback or the respawn
	/// request. OnDisable fires before deactivation or destruction.
	/// </summary>
	public void Disable()
	{
		if (!gameObject.activeInHierarchy) return;

		OnDisable(this);
		
		if (respawnable)
		{
			gameObject.SetActive(false);
			GameManager.instance.currentStage.RespawnEnemy(this);
		}
		else
		{
			Destroy(gameObject);
		}
	}
	public System.Action<Enemy> OnDisable = (Enemy enemy) => {};

	
	/// <summary>
	/// Has no effect unless doorStun is set, the enemy is alive and it is not already stunned. The
	/// knockback impulse is applied while the body is still dynamic. The blink lasts
	/// stunRecoverSec. Recovery restores the layer only if the enemy is still alive, so the Dead
	/// layer set by a death during the stun is kept.
	/// </summary>
	public virtual void Stun(Vector3 knockback)
	{
		if (!doorStun) return;

		if(!IsAlive) return;

		if(IsStun) return;

		Debug.Log("敵 気絶 " + gameObject.name);

		rigidbody2d.AddForce(knockback, ForceMode2D.Impulse);

		gameObject.layer = Layers.EnemyStun;

		IsStun = true;
		anim.SetBool("IsStun", IsStun);
		
		Scorer.instance.AddScore(50);

		// 点滅
		Observable.Interval(TimeSpan.FromSeconds(0.1f))
		.TakeUntil(Observable.Timer(TimeSpan.FromSeconds(stunRecoverSec)))
		.Subscribe
		(
			_ =>
			{
				spriteRenderer.enabled = !spriteRenderer.enabled;
			},
			() =>
			{
				spriteRenderer.enabled = true;

				if (IsAlive)
				{
					gameObject.layer = !forceAttack ? Layers.Enemy : Layers.EnemyForce;
					
					IsStun = false;
					anim.SetBool("IsStun", IsStun);
				}
			}
		)
		.AddTo(this);
	}
}
