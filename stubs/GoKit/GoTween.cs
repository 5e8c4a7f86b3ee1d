// GoKit's tween and its configuration (working replacement; see Go.cs).
using System;
using System.Collections.Generic;
using UniRx;
using UnityEngine;

/// <summary>
/// GoKit has many more ease types than these two.
/// </summary>
public enum GoEaseType
{
    Linear,
    QuadInOut
}

public class GoTweenConfig
{
    internal readonly List<(Func<Transform, Vector3> get, Action<Transform, Vector3> set, Vector3 value)> properties =
        new List<(Func<Transform, Vector3>, Action<Transform, Vector3>, Vector3)>();
    internal bool isFrom;
    internal GoEaseType easeType;

    // isRelative: the code always passes false.
    public GoTweenConfig position(Vector3 endValue, bool isRelative)
    {
        properties.Add((t => t.position, (t, v) => t.position = v, endValue));
        return this;
    }

    /// <summary>
    /// isRelative is ignored; in GoKit, true makes endValue an offset from the start.
    /// </summary>
    public GoTweenConfig scale(Vector3 endValue, bool isRelative)
    {
        properties.Add((t => t.localScale, (t, v) => t.localScale = v, endValue));
        return this;
    }

    internal GoTweenConfig localPosition(Vector3 endValue)
    {
        properties.Add((t => t.localPosition, (t, v) => t.localPosition = v, endValue));
        return this;
    }

    public GoTweenConfig setIsTo()
    {
        isFrom = false;
        return this;
    }

    public GoTweenConfig setEaseType(GoEaseType easeType)
    {
        this.easeType = easeType;
        return this;
    }
}

/// <summary>
/// Unlike GoKit's, this tween has no pause, rewind or loop controls; it starts when built and runs
/// once.
/// </summary>
public abstract class AbstractGoTween
{
    readonly Transform target;
    readonly float duration;
    readonly Action<float> apply;
    Action<AbstractGoTween> onComplete;
    float elapsed;
    IDisposable ticking;

    // apply gets the fraction of the duration done, 0 to 1; it is applied at once with 0.
    internal AbstractGoTween(Transform target, float duration, Action<float> apply)
    {
        this.target = target;
        this.duration = duration;
        this.apply = apply;
        apply(0);
        ticking = FrameDriver.EveryUpdate.Subscribe(_ => Tick());
    }

    public void setOnCompleteHandler(Action<AbstractGoTween> onComplete)
    {
        this.onComplete = onComplete;
    }

    void Tick()
    {
        // A destroyed target ends the tween without completing it.
        if (target == null)
        {
            Stop();
            return;
        }
        elapsed += Time.deltaTime;
        float t = elapsed >= duration ? 1 : elapsed / duration;
        apply(t);
        if (t < 1) return;
        Stop();
        onComplete?.Invoke(this);
    }

    internal bool Stop()
    {
        if (ticking == null) return false;
        ticking.Dispose();
        ticking = null;
        return true;
    }
}

public class GoTween : AbstractGoTween
{
    internal GoTween(Transform target, float duration, Action<float> apply) : base(target, duration, apply)
    {
    }
}
