using System;
using System.IO;
using System.IO.MemoryMappedFiles;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Com.WinAPI;
using Com.WinAPI.Process;
using GetActWinCSPT;
using Xunit;

namespace Pelranix.Tests
{
	/// <summary>
	/// xUnit runs the classes of one collection one at a time, so these tests never race for the
	/// foreground window, MemMap_Tray or the .ini file.
	/// </summary>
	[Collection("keyboard")]
	public class GetActWinCSPTTests
	{
		/// <summary>
		/// GetField returns null for a name that matches no private instance field, and GetValue on
		/// that null then throws NullReferenceException.
		/// </summary>
		private static object Field(frmMain form, string name)
		{
			return typeof(frmMain).GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(form);
		}

		private static void Tick(frmMain form)
		{
			// Calling the handler directly lets a test decide when each tick happens, whatever the
			// timer's interval is.
			typeof(frmMain).GetMethod("frmTimer_Tick", BindingFlags.NonPublic | BindingFlags.Instance)
				.Invoke(form, new object[] { form, EventArgs.Empty });
		}

		// Each frmMain creates MemMap_Tray; an earlier form's block is released first.
		private static frmMain NewForm()
		{
			GC.Collect();
			GC.WaitForPendingFinalizers();
			return new frmMain();
		}

		// frmMain reads [Timer] TimerInterval from the .ini named after the running executable.
		[Fact]
		public void TimerIntervalComesFromIniElseDefault()
		{
			string ini = Path.ChangeExtension(Application.ExecutablePath, ".ini");
			try {
				// The 50 under [Other] must be ignored, so only the [Timer] section counts.
				File.WriteAllText(ini, "[Other]\nTimerInterval=50\n[Timer]\nTimerInterval=120\n");
				using (frmMain form = NewForm()) {
					Assert.Equal(120, ((Timer)Field(form, "frmTimer")).Interval);
				}
				// A value that is not a number falls back to 300.
				File.WriteAllText(ini, "[Timer]\nTimerInterval=fast\n");
				using (frmMain form = NewForm()) {
					Assert.Equal(300, ((Timer)Field(form, "frmTimer")).Interval);
				}
			} finally {
				// Deleted in finally so that later forms get the default interval.
				File.Delete(ini);
			}
		}

		[Fact]
		public void ForegroundWindowIsShownAndWrittenToMemMapTray()
		{
			using (XWindow front = new XWindow("pelranix-front"))
			using (frmMain form = NewForm()) {
				Assert.True(WinAPI.SetForegroundWindow(front.Handle));
				Tick(form);

				Assert.Equal("XTerm xterm", ((TextBox)Field(form, "txtClassName")).Text);
				Assert.Contains("Ti=pelranix-front", ((TextBox)Field(form, "txtProceMemo")).Text);
				using (MemoryMappedFile map = MemoryMappedFile.OpenExisting("MemMap_Tray"))
				using (StreamReader reader = new StreamReader(map.CreateViewStream())) {
					string record = reader.ReadToEnd().TrimEnd('\0');
					// The record is the handle as 8 hex digits, a tab, the class name, a tab,
					// 00000000 and a closing tab; the NULs filling the rest of the block are
					// trimmed above.
					Assert.Equal(front.Handle.ToString("X8") + "\tXTerm xterm\t00000000\t", record);
				}
			}
		}

		// A hidden foreground window kept for seven ticks hands the focus to the next program.
		[Fact]
		public void HiddenForegroundWindowHandsFocusOnAfterSevenTicks()
		{
			using (XWindow other = new XWindow("pelranix-other"))
			using (XWindow front = new XWindow("pelranix-hidden"))
			using (frmMain form = NewForm()) {
				WinAPI.SetForegroundWindow(front.Handle);
				Tick(form);
				// 0 is SW_HIDE, so the window stays in front but is no longer visible.
				WinAPI.ShowWindow(front.Handle, 0);
				// The window stays in front through seven ticks and loses the focus only after the
				// seventh.
				for (int i = 0; i < 7; i++) {
					Assert.Equal(front.Handle, WinAPI.GetForegroundWindow());
					Tick(form);
				}
				Assert.NotEqual(front.Handle, WinAPI.GetForegroundWindow());
				// The window that gets the focus must be a visible one.
				Assert.True(WinAPI.IsWindowVisible(WinAPI.GetForegroundWindow()));
			}
		}

		[Fact]
		public void SystemWindowsAreNeverGivenFocus()
		{
			Assert.True(WinProcess.IsSysActiveProgram("Progman", "Program Manager"));
			Assert.True(WinProcess.IsSysActiveProgram("HwndWrapper[DefaultDomain;;1]", ""));
			Assert.True(WinProcess.IsSysActiveProgram("WorkerW", ""));
			Assert.True(WinProcess.IsSysActiveProgram("PelranixMain", "Pelranix::Keyboard"));
			// CoreWindow counts as a system window for this title but not for "Mail".
			Assert.True(WinProcess.IsSysActiveProgram("Windows.UI.Core.CoreWindow", "Microsoft Edge"));
			Assert.False(WinProcess.IsSysActiveProgram("Windows.UI.Core.CoreWindow", "Mail"));
			// For Chrome_WidgetWin_1 the result depends on the word after the space.
			Assert.True(WinProcess.IsSysActiveProgram("Chrome_WidgetWin_1 Skype", ""));
			Assert.False(WinProcess.IsSysActiveProgram("Chrome_WidgetWin_1 chrome", ""));
			Assert.False(WinProcess.IsSysActiveProgram("XTerm xterm", "terminal"));
		}

		[Fact]
		public void DisabledOrHiddenStyleIsUnusable()
		{
			// The style is unusable if WS_DISABLED is set or WS_VISIBLE is missing.
			Assert.True(WinProcess.IsWindowDisable(WinAPI.WS_VISIBLE | WinAPI.WS_DISABLED));
			Assert.True(WinProcess.IsWindowDisable(WinAPI.WS_CAPTION));
			Assert.False(WinProcess.IsWindowDisable(WinAPI.WS_VISIBLE | WinAPI.WS_CAPTION));
		}

		[Fact]
		public void ZOrderListSkipsHiddenWindowsAndTheTopmost()
		{
			using (XWindow hidden = new XWindow("pelranix-z-hidden"))
			using (XWindow lower = new XWindow("pelranix-z-lower"))
			using (XWindow top = new XWindow("pelranix-z-top")) {
				WinAPI.ShowWindow(hidden.Handle, 0);
				WinAPI.BringWindowToTop(top.Handle);

				// Starting from IntPtr.Zero, the list leaves out hidden windows and the window
				// that was brought to the top.
				string[] titles = WinProcess.GetAppZNextList(IntPtr.Zero).Select(p => p.title).ToArray();

				Assert.Contains("pelranix-z-lower", titles);
				Assert.DoesNotContain("pelranix-z-hidden", titles);
				Assert.DoesNotContain("pelranix-z-top", titles);
				// The second argument caps the list at one entry.
				Assert.Single(WinProcess.GetAppZNextList(IntPtr.Zero, 1));
			}
		}
	}
}
