/*
 * Moves a scan focus over a tree of on-screen keys and presses keys, either when the user clicks
 * or on a timer. Every method reads and writes the state held in peteglobalvariable: focus,
 * LockKey, TimerCt, TimerInterval, TimerFlag, SameGroup and HaltKey. Moving the focus first clears
 * the old key's marks through PelranixKeybDisp and then marks the new key. KeybdTimerProc counts
 * ticks and posts KEYBOARD_AUTO_SCAN when the interval passes. While a key is locked, it instead
 * resends LockStr every CountLockInterval ticks. A press runs as KeybdSelectKey to mark,
 * KeybdSelectedFocus to press, then KeybdAfterSelectedKey to reset the counters and move focus
 * down to the pressed key's first visible child.
 */
using System;
using Pelranix.CapsuleDll.Lowlevel;
using Pelranix.CapsuleDll.Display;

namespace Pelranix.Function
{
	/// <summary>
	/// PelranixScan
	/// 
	/// Pelranix SubSystem Level : Function Level
	/// Summary description for PelranixKeybScan.
	/// </summary>
	class PelranixKeybScan
	{
		/// <summary>
		/// The first four fields come from GetInstance; petewin is the only one created here with
		/// new.
		/// </summary>
		PelranixKeybConf  petekeybconf = PelranixKeybConf.GetInstance();
		PelranixGlobalVariable peteglobalvariable = PelranixGlobalVariable.GetInstance();
		Data.PelranixReadSetting petereadsetting = Data.PelranixReadSetting.GetInstance ();
		PelranixHardKeyb petehardkeyb = PelranixHardKeyb.GetInstance ();
		PelranixWin petewin = new PelranixWin();

		public PelranixKeybScan ()
		{
		}
		//
		//キーのスキャンが変更された（マウスで操作された）場合の処理
		//
		public System.IntPtr KeybdCaptureChange (System.IntPtr present)
		{
			// Walks up the parent chain from the clicked key to the nearest active key; if no
			// ancestor is active, present ends at zero and zero becomes the focus.
			while (present != (System.IntPtr)0) {
				if (PelranixKeybConf.IsActivePetekey(present)) {
					break;
				}
				present = PelranixKeybConf.GetParentKey (present);
			}
			
			// The old key's marks are cleared only when the focus really changes, so recapturing
			// the same key keeps its selected state.
			if (peteglobalvariable.focus != present) {
				PelranixKeybDisp.KeybdSetStateUnfocus(peteglobalvariable.focus);

				PelranixKeybDisp.KeybdSetStateUnselect(peteglobalvariable.focus);
			}

			peteglobalvariable.focus = present;

			// Moving away from a locked key only posts a scan-timer reset and a lock reset;
			// LockKey itself is not cleared here.
			if (peteglobalvariable.LockKey != System.IntPtr.Zero) {
				if (peteglobalvariable.LockKey != peteglobalvariable.focus) {
					PelranixTools.PelranixPostMessage((int)PelranixKeybCmd.KEYBOARD_RESET_SCANTIMER, System.IntPtr.Zero, System.IntPtr.Zero);

					PelranixTools.PelranixPostMessage((int)PelranixKeybCmd.KEYBOARD_LOCK_RESET, System.IntPtr.Zero, System.IntPtr.Zero);
				}
			}

			PelranixKeybDisp.KeybdSetStateFocus(peteglobalvariable.focus);
			
			return peteglobalvariable.focus;
		}

