/*
 * Destroys its own GameObject when the AnimEnd method is invoked.
 */
using UnityEngine;

public class BalloonBody : MonoBehaviour {

  void AnimEnd () {
    Destroy(gameObject);
  }
}
