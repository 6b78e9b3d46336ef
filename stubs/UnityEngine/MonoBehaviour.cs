// Stand-in for the Unity engine: MonoBehaviour (Invoke, coroutines), Coroutine and the yield instructions.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>
    /// Messages (Awake, Start, Update, OnEnable...) are not declared here: the host finds them by name.
    /// </summary>
    public class MonoBehaviour : Behaviour
    {
        [NonSerialized] internal bool m_Started;

        public Coroutine StartCoroutine(IEnumerator routine)
        {
            return UnityHost.StartCoroutine(this, routine, null);
        }

        public Coroutine StartCoroutine(string methodName, object value = null)
        {
            var routine = UnityHost.Call(this, methodName, value) as IEnumerator;
            return routine == null ? null : UnityHost.StartCoroutine(this, routine, methodName);
        }

        public void InvokeRepeating(string methodName, float time, float repeatRate)
        {
            UnityHost.s_Invokes.Add(new UnityHost.Invocation { owner = this, method = methodName, due = Time.s_Time + time, rate = repeatRate });
        }

        public void CancelInvoke(string methodName)
        {
            UnityHost.s_Invokes.RemoveAll(i => i.owner == (object)this && i.method == methodName);
        }
    }

    public class YieldInstruction
    {
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float m_Seconds;

        public WaitForSeconds(float seconds)
        {
            m_Seconds = seconds;
        }
    }

    /// <summary>A running coroutine: a stack of enumerators (a yielded IEnumerator runs nested).</summary>
    public sealed class Coroutine : YieldInstruction
    {
        internal MonoBehaviour m_Owner;
        internal string m_Name;
        internal readonly Stack<IEnumerator> m_Stack = new Stack<IEnumerator>();
        internal double m_ResumeAt;
        internal Coroutine m_WaitFor;
        internal int m_StartFrame;
        internal bool m_Done;
    }

    /// <summary>Asynchronous work in the stand-in completes at once.</summary>
    public class AsyncOperation : YieldInstruction
    {
        public bool isDone
        {
            get { return true; }
        }
    }
}
