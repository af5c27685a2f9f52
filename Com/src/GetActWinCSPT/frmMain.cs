/*
 * Polls the foreground window on a timer and writes its identity to a shared memory map. Each tick
 * calls Process_Check_5, which skips a window already handled on an earlier tick and resolves a
 * frame window to its hosted core window. It then reads the title and owning process, leaving the
 * class-plus-process string in proc_ClassName and a readable trace in m_sProceMemo. frmTimer_Tick
 * shows both and writes the old handle, class string and core-window handle as one tab-separated
 * record. Fields m_hWndOld, m_hWndUWA, m_nWinActCount and proc_ClassName carry state between
 * ticks, and a foreground window that stays disabled or hidden is replaced by activating the next
 * application in z-order.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows.Forms;

using Com.WinAPI.Process;
using System.Diagnostics;
using Com.WinAPI;

using Com.MemMap.Pelranix;

using Com.File;

namespace GetActWinCSPT
{
  public partial class frmMain : Form
    {
        /// <summary>
        /// Declared here rather than with the other designer fields; InitializeComponent assigns
        /// it.
        /// </summary>
        TextBox txtMessage;
        IniFile m_cIni;
        public bool IsConfigFile = true;
        /// <summary>
        /// Foreground handle from the last tick that got past the repeat check; each tick compares
        /// against it. It keeps the frame handle even when a core window is substituted.
        /// </summary>
        private IntPtr m_hWndOld = IntPtr.Zero;
        /// <summary>
        /// Core window found inside the current foreground frame, or zero. It is reset on each new
        /// foreground window and written as the third record field.
        /// </summary>
        private IntPtr m_hWndUWA = IntPtr.Zero;
        /// <summary>
        /// Counts ticks in a row with an unchanged foreground or with this form in front. The style
        /// check fires on the seventh such tick, which is about every 2.1 s at the 300 ms default.
        /// </summary>
        private int m_nWinActCount = 0;
        /// <summary>
        /// Opened once with the form and reused by every tick's write.
        /// </summary>
        private MemMapWrite memTrayWrite = new MemMapWrite(MemMapDef.MEMMAP_TRAY);
        /// <summary>
        /// Timer period in milliseconds, passed as the default when the ini value is read.
        /// </summary>
        int m_nTimerInterval = 300;

        /// <summary>
        /// Class-plus-process string from the last processed window. The repeat check reads it to
        /// decide whether a frame host must be re-read.
        /// </summary>
        string proc_ClassName = "";
        private string m_sProceMemo = "";

        public frmMain()
        {
            InitializeComponent();

            // Must follow InitializeComponent, because the interval is applied to frmTimer, which
            // that call creates. The handler is attached before the timer is enabled.
            m_cIni= GetIniFileData();
            this.m_nTimerInterval = m_cIni.GetInt("Timer", "TimerInterval", this.m_nTimerInterval);
            this.frmTimer.Interval = this.m_nTimerInterval;
            this.frmTimer.Tick +=new EventHandler(frmTimer_Tick);

            this.frmTimer.Enabled = true;
            
            this.Height = 204;

            this.txtOSType.Text = OSAndProcess();
            
        }

        /// <summary>
        /// OSの確認
        /// </summary>
        static private string OSAndProcess()
        {
            // The result pairs OS and process bitness separated by a tab; for example, a 32-bit
            // build on 64-bit Windows gives "64bit OS", a tab, then "32bitプロセス".
            string sMsg = "";
            if (Environment.Is64BitOperatingSystem)
                sMsg = "64bit OS";
            else
                sMsg = "32bit OS";

            sMsg += "\t";

            if (Environment.Is64BitProcess)
                sMsg += "64bitプロセス";
            else
                sMsg += "32bitプロセス";

            Console.WriteLine(sMsg);
            return sMsg;
        }

        private void DebugLine(string sMsg)
        {
        }

        private Com.File.IniFile GetIniFileData()
        {
            // The ini path keeps the executable's folder and base name with an .ini extension, so
            // app.exe pairs with app.ini beside it.
            string sExePath = Application.ExecutablePath;
            string sFolder = System.IO.Path.GetDirectoryName(sExePath);
            string sFileName = System.IO.Path.GetFileNameWithoutExtension(sExePath);

            return new IniFile(sFolder + @"\" + sFileName + ".ini");
        }

        /// <summary>
        /// Returns the class-plus-process string for a newly seen foreground window. It returns ""
        /// when nothing is new, when the window is skipped, or when any step throws. On success it
        /// has also updated m_hWndOld, m_hWndUWA and m_sProceMemo, which frmTimer_Tick reads
        /// straight after.
        /// </summary>
        private string Process_Check_5()
        {
            Process p = null;
            try
            {
                IntPtr hWndActive = WinAPI.GetForegroundWindow();

                if ((hWndActive == m_hWndOld) || (hWndActive == this.Handle))
                {
                    // Post-increment, so the body runs on the seventh repeat tick in a row. A
                    // disabled or hidden foreground window is then replaced by activating the next
                    // eligible application, and hWndActive is pointed at it.
                    if (m_nWinActCount++ >= 6)
                    {
                        int nWinStyle = WinAPI.GetWindowLongPtr(hWndActive, WinAPI.GWL_STYLE);

                        WinProcess.WindowStyleStr(nWinStyle);
                        if (WinProcess.IsWindowDisable(nWinStyle))
                        { 
                            CheckSysAppAndReActive(ref hWndActive);
                        }
                        m_nWinActCount = 0;
                    }

                    // An unchanged window is normally skipped, but a frame host is re-read every
                    // tick because its hosted core window can change without the frame handle
                    // changing; this form itself is always skipped.
                    if (proc_ClassName.IndexOf("ApplicationFrameHost") < 0 || hWndActive == this.Handle)
                    {
                        return "";
                    }
                }

                // Recorded before the class checks below, so a window skipped for its class is
                // remembered and normally not re-examined on the next tick.
                m_hWndOld = hWndActive;
                m_nWinActCount = 0;

                m_sProceMemo = "GetForegroundWindow() hWnd=0x" + hWndActive.ToString("X8");

                // Cleared so that a core window from an earlier foreground is never reported with
                // this one.
                m_hWndUWA = IntPtr.Zero;


                StringBuilder sbClassName = new StringBuilder(1024);


                // The local EnumGetClassName is called, not the WinProcess one. On success the
                // buffer holds only the core-window class, and the core window's handle lands in
                // m_hWndUWA.
                EnumGetClassName(hWndActive, ref sbClassName, ref m_hWndUWA);

                if (m_hWndUWA != IntPtr.Zero)
                {
                    // From here on, the title and process are read from the core window, while
                    // m_hWndOld keeps the frame handle.
                    hWndActive = m_hWndUWA;
                    m_sProceMemo += "\r\n>EnumGetClassName() hWnd=0x" + hWndActive.ToString("X8");
                }

                proc_ClassName = sbClassName.ToString();
                switch(proc_ClassName)
                {
                    // An empty class means GetClassName read nothing, for instance because the
                    // window closed after GetForegroundWindow.
                    case "":
                    case "ApplicationManager_DesktopShellWindow":
                        return "";
                    default:
                        break;
                }

                string sWindowText = "";
                int nLength = WinAPI.GetWindowTextLength(hWndActive);

                if (nLength != 0)
                {
                    // Capacity is the length plus one for the terminating null that GetWindowText
                    // counts.
                    StringBuilder sb2 = new StringBuilder(nLength + 1);
                    WinAPI.GetWindowText(hWndActive, sb2, sb2.Capacity);
                    sWindowText = sb2.ToString();
                }

                int procID;
                WinAPI.GetWindowThreadProcessId(hWndActive, out procID);
                // If the process has exited, GetProcessById throws and the catch below turns that
                // into an empty result.
                p = Process.GetProcessById(procID);

                // For example, class Edit owned by a process named app becomes "Edit app", the
                // string returned and published.
                proc_ClassName += " " + p.ProcessName;

                // A frame whose core window was not found resolves to the frame host process and
                // is not published. Because proc_ClassName keeps this value, the repeat check lets
                // the same frame be re-read on later ticks until its core window appears.
                if (proc_ClassName == "ApplicationFrameWindow ApplicationFrameHost")
                    return "";

                int nCount = 0;
                string sMsg = "GetProcesses() All";

                // The module path of an elevated process or one of the other bitness cannot be
                // read; the window is still published, with an empty path in the memo.
                string sFileName = "";
                try { sFileName = p.MainModule.FileName; } catch (Exception) { }
                sMsg += "\r\n " + string.Format("nCount[{0:D2}]\r\n  PID=0x{1:X8}\r\n  PN={2}\r\n  FN={3}",
                                    nCount, p.Id, p.ProcessName, sFileName);
                sMsg += "\r\n Cl=" + proc_ClassName;
                sMsg += "\r\n Ti=" + sWindowText;

                this.m_sProceMemo += "\r\n>" + sMsg;
            }
            catch (Exception )
            {

                return "";
            }
            finally
            {
                // The process handle opened for the module path is closed on every path.
                if (p != null)
                {
                    p.Dispose();
                }
            }

            return proc_ClassName;
        }

        /// <summary>
        /// Variant of Process_Check_5. When this form is in front, it immediately hands the
        /// foreground to the next eligible window. It appends the process name only for the two
        /// class constants handled below, so other windows return their bare class name.
        /// </summary>
        private string Process_Check_5_new()
        {
            Process p = null;
            try
            {
                IntPtr hWndActive = WinAPI.GetForegroundWindow();

                if ((hWndActive == m_hWndOld) || (hWndActive == this.Handle))
                {
                    if (hWndActive == this.Handle)
                    {
                        CheckSysAppAndReActive(ref hWndActive);
                    }

                    if (m_nWinActCount++ >= 6)
                    {
                        int nWinStyle = WinAPI.GetWindowLongPtr(hWndActive, WinAPI.GWL_STYLE);

                        WinProcess.WindowStyleStr(nWinStyle);
                        if (WinProcess.IsWindowDisable(nWinStyle))
                        {
                            CheckSysAppAndReActive(ref hWndActive);
                        }
                        m_nWinActCount = 0;
                    }

                    if (proc_ClassName.IndexOf("ApplicationFrameHost") < 0)
                    {
                        return "";
                    }
                }

                m_hWndOld = hWndActive;
                m_nWinActCount = 0;

                m_sProceMemo = "GetForegroundWindow() hWnd=0x" + hWndActive.ToString("X8");

                m_hWndUWA = IntPtr.Zero;


                StringBuilder sbClassName = new StringBuilder(1024);


                EnumGetClassName(hWndActive, ref sbClassName, ref m_hWndUWA);

                if (m_hWndUWA != IntPtr.Zero)
                {
                    hWndActive = m_hWndUWA;
                    m_sProceMemo += "\r\n>EnumGetClassName() hWnd=0x" + hWndActive.ToString("X8");
                }

                proc_ClassName = sbClassName.ToString();
                switch (proc_ClassName)
                {
                    case "":
                    case "ApplicationManager_DesktopShellWindow":
                        return "";
                    default:
                        break;
                }

                string sWindowText = "";
                int nLength = WinAPI.GetWindowTextLength(hWndActive);

                if (nLength != 0)
                {
                    StringBuilder sb2 = new StringBuilder(nLength + 1);
                    WinAPI.GetWindowText(hWndActive, sb2, sb2.Capacity);
                    sWindowText = sb2.ToString();
                }

                int procID;
                WinAPI.GetWindowThreadProcessId(hWndActive, out procID);
                p = Process.GetProcessById(procID);

                switch (proc_ClassName)
                {
                    case "ApplicationManager_DesktopShellWindow":
                        return "";
                    // A frame whose core window was not found keeps its own class here.
                    case MemMapDef.csAppFrameWin:
                        return "";
                    case MemMapDef.csChromeWidgetWin:
                    case MemMapDef.csWinUICoreWin:
                        proc_ClassName += " " + p.ProcessName;
                        break;
                    default:
                        break;
                }

                int nCount = 0;
                string sMsg = "GetProcesses() All";

                // The module path of an elevated process or one of the other bitness cannot be
                // read; the window is still published, with an empty path in the memo.
                string sFileName = "";
                try { sFileName = p.MainModule.FileName; } catch (Exception) { }
                sMsg += "\r\n " + string.Format("nCount[{0:D2}]\r\n  PID=0x{1:X8}\r\n  PN={2}\r\n  FN={3}",
                                    nCount, p.Id, p.ProcessName, sFileName);
                sMsg += "\r\n Cl=" + proc_ClassName;
                sMsg += "\r\n Ti=" + sWindowText;

                this.m_sProceMemo += "\r\n>" + sMsg;
            }
            catch (Exception )
            {

                return "";
            }
            finally
            {
                // The process handle opened for the module path is closed on every path.
                if (p != null)
                {
                    p.Dispose();
                }
            }

            return proc_ClassName;
        }

        /// <summary>
        /// ウィンドウのクラス名を取得し、ApplicationFrameWindow の場合は CoreWindow のハンドルを lParam に返す
        /// </summary>
        /// <param name="hWnd"></param>
        /// <param name="sClassName"></param>
        /// <param name="lParam"></param>
        static private bool EnumGetClassName(IntPtr hWnd, ref StringBuilder sClassName, ref IntPtr lParam)
        {
            IntPtr HWND = IntPtr.Zero;
            // GetClassName overwrites the buffer, so anything the caller left in it does not
            // affect the switch.
            WinAPI.GetClassName(hWnd, sClassName, sClassName.Capacity);

            switch (sClassName.ToString())
            {
                case MemMapDef.csAppFrameWin:
                    break;
                case MemMapDef.csWinUICoreWin:
                    return true;
                default:
                    return false;
            }

            HWND = WinAPI.FindWindowEx(hWnd, IntPtr.Zero, MemMapDef.csWinUICoreWin, null);
            if (HWND != IntPtr.Zero)
            {
                lParam = HWND;
                // Unlike WinProcess.EnumGetClassName, which appends, this clears the buffer so the
                // caller sees only the core-window class. With no core child, the frame's own
                // class stays and lParam is unchanged.
                sClassName.Clear();
                sClassName.Append(MemMapDef.csWinUICoreWin);
            }
            
            return true;
        }


        private void frmTimer_Tick(object Sender, EventArgs e)
        {
            // Cleared first so a skipped tick leaves no half-built trace. On an empty result the
            // text boxes keep the last published window and nothing is written.
            this.m_sProceMemo = "";

            string strClssName = Process_Check_5();
            if (strClssName == "")
                return;

            this.txtClassName.Text = strClssName;
            this.txtProceMemo.Text = this.m_sProceMemo;

            // The record is the handle, the class string and the core-window handle,
            // tab-separated, with each handle as at least 8 hex digits. For example, a plain
            // window 0x1A2B gives "00001A2B", a tab, the class and process, a tab, then
            // "00000000".
            string szWriteHD = this.m_hWndOld.ToString("X8") + "\t" + strClssName + "\t" + this.m_hWndUWA.ToString("X8");

            DebugLine("frmTimer_Tick()::sWriteStr=[" + szWriteHD + "]");
            // The write result only reaches DebugLine. A failed write is not repeated, since the
            // next tick writes again only after the foreground changes or a frame host is re-read.
            bool bWriteResult = memTrayWrite.Write(szWriteHD);
            if (bWriteResult == true)
            {
                DebugLine("->memTrayWrite::OK");
            }
            else
            {
                DebugLine("->memTrayWrite::Err");
            }
        }

        /// <summary>
        /// Activates the first window GetAppZNextList returns and points the caller's hWndActive at
        /// it, so the rest of Process_Check_5 treats that window as the foreground. It returns
        /// false and leaves hWndActive alone when the list is empty.
        /// </summary>
        private bool CheckSysAppAndReActive(ref IntPtr hWndActive)
        {
            List<ProcessData> data = WinProcess.GetAppZNextList(hWndActive, 3);
            if (data.Count() > 0)
            {
                ProcessData p = data.ElementAt(0);
                WinProcess.TaskChange(p.handle);

                hWndActive = p.handle;
                return true;
            }

            return false;
        }

        private bool CheckSysAppAndReActive(ref IntPtr hWndActive, ref StringBuilder sbClassName)
        {
            // Acts only when the class is on IsSysActiveProgram's list. Passing "X" as the title
            // means the test that needs an exact title cannot match. On replacement the buffer
            // takes the new window's class, and the method returns true for a listed class even
            // when no replacement was found.
            if (WinProcess.IsSysActiveProgram(sbClassName.ToString(),"X" ))
            {

                List<ProcessData> data = WinProcess.GetAppZNextList(hWndActive, 3);
                if (data.Count() > 0)
                {
                    ProcessData p = data.ElementAt(0);
                    WinProcess.TaskChange(p.handle);

                    hWndActive = p.handle;
                    sbClassName.Clear();
                    sbClassName.Append(p.className);
                }
                
                return true;
            }

            return false;
        }
    }
}
