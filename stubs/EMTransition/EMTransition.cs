// Working replacement for the EMTransition screen transition: Play() runs for `duration` seconds of scaled
// time (while its GameObject is active), then invokes onTransitionComplete. It draws nothing.
using UnityEngine;
using UnityEngine.Events;

public class EMTransition : MonoBehaviour
{
    public float duration = 0.5f;
    public UnityEvent onTransitionComplete = new UnityEvent();

    bool playing;
    float elapsed;

    public void Play()
    {
        playing = true;
        elapsed = 0;
    }

    void Update()
    {
        if (!playing) return;
        elapsed += Time.deltaTime;
        if (elapsed < duration) return;
        playing = false;
        onTransitionComplete.Invoke();
    }
}
