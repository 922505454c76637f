// Stand-in for the recorder SDK (OscarDotNet.ApiDefs), which can't be had: see README.
using System;
using System.Collections.Generic;

namespace OscarDotNet.ApiDefs
{
    public struct RECT
    {
        public int left;
        public int top;
        public int right;
        public int bottom;
    }

    public enum OscarStreamType
    {
        Main,
        Sub,
        Play
    }

    public delegate void OscarLogCallback(IntPtr context, int level, string message);

    /// <summary>
    /// Keeps the log callback and the levels it is given. The stand-in has no native log, so it
    /// never calls the callback.
    /// </summary>
    public static class ApiWrapper
    {
        static OscarLogCallback logCallback;
        static IntPtr logContext;
        static readonly Dictionary<string, int> logLevels = new Dictionary<string, int>();

        public static void oscarSetLogCallback(OscarLogCallback callback, IntPtr context)
        {
            logCallback = callback;
            logContext = context;
        }

        public static void oscarSetLogLevel(string name, int level)
        {
            lock (logLevels)
            {
                logLevels[name] = level;
            }
        }
    }
}
