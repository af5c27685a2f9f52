using System.IO;
using System.Reflection;
using System.Windows.Forms;
using GetActWinCSPT;
using Xunit;

namespace Pelranix.Tests
{
	public class GetActWinCSPTTests
	{
		private static int TimerInterval(frmMain form)
		{
			FieldInfo timer = typeof(frmMain).GetField("frmTimer", BindingFlags.NonPublic | BindingFlags.Instance);
			return ((Timer)timer.GetValue(form)).Interval;
		}

		// frmMain reads [Timer] TimerInterval from the .ini named after the running executable.
		[Fact]
		public void TimerIntervalComesFromIniElseDefault()
		{
			string ini = Path.ChangeExtension(Application.ExecutablePath, ".ini");
			try {
				File.WriteAllText(ini, "[Other]\nTimerInterval=50\n[Timer]\nTimerInterval=120\n");
				using (frmMain form = new frmMain()) {
					Assert.Equal(120, TimerInterval(form));
				}
				File.WriteAllText(ini, "[Timer]\nTimerInterval=fast\n");
				using (frmMain form = new frmMain()) {
					Assert.Equal(300, TimerInterval(form));
				}
			} finally {
				File.Delete(ini);
			}
		}
	}
}
