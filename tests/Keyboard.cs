using System;
using System.Diagnostics;
using System.IO;
using System.Runtime.InteropServices;
using Pelranix.CapsuleDll.Display;
using Pelranix.CapsuleDll.Lowlevel;
using Pelranix.Data;
using Pelranix.Function;
using Pelranix.Main;
using Xunit;

namespace Pelranix.Tests
{
	/// <summary>
	/// The keyboard, started once for the tests as Program.Main starts it, in a folder holding a
	/// copy of the settings, layout and dictionaries that ship with it.
	/// </summary>
	public static class Keyboard
	{
		private static Pelranix.Main.Pelranix started;

		public static void Start()
		{
			if (started != null)
				return;
			string dir = Path.Combine(Path.GetTempPath(), "pelranix-test-" + Process.GetCurrentProcess().Id);
			string shipped = Path.GetFullPath(Path.Combine(CoreTests.Bin, "..", "Pelranix"));
			foreach (string file in Directory.GetFiles(shipped, "*.txt", SearchOption.AllDirectories)) {
				string to = Path.Combine(dir, file.Substring(shipped.Length + 1));
				Directory.CreateDirectory(Path.GetDirectoryName(to));
				File.Copy(file, to, true);
			}
			Directory.SetCurrentDirectory(dir);
			SettingFileNames names = SettingFileNames.GetInstance();
			names.BaseSettingFile = "PelranixSetting.txt";
			names.MasterSettingFile = "PelranixSettingMaster.txt";
			PelranixReadSetting.ReGetInstance();
			started = new Pelranix.Main.Pelranix();
			if (!started.Initialize(PelranixEnviroment.PelranixClassName))
				throw new InvalidOperationException("the keyboard did not start");
			Pump(500);
		}

		/// <summary>Closes the keyboard as the end of Program.Main does.</summary>
		public static void Stop()
		{
			if (started != null) {
				started.Finalize();
				started = null;
			}
		}



		/// <summary>Runs the keyboard's message loop as Program.Main does, until WM_QUIT, done or ms.</summary>
		public static void Run(Func<bool> done, int ms)
		{
			Stopwatch watch = Stopwatch.StartNew();
			using (System.Windows.Forms.Timer stop = new System.Windows.Forms.Timer()) {
				stop.Interval = 20;
				stop.Tick += delegate {
					if (done() || watch.ElapsedMilliseconds >= ms) {
						stop.Stop();
						PelranixWinAPI.PostQuitMessage(0);
					}
				};
				stop.Start();
				Program.Run();
			}
		}

		/// <summary>Runs the keyboard's message loop for a while.</summary>
		public static void Pump(int ms)
		{
			Run(() => false, ms);
		}

		/// <summary>Runs the keyboard's message loop until done says so, for at most 10 s.</summary>
		public static void PumpUntil(Func<bool> done)
		{
			Run(done, 10000);
		}

		/// <summary>Runs a macro as a key's macro runs, through the main window.</summary>
		public static void Macro(string macro)
		{
			IntPtr text = Marshal.StringToHGlobalAnsi(macro);
			PelranixTools.PelranixSendMessage(2566, text, IntPtr.Zero);		// WM_PELRANIX_KEYB_MACRO_EXEC
			Marshal.FreeHGlobal(text);
		}

		public static IntPtr Key(uint id)
		{
			return PelranixKeybConf.GetKeyFromID(id);
		}

		public static uint Id(IntPtr key)
		{
			return new PelranixKeyStructure(key).PetekeyID;
		}

		public static string Name(IntPtr key)
		{
			return Marshal.PtrToStringAnsi(new PelranixKeyStructure(PelranixKeybConf.GetKey(key)).PetekeyName);
		}

		public static string Reading()
		{
			return CapsuleDll.Predication.PelranixWordPred.GetInstance().GetReadDllYomi();
		}
	}

	/// <summary>
	/// Shared by every test class: the keyboard is closed after the last test.
	/// </summary>
	public sealed class KeyboardFixture : IDisposable
	{
		public void Dispose()
		{
			Keyboard.Stop();
			// The shared-memory readers and writers say goodbye on the console when finalized;
			// that happens now, not after the runner has closed its output.
			GC.Collect();
			GC.WaitForPendingFinalizers();
			GC.SuppressFinalize(typeof(CapsuleDll.Predication.PelranixOprtPred)
				.GetField("memTrayRead", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static).GetValue(null));
		}
	}

	[CollectionDefinition("keyboard")]
	public class KeyboardCollection : ICollectionFixture<KeyboardFixture>
	{
	}
}
