// Replacement for the LeanTween tweening library (the members the game calls); not the game's
// code. Tweens advance in the host's frame loop, on scaled time unless told to ignore it.
using System;
using System.Collections.Generic;
using UnityEngine;

public enum LeanTweenType
{
    linear, easeOutQuad, easeInQuad, easeInOutCubic, easeInSine, easeOutBack, punch
}

public class LTDescr
{
    internal GameObject target;
    internal float from, to, time, elapsed;
    internal Action<float> apply;
    internal LeanTweenType ease = LeanTweenType.linear;
    internal bool ignoreTimeScale, loop;
    Action<float> onUpdate;
    Action onComplete;

    public LTDescr setEase(LeanTweenType easeType) { ease = easeType; return this; }
    public LTDescr setLoopClamp() { loop = true; return this; }
    public LTDescr setIgnoreTimeScale(bool useUnScaledTime) { ignoreTimeScale = useUnScaledTime; return this; }
    public LTDescr setOnUpdate(Action<float> onUpdate) { this.onUpdate = onUpdate; return this; }
    public LTDescr setOnComplete(Action onComplete) { this.onComplete = onComplete; return this; }

    /// <summary>Advances one frame; true once finished.</summary>
    internal bool Advance()
    {
        elapsed += ignoreTimeScale ? Time.unscaledDeltaTime : Time.deltaTime;
        float t = time <= 0 ? 1f : Mathf.Clamp01(elapsed / time);
        float v = from + (to - from) * Ease(ease, t);
        apply?.Invoke(v);
        onUpdate?.Invoke(v);
        if (t < 1f) return false;
        if (loop) { elapsed = 0; return false; }
        onComplete?.Invoke();
        return true;
    }

    internal static float Ease(LeanTweenType type, float t)
    {
        const float back = 1.70158f;
        switch (type)
        {
            case LeanTweenType.easeInQuad: return t * t;
            case LeanTweenType.easeOutQuad: return 1 - (1 - t) * (1 - t);
            case LeanTweenType.easeInOutCubic: return t < 0.5f ? 4 * t * t * t : 1 - MathF.Pow(-2 * t + 2, 3) / 2;
            case LeanTweenType.easeInSine: return 1 - MathF.Cos(t * MathF.PI / 2);
            case LeanTweenType.easeOutBack: return 1 + (back + 1) * MathF.Pow(t - 1, 3) + back * MathF.Pow(t - 1, 2);
            // Swings out, back past the start, and settles where it began.
            case LeanTweenType.punch: return MathF.Sin(t * MathF.PI * 2.5f) * (1 - t);
            default: return t;
        }
    }
}

public static class LeanTween
{
    internal static readonly List<LTDescr> tweens = new List<LTDescr>();

    static LTDescr Add(GameObject target, float from, float to, float time, Action<float> apply)
    {
        var d = new LTDescr { target = target, from = from, to = to, time = time, apply = apply };
        tweens.Add(d);
        return d;
    }

    public static void cancel(GameObject gameObject) => tweens.RemoveAll(d => d.target == gameObject);

    public static bool isTweening(GameObject gameObject) => tweens.Exists(d => d.target == gameObject);

    public static LTDescr value(GameObject gameObject, float from, float to, float time) => Add(gameObject, from, to, time, null);

    public static LTDescr moveZ(GameObject gameObject, float to, float time)
    {
        var t = gameObject.transform;
        return Add(gameObject, t.position.z, to, time, z => { var p = t.position; p.z = z; t.position = p; });
    }

    public static LTDescr move(RectTransform rectTrans, Vector3 to, float time)
    {
        Vector2 start = rectTrans.anchoredPosition, end = to;
        return Add(rectTrans.gameObject, 0, 1, time, k => rectTrans.anchoredPosition = start + (end - start) * k);
    }

    public static LTDescr rotateAroundLocal(GameObject gameObject, Vector3 axis, float add, float time)
    {
        var t = gameObject.transform;
        var start = t.localRotation;
        return Add(gameObject, 0, add, time, angle => t.localRotation = start * Quaternion.AngleAxis(angle, axis));
    }

    /// <summary>Called by the host once a frame.</summary>
    internal static void Tick()
    {
        foreach (var d in tweens.ToArray())
        {
            if (!tweens.Contains(d)) continue;
            if (d.target == null) { tweens.Remove(d); continue; }
            bool finished;
            try { finished = d.Advance(); }
            catch (Exception e) { Host.LogException(e); finished = true; }
            if (finished) tweens.Remove(d);
        }
    }
}
