/*
 * Lists, classifies and activates top-level windows through the WinAPI wrapper. GetProcessList and
 * the two z-order walks, GetAppZNextList and GetAppZPrevList, read each window's visibility, title
 * length and title, and return ProcessData records. The walks also read the class name and drop
 * windows that IsSysActiveProgram flags. TaskChange restores and raises a chosen handle. The other
 * helpers map a frame window to its hosted core window, turn a style value into flag names, and
 * print the visible main windows of running processes to the console; no state is kept between
 * calls.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Text;

namespace Com.WinAPI.Process
{
    /// <summary>
    /// One window as found by the enumerations here: its handle, title and class name.
    /// GetProcessList leaves the class name null.
    /// </summary>
    class ProcessData
    {
        public IntPtr handle = IntPtr.Zero;
        public string title;
        public string className;
    }

    class WinProcess
    {
        /// <summary>
        /// Walks top-level windows with FindWindowEx, passing the previous handle as the
        /// child-after argument so each call returns the next sibling. The loop ends when zero
        /// comes back. Windows rejected by the three tests below are skipped, and results keep
        /// enumeration order.
        /// </summary>
        public static List<ProcessData> GetProcessList()
        {
            List<ProcessData> procList = new List<ProcessData>();
            IntPtr hWnd = IntPtr.Zero;

            // 最初のウィンドウを取得する
            for (hWnd = WinAPI.FindWindowEx(IntPtr.Zero, IntPtr.Zero, null, null);
                hWnd != IntPtr.Zero;
                hWnd = WinAPI.FindWindowEx(IntPtr.Zero, hWnd, null, null))
            {
                // 子ウィンドウは除外する
                if (WinAPI.GetNextWindow(hWnd, 4) != IntPtr.Zero)
                {
                    continue;
                }


                // 表示されていないウィンドウは除外する
                if (WinAPI.IsWindowVisible(hWnd) == false)
                {
                    continue;
                }

                // タイトルがないウィンドウは除外する
                if (WinAPI.GetWindowTextLength(hWnd) <= 0)
                {
                    continue;
                }

                // The 256-character buffer caps the title. GetWindowText counts the terminating
                // null, so at most 255 characters are kept.
                StringBuilder sb = new StringBuilder(256);
                WinAPI.GetWindowText(hWnd, sb, sb.Capacity);
                string title = sb.ToString();

                ProcessData p = new ProcessData();
                p.handle = hWnd;
                p.title = title;
                p.className = null;

                procList.Add(p);
            } // end of for

            return procList;
        }

        /// <summary>
        /// プログラムをアクティブにする
        /// </summary>
        /// <param name="processdata"></param>
        public static void TaskChange(ProcessData processdata)
        {
            // Reads the handle field, so a null record throws before any window call is made.
            TaskChange(processdata.handle, false);
        }

        public static void TaskChange(ProcessData processdata, bool flag)
        {
            TaskChange(processdata.handle, flag);
        }
        public static void TaskChange(IntPtr Hwnd)
        {
            TaskChange(Hwnd, false);
        }

        /// <summary>
        /// プログラムをアクティブにする
        /// </summary>
        /// <param name="Hwnd"></param>
        public static void TaskChange(IntPtr Hwnd, bool flag)
        {
            // hWnd がアクティブになる
            if (WinAPI.IsIconic(Hwnd))
            {
                // A minimized window is restored first, so the activated window is shown at its
                // normal size rather than staying iconic.
                WinAPI.ShowWindow(Hwnd, 9); // SW_RESTORE
            }
            // Windows can refuse SetForegroundWindow under its foreground rules. Neither this
            // call's result nor BringWindowToTop's is checked.
            WinAPI.SetForegroundWindow(Hwnd);
            WinAPI.BringWindowToTop(Hwnd);
        }

        /// <summary>
        /// Tests a class name against a fixed set of shell and helper classes by prefix, so any
        /// class beginning with one of them matches. True means the z-order walks pass the window
        /// over. A null class name throws.
        /// </summary>
        public static  bool IsSysActiveProgram(string sClassName, string stitle)
        {
            if (sClassName.StartsWith("Progman") ||
                    sClassName.StartsWith("HwndWrapper") ||//   言語バーのクラス名"HwndWrapper[DefaultDomain;;cc4570b...
                    sClassName.StartsWith("WorkerW") ||
                    sClassName.StartsWith("PelranixMain"))
            {
                return true;
            }
            // This class matches only together with the exact title given, so other windows of
            // that class are still listed.
            if (sClassName.StartsWith("Windows.UI.Core.CoreWindow") && stitle == "Microsoft Edge")
            {
                return true;
            }

            // The prefix contains a space, so it matches only a string where a name follows the
            // class after a space, such as the class-and-process strings frmMain builds, not a
            // class read on its own.
            if (sClassName.StartsWith("Chrome_WidgetWin_1 Skype"))
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Walks the z-order downward from the desktop's top child, collecting visible, titled
        /// windows that IsSysActiveProgram does not flag. nGetCnts caps the result, and 0, the
        /// default, means no cap. For example, with nGetCnts = 3 and eligible windows A, B, C, D in
        /// z-order, the list is A, B, C.
        /// </summary>
        static public List<ProcessData> GetAppZNextList(IntPtr hWndActive, int nGetCnts = 0)
        {
            List<ProcessData> procList = new List<ProcessData>();

            int nGetCount = 0;
            StringBuilder sbClassName = new StringBuilder(256);
            IntPtr hWndWork = hWndActive;
            IntPtr hWndLoop = IntPtr.Zero;


            hWndWork = WinAPI.GetDesktopWindow();
            hWndWork = WinAPI.GetTopWindow(hWndWork);

            while (hWndWork != IntPtr.Zero)
            {
                // Each pass steps to the next lower window before testing it.
                hWndWork = WinAPI.GetNextWindow(hWndWork, WinAPI.GW_HWNDNEXT);

                // A zero handle means the bottom was passed. The continue re-evaluates the while
                // condition, which is now false, so this ends the loop.
                if (hWndWork == IntPtr.Zero)
                    continue;

                // 表示されていないウィンドウは除外する
                if (WinAPI.IsWindowVisible(hWndWork) == false)
                {
                    continue;
                }

                // タイトルがないウィンドウは除外する
                if (WinAPI.GetWindowTextLength(hWndWork) <= 0)
                {
                    continue;
                }

                // The class name is copied out with ToString before the same buffer is reused for
                // the title below; reversing the order would lose the class.
                WinAPI.GetClassName(hWndWork, sbClassName, sbClassName.Capacity);

                string sClassName = sbClassName.ToString();

                WinAPI.GetWindowText(hWndWork, sbClassName, sbClassName.Capacity);
                string stitle = sbClassName.ToString();
               

                if (IsSysActiveProgram(sClassName, stitle) == false)
                {
                    // hWndLoop holds the first accepted window. Meeting it again means the walk
                    // has come round to its start, so it stops instead of collecting duplicates.
                    if(hWndLoop == hWndWork)
                        break;
                    if (hWndLoop == IntPtr.Zero)
                        hWndLoop = hWndWork;

                    ++nGetCount;

                    ProcessData p = new ProcessData();
                    p.handle = hWndWork;
                    p.title = stitle;
                    p.className = sClassName;

                    procList.Add(p);
                    // The count is checked after adding, so exactly nGetCnts entries come back
                    // when enough eligible windows exist.
                    if (nGetCnts != 0 && nGetCount >= nGetCnts)
                        break;
                }
            }

            return procList;
        }

        /// <summary>
        /// Same filtering as GetAppZNextList, but walks upward with GW_HWNDPREV starting just above
        /// hWndActive, which is itself never included. A zero handle gives an empty list because
        /// the loop condition fails at once.
        /// </summary>
        static public List<ProcessData> GetAppZPrevList(IntPtr hWndActive, int nGetCnts = 0)
        {
            List<ProcessData> procList = new List<ProcessData>();

            int nGetCount = 0;
            StringBuilder sbClassName = new StringBuilder(256);
            IntPtr hWndWork= hWndActive;
            IntPtr hWndLoop = IntPtr.Zero;

            while (hWndWork != IntPtr.Zero)
            {
                hWndWork = WinAPI.GetNextWindow(hWndWork, WinAPI.GW_HWNDPREV);

                if (hWndWork == IntPtr.Zero)
                    continue;

                // 表示されていないウィンドウは除外する
                if (WinAPI.IsWindowVisible(hWndWork) == false)
                {
                    continue;
                }

                // タイトルがないウィンドウは除外する
                if (WinAPI.GetWindowTextLength(hWndWork) <= 0)
                {
                    continue;
                }

                WinAPI.GetClassName(hWndWork, sbClassName, sbClassName.Capacity);

                string sClassName = sbClassName.ToString();

                WinAPI.GetWindowText(hWndWork, sbClassName, sbClassName.Capacity);
                string stitle = sbClassName.ToString();


                if (IsSysActiveProgram(sClassName, stitle ) == false)
                {
                    if (hWndLoop == hWndWork)
                        break;
                    if (hWndLoop == IntPtr.Zero)
                        hWndLoop = hWndWork;


                    ++nGetCount;

                    ProcessData p = new ProcessData();
                    p.handle = hWndWork;
                    p.title = stitle;
                    p.className = sClassName;

                    procList.Add(p);
                    if (nGetCnts != 0 && nGetCount >= nGetCnts)
                        break;
                }
            }

            return procList;
        }


        /// <summary>
        /// Reads hWnd's class into sClassName, overwriting it, and returns false for any class
        /// other than the two handled. A core window returns true with lParam untouched. For a
        /// frame window it searches the direct children for a core window; if one is found, lParam
        /// receives it and the buffer becomes "ApplicationFrameWindow Windows.UI.Core.CoreWindow".
        /// If none is found it still returns true with lParam unchanged, so callers must test
        /// lParam, not the result.
        /// </summary>
        public static bool EnumGetClassName(IntPtr hWnd, ref StringBuilder sClassName, ref IntPtr lParam)
        {
            
            IntPtr HWND = IntPtr.Zero;
            WinAPI.GetClassName(hWnd, sClassName, sClassName.Capacity);

            switch (sClassName.ToString())
            {
                case "ApplicationFrameWindow":
                    break;
                case "Windows.UI.Core.CoreWindow":
                    return true;
                default:
                    return false;
            }

            HWND = WinAPI.FindWindowEx(hWnd, IntPtr.Zero, "Windows.UI.Core.CoreWindow", null);
            if (HWND != IntPtr.Zero)
            {
                lParam = HWND;
                sClassName.Append(" ");
                sClassName.Append("Windows.UI.Core.CoreWindow");
            }

            return true;
        }
       
        /// <summary>
        /// Same as EnumGetClassName except that no class is read. The caller must already have put
        /// hWnd's class name in sClassName, and the test runs on that text.
        /// </summary>
        public static bool EnumCheckClassName(IntPtr hWnd, ref StringBuilder sClassName, ref IntPtr lParam)
        {
            IntPtr HWND = IntPtr.Zero;

            switch (sClassName.ToString())
            {
                case "ApplicationFrameWindow":
                    break;
                case "Windows.UI.Core.CoreWindow":
                    return true;
                default:
                    return false;
            }

            HWND = WinAPI.FindWindowEx(hWnd, IntPtr.Zero, "Windows.UI.Core.CoreWindow", null);
            if (HWND != IntPtr.Zero)
            {
                lParam = HWND;
                sClassName.Append(" ");
                sClassName.Append("Windows.UI.Core.CoreWindow");
            }

            return true;
        }

        /// <summary>
        /// Builds a slash-terminated list of the style flags set in nWinStyle, in the fixed order
        /// below. Each test is != 0, so a name whose mask has several bits appears when any one of
        /// those bits is set, and one value can produce several overlapping names.
        /// </summary>
        static public string WindowStyleStr(int nWinStyle)
        {
            string sbtmp = "";

            // Windows: WS_OVERLAPPED is zero, an overlapped window is neither popup nor child
            if ((nWinStyle & (WinAPI.WS_POPUP | WinAPI.WS_CHILD)) == 0)
            { sbtmp += "WS_OVERLAPPED/"; }

            if ((nWinStyle & WinAPI.WS_POPUP) != 0)
            { sbtmp += "WS_POPUP/"; }

            if ((nWinStyle & WinAPI.WS_CHILD) != 0)
            { sbtmp += "WS_CHILD/"; }

            if ((nWinStyle & WinAPI.WS_MINIMIZE) != 0)
            { sbtmp += "WS_MINIMIZE/"; }

            if ((nWinStyle & WinAPI.WS_VISIBLE) != 0)
            { sbtmp += "WS_VISIBLE/"; }

            if ((nWinStyle & WinAPI.WS_DISABLED) != 0)
            { sbtmp += "WS_DISABLED/"; }

            if ((nWinStyle & WinAPI.WS_CLIPSIBLINGS) != 0)
            { sbtmp += "WS_CLIPSIBLINGS/"; }

            if ((nWinStyle & WinAPI.WS_CLIPCHILDREN) != 0)
            { sbtmp += "WS_CLIPCHILDREN/"; }

            if ((nWinStyle & WinAPI.WS_MAXIMIZE) != 0)
            { sbtmp += "WS_MAXIMIZE/"; }

            if ((nWinStyle & WinAPI.WS_CAPTION) != 0)
            { sbtmp += "WS_CAPTION/"; }

            if ((nWinStyle & WinAPI.WS_BORDER) != 0)
            { sbtmp += "WS_BORDER/"; }

            if ((nWinStyle & WinAPI.WS_DLGFRAME) != 0)
            { sbtmp += "WS_DLGFRAME/"; }

            if ((nWinStyle & WinAPI.WS_VSCROLL) != 0)
            { sbtmp += "WS_VSCROLL/"; }

            if ((nWinStyle & WinAPI.WS_HSCROLL) != 0)
            { sbtmp += "WS_HSCROLL/"; }

            if ((nWinStyle & WinAPI.WS_SYSMENU) != 0)
            { sbtmp += "WS_SYSMENU/"; }

            if ((nWinStyle & WinAPI.WS_THICKFRAME) != 0)
            { sbtmp += "WS_THICKFRAME/"; }

            if ((nWinStyle & WinAPI.WS_GROUP) != 0)
            { sbtmp += "WS_GROUP/"; }

            if ((nWinStyle & WinAPI.WS_TABSTOP) != 0)
            { sbtmp += "WS_TABSTOP/"; }

            if ((nWinStyle & WinAPI.WS_OVERLAPPEDWINDOW) != 0)
            { sbtmp += "WS_OVERLAPPEDWINDOW/"; }

            if ((nWinStyle & WinAPI.WS_POPUPWINDOW) != 0)
            { sbtmp += "WS_POPUPWINDOW/"; }

            if ((nWinStyle & WinAPI.WS_CHILDWINDOW) != 0)
            { sbtmp += "WS_CHILDWINDOW/"; }

            return sbtmp;
        }

        /// <summary>
        /// A window counts as unusable when its style has the disabled bit or lacks the visible
        /// bit; either condition alone returns true.
        /// </summary>
        public static bool IsWindowDisable(int nWinStyle)
        {
            if ((nWinStyle & WinAPI.WS_DISABLED) != 0) // 0x8000000
                return true;

            if ((nWinStyle & WinAPI.WS_VISIBLE) == 0)  //  0x10000000

                return true;
            return false;
            
        }


        /// <summary>
        /// Writes the handle and name of each process whose main window is visible and titled to
        /// the console. The return value is always 0.
        /// </summary>
        public static int NextWinApp()
        {
            int ret = 0;
            // プロセスを列挙して、WS_VISIBLE になっているウィンドウを表示する

            foreach (System.Diagnostics.Process p in System.Diagnostics.Process.GetProcesses())
            {
                // Reading a process's main-window properties can throw for a process that has
                // exited or cannot be accessed. The catch logs the message and the loop moves on
                // to the next process.
                try
                {
                    int nWindowStyle = WinAPI.GetWindowLongPtr(p.MainWindowHandle, WinAPI.GWL_STYLE);
                    if ((nWindowStyle & WinAPI.WS_VISIBLE) == 0)  //  0x10000000
                    {
                        continue;
                    }


                    if (p.MainWindowTitle.Length == 0)
                        continue;

                    Console.WriteLine("ハンドル名:" + p.MainWindowHandle.ToString() + "   プロセス名:" + p.ProcessName);
                }
                catch (System.Exception ex)
                {
                    System.Console.WriteLine("エラー: {0}", ex.Message);
                }
            }

            return ret;
        }
    } // end of class
} // end of namespace
