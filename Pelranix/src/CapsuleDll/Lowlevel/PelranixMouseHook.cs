/*
 * Exposes the native mouse hook's set call, which takes a window handle, and its reset call, which
 * takes none; both return int.
 */
using System;
using System.Runtime.InteropServices;

namespace Pelranix.CapsuleDll.Lowlevel
{
    public class PelranixMouseHook
    {
        [DllImport("PelranixMouseHook.dll")]
        public static extern int SetHookMouse(IntPtr hwnd);
        [DllImport("PelranixMouseHook.dll")]
        public static extern int ResetHookMouse();
    }
}
