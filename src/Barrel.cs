/*
 * A barrel stays still until the player touches it, then rolls away from the player and explodes
 * after lifeSec seconds or on its first enemy contact. When it hangs from a balloon, rolling
 * starts either when the player hits the barrel, which detaches the balloon, or when the balloon
 * breaks. While rolling it reverses when it stalls and is destroyed on reaching the Hell layer.
 */
using UnityEngine;
using UniRx;
using UniRx.Triggers;
using System;

//タル. プレイヤーに接触された時も反応する
public class Barrel : MonoBehaviour
{
	public float speed;

	[Tooltip("爆発までの時間")]
	public float lifeSec;

	/// <summary>
	/// Set only when the parent carries BalloonBody, in which case the grandparent is expected to
	/// hold the Balloon.
	/// </summary>
	private Balloon balloon;

	void Start ()
	{
		var rb = GetComponent<Rigidbody2D>();
		var collider = GetComponent<Collider2D>();

		IObservable<Collider2D> stream;

		// The barrel must have a parent, because transform.parent is read without a check.
		if(transform.parent.GetComponent<BalloonBody>() != null){
			balloon = transform.parent.parent.GetComponent<Balloon>();
		}

		if(balloon){
			// 風船が破裂するとトリガー
			// プレイヤーのColliderを返す
			Subject<Collider2D> breakBalloon = new Subject<Collider2D>();
			// The Subject turns the balloon's onBreak callback into a stream. It emits the
			// player's collider so that a break passes the same Player filter and direction check
			// as a touch.
			balloon.onBreak += () => 
			{
				breakBalloon.OnNext(GameManager.instance.player.GetComponent<Collider2D>());
			};

			stream = Observable.Merge (

				// プレイヤーが風船を攻撃した場合 転がり始める
				this
				.OnCollisionEnter2DAsObservable()
				.Select(col => col.collider)
				.Where(col => col.gameObject.tag == "Player")
				.Do(_ =>
					{
						balloon.Detach();
					}),

				//風船の制限時間がすぎたら転がり始める
				breakBalloon);
		} else {
			// Without a balloon, the barrel starts on a trigger touch, since its collider stays a
			// trigger until rolling begins.
			stream = this.OnTriggerEnter2DAsObservable();
		}

		// 最初は回転しない
		// 途中からプレイヤに触れると回転を開始する
		stream
		.Where(col => col.gameObject.tag == "Player")
		.Take(1)
		.Subscribe(col =>
		{
			// Rolls away from the toucher: a player at x=2 and a barrel at x=5 gives right, and
			// equal x gives left.
			bool directionRight = col.transform.position.x < transform.position.x;
			Debug.Log("タル 移動開始 " + (directionRight? "Right":"Left"));

			// Turning the body non-kinematic and solid lets physics act, so enemy contact can now
			// arrive as a collision as well as a trigger.
			rb.isKinematic = false;
			collider.isTrigger = false;

			gameObject.layer = Layers.BarrelRolling;

			GetComponent<Animator>().SetTrigger("Move");

			// 落下地点にぶつかったら死ぬ
			this
			.OnTriggerEnter2DAsObservable()
			.Where(col2 => (col2.gameObject.layer == Layers.Hell))
			.Subscribe(_ => 
			{
				Destroy(gameObject);
			});

			// 一定時間後または敵に接触すると爆発
			var enemyHit = this
			.OnTriggerEnter2DAsObservable()
			.Where(col2 => (col2.gameObject.tag == "Enemy"))
			.AsUnitObservable();

			// Take(1) lets only the first of an enemy collision, an enemy trigger or the timer
			// trigger the explosion.
			Observable
			.Merge(
				this
				.OnCollisionEnter2DAsObservable()
				.Where(col2 => (col2.gameObject.tag == "Enemy"))
				.AsUnitObservable(),
				enemyHit,
				Observable.Timer(TimeSpan.FromSeconds(lifeSec)).AsUnitObservable())
			.Take(1)
			.Subscribe(_ =>
				{
					Debug.Log("タル 爆発");
					var exp = ObjectPool.GetRingBufferedObject("Explode");
					exp.transform.position = transform.position;
					exp.SetActive(true);

					Destroy(gameObject);
				})
			.AddTo(gameObject);

				
			// 壁に接触したら反転 (0.1秒間ほとんど移動していなければ接触とみなす)
			Observable
			.Interval(TimeSpan.FromSeconds(0.1f))
			.Select(_ => transform.position)
			.Buffer(2, 1)
			.Where(x => x.Count == 2)
			.Select(x => (x[0] - x[1]).magnitude)
			.Where(x => x < 0.1f)
			.Subscribe(x =>
			{
				// Positions are sampled every 0.1 s and Buffer(2,1) pairs consecutive samples. A
				// move from (3,0) to (3.05,0) is under 0.1 units, counts as a wall and flips the
				// direction, and a barrel that stays stuck keeps flipping every 0.1 s.
				directionRight = !directionRight;
			})
			.AddTo(gameObject);

			this
			.UpdateAsObservable()
			.Subscribe(_ => 
			{ 
				// Reads the captured directionRight local that the stall check flips, moving speed
				// units per second.
				transform.Translate((directionRight? Vector3.right : Vector3.left) * speed * Time.deltaTime);
			});
			
		});
		
	}
}
