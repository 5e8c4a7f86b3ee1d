/*
 * Scrolls the enemy score popup to the right at 600 units per second for 3 seconds, then hides it.
 */
using UnityEngine;
using System;

using UniRx;
using UniRx.Triggers;

public class EnemyPointEffect : MonoBehaviour {
  IDisposable stream;
  public void Init()
  {
    // Restarting cancels the previous run, so a reused popup is not moved twice per frame.
    if (stream != null)
    {
      stream.Dispose();
      stream = null;
    }

    var duration = 3;
    var speed = 600;
    stream = this.UpdateAsObservable()
      .TakeUntil(Observable.Timer(TimeSpan.FromSeconds(duration)))
      .Subscribe(
          _ => {
            var p = transform.localPosition;
            p.x += speed * Time.deltaTime;
            transform.localPosition = p;
          },
          () => 
          {
            gameObject.SetActive(false);
            stream = null;
          })
      .AddTo(this);
  }
}
