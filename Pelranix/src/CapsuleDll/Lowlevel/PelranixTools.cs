/*
 * Exposes the native tool DLL: OS detection, a main window handle, message sending, counted memory
 * blocks, and conversion of key and mouse names to virtual key codes, with constants for their
 * results. Most imports are public and called directly; for example, ExecMacro sends macro
 * functions through PelranixSendMessage. The private imports are reached through OsType,
 * PelranixWInd, PelranixMemoryCheck, GetOsTypeString and CheckOsTypeString. The instance methods
 * Initialize and Finalize do no work.
 */
namespace Pelranix.CapsuleDll.Lowlevel
{
    using System;
    using System.Runtime.InteropServices;
    using System.Text;

    /// <summary>
    /// PelranixToolsDll の機能を使用するクラス
    /// </summary>
    internal class PelranixTools
    {
        /// <summary>
        /// OS codes to compare with the result of OsType; the values jump from 0x4 to 0xa, so
        /// compare against the named constants rather than by numeric range.
        /// </summary>
        public const uint WINTYPENOTYET = 0x00000;
        public const uint WIN98 = 0x00001;
        public const uint WIN2000 = 0x00002;
        public const uint WINXP = 0x00003;
        public const uint WINUNSUP = 0x00004;
        public const uint WINVISTA = 0x0000a;
        public const uint WINSEVEN = 0x0000b;
        /// <summary>
        /// Result codes returned by PelranixVerify.
        /// </summary>
        public const uint VERIFY_OK = 0x00001;
        public const uint VERIFY_NG = 0x00002;
        public const uint VERIFY_TEST = 0x00003;

        /// <summary>
        /// 仮想キーコード (StringToVk / SysStringToVk / MouseStringToVk の戻り値)。
        /// マウス操作の値は Windows が割り当てていないコードを使う。
        /// </summary>
        public enum VEC : byte
        {
            /// <summary>
            /// The first entries are standard Windows virtual key codes; the byte base type matches
            /// the byte returned by the ...ToVk imports.
            /// </summary>
            VK_LBUTTON = 0x01,
            VK_RBUTTON = 0x02,
            VK_MBUTTON = 0x04,
            VK_BACK = 0x08,
            VK_SHIFT = 0x10,
            VK_CONTROL = 0x11,
            VK_MENU = 0x12,
            VK_V = 0x56,
            VK_LWIN = 0x5B,
            VK_NUMPAD2 = 0x62,
            VK_NUMPAD4 = 0x64,
            VK_NUMPAD6 = 0x66,
            VK_NUMPAD8 = 0x68,
            VK_LBUTTON_PRESS = 0x88,
            VK_LBUTTON_RELEASE = 0x89,
            VK_RBUTTON_PRESS = 0x8A,
            VK_RBUTTON_RELEASE = 0x8B,
            VK_MBUTTON_PRESS = 0x8C,
            VK_MBUTTON_RELEASE = 0x8D,
            VK_LBUTTON_LBUTTON = 0x8E,
            VK_LBUTTON_LBUTTON_REPEAT = 0x8F,
            VK_RBUTTON_RBUTTON = 0x97,
            VK_RBUTTON_RBUTTON_REPEAT = 0x98,
            VK_MBUTTON_MBUTTON = 0x99,
            VK_MBUTTON_MBUTTON_REPEAT = 0x9A,
            VK_LSHIFT = 0xA0,
            VK_RSHIFT = 0xA1,
        }

        /// <summary>
        /// メインウィンドウへ送るメッセージ
        /// </summary>
        public enum WM : uint
        {
            /// <summary>
            /// The value is taken from the main event class, so changing that constant changes the
            /// message this member stands for.
            /// </summary>
            LOGOUT_EDIT = Main.PelranixMainEvent.WM_PELRANIX_KEYB_YOSOKU_SHOW,     // 読みの変更後に変換候補を再表示
        }

