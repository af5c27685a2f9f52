/*
 * Assigns the numbers of the program's private window messages, each an offset from WM_USER so
 * none overlaps the system's own messages below it. The constants form blocks beginning at +1,
 * +257, +513, +769, +1025 and +1537, each one more than a multiple of 256: core macros, keyboard
 * manager macros, prediction and URL prediction macros, conversion manager macros, events, and
 * manager IDs, with macro return values near the top. A sender and the window that handles a
 * message must use the same constant, and no two constants here share a value.
 */
using Pelranix.Data;
using System.Windows.Forms;
using System.Security.Cryptography;

namespace Pelranix
{
	namespace Data
	{
		//送信/受信メッセージ

		// 1024はWindowsとしてのWM_USEはプライベートメッセージとして使える1024=WM_USERさらにPeteはPETE_FIRSTからそれ以降を利用します
		internal class PelranixEventMessage
		{
			/// <summary>
			/// WM_USER is the Win32 value 0x400 (1024), the first number free for a window class's
			/// own messages; it stays private, so other code sees only the finished sums, e.g.
			/// PELRANIX_CORE_MACRO_DIRECT = 1024 + 1 = 1025.
			/// </summary>
			private const int WM_USER = 0x400;

			// コアから出すマクロ
			public const int PELRANIX_CORE_MACRO_DIRECT = WM_USER + 1;
			public const int PELRANIX_CORE_MACRO_DIRECTPHRASE = WM_USER + 2;
			public const int PELRANIX_CORE_MACRO_KILL = WM_USER + 3;
			public const int PELRANIX_CORE_MACRO_LOADSETTING = WM_USER + 4;
			public const int PELRANIX_CORE_MACRO_PROCESS = WM_USER + 8;
			public const int PELRANIX_CORE_MACRO_RELEASESPECIALKEYS = WM_USER + 9;
			public const int PELRANIX_CORE_MACRO_WAIT = WM_USER + 10;
			public const int PELRANIX_CORE_MACRO_DIRECTDOWN = WM_USER + 11;
			public const int PELRANIX_CORE_MACRO_RELEASEALTKEYS = WM_USER + 12;
			public const int PELRANIX_CORE_MACRO_MOUSE = WM_USER + 13;

			public const int PELRANIX_CORE_MACRO_PETEQUIT = WM_USER + 17;
			public const int PELRANIX_CORE_MACRO_RESETCOUNTER = WM_USER + 18;

			/// <summary>
			/// These four run in the same order as the events PELRANIX_EVENT_WINSIZECHANGE to
			/// WINSIZEDOWN at +1091 to +1094, but the values differ, so a handler can tell each
			/// macro from the event with the same suffix.
			/// </summary>
			public const int PELRANIX_CORE_MACRO_WINSIZECHANGE = WM_USER + 19;
			public const int PELRANIX_CORE_MACRO_WINSIZECHANGEABS = WM_USER + 20;
			public const int PELRANIX_CORE_MACRO_WINSIZEUP = WM_USER + 21;
			public const int PELRANIX_CORE_MACRO_WINSIZEDOWN = WM_USER + 22;

			// キーボードマネージャから出すマクロ
			public const int PELRANIX_KEYBD_MACRO_LOADCFGC = WM_USER + 257;
			public const int PELRANIX_KEYBD_MACRO_LOADCFGNC = WM_USER + 258;

