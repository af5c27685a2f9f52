using System;
using System.Diagnostics;
using System.IO;
using System.Threading;
using Pelranix.CapsuleDll.Predication;
using Pelranix.Function;
using Pelranix.Luncher;
using Xunit;

namespace Pelranix.Tests
{
	/// <summary>
	/// Tests in one xUnit collection run one after another, so these never drive the shared
	/// keyboard at the same time as CoreTests.
	/// </summary>
	[Collection("keyboard")]
	public class BrowserTests
	{
		public BrowserTests()
		{
			Keyboard.Start();
		}

		// What the other side of a block reads, while the keyboard runs its messages.
		private static string Read(Channel side)
		{
			string text = null;
			// Up to 50 rounds of a 20 ms pump, about one second, before giving up with null.
			for (int i = 0; i < 50 && text == null; i++) {
				Keyboard.Pump(20);
				text = side.SyncMemRead();
			}
			return text;
		}

		[Fact]
		public void ACommandFromTheBrowserRunsAsAMacroAndIsAnswered()
		{
			Channel browser = new Channel("BrowserToPelranix");
			Assert.True(browser.Initialize());
			try {
				Assert.True(browser.SyncMemWrite("ClearRead() AddRead(ぶ)"));
				Assert.Equal("OK\n", Read(browser));
				Assert.Equal("ぶ", Keyboard.Reading());

				Assert.True(browser.SyncMemWrite("NoSuchStep(1)"));
				Assert.Equal("NG\n", Read(browser));
			} finally {
				browser.Finalize();
			}
		}

		[Fact]
		public void TheBrowserGetsItsParametersHomeAndScanStart()
		{
			Channel browser = new Channel("PelranixToBrowser");
			Assert.True(browser.Initialize());
			try {
				PelranixBrowserSend.GetInstance().BrowserSetParam("http://localhost/start");
				string block = Read(browser);
				Assert.StartsWith("Set FontSize 12\nSet Bold False\nSet ScanSpeed ", block);
				Assert.EndsWith("Event Url http://localhost/start\nGo TopMenu\nStart Scan\n", block);
				browser.SyncMemWrite("OK\n");
			} finally {
				browser.Finalize();
			}
		}

		[Fact]
		public void UrlCandidatesForTheBrowserStopAtTheBlockSize()
		{
			Keyboard.Macro("ClearRead()");
			for (int i = 0; i < 40; i++) {
				// 40 lines of about 322 characters each come to roughly 12,900, which is more than
				// the 10240-character block.
				PelranixUrlPred.UrlPredStudy("http://localhost/" + i, new string('t', 300) + i);
			}
			Channel browser = new Channel("BrowserToPelranix");
			Assert.True(browser.Initialize());
			try {
				PelranixBrowserRecv.GetInstance().BrowserUrlCandSet(0);
				string reply = Read(browser);
				Assert.StartsWith("UrlCandidates\n", reply);
				// The upper bound is the block size. The lower bound shows the list filled most of
				// the block rather than stopping early.
				Assert.True(reply.Length <= 10240 && reply.Length > 9000);
				foreach (string line in reply.TrimEnd('\n').Split('\n')) {
					// Every line after the header is one URL and its text, separated by a single
					// tab.
					Assert.True(line == "UrlCandidates" || line.Split('\t').Length == 2);
				}
			} finally {
				browser.Finalize();
			}
		}

		[Fact]
		public void TheLauncherRunsTheCommandForTheOsOrTheVersionNamedElseTheDefault()
		{
			// The process id keeps the directories of concurrent runs apart.
			string dir = Path.Combine(Path.GetTempPath(), "pelranix-luncher-" + Process.GetCurrentProcess().Id);
			Directory.CreateDirectory(dir);
			string xml = Path.Combine(dir, "PelranixLuncher.xml");
			File.WriteAllText(xml, "<luncher><mark><Win7>touch " + dir + "/win7</Win7><WinXP>touch " + dir
				+ "/xp</WinXP><default>touch " + dir + "/default</default></mark></luncher>");
			LuncherXml.XmlFile = xml;

			new PelranixLuncher { ExecCommand = "mark" }.Run();
			new PelranixLuncher { ExecCommand = "mark WinXP" }.Run();
			new PelranixLuncher { ExecCommand = "mark", OsType = 10 }.Run();
			foreach (string made in new[] { "win7", "xp", "default" }) {
				string file = Path.Combine(dir, made);
				// The commands run as separate processes and may finish later, so each file gets
				// up to 50 × 20 ms.
				for (int i = 0; i < 50 && !File.Exists(file); i++) Thread.Sleep(20);
				Assert.True(File.Exists(file), made);
			}
			Directory.Delete(dir, true);
		}
	}
}
