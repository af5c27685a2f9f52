using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using Com.WinAPI;
using Pelranix.CapsuleDll.Display;
using Pelranix.CapsuleDll.Lowlevel;
using Pelranix.CapsuleDll.Predication;
using Pelranix.Data;
using Pelranix.Function;
using Xunit;

namespace Pelranix.Tests
{
	[Collection("keyboard")]
	public class KeyboardTests
	{
		private readonly PelranixGlobalVariable global;
		private readonly PelranixKeybScan scan = new PelranixKeybScan();
		private readonly PelranixKeybConf conf;

		/// <summary>
		/// xUnit makes a new instance for each test, so this resets the shared globals every time,
		/// including a lock that an earlier test may have left behind.
		/// </summary>
		public KeyboardTests()
		{
			Keyboard.Start();
			global = PelranixGlobalVariable.GetInstance();
			conf = PelranixKeybConf.GetInstance();
			global.TimerFlag = true;
			global.TimerInterval = 10;
			global.LockKey = IntPtr.Zero;
		}

		[Fact]
		public void StartShowsTheKeyboardWindowWithItsRegisteredKeys()
		{
			IntPtr window = WinAPI.FindWindowEx(IntPtr.Zero, IntPtr.Zero, "PelranixMain", "Pelranix::Keyboard");
			Assert.NotEqual(IntPtr.Zero, window);
			Assert.True(WinAPI.IsWindowVisible(window));
			Assert.Equal(101u, Keyboard.Id(conf.HomeKey));
			Assert.Equal(130u, Keyboard.Id(conf.KeyboardKey));
			Assert.Equal(120u, Keyboard.Id(conf.YosokuKey));
			Assert.Equal(150u, Keyboard.Id(conf.PYosokuKey));
			Assert.Equal(160u, Keyboard.Id(conf.UYosokuKey));
			Assert.Equal("か", Keyboard.Name(Keyboard.Key(1001)));
		}

		[Fact]
		public void ScanStepsOnWrapsInItsGroupThenGoesHome()
		{
			global.SameGroup = 0;
			scan.KeybdCaptureChange(Keyboard.Key(1008));
			// Stepping past 1009 the first time wraps to 1000.
			Assert.Equal(1009u, Keyboard.Id(scan.KeybdSetNextScanPosition()));
			Assert.Equal(1000u, Keyboard.Id(scan.KeybdSetNextScanPosition()));
			scan.KeybdCaptureChange(Keyboard.Key(1009));
			// Stepping past 1009 again goes to the home key 101 instead of wrapping.
			Assert.Equal(101u, Keyboard.Id(scan.KeybdSetNextScanPosition()));

			scan.KeybdCaptureChange(Keyboard.Key(1003));
			Assert.Equal(1002u, Keyboard.Id(scan.KeybdSetPrevScanPosition()));
			// The parent of this group is the key with id 130.
			Assert.Equal(130u, Keyboard.Id(scan.KeybdSetParentScanPosition()));
		}

		[Fact]
		public void SelectingAKeyRunsItsMacroAndShowsTheCandidates()
		{
			Keyboard.Macro("ClearRead()");
			scan.KeybdCaptureChange(Keyboard.Key(1001));
			scan.KeybdSelectedFocus();
			// The key names change through the message loop, so the test pumps messages until they
			// do.
			Keyboard.PumpUntil(() => Keyboard.Name(conf.YomiKey) == "か");

			Assert.Equal("か", Keyboard.Reading());
			Assert.Equal("か", Keyboard.Name(conf.YomiKey));
			Assert.NotEqual(IntPtr.Zero, PelranixKeybConf.GetTopKey(conf.YosokuKey));
			// after a key without keys of its own, the scan goes home
			Assert.Equal(conf.HomeKey, global.focus);
		}

		[Fact]
		public void SelectingAGroupGoesIntoIt()
		{
			scan.KeybdCaptureChange(Keyboard.Key(131));
			scan.KeybdSelectedFocus();
			Keyboard.Pump(300);
			Assert.Equal(1010u, Keyboard.Id(global.focus));
		}

		[Fact]
		public void ALockKeyPinsTheScanUntilToggledOff()
		{
			scan.KeybdCaptureChange(Keyboard.Key(1002));
			// Locking works even with a key name that does not exist: the current key 1002 is
			// locked, and while it is locked the scan stays on it.
			Assert.Equal((int)ErrCode.GLOBALERRORCODE.LOCK_ON, scan.KeybdToggleLock("NoSuchKey"));
			Assert.Equal(Keyboard.Key(1002), scan.KeybdSetNextScanPosition());
			Assert.Equal((int)ErrCode.GLOBALERRORCODE.LOCK_OFF, scan.KeybdToggleLock(null));
			Assert.Equal(1003u, Keyboard.Id(scan.KeybdSetNextScanPosition()));
			// Turning the lock off when no lock is set returns SYSTEM_SIKKAISEI.
			Assert.Equal((int)ErrCode.GLOBALERRORCODE.SYSTEM_SIKKAISEI, scan.KeybdToggleLock(null));
		}

		[Fact]
		public void ABadLayoutFileIsRefused()
		{
			string bad = Path.GetTempFileName();
			try {
				// The KEY line refers to 999, which no GROUP line defines.
				File.WriteAllText(bad, "GROUP\t100\t0\t0\t0\t100\t100\t1\t\nKEY\t101\t999\t0\t0\t10\t10\t1\tno parent\nHome=101\n");
				Assert.False(PelranixKeybDisp.ReloadKeybd(bad));
				Assert.False(PelranixKeybDisp.ReloadKeybd("no-such-layout.txt"));
			} finally {
				// The real layout is reloaded in finally so that later tests find home at 101, and
				// focus is cleared because the keys were reloaded.
				Assert.True(PelranixKeybDisp.ReloadKeybd("PelranixKeyboard.txt"));
				global.focus = IntPtr.Zero;
				File.Delete(bad);
			}
			Assert.Equal(101u, Keyboard.Id(conf.HomeKey));
		}