			public const int PELRANIX_KEYBD_MACRO_GOHOME = WM_USER + 273;
			public const int PELRANIX_KEYBD_MACRO_GOKEYBOARD = WM_USER + 274;
			public const int PELRANIX_KEYBD_MACRO_GOYOSOKU = WM_USER + 275;
			public const int PELRANIX_KEYBD_MACRO_GOPYOSOKU = WM_USER + 276;
			public const int PELRANIX_KEYBD_MACRO_HIDE = WM_USER + 277;
			public const int PELRANIX_KEYBD_MACRO_SETHOME = WM_USER + 278;
			public const int PELRANIX_KEYBD_MACRO_SETKEYBOARD = WM_USER + 279;
			public const int PELRANIX_KEYBD_MACRO_SETYOSOKU = WM_USER + 280;
			public const int PELRANIX_KEYBD_MACRO_SETPYOSOKU = WM_USER + 281;
			public const int PELRANIX_KEYBD_MACRO_SHOW = WM_USER + 282;
			public const int PELRANIX_KEYBD_MACRO_SMALLKANA = WM_USER + 283;
			public const int PELRANIX_KEYBD_MACRO_TOGGLEAUTOSCAN = WM_USER + 284;
			public const int PELRANIX_KEYBD_MACRO_SETFOCUS = WM_USER + 285;
			public const int PELRANIX_KEYBD_MACRO_SELECTKEY = WM_USER + 286;
			public const int PELRANIX_KEYBD_MACRO_TOGGLEHARDKEY = WM_USER + 287;

			/// <summary>
			/// Each lock macro at +289 to +291 has a cancel macro exactly 10 higher, at +299 to
			/// +301, in the same order.
			/// </summary>
			public const int PELRANIX_KEYBD_MACRO_LOCK = WM_USER + 289;
			public const int PELRANIX_KEYBD_MACRO_LOCKSLOW = WM_USER + 290;
			public const int PELRANIX_KEYBD_MACRO_LOCKQUICK = WM_USER + 291;

			/// <summary>
			/// This Go macro sits at +292, apart from GOHOME to GOPYOSOKU at +273 to +276, and
			/// SETUYOSOKU at +298 likewise sits apart from SETHOME to SETPYOSOKU at +278 to +281,
			/// so neither family is one consecutive range.
			/// </summary>
			public const int PELRANIX_KEYBD_MACRO_GOUYOSOKU = WM_USER + 292;

			public const int PELRANIX_KEYBD_MACRO_KANJIMODE = WM_USER + 293;
			public const int PELRANIX_KEYBD_MACRO_KANJISUBMODE = WM_USER + 294;
			public const int PELRANIX_KEYBD_MACRO_DIRECTMODE = WM_USER + 295;
			public const int PELRANIX_KEYBD_MACRO_EIJIMODE = WM_USER + 296;
			public const int PELRANIX_KEYBD_MACRO_KIGOUMODE = WM_USER + 297;
			public const int PELRANIX_KEYBD_MACRO_SETUYOSOKU = WM_USER + 298;

			public const int PELRANIX_KEYBD_MACRO_LOCKCANCEL = WM_USER + 299;
			public const int PELRANIX_KEYBD_MACRO_LOCKSLOWCANCEL = WM_USER + 300;
			public const int PELRANIX_KEYBD_MACRO_LOCKQUICKCANCEL = WM_USER + 301;

			/// <summary>
			/// PRGCHANGE to TASKCHANGE here and EVENTLOGSTART to PETETRAYREAD below have events
			/// with the same suffixes at +1095 to +1097 and +1136 to +1138.
			/// </summary>
			public const int PELRANIX_KEYBD_MACRO_PRGCHANGE = WM_USER + 304;
			public const int PELRANIX_KEYBD_MACRO_STARTCLOSE = WM_USER + 305;
			public const int PELRANIX_KEYBD_MACRO_TASKCHANGE = WM_USER + 306;

			public const int PELRANIX_KEYBD_MACRO_EVENTLOGSTART = WM_USER + 307;
			public const int PELRANIX_KEYBD_MACRO_EVENTLOGSTOP = WM_USER + 308;
			public const int PELRANIX_KEYBD_MACRO_PETETRAYREAD = WM_USER + 309;

			// 予測入力管理から出すマクロ
			public const int PELRANIX_PRED_MACRO_PTRANSLATED = WM_USER + 513;
			public const int PELRANIX_PRED_MACRO_PTRANSLATEI = WM_USER + 514;
			public const int PELRANIX_PRED_MACRO_PTRANSLATEP = WM_USER + 515;
			public const int PELRANIX_PRED_MACRO_PTRANSLATEW = WM_USER + 516;
			public const int PELRANIX_PRED_MACRO_PNEXTCANDIDATES = WM_USER + 517;
			public const int PELRANIX_PRED_MACRO_PPREVIOUSCANDIDATES = WM_USER + 518;

