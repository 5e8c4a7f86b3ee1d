/*
 * While a solid collider stays in this trigger, its position is shifted along the conveyor's
 * rotated x axis at speed per second, rightward or leftward according to isRight.
 */
using UnityEngine;

using UniRx;
using UniRx.Triggers;
using System;

// ベルトコンベア. 移動床
// 出力の元になるGameObjectのx方向を物体が流れる
public class BeltConveyor : MonoBehaviour
{
	[Tooltip("流れる速度")]
	public float speed;

	[Tooltip("右方向に流れるか")]
	public bool isRight = true;


	void Start ()
	{
		this
		.OnTriggerStay2DAsObservable()
		.Where(col => {return !col.isTrigger;})
		.Subscribe(col =>
		{
			var position = col.transform.position;
			position += transform.rotation * (isRight? Vector3.right : Vector3.left) * speed * Time.deltaTime;
			col.transform.position = position;
		});

	}
}