		//
		// デフォルトスキャン方向を次に進める
		//
		public System.IntPtr KeybdSetNextScanPosition ()
		{
			// A locked key pins the focus, so no scan step happens.
			if (peteglobalvariable.LockKey != System.IntPtr.Zero) {
				peteglobalvariable.focus = peteglobalvariable.LockKey;
			} else if (peteglobalvariable.focus != System.IntPtr.Zero) {
				PelranixKeybDisp.KeybdSetStateUnselect(peteglobalvariable.focus);

				PelranixKeybDisp.KeybdSetStateUnfocus(peteglobalvariable.focus);
			
				// Keeps stepping until the focus lands on a visible key or a tab key, which skips
				// hidden keys.
				while (true) {
					System.IntPtr nextpos;

					// The second argument is false only while auto-scan runs with a non-zero
					// interval.
					if (peteglobalvariable.TimerFlag && peteglobalvariable.TimerInterval != 0) {
						nextpos = PelranixKeybConf.GetNextActiveKey(peteglobalvariable.focus, false); 
					} else {
						nextpos = PelranixKeybConf.GetNextActiveKey(peteglobalvariable.focus, true); 
					}

					// At the end of the siblings, a tab key tries GetNextKey with the same flag.
					if (nextpos == (System.IntPtr)0) {
						if (PelranixKeybConf.IsTabKey(peteglobalvariable.focus)) {
							if (peteglobalvariable.TimerFlag && peteglobalvariable.TimerInterval != 0) {
								nextpos = PelranixKeybConf.GetNextKey(peteglobalvariable.focus, false); 
							} else {
								nextpos = PelranixKeybConf.GetNextKey(peteglobalvariable.focus, true); 
							}
						}
					}
					// If there is still no key and the parent is a tab key, the scan continues at
					// the top key under that tab's parent; any other parent gives zero here.
					if (nextpos == (System.IntPtr)0) {
						nextpos = PelranixKeybConf.GetParentKey(peteglobalvariable.focus);

						if (PelranixKeybConf.IsTabKey(nextpos)) {
							nextpos = PelranixKeybConf.GetTopKey(PelranixKeybConf.GetParentKey(nextpos));
						} else {
							nextpos = (System.IntPtr)0;
						}
					}
					if (nextpos == (System.IntPtr)0) {
						// With bit 0 of MoveMode set, the scan wraps inside the same group until
						// SameGroup reaches PelranixSameGroupMax, then returns to HomeKey. For
						// example, a max of 3 allows two wraps before the jump home.
						if ((peteglobalvariable.MoveMode & 1) != 0) {
							peteglobalvariable.SameGroup++;

							if (peteglobalvariable.SameGroup < petereadsetting.PelranixSameGroupMax) {
								nextpos = PelranixKeybConf.GetTopVisibleKey(PelranixKeybConf.GetParentKey(peteglobalvariable.focus));

								if (PelranixKeybConf.IsTabKey(peteglobalvariable.focus)) {
									nextpos = PelranixKeybConf.GetTopVisibleKey(nextpos);
								}
							} else {
								// Focus is removed before the jump home because this path skips
								// the usual unfocus of a wrapped key.
								if (peteglobalvariable.focus != System.IntPtr.Zero) {
									PelranixKeybDisp.KeybdSetStateUnfocus(peteglobalvariable.focus);
								}

								nextpos = petekeybconf.HomeKey;
								
								// Going home resets the timer count and the wrap counter, so the
								// next pass starts fresh.
								peteglobalvariable.TimerCt = peteglobalvariable.TimerCtDefault;

								peteglobalvariable.SameGroup = 0;
							}
							
							// A wrap target that is not active also falls back to HomeKey.
							if (!PelranixKeybConf.IsActivePetekey(nextpos)) {
								nextpos = petekeybconf.HomeKey;
							}
						} else {
							// When bit 0 of MoveMode is clear, the end of a group always jumps
							// straight home.
							nextpos = petekeybconf.HomeKey;
						}
					}

					// A zero result leaves the focus where it was.
					if (nextpos != (System.IntPtr)0) {
						peteglobalvariable.focus = nextpos;
					}
					
					if (PelranixKeybConf.IsKeyVisible(peteglobalvariable.focus)) {
						break;
					}
					
					if (PelranixKeybConf.IsTabKey(peteglobalvariable.focus)) {
						break;
					}
				}
			} else {
				peteglobalvariable.focus = petekeybconf.HomeKey;
			}
			
			PelranixKeybDisp.KeybdSetStateFocus(peteglobalvariable.focus);
			
			return peteglobalvariable.focus;
		}

