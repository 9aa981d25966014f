// Stand-in for LeanTween: tweens of position, scale, rotation, colour, alpha and plain values, run in
// the engine's frame loop (Engine.onFrame) over their duration; a tween whose object is destroyed stops.
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public enum LeanTweenType
{
    linear,
    easeOutQuad,
    easeInOutQuad,
    easeInCubic,
    easeOutCubic,
    easeInOutCubic,
    easeInQuart,
    easeInSine,
    easeOutSine,
    easeInExpo,
    easeOutExpo,
    easeInCirc,
    easeOutCirc,
    easeInOutCirc,
    easeOutBounce,
    easeInBack,
    easeOutBack,
    easeInOutBack,
    easeOutElastic
}

public class LTEvent
{
}

// Cubic Bezier segments given as LeanTween orders them: start, end control, start control, end, ...
public class LTBezierPath
{
    private readonly Vector3[] m_Points;

    public LTBezierPath(Vector3[] pts)
    {
        m_Points = pts;
    }

    internal Vector3 Point(float ratio)
    {
        int segments = Math.Max(1, (m_Points.Length - 1) / 3);
        float f = Mathf.Clamp01(ratio) * segments;
        int s = Math.Min((int)f, segments - 1);
        float t = f - s;
        float u = 1f - t;
        Vector3 a = m_Points[s * 3], c2 = m_Points[s * 3 + 1], c1 = m_Points[s * 3 + 2], d = m_Points[s * 3 + 3];
        return a * (u * u * u) + c1 * (3f * u * u * t) + c2 * (3f * u * t * t) + d * (t * t * t);
    }
}

public static class LeanTween
{
    private static readonly List<LTDescr> s_Tweens = new List<LTDescr>();
    private static bool s_Hooked;

    private static LTDescr Push(LTDescr d)
    {
        if (!s_Hooked)
        {
            s_Hooked = true;
            Engine.onFrame += Update;
            Engine.onReset += s_Tweens.Clear;
        }
        s_Tweens.Add(d);
        return d;
    }

    private static void Update()
    {
        float scaled = Time.deltaTime;
        float unscaled = Time.unscaledDeltaTime;
        foreach (LTDescr d in s_Tweens.ToArray())
        {
            if (d.removed) continue;
            bool done;
            if (d.hasTarget && d.target == null)
            {
                done = true;
            }
            else
            {
                try
                {
                    done = d.Step(scaled, unscaled);
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                    done = true;
                }
            }
            if (done)
            {
                d.removed = true;
                s_Tweens.Remove(d);
            }
        }
    }

    private static Vector4 V(float x) { return new Vector4(x, 0f, 0f, 0f); }
    private static Vector4 V(Color c) { return new Vector4(c.r, c.g, c.b, c.a); }
    private static Color C(Vector4 v) { return new Color(v.x, v.y, v.z, v.w); }

    private static LTDescr Tween(GameObject go, float time, Func<Vector4> from, Vector4 to, Action<Vector4> apply)
    {
        return Push(new LTDescr(go, time, from, () => to, apply));
    }

    // Position, scale and rotation
    public static LTDescr move(GameObject go, Vector3 to, float time)
    {
        Transform t = go.transform;
        return Tween(go, time, () => t.position, to, v => t.position = v);
    }

    public static LTDescr move(GameObject go, Transform to, float time)
    {
        Transform t = go.transform;
        return Push(new LTDescr(go, time, () => t.position, () => to == null ? t.position : to.position, v => t.position = v));
    }

    public static LTDescr move(GameObject go, LTBezierPath path, float time)
    {
        Transform t = go.transform;
        return Push(new LTDescr(go, time, null, null, v => t.position = v, (e, from, to) => path.Point(e)));
    }

    // A RectTransform moves by its anchored position.
    public static LTDescr move(RectTransform rt, Vector3 to, float time)
    {
        return Tween(rt.gameObject, time, () => rt.anchoredPosition3D, to, v => rt.anchoredPosition3D = v);
    }

    public static LTDescr moveLocal(GameObject go, Vector3 to, float time)
    {
        Transform t = go.transform;
        return Tween(go, time, () => t.localPosition, to, v => t.localPosition = v);
    }

    public static LTDescr moveLocalX(GameObject go, float to, float time)
    {
        Transform t = go.transform;
        return Tween(go, time, () => V(t.localPosition.x), V(to), v => t.localPosition = new Vector3(v.x, t.localPosition.y, t.localPosition.z));
    }

    public static LTDescr moveLocalY(GameObject go, float to, float time)
    {
        Transform t = go.transform;
        return Tween(go, time, () => V(t.localPosition.y), V(to), v => t.localPosition = new Vector3(t.localPosition.x, v.x, t.localPosition.z));
    }

