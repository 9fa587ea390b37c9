// Stand-in for LeanTween (the tweening library): tweens advance each frame on the engine's clock, driven by one LeanTween component made on first use, and run their update and completion callbacks.
using System;
using System.Collections.Generic;
using UnityEngine;

public enum LeanTweenType { linear, easeInOutQuad, easeInOutCubic, easeOutBack }

public class LeanTween : MonoBehaviour
{
    static LeanTween s_driver;
    static readonly List<LTDescr> s_tweens = new List<LTDescr>();
    static int s_nextId = 1;

    static LTDescr Add(LTDescr tween)
    {
        if (s_driver == null)
        {
            var go = new GameObject("~LeanTween");
            DontDestroyOnLoad(go);
            s_driver = go.AddComponent<LeanTween>();
        }
        tween.id = s_nextId++;
        s_tweens.Add(tween);
        return tween;
    }

    static LTDescr Vector(GameObject go, Func<Transform, Vector3> get, Action<Transform, Vector3> set, Func<Vector3, Vector3> to, float time)
    {
        return Add(new LTDescr(go, time, (d, t) =>
        {
            Transform tr = go.transform;
            if (t < 0f) { d.from = get(tr); d.to = to(d.from); return; }
            set(tr, d.from + (d.to - d.from) * t);
        }));
    }

    public static LTDescr move(GameObject gameObject, Vector3 to, float time)
    {
        return Vector(gameObject, tr => tr.position, (tr, v) => tr.position = v, _ => to, time);
    }

    public static LTDescr move(GameObject gameObject, Vector2 to, float time)
    {
        return Vector(gameObject, tr => tr.position, (tr, v) => tr.position = v, from => new Vector3(to.x, to.y, from.z), time);
    }

    public static LTDescr move(GameObject gameObject, LTBezierPath to, float time)
    {
        return Add(new LTDescr(gameObject, time, (d, t) =>
        {
            if (t < 0f) return;
            Transform tr = gameObject.transform;
            Vector3 p = to.point(t);
            if (d.orientToPath2d)
            {
                Vector3 dir = p - tr.position;
                if (dir.x != 0f || dir.y != 0f) tr.eulerAngles = new Vector3(0f, 0f, (float)Math.Atan2(dir.y, dir.x) * Mathf.Rad2Deg);
            }
            tr.position = p;
        }));
    }

    public static LTDescr moveLocal(GameObject gameObject, Vector3 to, float time)
    {
        return Vector(gameObject, tr => tr.localPosition, (tr, v) => tr.localPosition = v, _ => to, time);
    }

    public static LTDescr moveLocalX(GameObject gameObject, float to, float time)
    {
        return Vector(gameObject, tr => tr.localPosition, (tr, v) => tr.localPosition = v, from => new Vector3(to, from.y, from.z), time);
    }

    public static LTDescr moveLocalY(GameObject gameObject, float to, float time)
    {
        return Vector(gameObject, tr => tr.localPosition, (tr, v) => tr.localPosition = v, from => new Vector3(from.x, to, from.z), time);
    }

    public static LTDescr scale(GameObject gameObject, Vector3 to, float time)
    {
        return Vector(gameObject, tr => tr.localScale, (tr, v) => tr.localScale = v, _ => to, time);
    }

    public static LTDescr value(float from, float to, float time)
    {
        return Add(new LTDescr(null, time, (d, t) => { if (t >= 0f) d.onUpdate?.Invoke(from + (to - from) * t); }));
    }

    public static LTDescr value(GameObject gameObject, float from, float to, float time)
    {
        return Add(new LTDescr(gameObject, time, (d, t) => { if (t >= 0f) d.onUpdate?.Invoke(from + (to - from) * t); }));
    }

    public static LTDescr value(GameObject gameObject, Action<float> callOnUpdate, float from, float to, float time)
    {
        return value(gameObject, from, to, time).setOnUpdate(callOnUpdate);
    }

    public static LTDescr delayedCall(float delayTime, Action callback)
    {
        return Add(new LTDescr(null, 0f, (d, t) => { })).setDelay(delayTime).setOnComplete(callback);
    }

    public static void cancel(GameObject gameObject) { s_tweens.RemoveAll(t => t.m_target == gameObject); }

    public static void pause(int uniqueId) { SetPaused(uniqueId, true); }
    public static void resume(int uniqueId) { SetPaused(uniqueId, false); }