			// URL予測管理から出すマクロ
			public const int PELRANIX_URLPRED_MACRO_UTRANSLATED = WM_USER + 529;
			public const int PELRANIX_URLPRED_MACRO_UTRANSLATEI = WM_USER + 530;
			public const int PELRANIX_URLPRED_MACRO_UTRANSLATEP = WM_USER + 531;
			public const int PELRANIX_URLPRED_MACRO_UTRANSLATEW = WM_USER + 532;
			public const int PELRANIX_URLPRED_MACRO_UNEXTCANDIDATES = WM_USER + 533;
			public const int PELRANIX_URLPRED_MACRO_UPREVIOUSCANDIDATES = WM_USER + 534;
			public const int PELRANIX_URLPRED_MACRO_RENEWURLYOMI = WM_USER + 535;

			/// <summary>
			/// The GETCANDIDATES and STUDY triples follow conversion, prediction, URL order at +544
			/// to +549; they sit after the URL prediction macros whatever manager their prefixes
			/// name.
			/// </summary>
			public const int PELRANIX_TRANS_MACRO_GETCANDIDATES = WM_USER + 544;
			public const int PELRANIX_PRED_MACRO_GETCANDIDATES = WM_USER + 545;
			public const int PELRANIX_URLPRED_MACRO_GETCANDIDATES = WM_USER + 546;

			public const int PELRANIX_TRANS_MACRO_STUDY = WM_USER + 547;
			public const int PELRANIX_PRED_MACRO_STUDY = WM_USER + 548;
			public const int PELRANIX_URLPRED_MACRO_STUDY = WM_USER + 549;

			/// <summary>
			/// Although named CORE, the browser and launcher macros at +550 to +555 lie here, far
			/// from the core block at +1 to +22, so finding a free or existing value means checking
			/// the whole class.
			/// </summary>
			public const int PELRANIX_CORE_MACRO_BROWSERSTART = WM_USER + 550;
			public const int PELRANIX_CORE_MACRO_BROWSEREND = WM_USER + 551;
			public const int PELRANIX_CORE_MACRO_BROWSERSUSPEND = WM_USER + 552;

			public const int PELRANIX_CORE_MACRO_RUNPETEBROWSER = WM_USER + 553;
			public const int PELRANIX_CORE_MACRO_BROWSERRESTART = WM_USER + 554;
			public const int PELRANIX_CORE_MACRO_LUNCHER = WM_USER + 555;

			// コアから出すイベント
			public const int PELRANIX_EVENT_GETTRANSCANDIDATES = WM_USER + 560;
			public const int PELRANIX_EVENT_GETPREDCANDIDATES = WM_USER + 561;
			public const int PELRANIX_EVENT_GETURLPREDCANDIDATES = WM_USER + 562;

			public const int PELRANIX_EVENT_TRANS_STUDY = WM_USER + 563;
			public const int PELRANIX_EVENT_PRED_STUDY = WM_USER + 564;
			public const int PELRANIX_EVENT_URLPRED_STUDY = WM_USER + 565;

