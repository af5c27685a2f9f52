using Pelranix.Data;

namespace Pelranix.CapsuleDll.Common
{
	/// <summary>
	///	Pelranix メインウィンドウへ送るメッセージ (PelranixMainEvent が処理する番号)
	/// </summary>
	internal enum PelranixWndMsg : uint
	{
		PELRANIX_EXIT_ABORT = PelranixEventMessage.PELRANIX_EVENT_PETEQUIT,		// WM_PELRANIX_MAIN_EXIT
		PELRANIX_OPT_PRED1 = Main.PelranixMainEvent.WM_PELRANIX_KEYB_PYOSOKU_SHOW,
		/// <summary>
		/// Literal numbers that must stay equal to WM_PELRANIX_KEYB_AUTHORITY_SHOW and _HIDE in
		/// PelranixMainEvent.
		/// </summary>
		PELRANIX_SET_LIC_FULL = 2386,											// WM_PELRANIX_KEYB_AUTHORITY_SHOW
		PELRANIX_SET_LIC_PART = 2387,											// WM_PELRANIX_KEYB_AUTHORITY_HIDE
	}

	/// <summary>
	///	キーボードマクロの機能番号 (終了マクロ)
	/// </summary>
	internal enum KeybFuncId : uint
	{
		PELRANIX_KEYB_EXIT = PelranixEventMessage.PELRANIX_CORE_MACRO_PETEQUIT,
		PELRANIX_KEYB_REQUEST_EXIT = PelranixEventMessage.PELRANIX_EVENT_PETEQUIT,
		/// <summary>
		/// Same value as PELRANIX_KEYB_REQUEST_EXIT, since both come from PELRANIX_EVENT_PETEQUIT.
		/// </summary>
		PELRANIX_KEYB_ABORT_EXIT = PelranixWndMsg.PELRANIX_EXIT_ABORT,
	}
}
