/*
 * Supplies WPF with a native child window. The constructor fixes its size in whole pixels.
 * HwndHost calls BuildWindowCore to create the window under its parent, and DestroyWindowCore to
 * remove it.
 */
using System;
using System.Runtime.InteropServices;
using System.Windows.Interop;

namespace FenneDex.View
{
    /// <summary>
    /// Hosts a plain Win32 child window whose handle the render surface draws into.
    /// </summary>
    public class ControlHost : HwndHost
    {
        private const int WS_CHILD = 0x40000000;
        private const int WS_VISIBLE = 0x10000000;
        private readonly int hostHeight;
        private readonly int hostWidth;

        public ControlHost(double height, double width)
        {
            // The casts truncate, so a height of 240.7 becomes a window 240 pixels high.
            hostHeight = (int)height;
            hostWidth = (int)width;
        }

        protected override HandleRef BuildWindowCore(HandleRef hwndParent)
        {
            // WS_CHILD makes the window a child of hwndParent, and WS_VISIBLE shows it at once.
            // CreateWindowEx takes width before height, the reverse of the constructor's order.
            IntPtr hwnd = CreateWindowEx(0, "static", "", WS_CHILD | WS_VISIBLE, 0, 0, hostWidth, hostHeight,
                hwndParent.Handle, IntPtr.Zero, IntPtr.Zero, IntPtr.Zero);
            return new HandleRef(this, hwnd);
        }

        protected override void DestroyWindowCore(HandleRef hwnd)
        {
            DestroyWindow(hwnd.Handle);
        }

        [DllImport("user32.dll", EntryPoint = "CreateWindowEx", CharSet = CharSet.Unicode)]
        private static extern IntPtr CreateWindowEx(int dwExStyle, string lpszClassName, string lpszWindowName, int style,
            int x, int y, int width, int height, IntPtr hwndParent, IntPtr hMenu, IntPtr hInst, IntPtr pvParam);

        [DllImport("user32.dll", EntryPoint = "DestroyWindow", CharSet = CharSet.Unicode)]
        private static extern bool DestroyWindow(IntPtr hwnd);
    }
}
