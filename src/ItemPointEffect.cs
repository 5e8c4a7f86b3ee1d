/*
 * Score popup for coin-magnet pickups that stays on a world position on screen for 2 seconds, then
 * hides.
 */
using UnityEngine;

using UniRx;
using UniRx.Triggers;
using UnityEngine.UI;
using System;

/// コインマグネット発動時のポイント表示のエフェクト
public class ItemPointEffect : MonoBehaviour {
  IDisposable stream;
  public void Init(Vector3 worldPos, int baseScore, int bonusRate)
  {
    if (stream != null)
    {
      stream.Dispose();
      stream = null;
    }
    // For example, 50 at rate 2 reads "50×" with "2" in Rate, and at rate 1 only "50" shows.
    GetComponent<Text>().text = baseScore +(bonusRate <= 1 ? string.Empty : "×");
    transform.Find("Rate").GetComponent<Text>().text = bonusRate <= 1 ? string.Empty : bonusRate.ToString();
    stream = this.UpdateAsObservable()
      .TakeUntil(Observable.Timer(TimeSpan.FromSeconds(2)))
      .Subscribe(
          _ => {
            // The position is recomputed every frame so the popup follows camera motion.
            transform.position = Camera.main.WorldToScreenPoint(worldPos);
            var p = transform.position;
            p.x += -50;
            p.y += 30;
            transform.position = p;
          },
          () => {
            gameObject.SetActive(false);
            stream = null;
          });
  }
}
