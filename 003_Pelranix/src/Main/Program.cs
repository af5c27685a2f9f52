using System;
using System.Runtime.InteropServices;
using System.Threading;
using System.Windows.Forms;
using Pelranix.Data;

namespace Pelranix.Main
{
	/// <summary>
	///	ウィンドウプロシージャ (PelranixMainEvent.PelranixProc, PelranixKeyEvent.KeybdKeyProc)
	/// </summary>
	public delegate long CallBackWinProc(IntPtr hwnd, uint message, uint wParam, Int32 lParam);

	/// <summary>
	///	Pelranix の起動
	/// </summary>
	static class Program
	{
		private const uint PM_REMOVE = 0x0001;
		private const uint WM_QUIT = 0x0012;

		[StructLayout(LayoutKind.Sequential)]
		private struct MSG
		{
			public IntPtr hwnd;
			public uint message;
			public IntPtr wParam;
			public IntPtr lParam;
			public uint time;
			public POINT pt;
		}

		[DllImport("user32.dll")]
		private static extern bool PeekMessage(out MSG lpMsg, IntPtr hWnd, uint wMsgFilterMin, uint wMsgFilterMax, uint wRemoveMsg);
		[DllImport("user32.dll")]
		private static extern bool TranslateMessage(ref MSG lpMsg);
		[DllImport("user32.dll")]
		private static extern IntPtr DispatchMessage(ref MSG lpMsg);

		public static IntPtr hInstance = Marshal.GetHINSTANCE(typeof(Program).Module);

		/// <summary>
		///	待っている Win32 のメッセージを送り、WinForms のメッセージを処理する。WM_QUIT なら false
		/// </summary>
		internal static bool DoEvents(out bool idle, ref int exitCode)
		{
			MSG msg;
			idle = true;
			while (PeekMessage(out msg, IntPtr.Zero, 0, 0, PM_REMOVE)) {
				idle = false;
				if (msg.message == WM_QUIT) {
					exitCode = msg.wParam.ToInt32();
					return false;
				}
				TranslateMessage(ref msg);
				DispatchMessage(ref msg);
			}
			Application.DoEvents();
			return true;
		}

		[STAThread]
		static int Main(string[] args)
		{
			Pelranix pelranix = new Pelranix();
			if (!pelranix.Initialize(PelranixEnviroment.PelranixClassName)) {
				return 1;
			}

			// Win32 のメッセージと WinForms のメッセージを WM_QUIT まで処理する
			int exitCode = 0;
			bool idle;
			while (DoEvents(out idle, ref exitCode)) {
				if (idle) {
					Thread.Sleep(10);
				}
			}

			pelranix.Finalize();
			// The shared-memory objects say goodbye on the console when finalized at the very end,
			// after the runtime has closed its output.
			Console.SetOut(System.IO.TextWriter.Null);
			return exitCode;
		}
	}
}
