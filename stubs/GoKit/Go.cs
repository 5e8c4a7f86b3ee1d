// Working replacement for the GoKit tween library: tweens that move a Transform over their duration in
// scaled time (ticked by UniRx's frame driver), then call their completion handler.
using System;
using UnityEngine;

public static class Go
{
    public static GoTween to(object target, float duration, GoTweenConfig config)
    {
        var transform = (Transform)target;
        var steps = new Action<float>[config.properties.Count];
        for (int i = 0; i < steps.Length; i++)
        {
            var p = config.properties[i];
            Vector3 current = p.get(transform);
            Vector3 start = config.isFrom ? p.value : current, end = config.isFrom ? current : p.value;
            steps[i] = e => p.set(transform, start + (end - start) * e);
        }
        return new GoTween(transform, duration, t =>
        {
            float e = Ease(config.easeType, t);
            foreach (var step in steps) step(e);
        });
    }

    // Starts at the config's values and returns to the current ones.
    public static GoTween from(object target, float duration, GoTweenConfig config)
    {
        config.isFrom = true;
        return to(target, duration, config);
    }

    public static bool removeTween(AbstractGoTween tween)
    {
        return tween.Stop();
    }

    static float Ease(GoEaseType easeType, float t)
    {
        if (easeType != GoEaseType.QuadInOut) return t;
        return t < 0.5f ? 2 * t * t : 1 - (2 - 2 * t) * (2 - 2 * t) / 2;
    }
}

public static class GoKitTweenExtensions
{
    static readonly System.Random random = new System.Random();

    public static GoTween localPositionTo(this Transform self, float duration, Vector3 endValue)
    {
        return Go.to(self, duration, new GoTweenConfig().localPosition(endValue));
    }

    // Jitters the position by up to the magnitude, fading out, and ends on the start position.
    public static GoTween shake(this Transform self, float duration, Vector3 shakeMagnitude)
    {
        Vector3 origin = self.position;
        return new GoTween(self, duration, t =>
        {
            Vector3 m = shakeMagnitude * (1 - t);
            self.position = origin + new Vector3(Jitter(m.x), Jitter(m.y), Jitter(m.z));
        });
    }

    static float Jitter(float magnitude)
    {
        return (float)(random.NextDouble() * 2 - 1) * magnitude;
    }
}
