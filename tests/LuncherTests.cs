using System.IO;
using Pelranix.Luncher;
using Xunit;

namespace Pelranix.Tests
{
	[Collection("keyboard")]
	public class LuncherTests
	{
		// PelranixLuncher.xml: <command> の下に OS タグごとのコマンドと <default>
		private static LuncherXml Load(string xml)
		{
			string file = Path.GetTempFileName();
			File.WriteAllText(file, xml);
			// XmlFile is static and has to be set before the constructor reads it.
			LuncherXml.XmlFile = file;
			return new LuncherXml();
		}

		[Fact]
		public void CommandIsChosenByOsTagElseDefault()
		{
			LuncherXml luncher = Load("<luncher><editor><default>gedit</default><WinXP>notepad</WinXP><win7>wordpad</win7></editor></luncher>");
			Assert.True(luncher.Status);
			// The OS tag is matched without regard to case, an unknown OS falls back to <default>,
			// and an unknown command gives null.
			Assert.Equal("notepad", luncher.GetCmdText("winxp", "editor"));
			Assert.Equal("wordpad", luncher.GetCmdText("Win7", "editor"));
			Assert.Equal("gedit", luncher.GetCmdText("vista", "editor"));
			Assert.Null(luncher.GetCmdText("winxp", "browser"));
		}

		[Fact]
		public void MissingFileLeavesStatusFalse()
		{
			LuncherXml.XmlFile = Path.Combine(Path.GetTempPath(), "no-such-luncher.xml");
			// A missing file gives Status false rather than an exception.
			Assert.False(new LuncherXml().Status);
		}
	}
}
