// Stand-in for Unity's coroutines: yield instructions and the scheduler the frame loop runs.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class YieldInstruction { }

    public abstract class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }
        public object Current { get { return null; } }
        public bool MoveNext() { return keepWaiting; }
        public virtual void Reset() { }
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float m_Seconds;
        public WaitForSeconds(float seconds) { m_Seconds = seconds; }
    }

    public sealed class WaitForEndOfFrame : YieldInstruction { }

    /// <summary>Scene loads and web requests; subclasses finish by calling SetDone or by overriding isDone.</summary>
    public class AsyncOperation : YieldInstruction
    {
        volatile bool m_IsDone;
        Action<AsyncOperation> m_Completed;

        public virtual bool isDone { get { return m_IsDone; } }
        /// <summary>
        /// Progress is 0 until the operation is done and then 1, with no steps between, unlike
        /// Unity, which reports partial progress as the operation runs.
        /// </summary>
        public virtual float progress { get { return isDone ? 1f : 0f; } }
        public bool allowSceneActivation { get; set; } = true;
        public int priority { get; set; }

        public event Action<AsyncOperation> completed
        {
            add { if (isDone) value(this); else m_Completed += value; }
            remove { m_Completed -= value; }
        }

        internal void SetDone()
        {
            if (m_IsDone) return;
            m_IsDone = true;
            Action<AsyncOperation> c = m_Completed;
            m_Completed = null;
            if (c != null) c(this);
        }
    }

    public sealed class Coroutine : YieldInstruction
    {
        internal readonly MonoBehaviour m_Owner;
        internal readonly IEnumerator m_Routine;
        internal readonly Stack<IEnumerator> m_Stack = new Stack<IEnumerator>();
        internal object m_Wait;            // what the top enumerator yielded
        internal double m_WaitUntilTime;   // for WaitForSeconds
        internal int m_NotBeforeFrame;     // a step never runs twice in one frame
        internal bool m_Done;

        internal Coroutine(MonoBehaviour owner, IEnumerator routine)
        {
            m_Owner = owner;
            m_Routine = routine;
            m_Stack.Push(routine);
        }
    }

    internal static class Coroutines
    {
        static readonly List<Coroutine> s_Running = new List<Coroutine>();

        internal static Coroutine Start(MonoBehaviour owner, IEnumerator routine)
        {
            var co = new Coroutine(owner, routine);
            s_Running.Add(co);
            Step(co);
            return co;
        }

        internal static void Stop(Coroutine co) { co.m_Done = true; }

        internal static void Stop(MonoBehaviour owner, IEnumerator routine)
        {
            foreach (Coroutine co in s_Running)
                if (ReferenceEquals(co.m_Owner, owner) && ReferenceEquals(co.m_Routine, routine)) co.m_Done = true;
        }

        internal static void StopAll(MonoBehaviour owner)
        {
            foreach (Coroutine co in s_Running)
                if (ReferenceEquals(co.m_Owner, owner)) co.m_Done = true;
        }

        static bool OwnerAlive(Coroutine co)
        {
            MonoBehaviour o = co.m_Owner;
            return !o.m_Destroyed && o.gameObject.activeInHierarchy;
        }

        // Runs the coroutine until it yields something to wait for (or ends).
        static void Step(Coroutine co)
        {
            co.m_Wait = null;
            while (!co.m_Done)
            {
                if (!OwnerAlive(co)) { co.m_Done = true; return; }
                IEnumerator top = co.m_Stack.Peek();
                bool moved;
                try { moved = top.MoveNext(); }
                catch (Exception e)
                {
                    Debug.LogException(e);
                    co.m_Done = true;
                    return;
                }
                if (!moved)
                {
                    co.m_Stack.Pop();
                    if (co.m_Stack.Count == 0) { co.m_Done = true; return; }
                    continue;
                }
                object y = top.Current;
                if (y is IEnumerator nested && !(y is CustomYieldInstruction)) { co.m_Stack.Push(nested); continue; }
                co.m_Wait = y;
                co.m_NotBeforeFrame = Runtime.s_FrameCount + (Runtime.s_InFrame ? 1 : 0);
                if (y is WaitForSeconds ws) co.m_WaitUntilTime = Time.s_Time + ws.m_Seconds;
                return;
            }
        }

        static bool Ready(Coroutine co, bool endOfFrame)
        {
            object w = co.m_Wait;
            if (w is WaitForEndOfFrame) return endOfFrame;
            if (endOfFrame) return false;
            if (co.m_NotBeforeFrame > Runtime.s_FrameCount) return false;
            if (w == null) return true;
            if (w is WaitForSeconds) return Time.s_Time >= co.m_WaitUntilTime - 1e-6;
            if (w is AsyncOperation op) return op.isDone;
            if (w is CustomYieldInstruction cy)
            {
                try { return !cy.keepWaiting; }
                catch (Exception e) { Debug.LogException(e); co.m_Done = true; return false; }
            }
            if (w is Coroutine other) return other.m_Done;
            return true;
        }

        /// <summary>Resumes coroutines whose wait is over (endOfFrame: those waiting for WaitForEndOfFrame).</summary>
        internal static void Run(bool endOfFrame)
        {
            Coroutine[] snapshot = s_Running.ToArray();
            foreach (Coroutine co in snapshot)
            {
                if (co.m_Done) continue;
                if (!OwnerAlive(co)) { co.m_Done = true; continue; }
                if (Ready(co, endOfFrame) && !co.m_Done) Step(co);
            }
            s_Running.RemoveAll(c => c.m_Done);
        }

        static bool KeepWaiting(CustomYieldInstruction cy)
        {
            try { return cy.keepWaiting; } catch (Exception) { return false; }
        }

        /// <summary>True while a coroutine waits on a request, a custom instruction or a short WaitForSeconds.</summary>
        internal static bool AnyBusy()
        {
            foreach (Coroutine co in s_Running)
            {
                if (co.m_Done || !OwnerAlive(co)) continue;
                object w = co.m_Wait;
                if (w is AsyncOperation op && !op.isDone) return true;
                if (w is CustomYieldInstruction cy && KeepWaiting(cy)) return true;
                if (w is WaitForSeconds && co.m_WaitUntilTime - Time.s_Time < 2.0) return true;
            }
            return false;
        }
    }
}
