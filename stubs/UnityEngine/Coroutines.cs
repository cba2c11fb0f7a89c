// Stand-in for the Unity engine: coroutines and their yield instructions (null, WaitForSeconds in
// scaled time, WaitForSecondsRealtime, WaitForEndOfFrame, WaitForFixedUpdate, nested IEnumerator,
// Coroutine, CustomYieldInstruction), and MonoBehaviour.Invoke timers.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class YieldInstruction { }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal float m_Seconds;
        public WaitForSeconds(float seconds) { m_Seconds = seconds; }
    }

    /// <summary>
    /// This stub resumes it after LateUpdate in the same Step, because nothing is rendered, whereas
    /// Unity resumes it once the frame has been rendered.
    /// </summary>
    public sealed class WaitForEndOfFrame : YieldInstruction { }
    public sealed class WaitForFixedUpdate : YieldInstruction { }

    public abstract class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }
        public object Current => null;
        public bool MoveNext() => keepWaiting;
        public virtual void Reset() { }
    }

    public class WaitForSecondsRealtime : CustomYieldInstruction
    {
        float m_WaitUntilTime = -1f;
        public float waitTime { get; set; }
        public WaitForSecondsRealtime(float time) { waitTime = time; }
        public override bool keepWaiting
        {
            get
            {
                // Time.realtimeSinceStartup advances by a fixed 1/60 s per Step in this stub, so
                // the wait counts simulated frames rather than wall-clock time as in Unity.
                if (m_WaitUntilTime < 0f) m_WaitUntilTime = Time.realtimeSinceStartup + waitTime;
                bool wait = Time.realtimeSinceStartup < m_WaitUntilTime;
                if (!wait) Reset();
                return wait;
            }
        }
        public override void Reset() { m_WaitUntilTime = -1f; }
    }

    public class AsyncOperation : YieldInstruction
    {
        /// <summary>
        /// isDone starts true in this stub, whereas a Unity AsyncOperation reads false until its
        /// work has finished; progress and the completed event are absent here.
        /// </summary>
        public bool isDone { get; internal set; } = true;
    }

    public sealed class Coroutine : YieldInstruction
    {
        internal MonoBehaviour m_Owner;
        internal IEnumerator m_Routine;      // the enumerator given to StartCoroutine
        internal string m_MethodName;
        internal readonly Stack<IEnumerator> m_Stack = new Stack<IEnumerator>();
        internal bool m_Done;
        // what it waits for
        internal enum Wait { Frame, Seconds, EndOfFrame, FixedUpdate, Coroutine }
        internal Wait m_Wait;
        internal float m_ResumeTime;
        internal int m_YieldFrame;
        internal Coroutine m_WaitFor;
        internal bool m_Running;
        internal Coroutine() { }
    }

    internal static class Coroutines
    {
        internal static readonly List<Coroutine> s_Active = new List<Coroutine>();

        internal static void Clear() { foreach (var c in s_Active) c.m_Done = true; s_Active.Clear(); }

        internal static Coroutine Start(MonoBehaviour owner, IEnumerator routine, string methodName)
        {
            var co = new Coroutine { m_Owner = owner, m_Routine = routine, m_MethodName = methodName };
            co.m_Stack.Push(routine);
            s_Active.Add(co);
            Advance(co);
            return co;
        }

        // Runs the coroutine until it yields something to wait for, or ends.
        internal static void Advance(Coroutine co)
        {
            if (co.m_Done || co.m_Running) return;
            co.m_Running = true;
            try
            {
                while (!co.m_Done && co.m_Stack.Count > 0)
                {
                    var top = co.m_Stack.Peek();
                    bool more;
                    try { more = top.MoveNext(); }
                    catch (Exception e)
                    {
                        EngineLoop.ReportException(e, co.m_Owner);
                        Finish(co);
                        return;
                    }
                    if (co.m_Done) return; // stopped from inside
                    if (!more)
                    {
                        co.m_Stack.Pop();
                        continue;
                    }
                    object y = top.Current;
                    co.m_YieldFrame = Time.frameCount;
                    switch (y)
                    {
                        case null:
                            co.m_Wait = Coroutine.Wait.Frame; return;
                        case WaitForSeconds w:
                            co.m_Wait = Coroutine.Wait.Seconds; co.m_ResumeTime = Time.time + w.m_Seconds; return;
                        case WaitForEndOfFrame _:
                            co.m_Wait = Coroutine.Wait.EndOfFrame; return;
                        case WaitForFixedUpdate _:
                            co.m_Wait = Coroutine.Wait.FixedUpdate; return;
                        case Coroutine other:
                            if (other.m_Done) continue;
                            co.m_Wait = Coroutine.Wait.Coroutine; co.m_WaitFor = other; return;
                        case CustomYieldInstruction cy:
                            // checked each frame: keepWaiting
                            if (!cy.keepWaiting) continue;
                            co.m_Stack.Push(cy);
                            co.m_Wait = Coroutine.Wait.Frame; return;
                        case IEnumerator nested:
                            co.m_Stack.Push(nested);
                            continue;
                        // Both branches resume on the next frame, so a yielded AsyncOperation that
                        // is not done still holds the coroutine for only one frame here, whereas
                        // Unity holds it until the operation completes.
                        case AsyncOperation op:
                            if (op.isDone) { co.m_Wait = Coroutine.Wait.Frame; return; }
                            co.m_Wait = Coroutine.Wait.Frame; return;
                        default:
                            co.m_Wait = Coroutine.Wait.Frame; return;
                    }
                }
                if (!co.m_Done) Finish(co);
            }
            finally { co.m_Running = false; }
            if (co.m_Done) ResumeWaitersOf(co);
        }

        // a coroutine waiting on one that has just ended goes on in the same frame
        static void ResumeWaitersOf(Coroutine done)
        {
            foreach (var w in s_Active.ToArray())
                if (!w.m_Done && !w.m_Running && w.m_Wait == Coroutine.Wait.Coroutine && ReferenceEquals(w.m_WaitFor, done)
                    && w.m_Owner && w.m_Owner.gameObject.activeInHierarchy)
                    Advance(w);
        }

        static void Finish(Coroutine co)
        {
            co.m_Done = true;
            co.m_Stack.Clear();
            s_Active.Remove(co);
        }

        // Resume the coroutines waiting for the given phase.
        internal static void Run(Coroutine.Wait phase)
        {
            if (s_Active.Count == 0) return;
            int frame = Time.frameCount;
            foreach (var co in s_Active.ToArray())
            {
                if (co.m_Done || co.m_Running) continue;
                if (!co.m_Owner || !co.m_Owner.gameObject.activeInHierarchy) { Finish(co); continue; }
                bool resume = false;
                switch (co.m_Wait)
                {
                    case Coroutine.Wait.Frame:
                        resume = phase == Coroutine.Wait.Frame && co.m_YieldFrame < frame; break;
                    case Coroutine.Wait.Seconds:
                        resume = phase == Coroutine.Wait.Frame && co.m_YieldFrame < frame && Time.time >= co.m_ResumeTime; break;
                    case Coroutine.Wait.Coroutine:
                        resume = phase == Coroutine.Wait.Frame && co.m_WaitFor.m_Done; break;
                    case Coroutine.Wait.EndOfFrame:
                        resume = phase == Coroutine.Wait.EndOfFrame; break;
                    case Coroutine.Wait.FixedUpdate:
                        resume = phase == Coroutine.Wait.FixedUpdate; break;
                }
                if (resume) Advance(co);
            }
        }

        internal static void Stop(MonoBehaviour owner, Coroutine co)
        {
            Finish(co);
        }
        internal static void Stop(MonoBehaviour owner, IEnumerator routine)
        {
            foreach (var co in s_Active.ToArray())
                if (co.m_Owner == owner && ReferenceEquals(co.m_Routine, routine)) Finish(co);
        }
        internal static void StopAll(MonoBehaviour owner)
        {
            foreach (var co in s_Active.ToArray())
                if (ReferenceEquals(co.m_Owner, owner)) Finish(co);
        }
    }

    internal static class Invokes
    {
        sealed class Entry { public MonoBehaviour owner; public string method; public float time; public float repeat; public bool dead; }
        static readonly List<Entry> s_Entries = new List<Entry>();

        internal static void Clear() => s_Entries.Clear();

        internal static void Cancel(MonoBehaviour owner, string method)
        {
            foreach (var e in s_Entries) if (ReferenceEquals(e.owner, owner) && (method == null || e.method == method)) e.dead = true;
            s_Entries.RemoveAll(e => e.dead);
        }
        internal static void Run()
        {
            if (s_Entries.Count == 0) return;
            foreach (var e in s_Entries.ToArray())
            {
                if (e.dead) continue;
                if (!e.owner) { e.dead = true; continue; }
                if (Time.time < e.time) continue;
                if (!e.owner.gameObject.activeInHierarchy && e.repeat <= 0f) { continue; }
                if (e.repeat > 0f) e.time += e.repeat; else e.dead = true;
                EngineLoop.SendMessageTo(e.owner, e.method, null);
            }
            s_Entries.RemoveAll(e => e.dead);
        }
    }
}
