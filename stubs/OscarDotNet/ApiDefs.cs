// Stand-in for the recorder SDK (OscarDotNet.ApiDefs), which can't be had: see README.
using System;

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
    /// The stand-in has no native log, so it neither calls the callback nor keeps the levels.
    /// </summary>
    public static class ApiWrapper
    {
        public static void oscarSetLogCallback(OscarLogCallback callback, IntPtr context)
        {
        }

        public static void oscarSetLogLevel(string name, int level)
        {
        }
    }
}
