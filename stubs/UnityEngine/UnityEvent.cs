// Stand-in for UnityEngine.Events: UnityAction delegates and UnityEvents that hold and invoke their listeners.
using System;
using System.Collections.Generic;

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);
    public delegate void UnityAction<T0, T1>(T0 arg0, T1 arg1);
    public delegate void UnityAction<T0, T1, T2>(T0 arg0, T1 arg1, T2 arg2);
    public delegate void UnityAction<T0, T1, T2, T3>(T0 arg0, T1 arg1, T2 arg2, T3 arg3);

    /// <summary>
    /// Instantiate gives a clone an event of the same type with the listeners that are methods of objects in the copied
    /// hierarchy (as the inspector wires them), bound to their copies; other listeners, added at run time, are not copied.
    /// </summary>
    [Serializable]
    public abstract class UnityEventBase
    {
        internal abstract System.Collections.IList Calls { get; }

        internal UnityEventBase Copy(IDictionary<Object, Object> map)
        {
            var copy = (UnityEventBase)Activator.CreateInstance(GetType());
            foreach (Delegate call in Calls)
                if (call.Target is Object target && map.TryGetValue(target, out var clone)) copy.Calls.Add(Delegate.CreateDelegate(call.GetType(), clone, call.Method));
            return copy;
        }
    }

    [Serializable]
    public class UnityEvent : UnityEventBase
    {
        private readonly List<UnityAction> _listeners = new List<UnityAction>();
        internal override System.Collections.IList Calls { get { return _listeners; } }

        public void AddListener(UnityAction call) { _listeners.Add(call); }
        public void RemoveListener(UnityAction call) { _listeners.Remove(call); }
        public void RemoveAllListeners() { _listeners.Clear(); }
        public void Invoke() { foreach (var l in _listeners.ToArray()) l(); }
    }

    [Serializable]
    public class UnityEvent<T0> : UnityEventBase
    {
        private readonly List<UnityAction<T0>> _listeners = new List<UnityAction<T0>>();
        internal override System.Collections.IList Calls { get { return _listeners; } }

        public void AddListener(UnityAction<T0> call) { _listeners.Add(call); }
        public void RemoveListener(UnityAction<T0> call) { _listeners.Remove(call); }
        public void Invoke(T0 arg0) { foreach (var l in _listeners.ToArray()) l(arg0); }
    }
}
