using UnityEngine;

using UniRx;
using UniRx.Triggers;
using System;

// タルの爆発エフェクト
// 敵に接触すると効果判定

public class BarrelExplode : MonoBehaviour
{

	/// <summary>
	/// Runs once per instance, so the subscriptions happen only on the first activation of a pooled
	/// object; the sound plays again on each later activation.
	/// </summary>
	void Start ()
	{
		Debug.Log("爆発エフェクト");
		SoundManager.PlaySe(Sound.SE_Explode, false);
		this.gameObject.OnEnableAsObservable().Subscribe(_ => SoundManager.PlaySe(Sound.SE_Explode, false));

		// 敵に接触
		this
		.OnTriggerEnter2DAsObservable()
		.Where(col => (col.gameObject.tag == "Enemy"))
		.Select(col => col.GetComponent<Enemy>())
		.Where(enemy => (enemy && enemy.doorWaveDamage))
		.Subscribe(enemy => 
		{
			Debug.Log("爆発が敵に接触 " + enemy.gameObject.name);
			// Only enemies flagged doorWaveDamage are hit, matching what door waves can defeat.
			enemy.Damage(true);
		});

	}

	//アニメーションの最終フレームにあるイベントで呼び出される
	private void AnimEnd()
	{
		// Deactivates rather than destroys so the ring-buffered pool can reuse it.
		gameObject.SetActive(false);
	}
}
