// Stand-in for the Unity engine API (UnityEngine.Events: UnityEvent, UnityAction): not Unity, only what the game's scripts call; runtime listeners only (no persistent ones).
using System;
using System.Collections.Generic;

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);

    [Serializable]
    public abstract class UnityEventBase
    {
        protected readonly List<Delegate> calls = new List<Delegate>();

        protected void Add(Delegate d) { calls.Add(d); }
        protected void Remove(Delegate d)
        {
            // Removes only the first equal entry, whereas Unity removes every matching one, so a
            // listener added twice stays registered once.
            int i = calls.FindIndex(c => c.Equals(d));
            if (i >= 0) calls.RemoveAt(i);
        }
        public void RemoveAllListeners() { calls.Clear(); }
    }

    [Serializable]
    public class UnityEvent : UnityEventBase
    {
        public void AddListener(UnityAction call) { Add(call); }
        public void Invoke() { foreach (UnityAction a in calls.ToArray()) a(); }
    }

    [Serializable]
    public class UnityEvent<T0> : UnityEventBase
    {
        public void AddListener(UnityAction<T0> call) { Add(call); }
        public void RemoveListener(UnityAction<T0> call) { Remove(call); }
        public void Invoke(T0 arg0) { foreach (UnityAction<T0> a in calls.ToArray()) a(arg0); }
    }
}
