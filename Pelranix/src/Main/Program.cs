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

		/// <summary>
		/// Field order and sizes must match the Win32 MSG; wParam and lParam are pointer-sized, so
		/// the layout holds in both 32- and 64-bit processes.
		/// </summary>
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

		private static bool quit;
		private static int exitCode;

		/// <summary>
		///	待っている Win32 のメッセージを送る。WM_QUIT を受けた後は、開いているモーダルループ
		///	(メッセージボックスなど) を閉じる
		/// </summary>
		private static void DispatchMessages()
		{
			MSG msg;
			// quit is tested before PeekMessage, so once WM_QUIT is seen no further messages are
			// taken from the queue, even by the other timer.
			while (!quit && PeekMessage(out msg, IntPtr.Zero, 0, 0, PM_REMOVE)) {
				if (msg.message == WM_QUIT) {
					quit = true;
					exitCode = msg.wParam.ToInt32();
				} else {
					TranslateMessage(ref msg);
					DispatchMessage(ref msg);
				}
			}
			if (quit) {
				foreach (Form form in Application.OpenForms) {
					if (form.Modal) {
						form.Close();
						// Only one modal form is closed per call, because closing it changes
						// OpenForms during the loop; quit stays set, so the next tick closes the
						// next one.
						break;
					}
				}
			}
		}

		/// <summary>
		///	Win32 のメッセージと WinForms のメッセージを WM_QUIT まで処理し、その終了コードを返す。
		///	Win32 のメッセージはメインスレッドのタイマーで送るので、WinForms のモーダルループの間も送られる。
		///	タイマーは二つ: 一方が送ったメッセージの処理中にメッセージボックスが開いても、もう一方が送る
		/// </summary>
		internal static int Run()
		{
			quit = false;
			using (System.Windows.Forms.Timer pump = new System.Windows.Forms.Timer(), inner = new System.Windows.Forms.Timer()) {
				foreach (System.Windows.Forms.Timer timer in new System.Windows.Forms.Timer[] { pump, inner }) {
					timer.Interval = 10;
					timer.Tick += delegate { DispatchMessages(); };
					timer.Start();
				}
				// DoEvents runs the WinForms messages, including the timer ticks; the sleep keeps
				// the loop from spinning between them.
				while (!quit) {
					Application.DoEvents();
					Thread.Sleep(10);
				}
			}
			return exitCode;
		}

		[STAThread]
		static int Main(string[] args)
		{
			Pelranix pelranix = new Pelranix();
			if (!pelranix.Initialize(PelranixEnviroment.PelranixClassName)) {
				return 1;
			}

			int exitCode = Run();

			pelranix.Finalize();
			// The shared-memory objects say goodbye on the console when finalized at the very end,
			// after the runtime has closed its output.
			Console.SetOut(System.IO.TextWriter.Null);
			return exitCode;
		}
	}
}
