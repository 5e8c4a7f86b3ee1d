/*
 * On a trigger contact, a Player-tagged collider collects the item for score and destroys it,
 * while a Hell-tagged collider has the current stage respawn it.
 */
using UnityEngine;

public class Item : MonoBehaviour {

	public ItemID id;
	public int score;

	private void OnTriggerEnter2D (Collider2D col) {

		switch(col.gameObject.tag) {

		case "Player":
			SoundManager.PlaySe(Sound.SE_Item, false);
			Scorer.instance.AddScoreByItem(score, id, col.transform.position);
			GameManager.instance.currentStage.RemoveItem();
			Destroy(this.gameObject);
			break;
		
		case "Hell" :
			GameManager.instance.currentStage.RespawnItem(this);
			break;
		}
	}
}