		// デフォルトスキャン方向を前に進める
		//
		public System.IntPtr KeybdSetPrevScanPosition ()
		{
			if (peteglobalvariable.LockKey != System.IntPtr.Zero) {
				peteglobalvariable.focus = peteglobalvariable.LockKey;
			} else if (peteglobalvariable.focus != System.IntPtr.Zero) {
				PelranixKeybDisp.KeybdSetStateUnselect(peteglobalvariable.focus);

				PelranixKeybDisp.KeybdSetStateUnfocus(peteglobalvariable.focus);
			
				while (true) {
					// Unlike the forward step, this always passes true, whatever the timer state.
					System.IntPtr nextpos = PelranixKeybConf.GetPrevActiveKey(peteglobalvariable.focus, true);

					if (nextpos == (System.IntPtr)0) {
						if (PelranixKeybConf.IsTabKey(peteglobalvariable.focus)) {
							nextpos = PelranixKeybConf.GetPrevKey(peteglobalvariable.focus, true);
						}
					}
					if (nextpos == (System.IntPtr)0) {
						nextpos = PelranixKeybConf.GetParentKey(peteglobalvariable.focus);

						if (PelranixKeybConf.IsTabKey(nextpos)) {
							nextpos = PelranixKeybConf.GetTopKey(PelranixKeybConf.GetParentKey(nextpos));
						} else {
							nextpos = (System.IntPtr)0;
						}
					}

					// No wrap and no jump home: reaching the start ends the loop, and the focus
					// stays on the last key assigned.
					if (nextpos == (System.IntPtr)0) {
						break;
					}
					
					if (nextpos != (System.IntPtr)0) {
						peteglobalvariable.focus = nextpos;
					}
					
					if (PelranixKeybConf.IsKeyVisible(peteglobalvariable.focus)) {
						break;
					}
					
					if (PelranixKeybConf.IsTabKey(peteglobalvariable.focus)) {
						break;
					}
				}
			} else {
				peteglobalvariable.focus = petekeybconf.HomeKey;
			}
			
			PelranixKeybDisp.KeybdSetStateFocus(peteglobalvariable.focus);

			return peteglobalvariable.focus;
		}

		//
		// スキャン位置を親キーへ移す
		//
		public System.IntPtr KeybdSetParentScanPosition ()
		{
			// A locked key pins the focus here too.
			if (peteglobalvariable.LockKey != System.IntPtr.Zero) {
				peteglobalvariable.focus = peteglobalvariable.LockKey;
			} else if (peteglobalvariable.focus != System.IntPtr.Zero) {
				PelranixKeybDisp.KeybdSetStateUnselect(peteglobalvariable.focus);

				PelranixKeybDisp.KeybdSetStateUnfocus(peteglobalvariable.focus);

				// The parent becomes the focus even when it is zero, and that value is passed on
				// to KeybdSetStateFocus below.
				System.IntPtr nextpos = PelranixKeybConf.GetParentKey(peteglobalvariable.focus);

				peteglobalvariable.focus = nextpos;
			}
		
			PelranixKeybDisp.KeybdSetStateFocus(peteglobalvariable.focus);

			return peteglobalvariable.focus;
		}

		//
		// キーの決定
		// 自動スキャンに無関係のキーなので、timer値も０にしない
		//
		public System.IntPtr KeybdSelectKey ()
		{
			// Marks and redraws the focused key without pressing it; KeybdSelectedFocus does the
			// press.
			PelranixKeybDisp.KeybdSetStateSelect(peteglobalvariable.focus);
			PelranixKeybDisp.RedrawKeyChange(peteglobalvariable.focus);
			
			return peteglobalvariable.focus;
		}
		//
		//実際のキー操作
		//
		public System.IntPtr KeybdSelectedFocus ()
		{
			// During auto-scan the highlighted key is pressed; otherwise, or with PelranixMouseOnScan
			// set, the key under the mouse wins and takes focus first.
			if (peteglobalvariable.TimerFlag && peteglobalvariable.focus != System.IntPtr.Zero) {
				PelranixKeybDisp.KeybdSelectedKey(peteglobalvariable.focus);
			} else if (peteglobalvariable.TimerFlag == false || petereadsetting.PelranixMouseOnScan) {
				// If TimerFlag is set, focus is zero and PelranixMouseOnScan is off, neither
				// branch runs and nothing is pressed.
				System.IntPtr present = PelranixKeybDisp.GetMouseKey();
			
				if (present != (System.IntPtr)0) {
					// Going through KeybdCaptureChange turns a click on an inactive key into its
					// nearest active ancestor before the press.
					peteglobalvariable.focus = KeybdCaptureChange(present);

					PelranixKeybDisp.KeybdSelectedKey(peteglobalvariable.focus);

					// Pressing any key other than the locked one releases the lock.
					if (peteglobalvariable.LockKey != System.IntPtr.Zero) {
						if (peteglobalvariable.focus != peteglobalvariable.LockKey) {
							peteglobalvariable.LockKey = System.IntPtr.Zero;
						}
					}
				} else {
					// With no key under the mouse, the current focus is pressed instead.
					PelranixKeybDisp.KeybdSelectedKey(peteglobalvariable.focus);

					if (peteglobalvariable.LockKey != System.IntPtr.Zero) {
						if (peteglobalvariable.focus != peteglobalvariable.LockKey) {
							peteglobalvariable.LockKey = System.IntPtr.Zero;
						}
					}
				}
			}
			
			return peteglobalvariable.focus;
		}

