/*
 * Slides the object from a start point to a target over 0.3 seconds, one step per frame, then
 * hides it.
 */
using UnityEngine;
using System;
using UniRx;
using UniRx.Triggers;

public class CoinEffect : MonoBehaviour {
  private const float Duration = 0.3f;
  IDisposable stream;
  public void Init(Vector3 startPos, Vector3 target)
  {
    // Cancels a slide still running from an earlier Init, so two streams never move the same
    // object.
    if (stream != null)
    {
      stream.Dispose();
      stream = null;
    }
    var start = Time.time;
    stream = this.UpdateAsObservable()
      .TakeUntil(Observable.Timer(TimeSpan.FromSeconds(Duration)))
      .Select(_ => (Time.time - start) / Duration)
      .Select(t => Vector2.Lerp(startPos, target, t))
      .Subscribe(
          v => transform.position = v,
          () => 
          {
            stream = null;
            gameObject.SetActive(false);
          })
      .AddTo(this);
  }
}
