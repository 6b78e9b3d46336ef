// Stand-in for the Unity engine: the Android Java bridge; calls are recorded in UnityHost.javaCalls and answered from UnityHost.SetJavaAnswer.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class AndroidJavaObject : IDisposable
    {
        static int s_NextHandle;
        readonly string m_ClassName;
        readonly IntPtr m_Handle = new IntPtr(++s_NextHandle);

        public AndroidJavaObject(string className, params object[] args)
        {
            m_ClassName = className;
            if (!(this is AndroidJavaClass) && args != null)
            {
                Answer("<init>", args);
            }
        }

        public override string ToString()
        {
            return m_ClassName;
        }

        /// <summary>Records "Class.member(args)"; the host's answer for Class.member (if any) gives the result.</summary>
        object Answer(string member, object[] args)
        {
            UnityHost.javaCalls.Add(m_ClassName + "." + member + (args == null ? "" : "(" + string.Join(", ", Array.ConvertAll(args, a => a?.ToString() ?? "null")) + ")"));
            return UnityHost.s_JavaAnswers.TryGetValue(m_ClassName + "." + member, out Func<object[], object> answer) ? answer(args) : null;
        }

        T Result<T>(string member, object[] args)
        {
            object r = Answer(member, args);
            if (r == null && typeof(T) == typeof(AndroidJavaObject))
            {
                // an object the host did not describe: a plain Java object named after the field or method
                r = new AndroidJavaObject(m_ClassName + "." + member, null);
            }
            return r == null ? default(T) : (T)r;
        }

        public void CallStatic(string methodName, params object[] args) { Answer(methodName, args); }
        public T GetStatic<T>(string fieldName) { return Result<T>(fieldName, null); }

        public IntPtr GetRawObject()
        {
            return m_Handle;
        }

        public void Dispose()
        {
        }
    }

    public class AndroidJavaClass : AndroidJavaObject
    {
        public AndroidJavaClass(string className) : base(className)
        {
        }
    }

    public static class AndroidJNI
    {
        public static IntPtr NewGlobalRef(IntPtr obj)
        {
            UnityHost.javaCalls.Add("AndroidJNI.NewGlobalRef(" + obj + ")");
            return obj;
        }
    }
}
