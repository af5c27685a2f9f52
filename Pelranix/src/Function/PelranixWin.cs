using System;
using System.Windows.Forms;
using System.Threading;
using System.Runtime.InteropServices;

using Pelranix.Data;
using Pelranix.CapsuleDll.Display;
using Pelranix.CapsuleDll.Predication;
using Pelranix.CapsuleDll.Lowlevel;

namespace Pelranix.Function
{
    /// <summary>
    /// Sends keyboard and mouse input to the window that has focus. Modifier state is kept in
    /// static fields, so every instance shares the same latched Ctrl, Alt, Shift and Win state.
    /// </summary>
    class PelranixWin
    {
        //特殊制御キーの属性
        const int PELRANIX_NONFLAG = 0;
        /// <summary>
        /// Values for SysCodeFlag. They name the one modifier that is latched for the next key
        /// only. PELRANIX_NONFLAG (0) means no such modifier is pending.
        /// </summary>
        const int PELRANIX_CONTROLFLAG = 1;
        const int PELRANIX_ALTFLAG = 2;
        const int PELRANIX_SHIFTFLAG = 3;
        const int PELRANIX_LRSHIFTFLAG = 4;
        const int PELRANIX_WINDOWFLAG = 5;
        //
        static int SysCodeFlag;
        /// <summary>
        /// True while the program treats the modifier as down. These flags are what
        /// PressSpecialKeys and ReleaseSpecialKeys act on.
        /// </summary>
        static bool ControlFlag;
        static bool AltFlag;
        static bool ShiftFlag;
        static bool LRShiftFlag;
        static bool WindowFlag;
        /// <summary>
        /// True while a modifier is physically held down through the release-by-count path. While
        /// it is set, keys are sent without pressing and lifting the modifiers around them, and
        /// ReleaseSpecialKeys is not called.
        /// </summary>
        static bool NonReleaseFlag = false;
        //
        PelranixGlobalVariable peteglobalvariable = PelranixGlobalVariable.GetInstance();
        PelranixReadSetting petereadsetting = PelranixReadSetting.GetInstance();
        PelranixWordPred petewordpred = PelranixWordPred.GetInstance();
        PelranixHardKeyb petehardkeyb = PelranixHardKeyb.GetInstance();
        //
        public PelranixWin()
        {
        }
        //特殊キーフラグ
        void SetObjectSysCodeFlag(int FlagType)
        {
            // Records only which modifier is pending. The matching bool is set by the caller.
            SysCodeFlag = FlagType;
        }
        //特殊キーが押されているか？
        bool GetObjectSysCodeFlag()
        {
            // Any value other than PELRANIX_NONFLAG counts as a pending one-shot modifier.
            if (SysCodeFlag == PELRANIX_NONFLAG){ 
                return false;
            }
            return true;
        }
        //特殊キーフラグをセット
        void SetValueSysCodeFlag(bool Flag)
        {
            // An unknown or PELRANIX_NONFLAG value changes nothing.
            switch (SysCodeFlag){
                case PELRANIX_CONTROLFLAG:
                    ControlFlag = Flag;
                    break;
                case PELRANIX_ALTFLAG:
                    AltFlag = Flag;
                    break;
                case PELRANIX_SHIFTFLAG:
                    ShiftFlag = Flag;
                    break;
                case PELRANIX_LRSHIFTFLAG:
                    LRShiftFlag = Flag;
                    break;
                case PELRANIX_WINDOWFLAG:
                    WindowFlag = Flag;
                    break;
            }
        }
        //特殊キーが押されているか？
        bool GetValueSysCodeFlag()
        {
            switch (SysCodeFlag){
                case PELRANIX_CONTROLFLAG:
                    return ControlFlag;
                case PELRANIX_ALTFLAG:
                    return AltFlag;
                case PELRANIX_SHIFTFLAG:
                    return ShiftFlag;
                case PELRANIX_LRSHIFTFLAG:
                    return LRShiftFlag;
                case PELRANIX_WINDOWFLAG:
                    return WindowFlag;
            }
            // Also reached for PELRANIX_NONFLAG, so "nothing pending" reads as not pressed.
            return false;
        }
        // マウスのカーソルの移動
        int mouseCursorMove(byte VkCode, int nStep)
        {
            // Moves relative to the current position. For example, at (500, 300) with nStep 10,
            // NUMPAD8 moves the cursor to (500, 290).
            int X = Cursor.Position.X;
            int Y = Cursor.Position.Y;
            //
            switch (VkCode){
                case (byte)PelranixTools.VEC.VK_NUMPAD8:
                    Y -= nStep;
                    break;
                case (byte)PelranixTools.VEC.VK_NUMPAD2:
                    Y += nStep;
                    break;
                case (byte)PelranixTools.VEC.VK_NUMPAD4:
                    X -= nStep;
                    break;
                case (byte)PelranixTools.VEC.VK_NUMPAD6:
                    X += nStep;
                    break;
                default:
                    // Keys other than the four numpad arrows leave the cursor where it is and
                    // return -1.
                    return -1;
            }
            //マウスカーソル移動実行
            Cursor.Position = new System.Drawing.Point(X, Y);
            //
            return 0;
        }
        #region -------- 外部プログラム呼び出し --------
        //設定を再ロード
        public bool ReloadSettings()
        {
            // ReGetInstance reads the settings again. On failure the user is shown a message box
            // and false is returned.
            if (PelranixReadSetting.ReGetInstance().GoodReadSetting == false){
                MessageBox.Show("設定ファイルの読込に失敗しました", "Pelranix Error");
                return false;
            }
            return true;
        }
        //再ロード
        public bool ReloadSettings(String BaseSettingFile)
        {
            SettingFileNames sfn = SettingFileNames.GetInstance();
            // The file name is stored before reloading and stays stored even if the reload fails.
            sfn.BaseSettingFile = BaseSettingFile;
            return ReloadSettings();
        }
        //再ロード
        public bool ReloadSettings(String BaseSettingFile, String MasterSettingFile)
        {
            // Both names are stored before the reload, and they are kept even when reading fails.
            SettingFileNames sfn = SettingFileNames.GetInstance();
            sfn.BaseSettingFile = BaseSettingFile;
            sfn.MasterSettingFile = MasterSettingFile;
            return ReloadSettings();
        }
        #endregion
        #region -------- StrSend（送信）--------
        public void SendStr(String str)
        {
            // Enters the text by pasting it: the text goes on the clipboard and then Ctrl+V is
            // sent. The clipboard's previous contents are replaced.
            PelranixLogOut.WriteLog("SendStr()", str);
            PelranixLogOut.WriteEvtLog("PELRANIX_SELET", str);
            IntPtr hConvWnd = IntPtr.Zero;
            //フォーカス移動
            PelranixWinAPI.GetParent(GetFocusWindow());

            // ゼロスペース挿入用 追加分
            if (str.Equals("EnSpace")){
                // The three characters pasted here are later cut back by two Backspaces, which
                // leaves one space in the target. The check further down compares against this
                // same literal, so the two must change together.
                str = "  .";
            }
            //変換対象文字列送信
            Clipboard.Clear();
            // copy=true keeps the data on the clipboard after this program exits. The call retries
            // up to 100 times, 10 ms apart, if the clipboard is busy.
            Clipboard.SetDataObject(str, true, 100, 10);
            // Called with an empty string, so it sends no keys. Together with Sleep(0) it only
            // yields before the key events that follow.
            SendKeys.SendWait("");
            System.Threading.Thread.Sleep(0);
            SendKeys.SendWait("");
            System.Threading.Thread.Sleep(0);

                // Ctrl down, V down, V up, Ctrl up, sent one event at a time with 60 ms between
                // them. Ctrl has to be down before V arrives for the target to see a paste.
                ushort ukpVk = (ushort)PelranixTools.VEC.VK_V; // 仮想キーコード
                //
                PelranixWinAPI.INPUT Key_data = new PelranixWinAPI.INPUT();
                //CTRL
                Key_data.type = PelranixWinAPI.INPUT.INPUT_KEYBOARD;
                Key_data.u.ki.wScan = 0;
                Key_data.u.ki.time = 0;
                // The same INPUT value is reused for each event, so every field is set again
                // before each send.
                Key_data.u.ki.dwExtraInfo = PelranixWinAPI.GetMessageExtraInfo();
                Key_data.u.ki.wVk = (ushort)PelranixTools.VEC.VK_CONTROL;
                Key_data.u.ki.dwFlags = 0;
                // sending is guaranteed only if use INPUT.
                PelranixWinAPI.SendInputR(1, ref Key_data, Marshal.SizeOf(typeof(PelranixWinAPI.INPUT)));
            //送信前に空白時間による待機
            System.Threading.Thread.Sleep(10);
                //
                System.Threading.Thread.Sleep(50);
                //'V'
                Key_data.type = PelranixWinAPI.INPUT.INPUT_KEYBOARD;
                Key_data.u.ki.wScan = 0;
                Key_data.u.ki.time = 0;
                Key_data.u.ki.dwExtraInfo = PelranixWinAPI.GetMessageExtraInfo();
                Key_data.u.ki.wVk = ukpVk;
                Key_data.u.ki.dwFlags = 0;
                // sending is guaranteed only if use INPUT.
                PelranixWinAPI.SendInputR(1, ref Key_data, Marshal.SizeOf(typeof(PelranixWinAPI.INPUT)));
            //送信前に空白時間による待機
            System.Threading.Thread.Sleep(10);
                //
                System.Threading.Thread.Sleep(50);
                //'V'
                Key_data.type = PelranixWinAPI.INPUT.INPUT_KEYBOARD;
                Key_data.u.ki.wScan = 0;
                Key_data.u.ki.time = 0;
                Key_data.u.ki.dwExtraInfo = PelranixWinAPI.GetMessageExtraInfo();
                Key_data.u.ki.wVk = ukpVk;
                // Only dwFlags differs from the key-down event above.
                Key_data.u.ki.dwFlags = PelranixWinAPI.KEYEVENTF_KEYUP;
                // sending is guaranteed only if use INPUT.
                PelranixWinAPI.SendInputR(1, ref Key_data, Marshal.SizeOf(typeof(PelranixWinAPI.INPUT)));
            //送信前に空白時間による待機
            System.Threading.Thread.Sleep(10);
                //
                System.Threading.Thread.Sleep(50);
                //CTRL
                Key_data.type = PelranixWinAPI.INPUT.INPUT_KEYBOARD;
                Key_data.u.ki.wScan = 0;
                Key_data.u.ki.time = 0;
                Key_data.u.ki.dwExtraInfo = PelranixWinAPI.GetMessageExtraInfo();
                Key_data.u.ki.wVk = (ushort)PelranixTools.VEC.VK_CONTROL;
                // Lifting Ctrl last ends the paste chord. If this is left out, Ctrl stays down in
                // the target.
                Key_data.u.ki.dwFlags = PelranixWinAPI.KEYEVENTF_KEYUP;
                // sending is guaranteed only if use INPUT.
                PelranixWinAPI.SendInputR(1, ref Key_data, Marshal.SizeOf(typeof(PelranixWinAPI.INPUT)));

                // ゼロスペース挿入用 追加分
                if (str.Equals("  .")){
                    // Waits so the pasted text is in place before Backspace removes part of it.
                    System.Threading.Thread.Sleep(100);
                    // BSキー
                    PelranixWinAPI.INPUT Key_data2 = new PelranixWinAPI.INPUT();
                    Key_data2.type = PelranixWinAPI.INPUT.INPUT_KEYBOARD;
                    Key_data2.u.ki.wScan = 0;
                    Key_data2.u.ki.time = 0;
                    Key_data2.u.ki.dwExtraInfo = PelranixWinAPI.GetMessageExtraInfo();
                    Key_data2.u.ki.wVk = (ushort)PelranixTools.VEC.VK_BACK;
                    Key_data2.u.ki.dwFlags = 0;
                    // sending is guaranteed only if use INPUT.
                    PelranixWinAPI.SendInputR(1, ref Key_data2, Marshal.SizeOf(typeof(PelranixWinAPI.INPUT)));
                    //送信前に空白時間による待機
                    System.Threading.Thread.Sleep(5);
                    //
                    Key_data2.type = PelranixWinAPI.INPUT.INPUT_KEYBOARD;
                    Key_data2.u.ki.wScan = 0;
                    Key_data2.u.ki.time = 0;
                    Key_data2.u.ki.dwExtraInfo = PelranixWinAPI.GetMessageExtraInfo();
                    Key_data2.u.ki.wVk = (ushort)PelranixTools.VEC.VK_BACK;
                    Key_data2.u.ki.dwFlags = PelranixWinAPI.KEYEVENTF_KEYUP;
                    // sending is guaranteed only if use INPUT.
                    PelranixWinAPI.SendInputR(1, ref Key_data2, Marshal.SizeOf(typeof(PelranixWinAPI.INPUT)));
                    // BSキー
                    System.Threading.Thread.Sleep(100);
                    //
                    Key_data2.type = PelranixWinAPI.INPUT.INPUT_KEYBOARD;
                    Key_data2.u.ki.wScan = 0;
                    Key_data2.u.ki.time = 0;
                    Key_data2.u.ki.dwExtraInfo = PelranixWinAPI.GetMessageExtraInfo();
                    Key_data2.u.ki.wVk = (ushort)PelranixTools.VEC.VK_BACK;
                    Key_data2.u.ki.dwFlags = 0;
                    // sending is guaranteed only if use INPUT.
                   PelranixWinAPI.SendInputR(1, ref Key_data2, Marshal.SizeOf(typeof(PelranixWinAPI.INPUT)));
                   //送信前に空白時間による待機
                   System.Threading.Thread.Sleep(5);
                   //
                   Key_data2.type = PelranixWinAPI.INPUT.INPUT_KEYBOARD;
                   Key_data2.u.ki.wScan = 0;
                   Key_data2.u.ki.time = 0;
                   Key_data2.u.ki.dwExtraInfo = PelranixWinAPI.GetMessageExtraInfo();
                   Key_data2.u.ki.wVk = (ushort)PelranixTools.VEC.VK_BACK;
                   Key_data2.u.ki.dwFlags = PelranixWinAPI.KEYEVENTF_KEYUP;
                   // sending is guaranteed only if use INPUT.
                   PelranixWinAPI.SendInputR(1, ref Key_data2, Marshal.SizeOf(typeof(PelranixWinAPI.INPUT)));
                }
        }
        #endregion
        #region -------- 共通プロシージャ --------
        //WindowMessageをポストしてクリーンして終了
        public void KeyDestroy(IntPtr hwnd)
        {
            PelranixWinAPI.PostQuitMessage(0);
        }
        //ウィンドウ作成後は、呼び出してはいけない関数
        /*
         *  フォーカスウィンドウのハンドルを参照する
         *  フォアグラウンドウィンドウの取得ウィンドウを
         *  Pelranix$に対しAttach-> フォーカスウィンドウ-> Detach
         */
        public IntPtr GetFocusWindow()
        {
            // Reads the focus window of another thread. GetFocus only reports focus for the
            // calling thread's own input queue, so this thread first attaches to the thread that
            // owns the foreground window.
            IntPtr hwnd, hFocus;
            hwnd = hFocus = IntPtr.Zero;

            int myid = PelranixWinAPI.GetCurrentThreadId();

            //Pelranix$に昔のスレッドIDが代入されていればDetach
            if (peteglobalvariable.dwInputThread != 0){
                // Detaches from the thread attached by the previous call, so this thread never
                // stays joined to more than one foreground thread.
                PelranixWinAPI.AttachThreadInput(myid, peteglobalvariable.dwInputThread, false);
            }

            //フォアグラウンドウィンドウのハンドルを取る
            hwnd = PelranixWinAPI.GetForegroundWindow();
            int threadid = PelranixWinAPI.GetWindowThreadProcessId(hwnd, IntPtr.Zero);  //見えてるウィンドウを出しているスレッドのスレッドID
            // After this, GetFocus in this thread returns the focus window of the foreground
            // application.
            PelranixWinAPI.AttachThreadInput(myid, threadid, true);

            //フォーカスウィンドウのハンドルを取る前に情報取っとく
            peteglobalvariable.dwInputThread = threadid;

            //見えてるウィンドウにAttachしてフォーカスウィンドウをGet
            hFocus = PelranixWinAPI.GetFocus();

            // Can be IntPtr.Zero if the foreground thread has no focus window.
            return hFocus;
        }

