/*
 * Routes every message that reaches the keyboard's backend window through a fixed chain of static
 * handlers. The chain runs in this order: window and focus housekeeping, keyboard display and scan
 * control, word-translation candidates, operation and URL prediction, and finally multi-macro
 * execution. Each handler returns PELRANIX_EVENT_SUCCESS to pass a message on; any other value
 * ends the chain and becomes the window procedure's result, and a message no stage claims falls to
 * DefWindowProc. Macro commands arrive as a sub-code in wParam with the address of an ANSI
 * argument string in lParam, and many of them turn into further messages whose handlers sit in
 * this same chain. Shared state lives in static singletons, chiefly the global-variable object and
 * the keyboard configuration's key handles.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading;
using System.Windows.Forms;

using Pelranix.CapsuleDll.Display;
using Pelranix.CapsuleDll.Lowlevel;
using Pelranix.CapsuleDll.Predication;
using Pelranix.Data;
using Pelranix.Function;
using Pelranix.Luncher;

namespace Pelranix.Main
{
    /// <summary>
    /// Static-only class: PelranixProc is the entry point for window messages and
    /// PelranixMainEventFinish the shutdown hook; every other method is private, and the remaining
    /// members are helpers and message numbers.
    /// </summary>
    class PelranixMainEvent
    {
		// Pete終了処理
		// 
		// 引数：なし
		// 戻値：なし
		public static void PelranixMainEventFinish()
		{
			// Only the shared multi-macro runner is finalized; the other static helpers declared
			// at the bottom of the class are not touched here.
			petemultimacro.Finalize();
		}

		// Peteバックエンド内部メッセージループ処理
		// Windowsからの引数はそのまま関数呼び出し時の引数として受け取る
		// 
		// 以下同様
		//
		// ウインドウハンドル
		// ウインドウのメッセージ番号
		// 付加情報１
		// 付加情報２
		//
		// 戻値は基本的にWinAPI::DefWindowProc
		public static long PelranixProc(IntPtr hwnd, uint message, uint wParam, Int32 lParam)
		{
			long lRetc = 0;

			try
			{
				// The global-variable singleton is fetched again on every message, so
				// peteglobalvariable stays null until the first message arrives, and the handlers
				// below that read it rely on this assignment having run first.
				peteglobalvariable = PelranixGlobalVariable.GetInstance();

				// The first stage that returns anything other than PELRANIX_EVENT_SUCCESS decides
				// the result. Order matters where two stages know the same message: WM_TIMER is
				// serviced in KeybdMainProc, which returns PELRANIX_EVENT_SUCCESS, so the same
				// tick also reaches PredProc's foreground check.
				lRetc = CoreWinProc(hwnd, message, wParam, lParam);
				if (lRetc != PELRANIX_EVENT_SUCCESS)
				{
					return lRetc;
				}
				lRetc = KeybdPredictMainProc(hwnd, message, wParam, lParam);
				if (lRetc != PELRANIX_EVENT_SUCCESS)
				{
					return lRetc;
				}
				lRetc = TransProc(hwnd, message, wParam, lParam);
				if (lRetc != PELRANIX_EVENT_SUCCESS)
				{
					return lRetc;
				}
				lRetc = PredProc(hwnd, message, wParam, lParam);
				if (lRetc != PELRANIX_EVENT_SUCCESS)
				{
					return lRetc;
				}
				// MacroProc returns only UNPROCESSED_ERROR_CODE or PELRANIX_EVENT_SUCCESS, so only
				// the former ends the chain here; the latter drops through to DefWindowProc.
				lRetc = MacroProc(hwnd, message, wParam, lParam);
				if (lRetc == UNPROCESSED_ERROR_CODE)
				{
					return lRetc;
				}

				// その他のメッセージ
				return PelranixWinAPI.DefWindowProc(hwnd, message, wParam, lParam);
			}
			catch (Exception ex)
			{
				// Any exception from a stage is logged here and the program is shut down. This
				// includes the FormatException that Convert.ToInt32 throws on a non-numeric macro
				// argument. PostQuitMessage(0) queues WM_QUIT for this thread's loop, while the
				// current message still gets its DefWindowProc result.
				PelranixLogOut.WriteLog("PelranixProc - Exception", ex.Message);
				PelranixLogOut.WriteLog("PelranixProc - StackTrace", ex.StackTrace);

				PelranixWinAPI.PostQuitMessage(0);

				return PelranixWinAPI.DefWindowProc(hwnd, message, wParam, lParam);
			}
		}
		/* ********************************************************
		 * Peteバックエンドメイン処理
		 * ********************************************************/

		//
		// Peteメインバックグラウンド処理
		//
		private static long CoreWinProc(IntPtr hwnd, uint message, uint wParam, int lParam)
		{
			// backup holds the foreground window as read before this window changes anything, so a
			// click on the keyboard can remember which outside window was in front.
			IntPtr backup;
			// Messages handled here end the chain with PELRANIX_EVENT_NOT_PROCESSED or
			// UNPROCESSED_ERROR_CODE (both 0xFFFFFFFF). The exception is WM_EXITSIZEMOVE, which
			// returns PELRANIX_EVENT_SUCCESS so later stages and DefWindowProc still see it.
			// Anything unlisted goes on to CoreProc.
			switch (message)
			{
			// WM_DESTROY ends the chain after KeyDestroy, so DefWindowProc is not called for it.
			case 0x0002:	// WM_DESTROY
				petewin.KeyDestroy(hwnd);
				break;

			case 0x0021:	// WM_MOUSEACTIVATE
			case WM_PELRANIX_MAIN_FOREGROUND_RESTORE:
				// For WM_MOUSEACTIVATE the low word of lParam is the hit-test code; the two listed
				// codes end the chain at once without any refocusing. The custom restore message
				// is read the same way, so its sender decides those bits.
				int LowWord = lParam & 0xffff;

				if ((LowWord == 18) || (LowWord == 12))
				{
					return UNPROCESSED_ERROR_CODE;
				}
				// peteglobalvariable.last is the outside window recorded by the mouse handlers
				// below. When it is not one of this program's windows, it is brought back to the
				// foreground and the activation is consumed. When it is one of them, the break
				// still ends the chain without DefWindowProc.
				if (!PelranixKeybDisp.IsPelranixWindow(peteglobalvariable.last))
				{
					// 直前のウインドウがPete以外から操作されていれば再アクティベートして処理はしない
					PelranixWinAPI.SetForegroundWindow(peteglobalvariable.last);
					// Only for these OS type values is GetFocusWindow also called after the
					// foreground switch; its result is not used here.
					if ((peteglobalvariable.OsType == 2) ||
						(peteglobalvariable.OsType == 3) ||
						(peteglobalvariable.OsType >= 10))
					{
						petewin.GetFocusWindow();
					}
					return UNPROCESSED_ERROR_CODE;
				}
				break;

			case 0x00A1:	// WM_NCLBUTTONDOWN
			case 0x0201:	// WM_LBUTTONDOWN
				// The foreground window is read before SetActiveWindow, so backup reflects the
				// window that was in front before this window is activated.
				backup = PelranixWinAPI.GetForegroundWindow();
				PelranixWinAPI.SetActiveWindow(hwnd);

				// IntPtr.Zero and this program's own windows are never stored, so last keeps the
				// most recent outside window. The click is then consumed without DefWindowProc.
				if ((backup != IntPtr.Zero) && !PelranixKeybDisp.IsPelranixWindow(backup))
				{
					// 直前のウインドウがPete以外から操作されていれば保存
					peteglobalvariable.last = backup;
				}
				return UNPROCESSED_ERROR_CODE;

			case 0x0200:	// WM_MOUSEMOVE
			case WM_PELRANIX_MAIN_FOREGROUND_SAVE:
				// Mouse movement over the keyboard, or an explicit save request, refreshes last
				// the same way without activating anything, so a later restore targets the window
				// that was in front most recently.
				backup = PelranixWinAPI.GetForegroundWindow();
				if ((backup != IntPtr.Zero) && !PelranixKeybDisp.IsPelranixWindow(backup))
				{
					// 直前のウインドウがPete以外から操作されていれば保存
					peteglobalvariable.last = backup;
				}
				break;

			case 0x0232:	// WM_EXITSIZEMOVE
				// When a move or resize ends, focus goes back to the saved window and last is
				// cleared, so the same handle is restored only once. Returning
				// PELRANIX_EVENT_SUCCESS lets the message continue through the chain to
				// DefWindowProc.
				if (peteglobalvariable.last != IntPtr.Zero)
				{
					PelranixWinAPI.SetForegroundWindow(peteglobalvariable.last);
					peteglobalvariable.last = IntPtr.Zero;
				}
				return PELRANIX_EVENT_SUCCESS;

			default:
				return CoreProc(hwnd, message, wParam, lParam);
			}

			// Cases that break reach this line and end the chain.
			return PELRANIX_EVENT_NOT_PROCESSED;
		}
		//
		// Peteメインバックグラウンド処理
		//
		// WM_USERは0x0400から
		// 特定ウインドウベースで呼ぶので全て引数はint、HandleはintPtr
		// 戻値にはそれぞれチェックを入れること
		//
		// キーボード表示関連
		//
		private static long CoreProc(IntPtr hwnd, uint message, uint wParam, Int32 lParam)
		{
			// Handles the program's own commands: the WM_IPC_MACRO envelope, the verification
			// refresh, settings reload, usage counter, exit and keyboard resizing. Unlisted
			// messages return PELRANIX_EVENT_SUCCESS and continue to KeybdPredictMainProc.
			switch (message)
			{
			case WM_IPC_MACRO:
				// wParam carries the macro sub-command and lParam the address of its ANSI
				// argument, held in a 32-bit int; zero means no argument.
				return CoreMacroProc(wParam, lParam);

			case WM_PELRANIX_DISP_PROPERTY_CHANGE:
				// The verification result sets both the trial lock and the authority key's
				// visibility. A result of 1 unlocks and hides the key, 3 unlocks and shows it, and
				// 2 locks and shows it. Any other value leaves both unchanged. Showing and hiding
				// are handed on as WM_PELRANIX_KEYB_AUTHORITY_SHOW/HIDE, which KeybdMainProc
				// carries out.
				switch (PelranixTools.PelranixVerify())
				{
				case 1:
					peteexports.SetTrialLock(false);
					PelranixTools.PelranixPostMessage(WM_PELRANIX_KEYB_AUTHORITY_HIDE, IntPtr.Zero, IntPtr.Zero);
					break;
				case 3:
					peteexports.SetTrialLock(false);
					PelranixTools.PelranixPostMessage(WM_PELRANIX_KEYB_AUTHORITY_SHOW, IntPtr.Zero, IntPtr.Zero);
					break;
				case 2:
					peteexports.SetTrialLock(true);
					PelranixTools.PelranixPostMessage(WM_PELRANIX_KEYB_AUTHORITY_SHOW, IntPtr.Zero, IntPtr.Zero);
					break;
				default:
					// 認証処理はせず
					break;
				}
				break;

			case WM_PELRANIX_MAIN_RELOAD_SETTING:
				// Uses the parameterless reload; CoreMacroProc switches to the string overload
				// when a macro passes a non-empty argument.
				petewin.ReloadSettings();
				break;

			case WM_PELRANIX_MAIN_LOG_COUNTER:
				// Counter index 0 is bumped with the flag true here, while key selections in
				// KeybdMainProc bump PELRANIX_COUNTER_CLICK with false.
				PelranixLogOut.AddCounter(0, true);
				break;

			case WM_PELRANIX_MAIN_EXIT:
				// Exit requests from macros and from failed keyboard loads arrive here and run the
				// same KeyDestroy as WM_DESTROY.
				petewin.KeyDestroy(hwnd);
				break;

			case WM_PELRANIX_MAIN_SIZE_CHANGE_REL:
				// The size value travels in wParam; CoreMacroProc puts a parsed integer there, so
				// a macro argument "120" arrives as wParam 120. KeybdPredictMainProc has
				// WM_PELRANIX_KEYB_SIZE_* messages that call the same display methods.
				PelranixKeybDisp.KeybDispSizeChange(wParam, true);
				break;
			case WM_PELRANIX_MAIN_SIZE_CHANGE_ABS:
				PelranixKeybDisp.KeybDispSizeChangeAbs(wParam, true);
				break;
			case WM_PELRANIX_MAIN_SIZE_CHANGE_ABS_X:
				PelranixKeybDisp.KeybDispSizeChangeAbsX(wParam, true);
				break;
			case WM_PELRANIX_MAIN_SIZE_CHANGE_ABS_Y:
				PelranixKeybDisp.KeybDispSizeChangeAbsY(wParam, true);
				break;

			case WM_PELRANIX_MAIN_SIZE_UP:
				PelranixKeybDisp.KeybDispSizeUp();
				break;
			case WM_PELRANIX_MAIN_SIZE_DOWN:
				PelranixKeybDisp.KeybDispSizeDown();
				break;

			// WM_ERASEBKGND is answered with the non-zero handled code and never reaches
			// DefWindowProc, so the default background erase is skipped.
			case 0x0014:	// WM_ERASEBKGND
				break;

			default:
				return PELRANIX_EVENT_SUCCESS;
			}
			return PELRANIX_EVENT_NOT_PROCESSED;
		}
		// Peteメインバックグラウンドマクロ処理
		// 
		// 引数：
		// メッセージ
		// ポインタ
		// 
		// 戻値：
		// 未処理：PELRANIX_EVENT_SUCCESS
		// 処理済：PELRANIX_EVENT_NOT_PROCESSED
		private static long CoreMacroProc(uint Msg, int pointer)
		{
			// Every case that acts ends with PELRANIX_EVENT_NOT_PROCESSED, and unknown codes
			// return PELRANIX_EVENT_SUCCESS so the WM_IPC_MACRO message can travel on. Arguments
			// are read with Marshal.PtrToStringAnsi when each case runs, so the caller's string
			// must stay valid until then.
			switch (Msg)
			{
			case WM_PELRANIX_MAIN_MACRO_EXEC_SPACEKEYS:		//# macro(スペースで区切られたキーの連続入力)
				if (pointer != 0)
				{
					// Held modifier keys are released before the string is typed, and the 200 ms
					// sleep afterwards blocks this thread, delaying every later message by that
					// much.
					petewin.ReleaseSpecialKeys();
					petewin.SendStr(Marshal.PtrToStringAnsi(new IntPtr(pointer)));
					Thread.Sleep(200);
				}
				break;
			case WM_PELRANIX_MAIN_MACRO_DIRECT_URL:		//# macro(URL入力)
				if (pointer != 0)
				{
					// WinDirectKey gets true here and false for DIRECT_NEXT, and only this variant
					// calls IEPredURL afterwards.
					petewin.WinDirectKey(Marshal.PtrToStringAnsi(new IntPtr(pointer)), true);
					peteexports.IEPredURL();
				}
				break;
			case WM_PELRANIX_MAIN_MACRO_DIRECT_NEXT:		//# macro(URL入力 次へ)
				if (pointer != 0)
				{
					petewin.WinDirectKey(Marshal.PtrToStringAnsi(new IntPtr(pointer)), false);
				}
				break;
			case WM_PELRANIX_MAIN_MACRO_EXEC_PROC:		//# macro(プロセス起動)
				if (pointer != 0)
				{
					peteexports.StartProcess(Marshal.PtrToStringAnsi(new IntPtr(pointer)));
				}
				break;
			case WM_PELRANIX_MAIN_MACRO_KILL_PROC:		//# macro(プロセス消去)
				if (pointer != 0)
				{
					PelranixReadSetting read = PelranixReadSetting.GetInstance();
					// How long the kill waits comes from the KillProcessWait value of the settings
					// singleton.
					peteexports.KillProcess(Marshal.PtrToStringAnsi(new IntPtr(pointer)), read.KillProcessWait);
				}
				break;
			case WM_PELRANIX_MAIN_MACRO_WAIT:		//# macro(wait)
				if (pointer != 0)
				{
					// The argument counts tenths of a second: "5" sleeps 100 × 5 = 500 ms on this
					// thread. A non-numeric string makes Convert.ToInt32 throw, and PelranixProc
					// answers that by quitting.
					Thread.Sleep(100 * Convert.ToInt32(Marshal.PtrToStringAnsi(new IntPtr(pointer))));
				}
				break;
			case WM_PELRANIX_MAIN_MACRO_RELEASE_KEY:		//# macro(*解除*)
				petewin.ReleaseSpecialKeys();
				break;
			case WM_PELRANIX_MAIN_MACRO_RELEASE_ALT:		//# macro(ALT解除)
				petewin.ReleaseAltKeys();
				break;

			case WM_PELRANIX_MAIN_MACRO_RELOAD_SETTING:		//# macro(設定再読み込み)
				// A zero pointer or empty string selects the parameterless reload; short-circuit
				// evaluation keeps a zero pointer from being read as a string.
				if (pointer == 0 || Marshal.PtrToStringAnsi(new IntPtr(pointer)).Length == 0)
				{
					petewin.ReloadSettings();
				}
				else
				{
					petewin.ReloadSettings(Marshal.PtrToStringAnsi(new IntPtr(pointer)));
				}
				break;

			case WM_PELRANIX_MAIN_MACRO_LOG_COUNTER:		//# macro(テキスト入力カウンタ)
				// Counter and exit are not done inline but handed to the matching CoreProc
				// messages through PelranixPostMessage.
				PelranixTools.PelranixPostMessage(WM_PELRANIX_MAIN_LOG_COUNTER, IntPtr.Zero, IntPtr.Zero);
				break;
			case WM_PELRANIX_MAIN_MACRO_PELRANIX_EXIT:		//# macro(Pete終了実行)
				PelranixTools.PelranixPostMessage(WM_PELRANIX_MAIN_EXIT, IntPtr.Zero, IntPtr.Zero);
				break;

			case WM_PELRANIX_MAIN_MACRO_SIZE_CHANGE_REL:		//# macro(キーボード表示サイズ相対指定)
				// The size argument is parsed to an int and put in wParam of the forwarded
				// message. For a zero pointer, PtrToStringAnsi returns null and
				// Convert.ToInt32(null) returns 0, so size 0 is sent; non-numeric text throws.
				PelranixTools.PelranixPostMessage(WM_PELRANIX_MAIN_SIZE_CHANGE_REL, new IntPtr(Convert.ToInt32(Marshal.PtrToStringAnsi(new IntPtr(pointer)))), IntPtr.Zero);
				break;
			case WM_PELRANIX_MAIN_MACRO_SIZE_CHANGE_ABS:		//# macro(キーボード表示サイズ絶対指定)
				PelranixTools.PelranixPostMessage(WM_PELRANIX_MAIN_SIZE_CHANGE_ABS, new IntPtr(Convert.ToInt32(Marshal.PtrToStringAnsi(new IntPtr(pointer)))), IntPtr.Zero);
				break;
			case WM_PELRANIX_MAIN_MACRO_SIZE_UP:		//# macro(キーボード表示サイズ拡大)
				PelranixTools.PelranixPostMessage(WM_PELRANIX_MAIN_SIZE_UP, IntPtr.Zero, IntPtr.Zero);
				break;
			case WM_PELRANIX_MAIN_MACRO_SIZE_DOWN:		//# macro(キーボード表示サイズ縮小)
				PelranixTools.PelranixPostMessage(WM_PELRANIX_MAIN_SIZE_DOWN, IntPtr.Zero, IntPtr.Zero);
				break;

			case WM_PELRANIX_MAIN_MACRO_LEFTMOST_DOWN:		//# macro(マウス 左ダウン)
				if (pointer != 0)
				{
					petewin.WinMouseKey(Marshal.PtrToStringAnsi(new IntPtr(pointer)), true);
				}
				break;

			// Both browser flags are set first, then the start page is passed on:
			// sStartBrowserPage holds whatever the last BROWSER_URL macro stored, or null if none
			// has run yet.
			case WM_PELRANIX_MAIN_MACRO_BROWSER_START:		//# macro(ブラウザ入力開始)
				// ブラウザ側へ処理の振り分けを通知
				peteglobalvariable.BrowserStartf = true;
				peteglobalvariable.BrowserSuspendf = false;

				// ブラウザ側へ開始ページを設定
				petebrowsersend.BrowserSetParam(sStartBrowserPage);

				// ブラウザ側の入力開始処理
				if (pointer != 0)
				{
					// The argument names a keyboard file for KeybdMacro's DISP_KEYBOARD_BROWSER
					// case. The literal text "NULL" skips the reload, and a zero pointer requests
					// it with the configured default file. The pointer itself is forwarded, so its
					// string must stay valid until that message is handled.
					if (Marshal.PtrToStringAnsi(new IntPtr(pointer)) != "NULL")
					{
						PelranixTools.PelranixPostMessage(WM_IPC_KEYB_MACRO, new IntPtr(WM_IPC_KEYB_MACRO_DISP_KEYBOARD_BROWSER), new IntPtr(pointer));
					}
				}
				else
				{
					PelranixTools.PelranixPostMessage(WM_IPC_KEYB_MACRO, new IntPtr(WM_IPC_KEYB_MACRO_DISP_KEYBOARD_BROWSER), IntPtr.Zero);
				}

				// 最新のIE情報に更新しておく
				PelranixProcess proc = new PelranixProcess();
				// The process list is taken afresh so TaskChange receives the current browser
				// entry; when GetPelranixBrowserProcess finds none, focus is left alone.
				List<PelranixProcessData> proclist = proc.GetProcessList();
				PelranixProcessData data = proc.GetPelranixBrowserProcess(proclist);
				if (data != null)
				{
					proc.TaskChange(data);
				}
				break;

			case WM_PELRANIX_MAIN_MACRO_BROWSER_ST2:		//# macro(ブラウザ入力開始解除)
				// Acts only after a BROWSER_START; the flag is cleared first, so a second
				// BROWSER_ST2 does nothing. The keyboard request follows the same "NULL" and
				// zero-pointer rule as BROWSER_START.
				if (peteglobalvariable.BrowserStartf)
				{
					peteglobalvariable.BrowserStartf = false;
					if (pointer != 0)
					{
						if (Marshal.PtrToStringAnsi(new IntPtr(pointer)) != "NULL")
						{
							PelranixTools.PelranixPostMessage(WM_IPC_KEYB_MACRO, new IntPtr(WM_IPC_KEYB_MACRO_DISP_KEYBOARD_BROWSER), new IntPtr(pointer));
						}
					}
					else
					{
						PelranixTools.PelranixPostMessage(WM_IPC_KEYB_MACRO, new IntPtr(WM_IPC_KEYB_MACRO_DISP_KEYBOARD_BROWSER), IntPtr.Zero);
					}
				}
				break;

			case WM_PELRANIX_MAIN_MACRO_BROWSER_SUSPEND:		//# macro(ブラウザ側で入力中)
				// Suspension also clears PresskeySendFlag. With the "NULL" argument no keyboard is
				// requested, and KeybdSelectedFocus runs only when TimerInterval is non-zero.
				peteglobalvariable.BrowserSuspendf = true;
				peteglobalvariable.PresskeySendFlag = false;

				if (pointer != 0)
				{
					if (Marshal.PtrToStringAnsi(new IntPtr(pointer)) != "NULL")
					{
						PelranixTools.PelranixPostMessage(WM_IPC_KEYB_MACRO, new IntPtr(WM_IPC_KEYB_MACRO_DISP_KEYBOARD_BROWSER), new IntPtr(pointer));
					}
					else if (peteglobalvariable.TimerInterval != 0)
					{
						// IE情報の取得
						petekeybscan.KeybdSelectedFocus();
					}
				}
				else
				{
					PelranixTools.PelranixPostMessage(WM_IPC_KEYB_MACRO, new IntPtr(WM_IPC_KEYB_MACRO_DISP_KEYBOARD_BROWSER), IntPtr.Zero);
				}
				break;

			case WM_PELRANIX_MAIN_MACRO_BROWSER_HOME:		//# macro(ブラウザ 指定Peteキー入力再開)
				peteglobalvariable.BrowserSuspendf = false;
				break;

			case WM_PELRANIX_MAIN_MACRO_BROWSER_URL:		//# macro(ブラウザ入力開始URL指定)
				// No zero check here: a zero pointer gives a null URL, which is both passed to
				// RunPelranixBrowser and stored as the page later used by BROWSER_START.
				string curl = Marshal.PtrToStringAnsi(new IntPtr(pointer));
				peteexports.RunPelranixBrowser(curl);
				sStartBrowserPage = curl;
				break;

			case WM_PELRANIX_MAIN_MACRO_LUNCHER:		//# macro(ランチャー起動)
				PelranixLuncher pl = new PelranixLuncher();
				// The launcher gets the OS type from the global variable and the raw argument
				// string as its command before Run is called.
				pl.OsType = peteglobalvariable.OsType;
				pl.ExecCommand = Marshal.PtrToStringAnsi(new IntPtr(pointer));
				pl.Run();
				break;

			default:
				return PELRANIX_EVENT_SUCCESS;
			}
			return PELRANIX_EVENT_NOT_PROCESSED;
		}

		//
		// Peteキーボード表示処理
		//
		private static long KeybdPredictMainProc(IntPtr hwnd, uint message, uint wParam, Int32 lParam)
		{
			// Handles the prediction areas and keyboard appearance. The SHOW cases move scan
			// capture onto a prediction area, and the CHANGE cases store key handles, colors and
			// the font size given in wParam. The RELOAD cases rebuild a prediction area from a
			// candidate list. Anything else goes to KeybdMainProc.
			PelranixKeybConf peteconf = PelranixKeybConf.GetInstance();
			PelranixHardKeyb pelranixHardKeydb = PelranixHardKeyb.GetInstance();

			switch (message)
			{
			case WM_PELRANIX_MAIN_KEYB_YOSOKU_SHOW:
				// A zero handle means the area is not set on the current keyboard, so scan capture
				// stays where it is.
				if (peteconf.YosokuKey != IntPtr.Zero)
				{
					petekeybscan.KeybdCaptureChange(peteconf.YosokuKey);
				}
				break;

			case WM_PELRANIX_MAIN_KEYB_PYOSOKU_SHOW:
				if (peteconf.PYosokuKey != IntPtr.Zero)
				{
					petekeybscan.KeybdCaptureChange(peteconf.PYosokuKey);
				}
				break;

			case WM_PELRANIX_MAIN_KEYB_UYOSOKU_SHOW:
				if (peteconf.UYosokuKey != IntPtr.Zero)
				{
					petekeybscan.KeybdCaptureChange(peteconf.UYosokuKey);
				}
				break;

			case WM_PELRANIX_KEYB_YOSOKU_CHANGE:
				// The handle is taken from wParam as is, passing through a 32-bit value; the
				// sender decides which key becomes the word-prediction area.
				peteconf.YosokuKey    = (IntPtr)wParam;
				break;

			case WM_PELRANIX_KEYB_PYOSOKU_CHANGE:
				peteconf.PYosokuKey   = (IntPtr)wParam;
				break;

			case WM_PELRANIX_KEYB_UYOSOKU_CHANGE:
				peteconf.UYosokuKey   = (IntPtr)wParam;
				break;

			case WM_PELRANIX_KEYB_YOMI_CHANGE:
				peteconf.YomiKey      = (IntPtr)wParam;
				break;

			case WM_PELRANIX_KEYB_UYOMI_CHANGE:
				peteconf.UrlYomiKey   = (IntPtr)wParam;
				break;

			case WM_PELRANIX_KEYB_KPALLET_CHANGE:
				peteconf.KanjiPalletKey= (IntPtr)wParam;
				break;

			case WM_PELRANIX_KEYB_AUTHORITY_CHANGE:
				peteconf.AuthorityKey = (IntPtr)wParam;
				break;

			case WM_PELRANIX_KEYB_SIZE_CHANGE_REL:
				PelranixKeybDisp.KeybDispSizeChange(wParam, true);
				break;

			case WM_PELRANIX_KEYB_SIZE_CHANGE_ABS:
				PelranixKeybDisp.KeybDispSizeChangeAbs(wParam, true);
				break;

			case WM_PELRANIX_KEYB_SIZE_FONT_CHANGE:
				peteconf.FontHightSize = wParam;
				break;
			case WM_PELRANIX_KEYB_SIZE_CHANGE_ABS_X:
				PelranixKeybDisp.KeybDispSizeChangeAbsX(wParam, true);
				break;
			case WM_PELRANIX_KEYB_SIZE_CHANGE_ABS_Y:
				PelranixKeybDisp.KeybDispSizeChangeAbsY(wParam, true);
				break;

			case WM_PELRANIX_KEYB_YOSOKU_COLOR_CHANGE:
				peteconf.YosokuColor  = (IntPtr)wParam;
				break;

			case WM_PELRANIX_KEYB_PYOSOKU_COLOR_CHANGE:
				peteconf.PYosokuColor = (IntPtr)wParam;
				break;

			case WM_PELRANIX_KEYB_UYOSOKU_COLOR_CHANGE:
				peteconf.UYosokuColor = (IntPtr)wParam;
				break;

			case WM_PELRANIX_KEYB_YOSOKU_COLOR2_CHANGE:
				peteconf.YosokuColor2 = (IntPtr)wParam;
				break;

			case WM_PELRANIX_KEYB_PYOSOKU_COLOR2_CHANGE:
				peteconf.PYosokuColor2= (IntPtr)wParam;
				break;

			case WM_PELRANIX_KEYB_UYOSOKU_COLOR2_CHANGE:
				peteconf.UYosokuColor2= (IntPtr)wParam;
				break;

			case WM_PELRANIX_KEYB_YOSOKU_NEXT_CHANGE:
				peteconf.NextCandidateColor = (IntPtr)wParam;
				break;

			case WM_PELRANIX_KEYB_YOSOKU_BACK_CHANGE:
				peteconf.PreviousCandidateColor = (IntPtr)wParam;
				break;

			case WM_PELRANIX_KEYB_YOSOKU_IME_CHANGE:
				peteconf.ImeCandidateColor = (IntPtr)wParam;
				break;

			case WM_PELRANIX_KEYB_YOSOKU_USER_CHANGE:
				peteconf.UserCandidateColor = (IntPtr)wParam;
				break;

			case WM_PELRANIX_KEYB_COLORINFO:
				// RegisterColors is static and takes wParam as a pointer, unlike the color CHANGE
				// cases, which store the value on the configuration instance.
				PelranixKeybConf.RegisterColors((IntPtr)wParam);
				break;

			case WM_PELRANIX_KEYB_RELOAD_YOSOKU:
                // wParam is the candidate-list handle from TransProc's
                // WM_PELRANIX_KEYB_YOSOKU_SHOW case, which releases it once its send returns. The
                // old child keys are destroyed before the new ones are built. A zero list or an
                // unset area leaves the old keys in place.
                if (wParam != 0 && peteconf.YosokuKey != IntPtr.Zero)
				{
					PelranixKeybConf.DestroyChildKey(peteconf.YosokuKey);
					// The last argument and the zone reset both require hard-keyboard mode and
					// HardKeyboardOpt; only then is zone selection re-initialised for this area
					// type.
					PelranixKeybDisp.CreateTransKey(peteconf.YosokuKey, (IntPtr)wParam, peteconf.YosokuColor, pelranixHardKeydb.HardKeyFlag && pelranixHardKeydb.HardKeyboardOpt);
					if (pelranixHardKeydb.HardKeyFlag && pelranixHardKeydb.HardKeyboardOpt)
					{
						PelranixKeybDisp.ZoneSelectInit(PelranixEnviroment.PELRANIX_YOWINTYPE_TRANS);
					}
				}
				break;

			case WM_PELRANIX_KEYB_RELOAD_PRED:
				// Same rebuild for the operation-prediction area, fed by PredProc's
				// WM_PELRANIX_KEYB_PYOSOKU_SHOW case.
				if (wParam != 0 && peteconf.PYosokuKey != IntPtr.Zero)
				{
					PelranixKeybConf.DestroyChildKey(peteconf.PYosokuKey);
					PelranixKeybDisp.CreatePredKey(peteconf.PYosokuKey, (IntPtr)wParam, peteconf.PYosokuColor, pelranixHardKeydb.HardKeyFlag && pelranixHardKeydb.HardKeyboardOpt);
					if (pelranixHardKeydb.HardKeyFlag && pelranixHardKeydb.HardKeyboardOpt)
					{
						PelranixKeybDisp.ZoneSelectInit(PelranixEnviroment.PELRANIX_YOWINTYPE_PRED);
					}
				}
				break;

			case WM_PELRANIX_KEYB_RELOAD_URL:
				// Same rebuild for the URL-prediction area, fed by PredProc's
				// WM_PELRANIX_KEYB_UYOSOKU_SHOW case.
				if (wParam != 0 && peteconf.UYosokuKey != IntPtr.Zero)
				{
					PelranixKeybConf.DestroyChildKey(peteconf.UYosokuKey);
					PelranixKeybDisp.CreateUrlPredKey(peteconf.UYosokuKey, (IntPtr)wParam, peteconf.UYosokuColor, pelranixHardKeydb.HardKeyFlag && pelranixHardKeydb.HardKeyboardOpt);
					if (pelranixHardKeydb.HardKeyFlag && pelranixHardKeydb.HardKeyboardOpt)
					{
						PelranixKeybDisp.ZoneSelectInit(PelranixEnviroment.PELRANIX_YOWINTYPE_URL);
					}
				}
				break;

			default:
				return KeybdMainProc(hwnd, message, wParam, lParam);
			}
			return PELRANIX_EVENT_NOT_PROCESSED;
		}
		//
		// Peteキーボード表示処理
		//
		private static long KeybdMainProc(IntPtr hwnd, uint message, uint wParam, Int32 lParam)
		{
			// Handles scanning, selection, hard-key input and show/hide requests for keys on the
			// displayed keyboard. WM_TIMER, WM_SIZE and the ordinary hard-key paths return
			// PELRANIX_EVENT_SUCCESS after acting, so those messages keep going to later stages or
			// DefWindowProc.
			PelranixKeybConf peteconf = PelranixKeybConf.GetInstance();
			PelranixHardKeyb pelranixHardKeydb = PelranixHardKeyb.GetInstance();

			switch (message)
			{
			case WM_IPC_KEYB_MACRO:
				// KeybdMacro's result, including a forwarded lock-toggle result, becomes the chain
				// result unless it is PELRANIX_EVENT_SUCCESS.
				return KeybdMacro(wParam, lParam);

			case 0x0113:		// WM_TIMER
				// Each tick runs the core loop, the keyboard loop and the scan timer in this
				// order, then continues to PredProc's WM_TIMER case.
				peteexports.CoreProcessLoop();
				peteexports.KeybdProcessLoop();
				petekeybscan.KeybdTimerProc();
				return PELRANIX_EVENT_SUCCESS;

			case WM_PELRANIX_KEYB_HARDKEY_TOGGLE:
				// The same two calls are made by KeybdMacro's SCAN_HARD_KEYBOARD_CHANGE macro.
				PelranixHardKeyb.HardKeybToggleHardKey();
				peteexports.PelranixScanInfoControl();
				break;

			case WM_PELRANIX_KEYB_YOSOKU_SELECT:
				// Forwards to WM_KEYB_SELECT_KEY with the word-prediction area key in wParam.
				PelranixTools.PelranixPostMessage(WM_KEYB_SELECT_KEY, peteconf.YosokuKey, IntPtr.Zero);
				break;

			case WM_PELRANIX_KEYB_HARDKEY_SEND:
				// wParam is the address of the ANSI text, which is sent to the window
				// GetFocusWindow returns.
				PelranixHardKeyb.HardKeybSendToWin(petewin.GetFocusWindow(), Marshal.PtrToStringAnsi((IntPtr)wParam));
				break;

			case WM_PELRANIX_KEYB_ZONE_INIT:
				PelranixKeybDisp.ZoneSelectInit((int)wParam);
				break;

			case WM_PELRANIX_KEYB_ZONE_MODE:
				// Zone selection, parent moves and forced home moves are skipped while
				// PelranixBrowserSendCheck is true.
				if (!peteexports.PelranixBrowserSendCheck())
				{
					PelranixKeybDisp.ZoneSelectMode((int)wParam);
				}
				break;

			case WM_PELRANIX_KEYB_ZONE_CHANGE:
				if (!peteexports.PelranixBrowserSendCheck())
				{
					PelranixKeybDisp.ZoneSelectChange();
				}
				break;

			case WM_PELRANIX_KEYB_KEY_SHOW:
				PelranixKeybDisp.ShowKey((IntPtr)wParam);
				break;

			case WM_PELRANIX_KEYB_KEY_HIDE:
				PelranixKeybDisp.HideKey((IntPtr)wParam);
				break;

			case WM_PELRANIX_KEYB_RELEASE_SPECIAL_KEYS:
				petewin.ReleaseSpecialKeys();
				break;

			case WM_PELRANIX_KEYB_HARDKEY_DIRECT1:
				// wParam is a virtual-key code; 27 is VK_ESCAPE. While the task list form runs,
				// Escape is replayed as Win down, Esc down, Esc up, Win up, and the message is
				// consumed. Any other key goes to HardKeybDirect as a key-down and continues down
				// the chain.
				if (ProcessListForm.ExecuteStatus() && wParam == 27)
				{
					// タスク一覧表示中のESCはWindowsキーと同時に送る
					PelranixWinAPI.keybd_eventR((byte)PelranixTools.VEC.VK_LWIN, 0, 0, IntPtr.Zero);
					PelranixWinAPI.keybd_eventR((byte)wParam, 0, 0, IntPtr.Zero);
					PelranixWinAPI.keybd_eventR((byte)wParam, 0, PelranixWinAPI.KEYEVENTF_KEYUP, IntPtr.Zero);
					PelranixWinAPI.keybd_eventR((byte)PelranixTools.VEC.VK_LWIN, 0, PelranixWinAPI.KEYEVENTF_KEYUP, IntPtr.Zero);
				}
				else
				{
					PelranixHardKeyb.HardKeybDirect((int)wParam, PelranixHardKeyb.PETEHARDKEYB_KEYDOWN);
					return PELRANIX_EVENT_SUCCESS;
				}
				break;

			case WM_PELRANIX_KEYB_HARDKEY_DIRECT2:
				// Same as DIRECT1, except the ordinary path reports a key-up; both send the full
				// Escape combination.
				if (ProcessListForm.ExecuteStatus() && wParam == 27)
				{
					// タスク一覧表示中のESCはWindowsキーと同時に送る
					PelranixWinAPI.keybd_eventR((byte)PelranixTools.VEC.VK_LWIN, 0, 0, IntPtr.Zero);
					PelranixWinAPI.keybd_eventR((byte)wParam, 0, 0, IntPtr.Zero);
					PelranixWinAPI.keybd_eventR((byte)wParam, 0, PelranixWinAPI.KEYEVENTF_KEYUP, IntPtr.Zero);
					PelranixWinAPI.keybd_eventR((byte)PelranixTools.VEC.VK_LWIN, 0, PelranixWinAPI.KEYEVENTF_KEYUP, IntPtr.Zero);
				}
				else
				{
					PelranixHardKeyb.HardKeybDirect((int)wParam, PelranixHardKeyb.PETEHARDKEYB_KEYUP);
					return PELRANIX_EVENT_SUCCESS;
				}
				break;

			case WM_PELRANIX_KEYB_PRESSKEY_DOWN:
				// Press-key down and up are consumed after handing off to the exports object.
				peteexports.KeybdProcessPressKeyDown();
				return PELRANIX_EVENT_NOT_PROCESSED;

			case WM_PELRANIX_KEYB_PRESSKEY_UP:
				peteexports.KeybdProcessPressKeyUp();
				return PELRANIX_EVENT_NOT_PROCESSED;

			case 0x0005:		// WM_SIZE
				// Metrics are recomputed first; then the first key is hidden, redrawn through the
				// display callback and shown again, so the keys are repainted at the new size. The
				// message still continues to DefWindowProc.
				PelranixKeybDisp.SetPelranixMetrics(PelranixTools.PelranixWInd);

				// キーサイズ変更後に再描画
				PelranixKeybDisp.HideKey(peteconf.FirstKey);
				PelranixKeybDisp.KeybDispCallback(PelranixTools.PelranixWInd, 1, 0);
				PelranixKeybDisp.ShowKey(peteconf.FirstKey);
				return PELRANIX_EVENT_SUCCESS;

			// Only on OS types 3 and 10 or higher is the foreground class checked. A match breaks
			// out, which ends the chain without the display callback; otherwise the callback gets
			// wParam and lParam unchanged.
			case WM_KEYBOARD_DISP:
				// スタートメニューが前面にあればすり抜ける
				if (PelranixTools.OsType == 3 ||
					PelranixTools.OsType >= 10)
				{
					StringBuilder ClassName = new StringBuilder(256);

					PelranixTools.PelranixGetClassName(PelranixWinAPI.GetForegroundWindow(), ClassName, 256);
					if (ClassName.ToString().CompareTo("DV2ControlHost") == 0)
					{
						break;
					}
				}
				PelranixKeybDisp.KeybDispCallback(PelranixTools.PelranixWInd, wParam, lParam);
				return UNPROCESSED_ERROR_CODE;

			case WM_PELRANIX_KEYB_TOGGLE_KEYLOCK:
				// wParam is the address of the lock argument string. KeybdMacro's lock-interval
				// cases reach this through PelranixSendMessage and return whatever KeybdToggleLock
				// gives back.
				return petekeybscan.KeybdToggleLock(Marshal.PtrToStringAnsi((IntPtr)wParam));

			case WM_PELRANIX_KEYB_KEYLOCK_KEY:
				petekeybscan.KeybdPressLockKey();
				break;

			case WM_IPC_KEYB_KEYBOARD_KEY:
				// スキャン動き出し時の入り口はどこでも！
				petekeybscan.KeybdCaptureChange(peteconf.KeyboardKey);
				break;

			case WM_IPC_KEYB_HOME_KEY:
				// The jump to the home key is logged before capture moves there.
				PelranixKeybConf.KeybdWriteLog("Event", "GoHome", peteconf.HomeKey);

				// スキャン動き出し時の入り口はどこでも！
				petekeybscan.KeybdCaptureChange(peteconf.HomeKey);
				break;

			case WM_PELRANIX_KEYB_CAPTURE_FORCEY_HOME_KEY:
				if (!peteexports.PelranixBrowserSendCheck())
				{
					PelranixKeybConf.KeybdWriteLog("Event", "GoHome", peteconf.HomeKey);

					// スキャン動き出し時の入り口はどこでも！
					petekeybscan.KeybdCaptureChange(peteconf.HomeKey);
				}
				break;

			case WM_IPC_KEYB_START_KEY:
				// スキャン動き出し時の入り口はどこでも！
				petekeybscan.KeybdCaptureChange(peteconf.StartKey);
				break;

			case WM_IPC_KEYB_KEY_UP:
				// In browser-send mode, forward navigation goes to the browser only when
				// PelranixBrowseScanInfo is 0 or -1; other values do nothing. Outside that mode
				// the local scan advances.
				if (peteexports.PelranixBrowserSendCheck())
				{
					if ((peteglobalvariable.PelranixBrowseScanInfo == 0) ||
						(peteglobalvariable.PelranixBrowseScanInfo == -1))
					{
						// ユーザインスタンスに移るときとハードキーボード手動入力時の場合は省く
						petebrowsersend.BrowserOnNext();
					}
				}
				else
				{
					petekeybscan.KeybdSetNextScanPosition();
				}
				break;

			case WM_IPC_KEYB_KEY_RIGHT:
				if (peteexports.PelranixBrowserSendCheck())
				{
					petebrowsersend.BrowserOnBack();
				}
				else
				{
					petekeybscan.KeybdSetPrevScanPosition();
				}
				break;

			case WM_PELRANIX_KEYB_CAPTURE_PARENT_KEY:	// Parentキー入力
				if (!peteexports.PelranixBrowserSendCheck())
				{
					petekeybscan.KeybdSetParentScanPosition();
				}
				break;

			case WM_KEYB_SELECT_KEY:
				// Capture moves to the key handle in wParam, and KeybdSelectedFocus then runs.
				petekeybscan.KeybdCaptureChange((IntPtr)wParam);
				// IE拡張通常情報取得
				petekeybscan.KeybdSelectedFocus();
				break;

			case WM_KEYB_SELECTED_KEY:
				// Handling order: the click counter, then WM_KEYB_AFTER_SELECTED_KEY is handed to
				// PelranixPostMessage, then DoMacro runs the key's macro, then
				// WM_FORCE_KEYB_KEYRELEASE is handed on for the redraw. A zero key handle skips
				// only the macro.
				PelranixLogOut.AddCounter(PelranixLogOut.PELRANIX_COUNTER_CLICK, false);				// モード 1

				// 選択後処理
				PelranixTools.PelranixPostMessage(WM_KEYB_AFTER_SELECTED_KEY, (IntPtr)wParam, IntPtr.Zero);

				if (wParam != 0)
				{
					DoMacro((IntPtr)wParam, message);
				}

				// キー解除
				PelranixTools.PelranixPostMessage(WM_FORCE_KEYB_KEYRELEASE, (IntPtr)wParam, IntPtr.Zero);
				break;

			case WM_KEYB_AFTER_SELECTED_KEY:
				// Peteキー以外もIE拡張情報取得を行うように設定
				petekeybscan.KeybdAfterSelectedKey((IntPtr)wParam);
				break;

			case WM_IPC_KEYLIST_METHOD:
				// wParam is the key handle and lParam the event code DoMacro maps to a macro, for
				// example WM_KEYB_ONFOCUS_KEY. Either being zero skips the macro, but the release
				// redraw is still requested.
				if (wParam != 0)
				{
					if (lParam != 0)
					{
						DoMacro((IntPtr)wParam, (uint)lParam);
					}
				}
				// キー解除
				PelranixTools.PelranixPostMessage(WM_FORCE_KEYB_KEYRELEASE, (IntPtr)wParam, IntPtr.Zero);
				break;

			case WM_FORCE_KEYB_KEYRELEASE:
				// Redraws the key in wParam after a selection or key-list event.
				PelranixKeybDisp.RedrawKeyChange((IntPtr)wParam);
				break;

			case WM_PELRANIX_KEYB_HOME_CHANGE:
				// The home-key messages in this method capture whatever handle is stored here.
				peteconf.HomeKey = (IntPtr)wParam;
				break;

			case WM_PELRANIX_KEYB_START_CHANGE:
				peteconf.StartKey = (IntPtr)wParam;
				break;

			case WM_PELRANIX_KEYB_KEYBOARD_CHANGE:
				peteconf.KeyboardKey = (IntPtr)wParam;
				break;


			case WM_PELRANIX_MAIN_DISPLAY_AUTHORITY_SHOW:
				// Both authority pairs map to ShowKey and HideKey: this pair takes the key from
				// wParam, the KEYB pair below always uses the configured AuthorityKey.
				PelranixKeybDisp.ShowKey((IntPtr)wParam);
				break;

			case WM_PELRANIX_MAIN_DISPLAY_AUTHORITY_HIDE:
				PelranixKeybDisp.HideKey((IntPtr)wParam);
				break;

			case WM_PELRANIX_KEYB_AUTHORITY_SHOW:
				PelranixKeybDisp.ShowKey(peteconf.AuthorityKey);
				break;

			case WM_PELRANIX_KEYB_AUTHORITY_HIDE:
				PelranixKeybDisp.HideKey(peteconf.AuthorityKey);
				break;
			default:
				return PELRANIX_EVENT_SUCCESS;
			}
			return PELRANIX_EVENT_NOT_PROCESSED;
		}

		// キーのイベントに応じたマクロを実行する
		// 実行するマクロは引数のＰｅｔｅキーと引数のメッセージから割り出す
		// return:マクロ実行の戻値。IntPtr.Zeroなら実行されなかった。
		private static IntPtr DoMacro(IntPtr hkey, uint Event)
		{
			IntPtr backup;
			IntPtr ret = IntPtr.Zero;
			// Only handles that IsPetekey accepts, and for which GetKey returns a data block, go
			// further; otherwise IntPtr.Zero is returned and nothing runs.
			if (!PelranixKeybConf.IsPetekey(hkey))
			{
				return IntPtr.Zero;
			}
			backup = PelranixKeybConf.GetKey(hkey);
			if (backup == IntPtr.Zero)
			{
				return IntPtr.Zero;
			}
			// The structure is read over the block at backup and exposes the current and previous
			// mode and each event's macro string address.
			PelranixKeyStructure key = new PelranixKeyStructure(backup);

			// A completed selection always runs the OnSelected macro, whatever the mode bits. The
			// macro text is first given to PredAutoStudy, and the method returns what
			// PelranixSendMessage gives back for WM_PELRANIX_KEYB_MACRO_EXEC.
			if (Event == WM_KEYB_SELECTED_KEY)
			{
				string name = Marshal.PtrToStringAnsi(key.PetekeyOnSelected);
				peteexports.PredAutoStudy(name);
				// 選択
				return PelranixTools.PelranixSendMessage(WM_PELRANIX_KEYB_MACRO_EXEC, key.PetekeyOnSelected, IntPtr.Zero);
			}

			// どのイベントの時どのプロパティが呼ばれるかをテーブル化
			// イベント名, 新マクロ　　旧マクロ
			// onfocus   , mode&01    , prevmode&01
			// onselect  , mode&02    , prevmode&02
			// onunfocus , mode&01==0  , prevmode&01==1
			// onunselect, mode&02==0  , prevmode&02==1
			if (key.PetekeyMode == key.PetekeyPreMode)
			{
				// モード変更なし。マクロの実行は不要。
				return IntPtr.Zero;
			}

			// A macro runs only when its event's bit changed in the matching direction. Example:
			// PreMode 0x01, Mode 0x03. WM_KEYB_ONSELECT_KEY sees bit 0x02 go from 0 to 1 and runs
			// OnSelect. WM_KEYB_ONFOCUS_KEY finds bit 0x01 already set and returns IntPtr.Zero.
			// Event codes not listed also return IntPtr.Zero.
			switch (Event)
			{
			case WM_KEYB_ONSELECT_KEY:
				if (((key.PetekeyMode & 0x02) == 0x02) && ((key.PetekeyPreMode & 0x02) != 0x02))
				{
					peteexports.PredAutoStudy(Marshal.PtrToStringAnsi(key.PetekeyOnSelect));
					// 選択された。
					ret = PelranixTools.PelranixSendMessage(WM_PELRANIX_KEYB_MACRO_EXEC, key.PetekeyOnSelect, IntPtr.Zero);
				}
				break;
			case WM_KEYB_ONFOCUS_KEY:
				if (((key.PetekeyMode & 0x01) == 0x01) && ((key.PetekeyPreMode & 0x01) != 0x01))
				{
					peteexports.PredAutoStudy(Marshal.PtrToStringAnsi(key.PetekeyOnFocus));
					// フォーカスされた。
					ret = PelranixTools.PelranixSendMessage(WM_PELRANIX_KEYB_MACRO_EXEC, key.PetekeyOnFocus, IntPtr.Zero);
				}
				break;
			case WM_KEYB_ONUNSELECT_KEY:
				if (((key.PetekeyMode & 0x02) != 0x02) && ((key.PetekeyPreMode & 0x02) == 0x02))
				{
					peteexports.PredAutoStudy(Marshal.PtrToStringAnsi(key.PetekeyOnUnselect));
					// 前の選択が解除された。
					ret = PelranixTools.PelranixSendMessage(WM_PELRANIX_KEYB_MACRO_EXEC, key.PetekeyOnUnselect, IntPtr.Zero);
				}
				break;
			case WM_KEYB_ONUNFOCUS_KEY:
				if (((key.PetekeyMode & 0x01) != 0x01) && ((key.PetekeyPreMode & 0x01) == 0x01))
				{
					peteexports.PredAutoStudy(Marshal.PtrToStringAnsi(key.PetekeyOnUnfocus));
					// 前のフォーカスが解除された。
					ret = PelranixTools.PelranixSendMessage(WM_PELRANIX_KEYB_MACRO_EXEC, key.PetekeyOnUnfocus, IntPtr.Zero);
				}
				break;
			}
			return ret;
		}

		//
		// Peteキーボード表示バックグラウンドマクロ処理
		//
		// Msg:   メッセージ
		// pointer: ポインタ
		//
		// Return : PELRANIX_EVENT_SUCCESS        -> 未処理
		//          PELRANIX_EVENT_NOT_PROCESSED  -> 処理済
		//
		private static long KeybdMacro(uint Msg, int pointer)
		{
			// Keyboard macros cover reloading the keyboard, moving capture to fixed keys and
			// reassigning area and home keys. They also handle scan locking and opening tool
			// windows. Numeric arguments are key IDs or mode values parsed with Convert.ToInt32,
			// so a non-numeric string throws into PelranixProc's handler.
			PelranixKeybConf peteconf = PelranixKeybConf.GetInstance();
			PelranixReadSetting  read = PelranixReadSetting.GetInstance();
			IntPtr key = IntPtr.Zero;

			switch (Msg)
			{
			case WM_IPC_KEYB_MACRO_DISP_KEYBOARD:		//# macro(画面表示 キーボード表示)
			case WM_IPC_KEYB_MACRO_DISP_KEYBOARD_BROWSER:	//# macro(画面表示 キーボード表示　ブラウザ開始)
				// KeyFile stays empty for a zero pointer, and then the configured KeyCfgFile is
				// loaded. A named file that does not exist is only logged and ends the chain
				// before anything changes.
				string KeyFile = "";
				if (pointer != 0)
				{
					KeyFile = Marshal.PtrToStringAnsi(new IntPtr(pointer));
				}
				if (KeyFile != "")
				{
					if (!File.Exists(KeyFile))
					{
						// キーボードの読み込みファイルエラー
						PelranixLogOut.WriteLog("Not Found", KeyFile);
						return UNPROCESSED_ERROR_CODE;
					}
					// A failed reload shows a modal message box on this thread and then requests
					// exit through WM_PELRANIX_MAIN_EXIT. A successful one requests
					// WM_PELRANIX_DISP_PROPERTY_CHANGE so that CoreProc re-runs verification.
					if (!PelranixKeybDisp.ReloadKeybd(KeyFile))
					{
						// キーボード初期化失敗
						MessageBox.Show("キーボードの設定に失敗しました", "Pelranix Error");

						// 終了させる
						PelranixTools.PelranixPostMessage(WM_PELRANIX_MAIN_EXIT, IntPtr.Zero, IntPtr.Zero);
						return UNPROCESSED_ERROR_CODE;
					}

					PelranixTools.PelranixPostMessage(WM_PELRANIX_DISP_PROPERTY_CHANGE, IntPtr.Zero, IntPtr.Zero);
				}
				else
				{
					if (!PelranixKeybDisp.ReloadKeybd(read.KeyCfgFile))
					{
						// キーボード初期化失敗
						MessageBox.Show("キーボードの設定に失敗しました", "Pelranix Error");

						// 終了させる
						PelranixTools.PelranixPostMessage(WM_PELRANIX_MAIN_EXIT, IntPtr.Zero, IntPtr.Zero);
						return UNPROCESSED_ERROR_CODE;
					}

					PelranixTools.PelranixPostMessage(WM_PELRANIX_DISP_PROPERTY_CHANGE, IntPtr.Zero, IntPtr.Zero);
				}

				// ブラウザ情報の変更
				if (Msg == WM_IPC_KEYB_MACRO_DISP_KEYBOARD_BROWSER)
				{
					// キーボード初期化後、予測を再度設定
					PelranixWordPred.PelranixWordTrans(0);
					// The word list is shown with lParam 1, so TransProc does not move scanning to
					// it; the operation and URL lists below are also recomputed from the start and
					// shown.
					PelranixTools.PelranixPostMessage(WM_PELRANIX_KEYB_YOSOKU_SHOW, IntPtr.Zero, new IntPtr(1));

					PelranixOprtPred.PelranixOprtTrans(0);
					PelranixTools.PelranixPostMessage(WM_PELRANIX_KEYB_PYOSOKU_SHOW, IntPtr.Zero, IntPtr.Zero);

					PelranixUrlPred.PelranixUrlTrans(0);
					PelranixTools.PelranixPostMessage(WM_PELRANIX_KEYB_UYOSOKU_SHOW, IntPtr.Zero, IntPtr.Zero);
				}

				// For both variants the kanji palette is shown, and scanning is then sent to the
				// home key after any prediction requests.
				PelranixHardKeyb.KanjiPalletDisp();
				PelranixTools.PelranixPostMessage(WM_IPC_KEYB_HOME_KEY, IntPtr.Zero, IntPtr.Zero);
				break;

			case WM_IPC_KEYB_MACRO_HOME_KEY:		//# macro(ホームキーへ移動)
				PelranixTools.PelranixPostMessage(WM_IPC_KEYB_HOME_KEY, IntPtr.Zero, IntPtr.Zero);
				break;

			case WM_IPC_KEYB_MACRO_KEYBOARD_KEY:		//# macro(キーボードキーへ移動)
				PelranixTools.PelranixPostMessage(WM_IPC_KEYB_KEYBOARD_KEY, IntPtr.Zero, IntPtr.Zero);
				break;

			case WM_IPC_KEYB_MACRO_YOSOKU_KEY:		//# macro(よそくキーへ移動)
				PelranixTools.PelranixPostMessage(WM_PELRANIX_MAIN_KEYB_YOSOKU_SHOW, IntPtr.Zero, IntPtr.Zero);
				break;

			case WM_IPC_KEYB_MACRO_PYOSOKU_KEY:		//# macro(予測キーへ移動)
				PelranixTools.PelranixPostMessage(WM_PELRANIX_MAIN_KEYB_PYOSOKU_SHOW, IntPtr.Zero, IntPtr.Zero);
				break;

			case WM_IPC_KEYB_MACRO_UYOSOKU_KEY:		//# macro(URL予測キーへ移動)
				PelranixTools.PelranixPostMessage(WM_PELRANIX_MAIN_KEYB_UYOSOKU_SHOW, IntPtr.Zero, IntPtr.Zero);
				break;

			case WM_IPC_KEYB_MACRO_SCAN_START_STOP:			//# macro(スキャンのスタート・ストップ)
				// KeybdToggleScan returns true when scanning has just started. Starting selects
				// the home key directly when a timer interval is set, and otherwise requests the
				// start key. Stopping halts the current key, logs KeybdHaltKey's result and also
				// requests the start key.
				if (petekeybscan.KeybdToggleScan())
				{
					// スキャン開始
					if (peteglobalvariable.TimerInterval != 0)
					{
						PelranixTools.PelranixPostMessage(WM_KEYB_SELECT_KEY, peteconf.HomeKey, IntPtr.Zero);
					}
					else
					{
						PelranixTools.PelranixPostMessage(WM_IPC_KEYB_START_KEY, IntPtr.Zero, IntPtr.Zero);
					}
				}
				else
				{
					// スキャン停止

					bool bClearStop = petekeybscan.KeybdHaltKey();
					PelranixLogOut.WriteLog("KeybdHaltKey", bClearStop.ToString());
					PelranixTools.PelranixPostMessage(WM_IPC_KEYB_START_KEY, IntPtr.Zero, IntPtr.Zero);
				}
				break;

			case WM_IPC_KEYB_MACRO_SCAN_HARD_KEYBOARD_CHANGE:		//# macro(スキャン ハードキーボード表示変更)
				PelranixHardKeyb.HardKeybToggleHardKey();
				peteexports.PelranixScanInfoControl();
				break;

			case WM_IPC_KEYB_MACRO_SCAN_YOMI_KANJI_CHANGE:		//# macro(スキャン表示 読み漢字) 
				if (pointer != 0)
				{
					// The number is parsed into an unsigned value for one palette field; the five
					// cases differ only in which field they set, e.g. "2" sets
					// PELRANIX_KANJIPALLET_MODE to 2.
					PelranixHardKeyb.KanjiPalletSet(PelranixHardKeyb.PELRANIX_KANJIPALLET_MODE, (uint)Convert.ToInt32(Marshal.PtrToStringAnsi(new IntPtr(pointer))));
				}
				break;

			case WM_IPC_KEYB_MACRO_SCAN_YOMI_NUM_CHANGE:		//# macro(スキャン表示 読みそれ以外)
				if (pointer != 0)
				{
					PelranixHardKeyb.KanjiPalletSet(PelranixHardKeyb.PELRANIX_KANJIPALLET_SUBMODE, (uint)Convert.ToInt32(Marshal.PtrToStringAnsi(new IntPtr(pointer))));
				}
				break;

			case WM_IPC_KEYB_MACRO_SCAN_SIDE_CHANGE:		//# macro(スキャン表示 サイド漢字) 
				if (pointer != 0)
				{
					PelranixHardKeyb.KanjiPalletSet(PelranixHardKeyb.PELRANIX_KANJIPALLET_DAISHO_MODE, (uint)Convert.ToInt32(Marshal.PtrToStringAnsi(new IntPtr(pointer))));
				}
				break;

			case WM_IPC_KEYB_MACRO_SCAN_SIDE_READ_CHANGE:		//# macro(スキャン表示 サイドよみ) 
				if (pointer != 0)
				{
					PelranixHardKeyb.KanjiPalletSet(PelranixHardKeyb.PELRANIX_KANJIPALLET_EIJI_MODE, (uint)Convert.ToInt32(Marshal.PtrToStringAnsi(new IntPtr(pointer))));
				}
				break;

			case WM_IPC_KEYB_MACRO_SCAN_ALTERNATE_CHANGE:		//# macro(スキャン表示 代替文字) 
				if (pointer != 0)
				{
					PelranixHardKeyb.KanjiPalletSet(PelranixHardKeyb.PELRANIX_KANJIPALLET_KIGOU_MODE, (uint)Convert.ToInt32(Marshal.PtrToStringAnsi(new IntPtr(pointer))));
				}
				break;

			case WM_IPC_KEYB_MACRO_DISP_KEY_HIDE:		//# macro(文字キー消去)
				if (pointer != 0)
				{
					// The numeric key ID becomes a handle through GetKeyFromID, and the result is
					// passed on even when no key has that ID.
					PelranixKeybDisp.HideKey(PelranixKeybConf.GetKeyFromID((uint)Convert.ToInt32(Marshal.PtrToStringAnsi(new IntPtr(pointer)))));
				}
				break;

			case WM_IPC_KEYB_MACRO_DISP_KEY_SHOW:		//# macro(文字キー表示)
				if (pointer != 0)
				{
					key = PelranixKeybConf.GetKeyFromID((uint)Convert.ToInt32(Marshal.PtrToStringAnsi(new IntPtr(pointer))));
					PelranixKeybDisp.ShowKey(key);
				}
				break;

			case WM_IPC_KEYB_MACRO_DISP_KEYBOARD_CHANGE:		//# macro(画面表示 キーボード変更)
				if (pointer != 0)
				{
					// The stored handle is replaced only when the ID resolves; an unknown ID keeps
					// the current keyboard key.
					key = PelranixKeybConf.GetKeyFromID((uint)Convert.ToInt32(Marshal.PtrToStringAnsi(new IntPtr(pointer))));
					if (key != IntPtr.Zero)
					{
						peteconf.KeyboardKey = key;
					}
				}
				break;

			case WM_IPC_KEYB_MACRO_DISP_YOSOKU_CHANGE:		//# macro(画面表示 よそく変更)
				if (pointer != 0)
				{
					key = PelranixKeybConf.GetKeyFromID((uint)Convert.ToInt32(Marshal.PtrToStringAnsi(new IntPtr(pointer))));
					// Unlike the keyboard and home cases, the word list is recomputed and shown
					// even when the ID is unknown and the old area is kept.
					if (key != IntPtr.Zero)
					{
						peteconf.YosokuKey = key;
					}
					// キーボードが変わったら、予測を出しなおす。
					PelranixWordPred.PelranixWordTrans(0);
					PelranixTools.PelranixPostMessage(WM_PELRANIX_KEYB_YOSOKU_SHOW, IntPtr.Zero, new IntPtr(1));
				}
				break;

			case WM_IPC_KEYB_MACRO_DISP_PRED_CHANGE:		//# macro(画面表示 予測変更)
				if (pointer != 0)
				{
					key = PelranixKeybConf.GetKeyFromID((uint)Convert.ToInt32(Marshal.PtrToStringAnsi(new IntPtr(pointer))));
					if (key != IntPtr.Zero)
					{
						peteconf.PYosokuKey = key;
					}
					// キーボードが変わったら、予測を出しなおす。
					PelranixOprtPred.PelranixOprtTrans(0);
					PelranixTools.PelranixPostMessage(WM_PELRANIX_KEYB_PYOSOKU_SHOW, IntPtr.Zero, IntPtr.Zero);
				}
				break;

			case WM_IPC_KEYB_MACRO_DISP_URLPRED_CHANGE:		//# macro(画面表示 URL予測変更)
				if (pointer != 0)
				{
					key = PelranixKeybConf.GetKeyFromID((uint)Convert.ToInt32(Marshal.PtrToStringAnsi(new IntPtr(pointer))));
					if (key != IntPtr.Zero)
					{
						peteconf.UYosokuKey = key;
					}
					PelranixUrlPred.PelranixUrlTrans(0);
					PelranixTools.PelranixPostMessage(WM_PELRANIX_KEYB_UYOSOKU_SHOW, IntPtr.Zero, IntPtr.Zero);
				}
				break;

			case WM_IPC_KEYB_MACRO_DISP_COLLECTION_CHANGE:		//# macro(画面表示 Collectionキー変更)
				if (pointer != 0)
				{
					key = PelranixKeybConf.GetKeyFromID((uint)Convert.ToInt32(Marshal.PtrToStringAnsi(new IntPtr(pointer))));
					if (key != IntPtr.Zero)
					{
						peteconf.HomeKey = key;
					}
				}
				break;

			case WM_IPC_KEYB_MACRO_SCAN_CAPTURE_CHANGE:		//# macro(スキャン情報再取得)
				if (pointer != 0)
				{
					key = PelranixKeybConf.GetKeyFromID((uint)Convert.ToInt32(Marshal.PtrToStringAnsi(new IntPtr(pointer))));
					// Capture moves only to a key that exists; SCAN_SELECT_SET also runs
					// KeybdSelectedKey on it.
					if (key != IntPtr.Zero)
					{
						petekeybscan.KeybdCaptureChange(key);
					}
				}
				break;

			case WM_IPC_KEYB_MACRO_SCAN_SELECT_SET:		//# macro(スキャン選択情報設定)
				if (pointer != 0)
				{
					key = PelranixKeybConf.GetKeyFromID((uint)Convert.ToInt32(Marshal.PtrToStringAnsi(new IntPtr(pointer))));
					if (key != IntPtr.Zero)
					{
						petekeybscan.KeybdCaptureChange(key);

						// IE拡張通常取得
						PelranixKeybDisp.KeybdSelectedKey(key);
					}
				}
				break;

			case WM_IPC_KEYB_MACRO_SCAN_LOCK_INTERVAL:		//# macro(スキャンロック間隔)
			case WM_IPC_KEYB_MACRO_SCAN_LOCK_INTERVAL_STRING:		//# macro(スキャンロック間隔指定)
				// Each variant sets the lock interval from its setting (normal, slow or quick) and
				// passes the same pointer to WM_PELRANIX_KEYB_TOGGLE_KEYLOCK. The int result is
				// widened to long. Since 0xFFFFFFF0 is above int.MaxValue, the result never equals
				// PELRANIX_EVENT_SUCCESS and ends the chain.
				if (pointer != 0)
				{
					petekeybscan.KeybdSetLockInterval((uint)read.LockInterval);
					return PelranixTools.PelranixSendMessage(WM_PELRANIX_KEYB_TOGGLE_KEYLOCK, new IntPtr(pointer), IntPtr.Zero).ToInt32();
				}
				break;

			case WM_IPC_KEYB_MACRO_SCAN_LOCK_INTERVAL_SLOW:		//# macro(スキャンロック間隔スロー)
			case WM_IPC_KEYB_MACRO_SCAN_LOCK_INTERVAL_SLOW_STRING:		//# macro(スキャンロック間隔指定スロー)
				if (pointer != 0)
				{
					petekeybscan.KeybdSetLockInterval((uint)read.LockIntervalSlow);
					return PelranixTools.PelranixSendMessage(WM_PELRANIX_KEYB_TOGGLE_KEYLOCK, new IntPtr(pointer), IntPtr.Zero).ToInt32();
				}
				break;

			case WM_IPC_KEYB_MACRO_SCAN_LOCK_INTERVAL_QUICK:		//# macro(スキャンロック間隔クイック)
			case WM_IPC_KEYB_MACRO_SCAN_LOCK_INTERVAL_QUICK_STRING:		//# macro(スキャンロック間隔指定クイック)
				if (pointer != 0)
				{
					petekeybscan.KeybdSetLockInterval((uint)read.LockIntervalQuick);
					return PelranixTools.PelranixSendMessage(WM_PELRANIX_KEYB_TOGGLE_KEYLOCK, new IntPtr(pointer), IntPtr.Zero).ToInt32();
				}
				break;

			case WM_IPC_KEYB_MACRO_TASK_SCAN:				//# macro(タスク一覧画面)
				// These five macros only forward to the matching window messages, which TransProc
				// handles.
				PelranixTools.PelranixPostMessage(WM_PELRANIX_MAIN_TASK_SCAN, IntPtr.Zero, IntPtr.Zero);
				break;

			case WM_IPC_KEYB_MACRO_TASK_CHANGE:				//# macro(フォーカス変更)
				PelranixTools.PelranixPostMessage(WM_PELRANIX_MAIN_TASK_CHANGE, IntPtr.Zero, IntPtr.Zero);
				break;

			case WM_IPC_KEYB_MACRO_FOCUS_CHANGE:			//# macro(フォーカス順変更)
				PelranixTools.PelranixPostMessage(WM_PELRANIX_MAIN_FOCUS_CHANGE, IntPtr.Zero, IntPtr.Zero);
				break;

			case WM_IPC_KEYB_MACRO_LOG_SET_EVENTLOG:		//# macro(イベントログ出力開始)
				PelranixTools.PelranixPostMessage(WM_PELRANIX_MAIN_LOG_SET_EVENTLOG, IntPtr.Zero, IntPtr.Zero);
				break;

			case WM_IPC_KEYB_MACRO_LOG_RESET_EVENTLOG:		//# macro(イベントログ出力終了)
				PelranixTools.PelranixPostMessage(WM_PELRANIX_MAIN_LOG_RESET_EVENTLOG, IntPtr.Zero, IntPtr.Zero);
				break;

			case WM_IPC_KEYB_MACRO_LOG_REFRESH_EVENTLOG:	//# macro(イベントログ再取得)
				PelranixTools.PelranixPostMessage(WM_PELRANIX_MAIN_LOG_REFRESH_EVENTLOG, IntPtr.Zero, IntPtr.Zero);
				break;

			default:
				return PELRANIX_EVENT_SUCCESS;
			}
			return PELRANIX_EVENT_NOT_PROCESSED;
		}

		//
		// Peteトランスレーションメインバックグラウンド処理
		//
		private static long TransProc(IntPtr hwnd, uint message, uint wParam, Int32 lParam)
		{
			// Handles the translation side: its macro envelope, opening the tool forms, switching
			// focus between applications, building the word candidate area and switching the event
			// log on and off. Unlisted messages go on to PredProc.
			PelranixKeybConf peteconf = PelranixKeybConf.GetInstance();
			PelranixHardKeyb pelranixHardKeydb = PelranixHardKeyb.GetInstance();
			IntPtr extHandle;

			switch (message)
			{
			case WM_IPC_TRANS_MACRO:
				return TransMacro(wParam, lParam);

			case WM_PELRANIX_MAIN_TASK_REGISTER:				// 変換方法登録ウインドウ
				// Each tool form is placed at the configured desktop position before Execute.
				TransRegisterForm.DesktopPos = petereadsetting.PelranixDesktopPos;
				TransRegisterForm.Execute();
				break;

			case WM_PELRANIX_MAIN_SPEED_SCAN:				// スキャンスピードウインドウ
				ScanSpeedForm.DesktopPos = petereadsetting.PelranixDesktopPos;
				ScanSpeedForm.Execute();
				break;

			case WM_PELRANIX_MAIN_TASK_SCAN:					// タスクウインドウ
				ProcessListForm.DesktopPos = petereadsetting.PelranixDesktopPos;
				ProcessListForm.Execute();
				break;

			case WM_PELRANIX_MAIN_FOCUS_CHANGE:					// フォーカス順変更
				PelranixProcess proc = new PelranixProcess();
				// Two or more entries select proclist[1], and exactly one selects proclist[0], so
				// [A, B, C] gives B. An empty list changes nothing.
				List<PelranixProcessData> proclist = proc.GetProcessList();
				if (proclist.Count > 0)
				{
					if (proclist.Count > 1)
					{
						proc.TaskChange(proclist[1], true);
					}
					else
					{
						proc.TaskChange(proclist[0], true);
					}
				}
				break;

			case WM_PELRANIX_MAIN_LICKEY_SCAN:				//  ライセンス情報ウインドウ
				LicenseKeyForm.DesktopPos = petereadsetting.PelranixDesktopPos;
				LicenseKeyForm.Execute();
				break;

			case WM_PELRANIX_MAIN_TASK_CHANGE:					// フォーカス変更機能
				// Only when StrncmpMin matches the foreground class against "DV2ControlHost" is
				// that window sent WM_ACTIVATE with wParam 0, which is WA_INACTIVE.
				IntPtr fore = PelranixWinAPI.GetForegroundWindow();
				StringBuilder ClassName = new StringBuilder(256);
				PelranixTools.PelranixGetClassName(fore, ClassName, 256);
				if (peteexports.StrncmpMin("DV2ControlHost", ClassName.ToString()))
				{
					PelranixWinAPI.SendMessage(fore, 0x0006, new IntPtr(0), IntPtr.Zero);	// WM_ACTIVATE
				}
				break;

			case WM_PELRANIX_KEYB_YOSOKU_SHOW:
				// wParam is a zero-based offset and extraction takes it one-based: a seek that
				// stored position 4 posts wParam 3, and extraction is called with 4 again, capped
				// at PelranixMaxCandidates entries.
				IntPtr hActionString = PelranixWordPred.PelranixTransExtract(wParam + 1, petereadsetting.PelranixMaxCandidates);

				// 最近開いた順用マクロコマンド登録及びライセンスキーマクロ登録対応
				PelranixWordPred.TransCandidateBookmark(true);
				// The handle is released only after PelranixSendMessage returns, so
				// KeybdPredictMainProc's rebuild gets a live list.
				PelranixTools.PelranixSendMessage(WM_PELRANIX_KEYB_RELOAD_YOSOKU, hActionString, IntPtr.Zero);

				// This runs only with hard-keyboard mode on, lParam 0 and no lock key. With a
				// timer interval it sends WM_IPC_KEYB_HOME_KEY, whose handler captures the
				// configured home key. Without one, and without HardKeyboardOpt, it selects the
				// word-prediction key. Callers pass lParam 1 to skip this.
				if ((pelranixHardKeydb.HardKeyFlag) && (lParam == 0) && (peteglobalvariable.LockKey == IntPtr.Zero))
				{
					if (peteglobalvariable.TimerInterval != 0)
					{
						PelranixTools.PelranixSendMessage(WM_IPC_KEYB_HOME_KEY, peteconf.YosokuKey, IntPtr.Zero);
					}
					else if (!pelranixHardKeydb.HardKeyboardOpt)
					{
						PelranixTools.PelranixSendMessage(WM_KEYB_SELECT_KEY, peteconf.YosokuKey, IntPtr.Zero);
					}
				}
				PelranixWordPred.PelranixTransExtractRelease(hActionString);
				break;

			case WM_PELRANIX_MAIN_LOG_SET_EVENTLOG:		// イベントログ出力ON
				// The order keeps both status lines inside the period in which event logging is
				// switched on.
				PelranixLogOut.SetEvtLogMode(true);
				PelranixLogOut.WriteEvtLog("STATUS    ", "イベントログ出力：開始");
				break;

			case WM_PELRANIX_MAIN_LOG_RESET_EVENTLOG:		// イベントログ出力OFF
				PelranixLogOut.WriteEvtLog("STATUS    ", "イベントログ出力：終了");
				PelranixLogOut.SetEvtLogMode(false);
				break;

			case WM_PELRANIX_MAIN_LOG_REFRESH_EVENTLOG:		// アクティブウインドウ情報の再取得
				// Clearing Saved_hWndActive and then sending WM_TIMER to the process's main window
				// handle triggers a timer pass right away instead of waiting for the next tick.
				peteglobalvariable.Saved_hWndActive = IntPtr.Zero;

				extHandle = Process.GetCurrentProcess().MainWindowHandle;
				PelranixWinAPI.SendMessage(extHandle, 0x0113, IntPtr.Zero, IntPtr.Zero);	// WM_TIMER
				break;

			case WM_PELRANIX_MAIN_TRANS_EXTERN:
			// Both external-processing notifications are consumed with no action.
			case WM_PELRANIX_MAIN_TRANS_EXTERN_END:
				break;

			default:
				return PELRANIX_EVENT_SUCCESS;
			}
			return PELRANIX_EVENT_NOT_PROCESSED;
		}

		//
		// Peteトランスレーションバックグラウンドマクロ処理
		//
		private static long TransMacro(uint Msg, int pointer)
		{
			// Here `read` is the word-prediction singleton, not the settings object the same name
			// means in other handlers.
			PelranixHardKeyb pelranixHardKeydb = PelranixHardKeyb.GetInstance();
			PelranixWordPred read = PelranixWordPred.GetInstance();
			uint PreposCount;

			switch (Msg)
			{
			case (WM_IPC_TRANS_MACRO_TRANS_ADD_M1):				// macro(Pete出力追加1)
			case (WM_IPC_TRANS_MACRO_TRANS_ADD_M2):				// macro(Pete出力追加2)
			case (WM_IPC_TRANS_MACRO_TRANS_STUDY_M1):				// macro(Pete出力追加学習1)
			case (WM_IPC_TRANS_MACRO_TRANS_STUDY_M2):				// macro(Pete出力追加学習2)
				petewin.ReleaseSpecialKeys();

				// The argument must be "input\nresult" with a non-empty input part; no newline, or
				// one in the first position, ignores the macro. Example: "abc\nxyz" gives nPos 3,
				// CompString "abc" and ResultString "xyz". "abc" is typed, the pair is studied,
				// and the list is shown with lParam 0.
				if (pointer != 0)
				{
					string szTemp = Marshal.PtrToStringAnsi(new IntPtr(pointer));
					int nPos = szTemp.IndexOf("\n");

					if (nPos != 0 && nPos >= 0)
					{
						string       CompString;		// 文字列取得
						string       ResultString;	// 文字列取得

						CompString = szTemp.Substring(0, nPos);
						ResultString = szTemp.Substring((nPos + 1), szTemp.Length - nPos - 1);

						petewin.SendStr(CompString);

						PelranixWordPred.TransStudy(CompString, ResultString);

						if (pelranixHardKeydb.HardKeyFlag)
						{
							PelranixHardKeyb.HardKeybDirectClearRead();	// ハードキー直接出力のクリアもしておく
						}

						PelranixWordPred.PelranixWordTrans(0);
						PelranixTools.PelranixPostMessage(WM_PELRANIX_KEYB_YOSOKU_SHOW, IntPtr.Zero, IntPtr.Zero);
					}
				}
				break;

			case (WM_IPC_TRANS_MACRO_TRANS_ADD_S1):				// macro(Pete出力追加)
				petewin.ReleaseSpecialKeys();

				if (pointer != 0)
				{
					// The pointer is passed on as is, to the hard-keyboard reading or else to the
					// translation reading; the list is shown with lParam 1 so scanning stays put.
					if (pelranixHardKeydb.HardKeyFlag)
					{
						PelranixHardKeyb.HardKeybTransCopyRead(new IntPtr(pointer));
					}
					else
					{
						PelranixWordPred.TransAddRead(new IntPtr(pointer));
					}

					PelranixWordPred.PelranixWordTrans(0);
					PelranixTools.PelranixPostMessage(WM_PELRANIX_KEYB_YOSOKU_SHOW, IntPtr.Zero, new IntPtr(1)); // SHIFT処理
				}
				break;

			case (WM_IPC_TRANS_MACRO_TRANS_REGNICHIJI):				// macro(Pete出力追加日時登録)

				// A fixed three-byte string is copied into CoTaskMem and added like TRANS_ADD_S1.
				// It is freed as soon as that call returns, so the callees must not keep the
				// pointer.
				byte[] bytes = { 0x81, 0xff, 0x00 };
				IntPtr time   = Marshal.AllocCoTaskMem(3);
				Marshal.Copy(bytes, 0, time, 3);

				if (pelranixHardKeydb.HardKeyFlag)
				{
					PelranixHardKeyb.HardKeybTransCopyRead(time);
				}
				else
				{
					PelranixWordPred.TransAddRead(time);
				}
				Marshal.FreeCoTaskMem(time);

				PelranixWordPred.PelranixWordTrans(0);
				PelranixTools.PelranixPostMessage(WM_PELRANIX_KEYB_YOSOKU_SHOW, IntPtr.Zero, new IntPtr(1)); // SHIFT処理
				break;

			case (WM_IPC_TRANS_MACRO_TRANS_CLEAR):					// macro(Pete出力クリア)
				// Both readings are cleared, whichever mode is on, before the list is shown again.
				PelranixWordPred.TransClearRead();
				PelranixHardKeyb.HardKeybDirectClearRead();
				PelranixTools.PelranixPostMessage(WM_PELRANIX_KEYB_YOSOKU_SHOW, IntPtr.Zero, IntPtr.Zero);
				break;

			case (WM_IPC_TRANS_MACRO_TRANS_MODE_SW1):				// macro(全出力モード)
				// The mode macros set ModeImeOnly and ModeUserOnly as a pair: both false here,
				// IME-only for SW2 and user-only for SW3; none sets both true.
				read.ModeImeOnly = false;
				read.ModeUserOnly = false;
				PelranixWordPred.PelranixWordTrans(0);
				PelranixTools.PelranixPostMessage(WM_PELRANIX_KEYB_YOSOKU_SHOW, IntPtr.Zero, IntPtr.Zero);
				break;

			case (WM_IPC_TRANS_MACRO_TRANS_MODE_SW2):				// macro(辞書出力モード)
				read.ModeImeOnly = true;
				read.ModeUserOnly = false;
				PelranixWordPred.PelranixWordTrans(0);
				PelranixTools.PelranixPostMessage(WM_PELRANIX_KEYB_YOSOKU_SHOW, IntPtr.Zero, IntPtr.Zero);
				break;

			case (WM_IPC_TRANS_MACRO_TRANS_MODE_SW3):				// macro(登録出力モード)
				read.ModeImeOnly = false;
				read.ModeUserOnly = true;
				PelranixWordPred.PelranixWordTrans(0);
				PelranixTools.PelranixPostMessage(WM_PELRANIX_KEYB_YOSOKU_SHOW, IntPtr.Zero, IntPtr.Zero);
				break;

			case (WM_IPC_TRANS_MACRO_TRANS_MODE_SEEK):				// macro(前後出力指定)
				if (pointer != 0)
				{
					// "3" stores position 4 with SETPOS and posts wParam 3, which TransProc turns
					// back into 4 for extraction.
					PreposCount = (uint)Convert.ToInt32(Marshal.PtrToStringAnsi(new IntPtr(pointer)));
					PelranixWordPred.TransCandidateSeek(PelranixEnviroment.PELRANIX_CANDIDATE_SETPOS, PreposCount+1);
					PelranixTools.PelranixPostMessage(WM_PELRANIX_KEYB_YOSOKU_SHOW, new IntPtr(PreposCount), IntPtr.Zero);
				}
				break;

			case (WM_IPC_TRANS_MACRO_TRANS_MODE_BACK):				// macro(次出力)
				// When REWIND returns -1, the bookmark is cleared and the list restarts at offset
				// 0. Otherwise GETPOS's one-based position becomes the offset, e.g. 5 gives wParam
				// 4.
				if (PelranixWordPred.TransCandidateSeek(PelranixEnviroment.PELRANIX_CANDIDATE_REWIND, 0) == -1)
				{
					PelranixWordPred.TransCandidateBookmarkClear();
					PelranixWordPred.TransCandidateSeek(PelranixEnviroment.PELRANIX_CANDIDATE_FIRST, 0);
					PreposCount = 0;
				}
				else
				{
					PreposCount = (uint)(PelranixWordPred.TransCandidateSeek(PelranixEnviroment.PELRANIX_CANDIDATE_GETPOS, 0) - 1);
				}
				PelranixTools.PelranixPostMessage(WM_PELRANIX_KEYB_YOSOKU_SHOW, new IntPtr(PreposCount), IntPtr.Zero);
				break;

			case (WM_IPC_TRANS_MACRO_TRANS_REGIST):				// macro(追加登録一覧表示)
				// These three macros open tool forms by forwarding to TransProc's matching
				// messages.
				PelranixTools.PelranixPostMessage(WM_PELRANIX_MAIN_TASK_REGISTER, IntPtr.Zero, IntPtr.Zero);
				break;

			case (WM_IPC_TRANS_MACRO_TRANS_LICKEY):				// macro(ライセンス情報表示)
				PelranixTools.PelranixPostMessage(WM_PELRANIX_MAIN_LICKEY_SCAN, IntPtr.Zero, IntPtr.Zero);
				break;

			case (WM_IPC_TRANS_MACRO_TRANS_SCANOPT):				// macro(スキャン設定表示)
				PelranixTools.PelranixPostMessage(WM_PELRANIX_MAIN_SPEED_SCAN, IntPtr.Zero, IntPtr.Zero);
				break;

			case (WM_IPC_TRANS_MACRO_TRANS_EXTERN):				// macro(アプリケーション固有処理)
				// The argument is parsed and forwarded in wParam, while the END variant forwards
				// the raw pointer; TransProc consumes both with no further action.
				PelranixTools.PelranixPostMessage(WM_PELRANIX_MAIN_TRANS_EXTERN, new IntPtr(Convert.ToInt32(Marshal.PtrToStringAnsi(new IntPtr(pointer)))), IntPtr.Zero);
				break;

			case (WM_IPC_TRANS_MACRO_TRANS_EXTERN_END):			//アプリケーション固有処理
				PelranixTools.PelranixPostMessage(WM_PELRANIX_MAIN_TRANS_EXTERN_END, new IntPtr(pointer), IntPtr.Zero);
				break;

			default:
				return PELRANIX_EVENT_SUCCESS;
			}
			return PELRANIX_EVENT_NOT_PROCESSED;
		}

		//
		// Peteトランスレーションメインバックグラウンド処理
		//
		// WM_USERは0x0400から
		// 特定ウインドウベースで呼ぶので全て引数はint、HandleはintPtr
		// 戻値にはそれぞれチェックを入れること
		//
		private static long PredProc(IntPtr hwnd, uint message, uint wParam, Int32 lParam)
		{
			// Handles the prediction side: two macro envelopes, the per-tick foreground check,
			// which can switch keyboards per application, the operation and URL candidate areas,
			// and browser URL candidates. Unlisted messages go on to MacroProc.
			PelranixReadSetting read = PelranixReadSetting.GetInstance();
			PelranixOprtPred predread = PelranixOprtPred.GetInstance();
			IntPtr hActionString;
			string AppCode;
			string FileName;
			IntPtr hPointer;

			switch (message)
			{
			case WM_IPC_PRED_MACRO:
				return PredMacro(wParam, lParam);

			case WM_IPC_URLPRED_MACRO:
				return UrlPredMacro(wParam, lParam);

			case 0x0113:								// WM_TIMER
				// CurForeName is the foreground application name from the exports object and
				// decides whether the keyboard itself is in front.
				string CurForeName = peteexports.GetApplicationName();

				// When the keyboard's own dialog or window is in front, focus is handed to another
				// application window, unless one of the four tool forms is open. With a form open,
				// the tick falls through to the normal path below.
				if ((CurForeName == peteglobalvariable.PelranixMainDialogClassName) ||
				    (PelranixWinAPI.GetForegroundWindow() == PelranixTools.PelranixWInd))
				{
					// ちらつき防止のためにチェックを入れる
					if (!TransRegisterForm.ExecuteStatus() && !ScanSpeedForm.ExecuteStatus() && 
						!ProcessListForm.ExecuteStatus() && !LicenseKeyForm.ExecuteStatus())
					{
						bool SW_ACTIVE = false;
						PelranixProcess pr = new PelranixProcess();
						List<PelranixProcessData> proclist = pr.GetProcessList();
						foreach (PelranixProcessData data in proclist)
						{
							StringBuilder ClassName = new StringBuilder(256);
							// An entry is skipped when its class is the main dialog class and its
							// title starts with "Pelranix". Minimised windows, the listed shell
							// classes and modules whose path contains "WindowsApps" are also
							// skipped. The first remaining entry gets focus and ends the loop.
							PelranixTools.PelranixGetClassName(data.MainWindowHandle, ClassName, ClassName.Capacity);

							//本体のメインウインドウはフォーカスはずさない
							if ((ClassName.ToString() != peteglobalvariable.PelranixMainDialogClassName) || (data.title.IndexOf("Pelranix") != 0))
							{
								//IsIconicで不要な処理はすり抜ける
								if (!PelranixWinAPI.IsIconic(data.MainWindowHandle))
								{
									// LAUNCHER,CHARM,SWITCHL関連を上手くすり抜ける
									if (ClassName.ToString() != "NativeHWNDHost" && 
										ClassName.ToString() != "SearchPane" &&
										ClassName.ToString() != "Shell_CharmWindow" &&
										ClassName.ToString() != "ImmersiveLauncher" &&
										ClassName.ToString() != "Snapped Desktop" &&
										ClassName.ToString() != "ImmersiveBackgroundWindow" &&
										ClassName.ToString() != "NativeHWNDHost" &&
										ClassName.ToString() != "MetroGhostWindow")
									{
										// WindowsAppsはすり抜ける
										StringBuilder moduleName = new StringBuilder(255);
										PelranixWinAPI.GetModuleFileName(data.MainWindowHandle, moduleName, moduleName.Capacity);
										if (moduleName.ToString().IndexOf("WindowsApps") == -1)
										{
											PelranixLogOut.WriteLog("PelranixGetFocus", data.title);
											pr.TaskChange(data.MainWindowHandle);
											SW_ACTIVE = true;
											break;
										}
									}
								}
							}
						}
						// With no candidate, a fixed key macro runs on the desktop macro handle,
						// and the resulting foreground window becomes last for CoreWinProc's
						// restore logic.
						if (!SW_ACTIVE)
						{
							PelranixMacro desktop = new PelranixMacro(PelranixEnviroment.PELRANIX_DSKTOPMACROHANDLE);
							desktop.Initialize("Direct(NRlsWindow) Direct(D) Direct(NRlsWindow)");
							desktop.ExecMacro(true, false);
							desktop.Finalize();
							peteglobalvariable.last = PelranixWinAPI.GetForegroundWindow();
							PelranixLogOut.WriteLog("PelranixGetFocus", "To Desktop(Key)");
						}
						break;
					}
				}

				// A null or empty application name ends the tick here with nothing sent.
				if ((CurForeName == null) || (CurForeName.Length == 0))
				{
					break;
				}
				if (PelranixTools.OsType == 2 ||
				    PelranixTools.OsType == 3 ||
				    PelranixTools.OsType >= 10)
				{
					petewin.GetFocusWindow();
				}
				// The window title list is written to the event log on every tick that gets this
				// far.
				SetActiveEntLog();

				// The name is copied to unmanaged memory and freed once PelranixSendMessage
				// returns, so the lookup must finish with it during the send.
				hPointer = Marshal.StringToHGlobalAnsi(CurForeName);
				PelranixTools.PelranixSendMessage(WM_IPC_PREDKEY_GETAPPENTRY_FROM_CARETNAME, hPointer, IntPtr.Zero);
				Marshal.FreeHGlobal(hPointer);
				break;

			case WM_IPC_PREDKEY_GETAPPENTRY_FROM_CARETNAME:
				// wParam is the application name, and AppListSearch with 1 returns a file for it;
				// a non-empty result reloads the keyboard, with the same message box and exit on
				// failure as KeybdMacro.
				AppCode = Marshal.PtrToStringAnsi((IntPtr)wParam);
				FileName = predread.AppListSearch(AppCode, 1);

				if ((FileName != null) && (FileName.Length != 0))
				{
					if (!PelranixKeybDisp.ReloadKeybd(FileName))
					{
						// キーボード初期化失敗
						MessageBox.Show("キーボードの設定に失敗しました", "Pelranix Error");

						// 終了させる
						PelranixTools.PelranixPostMessage(WM_PELRANIX_MAIN_EXIT, IntPtr.Zero, IntPtr.Zero);
						return UNPROCESSED_ERROR_CODE;
					}

					PelranixTools.PelranixPostMessage(WM_PELRANIX_DISP_PROPERTY_CHANGE, IntPtr.Zero, IntPtr.Zero);
				}

				// The hwnd parameter is overwritten with the current foreground window, which
				// TrayPredSetAppDic receives with the code. Then all three lists are recomputed
				// from the start and shown, the word list with lParam 1.
				hwnd = PelranixWinAPI.GetForegroundWindow();
				PelranixOprtPred.TrayPredSetAppDic(AppCode, hwnd);

				PelranixWordPred.PelranixWordTrans(0);
				PelranixTools.PelranixPostMessage(WM_PELRANIX_KEYB_YOSOKU_SHOW, IntPtr.Zero, new IntPtr(1));
				PelranixOprtPred.PelranixOprtTrans(0);
				PelranixTools.PelranixPostMessage(WM_PELRANIX_KEYB_PYOSOKU_SHOW, IntPtr.Zero, IntPtr.Zero);
				PelranixUrlPred.PelranixUrlTrans(0);
				PelranixTools.PelranixPostMessage(WM_PELRANIX_KEYB_UYOSOKU_SHOW, IntPtr.Zero, IntPtr.Zero);
				break;

			case WM_PELRANIX_KEYB_PYOSOKU_SHOW:
				// Same extract, send and release order as TransProc's word list, for operation
				// candidates; wParam is again a zero-based offset.
				hActionString = PelranixOprtPred.PelranixPredExtract(wParam + 1, read.PelranixMaxCandidates);
				PelranixOprtPred.PredCandidateBookmark(true);
				PelranixTools.PelranixSendMessage(WM_PELRANIX_KEYB_RELOAD_PRED, hActionString, IntPtr.Zero);
				PelranixOprtPred.PelranixPredExtractRelease(hActionString);
				break;

			case WM_PELRANIX_KEYB_UYOSOKU_SHOW:
				// Same pattern for URL candidates.
				hActionString = PelranixUrlPred.PelranixUrlPredExtract(wParam + 1, read.PelranixMaxCandidates);
				PelranixUrlPred.UrlPredCandidateBookmark(true);
				PelranixTools.PelranixSendMessage(WM_PELRANIX_KEYB_RELOAD_URL, hActionString, IntPtr.Zero);
				PelranixUrlPred.PelranixUrlPredExtractRelease(hActionString);
				break;

			case WM_PELRANIX_MAIN_BROWSER_URL:
				// wParam is the number parsed by UrlPredMacro's EXECPROC case.
				petebrowserrecv.BrowserUrlCandSet(wParam);
				break;

			case WM_PELRANIX_MAIN_PRED_EXTERN:
				// Consumed with no action.
				break;

			default:
				return PELRANIX_EVENT_SUCCESS;
			}
			return PELRANIX_EVENT_NOT_PROCESSED;
		}

		//
		//Peteプレディクションメインバックグラウンド処理
		//
		private static long PredMacro(uint Msg, int pointer)
		{
			// Prediction macros, using the operation-prediction singleton for code lookups.
			PelranixOprtPred predread = PelranixOprtPred.GetInstance();
			uint PreposCount;

			switch (Msg)
			{
			case (WM_IPC_PRED_MACRO_STUDY_M1):				// macro(読み補助学習)
			case (WM_IPC_PRED_MACRO_STUDY_M2):				// macro(読み補助学習)
			case (WM_IPC_PRED_MACRO_STUDY_M3):				// macro(読み補助学習)
			case (WM_IPC_PRED_MACRO_STUDY_M4):				// macro(読み補助学習)
				IntPtr ptr;

				petewin.ReleaseSpecialKeys();

				// The argument is "code<TAB>name"; one without a tab is ignored.
				if (pointer != 0 && Marshal.PtrToStringAnsi(new IntPtr(pointer)).IndexOf("\t") >= 0)
				{
					// Example: "A1\tFoo" gives CompString "A1" and ResultString "Foo", and a
					// leading tab gives an empty code. The code's macro runs through
					// WM_PELRANIX_KEYB_MACRO_EXEC, its unmanaged copy is freed after the send, and
					// then the pair is studied and the list rebuilt.
					string szTemp = Marshal.PtrToStringAnsi(new IntPtr(pointer));

					string CompString   = szTemp.Substring(0, szTemp.IndexOf("\t"));
					string ResultString = szTemp.Substring((szTemp.IndexOf("\t") + 1), szTemp.Length - szTemp.IndexOf("\t") - 1);
					ptr = Marshal.StringToHGlobalAnsi(predread.GetMacroFromCode(CompString));
					PelranixTools.PelranixSendMessage(WM_PELRANIX_KEYB_MACRO_EXEC, ptr, IntPtr.Zero);
					Marshal.FreeHGlobal(ptr);
					PelranixOprtPred.PredStudy(CompString, ResultString);
					PelranixOprtPred.PelranixOprtTrans(0);
					PelranixTools.PelranixPostMessage(WM_PELRANIX_KEYB_PYOSOKU_SHOW, IntPtr.Zero, IntPtr.Zero);
				}
				break;

			case (WM_IPC_PRED_MACRO_MODE_SEEK):				// macro(読み補助候補指定)
				if (pointer != 0)
				{
					// Same offset rule as the translation seek: "3" stores position 4 and posts
					// wParam 3.
					PreposCount = (uint)Convert.ToInt32(Marshal.PtrToStringAnsi(new IntPtr(pointer)));
					PelranixOprtPred.PredCandidateSeek(PelranixEnviroment.PELRANIX_CANDIDATE_SETPOS, PreposCount+1);
					PelranixTools.PelranixPostMessage(WM_PELRANIX_KEYB_PYOSOKU_SHOW, new IntPtr(PreposCount), IntPtr.Zero);
				}
				break;

			case (WM_IPC_PRED_MACRO_MODE_BACK):				// macro(次出力)
				// Same rewind rule as TRANS_MODE_BACK, applied to the operation list.
				if (PelranixOprtPred.PredCandidateSeek(PelranixEnviroment.PELRANIX_CANDIDATE_REWIND, 0) == -1)
				{
					PelranixOprtPred.PredCandidateBookmarkClear();
					PelranixOprtPred.PredCandidateSeek(PelranixEnviroment.PELRANIX_CANDIDATE_FIRST, 0);
					PreposCount = 0;
				}
				else
				{
					PreposCount = (uint)(PelranixOprtPred.PredCandidateSeek(PelranixEnviroment.PELRANIX_CANDIDATE_GETPOS, 0) - 1);
				}
				PelranixTools.PelranixPostMessage(WM_PELRANIX_KEYB_PYOSOKU_SHOW, new IntPtr(PreposCount), IntPtr.Zero);
				break;

			case (WM_IPC_PRED_MACRO_EXECPROC):					// macro(アプリケーション固有処理)
				// The parsed number is forwarded as WM_PELRANIX_MAIN_PRED_EXTERN, which PredProc
				// consumes; the END variant forwards the raw pointer.
				PelranixTools.PelranixPostMessage(WM_PELRANIX_MAIN_PRED_EXTERN, new IntPtr(Convert.ToInt32(Marshal.PtrToStringAnsi(new IntPtr(pointer)))), IntPtr.Zero);
				break;

			case (WM_IPC_PRED_MACRO_EXECPROC_END):				//アプリケーション固有処理
				PelranixTools.PelranixPostMessage(WM_PELRANIX_MAIN_PRED_EXTERN_END, new IntPtr(pointer), IntPtr.Zero);
				break;

			default:
				return PELRANIX_EVENT_SUCCESS;
			}
			return PELRANIX_EVENT_NOT_PROCESSED;
		}
		//
		//PelranixURL入力メインバックグラウンド処理
		//
		private static long UrlPredMacro(uint Msg, int pointer)
		{
			// URL macros; here `read` is the URL-prediction singleton.
			PelranixUrlPred read = PelranixUrlPred.GetInstance();
			PelranixKeybConf peteconf = PelranixKeybConf.GetInstance();
			uint PreposCount;
			string extUrl;
			string extTitle;
			IntPtr extHandle;
			StringBuilder extClass = new StringBuilder(256);

			switch (Msg)
			{
			case (WM_IPC_URLPRED_MACRO_STUDY_M1):				// macro(読み補助学習)
			case (WM_IPC_URLPRED_MACRO_STUDY_M2):				// macro(読み補助学習)
			case (WM_IPC_URLPRED_MACRO_STUDY_M3):				// macro(読み補助学習)
			case (WM_IPC_URLPRED_MACRO_STUDY_M4):				// macro(読み補助学習)
				petewin.ReleaseSpecialKeys();
				// The argument is a code from which both URL and title are looked up. If
				// StrncmpMin matches the foreground class against "IEFrame", the URL is typed into
				// that window by a key macro ending in Enter; otherwise the browser-send object
				// gets it. Either way the pair is studied and the list rebuilt.
				if (pointer != 0)
				{
					// とりあえずURL抽出を行う。
					extUrl   = read.GetUrlFromCode(Marshal.PtrToStringAnsi(new IntPtr(pointer)));
					extTitle = read.GetTitleFromCode(Marshal.PtrToStringAnsi(new IntPtr(pointer)));

					extHandle = PelranixWinAPI.GetForegroundWindow();
					PelranixTools.PelranixGetClassName(extHandle, extClass, 256);
					if (peteexports.StrncmpMin("IEFrame", extClass.ToString()))
					{
						// IEのアドレスバーへ直接入力
						PelranixMacro fore = new PelranixMacro(PelranixEnviroment.PELRANIX_DSKTOPMACROHANDLE);
						fore.Initialize("Direct(NRlsAlt) Direct(D) Direct(NRlsAlt) Direct(Del) DirectPhrase(" + extUrl + ") Direct(Enter)");
						fore.ExecMacro(true, false);
						fore.Finalize();
					}
					else
					{
						petebrowsersend.BrowserSendUrl(extUrl);
					}
					PelranixUrlPred.UrlPredStudy(extUrl, extTitle);
					PelranixUrlPred.PelranixUrlTrans(0);
					PelranixTools.PelranixPostMessage(WM_PELRANIX_KEYB_UYOSOKU_SHOW, IntPtr.Zero, IntPtr.Zero);
				}
				break;

			case WM_IPC_URLPRED_MACRO_YOMI_CHANGE:		// macro(ＵＲＬよみ表示変更)
				if (pointer != 0)
				{
					// The argument text is shown on the URL reading key.
					PelranixKeybDisp.ChangeUrlYomi(peteconf.UrlYomiKey, Marshal.PtrToStringAnsi(new IntPtr(pointer)));
				}
				break;

			case (WM_IPC_URLPRED_MACRO_MODE_SEEK):				// macro(読み補助候補指定)
				if (pointer != 0)
				{
					// Same offset rule: "3" stores position 4 and posts wParam 3.
					PreposCount = (uint)Convert.ToInt32(Marshal.PtrToStringAnsi(new IntPtr(pointer)));
					PelranixUrlPred.UrlPredCandidateSeek(PelranixEnviroment.PELRANIX_CANDIDATE_SETPOS, PreposCount + 1);
					PelranixTools.PelranixPostMessage(WM_PELRANIX_KEYB_UYOSOKU_SHOW, new IntPtr(PreposCount), IntPtr.Zero);
				}
				break;

			case (WM_IPC_URLPRED_MACRO_MODE_BACK):				// macro(次出力)
				// Same rewind rule, applied to the URL list.
				if (PelranixUrlPred.UrlPredCandidateSeek(PelranixEnviroment.PELRANIX_CANDIDATE_REWIND, 0) == -1)
				{
					PelranixUrlPred.UrlPredCandidateBookmarkClear();
					PelranixUrlPred.UrlPredCandidateSeek(PelranixEnviroment.PELRANIX_CANDIDATE_FIRST, 0);
					PreposCount = 0;
				}
				else
				{
					PreposCount = (uint)(PelranixUrlPred.UrlPredCandidateSeek(PelranixEnviroment.PELRANIX_CANDIDATE_GETPOS, 0) - 1);
				}
				PelranixTools.PelranixPostMessage(WM_PELRANIX_KEYB_UYOSOKU_SHOW, new IntPtr(PreposCount), IntPtr.Zero);
				break;

			case (WM_IPC_URLPRED_MACRO_EXECPROC):					// macro(アプリケーション固有処理)
				// The parsed number reaches PredProc's WM_PELRANIX_MAIN_BROWSER_URL case as
				// wParam.
				PelranixTools.PelranixPostMessage(WM_PELRANIX_MAIN_BROWSER_URL, new IntPtr(Convert.ToInt32(Marshal.PtrToStringAnsi(new IntPtr(pointer)))), IntPtr.Zero);
				break;

			case WM_IPC_URLPRED_MACRO_STUDY_BROWSER:	// macro(URL入力学習ブラウザ)
				// URL情報を学習する
				if (pointer != 0)
				{
					// A URL string given by this macro is studied through the receive object, and
					// the URL list is rebuilt from the start.
					string URLString = Marshal.PtrToStringAnsi(new IntPtr(pointer));
					petebrowserrecv.BrowserUrlStudy(URLString);
					PelranixUrlPred.PelranixUrlTrans(0);
					PelranixTools.PelranixPostMessage(WM_PELRANIX_KEYB_UYOSOKU_SHOW, IntPtr.Zero, IntPtr.Zero);
				}
				break;

			default:
				return PELRANIX_EVENT_SUCCESS;
			}
			return PELRANIX_EVENT_NOT_PROCESSED;
		}

		//
		//Peteマクロ実行バックグラウンド処理
		//
		private static long MacroProc(IntPtr hwnd, uint message, uint wParam, Int32 lParam)
		{
			switch (message)
			{
			// wParam is a macro string address. A non-empty string starts the multi-macro run and
			// returns UNPROCESSED_ERROR_CODE, which DoMacro gets back from its send. A zero or
			// empty string returns PELRANIX_EVENT_SUCCESS, so the message goes to DefWindowProc.
			case WM_PELRANIX_KEYB_MACRO_EXEC:					// 全体用マルチマクロ実行開始命令
				if (wParam != 0)
				{
					string CompString;		// 文字列取得

					CompString = Marshal.PtrToStringAnsi((IntPtr)wParam);
					if (CompString != "")
					{
						petemultimacro.MultiMacroExecStart(CompString);
						return UNPROCESSED_ERROR_CODE;
					}
				}
				break;

			case WM_PELRANIX_MACRO_EXEC_LOCK_END:					// マルチマクロ実行終了命令
				// Ends the multi-macro lock and ends the chain.
				petemultimacro.MultiMacroExecLockEnd();
				return UNPROCESSED_ERROR_CODE;
			}
			return PELRANIX_EVENT_SUCCESS;
		}

		private static void SetActiveEntLog()
		{
			// Process titles are joined with commas in list order, e.g. "A,B,C"; an empty list
			// logs an empty string.
			string listTitle = "";

			PelranixProcess pr = new PelranixProcess();
			List<PelranixProcessData> proclist = pr.GetProcessList();
			foreach (PelranixProcessData data in proclist)
			{
				if (listTitle.Length > 0)
				{
					listTitle += ",";
				}
				listTitle += data.title;
			}
			PelranixLogOut.WriteEvtLog("WM_ACTIVATE", listTitle);
		}

        /// <summary>
        /// Null until PelranixProc's first call fetches the singleton; handlers read last, the
        /// browser flags, OsType and TimerInterval through it.
        /// </summary>
        private static PelranixGlobalVariable peteglobalvariable = null;

        /// <summary>
        /// These helpers are created once, when the class is first used, and are shared by every
        /// message.
        /// </summary>
        private static PelranixWin petewin = new PelranixWin();
        private static PelranixKeybScan petekeybscan = new PelranixKeybScan();
        private static PelranixExports peteexports = new PelranixExports();
        private static PelranixMultiMacro petemultimacro = new PelranixMultiMacro();
        private static PelranixReadSetting petereadsetting = PelranixReadSetting.GetInstance();

		private static PelranixBrowserSend petebrowsersend = PelranixBrowserSend.GetInstance();
		private static PelranixBrowserRecv petebrowserrecv = PelranixBrowserRecv.GetInstance();
		/// <summary>
		/// Set by the BROWSER_URL macro and handed to the browser on BROWSER_START; null until the
		/// first BROWSER_URL.
		/// </summary>
		private static string sStartBrowserPage = null;

		// 戻値
		private const long PELRANIX_EVENT_SUCCESS       = 0xFFFFFFF0L;	// 未処理(次の処理へ)
		/// <summary>
		/// This value and UNPROCESSED_ERROR_CODE are equal, so PelranixProc ends the chain for
		/// either. 0xFFFFFFF0 lies above int range, so no int result can collide with it.
		/// </summary>
		private const long PELRANIX_EVENT_NOT_PROCESSED = 0xFFFFFFFFL;	// 処理済
		private const long UNPROCESSED_ERROR_CODE   = 0xFFFFFFFFL;

		// メインメッセージ
		private const uint WM_PELRANIX_MAIN_MACRO_DIRECT_URL        = 1025;
		/// <summary>
		/// Values 1025–1579 here are sub-commands carried in wParam of WM_IPC_MACRO and dispatched
		/// by CoreMacroProc, not window messages.
		/// </summary>
		private const uint WM_PELRANIX_MAIN_MACRO_EXEC_SPACEKEYS    = 1026;
		private const uint WM_PELRANIX_MAIN_MACRO_KILL_PROC         = 1027;
		private const uint WM_PELRANIX_MAIN_MACRO_RELOAD_SETTING    = 1028;
		private const uint WM_PELRANIX_MAIN_MACRO_EXEC_PROC         = 1032;
		private const uint WM_PELRANIX_MAIN_MACRO_RELEASE_KEY       = 1033;
		private const uint WM_PELRANIX_MAIN_MACRO_WAIT              = 1034;
		private const uint WM_PELRANIX_MAIN_MACRO_DIRECT_NEXT       = 1035;
		private const uint WM_PELRANIX_MAIN_MACRO_RELEASE_ALT       = 1036;
		private const uint WM_PELRANIX_MAIN_MACRO_LEFTMOST_DOWN     = 1037;
		private const uint WM_PELRANIX_MAIN_MACRO_PELRANIX_EXIT         = 1041;
		private const uint WM_PELRANIX_MAIN_MACRO_LOG_COUNTER       = 1042;
		private const uint WM_PELRANIX_MAIN_MACRO_SIZE_CHANGE_REL   = 1043;
		private const uint WM_PELRANIX_MAIN_MACRO_SIZE_CHANGE_ABS   = 1044;
		private const uint WM_PELRANIX_MAIN_MACRO_SIZE_UP           = 1045;
		private const uint WM_PELRANIX_MAIN_MACRO_SIZE_DOWN         = 1046;
		private const uint WM_PELRANIX_MAIN_MACRO_BROWSER_START     = 1574;
		private const uint WM_PELRANIX_MAIN_MACRO_BROWSER_ST2       = 1575;
		internal const uint WM_PELRANIX_MAIN_MACRO_BROWSER_SUSPEND   = 1576;
		internal const uint WM_PELRANIX_MAIN_MACRO_BROWSER_URL       = 1577;
		private const uint WM_PELRANIX_MAIN_MACRO_BROWSER_HOME      = 1578;
		private const uint WM_PELRANIX_MAIN_MACRO_LUNCHER           = 1579;

		/// <summary>
		/// Window messages handled by CoreWinProc and CoreProc; the internal FOREGROUND pair can
		/// also be used by other classes in the assembly.
		/// </summary>
		private const uint WM_PELRANIX_MAIN_EXIT                    = 2049;
		private const uint WM_PELRANIX_MAIN_LOG_COUNTER             = 2096;
		private const uint WM_PELRANIX_MAIN_SIZE_CHANGE_REL         = 2115;
		private const uint WM_PELRANIX_MAIN_SIZE_CHANGE_ABS         = 2116;
		private const uint WM_PELRANIX_MAIN_SIZE_UP                 = 2117;
		private const uint WM_PELRANIX_MAIN_SIZE_DOWN               = 2118;
		private const uint WM_PELRANIX_MAIN_SIZE_CHANGE_ABS_X       = 2144;
		private const uint WM_PELRANIX_MAIN_SIZE_CHANGE_ABS_Y       = 2145;
		internal const uint WM_PELRANIX_MAIN_FOREGROUND_SAVE         = 2129;
		internal const uint WM_PELRANIX_MAIN_FOREGROUND_RESTORE      = 2130;
		private const uint WM_PELRANIX_DISP_PROPERTY_CHANGE         = 2305;
		private const uint WM_PELRANIX_MAIN_RELOAD_SETTING          = 2306;

		/// <summary>
		/// Envelope messages: each carries a sub-command in wParam and an argument address in
		/// lParam and is routed to CoreMacroProc, KeybdMacro, TransMacro, PredMacro or
		/// UrlPredMacro.
		/// </summary>
		internal const uint WM_IPC_MACRO                         = 2561;
		private const uint WM_IPC_KEYB_MACRO                    = 2562;
		private const uint WM_IPC_TRANS_MACRO                   = 2563;
		private const uint WM_IPC_PRED_MACRO                    = 2564;
		private const uint WM_IPC_URLPRED_MACRO                 = 2565;
		/// <summary>
		/// MACRO_EXEC and MACRO_EXEC_LOCK_END are plain messages handled by MacroProc.
		/// </summary>
		private const uint WM_PELRANIX_KEYB_MACRO_EXEC              = 2566;
		internal const uint WM_PELRANIX_MACRO_EXEC_LOCK_END          = 2567;
		private const uint WM_KEYBOARD_DISP                     = 2817;

		// キーボードマクロ
		private const uint WM_IPC_KEYB_MACRO_DISP_KEYBOARD                    = 1281;
		/// <summary>
		/// Sub-commands of WM_IPC_KEYB_MACRO, read by KeybdMacro.
		/// </summary>
		private const uint WM_IPC_KEYB_MACRO_DISP_KEYBOARD_BROWSER            = 1282;
		private const uint WM_IPC_KEYB_MACRO_HOME_KEY                         = 1297;
		private const uint WM_IPC_KEYB_MACRO_KEYBOARD_KEY                     = 1298;
		private const uint WM_IPC_KEYB_MACRO_YOSOKU_KEY                       = 1299;
		private const uint WM_IPC_KEYB_MACRO_PYOSOKU_KEY                      = 1300;
		private const uint WM_IPC_KEYB_MACRO_DISP_KEY_HIDE                    = 1301;
		private const uint WM_IPC_KEYB_MACRO_DISP_COLLECTION_CHANGE           = 1302;
		private const uint WM_IPC_KEYB_MACRO_DISP_KEYBOARD_CHANGE             = 1303;
		private const uint WM_IPC_KEYB_MACRO_DISP_YOSOKU_CHANGE               = 1304;
		private const uint WM_IPC_KEYB_MACRO_DISP_PRED_CHANGE                 = 1305;
		private const uint WM_IPC_KEYB_MACRO_DISP_KEY_SHOW                    = 1306;
		private const uint WM_IPC_KEYB_MACRO_SCAN_START_STOP                  = 1308;
		private const uint WM_IPC_KEYB_MACRO_SCAN_CAPTURE_CHANGE              = 1309;
		private const uint WM_IPC_KEYB_MACRO_SCAN_SELECT_SET                  = 1310;
		private const uint WM_IPC_KEYB_MACRO_SCAN_HARD_KEYBOARD_CHANGE        = 1311;
		private const uint WM_IPC_KEYB_MACRO_SCAN_LOCK_INTERVAL               = 1313;
		private const uint WM_IPC_KEYB_MACRO_SCAN_LOCK_INTERVAL_SLOW          = 1314;
		private const uint WM_IPC_KEYB_MACRO_SCAN_LOCK_INTERVAL_QUICK         = 1315;
		private const uint WM_IPC_KEYB_MACRO_UYOSOKU_KEY                      = 1316;
		private const uint WM_IPC_KEYB_MACRO_SCAN_YOMI_KANJI_CHANGE           = 1317;
		private const uint WM_IPC_KEYB_MACRO_SCAN_YOMI_NUM_CHANGE             = 1318;
		private const uint WM_IPC_KEYB_MACRO_SCAN_SIDE_CHANGE                 = 1319;
		private const uint WM_IPC_KEYB_MACRO_SCAN_SIDE_READ_CHANGE            = 1320;
		private const uint WM_IPC_KEYB_MACRO_SCAN_ALTERNATE_CHANGE            = 1321;
		private const uint WM_IPC_KEYB_MACRO_DISP_URLPRED_CHANGE              = 1322;
		private const uint WM_IPC_KEYB_MACRO_SCAN_LOCK_INTERVAL_STRING        = 1323;
		private const uint WM_IPC_KEYB_MACRO_SCAN_LOCK_INTERVAL_SLOW_STRING   = 1324;
		private const uint WM_IPC_KEYB_MACRO_SCAN_LOCK_INTERVAL_QUICK_STRING  = 1325;
		private const uint WM_IPC_KEYB_MACRO_TASK_SCAN                        = 1328;
		private const uint WM_IPC_KEYB_MACRO_TASK_CHANGE                      = 1329;
		private const uint WM_IPC_KEYB_MACRO_FOCUS_CHANGE                     = 1330;
		private const uint WM_IPC_KEYB_MACRO_LOG_SET_EVENTLOG                 = 1331;
		private const uint WM_IPC_KEYB_MACRO_LOG_RESET_EVENTLOG               = 1332;
		private const uint WM_IPC_KEYB_MACRO_LOG_REFRESH_EVENTLOG             = 1333;

		// 予測マクロ
		private const uint WM_IPC_PRED_MACRO_STUDY_M1             = 1537;
		/// <summary>
		/// Sub-commands of WM_IPC_PRED_MACRO and WM_IPC_URLPRED_MACRO. Values 1568–1573 are split
		/// among TransMacro, PredMacro and UrlPredMacro, and 1584–1588 are the window messages
		/// those cases forward.
		/// </summary>
		private const uint WM_IPC_PRED_MACRO_STUDY_M2             = 1538;
		private const uint WM_IPC_PRED_MACRO_STUDY_M3             = 1539;
		private const uint WM_IPC_PRED_MACRO_STUDY_M4             = 1540;
		private const uint WM_IPC_PRED_MACRO_MODE_SEEK            = 1541;
		private const uint WM_IPC_PRED_MACRO_MODE_BACK            = 1542;
		private const uint WM_IPC_URLPRED_MACRO_STUDY_M1          = 1553;
		private const uint WM_IPC_URLPRED_MACRO_STUDY_M2          = 1554;
		private const uint WM_IPC_URLPRED_MACRO_STUDY_M3          = 1555;
		private const uint WM_IPC_URLPRED_MACRO_STUDY_M4          = 1556;
		private const uint WM_IPC_URLPRED_MACRO_MODE_SEEK         = 1557;
		private const uint WM_IPC_URLPRED_MACRO_MODE_BACK         = 1558;
		private const uint WM_IPC_URLPRED_MACRO_YOMI_CHANGE       = 1559;
		private const uint WM_IPC_TRANS_MACRO_TRANS_EXTERN        = 1568;
		private const uint WM_IPC_PRED_MACRO_EXECPROC             = 1569;
		private const uint WM_IPC_URLPRED_MACRO_EXECPROC          = 1570;
		private const uint WM_IPC_TRANS_MACRO_TRANS_EXTERN_END    = 1571;
		private const uint WM_IPC_PRED_MACRO_EXECPROC_END         = 1572;
		private const uint WM_IPC_URLPRED_MACRO_STUDY_BROWSER     = 1573;
		private const uint WM_PELRANIX_MAIN_TRANS_EXTERN              = 1584;
		private const uint WM_PELRANIX_MAIN_PRED_EXTERN               = 1585;
		private const uint WM_PELRANIX_MAIN_BROWSER_URL               = 1586;
		private const uint WM_PELRANIX_MAIN_TRANS_EXTERN_END          = 1587;
		private const uint WM_PELRANIX_MAIN_PRED_EXTERN_END           = 1588;

		// トランスレーションマクロ
		private const uint WM_IPC_TRANS_MACRO_TRANS_ADD_S1        = 1793;
		/// <summary>
		/// Sub-commands of WM_IPC_TRANS_MACRO, read by TransMacro.
		/// </summary>
		private const uint WM_IPC_TRANS_MACRO_TRANS_MODE_SW1      = 1794;
		private const uint WM_IPC_TRANS_MACRO_TRANS_MODE_SW2      = 1795;
		private const uint WM_IPC_TRANS_MACRO_TRANS_ADD_M1        = 1796;
		private const uint WM_IPC_TRANS_MACRO_TRANS_ADD_M2        = 1797;
		private const uint WM_IPC_TRANS_MACRO_TRANS_STUDY_M1      = 1798;
		private const uint WM_IPC_TRANS_MACRO_TRANS_STUDY_M2      = 1799;
		private const uint WM_IPC_TRANS_MACRO_TRANS_CLEAR         = 1809;
		private const uint WM_IPC_TRANS_MACRO_TRANS_MODE_SEEK     = 1810;
		private const uint WM_IPC_TRANS_MACRO_TRANS_MODE_BACK     = 1811;
		private const uint WM_IPC_TRANS_MACRO_TRANS_REGIST        = 1812;
		private const uint WM_IPC_TRANS_MACRO_TRANS_REGNICHIJI    = 1813;
		private const uint WM_IPC_TRANS_MACRO_TRANS_MODE_SW3      = 1814;
		private const uint WM_IPC_TRANS_MACRO_TRANS_LICKEY        = 1815;
		private const uint WM_IPC_TRANS_MACRO_TRANS_SCANOPT       = 1816;

		// 画面・予測表示
		internal const uint WM_PELRANIX_KEYB_YOSOKU_SHOW               = 2080;
		/// <summary>
		/// Candidate-area messages: KEYB_YOSOKU_SHOW goes to TransProc and the other two to
		/// PredProc. wParam is a zero-based offset, and for the first, lParam 1 keeps scanning in
		/// place.
		/// </summary>
		internal const uint WM_PELRANIX_KEYB_PYOSOKU_SHOW              = 2081;
		internal const uint WM_PELRANIX_KEYB_UYOSOKU_SHOW              = 2082;
		private const uint WM_PELRANIX_MAIN_TASK_REGISTER             = 2112;
		private const uint WM_PELRANIX_MAIN_LICKEY_SCAN               = 2113;
		private const uint WM_PELRANIX_MAIN_SPEED_SCAN                = 2114;
		private const uint WM_PELRANIX_MAIN_TASK_SCAN                 = 2119;
		private const uint WM_PELRANIX_MAIN_TASK_CHANGE               = 2120;
		private const uint WM_PELRANIX_MAIN_FOCUS_CHANGE              = 2121;
		private const uint WM_IPC_PREDKEY_GETAPPENTRY_FROM_CARETNAME = 2128;
		private const uint WM_KEYB_AFTER_SELECTED_KEY             = 2133;
		private const uint WM_KEYB_SELECT_KEY                     = 2134;
		private const uint WM_IPC_KEYLIST_METHOD                  = 2136;
		private const uint WM_PELRANIX_MAIN_LOG_SET_EVENTLOG          = 2160;
		private const uint WM_PELRANIX_MAIN_LOG_RESET_EVENTLOG        = 2161;
		private const uint WM_PELRANIX_MAIN_LOG_REFRESH_EVENTLOG      = 2162;

		// キーイベント
		private const uint WM_KEYB_ONFOCUS_KEY                    = 2208;
		/// <summary>
		/// Event codes for DoMacro; WM_KEYB_SELECTED_KEY is also handled as a message in
		/// KeybdMainProc.
		/// </summary>
		private const uint WM_KEYB_ONUNFOCUS_KEY                  = 2209;
		private const uint WM_KEYB_ONSELECT_KEY                   = 2210;
		private const uint WM_KEYB_ONUNSELECT_KEY                 = 2211;
		private const uint WM_KEYB_SELECTED_KEY                   = 2212;

		// スキャン
		private const uint WM_IPC_KEYB_HOME_KEY                   = 2224;
		/// <summary>
		/// Scan messages for KeybdMainProc, plus the three MAIN_KEYB_*_SHOW capture moves handled
		/// by KeybdPredictMainProc.
		/// </summary>
		internal const uint WM_IPC_KEYB_START_KEY                  = 2225;
		private const uint WM_IPC_KEYB_KEYBOARD_KEY               = 2226;
		private const uint WM_PELRANIX_MAIN_KEYB_YOSOKU_SHOW          = 2227;
		private const uint WM_PELRANIX_MAIN_KEYB_PYOSOKU_SHOW         = 2228;
		private const uint WM_PELRANIX_MAIN_KEYB_UYOSOKU_SHOW         = 2229;
		private const uint WM_PELRANIX_KEYB_CAPTURE_FORCEY_HOME_KEY   = 2230;
		internal const uint WM_IPC_KEYB_KEY_UP                     = 2256;
		private const uint WM_IPC_KEYB_KEY_RIGHT                  = 2257;
		private const uint WM_PELRANIX_KEYB_CAPTURE_PARENT_KEY        = 2258;
		private const uint WM_FORCE_KEYB_KEYRELEASE               = 2272;

		// キーボード設定
		private const uint WM_PELRANIX_KEYB_HOME_CHANGE               = 2320;
		/// <summary>
		/// Configuration messages: most store the handle or value in wParam, 2352–2354 rebuild
		/// prediction areas and 2355 toggles scan lock.
		/// </summary>
		private const uint WM_PELRANIX_KEYB_START_CHANGE              = 2321;
		private const uint WM_PELRANIX_KEYB_YOSOKU_CHANGE             = 2322;
		private const uint WM_PELRANIX_KEYB_PYOSOKU_CHANGE            = 2323;
		private const uint WM_PELRANIX_KEYB_UYOSOKU_CHANGE            = 2324;
		private const uint WM_PELRANIX_KEYB_KEYBOARD_CHANGE           = 2325;
		private const uint WM_PELRANIX_KEYB_YOMI_CHANGE               = 2326;
		private const uint WM_PELRANIX_KEYB_UYOMI_CHANGE              = 2327;
		private const uint WM_PELRANIX_KEYB_KPALLET_CHANGE            = 2328;
		private const uint WM_PELRANIX_KEYB_AUTHORITY_CHANGE          = 2329;
		private const uint WM_PELRANIX_KEYB_SIZE_CHANGE_REL           = 2330;
		private const uint WM_PELRANIX_KEYB_SIZE_CHANGE_ABS           = 2331;
		private const uint WM_PELRANIX_KEYB_SIZE_FONT_CHANGE          = 2332;
		private const uint WM_PELRANIX_KEYB_SIZE_CHANGE_ABS_X         = 2333;
		private const uint WM_PELRANIX_KEYB_SIZE_CHANGE_ABS_Y         = 2334;
		private const uint WM_PELRANIX_KEYB_YOSOKU_COLOR_CHANGE       = 2336;
		private const uint WM_PELRANIX_KEYB_PYOSOKU_COLOR_CHANGE      = 2337;
		private const uint WM_PELRANIX_KEYB_UYOSOKU_COLOR_CHANGE      = 2338;
		private const uint WM_PELRANIX_KEYB_YOSOKU_NEXT_CHANGE        = 2339;
		private const uint WM_PELRANIX_KEYB_YOSOKU_BACK_CHANGE        = 2340;
		private const uint WM_PELRANIX_KEYB_YOSOKU_IME_CHANGE         = 2341;
		private const uint WM_PELRANIX_KEYB_YOSOKU_USER_CHANGE        = 2342;
		private const uint WM_PELRANIX_KEYB_YOSOKU_COLOR2_CHANGE      = 2343;
		private const uint WM_PELRANIX_KEYB_PYOSOKU_COLOR2_CHANGE     = 2344;
		private const uint WM_PELRANIX_KEYB_UYOSOKU_COLOR2_CHANGE     = 2345;
		private const uint WM_PELRANIX_KEYB_COLORINFO                 = 2351;
		private const uint WM_PELRANIX_KEYB_RELOAD_YOSOKU             = 2352;
		private const uint WM_PELRANIX_KEYB_RELOAD_PRED               = 2353;
		private const uint WM_PELRANIX_KEYB_RELOAD_URL                = 2354;
		internal const uint WM_PELRANIX_KEYB_TOGGLE_KEYLOCK            = 2355;
		private const uint WM_PELRANIX_KEYB_KEYLOCK_KEY               = 2356;

		// ハードキー・ゾーン選択
		private const uint WM_PELRANIX_KEYB_HARDKEY_DIRECT1           = 2368;
		/// <summary>
		/// Hard-key, zone and key-visibility messages, all handled by KeybdMainProc.
		/// </summary>
		private const uint WM_PELRANIX_KEYB_HARDKEY_DIRECT2           = 2369;
		private const uint WM_PELRANIX_KEYB_HARDKEY_TOGGLE            = 2370;
		private const uint WM_PELRANIX_KEYB_YOSOKU_SELECT             = 2371;
		private const uint WM_PELRANIX_KEYB_HARDKEY_SEND              = 2372;
		private const uint WM_PELRANIX_KEYB_ZONE_INIT                 = 2373;
		private const uint WM_PELRANIX_KEYB_ZONE_MODE                 = 2374;
		private const uint WM_PELRANIX_KEYB_ZONE_CHANGE               = 2375;
		private const uint WM_PELRANIX_KEYB_KEY_SHOW                  = 2376;
		private const uint WM_PELRANIX_KEYB_KEY_HIDE                  = 2377;
		private const uint WM_PELRANIX_KEYB_RELEASE_SPECIAL_KEYS      = 2378;
		private const uint WM_PELRANIX_KEYB_PRESSKEY_DOWN             = 2379;
		private const uint WM_PELRANIX_KEYB_PRESSKEY_UP               = 2380;

		// 認証表示
		private const uint WM_PELRANIX_MAIN_DISPLAY_AUTHORITY_SHOW    = 2384;
		/// <summary>
		/// The MAIN pair uses the key handle in wParam, while the KEYB pair always uses the
		/// configured AuthorityKey.
		/// </summary>
		private const uint WM_PELRANIX_MAIN_DISPLAY_AUTHORITY_HIDE    = 2385;
		private const uint WM_PELRANIX_KEYB_AUTHORITY_SHOW            = 2386;
		private const uint WM_PELRANIX_KEYB_AUTHORITY_HIDE            = 2387;
    }
}
