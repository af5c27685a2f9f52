using System;
using System.Diagnostics;
using System.IO;
using System.Threading;
using Pelranix.CapsuleDll.Lowlevel;
using Pelranix.Common.CommonMemory;
using Pelranix.Data;
using Xunit;

namespace Pelranix.Tests
{
	/// <summary>
	/// One side of a PelranixComnMem channel, as the program's links subclass it.
	/// </summary>
	public class Channel : PelranixComnMemThreadBase
	{
		private readonly string id;
		public Channel(string id) : base(20, 5, 20, 3) { this.id = id; }
		protected override string GetId() { return id; }
		/// <summary>
		/// Blocks of 64 in each direction, so the 100-character text further down cannot fit.
		/// </summary>
		protected override int GetWriteMemSize() { return 64; }
		protected override int GetReadMemSize() { return 64; }
		/// <summary>
		/// Lets a test switch overwrite from outside the class.
		/// </summary>
		public new bool OverWrite { set { base.OverWrite = value; } }
	}

	[Collection("keyboard")]
	public class CoreTests
	{
		public static readonly string Bin = Path.GetDirectoryName(typeof(PelranixReadSetting).Assembly.Location);

		// The peer process of the channel test: answers each message with "echo:" and the message.
		public static int Main(string[] args)
		{
			// Entry point when this test assembly is started as the peer, with the arguments
			// "peer" and the channel id.
			if (args.Length == 2 && args[0] == "peer") {
				Channel peer = new Channel(args[1]);
				if (!peer.Initialize())
					return 1;
				string message;
				// A null read ends the loop as well as "bye", so the peer exits when its wait is
				// aborted.
				while ((message = peer.SyncMemReadInfinite()) != null && message != "bye") {
					peer.SyncMemWrite("echo:" + message);
				}
				peer.Finalize();
			}
			return 0;
		}

		[Fact]
		public void SettingsReadBaseOverMasterAndFailOnMissingFile()
		{
			SettingFileNames names = SettingFileNames.GetInstance();
			// The settings are shared singletons, so the originals are saved here and put back in
			// the finally block.
			string base0 = names.BaseSettingFile, master0 = names.MasterSettingFile, dir0 = Directory.GetCurrentDirectory();
			string file = Path.GetTempFileName();
			try {
				File.WriteAllText(file, "# test\nTimerInterval = \"3\"\nKillOnQuit=\"xterm\"\n");
				names.BaseSettingFile = file;
				names.MasterSettingFile = Path.Combine(Bin, "PelranixSettingMaster.txt");
				// Values in the base file (3, "xterm") override the master. LockIntervalSlow and
				// KeyCfgFile come from the master alone.
				PelranixReadSetting setting = PelranixReadSetting.ReGetInstance();
				Assert.True(setting.GoodReadSetting);
				Assert.Equal(3, setting.TimerInterval);
				Assert.Equal("xterm", setting.KillOnQuit);
				Assert.Equal(20, setting.LockIntervalSlow);
				Assert.Equal("PelranixKeyboard.txt", setting.KeyCfgFile);

				names.BaseSettingFile = Path.Combine(Bin, "no-such-setting.txt");
				Assert.False(PelranixReadSetting.ReGetInstance().GoodReadSetting);
			} finally {
				names.BaseSettingFile = base0;
				names.MasterSettingFile = master0;
				Directory.SetCurrentDirectory(dir0);
				// Rereads with the original names, so later tests see the normal settings.
				PelranixReadSetting.ReGetInstance();
				File.Delete(file);
			}
		}