		[Fact]
		public void PlainMacroRunsItsSteps()
		{
			Keyboard.Macro("ClearRead() AddRead(あ) AddRead(い)");
			Assert.Equal("あい", Keyboard.Reading());
		}

		[Fact]
		public void LockMacroHoldsTheRestUntilItsEnd()
		{
			Keyboard.Macro("ClearRead()");
			scan.KeybdCaptureChange(Keyboard.Key(1004));
			// When no lock is set, Lock locks the current key and holds back the rest of the
			// macro, so the reading stays empty.
			Keyboard.Macro("Lock(NoSuchKey) AddRead(う)");
			Assert.Equal(Keyboard.Key(1004), global.LockKey);
			Assert.Equal("", Keyboard.Reading());

			// The same macro run while the lock is set releases it and runs the held steps.
			Keyboard.Macro("Lock(NoSuchKey) AddRead(う)");
			Assert.Equal(IntPtr.Zero, global.LockKey);
			Assert.Equal("う", Keyboard.Reading());
		}

		[Fact]
		public void TrialOverLocksPredictionAndShowsTheLicenceKey()
		{
			string trial = Path.Combine(CoreTests.Bin, "PelranixTrial.dat");
			string saved = File.Exists(trial) ? File.ReadAllText(trial) : null;
			PelranixWordPred word = PelranixWordPred.GetInstance();
			try {
				// A trial start 40 days back; message 2305 makes the keyboard check it again.
				File.WriteAllText(trial, DateTimeOffset.UtcNow.AddDays(-40).ToUnixTimeSeconds() + "\n");
				PelranixTools.PelranixSendMessage(2305, IntPtr.Zero, IntPtr.Zero);		// WM_PELRANIX_DISP_PROPERTY_CHANGE
				Keyboard.Pump(300);
				Assert.True(PelranixKeybConf.IsKeyVisible(conf.AuthorityKey));
				word.Yomi = "かんじ";
				Assert.Null(word.Convert());
			} finally {
				// The trial file is restored or deleted before the second 2305, which must hide
				// the key again and allow conversion.
				if (saved != null) File.WriteAllText(trial, saved); else File.Delete(trial);
			}
			PelranixTools.PelranixSendMessage(2305, IntPtr.Zero, IntPtr.Zero);
			Keyboard.Pump(300);
			Assert.False(PelranixKeybConf.IsKeyVisible(conf.AuthorityKey));
			Assert.Contains("漢字", word.Convert());
		}

		// Runs the keyboard's loop, calling open on each turn, until a quit posted once the scan has
		// moved while a box with this title is open closes the box and ends the loop; false if the scan
		// did not move or the quit did not end both.
		private bool ScanGoesOnWhileABoxIsOpen(string title, Func<bool> open)
		{
			// An interval of 1 makes the scan move well within look's 20 ms ticks.
			global.TimerInterval = 1;
			IntPtr before = IntPtr.Zero;
			bool moved = false;
			Stopwatch watch = Stopwatch.StartNew();
			using (Timer look = new Timer()) {
				// runs in the box's own message loop
				look.Interval = 20;
				look.Tick += delegate {
					Form box = Application.OpenForms.Cast<Form>().FirstOrDefault(f => f.Text == title);
					if (box == null)
						return;
					if (before == IntPtr.Zero)
						before = global.focus;
					// The assignment records the first move, so the quit is posted only once.
					if (!moved && (moved = global.focus != before))
						PelranixWinAPI.PostQuitMessage(0);		// as 終了 does
					else if (watch.ElapsedMilliseconds > 5000)
						box.Close();
				};
				look.Start();
				Keyboard.Run(open, 10000);
			}
			return moved && watch.ElapsedMilliseconds < 5000 && !Application.OpenForms.Cast<Form>().Any(f => f.Text == title);
		}

		[Fact]
		public void TheScanGoesOnWhileTheLicenceWindowsBoxIsOpen()
		{
			bool clicked = false;
			Form licence = null;
			Keyboard.Macro("RegisterKey()");
			Assert.True(ScanGoesOnWhileABoxIsOpen("Pelranix Warning", delegate {
				licence = Application.OpenForms.Cast<Form>().FirstOrDefault(f => f.Text == "ライセンス情報");
				if (licence != null && !clicked) {
					clicked = true;
					licence.Controls.OfType<TextBox>().First().Text = "made-up";
					licence.Controls.OfType<Button>().First().PerformClick();		// 登録: the box stays open
				}
				return false;
			}));
			licence.Close();
		}

		[Fact]
		public void TheScanGoesOnWhileABoxOfAWindowMessageIsOpen()
		{
			SettingFileNames names = SettingFileNames.GetInstance();
			try {
				names.BaseSettingFile = "no-such-setting.txt";
				// The message is posted rather than sent, so the error box for the missing file
				// opens inside Keyboard.Run's loop.
				PelranixTools.PelranixPostMessage(2306, IntPtr.Zero, IntPtr.Zero);		// WM_PELRANIX_MAIN_RELOAD_SETTING
				Assert.True(ScanGoesOnWhileABoxIsOpen("Pelranix Error", () => false));
			} finally {
				// In finally, so a failure here does not leave the missing file name set for later
				// tests.
				names.BaseSettingFile = "PelranixSetting.txt";
				PelranixReadSetting.ReGetInstance();
			}
		}
	}
}
