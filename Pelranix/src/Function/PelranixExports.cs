/*
 * Gathers desk-side handling driven from polling loops and messages: a Ctrl+Shift+Alt abort check,
 * edge detection of a configured press key, routing of that key's release to the Pelranix browser
 * or the on-screen keyboard scan, timer save and restore around hard-keyboard mode, and learning
 * for the operation predictor. It also tracks changes of the foreground application, launches or
 * activates the browser, closes windows by class or title prefix, and maps the license check onto
 * trial locks and window messages. The methods share state through the PelranixGlobalVariable
 * singleton, mainly PressFlag, the timer fields, BrowserSuspendf and the saved foreground window.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using Pelranix.CapsuleDll.Common;
using Pelranix.CapsuleDll.Display;
using Pelranix.CapsuleDll.Lowlevel;
using Pelranix.CapsuleDll.Predication;
using Pelranix.Data;
using Pelranix.Common.CommonMemory;
using Pelranix.Main;

namespace Pelranix.Function
{
    class PelranixExports
    {
        private const string PelranixBrowerName = "PelranixBrowser.exe";
        private const string PelranixBrowserKeybCfg = "URL操作.cfg";

        private PelranixGlobalVariable peteglobalvariable = PelranixGlobalVariable.GetInstance();
        private PelranixReadSetting petereadsetting = PelranixReadSetting.GetInstance();
        private PelranixHardKeyb petehardkeyb = PelranixHardKeyb.GetInstance();
        private PelranixOprtPred peteoprtpred = PelranixOprtPred.GetInstance();
        private PelranixKeybScan petekeybscan = new PelranixKeybScan();
        private PelranixBrowserSend petebrowsersend = PelranixBrowserSend.GetInstance();

        public PelranixExports()
        {
        }

        /// <summary>
        /// Sets the same lock state on the word, operation and URL predictors.
        /// </summary>
        public void SetTrialLock(bool Mode)
        {
            PelranixWordPred peteword = PelranixWordPred.GetInstance();
            PelranixOprtPred peteopt = PelranixOprtPred.GetInstance();
            PelranixUrlPred peteurl = PelranixUrlPred.GetInstance();
            peteword.TrialLock = Mode;
            peteopt.TrialLock = Mode;
            peteurl.TrialLock = Mode;
        }

        public bool CoreProcessLoop()
        {
            //abort Pelranix key-> Ctrl+Shift+Alt
            if ((PelranixWinAPI.GetAsyncKeyState(PelranixWinAPI.VK_SHIFT) < 0) &&
                (PelranixWinAPI.GetAsyncKeyState(PelranixWinAPI.VK_CONTROL) < 0) &&
                (PelranixWinAPI.GetAsyncKeyState(PelranixWinAPI.VK_MENU) < 0))
            {
                PelranixTools.PelranixPostMessage((uint)PelranixWndMsg.PELRANIX_EXIT_ABORT, IntPtr.Zero, IntPtr.Zero);
                return true;
            }
            return false;
        }

        public bool KeybdProcessLoop()
        {
            byte[] KeyState = new byte[256];

            // Polling is skipped entirely while MultiSwitch or HardKeyFlag is set.
            if (!petehardkeyb.MultiSwitch && !petehardkeyb.HardKeyFlag)
            {
                PelranixWinAPI.GetKeyboardState(KeyState);
                // Each branch acts only on a change against PressFlag. A held key returns true
                // once on the first poll and false after that; the release returns true once.
                if (PelranixWinAPI.GetAsyncKeyState(petereadsetting.PelranixPressKey) != 0)
                {
                    //key down detected
                    if (!peteglobalvariable.PressFlag)
                    {
                        KeybdProcessPressKeyDown();
                        return true;
                    }
                }
                else
                {
                    //key up detected
                    if (peteglobalvariable.PressFlag)
                    {
                        KeybdProcessPressKeyUp();
                        return true;
                    }
                }
            }
            return false;
        }

        public void KeybdProcessPressKeyDown()
        {
            // In hard-keyboard option mode PressFlag is not set here, so the later release is not
            // seen as a key-up either.
            if (!petehardkeyb.HardKeyboardOpt)
            {
                peteglobalvariable.PressFlag = true;
                petekeybscan.KeybdSelectKey();
            }
        }

        public void KeybdProcessPressKeyUp()
        {
            // The flag is cleared before routing. A release over the Pelranix browser becomes a
            // browser click; otherwise it focuses the scanned selection, except in hard-keyboard
            // option mode.
            peteglobalvariable.PressFlag = false;
            if (PelranixBrowserSendCheck())
            {
                petebrowsersend.BrowserOnClick();
            }
            else
            {
                if (!petehardkeyb.HardKeyboardOpt)
                {
                    petekeybscan.KeybdSelectedFocus();
                }
            }

        }

        /// <summary>
        /// True only when the foreground window is the Pelranix browser and browser key handling is not
        /// suspended.
        /// </summary>
        public bool PelranixBrowserSendCheck()
        {
            PelranixProcess peteprocess = new PelranixProcess();
            IntPtr hWnd = PelranixWinAPI.GetForegroundWindow();
            // Checks the window in front at the moment of the call, not the window where the key
            // was pressed.
            if (peteprocess.IsPelranixBrowser(hWnd))
            {
                if (peteglobalvariable.BrowserSuspendf)
                {
                    return false;
                }
                else
                {
                    return true;
                }
            }
            return false;
        }

        public void PelranixScanInfoControl()
        {
            // These locals hide the fields but refer to the same singletons.
            PelranixGlobalVariable peteglobalvariable = PelranixGlobalVariable.GetInstance();
            PelranixHardKeyb petehardkeyb = PelranixHardKeyb.GetInstance();

            // Entering hard-key mode saves the timer flag and interval, and applies SaveTmIval
            // unless it is -1. The option mode then forces the timer off. Example: true/500 with
            // option set gives false/0, and the other branch later brings back true/500. Because
            // the save reads the current values, the restore returns whatever was current at the
            // last call made with HardKeyFlag set.
            if (petehardkeyb.HardKeyFlag)
            {
                peteglobalvariable.SaveTimerFlag = peteglobalvariable.TimerFlag;
                peteglobalvariable.SaveTimerInterval = peteglobalvariable.TimerInterval;
                if (peteglobalvariable.SaveTmIval != -1)
                {
                    peteglobalvariable.TimerInterval = peteglobalvariable.SaveTmIval;
                }
                if (petehardkeyb.HardKeyboardOpt)
                {
                    peteglobalvariable.TimerInterval = 0;
                    peteglobalvariable.TimerFlag = false;
                }
                else
                {
                    peteglobalvariable.TimerFlag = true;
                }
            }
            else
            {
                peteglobalvariable.TimerFlag = peteglobalvariable.SaveTimerFlag;
                peteglobalvariable.TimerInterval = peteglobalvariable.SaveTimerInterval;
            }
        }

        public void PredAutoStudy(string macro)
        {
            string strcode;
            string strname;
            if (macro == null)
            {
                return;
            }
            // Nothing is learned when the macro maps to no operation code. Otherwise the pair is
            // learned, candidates are rebuilt with argument 0, and the candidate window is told to
            // refresh.
            strcode = peteoprtpred.GetCodeFromMacro(macro);
            if (strcode != null)
            {
                strname = peteoprtpred.GetNameFromCode(strcode);
                PelranixOprtPred.PredStudy(strcode, strname);
                PelranixOprtPred.PelranixOprtTrans(0);
                PelranixTools.PelranixPostMessage((uint)PelranixWndMsg.PELRANIX_OPT_PRED1, IntPtr.Zero, IntPtr.Zero);
            }
        }

        /// <summary>
        /// URL を直接入力した後に URL 予測候補を更新して表示し直す
        /// </summary>
        public void IEPredURL()
        {
            PelranixUrlPred.PelranixUrlTrans(0);
            PelranixTools.PelranixPostMessage(PelranixMainEvent.WM_PELRANIX_KEYB_UYOSOKU_SHOW, IntPtr.Zero, IntPtr.Zero);
        }

        public string GetApplicationName()
        {
            StringBuilder str = new StringBuilder(256);
            IntPtr hWndActive = PelranixWinAPI.GetForegroundWindow();
            // Reads the class name of the foreground window into a 256-character buffer; an empty
            // name returns null.
            PelranixTools.PelranixGetClassName(hWndActive, str, str.Capacity);
            if (str.ToString().Length == 0)
            {
                return null;
            }
            // Returns null when the class matches the saved one by StrncmpMin and the window
            // handle is unchanged. As a result a name is returned and logged only when the
            // foreground application or window changes.
            if ((peteglobalvariable.SavedApplication != null) &&
                (StrncmpMin(str.ToString(), peteglobalvariable.SavedApplication)) &&
                (peteglobalvariable.Saved_hWndActive == hWndActive))
            {
                return null;
            }
            else
            {
                peteglobalvariable.Saved_hWndActive = hWndActive;
                peteglobalvariable.SavedApplication = str.ToString();
                PelranixLogOut.WriteLog("AppChk", str.ToString());
                return peteglobalvariable.SavedApplication;
            }
        }
        /// <summary>
        /// min length compare
        /// </summary>
        /// <param name="str1"></param>
        /// <param name="str2"></param>
        /// <returns></returns>
        public Boolean StrncmpMin(string str1, string str2)
        {
            // Compares only the first min(length) characters. For example, "Notepad" against
            // "Note" compares "Note" with "Note" and gives true. An empty string matches anything,
            // and a null argument throws.
            int i1 = str1.Length;
            int i2 = str2.Length;
            int l = (i1 < i2) ? i1 : i2;
            string s1 = str1.Substring(0, l);
            string s2 = str2.Substring(0, l);
            return (s1 == s2);
        }

        //pelranix browser start or set huru
        public void RunPelranixBrowser(string cfgfile)
        {
            //pelranix browser active key func disable
            peteglobalvariable.BrowserSuspendf = false;

            //search pelranix browser process and activate
            PelranixProcess peteprocess = new PelranixProcess();
            List<PelranixProcessData> processlist;
            processlist = peteprocess.GetProcessList();
            PelranixProcessData peteprocessdata = peteprocess.GetPelranixBrowserProcess(processlist);
            // When the browser is running it is brought to the front and sent home, then to
            // cfgfile if that is non-empty. When it is not running, a fresh process is started and
            // cfgfile is not used.
            if (peteprocessdata != null)
            {
                PelranixWinAPI.SetForegroundWindow(peteprocessdata.MainWindowHandle);
                PelranixWinAPI.BringWindowToTop(peteprocessdata.MainWindowHandle);
                petebrowsersend.BrowserGoHome();
                if ((cfgfile != null) && (cfgfile != ""))
                {
                    petebrowsersend.BrowserSendUrl(cfgfile);
                }
            }
            else
            {
                StartProcess(PelranixBrowerName);
            }
        }

        //start exe_file
        public Boolean StartProcess(string str)
        {
            try
            {
                Process.Start(str);
                return true;
            }
            catch
            {
                // The fallback runs when Process.Start throws; it passes show command 1, and any
                // nonzero WinExec result counts as success.
                if (PelranixWinAPI.WinExec(str, 1) != 0)
                {
                    return true;
                }
                else
                {
                    return false;
                }
            }
        }

        //kill process by window_class or window_text
        public Boolean KillProcess(string str, uint wait)
        {
            // The return value is always true, so callers cannot tell whether any window was
            // closed.
            IntPtr hWnd, hWnd0;
            StringBuilder s_class = new StringBuilder(256);
            StringBuilder s_caption = new StringBuilder(256);
            Boolean Killflag = false;
            int sec = 0;

            // Repeats the top-level window walk for up to 30 passes, continuing only while the
            // previous pass closed something; each pass starts again at the top window.
            for (; sec < 30; sec++)
            {
                hWnd0 = PelranixWinAPI.GetTopWindow(PelranixWinAPI.GetDesktopWindow());
                while (hWnd0 != IntPtr.Zero)
                {
                    hWnd = hWnd0;
                    PelranixTools.PelranixGetClassName(hWnd, s_class, 255);
                    // The length check plus StrncmpMin makes str a prefix test. For example,
                    // "Notepad" matches the class "Notepad2" but not "Note". The caption test
                    // below can match the same window a second time.
                    if ((s_class.ToString().Length >= str.Length) && (StrncmpMin(str, s_class.ToString())))
                    {
                        PelranixWinAPI.SendMessage(hWnd, PelranixWinAPI.WM_CLOSE, IntPtr.Zero, IntPtr.Zero);
                        // Each wait is 100 ms times wait; for example, wait = 5 pauses 500 ms
                        // after WM_CLOSE and again after WM_QUIT. The quit is sent only if the
                        // window still exists.
                        Thread.Sleep(100 * (int)wait);
                        if (PelranixWinAPI.IsWindow(hWnd))
                        {
                            PelranixWinAPI.SendMessage(hWnd, PelranixWinAPI.WM_QUIT, IntPtr.Zero, IntPtr.Zero);
                            Thread.Sleep(100 * (int)wait);
                        }
                        Killflag = true;
                    }
                    PelranixTools.PelranixGetWindowText(hWnd, s_caption, 255);
                    if ((s_caption.ToString().Length >= str.Length) && (StrncmpMin(str, s_caption.ToString())))
                    {
                        PelranixWinAPI.SendMessage(hWnd, PelranixWinAPI.WM_CLOSE, IntPtr.Zero, IntPtr.Zero);
                        Thread.Sleep(100 * (int)wait);
                        if (PelranixWinAPI.IsWindow(hWnd))
                        {
                            PelranixWinAPI.SendMessage(hWnd, PelranixWinAPI.WM_QUIT, IntPtr.Zero, IntPtr.Zero);
                            Thread.Sleep(100 * (int)wait);
                        }
                        Killflag = true;
                    }
                    // Moves from the window just checked to the next top-level window, until the
                    // walk returns IntPtr.Zero.
                    hWnd0 = PelranixWinAPI.GetNextWindow(hWnd0, 2);
                }
                if (Killflag)
                {
                    Killflag = false;
                }
                else
                {
                    break;
                }
            }
            return true;
        }


        // Renewal License check
        public bool LicenseCheck()
        {
            bool res = true;

            // PelranixVerify: 3 is unlocked, 2 is trial expired, 1 is in trial. Any other value leaves
            // the lock state unchanged and returns true.
            switch (PelranixTools.PelranixVerify())
            {
                case 3:     //unlocked
                    SetTrialLock(false);
                    PelranixTools.PelranixPostMessage((uint)PelranixWndMsg.PELRANIX_SET_LIC_FULL, IntPtr.Zero, IntPtr.Zero);
                    break;
                case 2:     //trial over
                    //trial lock files
                    SetTrialLock(true);
                    // The message box blocks until it is dismissed, so the license message is
                    // posted only afterward. Both the expired and unlocked cases post LIC_FULL,
                    // and only the expired case returns false.
                    System.Windows.Forms.MessageBox.Show("試用期間が過ぎています。\n解除キーを入力して下さい。", "Pelranix Warning");
                    PelranixTools.PelranixPostMessage((uint)PelranixWndMsg.PELRANIX_SET_LIC_FULL, IntPtr.Zero, IntPtr.Zero);
                    res = false;
                    break;
                case 1:     //trial
                    SetTrialLock(false);
                    PelranixTools.PelranixPostMessage((uint)PelranixWndMsg.PELRANIX_SET_LIC_PART, IntPtr.Zero, IntPtr.Zero);
                    break;
            }
            return res;
        }
    }
}
