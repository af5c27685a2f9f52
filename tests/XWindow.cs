using System;
using System.Diagnostics;
using System.Threading;
using Com.WinAPI;
using Xunit;

// The tests share one X server and its focus: they run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Pelranix.Tests
{
	/// <summary>
	/// A real X program (xterm) with its own title, for tests that need another program's window.
	/// </summary>
	public sealed class XWindow : IDisposable
	{
		private readonly Process process;
		public readonly IntPtr Handle;

		public XWindow(string title)
		{
			process = Process.Start("xterm", "-T " + title + " -geometry 30x5");
			for (int i = 0; i < 100 && (Handle == IntPtr.Zero || !WinAPI.IsWindowVisible(Handle)); i++) {
				Thread.Sleep(50);
				Handle = WinAPI.FindWindowEx(IntPtr.Zero, IntPtr.Zero, null, title);
			}
			if (Handle == IntPtr.Zero)
				throw new InvalidOperationException("no window " + title);
		}

		public void Dispose()
		{
			if (!process.HasExited)
				process.Kill();
			process.WaitForExit(2000);
		}
	}
}
