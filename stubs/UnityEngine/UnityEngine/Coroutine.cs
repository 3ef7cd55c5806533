// Stand-in for the Unity engine: Coroutine, an IEnumerator stepped by the player loop on behalf of a MonoBehaviour.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class Coroutine : YieldInstruction
    {
        internal enum WaitKind
        {
            None,
            NextFrame,
            Seconds,
            EndOfFrame,
            FixedUpdate,
            Coroutine,
            Operation
        }

        internal static readonly List<Coroutine> s_All = new List<Coroutine>();

        internal MonoBehaviour m_Owner;
        internal IEnumerator m_Root;
        internal string m_MethodName;
        internal bool m_Done;
        internal WaitKind m_Wait;
        internal int m_WaitFrame;
        internal double m_WaitUntil;
        internal Coroutine m_WaitCoroutine;
        internal AsyncOperation m_WaitOperation;
        private readonly Stack<IEnumerator> m_Stack = new Stack<IEnumerator>();
        private readonly List<Coroutine> m_Waiters = new List<Coroutine>();
        private bool m_Stepping;

        private Coroutine()
        {
        }

        internal static Coroutine Start(MonoBehaviour owner, IEnumerator routine, string methodName)
        {
            if (routine == null)
            {
                throw new NullReferenceException("StartCoroutine: routine is null");
            }
            if (owner.m_Destroyed || owner.m_GameObject == null || !owner.m_GameObject.m_ActiveInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + owner.name + "' is inactive!");
                return null;
            }
            var coroutine = new Coroutine { m_Owner = owner, m_Root = routine, m_MethodName = methodName };
            coroutine.m_Stack.Push(routine);
            owner.m_Coroutines.Add(coroutine);
            s_All.Add(coroutine);
            coroutine.Step();
            return coroutine;
        }

        internal void Stop()
        {
            if (m_Done)
            {
                return;
            }
            m_Done = true;
            m_Stack.Clear();
            m_Owner.m_Coroutines.Remove(this);
            m_Waiters.Clear();
        }

        private void Finish()
        {
            Coroutine[] waiters = m_Waiters.ToArray();
            Stop();
            foreach (Coroutine waiter in waiters)
            {
                if (!waiter.m_Done && waiter.m_Wait == WaitKind.Coroutine && waiter.m_WaitCoroutine == this)
                {
                    waiter.Resume();
                }
            }
        }

        internal bool IsReady(WaitKind phase)
        {
            if (m_Done || m_Stepping)
            {
                return false;
            }
            switch (m_Wait)
            {
                case WaitKind.NextFrame:
                    return phase == WaitKind.NextFrame && Time.frameCount > m_WaitFrame;
                case WaitKind.Seconds:
                    return phase == WaitKind.NextFrame && Time.frameCount > m_WaitFrame && Time.s_Time + Time.Epsilon >= m_WaitUntil;
                case WaitKind.Coroutine:
                    return phase == WaitKind.NextFrame && m_WaitCoroutine.m_Done;
                case WaitKind.Operation:
                    return phase == WaitKind.NextFrame && m_WaitOperation.isDone;
                case WaitKind.EndOfFrame:
                    return phase == WaitKind.EndOfFrame;
                case WaitKind.FixedUpdate:
                    return phase == WaitKind.FixedUpdate;
                default:
                    return false;
            }
        }

        internal void Resume()
        {
            m_Wait = WaitKind.None;
            m_WaitCoroutine = null;
            m_WaitOperation = null;
            Step();
        }

        private void Step()
        {
            m_Stepping = true;
            try
            {
                while (!m_Done)
                {
                    if (m_Owner.m_Destroyed || m_Owner.m_GameObject == null || !m_Owner.m_GameObject.m_ActiveInHierarchy)
                    {
                        Stop();
                        return;
                    }
                    IEnumerator top = m_Stack.Peek();
                    bool more;
                    try
                    {
                        more = top.MoveNext();
                    }
                    catch (Exception e)
                    {
                        Debug.LogException(e, m_Owner);
                        Stop();
                        return;
                    }
                    if (m_Done)
                    {
                        return;
                    }
                    if (!more)
                    {
                        m_Stack.Pop();
                        if (m_Stack.Count == 0)
                        {
                            m_Stepping = false;
                            Finish();
                            return;
                        }
                        continue;
                    }
                    if (Wait(top.Current))
                    {
                        return;
                    }
                }
            }
            finally
            {
                m_Stepping = false;
            }
        }

        private bool Wait(object current)
        {
            m_WaitFrame = Time.frameCount;
            switch (current)
            {
                case null:
                    m_Wait = WaitKind.NextFrame;
                    return true;
                case WaitForSeconds seconds:
                    m_Wait = WaitKind.Seconds;
                    m_WaitUntil = Time.s_Time + seconds.m_Seconds;
                    return true;
                case WaitForEndOfFrame _:
                    m_Wait = WaitKind.EndOfFrame;
                    return true;
                case WaitForFixedUpdate _:
                    m_Wait = WaitKind.FixedUpdate;
                    return true;
                case Coroutine other:
                    if (other.m_Done)
                    {
                        m_Wait = WaitKind.NextFrame;
                        return true;
                    }
                    m_Wait = WaitKind.Coroutine;
                    m_WaitCoroutine = other;
                    other.m_Waiters.Add(this);
                    return true;
                case AsyncOperation operation:
                    m_Wait = WaitKind.Operation;
                    m_WaitOperation = operation;
                    return true;
                case IEnumerator nested:
                    m_Stack.Push(nested);
                    return false;
                default:
                    m_Wait = WaitKind.NextFrame;
                    return true;
            }
        }

        internal static void ResumeAll(WaitKind phase)
        {
            foreach (Coroutine c in s_All.ToArray())
            {
                if (c.IsReady(phase))
                {
                    c.Resume();
                }
            }
            s_All.RemoveAll(c => c.m_Done);
        }
    }
}
