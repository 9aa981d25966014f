// Stand-in for Unity's engine: UnityEngine.Events (UnityAction delegates and UnityEvents with runtime listeners).
using System;
using System.Collections.Generic;

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);
    public delegate void UnityAction<T0, T1>(T0 arg0, T1 arg1);
    public delegate void UnityAction<T0, T1, T2>(T0 arg0, T1 arg1, T2 arg2);

    public abstract class UnityEventBase
    {
        public abstract void RemoveAllListeners();
        public abstract int listenerCount { get; }
        // Listeners throwing are logged, as Unity does, and the rest still run.
        protected static void Run<TD>(List<TD> listeners, Action<TD> call)
        {
            foreach (TD d in listeners.ToArray())
            {
                try { call(d); }
                catch (Exception e) { Debug.LogException(e); }
            }
        }
    }

    [Serializable]
    public class UnityEvent : UnityEventBase
    {
        readonly List<UnityAction> m_calls = new List<UnityAction>();
        public void AddListener(UnityAction call) { m_calls.Add(call); }
        public void RemoveListener(UnityAction call) { m_calls.Remove(call); }
        public override void RemoveAllListeners() { m_calls.Clear(); }
        public override int listenerCount { get { return m_calls.Count; } }
        public void Invoke() { Run(m_calls, c => c()); }
    }

    [Serializable]
    public class UnityEvent<T0> : UnityEventBase
    {
        readonly List<UnityAction<T0>> m_calls = new List<UnityAction<T0>>();
        public void AddListener(UnityAction<T0> call) { m_calls.Add(call); }
        public void RemoveListener(UnityAction<T0> call) { m_calls.Remove(call); }
        public override void RemoveAllListeners() { m_calls.Clear(); }
        public override int listenerCount { get { return m_calls.Count; } }
        public void Invoke(T0 arg0) { Run(m_calls, c => c(arg0)); }
    }

    [Serializable]
    public class UnityEvent<T0, T1> : UnityEventBase
    {
        readonly List<UnityAction<T0, T1>> m_calls = new List<UnityAction<T0, T1>>();
        public void AddListener(UnityAction<T0, T1> call) { m_calls.Add(call); }
        public void RemoveListener(UnityAction<T0, T1> call) { m_calls.Remove(call); }
        public override void RemoveAllListeners() { m_calls.Clear(); }
        public override int listenerCount { get { return m_calls.Count; } }
        public void Invoke(T0 arg0, T1 arg1) { Run(m_calls, c => c(arg0, arg1)); }
    }
}
