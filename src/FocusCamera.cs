/*
 * Keeps the camera following a target only along the x axis, clamped so the view never shows past
 * two edge transforms. Start measures half the view width, and Init must supply the target and
 * edges before LateUpdate moves anything.
 */
using UnityEngine;

[RequireComponent(typeof(Camera))]
public class FocusCamera:MonoBehaviour
{
	Transform target = null;
	Transform rightEdge;
	Transform leftEdge;

	Camera cam;

	float horizontalDiff;

	void Start() {
		cam = GetComponent<Camera>();

		Vector3 p1 = cam.ViewportToWorldPoint(Vector2.zero);
		Vector3 p2 = cam.ViewportToWorldPoint(Vector2.one * 0.5f);
		// Distance in x from the viewport's left corner to its centre, which is half the visible
		// width.
		horizontalDiff = (p2 - p1).x;
	}

	public void Init(Transform target, Transform left, Transform right) {
		this.target = target;
		leftEdge = left;
		rightEdge = right;
	}

	public void ClearTarget() {
		target = null;
	}

	void LateUpdate()
	{
		// if target or edges are not set, return.
		if ( !target || !leftEdge || !rightEdge ) return;

		Vector3 basePos = cam.transform.position;
		Vector3 targetPos = target.position;
		// Clamping the target's x by that half width keeps each side of the view inside its edge
		// transform.
		targetPos.x = Mathf.Clamp(targetPos.x, leftEdge.position.x+horizontalDiff, rightEdge.position.x-horizontalDiff);
		basePos.x = targetPos.x;
		this.transform.position = basePos;
	}
}