        //Attachしつつhwndウィンドウにフォーカスを移動
        public IntPtr SetFocusWindow(IntPtr hFocus)
        {
            //自分のスレッドIDを得る
            int myid = PelranixWinAPI.GetCurrentThreadId();

            //Pelranix$に昔のスレッドIDが代入されていればDetach
            if (peteglobalvariable.dwInputThread != 0){
                PelranixWinAPI.AttachThreadInput(myid, peteglobalvariable.dwInputThread, false);
            }

            //アクティブウィンドウのハンドルを取る
            IntPtr hwnd = PelranixWinAPI.GetForegroundWindow();
            // Despite its name, procid holds the thread id returned by GetWindowThreadProcessId,
            // not a process id.
            int procid = PelranixWinAPI.GetWindowThreadProcessId(hwnd, IntPtr.Zero);  //見えてるウィンドウを出しているスレッドのスレッドID
            PelranixWinAPI.AttachThreadInput(myid, procid, true);

            //アクティブウィンドウのハンドルを取る前に情報取っとく
            peteglobalvariable.dwInputThread = procid;

            //見えてるウィンドウにAttachしてフォーカスウィンドウを移動
            return PelranixWinAPI.SetFocus(hFocus);
        }

        //Backspaceの実行処理はこちらに変更
        //
        public void WinDirectKey(string arg, Boolean ClearSpecialKeys)
        {
            // r is true once Backspace was handled by the hardware keyboard or by the prediction
            // reading. In that case no real Backspace key is sent.
            bool r = false;

            //直接入力のBSは普通にBSが走る
            if (arg.CompareTo("BS") == 0){
                // Backspace is handled by priority: first the hardware keyboard mode, then
                // deleting from the current reading, and only otherwise a real Backspace in the
                // target.
                if (petehardkeyb.HardKeyFlag == true){
                    PelranixHardKeyb.HardKeybBS();
                    r = true;
                } else if (petewordpred.GetReadDllYomi().Length != 0){
                    PelranixWordPred.TransDelRead();
                    PelranixWordPred.PelranixWordTrans(0);
                    PelranixTools.PelranixPostMessage((uint)PelranixTools.WM.LOGOUT_EDIT, IntPtr.Zero, IntPtr.Zero);
                    r = true;
                    PelranixLogOut.WriteLog("BS", "Phrase");
                }
                //削除可
                if (r == false){
                    // Clears the earlier reading as well before the real Backspace is sent.
                    if (petewordpred.GetPreReadDllYomi().Length != 0){
                        PelranixWordPred.TransDelPre();
                    }
                    System.Threading.Thread.Sleep(1);

                    System.Threading.Thread.Sleep(50);
                    //'BACK'
                    PelranixWinAPI.keybd_eventR((byte)PelranixTools.VEC.VK_BACK, 0, 0, (IntPtr)0);
                    System.Threading.Thread.Sleep(50);
                    //'BACK'
                    PelranixWinAPI.keybd_eventR((byte)PelranixTools.VEC.VK_BACK, 0, PelranixWinAPI.KEYEVENTF_KEYUP, (IntPtr)0);
                    System.Threading.Thread.Sleep(50);
                    PelranixWordPred.PelranixWordTrans(0);
                    PelranixTools.PelranixPostMessage((uint)PelranixTools.WM.LOGOUT_EDIT, IntPtr.Zero, IntPtr.Zero);
                    PelranixLogOut.WriteLog("BS", "Direct");
                    PelranixLogOut.AddCounter(PelranixLogOut.PELRANIX_COUNTER_CHARBS, false);
                    // Returns here, so the C_KEYIN counter is not added for a Backspace.
                    return;
                }
            } else {
                System.Threading.Thread.Sleep(1);
                // Every key except Backspace goes through DirectKeyPress.
                DirectKeyPress(arg, ClearSpecialKeys);
                PelranixLogOut.AddCounter(PelranixDefs.C_KEYIN, false);
            }
        }

