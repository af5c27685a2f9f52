using Pelranix.Data;

namespace Pelranix.CapsuleDll.Lowlevel
{
	/// <summary>
	///	共通定義
	/// </summary>
	internal class PelranixDefs
	{
		// カウンタの種類 (PelranixLogOut.AddCounter) : 直接入力
		public const uint C_KEYIN = 2;

		// OS の種類 (PelranixTools.OsType)
		public enum OSVersion : uint
		{
			/// <summary>
			/// WINDOWS_2003 takes the value of PelranixTools.WIN2000, so a test for one also
			/// matches the other.
			/// </summary>
			WINDOWS_2003 = PelranixTools.WIN2000,
			WINXP = PelranixTools.WINXP,
			WINDOWS_VISTA = PelranixTools.WINVISTA,
		}
	}

	/// <summary>
	///	キーボードウィンドウが処理する Windows メッセージ
	/// </summary>
	internal class PelranixGlobalMessage
	{
		public const uint WM_CREATE = 0x0001;
		public const uint WM_PAINT = 0x000F;
		public const uint WM_ERASEBKGND = 0x0014;
		public const uint WM_NCCREATE = 0x0081;
		public const uint WM_NCMOUSEMOVE = 0x00A0;
		public const uint WM_NCLBUTTONDOWN = 0x00A1;
		public const uint WM_NCLBUTTONUP = 0x00A2;
		public const uint WM_MOUSEMOVE = 0x0200;
		public const uint WM_LBUTTONDOWN = 0x0201;
		public const uint WM_LBUTTONUP = 0x0202;
	}

	/// <summary>
	///	スキャンからメインウィンドウへ送るコマンド (PelranixMainEvent が処理する番号)
	/// </summary>
	internal enum PelranixKeybCmd : uint
	{
		/// <summary>
		/// Each value is a message number PelranixMainEvent switches on, and it follows that
		/// constant when it changes.
		/// </summary>
		KEYBOARD_AUTO_SCAN = Main.PelranixMainEvent.WM_IPC_KEYB_KEY_UP,				// 次のキーへ
		KEYBOARD_RESET_SCANTIMER = Main.PelranixMainEvent.WM_PELRANIX_KEYB_TOGGLE_KEYLOCK,	// ロックを外し通常のスキャン間隔へ
		KEYBOARD_LOCK_RESET = Main.PelranixMainEvent.WM_PELRANIX_MACRO_EXEC_LOCK_END,		// ロック中のマクロを終える
	}

	/// <summary>
	///	戻り値
	/// </summary>
	internal class ErrCode
	{
		public enum GLOBALERRORCODE : int
		{
			/// <summary>
			/// Only this member is fixed here. The lock codes take their values from
			/// PelranixEventMessage.
			/// </summary>
			SYSTEM_SIKKAISEI = -1,
			LOCK_ON = PelranixEventMessage.PELRANIX_MACRO_RET_LOCK,
			LOCK_OFF = PelranixEventMessage.PELRANIX_MACRO_RET_UNLOCK,
		}
	}
}
