/*
 * Declares the shared data of the program: Win32-shaped structs for points, rectangles and paint
 * data, one shared holder of the two setting file names, candidate type and position codes, and
 * integer constants for class names, key kinds and states, ID bases, limits and handles. The only
 * code that runs is SettingFileNames.GetInstance, which creates its object on the first call and
 * returns that same object afterwards. Candidate position codes exist both as CandidateValue enum
 * members and as PelranixEnviroment ints, so raw integers can be compared without a cast.
 */
using System;
using System.Runtime.InteropServices;
using Pelranix.Data;
using System.Windows.Forms;

namespace Pelranix
{
	namespace Data
	{

		// Win32 の POINT
		public struct POINT
		{
			/// <summary>
			/// A C# struct with no StructLayout attribute is still laid out sequentially, so x then
			/// y matches the native field order when the struct is passed to Win32.
			/// </summary>
			public int x;
			public int y;
		}

		// Win32 の RECT
		public struct RECT
		{
			/// <summary>
			/// Width is right minus left, so a RECT with left 10 and right 110 spans 100 units.
			/// </summary>
			public int left;
			public int top;
			public int right;
			public int bottom;
		}

		// Win32 の PAINTSTRUCT (32bit)
		[StructLayout(LayoutKind.Sequential)]
		public struct PAINTSTRUCT
		{
			public IntPtr hdc;
			/// <summary>
			/// A bool field marshals by default as a 4-byte Win32 BOOL, which keeps this layout in
			/// step with the native struct.
			/// </summary>
			public bool fErase;
			public RECT rcPaint;
			public bool fRestore;
			public bool fIncUpdate;
			[MarshalAs(UnmanagedType.ByValArray, SizeConst = 32)]
			public byte[] rgbReserved;
		}

		// 設定ファイル名 (基本設定ファイルとマスター設定ファイル)
		public class SettingFileNames
		{
			/// <summary>
			/// Null until the first GetInstance call; after that every caller gets this one object,
			/// so a change to its public file-name fields is seen by all of them.
			/// </summary>
			private static SettingFileNames settingFileNames = null;

			public string BaseSettingFile = "PelranixSetting.txt";
			public string MasterSettingFile = "PelranixSettingMaster.txt";

			public static SettingFileNames GetInstance()
			{
				if (settingFileNames == null) {
					settingFileNames = new SettingFileNames();
				}
				return settingFileNames;
			}
		}
		// 候補
		public class CandidateValue
		{
			public const int PELRANIX_NOCANDIDATE = -1;

			// 候補タイプ
			public enum CandidateType : int
			{
				/// <summary>
				/// Numbering starts at 1, so default(CandidateType), which is 0, is none of the
				/// named types.
				/// </summary>
				PELRANIX_CANDIDATE_TYPE_PHRASE = 1,
				PELRANIX_CANDIDATE_TYPE_WORD = 2,
				PELRANIX_CANDIDATE_TYPE_PREDEFINED = 3,
				PELRANIX_CANDIDATE_TYPE_IME = 4,
			}

			// 候補位置
			public enum PosCandidate : int
			{
				/// <summary>
				/// Values zero and one query or set the position directly; the rest move it. The
				/// same numbers are repeated as int constants in PelranixEnviroment, so both lists have
				/// to change together.
				/// </summary>
				PELRANIX_CANDIDATE_GETPOS = 0,
				PELRANIX_CANDIDATE_SETPOS = 1,
				PELRANIX_CANDIDATE_FIRST = 2,
				PELRANIX_CANDIDATE_LAST = 3,
				PELRANIX_CANDIDATE_NEXT = 4,
				PELRANIX_CANDIDATE_BACK = 5,
				PELRANIX_CANDIDATE_WIND = 6,
				PELRANIX_CANDIDATE_REWIND = 7,
			}
		}

		internal class PelranixEnviroment
		{
			//Pete用のメッセージを定義する
			public const long PELRANIX_PROCESSED = 4294967295L;
			public const long PELRANIX_NOTPROCESSED = 4294967280L;

			// クラス名
			public const string PelranixClassName = "PelranixMain";
			/// <summary>
			/// Unlike the other names here this is a static field, not a const, so its value is
			/// read at run time and may be reassigned.
			/// </summary>
			public static string PelranixBrowserClassName = "PelranixBrowser";
			// Pelranix::Keyboardはペテ窓のタイトルです
			public const string PelranixWindowName = "Pelranix::Keyboard";
			// Program Managerはウィンドウリストを得るために必要です
			public const string ProgramManager = "Program Manager";

