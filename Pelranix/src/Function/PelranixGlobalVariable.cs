using System;

namespace Pelranix.Function
{
	/// <summary>
	///	PelranixGlobalVariable.PelranixGlobalVariable(Ver2.0)
	///		Peteのグローバル変数管理
	/// </summary> 
	public class PelranixGlobalVariable
	{
		//----------------------------------
		// staticフィールド
		//----------------------------------
		/// <summary>
		///	PelranixGlobalVariable.インスタンス
		/// </summary>
		private static PelranixGlobalVariable pelranixGlobalVariable;

		//----------------------------------
		// フィールド
		//----------------------------------
		//OSのバージョン
		public UInt32 OsType;

		/// <summary>
		///	Saved_hWndActive.値をセットするフィールド
		/// </summary>
		public IntPtr Saved_hWndActive = (IntPtr)0;
		/// <summary>
		///	HomeKey.値をセットするフィールド
		/// </summary>
		public IntPtr HomeKey = (IntPtr)0;
		/// <summary>
		///	KeyboardKey.値をセットするフィールド
		/// </summary>
		public IntPtr KeyboardKey = (IntPtr)0;
		/// <summary>
		///	StartKey.値をセットするフィールド
		/// </summary>
		public IntPtr StartKey = (IntPtr)0;
		/// <summary>
		/// PreFocusedWindow.値をセットするフィールド
		/// </summary>
		public IntPtr focus = (IntPtr)0;
		/// <summary>
		///	LockKey.値をセットするフィールド
		/// </summary>
		public IntPtr LockKey = (IntPtr)0;
		/// <summary>
		///	SavedApplication.値をセットするフィールド
		/// </summary>
		public string SavedApplication;
		/// <summary>
		///	HaltKey.値をセットするフィールド
		/// </summary>
		public bool HaltKey = false;
		/// <summary>
		///	LockStr.値をセットするフィールド
		/// </summary>
		public string LockStr;
		/// <summary>
		///	SameGroup.値をセットするフィールド
		/// </summary>
		public UInt32 SameGroup;
		/// <summary>
		///	タイマー用カウンタ
		/// </summary>
		public int TimerCt = 0;
		/// <summary>
		///	CountLockInterval.値をセットするフィールド
		/// </summary>
		public int CountLockInterval = 0;
		/// <summary>
		///	TimerInterval.値をセットするフィールド
		/// </summary>
		public int TimerInterval = 6;
		/// <summary>
		///	TimerCtDefault.値をセットするフィールド
		/// </summary>
		public int TimerCtDefault = -8;
		/// <summary>
		///	Timer.値をセットするフィールド
		/// </summary>
		public UInt32 Timer = 0;
		/// <summary>
		///	TimerFlag.値をセットするフィールド
		/// </summary>
		public bool TimerFlag = false;
		/// <summary>
		///	SaveTimerFlag.値をセットするフィールド
		/// </summary>
		public bool SaveTimerFlag = false;
		/// <summary>
		///	SaveTimerInterval.値をセットするフィールド
		/// </summary>
		public int SaveTimerInterval = 6;
		/// <summary>
		///	SaveTmIval.値をセットするフィールド
		/// </summary>
		public int SaveTmIval = -1;
		/// <summary>
		///	dwInputThread.値をセットするフィールド
		/// </summary>
		public int dwInputThread = 0;

		/// <summary>
		/// 最低押下時間判定
		/// </summary>
		public bool PressFlag = false;

		//	パケットキー押下表示フラグ
		public bool PresskeySendFlag = false;

		/// <summary>
		/// These three flags have no default other than false and are not set by ReadSetting, so
		/// they keep whatever other code last assigned.
		/// </summary>
		public bool BrowserStartf = false;
		public bool BrowserSuspendf = false;
		public bool PelranixExitFlag = false;

		/// <summary>
		///	MoveMode.値をセットするフィールド
		/// </summary> 
		public uint MoveMode = 1;
		/// <summary>
		///	PelranixBrowseScanInfo.値をセットするフィールド
		/// </summary> 
		public int PelranixBrowseScanInfo = 0;

		/// <summary>
		///	最後に操作したときのウィンドウハンドラ
		/// </summary> 
		public IntPtr last = (IntPtr)0;

		/// <summary>
		///	PelranixMainDialogのクラス名
		/// </summary> 
		public string PelranixMainDialogClassName = null;

		//VK_MOUSEMOVE用
		/// <summary>
		///	マウス移動数
		/// </summary>
		public int MouseMoveValue = 10;

		/// <summary>
		/// Public, so GetInstance is not the only way to get an instance; a directly constructed
		/// object does not share state with the one GetInstance returns.
		/// </summary>
		public PelranixGlobalVariable() {

		}

		/// <summary>
		/// PelranixGlobalVariableのインスタンスを返す
		/// </summary> 
		public static PelranixGlobalVariable GetInstance() {
			// Lazy creation without a lock: two threads calling this at once could each build an
			// instance, and one would be lost.
			if (pelranixGlobalVariable == null) {
				pelranixGlobalVariable = new PelranixGlobalVariable();
			}
			return pelranixGlobalVariable;
		}

		/// <summary>
		/// PelranixReadSettingクラスの値を取得する
		/// </summary> 
		public void ReadSetting() {
			var petereadsetting = Pelranix.Data.PelranixReadSetting.GetInstance();

			//OsTypeが0は初期値であり、設定ファイルより指定されないときはPeteTools::OsTypeの値をセットする
			if (petereadsetting.OsType != 0) {
				// Zero means the setting file gave no OS type, so the value detected by
				// PelranixTools is used instead.
				this.OsType = petereadsetting.OsType;
			} else {
				this.OsType = Pelranix.CapsuleDll.Lowlevel.PelranixTools.OsType;
			}
			// These overwrite the field defaults (TimerInterval 6, TimerCtDefault -8) with
			// whatever the settings hold, including zero or negative values.
			this.TimerFlag = petereadsetting.TimerFlag;
			this.TimerInterval = petereadsetting.TimerInterval;
			this.TimerCtDefault = petereadsetting.TimerCtDefault;
			this.SameGroup = petereadsetting.PelranixSameGroupMax;

			//VK_MOUSEMOVE用
			this.MouseMoveValue = petereadsetting.MouseMoveValue;
		}
	}
}
