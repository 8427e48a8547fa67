// Stand-in for the Unity engine: UnityEngine.Events (UnityEvent and UnityAction).
using System;
using System.Collections.Generic;

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);
    public delegate void UnityAction<T0, T1>(T0 arg0, T1 arg1);

    /// <summary>Listeners run in the order they were added; one that throws is logged and the rest still run.</summary>
    [Serializable]
    public abstract class UnityEventBase
    {
        internal List<Delegate> listeners = new List<Delegate>();

        protected void AddDelegate(Delegate d) { if (d != null) listeners.Add(d); }
        protected void RemoveDelegate(Delegate d) => listeners.Remove(d);

        protected void InvokeAll(params object[] args)
        {
            foreach (var d in listeners.ToArray()) Engine.Invoke(() => d.DynamicInvoke(args));
        }

        internal UnityEventBase CloneRemapped(Dictionary<object, object> map)
        {
            var copy = (UnityEventBase)MemberwiseClone();
            copy.listeners = new List<Delegate>();
            // Listeners added with AddListener are carried over to the clone here, while Unity
            // does not serialize them, so an instantiated copy there starts without them.
            foreach (var d in listeners) copy.listeners.Add(Engine.RemapDelegate(d, map, 0));
            return copy;
        }
    }

    [Serializable]
    public class UnityEvent : UnityEventBase
    {
        public void AddListener(UnityAction call) => AddDelegate(call);
        public void RemoveListener(UnityAction call) => RemoveDelegate(call);
        public void Invoke() => InvokeAll();
    }

    [Serializable]
    public class UnityEvent<T0> : UnityEventBase
    {
        public void AddListener(UnityAction<T0> call) => AddDelegate(call);
        public void RemoveListener(UnityAction<T0> call) => RemoveDelegate(call);
        public void Invoke(T0 arg0) => InvokeAll(arg0);
    }

    [Serializable]
    public class UnityEvent<T0, T1> : UnityEventBase
    {
        public void AddListener(UnityAction<T0, T1> call) => AddDelegate(call);
        public void RemoveListener(UnityAction<T0, T1> call) => RemoveDelegate(call);
        public void Invoke(T0 arg0, T1 arg1) => InvokeAll(arg0, arg1);
    }
}
