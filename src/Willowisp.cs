/*
 * Moves the object at a constant speed around a closed loop of node transforms, forward or
 * reversed, and draws that loop as gizmo lines.
 */
using UnityEngine;

public class Willowisp : MonoBehaviour {

	public Transform[] nodes;
	public float speed;
	[Tooltip("逆回りにするかどうか")]
	public bool reverseRoute = false;

	int index;

	// Use this for initialization
	void Start () {
		transform.position = nodes[index].position;
		// The object starts on node 0 and heads to a neighbour: node 1 going forward, or the last
		// node when reversed.
		index = reverseRoute ? nodes.Length-1 : 1;
	}
	
	// Update is called once per frame
	void Update () {
		float step = speed * Time.deltaTime;
		transform.position = Vector3.MoveTowards(transform.position, nodes[index].position, step);

		// On arrival the index wraps at either end, so the route keeps cycling.
		if(transform.position == nodes[index].position) {
			if(reverseRoute) {
				index = index == 0 ? nodes.Length-1 : index-1;
			}
			else {
				index = index == nodes.Length-1 ? 0 : index+1;
			}
		}
	}

	void OnDrawGizmos() {
		for(int i=0; i<nodes.Length; i++) {
			int j = i+1 == nodes.Length ? 0 : i+1;
			Gizmos.DrawLine(nodes[i].position, nodes[j].position);
		}
	}
}
