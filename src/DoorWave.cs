/*
 * A wave moves along its own x axis at speed until it touches the Hell layer or is disabled, then
 * releases the enemies it carries and deactivates. Enemies it touches that take door-wave damage
 * are damaged, and those marked doorWaveSnatch become children of the wave and ride along. Init is
 * called on each pooled reuse to restart both streams.
 */
using UnityEngine;
using System.Collections.Generic;

using UniRx;
using UniRx.Triggers;
using System;

//ドアウェーブ
//敵に接触すると機能を発動
public class DoorWave : MonoBehaviour
{
	public float speed;

	/// <summary>
	/// Snatched enemies currently parented to the wave, emptied by DisposeEnemy.
	/// </summary>
	private List<Enemy> enemyList = new List<Enemy>();

	// 前のInitのストリームが生きてたら破棄
	//(地獄から爆発で生き返ることで、複数回Initされて前のストリームが停止しない場合があるため)
	IDisposable moveStream, hitStream;

	public void Init(){

		// A live moveStream means the previous run never completed, so its carried enemies are
		// released before it is disposed.
		if(moveStream != null){
			DisposeEnemy();
			moveStream.Dispose();
		}

		if(hitStream != null){
			hitStream.Dispose();
		}

		//地獄に接触で消滅
		var hellLayerIn = this
		.OnTriggerEnter2DAsObservable()
		.Where(col => (col.gameObject.layer == Layers.Hell))
		.Take(1);

		moveStream =
		this
		.UpdateAsObservable()
		//地獄に接触
		.TakeUntil(hellLayerIn)

		//自分が消滅
		.TakeUntil(this.OnDisableAsObservable())

		.Subscribe(
			_=>{
			transform.Translate(Vector3.right * speed * Time.deltaTime);
			}, 
			() => //finish
			{
				// On completion the hit stream is also stopped, so a finished wave collects no
				// more enemies.
				DisposeEnemy();

				moveStream = null;
				hitStream.Dispose();
				hitStream = null;
				
				gameObject.SetActive(false);
			});


		hitStream = 
		this
		.OnTriggerEnter2DAsObservable()
		.Where(col => (col.gameObject.tag == "Enemy"))
		.Select(col => col.GetComponent<Enemy>())
		.Where(enemy => (enemy && (enemy.doorWaveDamage)))
		.Subscribe(enemy => 
		{
			Debug.Log("ドアウェーブ 敵と接触 " + enemy.gameObject.name);
			
			// Snatched enemies get Damage(false) and all others get Damage(true).
			enemy.Damage(!enemy.doorWaveSnatch);

			if(enemy.doorWaveSnatch){
				enemy.transform.SetParent(transform);
				enemyList.Add(enemy);
			}
		});

		SoundManager.PlaySe(Sound.SE_DoorWave, false);
	}

	private void DisposeEnemy()
	{
		foreach(Enemy e in enemyList){
			// If the stage is cleared, carried enemies are destroyed; otherwise they return under
			// the stage transform and are disabled.
			if(GameManager.instance.currentStage.isCleared){
				Destroy(e.gameObject);
			} else {
				e.transform.SetParent(GameManager.instance.currentStage.transform);
				e.Disable();
			}
		}
		enemyList.Clear();
	}
}