			// 構造体の配列最大値
			public const int PELRANIX_MAXKEY = 2048;
			public const int PELRANIX_MAXCOLOR = 64;

			// 基本キーID
			public const int PELRANIX_GROUP = 1;
			/// <summary>
			/// Key kinds are numbered consecutively from PELRANIX_GROUP = 1, so PELRANIX_TABPARENT is 7; a
			/// new kind belongs at the end so the existing numbers stay the same.
			/// </summary>
			public const int PELRANIX_SECTION = PELRANIX_GROUP + 1;
			public const int PELRANIX_KEY = PELRANIX_SECTION + 1;
			public const int PELRANIX_TRANS = PELRANIX_KEY + 1;
			public const int PELRANIX_TAB = PELRANIX_TRANS + 1;
			public const int PELRANIX_STATIC = PELRANIX_TAB + 1;
			public const int PELRANIX_TABPARENT = PELRANIX_STATIC + 1;

			// キーの状態
			public const int PELRANIX_NORMAL = 0;
			public const int PELRANIX_FOCUS = PELRANIX_NORMAL + 1;
			public const int PELRANIX_SELECT = PELRANIX_FOCUS + 1;

			// キーボードID
			public const int PELRANIX_KEY_YOSOKU_ID = 1;
			public const int PELRANIX_KEY_KEYBOARD_ID = 101;
			/// <summary>
			/// The three prediction bases are 100 apart, and each FIX base is the matching base
			/// plus 10000, for example 10100 and 20100; counting more than 100 IDs up from one base
			/// would reach the next base.
			/// </summary>
			public const int PELRANIX_YOSOKU_START_ID = 10000;
			public const int PELRANIX_PYOSOKU_START_ID = 10100;
			public const int PELRANIX_UYOSOKU_START_ID = 10200;
			public const int PELRANIX_YOSOKU_FIX_START_ID = 20000;
			public const int PELRANIX_PYOSOKU_FIX_START_ID = 20100;
			public const int PELRANIX_UYOSOKU_FIX_START_ID = 20200;

			// 候補選択モード
			public const int PELRANIX_MOVEMODE_GOTOP = 1;

			// 候補位置
			public const int PELRANIX_NOCANDIDATE = -1;
			public const int PELRANIX_CANDIDATE_GETPOS = 0;
			public const int PELRANIX_CANDIDATE_SETPOS = 1;
			public const int PELRANIX_CANDIDATE_FIRST = 2;
			public const int PELRANIX_CANDIDATE_LAST = 3;
			public const int PELRANIX_CANDIDATE_NEXT = 4;
			public const int PELRANIX_CANDIDATE_BACK = 5;
			public const int PELRANIX_CANDIDATE_WIND = 6;
			public const int PELRANIX_CANDIDATE_REWIND = 7;

			// 予測入力結果タイプ
			public const int PELRANIX_MAX_TRANS = 100;
			public const int PELRANIX_MAX_PRED = 50;
			public const int PELRANIX_MAX_URL = 50;
			public const int PELRANIX_MAX_MACRO = 100;
			public const int PELRANIX_YOWINTYPE_TRANS = 0;
			public const int PELRANIX_YOWINTYPE_PRED = 1;
			public const int PELRANIX_YOWINTYPE_URL = 2;

			// ハンドル
			public const int PELRANIX_MASTERMACROHANDLE = 0;
			public const int PELRANIX_DSKTOPMACROHANDLE = 7;
			public const int PELRANIX_SUBMACROHANDLE = 8;
			public const int PETEBROWSER_MACROHANDLE = 9;
			/// <summary>
			/// Both negative values stay clear of the handle numbers 0, 7, 8 and 9 declared above.
			/// </summary>
			public const int PETEBROWSER_SCAN_PELRANIX_SYNC = -1;
			public const int PETEBROWSER_SCAN_PELRANIX_VALUE = -2;

			// 共有メモリデータサイズ
			public const int PELRANIX_CMEM_WIDESIZE = 1024 * 10;

			// ペテアイコン用
			public const int IDI_PELRANIX_MAIN = 101;
		}
	}
}