		//
		//キー操作の停止
		//
		public Boolean KeybdHaltKey ()
		{
			// The next KeybdAfterSelectedKey call for the focused key keeps the focus in place and
			// clears this flag.
			peteglobalvariable.HaltKey = true;
			
			return true;
		}
		//
		//実際のキー操作結果後処理
		//
		public System.IntPtr KeybdAfterSelectedKey (System.IntPtr currentkey)
		{
			// Any finished press restarts both the group-wrap count and the timer count.
			peteglobalvariable.SameGroup = 0;

			peteglobalvariable.TimerCt = peteglobalvariable.TimerCtDefault;

			peteglobalvariable.TimerCt = peteglobalvariable.TimerCtDefault;

			// The focus moves only when the reported key is still the focus; otherwise only the
			// counters reset and the log line is written.
			if (currentkey == peteglobalvariable.focus) {
				if (peteglobalvariable.HaltKey) {
					peteglobalvariable.HaltKey = false;

					PelranixKeybDisp.KeybdSetStateFocus(peteglobalvariable.focus);
				
					PelranixKeybConf.KeybdWriteLog ("HaltKey", "false", peteglobalvariable.focus);
				
					return peteglobalvariable.focus;
				}

				if (peteglobalvariable.focus != System.IntPtr.Zero) {
					PelranixKeybDisp.KeybdSetStateUnfocus(peteglobalvariable.focus);

					PelranixKeybDisp.KeybdSetStateUnselect(peteglobalvariable.focus);
				
					// The focus moves to the first visible key under the pressed one; if that key
					// is not active and nothing is locked, GetOtherActiveKey chooses another.
					System.IntPtr nextpos = PelranixKeybConf.GetTopVisibleKey(peteglobalvariable.focus);

					if (!PelranixKeybConf.IsActivePetekey(nextpos)) {
						if (peteglobalvariable.LockKey == System.IntPtr.Zero) {
							nextpos = PelranixKeybConf.GetOtherActiveKey(nextpos);
						}
					}

					if (nextpos != (System.IntPtr)0) {
						peteglobalvariable.focus = KeybdCaptureChange(nextpos);

						// If the new focus has no next visible sibling, it is pressed at once,
						// unless its parent is one of the three Yosoku keys.
						if (PelranixKeybConf.GetNextVisibleKey(peteglobalvariable.focus) == System.IntPtr.Zero) {
							if (PelranixKeybConf.GetParentKey(peteglobalvariable.focus) != petekeybconf.YosokuKey
								&& PelranixKeybConf.GetParentKey(peteglobalvariable.focus) != petekeybconf.PYosokuKey
								&& PelranixKeybConf.GetParentKey(peteglobalvariable.focus) != petekeybconf.UYosokuKey) {
								PelranixKeybDisp.KeybdSelectedKey(peteglobalvariable.focus);
							} else if (PelranixKeybConf.GetParentKey(peteglobalvariable.focus) == System.IntPtr.Zero) {
								PelranixKeybDisp.KeybdSelectedKey(peteglobalvariable.focus);
							}
						}
					} else {
						// With no child to move to, auto-scan without a lock returns to HomeKey;
						// otherwise the focus is recaptured in place, which redraws its focus
						// mark.
						if (peteglobalvariable.TimerFlag && peteglobalvariable.LockKey == System.IntPtr.Zero) {
							peteglobalvariable.focus = KeybdCaptureChange(petekeybconf.HomeKey);
						} else {
							KeybdCaptureChange(peteglobalvariable.focus);
						}
					}
				}
			}

			PelranixKeybConf.KeybdWriteLog ("AfterSelected", "End", peteglobalvariable.focus);

			return peteglobalvariable.focus;
		}

		//
		// タイマ系
		//
		public void KeybdTimerProc ()
		{
			// The tests use ">", so with TimerInterval 8 and TimerCt starting at 0, the post
			// happens on the ninth tick and the count restarts at 0.
			peteglobalvariable.TimerCt++;

			// While locked, the timer repeats the locked string instead of scanning.
			if (peteglobalvariable.LockKey != System.IntPtr.Zero) {
				if (peteglobalvariable.TimerCt > peteglobalvariable.CountLockInterval) {
					peteglobalvariable.TimerCt = 0;

					if (petereadsetting.BeepMode) {
						PelranixWinAPI.MessageBeep(-1);
					}

					PelranixKeybConf.KeybdWriteLog ("TIMER", "LockAction", peteglobalvariable.LockKey);

					petewin.WinDirectKey (peteglobalvariable.LockStr, false);
				}
			} else if (!peteglobalvariable.TimerFlag || peteglobalvariable.TimerInterval != 0) {
				if (peteglobalvariable.TimerFlag) {
					if (peteglobalvariable.TimerCt > peteglobalvariable.TimerInterval) { 
						peteglobalvariable.TimerCt = 0;

						if (petereadsetting.BeepMode) {
							PelranixWinAPI.MessageBeep(-1);
						}

						PelranixTools.PelranixPostMessage((int)PelranixKeybCmd.KEYBOARD_AUTO_SCAN, System.IntPtr.Zero, System.IntPtr.Zero);
					}
				}
			}
		}