			// 変換管理から出すマクロ
			public const int PELRANIX_TRANS_MACRO_ADDREAD = WM_USER + 769;
			public const int PELRANIX_TRANS_MACRO_GETALLCANDIDATES = WM_USER + 770;
			public const int PELRANIX_TRANS_MACRO_GETIMECANDIDATES = WM_USER + 771;
			public const int PELRANIX_TRANS_MACRO_TRANSLATED = WM_USER + 772;
			public const int PELRANIX_TRANS_MACRO_TRANSLATEI = WM_USER + 773;
			public const int PELRANIX_TRANS_MACRO_TRANSLATEP = WM_USER + 774;
			public const int PELRANIX_TRANS_MACRO_TRANSLATEW = WM_USER + 775;
			public const int PELRANIX_TRANS_MACRO_CLEARREAD = WM_USER + 785;
			public const int PELRANIX_TRANS_MACRO_NEXTCANDIDATES = WM_USER + 786;
			public const int PELRANIX_TRANS_MACRO_PREVIOUSCANDIDATES = WM_USER + 787;
			public const int PELRANIX_TRANS_MACRO_REGISTERWORD = WM_USER + 788;
			public const int PELRANIX_TRANS_MACRO_SMALLKANA = WM_USER + 789;
			public const int PELRANIX_TRANS_MACRO_GETUSERCANDIDATES = WM_USER + 790;
			public const int PELRANIX_TRANS_MACRO_REGISTERKEY = WM_USER + 791;
			public const int PELRANIX_TRANS_MACRO_SCANSPEED = WM_USER + 792;

			// 各種イベント
			public const int PELRANIX_EVENT_PETEQUIT = WM_USER + 1025;

			public const int PELRANIX_EVENT_NEW_CANDIDATE = WM_USER + 1056;
			public const int PELRANIX_EVENT_NEW_PCANDIDATE = WM_USER + 1057;
			public const int PELRANIX_EVENT_NEW_UCANDIDATE = WM_USER + 1058;

			public const int PELRANIX_EVENT_RESETCOUNTER = WM_USER + 1072;
			public const int PELRANIX_EVENT_REGISTWORD = WM_USER + 1088;
			public const int PELRANIX_EVENT_REGISTKEY = WM_USER + 1089;
			public const int PELRANIX_EVENT_SCANSPEED = WM_USER + 1090;

			public const int PELRANIX_EVENT_WINSIZECHANGE = WM_USER + 1091;
			public const int PELRANIX_EVENT_WINSIZECHANGEABS = WM_USER + 1092;
			public const int PELRANIX_EVENT_WINSIZEUP = WM_USER + 1093;
			public const int PELRANIX_EVENT_WINSIZEDOWN = WM_USER + 1094;

			public const int PELRANIX_EVENT_PRGCHANGE = WM_USER + 1095;
			public const int PELRANIX_EVENT_STARTCLOSE = WM_USER + 1096;
			public const int PELRANIX_EVENT_TASKCHANGE = WM_USER + 1097;

			public const int PELRANIX_EVENT_CHANGEAPPLICATION = WM_USER + 1104;
			public const int PELRANIX_EVENT_GETACTIVEWINDOW = WM_USER + 1105;
			public const int PELRANIX_EVENT_SETACTIVEWINDOW = WM_USER + 1106;

			public const int PELRANIX_EVENT_AFTER_SELECTEDKEY = WM_USER + 1109;
			public const int PELRANIX_EVENT_SETFOCUS = WM_USER + 1110;
			public const int PELRANIX_EVENT_SELECTKEY = WM_USER + 1111;

			public const int PELRANIX_EVENT_CHECKSTATECHANGE = WM_USER + 1112;

			/// <summary>
			/// The X and Y variants at +1120 and +1121 are separate values from WINSIZECHANGEABS at
			/// +1092, and so are CHANGEWINDOWSIZEABSX and ABSY at +1309 and +1310 from
			/// CHANGEWINDOWSIZEABS at +1307.
			/// </summary>
			public const int PELRANIX_EVENT_WINSIZECHANGEABSX = WM_USER + 1120;
			public const int PELRANIX_EVENT_WINSIZECHANGEABSY = WM_USER + 1121;

			public const int PELRANIX_EVENT_EVENTLOGSTART = WM_USER + 1136;
			public const int PELRANIX_EVENT_EVENTLOGSTOP = WM_USER + 1137;
			public const int PELRANIX_EVENT_PETETRAYREAD = WM_USER + 1138;

			public const int PELRANIX_EVENT_FOCUS = WM_USER + 1184;
			public const int PELRANIX_EVENT_UNFOCUS = WM_USER + 1185;
			public const int PELRANIX_EVENT_SELECT = WM_USER + 1186;
			public const int PELRANIX_EVENT_UNSELECT = WM_USER + 1187;
			public const int PELRANIX_EVENT_SELECTED = WM_USER + 1188;

