/*
 * A door that the player, and on Normal doors some enemies, open by entering its front or back
 * trigger. Opening swaps the solid body, front and back colliders for the center floor collider
 * and briefly enables an EnemyHit box that stuns enemies. Power and SuperPower doors also fire one
 * or three pooled DoorWave objects. The door closes after the player leaves the center twice, and
 * isOpen is the shared flag that keeps every opening trigger from acting on an open door.
 */
using UnityEngine;

using UniRx;
using UniRx.Triggers;
using System;

//ドア. プレイヤーと敵により回転軸が変わる 動く床
// FrontCollider, BackColliderは中央の回転する床(開いている間使用)に比べて大きい
// 常に 「(回転軸側Collider > 中央Collider > 前Collider(または後Collider)) かつ (回転軸側Collider > 前Collider = 中央Collider = 後Collider)」
public class Door : MonoBehaviour
{
	/// <summary>
	/// Normal doors can be opened by qualifying enemies, while the other types turn enemies around
	/// and emit waves when opened.
	/// </summary>
	public enum Type
	{
		Normal,
		Power,
		SuperPower,
	}

	[Tooltip("前からドアを開けた際の押し返し強さ")]
	public float pushBackPower;

	public Type type;

	public GameObject normalDoorPrefab;

	/// <summary>
	/// Created inactive in Awake under the door's parent, and null when no prefab is set.
	/// </summary>
	private GameObject normalDoor;

	private Animator anim;
	private bool isOpen;

	private Collider2D body, front, back, center, enemyHit;

	private void Awake()
	{
		if(normalDoorPrefab){
			normalDoor = Instantiate(normalDoorPrefab, transform.position, transform.rotation) as GameObject;
			normalDoor.transform.SetParent(transform.parent);
			normalDoor.SetActive(false);
		}
	}

	void Start ()
	{
		anim = GetComponent<Animator>();
		body = GetComponent<Collider2D>();
		front = transform.Find("Front").GetComponent<Collider2D>();
		back = transform.Find("Back").GetComponent<Collider2D>();
		center = transform.Find("Center").GetComponent<Collider2D>();
		// The children Front, Back, Center and EnemyHit are found by name and must exist, or Start
		// throws.
		center.enabled = false;

		enemyHit = transform.Find("EnemyHit").GetComponent<Collider2D>();
		enemyHit.enabled = false;

		//前から開ける
		front
		.OnTriggerEnter2DAsObservable()
		.Where(_=>!isOpen)
		.Where(col => col.gameObject.tag == "Player")
		.Subscribe(col =>
		{
			Debug.Log("ドア open Front");
			OpenDoor();

			// 後ろで開ける場合は不要
			// その時前のColliderは無効になってるし
			float time = 0.3f;
			col.GetComponent<Player>().Stun(time);
			col.GetComponent<Rigidbody2D>().AddForce(transform.rotation * Vector2.right * pushBackPower);
		});

		// 後ろから開ける
		back
		.OnTriggerEnter2DAsObservable()
		.Where(_=>!isOpen)
		.Where(col => col.gameObject.tag == "Player")
		.Subscribe(_ =>
		{
			Debug.Log("ドア open Back");
			OpenDoor();
		});

		// 敵が触れても開ける
		front
		.OnTriggerEnter2DAsObservable()
		.Merge(back.OnTriggerEnter2DAsObservable())
		.Where(_=>!isOpen)
		.Where(col => col.gameObject.tag == "Enemy")
		.Subscribe(col =>
		{
			Debug.Log("ドア 敵が接触 " + col.gameObject.name);
			var enemy = col.GetComponent<Enemy>();

			if(enemy){
				// A Normal door opens only when OnDoorTouch returns true, while Power and
				// SuperPower doors never open for enemies and turn them around instead.
				if(type == Door.Type.Normal){
					if(enemy.OnDoorTouch()){
						OpenDoor();
					}
				} else {
					enemy.TurnAround();
				}
			}
			
		});


		// プレイヤーが中央に侵入して出たと検知したらドアは閉まる
		center
		.OnTriggerExit2DAsObservable()
		.Where(_ =>isOpen)
		.Where(col => col.gameObject.tag == "Player")
		.Buffer(2) // 基本的にOnTriggerExitが複数回呼ばれる
		.Subscribe(_ =>
		{
			// Buffer(2) closes the door only on every second player exit from the center, because
			// exits are reported more than once. An odd leftover exit stays buffered and counts
			// toward the next close.
			Debug.Log("ドア close");
			isOpen = false;
			anim.SetBool("isOpen", isOpen);
			// Restores the closed collider set, the exact reverse of OpenDoor.
			body.enabled = true;
			front.enabled = true;
			back.enabled = true;
			center.enabled = false;
		});

	}

