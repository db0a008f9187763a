// Stand-in for UnityEngine.Events: UnityEvent, UnityEvent<T> and the UnityAction delegates.
using System.Collections.Generic;

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);

    /// <summary>Listeners kept in order; Invoke calls a copy, so a listener may change the list.</summary>
    public abstract class UnityEventBase<A> where A : System.Delegate
    {
        protected readonly List<A> mListeners = new List<A>();
        public void AddListener(A call) { mListeners.Add(call); }
        public void RemoveAllListeners() { mListeners.Clear(); }
    }

    public class UnityEvent : UnityEventBase<UnityAction>
    {
        public void Invoke()
        {
            foreach (UnityAction a in mListeners.ToArray()) a();
        }
    }

    public class UnityEvent<T0> : UnityEventBase<UnityAction<T0>>
    {
        public void Invoke(T0 arg0)
        {
            foreach (UnityAction<T0> a in mListeners.ToArray()) a(arg0);
        }
    }
}
