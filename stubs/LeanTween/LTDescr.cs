// Stand-in for LeanTween's LTDescr: one tween, run by LeanTween in the engine's frame loop. It waits
// its delay, takes the start value, moves the value along its ease each frame, lands on the end value
// and calls its completion callback; a ping-pong loop goes back and forth until cancelled.
using System;
using UnityEngine;

public class LTDescr
{
    private static int s_nextId;

    public int uniqueId { get; private set; }

    internal GameObject target;
    internal bool hasTarget;
    internal bool removed;

    private readonly float m_Duration;
    private readonly Func<Vector4> m_GetFrom;
    private readonly Func<Vector4> m_GetTo;
    private readonly Action<Vector4> m_Apply;
    private readonly Func<float, Vector4, Vector4, Vector4> m_Path;

    private Vector4 m_From;
    private float m_Delay;
    private float m_Elapsed;
    private bool m_Started;
    private bool m_Backward;
    private bool m_PingPong;
    private bool m_IgnoreTimeScale;
    private LeanTweenType m_Ease = LeanTweenType.linear;
    private Action m_OnStart;
    private Action<float> m_OnUpdate;
    private Action m_OnComplete;
    private Action<object> m_OnCompleteParam;
    private object m_OnCompleteParamValue;

    // getFrom reads the value when the tween starts, getTo the end value (read each frame, so a moving
    // target is followed); path, when given, maps the eased ratio to the value instead of a straight line.
    internal LTDescr(GameObject target, float duration, Func<Vector4> getFrom, Func<Vector4> getTo, Action<Vector4> apply,
        Func<float, Vector4, Vector4, Vector4> path = null)
    {
        uniqueId = ++s_nextId;
        this.target = target;
        hasTarget = !ReferenceEquals(target, null);
        m_Duration = duration;
        m_GetFrom = getFrom;
        m_GetTo = getTo;
        m_Apply = apply;
        m_Path = path;
    }

    public LTDescr setEase(LeanTweenType ease) { m_Ease = ease; return this; }
    public LTDescr setDelay(float delay) { m_Delay = delay; return this; }
    public LTDescr setLoopPingPong() { m_PingPong = true; return this; }
    public LTDescr setIgnoreTimeScale(bool ignore) { m_IgnoreTimeScale = ignore; return this; }
    public LTDescr setOnStart(Action onStart) { m_OnStart = onStart; return this; }
    public LTDescr setOnUpdate(Action<float> onUpdate) { m_OnUpdate = onUpdate; return this; }
    public LTDescr setOnComplete(Action onComplete) { m_OnComplete = onComplete; return this; }

    public LTDescr setOnComplete(Action<object> onComplete, object param)
    {
        m_OnCompleteParam = onComplete;
        m_OnCompleteParamValue = param;
        return this;
    }

    // Turning the object along the path is not shown: only its position moves.
    public LTDescr setOrientToPath(bool orient) { return this; }

    // Advances the tween by one frame; returns true when it has finished.
    internal bool Step(float scaledDelta, float unscaledDelta)
    {
        float dt = m_IgnoreTimeScale ? unscaledDelta : scaledDelta;
        if (m_Delay > 0f)
        {
            m_Delay -= dt;
            if (m_Delay > 0f) return false;
            dt = -m_Delay;
            m_Delay = 0f;
        }
        if (!m_Started)
        {
            m_Started = true;
            if (m_GetFrom != null) m_From = m_GetFrom();
            if (m_OnStart != null) m_OnStart();
        }
        m_Elapsed += dt;
        float ratio = m_Duration > 0f ? Mathf.Clamp01(m_Elapsed / m_Duration) : 1f;
        if (ratio >= 1f && m_PingPong)
        {
            Set(m_Backward ? 0f : 1f);
            m_Backward = !m_Backward;
            m_Elapsed = 0f;
            return false;
        }
        Set(m_Backward ? 1f - ratio : ratio);
        if (ratio < 1f) return false;
        if (m_OnComplete != null) m_OnComplete();
        if (m_OnCompleteParam != null) m_OnCompleteParam(m_OnCompleteParamValue);
        return true;
    }

    private void Set(float ratio)
    {
        float e = LeanTween.Ease(m_Ease, ratio);
        if (ratio >= 1f) e = 1f;
        else if (ratio <= 0f) e = 0f;
        Vector4 to = m_GetTo != null ? m_GetTo() : Vector4.zero;
        Vector4 v = m_Path != null ? m_Path(e, m_From, to)
            : new Vector4(m_From.x + (to.x - m_From.x) * e, m_From.y + (to.y - m_From.y) * e,
                m_From.z + (to.z - m_From.z) * e, m_From.w + (to.w - m_From.w) * e);
        if (m_Apply != null) m_Apply(v);
        if (m_OnUpdate != null) m_OnUpdate(v.x);
    }
}