	private void OpenDoor()
	{
		isOpen = true;
		anim.SetBool("isOpen", isOpen);
		body.enabled = false;
		front.enabled = false;
		back.enabled = false;
		center.enabled = true;

		// A push of 2.5 units along the door's facing x axis is passed to each stunned enemy.
		Vector3 knockback = transform.rotation * Vector3.right * 2.5f;

		//ドアを開けた際の敵への触判定(0.2秒間)
		//反応すると一回ノックバック
		enemyHit
		.OnTriggerEnter2DAsObservable()
		.TakeUntil(Observable.Timer(TimeSpan.FromSeconds(0.2f)))
		.Where(col => col.gameObject.tag == "Enemy")
		.Select(col => col.GetComponent<Enemy>())
		.Where(enemy => enemy)
		.Subscribe(enemy =>
		{
			// Each opening adds a subscription that ends 0.2 s later, and the hit box is only
			// enabled at 0.15 s. This leaves about a 0.05 s window for stuns, and on completion
			// the box is disabled again.
			enemy.Stun(knockback);
		},
		() =>
		{	//finish
			enemyHit.enabled = false;
		});


		//ドア開けて0.15秒後に敵への触判定
		Observable
		.Timer(TimeSpan.FromSeconds(0.15f))
		.Subscribe(_ =>
		{
			enemyHit.enabled = true;
		})
		.AddTo(this);




		//ドアウェーブの出力
		var doorWave = Resources.Load("Prefabs/Gimmick/DoorWave");
		GameObject wave;

		// Normal doors emit nothing. Power fires one wave along the door's rotation, and
		// SuperPower fires three: one straight and two turned by +45 and -45 degrees about z.
		switch (type)
		{
			case Door.Type.Power:
				wave = ObjectPool.GetRingBufferedObject("DoorWave");
				wave.transform.position = transform.position;
				wave.transform.rotation = transform.rotation;
				// Init resets the pooled wave's streams and starts new ones before the wave is
				// activated.
				wave.GetComponent<DoorWave>().Init();
				wave.SetActive(true);
			break;

			case Door.Type.SuperPower:
				wave = ObjectPool.GetRingBufferedObject("DoorWave");
				wave.transform.position = transform.position;
				wave.transform.rotation = transform.rotation;
				wave.GetComponent<DoorWave>().Init();
				wave.SetActive(true);

				// Multiplying on the left applies the 45 degree turn in world space on top of the
				// door's own rotation.
				var rot =  Quaternion.AngleAxis(45, Vector3.forward) * transform.rotation;
				wave = ObjectPool.GetRingBufferedObject("DoorWave");
				wave.transform.position = transform.position;
				wave.transform.rotation = rot;
				wave.GetComponent<DoorWave>().Init();
				wave.SetActive(true);

				rot = Quaternion.AngleAxis(-45, Vector3.forward) * transform.rotation;
				wave = ObjectPool.GetRingBufferedObject("DoorWave");
				wave.transform.position = transform.position;
				wave.transform.rotation = rot;
				wave.GetComponent<DoorWave>().Init();
				wave.SetActive(true);

				break;
		}
	}


	private void ChangeToNormalDoor()
	{
		normalDoor.SetActive(true);
		Destroy(gameObject);
	}
}