    static void SetPaused(int id, bool paused)
    {
        foreach (LTDescr t in s_tweens) if (t.id == id) t.paused = paused;
    }

    void Update()
    {
        float dt = Time.deltaTime;
        foreach (LTDescr tween in s_tweens.ToArray())
        {
            if (tween.Advance(dt)) continue;
            s_tweens.Remove(tween);
            if (tween.finished) tween.onComplete?.Invoke();
        }
    }
}

// One tween: waits its delay, then runs from 0 to 1 over its time through its ease.
public class LTDescr
{
    internal readonly GameObject m_target;
    readonly bool m_hasTarget;
    readonly float m_time;
    // Called with -1 when the tween starts (to take its start values), then with each eased ratio.
    readonly Action<LTDescr, float> m_apply;
    float m_delay, m_passed;
    int m_pingPongLoops;
    bool m_started, m_pingPong, m_backwards;
    LeanTweenType m_ease = LeanTweenType.linear;

    internal Vector3 from, to;
    internal bool orientToPath2d, paused, finished;
    internal Action<float> onUpdate;
    internal Action onComplete;

    internal LTDescr(GameObject target, float time, Action<LTDescr, float> apply)
    {
        m_target = target;
        m_hasTarget = target != null;
        m_time = time;
        m_apply = apply;
    }

    public int id { get; internal set; }

    public LTDescr setDelay(float delay) { m_delay = delay; return this; }
    public LTDescr setEase(LeanTweenType easeType) { m_ease = easeType; return this; }
    public LTDescr setEaseInOutQuad() { return setEase(LeanTweenType.easeInOutQuad); }
    public LTDescr setLoopPingPong() { m_pingPong = true; return this; }
    // Goes there and back the given number of times, then completes.
    public LTDescr setLoopPingPong(int loops) { m_pingPongLoops = loops; return setLoopPingPong(); }
    public LTDescr setOnComplete(Action onComplete) { this.onComplete = onComplete; return this; }
    public LTDescr setOnUpdate(Action<float> onUpdate) { this.onUpdate = onUpdate; return this; }
    public LTDescr setOrientToPath2d(bool doesOrient2d) { orientToPath2d = doesOrient2d; return this; }

    // Returns false once the tween is over (finished, or its object destroyed).
    internal bool Advance(float dt)
    {
        if (m_hasTarget && m_target == null) return false;
        if (paused) return true;
        if (m_delay > 0f) { m_delay -= dt; return true; }
        if (!m_started) { m_started = true; m_apply(this, -1f); }
        m_passed += dt;
        float t = m_time > 0f ? Mathf.Clamp01(m_passed / m_time) : 1f;
        m_apply(this, Ease(m_backwards ? 1f - t : t));
        if (t < 1f) return true;
        if (m_pingPong && !(m_backwards && m_pingPongLoops > 0 && --m_pingPongLoops == 0)) { m_backwards = !m_backwards; m_passed = 0f; return true; }
        finished = true;
        return false;
    }

    float Ease(float t)
    {
        switch (m_ease)
        {
            case LeanTweenType.easeInOutQuad: return t < 0.5f ? 2f * t * t : 1f - 2f * (1f - t) * (1f - t);
            case LeanTweenType.easeInOutCubic: return t < 0.5f ? 4f * t * t * t : 1f - 4f * (1f - t) * (1f - t) * (1f - t);
            case LeanTweenType.easeOutBack:
                const float s = 1.70158f;
                float u = t - 1f;
                return u * u * ((s + 1f) * u + s) + 1f;
            default: return t;
        }
    }
}

// Cubic Bézier curves, four points each: start, the control near the end, the control near the start, end.
public class LTBezierPath
{
    readonly Vector3[] m_pts;

    public LTBezierPath(Vector3[] pts_) { m_pts = pts_; }

    internal Vector3 point(float t)
    {
        int curves = m_pts.Length / 4;
        int i = Mathf.Min((int)(t * curves), curves - 1);
        float u = t * curves - i, v = 1f - u;
        Vector3 a = m_pts[i * 4], endControl = m_pts[i * 4 + 1], startControl = m_pts[i * 4 + 2], b = m_pts[i * 4 + 3];
        return a * (v * v * v) + startControl * (3f * v * v * u) + endControl * (3f * v * u * u) + b * (u * u * u);
    }
}
