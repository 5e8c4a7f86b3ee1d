/*
 * Shows a frame-rate label in debug builds only. Outside debug the object destroys itself; in
 * debug it counts frames and refreshes about once a second.
 */
using UnityEngine;
using UnityEngine.UI;
using UniRx;
using UniRx.Triggers;

public class FpsCounter : MonoBehaviour {
  void Start () 
  {
    if (!GlobalSetting.isDebug)
    {
      Destroy(gameObject);
      return;
    }

    var text = GetComponent<Text>();
    int frame = 0;
    float time = Time.realtimeSinceStartup;
    this.UpdateAsObservable()
      .Subscribe(x => {
          frame++;
          float diff = Time.realtimeSinceStartup - time;
          if (diff < 1.0f) return;
          // For example, 58 frames over 1.02 s shows about 56.9.
          text.text = "FPS:" + (frame / diff).ToString();
          frame = 0;
          time = Time.realtimeSinceStartup;
          });
	}
}