    public static LTDescr scale(GameObject go, Vector3 to, float time)
    {
        Transform t = go.transform;
        return Tween(go, time, () => t.localScale, to, v => t.localScale = v);
    }

    public static LTDescr scale(RectTransform rt, Vector3 to, float time)
    {
        return scale(rt.gameObject, to, time);
    }

    public static LTDescr scaleX(GameObject go, float to, float time)
    {
        Transform t = go.transform;
        return Tween(go, time, () => V(t.localScale.x), V(to), v => t.localScale = new Vector3(v.x, t.localScale.y, t.localScale.z));
    }

    public static LTDescr scaleY(GameObject go, float to, float time)
    {
        Transform t = go.transform;
        return Tween(go, time, () => V(t.localScale.y), V(to), v => t.localScale = new Vector3(t.localScale.x, v.x, t.localScale.z));
    }

    public static LTDescr rotate(GameObject go, Vector3 to, float time)
    {
        Transform t = go.transform;
        return Tween(go, time, () => t.eulerAngles, to, v => t.eulerAngles = v);
    }

    public static LTDescr rotateLocal(GameObject go, Vector3 to, float time)
    {
        Transform t = go.transform;
        return Tween(go, time, () => t.localEulerAngles, to, v => t.localEulerAngles = v);
    }

    public static LTDescr rotateZ(GameObject go, float to, float time)
    {
        Transform t = go.transform;
        return Tween(go, time, () => V(t.localEulerAngles.z), V(to), v => t.localEulerAngles = new Vector3(t.localEulerAngles.x, t.localEulerAngles.y, v.x));
    }

    // Colour and alpha: a sprite's colour, else a UI graphic's, else the renderer's material colour.
    private static Func<Color> GetColor(GameObject go)
    {
        SpriteRenderer sr = go.GetComponent<SpriteRenderer>();
        if (sr != null) return () => sr.color;
        Graphic g = go.GetComponent<Graphic>();
        if (g != null) return () => g.color;
        Renderer r = go.GetComponent<Renderer>();
        if (r != null) return () => r.material.color;
        return () => Color.white;
    }

    private static Action<Color> SetColor(GameObject go)
    {
        SpriteRenderer sr = go.GetComponent<SpriteRenderer>();
        if (sr != null) return c => sr.color = c;
        Graphic g = go.GetComponent<Graphic>();
        if (g != null) return c => g.color = c;
        Renderer r = go.GetComponent<Renderer>();
        if (r != null) return c => r.material.color = c;
        return c => { };
    }

    private static LTDescr ColorTween(GameObject go, Func<Color> get, Action<Color> set, Color to, float time)
    {
        return Tween(go, time, () => V(get()), V(to), v => set(C(v)));
    }

    private static LTDescr AlphaTween(GameObject go, Func<Color> get, Action<Color> set, float to, float time)
    {
        return Tween(go, time, () => V(get().a), V(to), v =>
        {
            Color c = get();
            c.a = v.x;
            set(c);
        });
    }

    public static LTDescr color(GameObject go, Color to, float time)
    {
        return ColorTween(go, GetColor(go), SetColor(go), to, time);
    }

    public static LTDescr color(RectTransform rt, Color to, float time)
    {
        return color(rt.gameObject, to, time);
    }

    public static LTDescr alpha(GameObject go, float to, float time)
    {
        return AlphaTween(go, GetColor(go), SetColor(go), to, time);
    }

    public static LTDescr alpha(RectTransform rt, float to, float time)
    {
        return alpha(rt.gameObject, to, time);
    }

    public static LTDescr colorText(RectTransform rt, Color to, float time)
    {
        Text text = rt.GetComponent<Text>();
        return ColorTween(rt.gameObject, () => text.color, c => text.color = c, to, time);
    }

    public static LTDescr alphaText(RectTransform rt, float to, float time)
    {
        Text text = rt.GetComponent<Text>();
        return AlphaTween(rt.gameObject, () => text.color, c => text.color = c, to, time);
    }

    public static LTDescr alphaCanvas(CanvasGroup group, float to, float time)
    {
        return Tween(group.gameObject, time, () => V(group.alpha), V(to), v => group.alpha = v.x);
    }

    // Plain values, passed to setOnUpdate or the given callback.
    public static LTDescr value(GameObject go, float from, float to, float time)
    {
        return Tween(go, time, () => V(from), V(to), null);
    }

    public static LTDescr value(GameObject go, Action<float> callOnUpdate, float from, float to, float time)
    {
        return value(go, from, to, time).setOnUpdate(callOnUpdate);
    }

