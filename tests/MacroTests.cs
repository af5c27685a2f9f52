using System;
using System.Diagnostics;
using System.IO;
using System.Threading;
using System.Windows.Forms;
using Com.WinAPI;
using Pelranix.CapsuleDll.Display;
using Pelranix.CapsuleDll.Lowlevel;
using Pelranix.Data;
using Pelranix.Function;
using Xunit;

namespace Pelranix.Tests
{
	[Collection("keyboard")]
	public class MacroTests
	{
		public MacroTests()
		{
			Keyboard.Start();
		}

		// A terminal that writes what is typed into it to a file.
		private static Process Terminal(string title, string file)
		{
			// cat copies everything typed into the terminal to the file, and with echo off nothing
			// is shown on screen.
			Process p = Process.Start("xterm", "-T " + title + " -e sh -c \"stty -echo; cat > " + file + "\"");
			IntPtr window = IntPtr.Zero;
			// Waits up to 100 × 50 ms = 5 s for the window to exist and be visible.
			for (int i = 0; i < 100 && (window == IntPtr.Zero || !WinAPI.IsWindowVisible(window)); i++) {
				Thread.Sleep(50);
				window = WinAPI.FindWindowEx(IntPtr.Zero, IntPtr.Zero, null, title);
			}
			Thread.Sleep(300);
			WinAPI.SetForegroundWindow(window);
			return p;
		}

		[Fact]
		public void DirectKeysReachTheProgramInFrontWithALatchedShift()
		{
			string file = Path.GetTempFileName();
			Process terminal = Terminal("pelranix-direct", file);
			try {
				PelranixWin win = new PelranixWin();
				// The Shift latch applies only to the next key, which is why the file holds "Pe\n"
				// and not "PE\n".
				win.WinDirectKey("Shift", true);
				win.WinDirectKey("P", true);
				win.WinDirectKey("E", true);
				win.WinDirectKey("Enter", true);
				// Polls for up to 40 × 50 ms = 2 s.
				for (int i = 0; i < 40 && File.ReadAllText(file) == ""; i++) Thread.Sleep(50);
				Assert.Equal("Pe\n", File.ReadAllText(file));
			} finally {
				terminal.Kill();
				File.Delete(file);
			}
		}

		[Fact]
		public void APhraseIsPastedIntoTheProgramInFront()
		{
			using (Form form = new Form())
			using (TextBox box = new TextBox()) {
				form.Controls.Add(box);
				form.Show();
				Keyboard.PumpUntil(() => WinAPI.IsWindowVisible(form.Handle));
				WinAPI.SetForegroundWindow(form.Handle);
				box.Focus();
				new PelranixWin().SendStr("日本語の文");
				// The phrase goes through the clipboard, and the paste reaches the box only when
				// messages are pumped.
				Assert.Equal("日本語の文", Clipboard.GetText());
				Keyboard.PumpUntil(() => box.Text != "");
				Assert.Equal("日本語の文", box.Text);
			}
		}

		[Fact]
		public void AKeyboardMacroChangesTheRegisteredKey()
		{
			PelranixKeybConf conf = PelranixKeybConf.GetInstance();
			Keyboard.Macro("SetHome(130)");
			Assert.Equal(130u, Keyboard.Id(conf.HomeKey));
			// Home is set back to 101 because later tests expect it.
			Keyboard.Macro("SetHome(101)");
			Assert.Equal(101u, Keyboard.Id(conf.HomeKey));

			IntPtr url = conf.UYosokuKey, urlReading = conf.UrlYomiKey;
			try {
				PelranixTools.PelranixSendMessage(2324, Keyboard.Key(130), IntPtr.Zero);		// WM_PELRANIX_KEYB_UYOSOKU_CHANGE
				Assert.Equal(Keyboard.Key(130), conf.UYosokuKey);
				// Message 2324 changes only UYosokuKey; UrlYomiKey stays as it was.
				Assert.Equal(urlReading, conf.UrlYomiKey);
			} finally {
				conf.UYosokuKey = url;
			}
		}

		[Fact]
		public void AMouseMacroMovesThePointer()
		{
			System.Drawing.Point before = Cursor.Position;
			Keyboard.Macro("Mouse(MouseMove:50:40)");
			// MouseMove moves the pointer relative to where it is: +50, +40.
			Assert.Equal(new System.Drawing.Point(before.X + 50, before.Y + 40), Cursor.Position);
		}

		[Fact]
		public void LoadSettingReadsTheFileItNamesElseTheSameAgain()
		{
			SettingFileNames names = SettingFileNames.GetInstance();
			string other = Path.GetFullPath("other-setting.txt");
			try {
				File.WriteAllText(other, "ProcessOnQuit=\"xterm\"\n");
				Keyboard.Macro("LoadSetting(" + other + ")");
				Assert.Equal("xterm", PelranixReadSetting.GetInstance().ProcessOnQuit);
				// With no argument, LoadSetting reads again the file named last, which stays in
				// BaseSettingFile.
				Keyboard.Macro("LoadSetting()");
				Assert.Equal(other, names.BaseSettingFile);
				Assert.True(PelranixReadSetting.GetInstance().GoodReadSetting);
			} finally {
				names.BaseSettingFile = "PelranixSetting.txt";
				PelranixReadSetting.ReGetInstance();
				File.Delete(other);
			}
		}

		[Fact]
		public void CtrlShiftAltTogetherAbortsTheKeyboard()
		{
			PelranixExports exports = new PelranixExports();
			// With none of the keys held down, the loop does not abort.
			Assert.False(exports.CoreProcessLoop());
			// Ctrl, Shift and Alt.
			byte[] keys = { 0x11, 0x10, 0x12 };
			try {
				foreach (byte k in keys) PelranixWinAPI.keybd_event(k, 0, 0, IntPtr.Zero);
				Assert.True(exports.CoreProcessLoop());
			} finally {
				// Released in finally so the keys are not left down for later tests.
				foreach (byte k in keys) PelranixWinAPI.keybd_event(k, 0, PelranixWinAPI.KEYEVENTF_KEYUP, IntPtr.Zero);
			}
			// the abort posted to the main window ends the message loop
			Stopwatch watch = Stopwatch.StartNew();
			Keyboard.Pump(3000);
			// Finishing in under 3000 ms shows that a quit ended the loop, not the time limit.
			Assert.True(watch.ElapsedMilliseconds < 3000);
		}

		[Fact]
		public void KillProcessClosesAWindowByItsTitle()
		{
			string file = Path.GetTempFileName();
			Process terminal = Terminal("pelranix-kill-me", file);
			try {
				Assert.True(new PelranixExports().KillProcess("pelranix-kill-me", 1));
				Assert.True(terminal.WaitForExit(3000));
			} finally {
				if (!terminal.HasExited) terminal.Kill();
				File.Delete(file);
			}
		}
	}
}
