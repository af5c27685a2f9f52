/*
 * Starts and stops the program as one sequence. Initialize refuses to run when a visible, unowned
 * top-level window with the application's window or class name as its title already exists.
 * PelranixCreate then gets each component singleton in a fixed order and stops at the first
 * failure with a message box, after which PelranixDllFInish finalizes whatever was reached.
 * Finalize undoes the start: it kills the timer, toggles the hard-keyboard modes back, releases
 * held keys, finalizes the components and runs the configured quit actions.
 */
using System;
using System.Text;
using System.Windows.Forms;
using Pelranix.CapsuleDll.Lowlevel;
using Pelranix.Data;
using Pelranix.CapsuleDll.Predication;
using Pelranix.CapsuleDll.Display;
using Pelranix.Function;

namespace Pelranix.Main
{
	/// <summary>
	/// Pelranix(Ver2.0)
	///		PelranixNChX
	/// </summary> 
	class Pelranix
	{
		/// <summary>
		///	GetNextWindowで所有者ウィンドウを取得する指定
		/// </summary>
		private const uint GW_OWNER = 4;

		//----------------------------------
		// Mo[oq[g`
		//----------------------------------
		private PelranixGlobalVariable peteglobalvariable;
		private PelranixReadSetting petereadsetting;
		private PelranixLogOut petelogout;
		private PelranixKeybConf petekeybconf;
		private PelranixKeybDisp petekeybdisp;
		private PelranixHardKeyb petehardkeyb;
		private PelranixBrowserSend petebrowsersend;
		private PelranixBrowserRecv petebrowserrecv;
		private PelranixWordPred petewordpred;
		private PelranixOprtPred peteoprtpred;
		private PelranixUrlPred peteurlpred;

		private PelranixWin petewin;
		private PelranixExports peteexports;

		/// <summary>
		/// Kept in fields because both are handed to native code as window procedures through
		/// KeybDispInit; a delegate that only native code refers to can be reclaimed by the garbage
		/// collector.
		/// </summary>
		private CallBackWinProc delegatePelranixProc = new CallBackWinProc(PelranixMainEvent.PelranixProc);
		private CallBackWinProc delegateKeybdKeyProc = new CallBackWinProc(PelranixKeyEvent.KeybdKeyProc);

		public Pelranix() {
		}

		/// <summary>
		///	PeteɊւ鏉
		/// </summary>
		///	@return	_[́Atrue Btalse
		public bool Initialize(string classname) {
			// Checked before anything is acquired, so a second instance returns without setting up
			// shared memory, hooks or timers.
			if (PelranixCheckExsit()) {
				MessageBox.Show("Peteは既に起動しています。", "Pelranix Error");
				return false;
			}

			// Petȅ状
			if (!PelranixCreate()) {
				// Each component is null-checked there, so only those PelranixCreate reached are
				// finalized; settings are finalized separately because PelranixDllFInish does not
				// touch them.
				PelranixDllFInish();
				if (petereadsetting != null) petereadsetting.Finalize();
				return false;
			}

			peteglobalvariable.PelranixMainDialogClassName = classname;
			return true;
		}


		private bool PelranixCheckExsit() {
			IntPtr hwnd;
			IntPtr prev;
			StringBuilder buf = new StringBuilder(256);

			//e[ioI
			hwnd = PelranixWinAPI.FindWindowEx(IntPtr.Zero, IntPtr.Zero, IntPtr.Zero, IntPtr.Zero);
			// FindWindowEx with no parent and no child-after returns the first top-level window;
			// passing the previous handle as child-after yields the next one, and zero ends the
			// walk.
			while (hwnd != IntPtr.Zero) {
				//m
				if (PelranixWinAPI.GetNextWindow(hwnd, GW_OWNER) == IntPtr.Zero) {
					//Nɉw
					if (PelranixWinAPI.IsWindowVisible(hwnd)) {
						//^Cgo[L
						if (PelranixWinAPI.GetWindowTextLength(hwnd) > 0) {
							//EBhEnh
							PelranixTools.PelranixGetWindowText(hwnd, buf, buf.Capacity);
							// Only unowned, visible windows with a non-empty title get here; a
							// match against either the window name or the class name counts as a
							// running instance.
							string Classname = buf.ToString();
							if (PelranixEnviroment.PelranixWindowName == Classname || PelranixEnviroment.PelranixClassName == Classname) {
								return true;
							}
						}
					}
				}

				prev = hwnd;
				hwnd = PelranixWinAPI.FindWindowEx(IntPtr.Zero, prev, IntPtr.Zero, IntPtr.Zero);
			}
			return false;
		}