    public static LTDescr delayedCall(float delayTime, Action callback)
    {
        return Push(new LTDescr(null, delayTime, null, null, null)).setOnComplete(callback);
    }

    public static void cancel(GameObject go)
    {
        foreach (LTDescr d in s_Tweens.ToArray())
        {
            if (d.hasTarget && d.target == go) Remove(d);
        }
    }

    public static void cancel(int uniqueId)
    {
        LTDescr d = s_Tweens.Find(x => x.uniqueId == uniqueId);
        if (d != null) Remove(d);
    }

    private static void Remove(LTDescr d)
    {
        d.removed = true;
        s_Tweens.Remove(d);
    }

    private static readonly Dictionary<int, List<Action<LTEvent>>> s_Listeners = new Dictionary<int, List<Action<LTEvent>>>();

    // Listeners hear the events sent with dispatchEvent.
    public static void addListener(int eventId, Action<LTEvent> callback)
    {
        List<Action<LTEvent>> listeners;
        if (!s_Listeners.TryGetValue(eventId, out listeners))
        {
            s_Listeners[eventId] = listeners = new List<Action<LTEvent>>();
        }
        listeners.Add(callback);
    }

    public static void dispatchEvent(int eventId)
    {
        List<Action<LTEvent>> listeners;
        if (s_Listeners.TryGetValue(eventId, out listeners))
        {
            foreach (Action<LTEvent> callback in listeners.ToArray())
            {
                callback(new LTEvent());
            }
        }
    }

    internal static float Ease(LeanTweenType type, float t)
    {
        const float s = 1.70158f;
        switch (type)
        {
            case LeanTweenType.easeOutQuad: return 1f - (1f - t) * (1f - t);
            case LeanTweenType.easeInOutQuad: return t < 0.5f ? 2f * t * t : 1f - 2f * (1f - t) * (1f - t);
            case LeanTweenType.easeInCubic: return t * t * t;
            case LeanTweenType.easeOutCubic: return 1f - Mathf.Pow(1f - t, 3f);
            case LeanTweenType.easeInOutCubic: return t < 0.5f ? 4f * t * t * t : 1f - Mathf.Pow(2f - 2f * t, 3f) / 2f;
            case LeanTweenType.easeInQuart: return t * t * t * t;
            case LeanTweenType.easeInSine: return 1f - Mathf.Cos(t * Mathf.PI / 2f);
            case LeanTweenType.easeOutSine: return Mathf.Sin(t * Mathf.PI / 2f);
            case LeanTweenType.easeInExpo: return t <= 0f ? 0f : Mathf.Pow(2f, 10f * t - 10f);
            case LeanTweenType.easeOutExpo: return t >= 1f ? 1f : 1f - Mathf.Pow(2f, -10f * t);
            case LeanTweenType.easeInCirc: return 1f - Mathf.Sqrt(1f - t * t);
            case LeanTweenType.easeOutCirc: return Mathf.Sqrt(1f - (t - 1f) * (t - 1f));
            case LeanTweenType.easeInOutCirc:
                return t < 0.5f ? (1f - Mathf.Sqrt(1f - 4f * t * t)) / 2f : (Mathf.Sqrt(1f - Mathf.Pow(2f - 2f * t, 2f)) + 1f) / 2f;
            case LeanTweenType.easeOutBounce: return Bounce(t);
            case LeanTweenType.easeInBack: return t * t * ((s + 1f) * t - s);
            case LeanTweenType.easeOutBack: return 1f + (t - 1f) * (t - 1f) * ((s + 1f) * (t - 1f) + s);
            case LeanTweenType.easeInOutBack:
                const float s2 = s * 1.525f;
                return t < 0.5f ? 2f * t * t * ((s2 + 1f) * 2f * t - s2)
                    : 1f + 2f * (t - 1f) * (t - 1f) * ((s2 + 1f) * (2f * t - 2f) + s2);
            case LeanTweenType.easeOutElastic:
                return t <= 0f || t >= 1f ? t : Mathf.Pow(2f, -10f * t) * Mathf.Sin((t * 10f - 0.75f) * 2f * Mathf.PI / 3f) + 1f;
            default: return t;
        }
    }

    private static float Bounce(float t)
    {
        const float n = 7.5625f, d = 2.75f;
        if (t < 1f / d) return n * t * t;
        if (t < 2f / d) { t -= 1.5f / d; return n * t * t + 0.75f; }
        if (t < 2.5f / d) { t -= 2.25f / d; return n * t * t + 0.9375f; }
        t -= 2.625f / d;
        return n * t * t + 0.984375f;
    }
}
