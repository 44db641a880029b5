// Stand-in for the Unity engine API (UnityEngine.MonoBehaviour, coroutines and yield instructions): not Unity, only what the game's scripts call.
using System;
using System.Collections;
using System.Reflection;

namespace UnityEngine
{
    public class MonoBehaviour : Behaviour
    {
        internal bool awoken, started, onEnabled;

        public static void print(object message) { Debug.Log(message); }

        public Coroutine StartCoroutine(IEnumerator routine) { return Run(routine); }
        public Coroutine StartCoroutine(string methodName) { return StartCoroutine(methodName, null); }
        public Coroutine StartCoroutine(string methodName, object value)
        {
            MethodInfo m = UnityHost.FindMethod(GetType(), methodName, value);
            if (m == null)
            {
                Debug.LogError("Coroutine '" + methodName + "' couldn't be started!");
                return null;
            }
            object r = m.Invoke(this, BindingFlags.DoNotWrapExceptions, null, m.GetParameters().Length == 0 ? null : new[] { value }, null);
            return Run((IEnumerator)r);
        }

        Coroutine Run(IEnumerator routine)
        {
            if (!go.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + name + "' is inactive!");
                return null;
            }
            Coroutine c = new Coroutine { it = routine, owner = this };
            UnityHost.routines.Add(c);
            c.Step();
            return c;
        }

        public void StopCoroutine(IEnumerator routine)
        {
            foreach (Coroutine c in UnityHost.routines.ToArray()) if (ReferenceEquals(c.owner, this) && c.it == routine) c.Stop();
        }
        public void StopCoroutine(Coroutine routine)
        {
            if (routine != null && ReferenceEquals(routine.owner, this)) routine.Stop();
        }
        public void StopAllCoroutines()
        {
            foreach (Coroutine c in UnityHost.routines.ToArray()) if (ReferenceEquals(c.owner, this)) c.Stop();
        }
    }

    public class YieldInstruction { }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    public sealed class WaitForFixedUpdate : YieldInstruction { }

    public abstract class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }
        public object Current { get { return null; } }
        public bool MoveNext() { return keepWaiting; }
        public virtual void Reset() { }
    }

    /// <summary>
    /// Only isDone exists here. Unity's AsyncOperation also has progress, priority,
    /// allowSceneActivation and a completed event.
    /// </summary>
    public class AsyncOperation : YieldInstruction
    {
        public bool isDone { get; internal set; }
    }

    public sealed class Coroutine : YieldInstruction
    {
        internal IEnumerator it;
        internal MonoBehaviour owner;
        internal object wait;
        internal double until;
        internal int frame;
        internal bool done;

        internal void Stop()
        {
            done = true;
            UnityHost.Drop(UnityHost.routines, this);
        }

        internal bool Ready(int phase)
        {
            if (done) return false;
            object w = wait;
            if (phase == 1) return w is WaitForFixedUpdate;
            if (w is WaitForFixedUpdate || w is Coroutine || frame == Time.frames) return false;
            if (w is WaitForSeconds) return Time.t >= until;
            if (w is CustomYieldInstruction cy) return !cy.keepWaiting;
            if (w is AsyncOperation ao) return ao.isDone;
            return true;
        }

        internal void Step()
        {
            if (done) return;
            frame = Time.frames;
            bool more;
            try
            {
                more = it.MoveNext();
            }
            catch (Exception e)
            {
                UnityHost.Report(e);
                more = false;
            }
            if (done) return;
            if (!more)
            {
                Stop();
                foreach (Coroutine c in UnityHost.routines.ToArray()) if (c.wait == this) c.Step();
                return;
            }
            wait = it.Current;
            if (wait is WaitForSeconds ws) until = Time.t + ws.seconds;
            else if (wait is IEnumerator e && !(wait is CustomYieldInstruction)) wait = owner.StartCoroutine(e);
            if (wait is Coroutine c2 && c2.done) wait = null;
        }
    }
}
