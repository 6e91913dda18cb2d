// A stand-in for the LeanTween package: only the members the scripts call.
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Only linear and easeOutBounce exist here, unlike LeanTween, which offers many more ease types.
/// </summary>
public enum LeanTweenType { linear, easeOutBounce }

public static class LeanTween
{
    static readonly List<LTDescr> live = new List<LTDescr>();

    public static LTDescr scale(RectTransform rectTrans, Vector3 to, float time) =>
        Add(new LTDescr(rectTrans, () => rectTrans.localScale, v => rectTrans.localScale = v, to, time));

    public static LTDescr move(GameObject gameObject, Vector3 to, float time) =>
        Add(new LTDescr(gameObject, () => gameObject.transform.position, v => gameObject.transform.position = v, to, time));

    static LTDescr Add(LTDescr d) { live.Add(d); return d; }

    internal static void Tick()
    {
        foreach (LTDescr d in live.ToArray())
            if (!d.Advance(Time.deltaTime)) live.Remove(d);
    }

    internal static void Clear() { live.Clear(); }
}

public class LTDescr
{
    readonly UnityEngine.Object target;
    readonly Func<Vector3> get;
    readonly Action<Vector3> set;
    readonly Vector3 to;
    readonly float time;
    float delay, elapsed;
    bool started;
    Vector3 from;
    LeanTweenType ease = LeanTweenType.linear;

    internal LTDescr(UnityEngine.Object target, Func<Vector3> get, Action<Vector3> set, Vector3 to, float time)
    {
        this.target = target; this.get = get; this.set = set; this.to = to; this.time = time;
    }

    public LTDescr setEase(LeanTweenType ease) { this.ease = ease; return this; }
    public LTDescr setDelay(float delay) { this.delay = delay; return this; }

    // Returns false once the tween is finished or its target is gone.
    internal bool Advance(float dt)
    {
        if (target == null) return false;
        if (delay > 0f)
        {
            if (delay - dt > 1e-5f) { delay -= dt; return true; }
            dt -= delay; delay = 0f;
        }
        if (!started) { from = get(); started = true; }
        elapsed += dt;
        if (elapsed >= time - 1e-5f) { set(to); return false; }
        float t = elapsed / time;
        if (ease == LeanTweenType.easeOutBounce) t = BounceOut(t);
        set(from + (to - from) * t);
        return true;
    }

    static float BounceOut(float t)
    {
        if (t < 1f / 2.75f) return 7.5625f * t * t;
        if (t < 2f / 2.75f) { t -= 1.5f / 2.75f; return 7.5625f * t * t + 0.75f; }
        if (t < 2.5f / 2.75f) { t -= 2.25f / 2.75f; return 7.5625f * t * t + 0.9375f; }
        t -= 2.625f / 2.75f; return 7.5625f * t * t + 0.984375f;
    }
}