		//----------------------------------
		// YBԉHɂsv-->[
		//----------------------------------
		/// <summary>
		///	Ӂ̕޸ڇ͂ł͗p
		/// </summary>
		///	@param
		///	@return
		private bool PelranixCreate() {
			// function
			peteglobalvariable = PelranixGlobalVariable.GetInstance();

			// D.
			petereadsetting = PelranixReadSetting.GetInstance();
			// GoodReadSetting must be true before ReadSetting copies OS type, timer and mouse-move
			// values into the global variables.
			if (!petereadsetting.GoodReadSetting) {
				MessageBox.Show("設定ファイルの読込に失敗しました", "Pelranix Error");
				return false;
			}
			peteglobalvariable.ReadSetting();

			// mF
			petelogout = PelranixLogOut.GetInstance();
			// Peteɗݒt@CoeLXgi[

			petebrowsersend = PelranixBrowserSend.GetInstance();
			// Polling for commands starts as soon as the receiver is ready, before the keyboard,
			// dictionaries or main window exist.
			if (!petebrowsersend.Initialize()) {
				MessageBox.Show("共有メモリの設定に失敗しました", "Pelranix Error");
				return false;
			}
			petebrowserrecv = PelranixBrowserRecv.GetInstance();
			if (!petebrowserrecv.Initialize()) {
				MessageBox.Show("共有メモリの設定に失敗しました", "Pelranix Error");
				return false;
			}
			petebrowserrecv.PollingCmdStart();

			// LCĂݒ
			petekeybconf = PelranixKeybConf.GetInstance();
			if (!petekeybconf.GoodKeybConf) {
				MessageBox.Show("キーボードの設定に失敗しました", "Pelranix Error");
				return false;
			}

			// \[XmlgZpɔ
			if (!CoreInit()) {
				MessageBox.Show("システムの初期化に失敗しました", "Pelranix Error");
				return false;
			}

			peteexports = new PelranixExports();
			peteexports.LicenseCheck();

			petekeybdisp = PelranixKeybDisp.GetInstance();
			if (!PelranixKeybDisp.KeybDispInit(Program.hInstance, (IntPtr)0, "", 1, delegatePelranixProc, delegateKeybdKeyProc, PelranixEnviroment.PelranixClassName, PelranixEnviroment.PelranixWindowName,
											PelranixEnviroment.IDI_PELRANIX_MAIN)) {
				MessageBox.Show("Peteメインウィンドウ生成に失敗しました", "Pelranix Error");
				return false;
			}
			// The window handle is published through PelranixTools.PelranixWInd; the hard
			// keyboard, SetTimer and every PelranixPostMessage below use it, so they must come
			// after KeybDispInit.
			PelranixTools.PelranixWInd = petekeybdisp.PelranixHwnd;

			//}EXtbNɐݒ肷
			//  ŴApeteEBhEŃbZ[WIɎ悿APelranixMainŏl
			PelranixMouseHook.SetHookMouse(petekeybdisp.PelranixHwnd);

			petewordpred = PelranixWordPred.GetInstance();
			if (!petewordpred.TransInitFlag) {
				MessageBox.Show("辞書のオープンに失敗しました", "Pelranix Error");
				return false;
			}
			peteoprtpred = PelranixOprtPred.GetInstance();
			if (!peteoprtpred.PredInitFlag) {
				MessageBox.Show("操作辞書のオープンに失敗しました", "Pelranix Error");
				return false;
			}
			peteurlpred = PelranixUrlPred.GetInstance();
			if (!peteurlpred.UrlPredInitFlag) {
				MessageBox.Show("Url予測辞書のオープンに失敗しました", "Pelranix Error");
				return false;
			}

			//nI[h\EBhEƂӗꂻϐݒ肪PeteĂяoOɍsK
			petehardkeyb = PelranixHardKeyb.GetInstance();
			petehardkeyb.Initialize(PelranixTools.PelranixWInd);
			if (petehardkeyb.HardKeybInitFlag == false) {
				MessageBox.Show("ハードキーボードの設定に失敗しました", "Pelranix Error");
				return false;
			}
			// pnh[hɂē[֐t
			//	ݒegsނ߈ӏŌĂȂ̂ŁAKv
			//	(n񂾌āAꓞ\)
			if (petereadsetting.MultiSwitch || (petereadsetting.TimerFlag && petereadsetting.TimerInterval > 0)) {
				// Toggled when MultiSwitch is set, or when the timer is enabled with a positive
				// interval; TimerFlag true, TimerInterval 0 and MultiSwitch false skips it,
				// leaving TimerFlag as ReadSetting copied it. PelranixDestroy repeats this test to
				// toggle back.
				peteglobalvariable.TimerFlag = true;
				PelranixHardKeyb.HardKeybToggleMultiSwitch();
			}

			if (petereadsetting.HardKeyFlag) {
				PelranixHardKeyb.HardKeybToggleHardKey();
				peteexports.PelranixScanInfoControl();
			}
			// Timer id 1 fires every 100 ms; with no callback, WM_TIMER goes to the main window's
			// procedure. SetTimer returns 0 on failure, which the next check catches.
			peteglobalvariable.Timer = PelranixWinAPI.SetTimer(PelranixTools.PelranixWInd, 1, 100, (IntPtr)0);

			// Jn
			if (peteglobalvariable.Timer == 0) {
				MessageBox.Show("タイマーの設定に失敗しました", "Pelranix Error");
				return false;
			}

			//\EBhEpQڃEBhEɂ
			CoreResumeWindow();

			//PredAutoStudy
			//	\EBhEɂȂAւKv
			peteexports.PredAutoStudy("Event(Init)");

			//mOdC[OŃ[v^ȂǂNꂽƂɁAP񓯂WhEvV[W
			PelranixTools.PelranixPostMessage(2305, (IntPtr)0, (IntPtr)0);
			// Posted messages wait in the queue until the message loop runs, whereas the
			// translation calls between them run at once.
			PelranixOprtPred.PelranixOprtTrans(0);

			PelranixTools.PelranixPostMessage(PelranixMainEvent.WM_PELRANIX_KEYB_PYOSOKU_SHOW, (IntPtr)0, (IntPtr)0);
			PelranixUrlPred.PelranixUrlTrans(0);

			PelranixTools.PelranixPostMessage(PelranixMainEvent.WM_PELRANIX_KEYB_UYOSOKU_SHOW, (IntPtr)0, (IntPtr)0);
			PelranixTools.PelranixPostMessage(PelranixMainEvent.WM_IPC_KEYB_START_KEY, (IntPtr)0, (IntPtr)0);

			return true;
		}

