// Stand-in for UnityEngine's coroutines and yield instructions, driven by PlayerLoop (engine not available).
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class YieldInstruction
    {
        // Hook for other stand-in waits (async operations): resume once this turns false.
        internal virtual bool KeepWaiting() { return false; }
    }

    public class WaitForSeconds : YieldInstruction
    {
        internal readonly float m_seconds;
        public WaitForSeconds(float seconds) { m_seconds = seconds; }
    }

    public sealed class WaitForEndOfFrame : YieldInstruction { }
    public sealed class WaitForFixedUpdate : YieldInstruction { }

    public abstract class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }
        public object Current { get { return null; } }
        public bool MoveNext() { return keepWaiting; }
        public virtual void Reset() { }
    }

    public class WaitForSecondsRealtime : CustomYieldInstruction
    {
        readonly float m_until;
        public WaitForSecondsRealtime(float time) { m_until = Time.realtimeSinceStartup + time; }
        public override bool keepWaiting { get { return Time.realtimeSinceStartup < m_until; } }
    }

    public sealed class WaitUntil : CustomYieldInstruction
    {
        readonly Func<bool> m_predicate;
        public WaitUntil(Func<bool> predicate) { m_predicate = predicate; }
        public override bool keepWaiting { get { return !m_predicate(); } }
    }

    public sealed class WaitWhile : CustomYieldInstruction
    {
        readonly Func<bool> m_predicate;
        public WaitWhile(Func<bool> predicate) { m_predicate = predicate; }
        public override bool keepWaiting { get { return m_predicate(); } }
    }

    public sealed class Coroutine : YieldInstruction
    {
        enum Wait { Frame, Seconds, EndOfFrame, Fixed, Other, Instruction }
        internal enum Phase { Update, EndOfFrame, Fixed }

        internal static readonly List<Coroutine> s_running = new List<Coroutine>();
        internal MonoBehaviour m_owner;
        internal IEnumerator m_routine;
        internal string m_method;
        internal bool m_done;
        readonly List<IEnumerator> m_stack = new List<IEnumerator>();
        List<Coroutine> m_waiters;
        Wait m_wait;
        object m_on;
        int m_frame;
        double m_until;

        Coroutine() { }

        internal static Coroutine Start(MonoBehaviour owner, IEnumerator routine, string method)
        {
            Coroutine co = new Coroutine { m_owner = owner, m_routine = routine, m_method = method };
            co.m_stack.Add(routine);
            owner.m_coroutines.Add(co);
            s_running.Add(co);
            co.Step();
            return co;
        }

        // Runs the routine (and nested enumerators) up to its next wait.
        void Step()
        {
            while (!m_done)
            {
                IEnumerator top = m_stack[m_stack.Count - 1];
                bool more;
                try { more = top.MoveNext(); }
                catch (Exception e)
                {
                    Debug.LogException(e);
                    Stop();
                    return;
                }
                if (m_done) return;
                if (!more)
                {
                    m_stack.RemoveAt(m_stack.Count - 1);
                    if (m_stack.Count == 0) Stop();
                    continue;
                }
                object y = top.Current;
                m_on = y;
                m_frame = Time.frameCount;
                m_wait = Wait.Frame;
                if (y is IEnumerator)
                {
                    m_stack.Add((IEnumerator)y);
                    continue;
                }
                Coroutine c = y as Coroutine;
                if (c != null)
                {
                    if (c.m_done) continue;
                    (c.m_waiters ?? (c.m_waiters = new List<Coroutine>())).Add(this);
                    m_wait = Wait.Other;
                }
                else if (y is WaitForSeconds)
                {
                    m_wait = Wait.Seconds;
                    m_until = Time.s_time + ((WaitForSeconds)y).m_seconds;
                }
                else if (y is WaitForEndOfFrame) m_wait = Wait.EndOfFrame;
                else if (y is WaitForFixedUpdate) m_wait = Wait.Fixed;
                else if (y is YieldInstruction && ((YieldInstruction)y).KeepWaiting()) m_wait = Wait.Instruction;
                return;
            }
        }

        internal void Stop()
        {
            if (m_done) return;
            m_done = true;
            s_running.Remove(this);
            m_owner.m_coroutines.Remove(this);
            if (m_waiters == null) return;
            foreach (Coroutine w in m_waiters)
                if (!w.m_done && w.m_on == this) w.Step();
            m_waiters = null;
        }

        internal static void Run(Phase phase)
        {
            foreach (Coroutine co in s_running.ToArray())
            {
                if (co.m_done) continue;
                bool resume;
                switch (co.m_wait)
                {
                    case Wait.Frame: resume = phase == Phase.Update && co.m_frame < Time.frameCount; break;
                    case Wait.Seconds: resume = phase == Phase.Update && co.m_frame < Time.frameCount && Time.s_time >= co.m_until; break;
                    case Wait.Instruction: resume = phase == Phase.Update && !((YieldInstruction)co.m_on).KeepWaiting(); break;
                    case Wait.EndOfFrame: resume = phase == Phase.EndOfFrame; break;
                    case Wait.Fixed: resume = phase == Phase.Fixed; break;
                    default: resume = false; break;
                }
                if (resume) co.Step();
            }
        }
    }
}
