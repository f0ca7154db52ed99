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

    public class AsyncOperation : YieldInstruction
    {
        internal bool done;
        internal string level;
        internal bool additive;

        public bool isDone { get { return done; } }
        /// <summary>
        /// In this stub progress jumps from 0 straight to 1 when the load is done, whereas Unity's
        /// rises through values in between as the load goes on.
        /// </summary>
        public float progress { get { return done ? 1f : 0f; } }

        internal AsyncOperation(bool done) { this.done = done; }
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
        internal Coroutine waitingOn;
        internal List<Coroutine> waiters;

        internal Coroutine() { }
    }

    static class CoroutineRunner
    {
        internal static readonly List<Coroutine> all = new List<Coroutine>();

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

        static bool Ready(Coroutine c)
        {
            if (c.waitingOn != null) return false;
            object y = c.wait;
            if (Time.frameCount <= c.yieldFrame) return false;
            if (y is WaitForSeconds) return Time.time >= c.resumeAt;
            if (y is AsyncOperation) return ((AsyncOperation)y).done;
            // In this stub WaitForFixedUpdate, like null or any other value, resumes on the first
            // pass of a later frame, whereas Unity resumes it after the next physics step.
            return true;
        }

        internal static void Resume()
        {
            foreach (Coroutine c in all.ToArray())
            {
                if (c.finished) continue;
                if (!Alive(c)) Stop(c);
                else if (Ready(c)) Advance(c);
            }
        }

        internal static void Clear()
        {
            foreach (Coroutine c in all.ToArray()) Stop(c);
        }
    }
}