			public const int PELRANIX_EVENT_GOHOME = WM_USER + 1200;
			public const int PELRANIX_EVENT_GOSTART = WM_USER + 1201;
			public const int PELRANIX_EVENT_GOKEYBOARD = WM_USER + 1202;
			public const int PELRANIX_EVENT_GOYOSOKU = WM_USER + 1203;
			public const int PELRANIX_EVENT_GOPYOSOKU = WM_USER + 1204;
			public const int PELRANIX_EVENT_GOUYOSOKU = WM_USER + 1205;
			public const int PELRANIX_EVENT_MSWGOHOME = WM_USER + 1206;

			public const int PELRANIX_EVENT_TOGGLEAUTOSCAN = WM_USER + 1216;

			public const int PELRANIX_EVENT_NEXTFOCUS = WM_USER + 1232;
			public const int PELRANIX_EVENT_PREVFOCUS = WM_USER + 1233;
			public const int PELRANIX_EVENT_PARENTFOCUS = WM_USER + 1234;

			public const int PELRANIX_EVENT_REDRAW = WM_USER + 1248;

			public const int PELRANIX_EVENT_VERIFY = WM_USER + 1281;
			public const int PELRANIX_EVENT_RELOAD = WM_USER + 1282;

			public const int PELRANIX_EVENT_REGISTERHOMEKEY = WM_USER + 1296;
			public const int PELRANIX_EVENT_REGISTERSTARTKEY = WM_USER + 1297;
			public const int PELRANIX_EVENT_REGISTERYOSOKUKEY = WM_USER + 1298;
			public const int PELRANIX_EVENT_REGISTERPYOSOKUKEY = WM_USER + 1299;
			public const int PELRANIX_EVENT_REGISTERUYOSOKUKEY = WM_USER + 1300;
			public const int PELRANIX_EVENT_REGISTERKEYBOARDKEY = WM_USER + 1301;
			public const int PELRANIX_EVENT_REGISTERYOMIKEY = WM_USER + 1302;
			public const int PELRANIX_EVENT_REGISTERURLYOMIKEY = WM_USER + 1303;
			public const int PELRANIX_EVENT_REGISTERKANJIPALLETKEY = WM_USER + 1304;
			public const int PELRANIX_EVENT_REGISTERAUTORITYKEY = WM_USER + 1305;

			public const int PELRANIX_EVENT_CHANGEWINDOWSIZE = WM_USER + 1306;
			public const int PELRANIX_EVENT_CHANGEWINDOWSIZEABS = WM_USER + 1307;
			public const int PELRANIX_EVENT_SETFONTHIGHTSIZE = WM_USER + 1308;

			public const int PELRANIX_EVENT_CHANGEWINDOWSIZEABSX = WM_USER + 1309;
			public const int PELRANIX_EVENT_CHANGEWINDOWSIZEABSY = WM_USER + 1310;

			public const int PELRANIX_EVENT_REGISTERYOSOKUCOLOR = WM_USER + 1312;
			public const int PELRANIX_EVENT_REGISTERPYOSOKUCOLOR = WM_USER + 1313;
			public const int PELRANIX_EVENT_REGISTERUYOSOKUCOLOR = WM_USER + 1314;
			public const int PELRANIX_EVENT_REGISTERNEXTCANDIDATECOLOR = WM_USER + 1315;
			public const int PELRANIX_EVENT_REGISTERPREVIOUSCANDIDATECOLOR = WM_USER + 1316;
			public const int PELRANIX_EVENT_REGISTERIMECANDIDATECOLOR = WM_USER + 1317;
			public const int PELRANIX_EVENT_REGISTERUSERCANDIDATECOLOR = WM_USER + 1318;

