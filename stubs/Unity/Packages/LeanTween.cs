// Stand-in for the LeanTween package, written from its callers in src/: the members they call, as real tweens advanced each frame.
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.StandIn;

/// <summary>One tween of a GameObject's transform, from the value it has when it first plays to the given one.</summary>
public class LTDescr
{
    static int lastId;
    internal readonly GameObject target;
    readonly Func<Vector3> get;
    readonly Action<Vector3> set;
    readonly Vector3 to;
    readonly float time;
    Vector3 from;
    float passed;
    bool started;
    Func<float, float> ease = t => t;
    Action onComplete;

    internal LTDescr(GameObject target, Vector3 to, float time, Func<Vector3> get, Action<Vector3> set)
    {
        this.target = target; this.to = to; this.time = time; this.get = get; this.set = set;
        uniqueId = ++lastId;
    }

    public int uniqueId { get; }

    public LTDescr setEaseLinear() { ease = t => t; return this; }

    public LTDescr setEaseOutBack()
    {
        ease = t => { const float c1 = 1.70158f, c3 = c1 + 1f; float u = t - 1f; return 1f + c3 * u * u * u + c1 * u * u; };
        return this;
    }

    public LTDescr setOnComplete(Action onComplete) { this.onComplete = onComplete; return this; }

    /// <summary>Advances the tween; false once it is finished (or its object is gone) and must be dropped.</summary>
    internal bool Update(float dt)
    {
        if (target == null) return false;
        if (!started) { started = true; from = get(); }
        passed += dt;
        float ratio = time > 0 ? Mathf.Clamp01(passed / time) : 1f;
        set(from + (to - from) * ease(ratio));
        return ratio < 1f;
    }

    internal void Complete()
    {
        if (onComplete == null) return;
        try { onComplete(); }
        catch (Exception e) { Debug.LogException(e); }
    }
}

public static class LeanTween
{
    static readonly List<LTDescr> tweens = new List<LTDescr>();

    static LeanTween()
    {
        Runtime.TweenTick += Tick;
        Runtime.TweenReset += () => tweens.Clear();
    }

    static LTDescr Add(LTDescr d) { tweens.Add(d); return d; }

    public static LTDescr moveLocalX(GameObject gameObject, float to, float time) =>
        Add(new LTDescr(gameObject, new Vector3(to, 0, 0), time, () => new Vector3(gameObject.transform.localPosition.x, 0, 0),
            v => { var p = gameObject.transform.localPosition; p.x = v.x; gameObject.transform.localPosition = p; }));

    public static LTDescr scale(GameObject gameObject, Vector3 to, float time) =>
        Add(new LTDescr(gameObject, to, time, () => gameObject.transform.localScale, v => gameObject.transform.localScale = v));

    /// <summary>Stops the tween with this id, without its completion callback.</summary>
    public static void cancel(int uniqueId) => tweens.RemoveAll(d => d.uniqueId == uniqueId);

    static void Tick()
    {
        float dt = Time.deltaTime;
        foreach (var d in tweens.ToArray())
        {
            if (!tweens.Contains(d)) continue;
            bool destroyed = d.target == null;
            if (d.Update(dt)) continue;
            tweens.Remove(d);
            if (!destroyed) d.Complete();
        }
    }
}