		[Fact]
		public void TrialRunsFromFirstStartAndEndsAfterItsPeriod()
		{
			string trial = Path.Combine(Bin, "PelranixTrial.dat");
			// The real trial file is kept and written back afterwards.
			string saved = File.Exists(trial) ? File.ReadAllText(trial) : null;
			try {
				File.Delete(trial);
				Assert.Equal(1u, PelranixTools.PelranixVerify());
				Assert.True(File.Exists(trial));
				Assert.Equal(1u, PelranixTools.PelranixVerify());

				// The file holds the Unix seconds of the first start. 31 days back lies past the
				// period, so Verify moves from 1 to 2.
				long start = DateTimeOffset.UtcNow.AddDays(-31).ToUnixTimeSeconds();
				File.WriteAllText(trial, start + "\n");
				Assert.Equal(2u, PelranixTools.PelranixVerify());

				// A rejected key is not written and leaves the state at 2.
				Assert.False(PelranixTools.PelranixPasswdCheck("0123-4567-89AB"));
				Assert.False(PelranixTools.PelranixWriteIDFile("0123-4567-89AB"));
				Assert.Equal(2u, PelranixTools.PelranixVerify());
			} finally {
				if (saved != null) File.WriteAllText(trial, saved); else File.Delete(trial);
			}
		}

		[Fact]
		public void LogLinesAndCountersAreWritten()
		{
			string log = Path.GetTempFileName(), counter = Path.GetTempFileName();
			PelranixLogOut logout = PelranixLogOut.GetInstance();
			string log0 = logout.LogFile, counter0 = logout.CounterFile;
			try {
				logout.LogFile = log;
				logout.CounterFile = counter;
				logout.LoggingMode = true;
				logout.CounterMode = true;
				Assert.True(PelranixLogOut.WriteLog("Test", "一行目"));
				// Counts added between the two flushing calls form the last line: two clicks, one
				// char, no BS.
				PelranixLogOut.AddCounter(0, true);
				PelranixLogOut.AddCounter(PelranixLogOut.PELRANIX_COUNTER_CLICK, false);
				PelranixLogOut.AddCounter(PelranixLogOut.PELRANIX_COUNTER_CLICK, false);
				PelranixLogOut.AddCounter(PelranixLogOut.PELRANIX_COUNTER_CHAR, false);
				PelranixLogOut.AddCounter(0, true);

				Assert.Contains("\tTest\t一行目", File.ReadAllText(log));
				string[] counts = File.ReadAllLines(counter);
				Assert.EndsWith("\tClick=2\tChar=1\tBS=0", counts[counts.Length - 1]);

				logout.LoggingMode = false;
				Assert.False(PelranixLogOut.WriteLog("Test", "off"));
			} finally {
				logout.LogFile = log0;
				logout.CounterFile = counter0;
				File.Delete(log);
				File.Delete(counter);
			}
		}

		[Fact]
		public void ChannelCarriesMessageAndReplyBetweenProcesses()
		{
			// The process id keeps concurrent runs off the same shared memory.
			string id = "test" + Process.GetCurrentProcess().Id;
			Channel channel = new Channel(id);
			Assert.True(channel.Initialize());
			// The peer is this same assembly run under mono, entering Main above.
			Process peer = Process.Start(new ProcessStartInfo("mono", "\"" + typeof(CoreTests).Assembly.Location + "\" peer " + id) { UseShellExecute = false });
			try {
				// More retries give the peer process time to start and answer.
				channel.ReadRetryCount = 100;
				Assert.Equal("echo:hello", channel.SyncMemWriteAndRead("hello"));
				Assert.Equal("echo:こんにちは", channel.SyncMemWriteAndRead("こんにちは"));
				Assert.True(channel.SyncMemWrite("bye"));
				Assert.True(peer.WaitForExit(5000));
			} finally {
				// The peer is killed if still running, so a failed test does not leave it waiting.
				if (!peer.HasExited) peer.Kill();
				channel.Finalize();
			}
		}

