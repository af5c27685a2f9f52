/*
 * Window procedure for the on-screen key windows. Mouse movement, capture changes and left-button
 * presses choose the captured key only when the timer scan is off or mouse-on-scan is set.
 * Button-down selects the key and button-up focuses the selection, each after bringing the window
 * in last to the foreground. Exceptions are logged and end the message loop.
 */
using System;
using Pelranix.Data;
using Pelranix.Function;
using Pelranix.CapsuleDll.Lowlevel;
using Pelranix.CapsuleDll.Display;

namespace Pelranix.Main
{
	/// <summary>
	///	PelranixKeyEvent.PelranixKeyEvent(Ver2.0)
	///		PelranixKeyboard p[
	/// </summary> 
	class PelranixKeyEvent
	{
		/// <summary>
		///	WM_MOUSEACTIVATE メッセージ
		/// </summary>
		private const uint WM_MOUSEACTIVATE = 0x0021;
		/// <summary>
		///	WM_CAPTURECHANGED メッセージ
		/// </summary>
		private const uint WM_CAPTURECHANGED = 0x0215;

		private static PelranixGlobalVariable peteglobalvariable;
		// YBԉHɂsv-->[
		private static PelranixReadSetting petereadsetting;
		//ndob`EBhEv[W
		//	PelranixKeyboard.cs̃[߂ peteglobalvariable, petereadsetting ͂ŕύX^
		public static Int64 KeybdKeyProc(IntPtr hwnd, uint message, uint wParam, Int32 lParam) {

			try {
				POINT pt = new POINT();
				RECT lpRect = new RECT();
				PAINTSTRUCT ps = new PAINTSTRUCT();
				// Both static fields are refreshed from their singletons on every message.
				peteglobalvariable = PelranixGlobalVariable.GetInstance();
				petereadsetting = PelranixReadSetting.GetInstance();
				PelranixKeybScan pelranixKeybScan = new PelranixKeybScan();

				switch (message) {
				// bZ[
				case WM_MOUSEACTIVATE:
					// Notifies the main window synchronously and returns 0 without default
					// activation handling.
					PelranixTools.PelranixSendMessage(PelranixMainEvent.WM_PELRANIX_MAIN_FOREGROUND_RESTORE, (IntPtr)0, (IntPtr)0);
					return 0;

				//	I::AʒuɐCȂ悤ɂ邽
				case PelranixGlobalMessage.WM_NCCREATE:
				case PelranixGlobalMessage.WM_CREATE:
					return PelranixWinAPI.DefWindowProc(hwnd, message, wParam, lParam);

				// wBhE
				case WM_CAPTURECHANGED:
					// lParam carries the window gaining capture; its key becomes the captured key.
					if (peteglobalvariable.TimerFlag ==false || petereadsetting.PelranixMouseOnScan == true) {
						pelranixKeybScan.KeybdCaptureChange(PelranixKeybDisp.GetKeyFromWindow((IntPtr)lParam));
					}
					break;

				// {^Ń}EXĂ
				case PelranixGlobalMessage.WM_NCMOUSEMOVE:
				case PelranixGlobalMessage.WM_MOUSEMOVE:
					if (peteglobalvariable.TimerFlag == false || petereadsetting.PelranixMouseOnScan == true) {
						// x is the low word and y the high word of lParam: 0x00320014 gives x =
						// 20, y = 50.
						pt.x = lParam & 0xffff;
						pt.y = (lParam >> 16) & 0xffff;
						pelranixKeybScan.KeybdCaptureChange(PelranixKeybDisp.GetKeyFromPt(hwnd, pt));
					}
					// The result of the synchronous foreground-save message becomes this message's
					// return value.
					return PelranixTools.PelranixSendMessage(PelranixMainEvent.WM_PELRANIX_MAIN_FOREGROUND_SAVE, (IntPtr)0, (IntPtr)0).ToInt32();

				// }EXl
				case PelranixGlobalMessage.WM_NCLBUTTONDOWN:
				case PelranixGlobalMessage.WM_LBUTTONDOWN:
					PelranixWinAPI.SetForegroundWindow(peteglobalvariable.last);
					//	̒{^EBhEɂȂ܂܁ALOÑ{^Ɏ𓖂Ă̂́Ai_E̕ۂߒlj
					if (peteglobalvariable.TimerFlag == false || petereadsetting.PelranixMouseOnScan == true) {
						pelranixKeybScan.KeybdCaptureChange(PelranixKeybDisp.GetMouseKey());
					}
					// Selection runs whether or not the captured key was changed just above.
					pelranixKeybScan.KeybdSelectKey();
					break;

				// }EXE
				case PelranixGlobalMessage.WM_NCLBUTTONUP:
				case PelranixGlobalMessage.WM_LBUTTONUP:
					PelranixWinAPI.SetForegroundWindow(peteglobalvariable.last);
					pelranixKeybScan.KeybdSelectedFocus();
					// After the selection is focused, this key window is made active again and
					// default processing is skipped.
					PelranixWinAPI.SetActiveWindow(hwnd);
					return 0;

				// Z[W{bNX
				case PelranixGlobalMessage.WM_ERASEBKGND:
					return 0;

				// `
				case PelranixGlobalMessage.WM_PAINT:
					// Drawing happens only when there is an update region; BeginPaint and EndPaint
					// bracket it so the region is validated.
					if (PelranixWinAPI.GetUpdateRect(hwnd, ref lpRect, false)) {
						PelranixWinAPI.BeginPaint(hwnd, ref ps);
						PelranixKeybDisp.DrawKey(PelranixKeybDisp.GetKeyFromWindow(hwnd));
						PelranixWinAPI.EndPaint(hwnd, ref ps);
					}
					return 0;

				default:
					return PelranixWinAPI.DefWindowProc(hwnd, message, wParam, lParam);
				}	// end switch
				return 0;
			} catch (Exception e) {
				// Message and stack trace are logged, then a quit message ends the loop while the
				// current message still gets default processing.
				PelranixLogOut.WriteLog("KeybdKeyProc - Exception", e.Message);
				PelranixLogOut.WriteLog("KeybdKeyProc - StackTrace", e.StackTrace);
				PelranixWinAPI.PostQuitMessage(0);
				return PelranixWinAPI.DefWindowProc(hwnd, message, wParam, lParam);
			}
		}
	}
}
