// Stand-in for LeanTween, the tweening library: the members the game calls. Tweens and delayed calls run on the
// engine stand-in's player loop (PlayerLoop.onFrame): a tween moves its value from start to end over its time
// (linear), a delayed call runs once its time has passed, cancel stops those of an object, or one by its id.
using System;
using System.Collections.Generic;
using UnityEngine;

public class LTDescr
{
    internal GameObject target;
    internal bool hasTarget, pingPong, done;
    internal float time, passed;
    internal int startFrame;
    internal Action<float> apply;
    internal Action onComplete;
    public int uniqueId { get; internal set; }

    public LTDescr setOnComplete(Action onComplete) { this.onComplete = onComplete; return this; }
    public LTDescr setLoopPingPong() { pingPong = true; return this; }

    internal void Step(float dt)
    {
        passed += dt;
        float ratio = time > 0 ? passed / time : 1f;
        if (pingPong)
        {
            float phase = ratio % 2f;
            apply?.Invoke(phase <= 1f ? phase : 2f - phase);
            return;
        }
        apply?.Invoke(Mathf.Min(ratio, 1f));
        if (passed < time) return;
        done = true;
        onComplete?.Invoke();
    }
}

public static class LeanTween
{
    static readonly List<LTDescr> tweens = new List<LTDescr>();
    static float lastTime;
    static int lastId;

    public static LTDescr delayedCall(float delayTime, Action callback) { return Add(null, delayTime, null).setOnComplete(callback); }
    public static LTDescr delayedCall(GameObject gameObject, float delayTime, Action callback) { return Add(gameObject, delayTime, null).setOnComplete(callback); }

    public static LTDescr value(GameObject gameObject, Action<float> callOnUpdate, float from, float to, float time)
    {
        return Add(gameObject, time, r => callOnUpdate(Mathf.Lerp(from, to, r)));
    }

    public static LTDescr moveLocal(GameObject gameObject, Vector3 to, float time)
    {
        Transform t = gameObject.transform;
        Vector3 from = t.localPosition;
        return Add(gameObject, time, r => t.localPosition = Vector3.Lerp(from, to, r));
    }

    public static LTDescr moveLocalX(GameObject gameObject, float to, float time)
    {
        Transform t = gameObject.transform;
        float from = t.localPosition.x;
        return Add(gameObject, time, r => t.localPosition = new Vector3(Mathf.Lerp(from, to, r), t.localPosition.y, t.localPosition.z));
    }

    public static void cancel(GameObject gameObject) { cancel(gameObject, false); }

    public static void cancel(GameObject gameObject, bool callOnComplete)
    {
        foreach (LTDescr d in tweens.ToArray())
        {
            if (!d.hasTarget || d.target != gameObject || d.done) continue;
            d.done = true;
            tweens.Remove(d);
            if (callOnComplete) d.onComplete?.Invoke();
        }
    }

    public static void cancel(int uniqueId)
    {
        LTDescr d = tweens.Find(t => t.uniqueId == uniqueId);
        if (d == null) return;
        d.done = true;
        tweens.Remove(d);
    }

    static LTDescr Add(GameObject target, float time, Action<float> apply)
    {
        ForgetAfterReset();
        // PlayerLoop.Reset clears onFrame: hook again, exactly once.
        PlayerLoop.onFrame -= Update;
        PlayerLoop.onFrame += Update;
        var d = new LTDescr { target = target, hasTarget = target != null, time = time, apply = apply, startFrame = Time.frameCount, uniqueId = ++lastId };
        tweens.Add(d);
        return d;
    }

    /// <summary>A fresh engine (time gone back) drops the tweens of the one before.</summary>
    static void ForgetAfterReset()
    {
        if (Time.time < lastTime) tweens.Clear();
        lastTime = Time.time;
    }

    static void Update()
    {
        ForgetAfterReset();
        foreach (LTDescr d in tweens.ToArray())
        {
            if (d.done || d.startFrame == Time.frameCount) continue;
            if (d.hasTarget && d.target == null) { tweens.Remove(d); continue; }
            try { d.Step(Time.deltaTime); }
            catch (Exception ex) { d.done = true; Debug.LogException(ex); }
            if (d.done) tweens.Remove(d);
        }
    }
}
