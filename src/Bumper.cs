/*
 * On every collision enter and stay, the touching body gets an impulse of power opposite the first
 * contact's normal.
 */
using UnityEngine;

using UniRx;
using UniRx.Triggers;
using System;

// バンパー
// 接触してるとその方向に力を受ける
public class Bumper : MonoBehaviour
{
	public float power;

	void Start ()
	{
		//接触中 常駐
		this
		.OnCollisionStay2DAsObservable()
		.Merge(
		this
		.OnCollisionEnter2DAsObservable())
		.Subscribe(col =>
		{
			// x方向は面が垂直方向であっても常に力を受けさせたい
			Vector2 normal = col.contacts[0].normal;
			// The horizontal part is kept at 0.4 or more, and zero counts as negative, so (0, 1)
			// becomes (-0.4, 1).
			normal.x = Mathf.Max(Mathf.Abs(normal.x), 0.4f) * (normal.x > 0f ? 1 : -1);

			col.rigidbody.AddForce(normal * -1f * power, ForceMode2D.Impulse);
		});
	}
}