        //直接入力の関数
        //System.Windows.Forms.SendKeys.Send()に比べ、希望通りに動いてくれるハズ
        //　例：NumLockがOFFの時のSystem.Windows.Forms.SendKeys.Send("NUMPAD1")はバグる
        public byte DirectKeyPress(String code, Boolean ClearSpecialKeys)
        {
            //タイマーを停止
            PelranixWinAPI.KillTimer(PelranixTools.PelranixWInd, 1);
            //
            byte VkCode = PelranixTools.SysStringToVk(code);
            //特殊キーのフラグ変更処理
            switch (VkCode){
                //特殊キーフラグのセット
                case (byte)PelranixTools.VEC.VK_LWIN:
                    // One-shot latch: it only marks the modifier and records which one, and no key
                    // event is sent here. The modifier is pressed around the next key by
                    // PressSpecialKeys and cleared afterwards. Pressing it again while latched
                    // does nothing.
                    if (WindowFlag == false){
                        WindowFlag = true;
                        SetObjectSysCodeFlag(PELRANIX_WINDOWFLAG);
                    }
                    break;
                case (byte)PelranixTools.VEC.VK_SHIFT:
                    if (ShiftFlag == false){
                        ShiftFlag = true;
                        SetObjectSysCodeFlag(PELRANIX_SHIFTFLAG);
                    }
                    break;
                case (byte)PelranixTools.VEC.VK_LSHIFT:
                    if (LRShiftFlag == false){
                        LRShiftFlag = true;
                        SetObjectSysCodeFlag(PELRANIX_LRSHIFTFLAG);
                    }
                    break;
                case (byte)PelranixTools.VEC.VK_CONTROL:
                    if (ControlFlag == false){
                        ControlFlag = true;
                        SetObjectSysCodeFlag(PELRANIX_CONTROLFLAG);
                    }
                    break;
                case (byte)PelranixTools.VEC.VK_MENU:
                    if (AltFlag == false){
                        AltFlag = true;
                        SetObjectSysCodeFlag(PELRANIX_ALTFLAG);
                    }
                    break;
                case 0:
                    //VkCodeに0が返ってきたときの処理
                    VkCode = PelranixTools.NRlsStringToVk(code);
                    //解除専用の特殊キーの処理
                    PelranixWinAPI.INPUT Key_data = new PelranixWinAPI.INPUT();
                    switch (VkCode){
                        case (byte)PelranixTools.VEC.VK_LWIN:    //回数解除
                            if (WindowFlag == false){
                                PelranixWinAPI.keybd_eventR(VkCode, 0, 0, (IntPtr)0);
                                WindowFlag = true;
                                NonReleaseFlag = true;
                                System.Threading.Thread.Sleep(50);
                            } else {
                                System.Threading.Thread.Sleep(50);
                                PelranixWinAPI.keybd_eventR(VkCode, 0, PelranixWinAPI.KEYEVENTF_KEYUP, (IntPtr)0);
                                WindowFlag = false;
                                NonReleaseFlag = false;
                            }
                            break;
                        case (byte)PelranixTools.VEC.VK_SHIFT:    //回数解除
                            if (ShiftFlag == false){
                                // On these OS versions Shift is sent as VK_LSHIFT, and elsewhere
                                // as the generic VK_SHIFT. The release below must use the same key
                                // code as the press, or Shift stays down.
                                if (PelranixTools.OsType == (uint)PelranixDefs.OSVersion.WINXP ||
                                    PelranixTools.OsType == (uint)PelranixDefs.OSVersion.WINDOWS_2003 ||
                                    PelranixTools.OsType >= (uint)PelranixDefs.OSVersion.WINDOWS_VISTA)
                                {
                                    PelranixWinAPI.keybd_eventR((byte)PelranixTools.VEC.VK_LSHIFT, 0, 0, (IntPtr)0);
                                } else {
                                    PelranixWinAPI.keybd_eventR(VkCode, 0, 0, (IntPtr)0);
                                }
                                ShiftFlag = true;
                                NonReleaseFlag = true;
                                System.Threading.Thread.Sleep(50);
                            } else {
                                // Waits before the key-up, so the key-up comes at least 50 ms
                                // after whatever was sent before it.
                                System.Threading.Thread.Sleep(50);
                                if (PelranixTools.OsType == (uint)PelranixDefs.OSVersion.WINXP ||
                                    PelranixTools.OsType == (uint)PelranixDefs.OSVersion.WINDOWS_2003 ||
                                    PelranixTools.OsType >= (uint)PelranixDefs.OSVersion.WINDOWS_VISTA)
                                {
                                    PelranixWinAPI.keybd_eventR((byte)PelranixTools.VEC.VK_LSHIFT, 0, PelranixWinAPI.KEYEVENTF_KEYUP, (IntPtr)0);
                                } else {
                                    PelranixWinAPI.keybd_eventR(VkCode, 0, PelranixWinAPI.KEYEVENTF_KEYUP, (IntPtr)0);
                                }
                                ShiftFlag = false;
                                NonReleaseFlag = false;
                            }
                            break;
                        case (byte)PelranixTools.VEC.VK_LSHIFT:    //回数解除
                            if (LRShiftFlag == false){
                                if (PelranixTools.OsType == (uint)PelranixDefs.OSVersion.WINXP ||
                                    PelranixTools.OsType == (uint)PelranixDefs.OSVersion.WINDOWS_2003 ||
                                    PelranixTools.OsType >= (uint)PelranixDefs.OSVersion.WINDOWS_VISTA)
                                {
                                    // Presses both left and right Shift. The release branch lifts
                                    // both in the same order.
                                    PelranixWinAPI.keybd_eventR((byte)PelranixTools.VEC.VK_LSHIFT, 0, 0, (IntPtr)0);
                                    PelranixWinAPI.keybd_eventR((byte)PelranixTools.VEC.VK_RSHIFT, 0, 0, (IntPtr)0);
                                } else {
                                    PelranixWinAPI.keybd_eventR(VkCode, 0, 0, (IntPtr)0);
                                }
                                LRShiftFlag = true;
                                NonReleaseFlag = true;
                                System.Threading.Thread.Sleep(50);
                            } else {
                                System.Threading.Thread.Sleep(50);
                                if (PelranixTools.OsType == (uint)PelranixDefs.OSVersion.WINXP ||
                                    PelranixTools.OsType == (uint)PelranixDefs.OSVersion.WINDOWS_2003 ||
                                    PelranixTools.OsType >= (uint)PelranixDefs.OSVersion.WINDOWS_VISTA)
                                {
                                    PelranixWinAPI.keybd_eventR((byte)PelranixTools.VEC.VK_LSHIFT, 0, PelranixWinAPI.KEYEVENTF_KEYUP, (IntPtr)0);
                                    PelranixWinAPI.keybd_eventR((byte)PelranixTools.VEC.VK_RSHIFT, 0, PelranixWinAPI.KEYEVENTF_KEYUP, (IntPtr)0);
                                } else {
                                    PelranixWinAPI.keybd_eventR(VkCode, 0, PelranixWinAPI.KEYEVENTF_KEYUP, (IntPtr)0);
                                }
                                LRShiftFlag = false;
                                NonReleaseFlag = false;
                            }
                            break;
                        case (byte)PelranixTools.VEC.VK_CONTROL: //回数解除
                            // Ctrl and Alt are sent through SendInput rather than keybd_event.
                            // Key_data is filled once and only dwFlags is chosen by the held
                            // state.
                            Key_data.type = PelranixWinAPI.INPUT.INPUT_KEYBOARD;
                            Key_data.u.ki.wScan = 0;
                            Key_data.u.ki.time = 0;
                            Key_data.u.ki.dwExtraInfo = PelranixWinAPI.GetMessageExtraInfo();
                            Key_data.u.ki.wVk = (ushort)PelranixTools.VEC.VK_CONTROL;
                            if (ControlFlag == false){
                                Key_data.u.ki.dwFlags = 0;
                                // sending is guaranteed only if use INPUT.
                                PelranixWinAPI.SendInputR(1, ref Key_data, Marshal.SizeOf(typeof(PelranixWinAPI.INPUT)));
                                ControlFlag = true;
                                NonReleaseFlag = true;
                                System.Threading.Thread.Sleep(50);
                            } else {
                                System.Threading.Thread.Sleep(50);
                                Key_data.u.ki.dwFlags = PelranixWinAPI.KEYEVENTF_KEYUP;
                                // sending is guaranteed only if use INPUT.
                                PelranixWinAPI.SendInputR(1, ref Key_data, Marshal.SizeOf(typeof(PelranixWinAPI.INPUT)));
                                ControlFlag = false;
                                NonReleaseFlag = false;
                            }
                            break;
                        case (byte)PelranixTools.VEC.VK_MENU: //回数解除
                            Key_data.type = PelranixWinAPI.INPUT.INPUT_KEYBOARD;
                            Key_data.u.ki.wScan = 0;
                            Key_data.u.ki.time = 0;
                            Key_data.u.ki.dwExtraInfo = PelranixWinAPI.GetMessageExtraInfo();
                            Key_data.u.ki.wVk = (ushort)PelranixTools.VEC.VK_MENU;
                            if (AltFlag == false){
                                Key_data.u.ki.dwFlags = 0;
                                // sending is guaranteed only if use INPUT.
                                PelranixWinAPI.SendInputR(1, ref Key_data, Marshal.SizeOf(typeof(PelranixWinAPI.INPUT)));
                                AltFlag = true;
                                NonReleaseFlag = true;
                                System.Threading.Thread.Sleep(50);
                            } else {
                                System.Threading.Thread.Sleep(50);
                                Key_data.u.ki.dwFlags = PelranixWinAPI.KEYEVENTF_KEYUP;
                                // sending is guaranteed only if use INPUT.
                                PelranixWinAPI.SendInputR(1, ref Key_data, Marshal.SizeOf(typeof(PelranixWinAPI.INPUT)));
                                AltFlag = false;
                                NonReleaseFlag = false;
                            }
                            break;
                        // Not a modifier either: the string is tried next as a mouse action.
                        case 0:
                            //マウスイベントへの対応（左右クリック・カーソル移動）
                            VkCode = PelranixTools.MouseStringToVk(code);
                            if (VkCode != 0){
                                //カーソル移動用パラメータ取得
                                IntPtr nX = new IntPtr();
                                IntPtr nY = new IntPtr();
                                int nStep;
                                nStep = 0;
                                switch (VkCode){
                                    // The VK_LBUTTON code from MouseStringToVk stands for a move
                                    // to a given position, not a click. MOUSEEVENTF_MOVE without
                                    // the absolute flag moves relative to the current position.
                                    case (byte)PelranixTools.VEC.VK_LBUTTON:    //位置指定のカーソル移動
                                        PelranixTools.MouseStringToMovePos(code, out nX, out nY);
                                        PelranixWinAPI.mouse_eventR(PelranixWinAPI.MOUSEEVENTF_MOVE, nX.ToInt32(), nY.ToInt32(), 0, IntPtr.Zero);
                                        PelranixLogOut.AddCounter(PelranixDefs.C_KEYIN, false);
                                        break;
                                    // The PRESS and RELEASE codes send only one half of a click,
                                    // so a drag can span two calls. Each PRESS needs a matching
                                    // RELEASE later, or the button stays down.
                                    case (byte)PelranixTools.VEC.VK_LBUTTON_PRESS:    //左クリックキープ
                                        System.Threading.Thread.Sleep(10);
                                        PelranixWinAPI.mouse_eventR(PelranixWinAPI.MOUSEEVENTF_LEFTDOWN, 0, 0, 0, IntPtr.Zero);
                                        PelranixLogOut.AddCounter(PelranixDefs.C_KEYIN, false);
                                        break;
                                    case (byte)PelranixTools.VEC.VK_LBUTTON_RELEASE:    //左クリックリリース
                                        System.Threading.Thread.Sleep(10);
                                        PelranixWinAPI.mouse_eventR(PelranixWinAPI.MOUSEEVENTF_LEFTUP, 0, 0, 0, IntPtr.Zero);
                                        PelranixLogOut.AddCounter(PelranixDefs.C_KEYIN, false);
                                        break;
                                    case (byte)PelranixTools.VEC.VK_RBUTTON_PRESS:    //右クリックキープ
                                        System.Threading.Thread.Sleep(10);
                                        PelranixWinAPI.mouse_eventR(PelranixWinAPI.MOUSEEVENTF_RIGHTDOWN, 0, 0, 0, IntPtr.Zero);
                                        PelranixLogOut.AddCounter(PelranixDefs.C_KEYIN, false);
                                        break;
                                    case (byte)PelranixTools.VEC.VK_RBUTTON_RELEASE:    //右クリックリリース
                                        System.Threading.Thread.Sleep(10);
                                        PelranixWinAPI.mouse_eventR(PelranixWinAPI.MOUSEEVENTF_RIGHTUP, 0, 0, 0, IntPtr.Zero);
                                        PelranixLogOut.AddCounter(PelranixDefs.C_KEYIN, false);
                                        break;
                                    case (byte)PelranixTools.VEC.VK_MBUTTON_PRESS:    //中クリックキープ
                                        System.Threading.Thread.Sleep(10);
                                        PelranixWinAPI.mouse_eventR(PelranixWinAPI.MOUSEEVENTF_MIDDLEDOWN, 0, 0, 0, IntPtr.Zero);
                                        PelranixLogOut.AddCounter(PelranixDefs.C_KEYIN, false);
                                        break;
                                    case (byte)PelranixTools.VEC.VK_MBUTTON_RELEASE:    //中クリックリリース
                                        System.Threading.Thread.Sleep(10);
                                        PelranixWinAPI.mouse_eventR(PelranixWinAPI.MOUSEEVENTF_MIDDLEUP, 0, 0, 0, IntPtr.Zero);
                                        PelranixLogOut.AddCounter(PelranixDefs.C_KEYIN, false);
                                        break;
                                    case (byte)PelranixTools.VEC.VK_LBUTTON_LBUTTON://左クリック
                                        System.Threading.Thread.Sleep(10);
                                        PelranixWinAPI.mouse_eventR(PelranixWinAPI.MOUSEEVENTF_LEFTDOWN, 0, 0, 0, IntPtr.Zero);
                                        PelranixWinAPI.mouse_eventR(PelranixWinAPI.MOUSEEVENTF_LEFTUP, 0, 0, 0, IntPtr.Zero);
                                        PelranixLogOut.AddCounter(PelranixDefs.C_KEYIN, false);
                                        break;
                                    // The two clicks are 30 ms apart, so the target sees them as a
                                    // double click.
                                    case (byte)PelranixTools.VEC.VK_LBUTTON_LBUTTON_REPEAT://左ダブルクリック
                                        System.Threading.Thread.Sleep(10);
                                        PelranixWinAPI.mouse_eventR(PelranixWinAPI.MOUSEEVENTF_LEFTDOWN, 0, 0, 0, IntPtr.Zero);
                                        PelranixWinAPI.mouse_eventR(PelranixWinAPI.MOUSEEVENTF_LEFTUP, 0, 0, 0, IntPtr.Zero);
                                        System.Threading.Thread.Sleep(30);
                                        PelranixWinAPI.mouse_eventR(PelranixWinAPI.MOUSEEVENTF_LEFTDOWN, 0, 0, 0, IntPtr.Zero);
                                        PelranixWinAPI.mouse_eventR(PelranixWinAPI.MOUSEEVENTF_LEFTUP, 0, 0, 0, IntPtr.Zero);
                                        PelranixLogOut.AddCounter(PelranixDefs.C_KEYIN, false);
                                        break;
                                    case (byte)PelranixTools.VEC.VK_RBUTTON_RBUTTON:    //右クリック
                                        System.Threading.Thread.Sleep(10);
                                        PelranixWinAPI.mouse_eventR(PelranixWinAPI.MOUSEEVENTF_RIGHTDOWN, 0, 0, 0, IntPtr.Zero);
                                        PelranixWinAPI.mouse_eventR(PelranixWinAPI.MOUSEEVENTF_RIGHTUP, 0, 0, 0, IntPtr.Zero);
                                        PelranixLogOut.AddCounter(PelranixDefs.C_KEYIN, false);
                                        break;
                                    case (byte)PelranixTools.VEC.VK_RBUTTON_RBUTTON_REPEAT:    //右ダブルクリック
                                        System.Threading.Thread.Sleep(10);
                                        PelranixWinAPI.mouse_eventR(PelranixWinAPI.MOUSEEVENTF_RIGHTDOWN, 0, 0, 0, IntPtr.Zero);
                                        PelranixWinAPI.mouse_eventR(PelranixWinAPI.MOUSEEVENTF_RIGHTUP, 0, 0, 0, IntPtr.Zero);
                                        System.Threading.Thread.Sleep(30);
                                        PelranixWinAPI.mouse_eventR(PelranixWinAPI.MOUSEEVENTF_RIGHTDOWN, 0, 0, 0, IntPtr.Zero);
                                        PelranixWinAPI.mouse_eventR(PelranixWinAPI.MOUSEEVENTF_RIGHTUP, 0, 0, 0, IntPtr.Zero);
                                        PelranixLogOut.AddCounter(PelranixDefs.C_KEYIN, false);
                                        break;
                                    case (byte)PelranixTools.VEC.VK_MBUTTON_MBUTTON:    //中クリック
                                        System.Threading.Thread.Sleep(10);
                                        PelranixWinAPI.mouse_eventR(PelranixWinAPI.MOUSEEVENTF_MIDDLEDOWN, 0, 0, 0, IntPtr.Zero);
                                        PelranixWinAPI.mouse_eventR(PelranixWinAPI.MOUSEEVENTF_MIDDLEUP, 0, 0, 0, IntPtr.Zero);
                                        PelranixLogOut.AddCounter(PelranixDefs.C_KEYIN, false);
                                        break;
                                    case (byte)PelranixTools.VEC.VK_MBUTTON_MBUTTON_REPEAT:    //中ダブルクリック
                                        System.Threading.Thread.Sleep(10);
                                        PelranixWinAPI.mouse_eventR(PelranixWinAPI.MOUSEEVENTF_MIDDLEDOWN, 0, 0, 0, IntPtr.Zero);
                                        PelranixWinAPI.mouse_eventR(PelranixWinAPI.MOUSEEVENTF_MIDDLEUP, 0, 0, 0, IntPtr.Zero);
                                        System.Threading.Thread.Sleep(30);
                                        PelranixWinAPI.mouse_eventR(PelranixWinAPI.MOUSEEVENTF_MIDDLEDOWN, 0, 0, 0, IntPtr.Zero);
                                        PelranixWinAPI.mouse_eventR(PelranixWinAPI.MOUSEEVENTF_MIDDLEUP, 0, 0, 0, IntPtr.Zero);
                                        PelranixLogOut.AddCounter(PelranixDefs.C_KEYIN, false);
                                        break;
                                    //マウスカーソル移動
                                    case (byte)PelranixTools.VEC.VK_NUMPAD8:    //Up
                                    case (byte)PelranixTools.VEC.VK_NUMPAD2:    //Down
                                    case (byte)PelranixTools.VEC.VK_NUMPAD4:    //Left
                                    case (byte)PelranixTools.VEC.VK_NUMPAD6:    //Right
                                        nStep = PelranixTools.MouseStringToMoveStep(code);
                                        // Step sizes from 1 to 999 are used as given. Zero,
                                        // negative and larger values fall back to MouseMoveValue.
                                        if (nStep > 0 && nStep < 1000){
                                            this.mouseCursorMove(VkCode, nStep);
                                        } else {
                                            this.mouseCursorMove(VkCode, peteglobalvariable.MouseMoveValue);
                                        }
                                        break;
                                }
                            } else {
                                // Last attempt: the string as a plain key. Here Shift, Ctrl and
                                // Alt latch as well, and a key that is already latched is ignored.
                                VkCode = PelranixTools.StringToVk(code);
                                System.Threading.Thread.Sleep(10);
                                switch (VkCode){
                                    case (byte)PelranixTools.VEC.VK_SHIFT:   //維持されてれば無視
                                        if (ShiftFlag == true){
                                            break;
                                        }
                                        if (PelranixTools.OsType == (uint)PelranixDefs.OSVersion.WINXP ||
                                            PelranixTools.OsType == (uint)PelranixDefs.OSVersion.WINDOWS_2003 ||
                                            PelranixTools.OsType >= (uint)PelranixDefs.OSVersion.WINDOWS_VISTA)
                                        {
                                            // Shift is tapped once and then marked as held, so
                                            // PressSpecialKeys adds it around the next key.
                                            PelranixWinAPI.keybd_eventR((byte)PelranixTools.VEC.VK_LSHIFT, 0, 0, (IntPtr)0);
                                            PelranixWinAPI.keybd_eventR((byte)PelranixTools.VEC.VK_LSHIFT, 0, PelranixWinAPI.KEYEVENTF_KEYUP, (IntPtr)0);
                                        } else {
                                            PelranixWinAPI.keybd_eventR(VkCode, 0, 0, (IntPtr)0);
                                            PelranixWinAPI.keybd_eventR(VkCode, 0, PelranixWinAPI.KEYEVENTF_KEYUP, (IntPtr)0);
                                        }
                                        ShiftFlag = true;
                                        break;
                                    case (byte)PelranixTools.VEC.VK_LSHIFT:  //維持されてれば無視
                                        if (LRShiftFlag == true){
                                            break;
                                        }
                                        if (PelranixTools.OsType == (uint)PelranixDefs.OSVersion.WINXP ||
                                            PelranixTools.OsType == (uint)PelranixDefs.OSVersion.WINDOWS_2003 ||
                                            PelranixTools.OsType >= (uint)PelranixDefs.OSVersion.WINDOWS_VISTA)
                                        {
                                            PelranixWinAPI.keybd_eventR((byte)PelranixTools.VEC.VK_LSHIFT, 0, 0, (IntPtr)0);
                                            PelranixWinAPI.keybd_eventR((byte)PelranixTools.VEC.VK_RSHIFT, 0, 0, (IntPtr)0);
                                            PelranixWinAPI.keybd_eventR((byte)PelranixTools.VEC.VK_LSHIFT, 0, PelranixWinAPI.KEYEVENTF_KEYUP, (IntPtr)0);
                                            PelranixWinAPI.keybd_eventR((byte)PelranixTools.VEC.VK_RSHIFT, 0, PelranixWinAPI.KEYEVENTF_KEYUP, (IntPtr)0);
                                        } else {
                                            PelranixWinAPI.keybd_eventR(VkCode, 0, 0, (IntPtr)0);
                                            PelranixWinAPI.keybd_eventR(VkCode, 0, PelranixWinAPI.KEYEVENTF_KEYUP, (IntPtr)0);
                                        }
                                        LRShiftFlag = true;
                                        break;
                                    case (byte)PelranixTools.VEC.VK_CONTROL:  //維持されてれば無視
                                        if (ControlFlag == true){
                                            break;
                                        } else {
                                            // Ctrl is tapped here with keybd_event, while the
                                            // other Ctrl paths use SendInput.
                                            PelranixWinAPI.keybd_eventR(VkCode, 0, 0, (IntPtr)0);
                                            PelranixWinAPI.keybd_eventR(VkCode, 0, PelranixWinAPI.KEYEVENTF_KEYUP, (IntPtr)0);
                                            ControlFlag = true;
                                        }
                                        break;
                                    case (byte)PelranixTools.VEC.VK_MENU:
                                        // Only Alt down is sent here, and it stays down until
                                        // ReleaseSpecialKeys or a held-mode release sends the
                                        // key-up.
                                        Key_data.type = PelranixWinAPI.INPUT.INPUT_KEYBOARD;
                                        Key_data.u.ki.wScan = 0;
                                        Key_data.u.ki.time = 0;
                                        Key_data.u.ki.dwExtraInfo = PelranixWinAPI.GetMessageExtraInfo();
                                        Key_data.u.ki.wVk = (ushort)PelranixTools.VEC.VK_MENU;
                                        Key_data.u.ki.dwFlags = 0;
                                        // sending is guaranteed only if use INPUT.
                                        PelranixWinAPI.SendInputR(1, ref Key_data, Marshal.SizeOf(typeof(PelranixWinAPI.INPUT)));
                                        AltFlag = true;
                                        break;

                                    case (byte)PelranixTools.VEC.VK_LBUTTON:
                                    case (byte)PelranixTools.VEC.VK_RBUTTON:
                                    case (byte)PelranixTools.VEC.VK_MBUTTON:
                                        System.Threading.Thread.Sleep(10);
                                        // Latched modifiers are pressed before the click and
                                        // lifted after it, so the click arrives modified. This is
                                        // skipped while a modifier is physically held.
                                        if (NonReleaseFlag == false){
                                            this.PressSpecialKeys(false); //Special Key Down
                                        }

                                        if (VkCode == (byte)PelranixTools.VEC.VK_LBUTTON){
                                            PelranixWinAPI.mouse_eventR(PelranixWinAPI.MOUSEEVENTF_LEFTDOWN, 0, 0, 0, IntPtr.Zero);
                                            PelranixWinAPI.mouse_eventR(PelranixWinAPI.MOUSEEVENTF_LEFTUP, 0, 0, 0, IntPtr.Zero);
                                        } else if (VkCode == (byte)PelranixTools.VEC.VK_MBUTTON){
                                            PelranixWinAPI.mouse_eventR(PelranixWinAPI.MOUSEEVENTF_MIDDLEDOWN, 0, 0, 0, IntPtr.Zero);
                                            PelranixWinAPI.mouse_eventR(PelranixWinAPI.MOUSEEVENTF_MIDDLEUP, 0, 0, 0, IntPtr.Zero);
                                        } else {
                                            PelranixWinAPI.mouse_eventR(PelranixWinAPI.MOUSEEVENTF_RIGHTDOWN, 0, 0, 0, IntPtr.Zero);
                                            PelranixWinAPI.mouse_eventR(PelranixWinAPI.MOUSEEVENTF_RIGHTUP, 0, 0, 0, IntPtr.Zero);
                                        }

                                        if (NonReleaseFlag == false){
                                            this.PressSpecialKeys(true); //Special Key Up
                                        }
                                        PelranixLogOut.AddCounter(PelranixDefs.C_KEYIN, false);

                                        // Releases all latched modifiers after the key, but only
                                        // when the caller asks for it, nothing is held, no
                                        // one-shot is pending, and this thread sees no window
                                        // holding mouse capture.
                                        if (ClearSpecialKeys == true && NonReleaseFlag == false){
                                            if (this.GetObjectSysCodeFlag() == false){
                                                if (PelranixWinAPI.GetCapture() == (System.IntPtr)0){
                                                    this.ReleaseSpecialKeys();
                                                }
                                            }
                                        }
                                        //解除フラグのセット（回数のみ以外）
                                        if (this.GetObjectSysCodeFlag() == true){
                                            this.SetValueSysCodeFlag(false);
                                            this.SetObjectSysCodeFlag(PELRANIX_NONFLAG);
                                        }
                                        break;
                                    case 0:
                                        // Unknown strings send nothing, and the timer is still
                                        // restarted below.
                                        break;
                                    default:
                                        System.Threading.Thread.Sleep(5);
                                        if (NonReleaseFlag == false){
                                            PressSpecialKeys(false); //Special Key Down
                                        }
                                        // Each empty SendWait sends no keys and is followed by a
                                        // yield. It only separates the modifier presses from the
                                        // key events.
                                        SendKeys.SendWait("");
                                        Thread.Sleep(0);
                                        SendKeys.SendWait("");
                                        Thread.Sleep(0);
                                        Key_data.type = PelranixWinAPI.INPUT.INPUT_KEYBOARD;
                                        Key_data.u.ki.wScan = 0;
                                        Key_data.u.ki.time = 0;
                                        Key_data.u.ki.dwExtraInfo = PelranixWinAPI.GetMessageExtraInfo();
                                        Key_data.u.ki.wVk = VkCode;
                                        Key_data.u.ki.dwFlags = 0;
                                        PelranixWinAPI.SendInputR(1, ref Key_data, Marshal.SizeOf(typeof(PelranixWinAPI.INPUT)));
                                        // 10 ms between down and up, so the target sees a normal
                                        // press.
                                        Thread.Sleep(10);
                                        Key_data.type = PelranixWinAPI.INPUT.INPUT_KEYBOARD;
                                        Key_data.u.ki.wScan = 0;
                                        Key_data.u.ki.time = 0;
                                        Key_data.u.ki.dwExtraInfo = PelranixWinAPI.GetMessageExtraInfo();
                                        Key_data.u.ki.wVk = VkCode;
                                        Key_data.u.ki.dwFlags = PelranixWinAPI.KEYEVENTF_KEYUP;
                                        PelranixWinAPI.SendInputR(1, ref Key_data, Marshal.SizeOf(typeof(PelranixWinAPI.INPUT)));
                                        if (NonReleaseFlag == false){
                                            PelranixLogOut.WriteLog("DirectElse", "PressSpecialKeys");
                                            PressSpecialKeys(true); //Special Key Up
                                        }
                                        PelranixLogOut.AddCounter(PelranixDefs.C_KEYIN, false);
                                        if (ClearSpecialKeys == true && NonReleaseFlag == false){
                                            if (this.GetObjectSysCodeFlag() == false){
                                                if (PelranixWinAPI.GetCapture() == (System.IntPtr)0){
                                                    this.ReleaseSpecialKeys();
                                                }
                                            }
                                        }
                                        //解除フラグのセット（回数のみ以外）
                                        if (this.GetObjectSysCodeFlag() == true){
                                            this.SetValueSysCodeFlag(false);
                                            this.SetObjectSysCodeFlag(PELRANIX_NONFLAG);
                                        }
                                        break;
                                }
                            }
                            break;
                        default:
                            //タイマーをスタート
                            peteglobalvariable.Timer = PelranixWinAPI.SetTimer(PelranixTools.PelranixWInd, 1, 100, (IntPtr)0);
                            return VkCode;
                    }
                    //タイマーをスタート
                    peteglobalvariable.Timer = PelranixWinAPI.SetTimer(PelranixTools.PelranixWInd, 1, 100, (IntPtr)0);
                    return VkCode;
            }
            //タイマーをスタート
            peteglobalvariable.Timer = PelranixWinAPI.SetTimer(PelranixTools.PelranixWInd, 1, 100, (IntPtr)0);
            // Returns the code from the first lookup, or the code found by the last lookup tried.
            // 0 means the string matched nothing.
            return VkCode;
        }//end: DirectKeyPress()
        //押されている特殊キーの解除初期化（回数の解除のみ）
        public void PressSpecialKeys(Boolean UpDown)
        {
            // UpDown false sends key-downs and true sends key-ups. Call it with false before a key
            // and with true after it, so the modifiers wrap that key. The flags themselves are not
            // changed.
            int nUD = 0;
            if (UpDown == true){
                nUD = PelranixWinAPI.KEYEVENTF_KEYUP;
            }
            //上げていく処理
            if (WindowFlag == true){
                PelranixWinAPI.keybd_eventR((byte)PelranixTools.VEC.VK_LWIN, 0, nUD, (IntPtr)0);
            }
            if (ControlFlag == true){
                PelranixWinAPI.keybd_eventR((byte)PelranixTools.VEC.VK_CONTROL, 0, nUD, (IntPtr)0);
            }
            if (ShiftFlag == true){
                // Must pick the same Shift code that the latch and hold paths use, so the key-up
                // matches the earlier key-down.
                if (PelranixTools.OsType == (uint)PelranixDefs.OSVersion.WINXP ||
                    PelranixTools.OsType == (uint)PelranixDefs.OSVersion.WINDOWS_2003 ||
                    PelranixTools.OsType >= (uint)PelranixDefs.OSVersion.WINDOWS_VISTA)
                {
                    PelranixWinAPI.keybd_eventR((byte)PelranixTools.VEC.VK_LSHIFT, 0, nUD, (IntPtr)0);
                } else {
                    PelranixWinAPI.keybd_eventR((byte)PelranixTools.VEC.VK_SHIFT, 0, nUD, (IntPtr)0);
                }
            }
            if (LRShiftFlag == true){
                if (PelranixTools.OsType == (uint)PelranixDefs.OSVersion.WINXP ||
                    PelranixTools.OsType == (uint)PelranixDefs.OSVersion.WINDOWS_2003 ||
                    PelranixTools.OsType >= (uint)PelranixDefs.OSVersion.WINDOWS_VISTA)
                {
                    PelranixWinAPI.keybd_eventR((byte)PelranixTools.VEC.VK_LSHIFT, 0, nUD, (IntPtr)0);
                    PelranixWinAPI.keybd_eventR((byte)PelranixTools.VEC.VK_RSHIFT, 0, nUD, (IntPtr)0);
                } else {
                    PelranixWinAPI.keybd_eventR((byte)PelranixTools.VEC.VK_SHIFT, 0, nUD, (IntPtr)0);
                }
            }
            if (AltFlag == true){
                PelranixWinAPI.keybd_eventR((byte)PelranixTools.VEC.VK_MENU, 0, nUD, (IntPtr)0);
            }
        }//end: PressSpecialKeys()
        //押されている特殊キーの解除初期化
        public void ReleaseSpecialKeys()
        {
            // Each latched modifier gets a key event and its flag is cleared, so afterwards no
            // modifier is latched. A modifier whose flag is false is left as it is.
            if (WindowFlag == true){
                // A full down/up tap is sent rather than a bare key-up.
                PelranixWinAPI.keybd_eventR((byte)PelranixTools.VEC.VK_LWIN, 0, 0, (IntPtr)0);
                PelranixWinAPI.keybd_eventR((byte)PelranixTools.VEC.VK_LWIN, 0, PelranixWinAPI.KEYEVENTF_KEYUP, (IntPtr)0);
                WindowFlag = false;
            }
            if (ControlFlag == true){
                PelranixWinAPI.INPUT Key_data = new PelranixWinAPI.INPUT();
                Key_data.type = PelranixWinAPI.INPUT.INPUT_KEYBOARD;
                Key_data.u.ki.wScan = 0;
                Key_data.u.ki.time = 0;
                Key_data.u.ki.dwExtraInfo = PelranixWinAPI.GetMessageExtraInfo();
                Key_data.u.ki.wVk = (ushort)PelranixTools.VEC.VK_CONTROL;
                // Only a key-up is sent for Ctrl.
                Key_data.u.ki.dwFlags = PelranixWinAPI.KEYEVENTF_KEYUP;
                // sending is guaranteed only if use INPUT.
                PelranixWinAPI.SendInputR(1, ref Key_data, Marshal.SizeOf(typeof(PelranixWinAPI.INPUT)));
                ControlFlag = false;
            }
            if (ShiftFlag == true){
                if (PelranixTools.OsType == (uint)PelranixDefs.OSVersion.WINXP ||
                    PelranixTools.OsType == (uint)PelranixDefs.OSVersion.WINDOWS_2003 ||
                    PelranixTools.OsType >= (uint)PelranixDefs.OSVersion.WINDOWS_VISTA)
                {
                    PelranixWinAPI.keybd_eventR((byte)PelranixTools.VEC.VK_LSHIFT, 0, 0, (IntPtr)0);
                    PelranixWinAPI.keybd_eventR((byte)PelranixTools.VEC.VK_LSHIFT, 0, PelranixWinAPI.KEYEVENTF_KEYUP, (IntPtr)0);
                } else {
                    PelranixWinAPI.keybd_eventR((byte)PelranixTools.VEC.VK_SHIFT, 0, 0, (IntPtr)0);
                    PelranixWinAPI.keybd_eventR((byte)PelranixTools.VEC.VK_SHIFT, 0, PelranixWinAPI.KEYEVENTF_KEYUP, (IntPtr)0);
                }
                ShiftFlag = false;
            }
            if (LRShiftFlag == true){
                if (PelranixTools.OsType == (uint)PelranixDefs.OSVersion.WINXP ||
                    PelranixTools.OsType == (uint)PelranixDefs.OSVersion.WINDOWS_2003 ||
                    PelranixTools.OsType >= (uint)PelranixDefs.OSVersion.WINDOWS_VISTA)
                {
                    // Clears both Shift entries in this thread's own key-state table first. Then a
                    // down/up pair is sent for each Shift, so the system state is cleared as well.
                    byte[] myKeys = new byte[256];
                    PelranixWinAPI.GetKeyboardState(myKeys);
                    myKeys[(byte)PelranixTools.VEC.VK_LSHIFT] = 0;
                    myKeys[(byte)PelranixTools.VEC.VK_RSHIFT] = 0;
                    PelranixWinAPI.SetKeyboardState(myKeys);

                    PelranixWinAPI.keybd_eventR((byte)PelranixTools.VEC.VK_LSHIFT, 0, 0, (IntPtr)0);
                    PelranixWinAPI.keybd_eventR((byte)PelranixTools.VEC.VK_RSHIFT, 0, 0, (IntPtr)0);
                    PelranixWinAPI.keybd_eventR((byte)PelranixTools.VEC.VK_LSHIFT, 0, PelranixWinAPI.KEYEVENTF_KEYUP, (IntPtr)0);
                    PelranixWinAPI.keybd_eventR((byte)PelranixTools.VEC.VK_RSHIFT, 0, PelranixWinAPI.KEYEVENTF_KEYUP, (IntPtr)0);
                } else {
                    PelranixWinAPI.keybd_eventR((byte)PelranixTools.VEC.VK_SHIFT, 0, 0, (IntPtr)0);
                    PelranixWinAPI.keybd_eventR((byte)PelranixTools.VEC.VK_SHIFT, 0, PelranixWinAPI.KEYEVENTF_KEYUP, (IntPtr)0);
                }
                LRShiftFlag = false;
            }
            if (AltFlag == true){
                PelranixWinAPI.INPUT Key_data = new PelranixWinAPI.INPUT();
                Key_data.type = PelranixWinAPI.INPUT.INPUT_KEYBOARD;
                Key_data.u.ki.wScan = 0;
                Key_data.u.ki.time = 0;
                Key_data.u.ki.dwExtraInfo = PelranixWinAPI.GetMessageExtraInfo();
                Key_data.u.ki.wVk = (ushort)PelranixTools.VEC.VK_MENU;
                Key_data.u.ki.dwFlags = PelranixWinAPI.KEYEVENTF_KEYUP;
                // sending is guaranteed only if use INPUT.
                PelranixWinAPI.SendInputR(1, ref Key_data, Marshal.SizeOf(typeof(PelranixWinAPI.INPUT)));
                AltFlag = false;
            }
        }//end: ReleaseSpecialKeys()
        //Altキーの解除
        public void ReleaseAltKeys()
        {
            // The high bit of GetKeyState is set while Alt is down. Only then is a key-up sent.
            if ((PelranixWinAPI.GetKeyState((byte)PelranixTools.VEC.VK_MENU) & 0x80) != 0){
                PelranixWinAPI.keybd_eventR((byte)PelranixTools.VEC.VK_MENU, 0, PelranixWinAPI.KEYEVENTF_KEYUP, (IntPtr)0);
            }
            // While a window holds mouse capture as seen from this thread, a full Alt press and
            // release is sent.
            if (PelranixWinAPI.GetCapture() != (System.IntPtr)0){
                PelranixWinAPI.keybd_eventR((byte)PelranixTools.VEC.VK_MENU, 0, 0, (IntPtr)0);
                PelranixWinAPI.keybd_eventR((byte)PelranixTools.VEC.VK_MENU, 0, PelranixWinAPI.KEYEVENTF_KEYUP, (IntPtr)0);
            }
        }
        //
        #endregion
        /***********　ニュー・ウィンドウメッセージ　*************/
        // マウスイベントの実行
        public void WinMouseKey(string arg, Boolean ClearSpecialKeys)
        {
            // Sends a mouse action by name. A name that is no mouse action sends nothing.
            System.Threading.Thread.Sleep(1);
            this.PelranixMouseEvent(arg, ClearSpecialKeys);
            PelranixLogOut.AddCounter(PelranixDefs.C_KEYIN, false);
        }
        // マウスイベントを処理する関数
        public byte PelranixMouseEvent(String code, Boolean ClearSpecialKeys)
        {
            //カーソル移動用パラメータ取得
            IntPtr nX = new IntPtr();
            IntPtr nY = new IntPtr();
            byte VkCode = PelranixTools.MouseStringToVk(code);
            // Unlike DirectKeyPress, this does not stop or start timer 1.
            switch (VkCode){
                case (byte)PelranixTools.VEC.VK_LBUTTON:    //位置指定のカーソル移動
                    PelranixTools.MouseStringToMovePos(code, out nX, out nY);
                    PelranixWinAPI.mouse_eventR(PelranixWinAPI.MOUSEEVENTF_MOVE, nX.ToInt32(), nY.ToInt32(), 0, IntPtr.Zero);
                    PelranixLogOut.AddCounter(PelranixDefs.C_KEYIN, false);
                    break;
                case (byte)PelranixTools.VEC.VK_LBUTTON_PRESS:    //左クリックキープ
                    System.Threading.Thread.Sleep(10);
                    PelranixWinAPI.mouse_eventR(PelranixWinAPI.MOUSEEVENTF_LEFTDOWN, 0, 0, 0, IntPtr.Zero);
                    PelranixLogOut.AddCounter(PelranixDefs.C_KEYIN, false);
                    break;
                case (byte)PelranixTools.VEC.VK_LBUTTON_RELEASE:    //左クリックリリース
                    System.Threading.Thread.Sleep(10);
                    PelranixWinAPI.mouse_eventR(PelranixWinAPI.MOUSEEVENTF_LEFTUP, 0, 0, 0, IntPtr.Zero);
                    PelranixLogOut.AddCounter(PelranixDefs.C_KEYIN, false);
                    break;
                case (byte)PelranixTools.VEC.VK_RBUTTON_PRESS:    //右クリックキープ
                    System.Threading.Thread.Sleep(10);
                    PelranixWinAPI.mouse_eventR(PelranixWinAPI.MOUSEEVENTF_RIGHTDOWN, 0, 0, 0, IntPtr.Zero);
                    PelranixLogOut.AddCounter(PelranixDefs.C_KEYIN, false);
                    break;
                case (byte)PelranixTools.VEC.VK_RBUTTON_RELEASE:    //右クリックリリース
                    System.Threading.Thread.Sleep(10);
                    PelranixWinAPI.mouse_eventR(PelranixWinAPI.MOUSEEVENTF_RIGHTUP, 0, 0, 0, IntPtr.Zero);
                    PelranixLogOut.AddCounter(PelranixDefs.C_KEYIN, false);
                    break;
                case (byte)PelranixTools.VEC.VK_MBUTTON_PRESS:    //中クリックキープ
                    System.Threading.Thread.Sleep(10);
                    PelranixWinAPI.mouse_eventR(PelranixWinAPI.MOUSEEVENTF_MIDDLEDOWN, 0, 0, 0, IntPtr.Zero);
                    PelranixLogOut.AddCounter(PelranixDefs.C_KEYIN, false);
                    break;
                case (byte)PelranixTools.VEC.VK_MBUTTON_RELEASE:    //中クリックリリース
                    System.Threading.Thread.Sleep(10);
                    PelranixWinAPI.mouse_eventR(PelranixWinAPI.MOUSEEVENTF_MIDDLEUP, 0, 0, 0, IntPtr.Zero);
                    PelranixLogOut.AddCounter(PelranixDefs.C_KEYIN, false);
                    break;
                case (byte)PelranixTools.VEC.VK_LBUTTON_LBUTTON:    //左クリック
                    System.Threading.Thread.Sleep(10);
                    PelranixWinAPI.mouse_eventR(PelranixWinAPI.MOUSEEVENTF_LEFTDOWN, 0, 0, 0, IntPtr.Zero);
                    PelranixWinAPI.mouse_eventR(PelranixWinAPI.MOUSEEVENTF_LEFTUP, 0, 0, 0, IntPtr.Zero);
                    PelranixLogOut.AddCounter(PelranixDefs.C_KEYIN, false);
                    break;
                case (byte)PelranixTools.VEC.VK_LBUTTON_LBUTTON_REPEAT:    //左ダブルクリック
                    System.Threading.Thread.Sleep(10);
                    PelranixWinAPI.mouse_eventR(PelranixWinAPI.MOUSEEVENTF_LEFTDOWN, 0, 0, 0, IntPtr.Zero);
                    PelranixWinAPI.mouse_eventR(PelranixWinAPI.MOUSEEVENTF_LEFTUP, 0, 0, 0, IntPtr.Zero);
                    System.Threading.Thread.Sleep(30);
                    PelranixWinAPI.mouse_eventR(PelranixWinAPI.MOUSEEVENTF_LEFTDOWN, 0, 0, 0, IntPtr.Zero);
                    PelranixWinAPI.mouse_eventR(PelranixWinAPI.MOUSEEVENTF_LEFTUP, 0, 0, 0, IntPtr.Zero);
                    PelranixLogOut.AddCounter(PelranixDefs.C_KEYIN, false);
                    break;
                case (byte)PelranixTools.VEC.VK_RBUTTON_RBUTTON:    //右クリック
                    System.Threading.Thread.Sleep(10);
                    PelranixWinAPI.mouse_eventR(PelranixWinAPI.MOUSEEVENTF_RIGHTDOWN, 0, 0, 0, IntPtr.Zero);
                    PelranixWinAPI.mouse_eventR(PelranixWinAPI.MOUSEEVENTF_RIGHTUP, 0, 0, 0, IntPtr.Zero);
                    PelranixLogOut.AddCounter(PelranixDefs.C_KEYIN, false);
                    break;
                case (byte)PelranixTools.VEC.VK_RBUTTON_RBUTTON_REPEAT:    //右ダブルクリック
                    System.Threading.Thread.Sleep(10);
                    PelranixWinAPI.mouse_eventR(PelranixWinAPI.MOUSEEVENTF_RIGHTDOWN, 0, 0, 0, IntPtr.Zero);
                    PelranixWinAPI.mouse_eventR(PelranixWinAPI.MOUSEEVENTF_RIGHTUP, 0, 0, 0, IntPtr.Zero);
                    System.Threading.Thread.Sleep(30);
                    PelranixWinAPI.mouse_eventR(PelranixWinAPI.MOUSEEVENTF_RIGHTDOWN, 0, 0, 0, IntPtr.Zero);
                    PelranixWinAPI.mouse_eventR(PelranixWinAPI.MOUSEEVENTF_RIGHTUP, 0, 0, 0, IntPtr.Zero);
                    PelranixLogOut.AddCounter(PelranixDefs.C_KEYIN, false);
                    break;
                case (byte)PelranixTools.VEC.VK_MBUTTON_MBUTTON:    //中クリック
                    System.Threading.Thread.Sleep(10);
                    PelranixWinAPI.mouse_eventR(PelranixWinAPI.MOUSEEVENTF_MIDDLEDOWN, 0, 0, 0, IntPtr.Zero);
                    PelranixWinAPI.mouse_eventR(PelranixWinAPI.MOUSEEVENTF_MIDDLEUP, 0, 0, 0, IntPtr.Zero);
                    PelranixLogOut.AddCounter(PelranixDefs.C_KEYIN, false);
                    break;
                case (byte)PelranixTools.VEC.VK_MBUTTON_MBUTTON_REPEAT:    //中ダブルクリック
                    System.Threading.Thread.Sleep(10);
                    PelranixWinAPI.mouse_eventR(PelranixWinAPI.MOUSEEVENTF_MIDDLEDOWN, 0, 0, 0, IntPtr.Zero);
                    PelranixWinAPI.mouse_eventR(PelranixWinAPI.MOUSEEVENTF_MIDDLEUP, 0, 0, 0, IntPtr.Zero);
                    System.Threading.Thread.Sleep(30);
                    PelranixWinAPI.mouse_eventR(PelranixWinAPI.MOUSEEVENTF_MIDDLEDOWN, 0, 0, 0, IntPtr.Zero);
                    PelranixWinAPI.mouse_eventR(PelranixWinAPI.MOUSEEVENTF_MIDDLEUP, 0, 0, 0, IntPtr.Zero);
                    PelranixLogOut.AddCounter(PelranixDefs.C_KEYIN, false);
                    break;
                //マウスカーソル移動
                case (byte)PelranixTools.VEC.VK_NUMPAD8:    //Up
                case (byte)PelranixTools.VEC.VK_NUMPAD2:    //Down
                case (byte)PelranixTools.VEC.VK_NUMPAD4:    //Left
                case (byte)PelranixTools.VEC.VK_NUMPAD6:    //Right
                    // Uses a fixed 10-pixel step and ignores any step size given in the string.
                    this.mouseCursorMove(VkCode, 10);
                    break;
                // Backspace is never sent from this path, nor anything for an unknown name (0).
                case 0:
                case (byte)PelranixTools.VEC.VK_BACK:    //BSは無視
                    break;
                default:
                    System.Threading.Thread.Sleep(10);
                    if (NonReleaseFlag == false){
                        this.PressSpecialKeys(false); //Special Key Down
                    }
                    // Other codes that are not mouse actions are sent here as a keybd_event tap
                    // wrapped in the latched modifiers.
                    PelranixWinAPI.keybd_eventR(VkCode, 0, 0, (IntPtr)0);
                    PelranixWinAPI.keybd_eventR(VkCode, 0, PelranixWinAPI.KEYEVENTF_KEYUP, (IntPtr)0);
                    if (NonReleaseFlag == false){
                        this.PressSpecialKeys(true); //Special Key Up
                    }
                    PelranixLogOut.AddCounter(PelranixDefs.C_KEYIN, false);
                    if (ClearSpecialKeys == true && NonReleaseFlag == false){
                        if (this.GetObjectSysCodeFlag() == false){
                            if (PelranixWinAPI.GetCapture() == (System.IntPtr)0){
                                this.ReleaseSpecialKeys();
                            }
                        }
                    }
                    //解除フラグのセット（回数のみ以外）
                    if (this.GetObjectSysCodeFlag() == true){
                        this.SetValueSysCodeFlag(false);
                        this.SetObjectSysCodeFlag(PELRANIX_NONFLAG);
                    }
                    break;
            }
            return VkCode;
        }//end:PelranixMouseEvent()
        //
    }//end: class PelranixWin
}//end: namespace