		/// <summary>
		///	PeteɊւ鏉i_[jft
		/// </summary>
		///	@return	true
		public bool Finalize() {
			PelranixDestroy();
			return true;
		}

		/// <summary>
		///	Petȅ㏈ū
		/// </summary>
		///	@param
		///	@return
		private void PelranixDestroy() {
			// The timer is killed first so no WM_TIMER arrives while components are torn down.
			PelranixWinAPI.KillTimer(PelranixTools.PelranixWInd, peteglobalvariable.Timer);
			peteexports.PredAutoStudy("Event(Finish)");
			//^C}[Ooł
			PelranixMainEvent.PelranixMainEventFinish();

			//	ȂgnđȏꍇŁAIꍇFALSEɂȂĂ
			if (!petereadsetting.Equals(null)) {
				// Toggled again on the same condition as at start, which this undoes.
				if (petereadsetting.MultiSwitch || (petereadsetting.TimerFlag && petereadsetting.TimerInterval > 0)) {
					PelranixHardKeyb.HardKeybToggleMultiSwitch();
				}
				if (petereadsetting.HardKeyFlag) {
					PelranixHardKeyb.HardKeybToggleHardKey();
				}
			}

			AppchkFinish();

			// Mouse capture and held special and Alt keys are released before the components are
			// finalized.
			PelranixWinAPI.ReleaseCapture();

			// series
			petewin = new PelranixWin();
			petewin.ReleaseSpecialKeys();
			// AltL[̓̉Œlx
			petewin.ReleaseAltKeys();
			// OL[͂𖳂遄

			PelranixDllFInish();

			if (petereadsetting != null) {
				// A null or empty KillOnQuit or ProcessOnQuit skips its action; both are read
				// before the settings are finalized.
				if (petereadsetting.KillOnQuit != null &&
					petereadsetting.KillOnQuit.CompareTo("") != 0) {
					peteexports.KillProcess(petereadsetting.KillOnQuit, petereadsetting.KillProcessWait);
				}
				if (petereadsetting.ProcessOnQuit != null &&
					petereadsetting.ProcessOnQuit.CompareTo("") != 0) {
					peteexports.StartProcess(petereadsetting.ProcessOnQuit);
				}
				petereadsetting.Finalize();
			}

			// PelranixMemoryCheck returns null when it has nothing to report; any text is shown to
			// the user.
			string str = PelranixTools.PelranixMemoryCheck();
			if (str != null) {
				MessageBox.Show(str, "Pelranix DLL エラー");
			}

			// Two rounds of message pumping with 100 ms pauses let posted messages drain before
			// shutdown finishes.
			Application.DoEvents();

			System.Threading.Thread.Sleep(100);
			// ݒԒ~
			Application.DoEvents();
			// Ăѕ`
			System.Threading.Thread.Sleep(100);
		}

