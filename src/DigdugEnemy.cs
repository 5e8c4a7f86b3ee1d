/*
 * Adds two behaviours to the base enemy: a special move that travels straight to where the target
 * stood, and a fire attack. SpecialMoveStart makes the body kinematic and a trigger, switches to
 * the special-move layer and moves each frame. Completion calls SpecialMoveEnd(true), which
 * restores physics and grants safety time. FireStart cancels any running special move and starts
 * the fire animation. Fire spawns a pooled fire object and calls FireEnd one second later, and
 * FireEnd raises OnFireEnd.
 */
using System;
using System.Linq;
using UnityEngine;
using UniRx;
using UniRx.Triggers;

public class DigdugEnemy : Enemy
{
	[Tooltip("目移動時のスピード")]
	public float specialMoveSpeed;

	[Tooltip("火を吐けるか")]
	public bool canFire;

	Vector3 moveEndPos;

	bool _isSpecial;
	/// <summary>
	/// The setter mirrors the value into the Animator's Special bool.
	/// </summary>
	public bool IsSpecial
	{
		get
		{
			return _isSpecial;
		}
		private set
		{
			_isSpecial = value;
			anim.SetBool("Special", value);
		}
	}
	
	
	[HideInInspector]
	public IObservable<bool> targetOutRangeStream;	


	protected override void Start()
	{
		base.Start();
	}
	
	/// <summary>
	/// Init undoes every change the special move makes to physics and visibility, so a reused enemy
	/// starts in its normal state.
	/// </summary>
	public override void Init()
	{
		base.Init();

		IsMoving = false;
		IsSpecial = false;
		rigidbody2d.isKinematic = false;
		collider2d.isTrigger = false;
		spriteRenderer.enabled = true;
	}

	public void SpecialMoveStart()
	{
		if (IsStun || !IsAlive || !target) return;

		Debug.Log(gameObject.name + ": 目移動 Start");

		IsMoving = true;
		IsSpecial = true;

		anim.Play("SpecialMove");

		rigidbody2d.isKinematic = true;
		collider2d.isTrigger = true;

		// The destination is captured once here. Later target movement does not change it.
		moveEndPos = target.position;


		// This cancels a running safety blink and forces the sprite visible. Disposing the blink
		// skips its completion, so it cannot restore the layer over the one set next.
		if (safetyTimer != null)
		{
			spriteRenderer.enabled = true;
			safetyTimer.Dispose();
			safetyTimer = null;
		}
		gameObject.layer = Layers.EnemySpecialMove;

		// The move stops when the enemy is stunned or dead, or when it is within 0.5 units of the
		// destination. Either way its completion handler runs. Translate works in local space, so
		// the direction is pre-rotated; for the identity and 180°-about-y facings, applying the
		// rotation twice cancels out.
		specialMoveDisposable = this.UpdateAsObservable()
		.TakeWhile(_ => !IsStun && IsAlive)
		.Select(_ => moveEndPos - transform.position)
		.TakeWhile(v => v.magnitude > 0.5f)
		.Select(v => transform.rotation * v.normalized)
		.Subscribe
		(
			direction =>
			{
				// Visible for 3 frames and then hidden for 3: frames 0–2 are shown and frames 3–5
				// are hidden.
				spriteRenderer.enabled = ((Time.frameCount / 3) % 2 == 0);

				transform.Translate(direction * specialMoveSpeed * Time.deltaTime);
			},
			() =>
			{
				spriteRenderer.enabled = true;

				SpecialMoveEnd(true);
			}
		);
	}
	IDisposable specialMoveDisposable;

	/// <summary>
	/// When onComplete is true, the subscription has already finished and is not disposed again. If
	/// the enemy died, its physics are left as they are.
	/// </summary>
	public void SpecialMoveEnd(bool onComplete = false)
	{
		Debug.Log(gameObject.name + ": 目移動 End");
		
		if (!onComplete) specialMoveDisposable.Dispose();
		specialMoveDisposable = null;

		if (IsAlive)
		{
			IsMoving = false;
			IsSpecial = false;

			rigidbody2d.isKinematic = false;
			collider2d.isTrigger = false;
			
			StartSafety(2);	// 瞬間あたりやすくなるので2秒無敵
		}
	}
	
	public void FireStart()
	{
		if (!canFire) return;

		if (IsSpecial && IsMoving)	SpecialMoveEnd();

		Debug.Log("火を吹くアニメーション開始");

		IsMoving = false;
		// IsSpecial stays true but IsMoving is false, so the gizmo is hidden and the fire state is
		// not mistaken for a special move.
		IsSpecial = true;

		anim.Play("SpecialAction");

		anim.SetBool("Action", true);
	}

	public void Fire()
	{
		Debug.Log("火を吹く");

		// If the pool returns null, nothing spawns and FireEnd is not scheduled from here.
		var fire = ObjectPool.GetBufferedObject("FygarFire");
		if (fire == null) return;

		fire.transform.position = transform.position;
		fire.transform.rotation = transform.rotation;
		fire.SetActive(true);
		
		// SE
		SoundManager.PlaySe(Sound.SE_FygarFire, false);

		// 1秒後に終了
		Observable.Timer(TimeSpan.FromSeconds(1))
		.Subscribe(_ => 
		{
			FireEnd();
		})
		.AddTo(gameObject);
	}

	public void FireEnd()
	{
		Debug.Log("火を吹くアニメーション終了");

		IsSpecial = false;
		anim.SetBool("Action", false);

		OnFireEnd();
	}


	public System.Action OnFireEnd = () => {};

	
	void OnDrawGizmos()
	{
		if (IsSpecial && IsMoving)
		{
			Gizmos.DrawLine(transform.position, moveEndPos);
		}
	}
}