			/// <summary>
			/// Each second colour event is 7 above the first colour event for the same kind, e.g.
			/// +1312 and +1319.
			/// </summary>
			public const int PELRANIX_EVENT_REGISTERYOSOKUCOLOR2 = WM_USER + 1319;
			public const int PELRANIX_EVENT_REGISTERPYOSOKUCOLOR2 = WM_USER + 1320;
			public const int PELRANIX_EVENT_REGISTERUYOSOKUCOLOR2 = WM_USER + 1321;

			public const int PELRANIX_EVENT_REGISTERCOLORS = WM_USER + 1327;

			public const int PELRANIX_EVENT_CANDIDATEDRAW = WM_USER + 1328;
			public const int PELRANIX_EVENT_PCANDIDATEDRAW = WM_USER + 1329;
			public const int PELRANIX_EVENT_UCANDIDATEDRAW = WM_USER + 1330;

			public const int PELRANIX_EVENT_TOGGLE_LOCK = WM_USER + 1331;
			public const int PELRANIX_EVENT_PRESS_LOCKKEY = WM_USER + 1332;

			public const int PELRANIX_EVENT_KEYDOWN = WM_USER + 1344;
			public const int PELRANIX_EVENT_KEYUP = WM_USER + 1345;

			/// <summary>
			/// The nine hard keyboard events fill +1346 to +1354 without gaps, between KEYDOWN and
			/// KEYUP at +1344 and +1345 and PRESSKEYDOWN and PRESSKEYUP at +1355 and +1356.
			/// </summary>
			public const int PELRANIX_EVENT_HARDKEYBOARD_TOGGLE = WM_USER + 1346;
			public const int PELRANIX_EVENT_HARDKEYBOARD_SETFOCUS_YOSOKU = WM_USER + 1347;
			public const int PELRANIX_EVENT_HARDKEYBOARD_SENDTO = WM_USER + 1348;
			public const int PELRANIX_EVENT_HARDKEYBOARD_ZONESELECTINIT = WM_USER + 1349;
			public const int PELRANIX_EVENT_HARDKEYBOARD_ZONESELECTMODE = WM_USER + 1350;
			public const int PELRANIX_EVENT_HARDKEYBOARD_ZONESELECTCHANGE = WM_USER + 1351;
			public const int PELRANIX_EVENT_HARDKEYBOARD_SHOWKEY = WM_USER + 1352;
			public const int PELRANIX_EVENT_HARDKEYBOARD_HIDEKEY = WM_USER + 1353;
			public const int PELRANIX_EVENT_HARDKEYBOARD_RELEASE = WM_USER + 1354;

			public const int PELRANIX_EVENT_PRESSKEYDOWN = WM_USER + 1355;
			public const int PELRANIX_EVENT_PRESSKEYUP = WM_USER + 1356;

			public const int PELRANIX_EVENT_SHOWKEY = WM_USER + 1360;
			public const int PELRANIX_EVENT_HIDEKEY = WM_USER + 1361;

			public const int PELRANIX_EVENT_SHOWAUTHKEY = WM_USER + 1362;
			public const int PELRANIX_EVENT_HIDEAUTHKEY = WM_USER + 1363;

			// 各マネージャのID
			public const int PELRANIX_MACRO_CORE = WM_USER + 1537;
			public const int PELRANIX_MACRO_KEYBD = WM_USER + 1538;
			public const int PELRANIX_MACRO_TRANS = WM_USER + 1539;
			public const int PELRANIX_MACRO_PRED = WM_USER + 1540;
			public const int PELRANIX_MACRO_URL = WM_USER + 1541;

			public const int PELRANIX_EVENT_PROCESSMACRO = WM_USER + 1542;
			public const int PELRANIX_EVENT_PROCESSUNLOCK = WM_USER + 1543;

			// マクロの戻り値
			public const int PELRANIX_MACRO_RET_LOCK = WM_USER + 1789;
			public const int PELRANIX_MACRO_RET_UNLOCK = WM_USER + 1790;

			// @Managerの戻り値
			public const int APPBAR_CALLBACK = WM_USER + 1793;

			// 最大メッセージ
			public const int PELRANIX_MSG_MAX = WM_USER + 2048;
		}
	}
}
