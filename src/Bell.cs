/*
 * A bell waits until the player touches it, then plays a sound, joins the PlayerAttack layer and
 * falls at fallSpeed until it reaches the Hell layer, where it is destroyed. Once it is falling,
 * touching an enemy that takes door-wave damage calls Damage(true).
 */
using System;
using UnityEngine;
using UniRx;
using UniRx.Triggers;

//鐘。プレイヤーに接触すると落下し、
//落下中に敵に接触すると敵を倒す
public class Bell : MonoBehaviour
{
	public float fallSpeed;

	private bool isFallen;

	void Start ()
	{

		//プレイヤーに接触で鐘のレイヤー変更
		this
		.OnTriggerEnter2DAsObservable()
		.Where(col => col.gameObject.tag == "Player")
		.Subscribe(col =>
		{
			SoundManager.PlaySe(Sound.SE_Bell, false);
			isFallen = true;
			gameObject.layer = Layers.PlayerAttack;

			//地獄に接触で消滅
			var stream = this
			.OnTriggerEnter2DAsObservable()
			.Where(col2 => (col2.gameObject.layer == Layers.Hell))
			.Take(1);

			//地獄の上を通過してるとき落ちちゃうので地獄に届くまで落下
			this
			.UpdateAsObservable()
			.TakeUntil(stream)
			.Subscribe(
				_=>{
					transform.Translate(Vector3.down * fallSpeed * Time.deltaTime);
				},
				() => 
				{
					Destroy(gameObject);
				});
		});

		// isFallen keeps a bell that has not yet been touched from harming enemies.
		this
		.OnTriggerEnter2DAsObservable()
		.Where(col => (isFallen && col.gameObject.tag == "Enemy"))
		.Select(col => col.GetComponent<Enemy>())
		.Where(enemy => enemy && enemy.doorWaveDamage)
		.Subscribe(enemy => 
		{
			enemy.Damage(true);
		});


	}
}
