// Stands in for UnityEngine.Coroutine, YieldInstruction, WaitForSeconds, WaitForFixedUpdate, WaitForEndOfFrame and AsyncOperation, with the scheduler that runs them.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public class YieldInstruction
    {
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;

        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    public sealed class WaitForFixedUpdate : YieldInstruction
    {
    }

    public sealed class WaitForEndOfFrame : YieldInstruction
    {
    }

    public class AsyncOperation : YieldInstruction
    {
        internal bool done;
        internal string level;
        internal bool additive;

        public bool isDone { get { return done; } }
        public float progress { get { return done ? 1f : 0f; } }
        public bool allowSceneActivation { get; set; }

        internal AsyncOperation(bool done) { this.done = done; allowSceneActivation = true; }
    }

    // What a coroutine may yield besides the engine's own instructions: it resumes once keepWaiting is false (WWW implements it).
    internal interface IYieldable
    {
        bool keepWaiting { get; }
    }

    public sealed class Coroutine : YieldInstruction
    {
        internal MonoBehaviour owner;
        internal IEnumerator routine;
        internal string methodName;
        internal bool finished;
        internal object wait;
        internal float resumeAt;
        internal int yieldFrame;
        internal int yieldPhase;
        internal Coroutine waitingOn;
        internal List<Coroutine> waiters;

        internal Coroutine() { }
    }

    static class CoroutineRunner
    {
        internal const int UpdatePhase = 1, ResumePhase = 2, EndPhase = 5;
        internal static readonly List<Coroutine> all = new List<Coroutine>();
        static readonly Dictionary<Type, PropertyInfo> isDoneProps = new Dictionary<Type, PropertyInfo>();

        internal static Coroutine Start(MonoBehaviour owner, IEnumerator routine, string name)
        {
            if (routine == null) return null;
            if (!owner || !owner.gameObject.activeInHierarchy || !owner.gameObject.inScene)
            {
                Debug.LogError("Coroutine couldn't be started because the game object '" + owner.name + "' is inactive!");
                return null;
            }
            Coroutine c = new Coroutine { owner = owner, routine = routine, methodName = name };
            owner.coroutines.Add(c);
            all.Add(c);
            Advance(c);
            return c;
        }

        internal static void Stop(Coroutine c)
        {
            if (c.finished) return;
            c.finished = true;
            c.owner.coroutines.Remove(c);
            all.Remove(c);
        }

        static bool Alive(Coroutine c)
        {
            return !c.finished && c.owner && c.owner.gameObject.inScene && c.owner.gameObject.activeInHierarchy;
        }

        // Runs the routine until it yields something to wait for, or ends.
        static void Advance(Coroutine c)
        {
            while (true)
            {
                if (!Alive(c))
                {
                    Stop(c);
                    return;
                }
                bool more;
                try
                {
                    more = c.routine.MoveNext();
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                    more = false;
                }
                if (c.finished) return;
                if (!more)
                {
                    Finish(c);
                    return;
                }
                if (Wait(c, c.routine.Current)) return;
            }
        }

        static void Finish(Coroutine c)
        {
            Stop(c);
            if (c.waiters == null) return;
            foreach (Coroutine w in c.waiters)
            {
                w.waitingOn = null;
                Advance(w);
            }
        }

        // Records what the coroutine waits for; false when it may go on at once.
        static bool Wait(Coroutine c, object y)
        {
            c.wait = y;
            c.yieldFrame = Time.frameCount;
            c.yieldPhase = Engine.phase;
            WaitForSeconds ws = y as WaitForSeconds;
            if (ws != null) c.resumeAt = Time.time + ws.seconds;
            IEnumerator nested = y as IEnumerator;
            Coroutine child = nested != null ? Start(c.owner, nested, null) : y as Coroutine;
            if (child == null) return true;
            if (child.finished) return false;
            if (child.waiters == null) child.waiters = new List<Coroutine>();
            child.waiters.Add(c);
            c.waitingOn = child;
            return true;
        }

        static bool Ready(Coroutine c, int phase)
        {
            if (c.waitingOn != null) return false;
            object y = c.wait;
            if (y is WaitForEndOfFrame) return phase == EndPhase && (Time.frameCount > c.yieldFrame || c.yieldPhase < EndPhase);
            if (phase != ResumePhase || Time.frameCount <= c.yieldFrame) return false;
            if (y is WaitForSeconds) return Time.time >= c.resumeAt;
            if (y is AsyncOperation) return ((AsyncOperation)y).done;
            if (y is IYieldable) return !((IYieldable)y).keepWaiting;
            if (y == null || y is YieldInstruction || y is string || y.GetType().IsPrimitive) return true;
            PropertyInfo p;
            Type t = y.GetType();
            if (!isDoneProps.TryGetValue(t, out p))
            {
                p = t.GetProperty("isDone", BindingFlags.Instance | BindingFlags.Public);
                if (p != null && p.PropertyType != typeof(bool)) p = null;
                isDoneProps[t] = p;
            }
            return p == null || (bool)p.GetValue(y, null);
        }

        internal static void RunPhase(int phase)
        {
            foreach (Coroutine c in all.ToArray())
            {
                if (c.finished) continue;
                if (!Alive(c)) Stop(c);
                else if (Ready(c, phase)) Advance(c);
            }
        }

        internal static void Clear()
        {
            foreach (Coroutine c in all.ToArray()) Stop(c);
        }
    }
}
