/*
 * Keeps named pools of pre-instantiated, inactive GameObjects in static tables shared by all
 * callers. A plain pool hands out the first inactive instance and returns null when every instance
 * is in use. A ring buffer hands out instances in rotation and deactivates each one before
 * returning it, so an instance still on screen can be taken back. A pool must be created under its
 * id before it is fetched, and DeleteAll destroys every instance and empties all three tables.
 */
using UnityEngine;
using System.Collections.Generic;
using UniLinq;

public class ObjectPool
{
	private static Dictionary<string, List<GameObject>> bufferTable = new Dictionary<string, List<GameObject>> ();
	private static Dictionary<string, int> ringBufferIndex = new Dictionary<string, int> ();
	private static Dictionary<string, GameObject[]> ringBufferTable = new Dictionary<string, GameObject[]> ();

	public static void CreateBuffer (string id, int length, GameObject obj)
	{
		// On a duplicate id the existing pool is kept and this call's length and prefab are
		// ignored.
		if (bufferTable.ContainsKey (id)) {
			Debug.LogWarning ("重複オブジェクトプール生成 " + id);
			return;
		}

		List<GameObject> list = new List<GameObject> (length);

		for (int i = 0; i < length; i++) {
			GameObject ins = GameObject.Instantiate (obj);
			ins.SetActive (false);
			list.Add (ins);
		}

		bufferTable.Add (id, list);

	}

	/// <summary>
	/// リングバッファを作る
	/// 上書きされることが最初から想定される場合に使う
	/// 生成と同時に全て非表示にする。
	/// </summary>
	/// <param name="id">Identifier.</param>
	/// <param name="length">Length.</param>
	/// <param name="obj">Object.</param>
	public static void CreateRingBuffer (string id, int length, GameObject obj)
	{
		if (ringBufferTable.ContainsKey (id)) {
			Debug.LogWarning ("重複オブジェクトプール生成 " + id);
			return;
		}

		// The read position starts at the first slot and is kept per id, apart from the array.
		ringBufferIndex.Add (id, 0);

		GameObject[] arr = new GameObject[length];

		for (int i = 0; i < length; i++) {
			GameObject ins = GameObject.Instantiate (obj);
			ins.SetActive (false);
			arr [i] = ins;
		}

		ringBufferTable.Add (id, arr);
	}

	public static GameObject GetBufferedObject (string id)
	{
		// Throws KeyNotFoundException if no pool was created under this id.
		List<GameObject> list = bufferTable [id];
		// Linear scan; an instance counts as free when it is not active in the hierarchy, which
		// also holds when only a parent is inactive.
		GameObject obj = list.Where (x => !x.gameObject.activeInHierarchy).FirstOrDefault ();
		if (obj == null) {
			Debug.LogWarning ("オブジェクトプール上限オーバー " + id + ", " + bufferTable [id].Count);
		}

		return obj;
	}

	/// <summary>
	/// 指定IDのリングバッファからObjectを取得する。
	/// 指定IDのリングバッファは事前に生成しておく必要がある。
	/// </summary>
	/// <returns>The ring buffered object.</returns>
	/// <param name="id">リングバッファのIdentifier</param>
	public static GameObject GetRingBufferedObject (string id)
	{
		GameObject[] arr = ringBufferTable [id];
		GameObject obj = arr [ringBufferIndex [id]];
		// The index wraps modulo the length: with length 3, successive calls return slots 0, 1, 2,
		// 0, 1 and so on, whether or not earlier instances are still in use.
		ringBufferIndex [id] = (ringBufferIndex [id] + 1) % arr.Length;

		if (obj == null) {
			Debug.LogWarning ("存在するはずのプールオブジェクトが無くなっている。");
		}

		// Deactivating here makes a reused instance look freshly taken; the caller activates it
		// again.
		obj.SetActive (false);
		return obj;
	}

	public static void DisableAllBufferedObject (string id)
	{
		foreach (GameObject obj in bufferTable[id]) {
			obj.SetActive (false);
		}
	}

	/// <summary>
	/// リングバッファ内のポインタは戻らない…
	/// </summary>
	/// <param name="id">Identifier.</param>
	public static void DisableAllRingBufferedObject (string id)
	{
		foreach (GameObject obj in ringBufferTable[id]) {
			obj.SetActive (false);
		}
	}

	public static void DeleteAll ()
	{
		Debug.Log ("Delete All ObjectPool");

		foreach (KeyValuePair<string, List<GameObject>> kvp in bufferTable) {
			foreach (GameObject obj in kvp.Value) {
				GameObject.Destroy (obj);
			}

			kvp.Value.Clear ();

		}
		bufferTable.Clear ();

		foreach (KeyValuePair<string, GameObject[]> kvp in ringBufferTable) {
			foreach (GameObject obj in kvp.Value) {
				GameObject.Destroy (obj);
			}
		}
		// Indices are cleared with the arrays, so a ring buffer created again under the same id
		// restarts at slot 0.
		ringBufferIndex.Clear ();
		ringBufferTable.Clear ();
	}

}
