using UnityEngine;

/// <summary>
/// The help item a stage places when GameContext.startWithHelpItem is set: the player who takes it
/// runs on its own at patrol car speed for a while (Player.StartPatrolCar).
/// </summary>
public class PatrolCar : MonoBehaviour {

	private const float Sec = 5f;
	private const float Speed = 6f;
	private const float JumpSpeed = 4f;

	private void OnTriggerEnter2D (Collider2D col) {
		if (col.gameObject.tag != "Player") return;

		col.GetComponent<Player>().StartPatrolCar(Sec, Speed, JumpSpeed);
		Destroy(this.gameObject);
	}
}