        [DllImport("PelranixTools.dll")]
        private static extern uint PelranixGetOsType();
        [DllImport("PelranixTools.dll")]
        private static extern IntPtr GetMainHwnd();
        [DllImport("PelranixTools.dll")]
        private static extern void SetMainHwnd(IntPtr hwnd);
        /// <summary>
        /// ExecMacro passes a macro group as message, the function value as wParam and a pointer to
        /// ANSI argument text as lParam.
        /// </summary>
        [DllImport("PelranixTools.dll")]
        public static extern IntPtr PelranixSendMessage(uint message, IntPtr wParam, IntPtr lParam);
        [DllImport("PelranixTools.dll")]
        public static extern IntPtr PelranixPostMessage(uint message, IntPtr wParam, IntPtr lParam);
        [DllImport("PelranixTools.dll")]
        public static extern int PelranixGetClassName(IntPtr hwnd, StringBuilder lpClassName, int nMaxCount);
        [DllImport("PelranixTools.dll")]
        public static extern int PelranixGetWindowText(IntPtr hwnd, StringBuilder lpWindowText, int nMaxCount);
        [DllImport("PelranixTools.dll")]
        public static extern bool PelranixPasswdCheck(string pass);
        [DllImport("PelranixTools.dll")]
        public static extern uint PelranixVerify();
        [DllImport("PelranixTools.dll")]
        public static extern bool PelranixWriteIDFile(string str);
        /// <summary>
        /// Blocks from PelranixAlloc must be released with PelranixFree; PelranixMemoryCheck relies
        /// on the native count of these staying balanced.
        /// </summary>
        [DllImport("PelranixTools.dll")]
        public static extern IntPtr PelranixAlloc(uint size);
        [DllImport("PelranixTools.dll")]
        public static extern IntPtr PelranixFree(IntPtr pt);
        [DllImport("PelranixTools.dll")]
        public static extern IntPtr PelranixReAlloc(IntPtr pt, uint size);
        [DllImport("PelranixTools.dll")]
        private static extern int PelranixFreeCount();
        [DllImport("PelranixTools.dll")]
        public static extern byte StringToVk(string str);
        [DllImport("PelranixTools.dll")]
        public static extern byte SysStringToVk(string str);
        [DllImport("PelranixTools.dll")]
        public static extern byte NRlsStringToVk(string str);
        [DllImport("PelranixTools.dll")]
        public static extern byte MouseStringToVk(string str);
        [DllImport("PelranixTools.dll")]
        public static extern byte MouseStringToMovePos(string str, out IntPtr x, out IntPtr y);
        [DllImport("PelranixTools.dll")]
        public static extern byte MouseStringToMoveStep(string psTag);
        
        [DllImport("PelranixTools.dll")]
        public static extern uint Hira2Kata(string str1, uint strlen1, StringBuilder str2, uint strlen2);

        [DllImport("PelranixTools.dll")]
        private static extern IntPtr PelranixGetOsTypeString(uint OsType);
        [DllImport("PelranixTools.dll")]
        private static extern bool PelranixCheckOsTypeString(string OsName);

        /// <summary>
        /// Queried from the DLL on every read; no value is cached.
        /// </summary>
        public static uint OsType
        {
            get
            {
                return PelranixGetOsType();
            }
        }
        /// <summary>
        /// Get and set go straight to GetMainHwnd and SetMainHwnd; this class stores nothing.
        /// </summary>
        public static IntPtr PelranixWInd
        {
            get
            {
                return GetMainHwnd();
            }
            set
            {
                SetMainHwnd(value);
            }
        }
        /// <summary>
        /// Initialize and Finalize are instance members with no effect, and Finalize always returns
        /// true.
        /// </summary>
        public void Initialize()
        {
        }
        public bool Finalize()
        {
            return true;
        }

        /// <summary>
        /// Returns null when PelranixFreeCount reports 0; any other count, positive or negative,
        /// becomes error text, so a count of 3 gives the message ending in (3).
        /// </summary>
        public static string PelranixMemoryCheck()
        {
            int ret;
            if ((ret = PelranixFreeCount()) != 0)
            {
                return String.Format("メモリー処理エラー（{0}）", ret);
            }
            return null;
        }

        public static string GetOsTypeString(uint OsType)
        {
            // PtrToStringAnsi copies the DLL's ANSI string into a managed string; a zero pointer
            // yields null.
            return Marshal.PtrToStringAnsi(PelranixGetOsTypeString(OsType));
        }
        public static bool CheckOsTypeString(string OsName)
        {
            return PelranixCheckOsTypeString(OsName);
        }
    }
}
