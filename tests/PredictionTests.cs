using System;
using System.Diagnostics;
using System.Linq;
using System.Runtime.InteropServices;
using Pelranix.CapsuleDll.Display;
using Pelranix.CapsuleDll.Lowlevel;
using Pelranix.CapsuleDll.Predication;
using Xunit;

namespace Pelranix.Tests
{
	[Collection("keyboard")]
	public class PredictionTests
	{
		private readonly PelranixWordPred word;

		public PredictionTests()
		{
			Keyboard.Start();
			word = PelranixWordPred.GetInstance();
		}

		private static void SetReading(string reading)
		{
			PelranixWordPred.TransClearRead();
			// The ANSI copy is freed as soon as TransAddRead returns.
			IntPtr text = Marshal.StringToHGlobalAnsi(reading);
			PelranixWordPred.TransAddRead(text);
			Marshal.FreeHGlobal(text);
		}

		[Fact]
		public void ReadingIsConvertedInEachModeAndAStudiedWordComesFirst()
		{
			word.Yomi = "かんじ";
			Assert.Contains("漢字", word.Convert());
			// Convert(n) returns at most n candidates.
			Assert.Equal(2, word.Convert(2).Length);

			// User-only mode gives only the user's word, IME-only mode leaves it out, and with
			// both off it comes first; the flags are reset because the instance is shared.
			word.ModeUserOnly = true;
			word.Yomi = "よろしく";
			Assert.Equal(new[] { "よろしくお願いします" }, word.Convert());
			word.ModeUserOnly = false;
			word.ModeImeOnly = true;
			Assert.DoesNotContain("よろしくお願いします", word.Convert());
			word.ModeImeOnly = false;
			Assert.Equal("よろしくお願いします", word.Convert()[0]);

			// After studying, 幹事 comes before 漢字 for the same reading.
			PelranixWordPred.TransStudy("幹事", "かんじ");
			word.Yomi = "かんじ";
			Assert.Equal("幹事", word.Convert()[0]);
		}

		[Fact]
		public void ApplicationListChoosesKeyboardAndDictionaryByClass()
		{
			PelranixOprtPred oprt = PelranixOprtPred.GetInstance();
			// Passing 1 gives the keyboard file and 2 gives the dictionary; an unknown class gives
			// null.
			Assert.Equal("PelranixKeyboardXTerm.txt", oprt.AppListSearch("XTerm", 1));
			Assert.Equal("XTerm.txt", oprt.AppListSearch("XTerm", 2));
			Assert.Null(oprt.AppListSearch("NoSuchClass", 1));

			PelranixOprtPred.TrayPredSetAppDic("NoSuchClass", IntPtr.Zero);
			// An unknown class still gets a list, and it contains コピー.
			Assert.Contains("コピー", oprt.Convert().Select(c => c.name));

			PelranixOprtPred.TrayPredSetAppDic("XTerm", IntPtr.Zero);
			Assert.Equal("X001", oprt.Convert()[0].code);
			Assert.Equal("X003", oprt.GetCodeFromMacro("Direct(Ctrl) Direct(C)"));
			// Studying X003 moves it to first place, ahead of X001.
			PelranixOprtPred.PredStudy("X003", oprt.GetNameFromCode("X003"));
			Assert.Equal("X003", oprt.Convert()[0].code);
			Assert.Null(oprt.GetCodeFromMacro("Direct(Q)"));

			// a choice without its "code<TAB>name" is ignored, and the keyboard goes on
			Keyboard.Macro("PTranslateI(X001)");
			Stopwatch watch = Stopwatch.StartNew();
			Keyboard.Pump(300);
			// Pump running the full 300 ms shows that nothing ended the loop.
			Assert.True(watch.ElapsedMilliseconds >= 300);
		}

		[Fact]
		public void UrlCandidatesFollowTheReadingAndAStudiedUrlComesFirst()
		{
			PelranixUrlPred url = PelranixUrlPred.GetInstance();
			SetReading("ち");
			Assert.Equal(new[] { "地図" }, url.Convert().Select(c => c.title).ToArray());

			// Studied three times so that with an empty reading it ranks first.
			for (int i = 0; i < 3; i++) {
				PelranixUrlPred.UrlPredStudy("http://localhost/example", "例のページ");
			}
			SetReading("");
			UrlCandidate first = url.Convert()[0];
			Assert.Single(url.Convert(1));
			Assert.Equal("例のページ", first.title);
			Assert.Equal("http://localhost/example", url.GetUrlFromCode(first.code));
		}

		[Fact]
		public void CandidateKeysShowTheExtractedCandidates()
		{
			PelranixKeybConf conf = PelranixKeybConf.GetInstance();
			Keyboard.Macro("ClearRead() AddRead(かんじ)");
			Keyboard.PumpUntil(() => Keyboard.Name(conf.YomiKey) == "かんじ");
			word.Yomi = "かんじ";
			string[] candidates = word.Convert();
			IntPtr key = PelranixKeybConf.GetTopKey(conf.YosokuKey);
			// The first three candidate keys, followed with GetNextKey, hold the candidates in the
			// order Convert returns them.
			for (int i = 0; i < 3; i++, key = PelranixKeybConf.GetNextKey(key, false)) {
				Assert.Equal(candidates[i], Keyboard.Name(key));
			}
			// クリア empties the reading box and the candidate row at once
			Keyboard.Macro("ClearRead()");
			Keyboard.PumpUntil(() => PelranixKeybConf.GetTopKey(conf.YosokuKey) == IntPtr.Zero);
			Assert.Equal(IntPtr.Zero, PelranixKeybConf.GetTopKey(conf.YosokuKey));
			Assert.Equal("", Keyboard.Name(conf.YomiKey));

			PelranixOprtPred oprt = PelranixOprtPred.GetInstance();
			PelranixOprtPred.PelranixOprtTrans(0);
			// The message is posted, so the keys fill only when messages are pumped.
			PelranixTools.PelranixPostMessage(2081, IntPtr.Zero, IntPtr.Zero);		// WM_PELRANIX_KEYB_PYOSOKU_SHOW
			Keyboard.PumpUntil(() => PelranixKeybConf.GetTopKey(conf.PYosokuKey) != IntPtr.Zero);
			Assert.Equal(oprt.Convert()[0].name, Keyboard.Name(PelranixKeybConf.GetTopKey(conf.PYosokuKey)));
		}
	}
}