		[Fact]
		public void ChannelRetriesRunOutAndAbortStopsAWait()
		{
			string id = "test-alone" + Process.GetCurrentProcess().Id;
			Channel channel = new Channel(id);
			Assert.True(channel.Initialize());
			try {
				// nothing written by the other side: the reads run out
				Assert.Null(channel.SyncMemRead());

				// the first text is still unread, so without overwrite the second cannot go
				channel.OverWrite = false;
				Assert.True(channel.SyncMemWrite("first"));
				Assert.False(channel.SyncMemWrite("second"));
				channel.OverWrite = true;
				Assert.True(channel.SyncMemWrite("second"));

				// a text larger than the block never goes
				Assert.False(channel.SyncMemWrite(new string('x', 100)));

				// an endless read ends when the thread is told to exit
				string result = "not ended";
				Thread reader = new Thread(() => result = channel.SyncMemReadInfinite());
				reader.Start();
				// Gives the reader time to block inside the read before it is told to exit.
				Thread.Sleep(100);
				channel.ThreadExit();
				Assert.True(reader.Join(2000));
				Assert.Null(result);

				// both sides taken: a third fails and leaves the library set up for the two
				Channel other = new Channel(id);
				Assert.True(other.Initialize());
				// The third fails because both sides are taken. The library still reports itself
				// set up for the other two.
				Assert.False(new Channel(id).Initialize());
				Assert.True(new WelbeVio().InitCheck());
				other.Finalize();
			} finally {
				channel.Finalize();
			}
		}

		[Fact]
		public void MemoryCheckReportsBlocksNotFreed()
		{
			string before = PelranixTools.PelranixMemoryCheck();
			IntPtr block = PelranixTools.PelranixAlloc(64);
			Assert.NotEqual(IntPtr.Zero, block);
			// The address must lie below 0x80000000, so it fits in a signed 32-bit value.
			Assert.True(block.ToInt64() < 0x80000000L);
			string unbalanced = PelranixTools.PelranixMemoryCheck();
			Assert.NotNull(unbalanced);
			Assert.NotEqual(before, unbalanced);
			PelranixTools.PelranixFree(block);
			// After the free, the report matches the one from before the allocation.
			Assert.Equal(before, PelranixTools.PelranixMemoryCheck());
		}

		[Fact]
		public void MacroIsParsedIntoSteps()
		{
			PelranixMacro macro = new PelranixMacro(5);
			try {
				Assert.True(macro.Initialize("Direct(NRlsWindow) DirectPhrase(a (b) c) Lock(D) GoHome()"));
				MacroCandidate[] steps = macro.GetMacroCandidates();
				Assert.Equal(4, steps.Length);
				Assert.Equal((uint)PelranixEventMessage.PELRANIX_MACRO_CORE, steps[0].grp);
				Assert.Equal(PelranixEventMessage.PELRANIX_CORE_MACRO_DIRECT, steps[0].fnc.ToInt32());
				Assert.Equal("NRlsWindow", steps[0].arg);
				Assert.Equal(PelranixEventMessage.PELRANIX_CORE_MACRO_DIRECTPHRASE, steps[1].fnc.ToInt32());
				// Parentheses inside an argument stay part of it.
				Assert.Equal("a (b) c", steps[1].arg);
				Assert.Equal((uint)PelranixEventMessage.PELRANIX_MACRO_KEYBD, steps[2].grp);
				Assert.True(PelranixMacro.IsLockMacro(steps[2].fnc.ToInt32()));
				Assert.False(PelranixMacro.IsLockMacro(steps[3].fnc.ToInt32()));
				Assert.Equal("", steps[3].arg);

				// An unknown step, an unclosed parenthesis and an empty macro each fail. None of
				// them leave steps behind from the earlier successful parse.
				Assert.False(macro.Initialize("Direct(A) NoSuchStep(1)"));
				Assert.Null(macro.GetMacroCandidates());
				Assert.False(macro.Initialize("Direct(A"));
				Assert.Null(macro.GetMacroCandidates());
				Assert.False(macro.Initialize(""));
				Assert.Null(macro.GetMacroCandidates());
			} finally {
				macro.Finalize();
			}
		}
	}
}