		public void KeybdSetLockInterval (uint interval)
		{
			// The uint is cast to int and becomes the tick limit for repeating a lock.
			peteglobalvariable.CountLockInterval = (int)interval;
		}
		//
		// LockKeyのトグル
		//
		public int KeybdToggleLock (string LockStr)
		{
			// An existing lock is always released first, whatever LockStr holds.
			if (peteglobalvariable.LockKey != System.IntPtr.Zero) {
				peteglobalvariable.LockKey = System.IntPtr.Zero;
				peteglobalvariable.LockStr = null;

				return (int)ErrCode.GLOBALERRORCODE.LOCK_OFF;
			}

			// Locking pins the current focus, restarts the tick count and sends the string once at
			// once; a null string with no lock set returns SYSTEM_SIKKAISEI.
			if (LockStr != null) {
				peteglobalvariable.TimerCt = 0;

				peteglobalvariable.LockKey = peteglobalvariable.focus;

				peteglobalvariable.LockStr = LockStr;
				petewin.WinDirectKey (peteglobalvariable.LockStr, false);

				return (int)ErrCode.GLOBALERRORCODE.LOCK_ON;
			}

			return (int)ErrCode.GLOBALERRORCODE.SYSTEM_SIKKAISEI;
		}
		//
		// Scan状態の動的変更トグル
		//
		public Boolean KeybdToggleScan ()
		{
			// Every toggle restarts the tick count; the way the interval flips depends on the
			// switch type.
			peteglobalvariable.TimerCt = peteglobalvariable.TimerCtDefault;
			
			// With a hardware key, the interval switches between 0 and SaveTimerInterval, and a
			// saved 0 is replaced by 8.
			if (petehardkeyb.HardKeyFlag) {
				if (peteglobalvariable.TimerInterval == 0) {
					peteglobalvariable.TimerInterval = peteglobalvariable.SaveTimerInterval;

					if (peteglobalvariable.TimerInterval == 0) {
						peteglobalvariable.TimerInterval = 8;
					}
				} else {
					peteglobalvariable.TimerInterval = 0;

					peteglobalvariable.TimerCt = 0;
				}
			} else if (petehardkeyb.MultiSwitch) {
				// A SaveTmIval of -1 means nothing is saved: the first call saves the interval and
				// switches it between 0 and 8, and the next call restores it.
				if (peteglobalvariable.SaveTmIval == -1) {
					peteglobalvariable.SaveTmIval = peteglobalvariable.TimerInterval;

					if (peteglobalvariable.TimerInterval == 0) {
						peteglobalvariable.TimerInterval = 8;
					} else {
						peteglobalvariable.TimerInterval = 0;
					}
				} else {
					peteglobalvariable.TimerInterval = peteglobalvariable.SaveTmIval;

					peteglobalvariable.SaveTmIval = -1;
				}
			} else {
				// Otherwise TimerFlag flips; for example, turning on with interval 0 saves 0 and
				// sets 8, and turning off restores 0 and sets SaveTmIval back to -1.
				peteglobalvariable.TimerFlag = !peteglobalvariable.TimerFlag;

				if (peteglobalvariable.TimerFlag) {
					if (peteglobalvariable.TimerInterval == 0) {
						peteglobalvariable.SaveTmIval = peteglobalvariable.TimerInterval;

						peteglobalvariable.TimerInterval = 8;
					}
				} else if (peteglobalvariable.SaveTmIval != -1) {
					peteglobalvariable.TimerInterval = peteglobalvariable.SaveTmIval;

					peteglobalvariable.SaveTmIval = -1;
				}
			}
			
			// Only the last branch changes TimerFlag, so hardware and multi-switch toggles return
			// it unchanged.
			return peteglobalvariable.TimerFlag;
		}

		public void KeybdPressLockKey ()
		{
			// Resends LockStr, which is null whenever no lock is set.
			petewin.WinDirectKey (peteglobalvariable.LockStr, false);
		}
	}
}
