/*
 * Moves the "Body" child back and forth along the nodes path with tweens, each leg lasting its
 * distance divided by speed. When a Player-tagged collider enters Body's trigger it breaks: motion
 * stops, onBreak fires, any carried child is handed to physics and the Break animation plays.
 */
using UnityEngine;

using System;
using UniRx;
using UniRx.Triggers;

public class Balloon : MonoBehaviour {

  public float speed;

  public Transform[] nodes;

  private Transform body;
  private Transform child;

  private int direction = 1;
  private int index = 0;

  private GoTween moveTween;

  [HideInInspector]
  public Action onBreak = () => {};

  void Start () {
    body = transform.Find("Body");

    if (body.childCount > 0) {
      child = body.GetChild(0);
      child.GetComponent<Rigidbody2D>().isKinematic = true;
    }

    // Body starts on nodes[0] and index advances to 1, so at least two nodes are required.
    body.transform.position = nodes[index++].position;

    body.
      OnTriggerEnter2DAsObservable().
        Where(col => col.gameObject.tag == "Player").
          Subscribe(_ => {
            Break();
          });

    float distance = (nodes[index].position - body.transform.position).magnitude;
    moveTween = Go.to(body, distance / speed, new GoTweenConfig().setIsTo().position(nodes[index].position, false).setEaseType(GoEaseType.QuadInOut));
    moveTween.setOnCompleteHandler(MoveComplete);
  }
  
  /// <summary>
  /// Ping-pong order: direction flips on reaching either end. With three nodes the targets run 1,
  /// 2, 1, 0, 1.
  /// </summary>
  void MoveComplete (AbstractGoTween tween) {
    if (index == 0 || index == nodes.Length - 1) {
      direction *= -1;
    }

    index += direction;
    
    float distance = (nodes[index].position - body.transform.position).magnitude;
    moveTween = Go.to(body, distance / speed, new GoTweenConfig().setIsTo().position(nodes[index].position, false).setEaseType(GoEaseType.QuadInOut));
    moveTween.setOnCompleteHandler(MoveComplete);
  }
  
  public void Break () {
    Go.removeTween(moveTween);

    // The collider stays on for two Update frames before being disabled.
    Observable.TimerFrame(2, FrameCountType.Update).
      Subscribe(_ => {
        body.GetComponent<Collider2D>().enabled = false;
      }).
        AddTo(this);

    Animator anim = body.GetComponent<Animator>();
    
    onBreak();
    Detach();
    anim.Play("Break");

    SoundManager.PlaySe(Sound.SE_BallonBreak, false);
  }

  public void Detach () {
    if (child) {
      // Reparenting out of Body keeps the child alive if Body is destroyed.
      child.SetParent(transform.parent);
      child.GetComponent<Rigidbody2D>().isKinematic = false;
    }
  }

  void OnDrawGizmos () {
    for (int i = 0; i < nodes.Length - 1; ++i) {
      Gizmos.DrawLine(nodes[i].position, nodes[i + 1].position);
    }
  }
}