		/// <summary>
		///	PeteɊւ鏉Dll
		/// </summary>
		///	@param
		///	@return
		private void PelranixDllFInish() {
			// The mouse hook is reset unconditionally, even when PelranixCreate failed before
			// setting it.
			PelranixMouseHook.ResetHookMouse();

			if (petehardkeyb != null) petehardkeyb.Finalize();

			/* Dll@Ԉꗗ */
			if (peteurlpred != null) peteurlpred.Finalize();
			if (peteoprtpred != null) peteoprtpred.Finalize();
			if (petewordpred != null) petewordpred.Finalize();
			if (petekeybdisp != null) petekeybdisp.Finalize();
			if (petekeybconf != null) petekeybconf.Finalize();
			// The shared-memory endpoints are finalized between message pumps and 100 ms pauses,
			// send before receive, adding at least 400 ms when both exist.
			if (petebrowsersend != null) {
				Application.DoEvents();
				System.Threading.Thread.Sleep(100);
				petebrowsersend.Finalize();
				Application.DoEvents();
				System.Threading.Thread.Sleep(100);
			}
			if (petebrowserrecv != null) {
				Application.DoEvents();
				System.Threading.Thread.Sleep(100);
				petebrowserrecv.Finalize();
				Application.DoEvents();
				System.Threading.Thread.Sleep(100);
			}

			if (petelogout != null) petelogout.Finalize();
		}

		/// <summary>
		///	Initialize
		///		\[XmlgZp̣Ԉ
		/// </summary>
		///	@return	
		private bool CoreInit() {
			// Always returns true; it records the startup foreground window for CoreResumeWindow.
			peteglobalvariable.last = PelranixWinAPI.GetForegroundWindow();
			return true;
		}

		/// <summary>
		///	E߂BEBhE\
		/// </summary>
		///	@param 
		///	@return
		private bool CoreResumeWindow() {
			// Returns false without touching any window when no handle was recorded.
			if (peteglobalvariable.last != (IntPtr)0) {
				PelranixWinAPI.SetForegroundWindow(peteglobalvariable.last);
				PelranixWinAPI.BringWindowToTop(peteglobalvariable.last);
				return true;
			} else {
				return false;
			}
		}

		private void AppchkFinish() {
		}
	}
}
