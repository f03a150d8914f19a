// Stand-in for the LeanTween tweening library: each call makes a real tween from the current value
// to the target over the time, eased, with delays, ping-pong loops, repeats and cancel. The engine's
// frames advance them (Engine.Frame calls Update).
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Object = UnityEngine.Object;

public enum LeanTweenType { linear, easeInSine, easeOutSine, easeInCubic, easeOutCubic, easeInCirc, easeOutCirc, easeOutElastic, easeInOutElastic, easeSpring }

public class LTDescr
{
    static int _ids;
    public readonly int id = ++_ids;
    internal Object target;
    internal float time, delay, passed;
    internal bool started, back, _pingPong;
    internal int legs = 1;
    internal Func<Vector3> from;
    internal Vector3 start, end;
    internal Action<Vector3> apply;
    internal LeanTweenType ease;
    Action _onStart, _onComplete;
    Action<float> _onUpdate;
    Action<Vector2> _onUpdateVector2;

    public LTDescr setDelay(float d) { delay = d; return this; }
    public LTDescr setEase(LeanTweenType t) { ease = t; return this; }
    public LTDescr setEaseInCubic() => setEase(LeanTweenType.easeInCubic);
    public LTDescr setEaseOutCubic() => setEase(LeanTweenType.easeOutCubic);
    public LTDescr setEaseInCirc() => setEase(LeanTweenType.easeInCirc);
    public LTDescr setEaseOutCirc() => setEase(LeanTweenType.easeOutCirc);
    public LTDescr setEaseOutElastic() => setEase(LeanTweenType.easeOutElastic);
    public LTDescr setEaseInOutElastic() => setEase(LeanTweenType.easeInOutElastic);
    public LTDescr setEaseSpring() => setEase(LeanTweenType.easeSpring);
    public LTDescr setOnStart(Action a) { _onStart = a; return this; }
    public LTDescr setOnUpdate(Action<float> a) { _onUpdate = a; return this; }
    public LTDescr setOnUpdate(Action<Vector2> a) { _onUpdateVector2 = a; return this; }
    public LTDescr setOnComplete(Action a) { _onComplete = a; return this; }
    public LTDescr setOnComplete(Action<object> a) { _onComplete = () => a(null); return this; }
    /// <summary>There and back, that many times; with no count, for ever.</summary>
    public LTDescr setLoopPingPong(int loops = -1) { _pingPong = true; legs = loops < 0 ? -1 : loops * 2; return this; }
    /// <summary>From the start again, that many times in all; -1 for ever.</summary>
    public LTDescr setRepeat(int repeat) { legs = repeat; return this; }

    /// <summary>Advances by dt; true once the tween has ended.</summary>
    internal bool Step(float dt)
    {
        if (!started)
        {
            delay -= dt;
            if (delay > 0) return false;
            started = true;
            if (from != null) start = from();
            _onStart?.Invoke();
        }
        passed += dt;
        var ratio = time <= 0 ? 1f : Math.Min(1f, passed / time);
        var k = LeanTween.Ease(ease, back ? 1 - ratio : ratio);
        var v = start + (end - start) * k;
        apply?.Invoke(v);
        _onUpdate?.Invoke(v.x);
        _onUpdateVector2?.Invoke(v);
        if (ratio < 1) return false;
        if (legs < 0 || --legs > 0)
        {
            passed = 0;
            if (_pingPong) back = !back;
            return false;
        }
        _onComplete?.Invoke();
        return true;
    }
}

public static class LeanTween
{
    static readonly List<LTDescr> _tweens = new List<LTDescr>();

    static LTDescr Add(Object target, float time, Func<Vector3> from, Vector3 to, Action<Vector3> apply)
    {
        var t = new LTDescr { target = target, time = time, from = from, end = to, apply = apply };
        _tweens.Add(t);
        return t;
    }

    public static LTDescr value(float from, float to, float time) => Add(null, time, () => new Vector3(from, 0), new Vector3(to, 0), null);
    public static LTDescr value(GameObject go, Vector2 from, Vector2 to, float time) => Add(go, time, () => from, to, null);

