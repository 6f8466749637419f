// Stand-in for Unity's coroutine types: Coroutine, WaitForSeconds (game time),
// WaitForSecondsRealtime (the real clock), WaitUntil. PlayerLoop resumes them.
using System;
using System.Collections;
using System.Diagnostics;

namespace UnityEngine
{
    public class YieldInstruction
    {
    }

    public sealed class Coroutine : YieldInstruction
    {
        internal MonoBehaviour m_Owner;
        internal IEnumerator m_Routine;
        internal bool m_Done;
        internal int m_ResumeFrame;
        internal double m_ResumeTime = -1;
        internal CustomYieldInstruction m_Custom;
        internal Coroutine m_WaitFor;
        // A nested IEnumerator runs as a child; stopping the parent stops it too.
        internal Coroutine m_Child;

        internal Coroutine(MonoBehaviour owner, IEnumerator routine)
        {
            m_Owner = owner;
            m_Routine = routine;
        }
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal float m_Seconds;

        public WaitForSeconds(float seconds)
        {
            m_Seconds = seconds;
        }
    }

    public abstract class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }

        public object Current
        {
            get { return null; }
        }

        public bool MoveNext()
        {
            return keepWaiting;
        }

        public void Reset()
        {
        }
    }

    public class WaitForSecondsRealtime : CustomYieldInstruction
    {
        readonly float m_Seconds;
        Stopwatch m_Watch;

        public WaitForSecondsRealtime(float time)
        {
            m_Seconds = time;
        }

        public override bool keepWaiting
        {
            get
            {
                if (m_Watch == null)
                {
                    m_Watch = Stopwatch.StartNew();
                }
                return m_Watch.Elapsed.TotalSeconds < m_Seconds;
            }
        }
    }

    public sealed class WaitUntil : CustomYieldInstruction
    {
        readonly Func<bool> m_Predicate;

        public WaitUntil(Func<bool> predicate)
        {
            m_Predicate = predicate;
        }

        public override bool keepWaiting
        {
            get { return !m_Predicate(); }
        }
    }
}
