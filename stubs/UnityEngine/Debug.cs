// Stand-in for the Unity engine: Debug (log lines go to standard error and UnityHost.logs; DrawLine recorded).
using System;

namespace UnityEngine
{
    public static class Debug
    {
        static void Write(string kind, object message)
        {
            string line = kind + ": " + message;
            UnityHost.logs.Add(line);
            if (UnityHost.logs.Count > 2000)
            {
                UnityHost.logs.RemoveRange(0, 1000);
            }
            if (!UnityHost.silent)
            {
                Console.Error.WriteLine(line);
            }
        }

        public static void Log(object message)
        {
            Write("Log", message);
        }

        public static void LogWarning(object message)
        {
            Write("Warning", message);
        }

        public static void LogError(object message)
        {
            Write("Error", message);
        }

        public static void LogException(Exception exception)
        {
            Write("Exception", exception);
        }

        public static void DrawLine(Vector3 start, Vector3 end, Color color)
        {
            // Nothing is drawn, unlike Unity's Scene view line; only its text is kept, until the
            // next frame clears debugLines.
            UnityHost.debugLines.Add(start + " - " + end + " " + color);
        }
    }
}