    public static LTDescr move(GameObject go, Vector3 to, float time) =>
        Add(go, time, () => go.transform.position, to, v => go.transform.position = v);

    public static LTDescr moveX(GameObject go, float x, float time) =>
        Add(go, time, () => new Vector3(go.transform.position.x, 0), new Vector3(x, 0),
            v => go.transform.position = new Vector3(v.x, go.transform.position.y, go.transform.position.z));

    public static LTDescr moveY(GameObject go, float y, float time) =>
        Add(go, time, () => new Vector3(go.transform.position.y, 0), new Vector3(y, 0),
            v => go.transform.position = new Vector3(go.transform.position.x, v.x, go.transform.position.z));

    public static LTDescr moveY(RectTransform rt, float y, float time) => moveY(rt.gameObject, y, time);

    public static LTDescr scale(GameObject go, Vector3 to, float time) =>
        Add(go, time, () => go.transform.localScale, to, v => go.transform.localScale = v);

    public static LTDescr scale(RectTransform rt, Vector3 to, float time) => scale(rt.gameObject, to, time);

    public static LTDescr rotateZ(GameObject go, float z, float time) =>
        Add(go, time, () => new Vector3(go.transform.localRotation.eulerAngles.z, 0), new Vector3(z, 0), v =>
        {
            var e = go.transform.localRotation.eulerAngles;
            go.transform.localRotation = Quaternion.Euler(e.x, e.y, v.x);
        });

    /// <summary>Turns by that many degrees about the axis.</summary>
    public static LTDescr rotateAround(RectTransform rt, Vector3 axis, float degrees, float time)
    {
        var rotation = rt.localRotation;
        return Add(rt, time, null, new Vector3(degrees, 0), v => rt.localRotation = Quaternion.Euler(axis * v.x) * rotation);
    }

    public static LTDescr delayedCall(float delay, Action callback) => Add(null, delay, null, Vector3.zero, null).setOnComplete(callback);
    public static LTDescr delayedCall(float delay, Action<object> callback) => Add(null, delay, null, Vector3.zero, null).setOnComplete(callback);

    public static void cancel(int id) { _tweens.RemoveAll(t => t.id == id); }
    public static void cancel(GameObject go) { _tweens.RemoveAll(t => t.target == go); }

    internal static void Clear() { _tweens.Clear(); }

    internal static void Update(float dt)
    {
        foreach (var t in _tweens.ToList())
        {
            if (!_tweens.Contains(t)) continue;
            if ((object)t.target != null && !t.target) { _tweens.Remove(t); continue; }
            if (t.Step(dt)) _tweens.Remove(t);
        }
    }

    internal static float Ease(LeanTweenType type, float t)
    {
        const float Pi = MathF.PI;
        switch (type)
        {
            case LeanTweenType.easeInSine: return 1 - MathF.Cos(t * Pi / 2);
            case LeanTweenType.easeOutSine: return MathF.Sin(t * Pi / 2);
            case LeanTweenType.easeInCubic: return t * t * t;
            case LeanTweenType.easeOutCubic: return 1 - (1 - t) * (1 - t) * (1 - t);
            case LeanTweenType.easeInCirc: return 1 - MathF.Sqrt(1 - t * t);
            case LeanTweenType.easeOutCirc: return MathF.Sqrt(1 - (t - 1) * (t - 1));
            case LeanTweenType.easeOutElastic:
                return t <= 0 || t >= 1 ? t : MathF.Pow(2, -10 * t) * MathF.Sin((t * 10 - 0.75f) * 2 * Pi / 3) + 1;
            case LeanTweenType.easeInOutElastic:
                if (t <= 0 || t >= 1) return t;
                var s = MathF.Sin((20 * t - 11.125f) * 2 * Pi / 4.5f);
                return t < 0.5f ? -MathF.Pow(2, 20 * t - 10) * s / 2 : MathF.Pow(2, -20 * t + 10) * s / 2 + 1;
            case LeanTweenType.easeSpring: return t >= 1 ? 1 : 1 - MathF.Cos(t * 4.5f * Pi) * MathF.Exp(-6 * t);
            default: return t;
        }
    }
}
