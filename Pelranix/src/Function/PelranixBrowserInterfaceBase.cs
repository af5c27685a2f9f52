/*
 * Sends newline-terminated text commands to the browser process through a shared-memory channel
 * named "PelranixToBrowser". PelranixBrowserInterfaceBase hands the memory id and sizes to its
 * PelranixComnMemThreadBase base through overrides backed by settable properties.
 * PelranixBrowserSend is a lazily created singleton that holds one static channel instance.
 * Initialize and Finalize forward to the channel, and BrowserSetParam sends the startup block. The
 * other Browser* methods send a single command, and only while
 * PelranixGlobalVariable.BrowserStartf is true. Finalize sends the exit sequence before the
 * channel itself is finalized.
 */
using System;
using Pelranix.Data;
using Pelranix.CapsuleDll.Display;
using Pelranix.CapsuleDll.Lowlevel;
using Pelranix.Common.CommonMemory;

namespace Pelranix.Function
{
	/// <summary>
	/// PelranixBrowserとのインタフェースクラスの基底クラス
	/// 15-06-12 キー文字コードの入力のために、文字列型に修正。
	/// </summary>
	internal class PelranixBrowserInterfaceBase : PelranixComnMemThreadBase
	{
		/// <summary>
		/// Both sizes start at 0, and PelranixBrowserSend sets neither, so the base reads 0 for
		/// them unless a caller sets the properties.
		/// </summary>
		private string memID;
		private int writeMemSize = 0;
		private int readMemSize = 0;

		/// <summary>
		/// The base reads the id through this override, so MemID must be set before Initialize;
		/// PelranixBrowserSend sets it in its constructor.
		/// </summary>
		protected override string GetId() { return memID; }
		public string MemID 
		{ 
			get
			{
				return memID;
			}
			set
			{
				memID = value;
			}
		}
		// PelranixBrowserでは、Writeだけ	
		protected override int GetWriteMemSize() { return writeMemSize; }
		public int WriteMemSize 
		{ 
			get
			{
				return writeMemSize;
			}
			set
			{
				writeMemSize = value;
			}
		}
		// PelranixBrowserでは、Writeだけ	
		protected override int GetReadMemSize() { return readMemSize; } 
		public int ReadMemSize 
		{ 
			get
			{
				return readMemSize;
			}
			set
			{
				readMemSize = value;
			}
		}

	}

	/// <summary>
	/// PelranixBrowserへの送信関連処理
	/// </summary>
	internal class PelranixBrowserSend
	{
		/// <summary>
		/// Static, so every caller shares one channel; the constructor sets its MemID the first
		/// time GetInstance runs.
		/// </summary>
		private static PelranixBrowserInterfaceBase pelranixBrowserInterfaceBase = new PelranixBrowserInterfaceBase();
		private static PelranixGlobalVariable peteglobalvariable = PelranixGlobalVariable.GetInstance();
		private static PelranixReadSetting pelranixSetting = PelranixReadSetting.GetInstance();
		private static PelranixBrowserSend pelranixBrowserSend=null;
		/// <summary>
		/// Read by BrowserSetParam for the hard key and multi switch flags.
		/// </summary>
		private PelranixHardKeyb petehardkeyb = PelranixHardKeyb.GetInstance();

		/// <summary>
		/// コンストラクタ
		/// </summary>
		private PelranixBrowserSend() 
		{ 
			// ここでメモリidをセットしている
			pelranixBrowserInterfaceBase.MemID = "PelranixToBrowser";
			// Peteからの送信データは、メモリはないので、WriteMemSizeの指定もしない
		}

		/// <summary>
		/// クラスのインスタンスを取得する
		/// </summary>
		/// <returns>クラスのインスタンス</returns>
		public static PelranixBrowserSend GetInstance()
		{
			// Created on the first call; later calls return the same object.
			if( pelranixBrowserSend == null ) { pelranixBrowserSend = new PelranixBrowserSend(); }
			return pelranixBrowserSend;
		}


		/// <summary>
		/// 初期化
		/// </summary>
		/// <returns>初期化状態</returns>
		public bool Initialize()
		{
			return pelranixBrowserInterfaceBase.Initialize();
		}

		/// <summary>
		/// 終了化
		/// </summary>
		/// <returns>終了化状態</returns>
		public bool Finalize() 
		{
			// PelranixBrowserを終了する
			PelranixBrowserFinish();

			// PelranixBrowserFinish runs first, so its thread exit and Exit command use the
			// channel before it is finalized.
			return pelranixBrowserInterfaceBase.Finalize();
		}

		/// <summary>
		/// PelranixBrowserを終了する
		/// </summary>
		private void PelranixBrowserFinish()
		{
			// ブラウザが起動していたら、ブラウザ終了
			// ブラウザが起動していなくても、スレッド終了パケットを送る。(2019/8/16)
			{
				// スレッド終了
				pelranixBrowserInterfaceBase.ThreadExit(); 

				// ThreadExit above runs even if the browser never started. The Exit command goes
				// only to a started browser, and BrowserStartf is cleared first, so the Browser*
				// methods stop sending from here on. The exit is written synchronously with no
				// write retries and 50 read retries.
				if ( true == peteglobalvariable.BrowserStartf )
				{
					peteglobalvariable.BrowserStartf = false;
					peteglobalvariable.PelranixExitFlag = true;

					// データ送信
					pelranixBrowserInterfaceBase.WriteRetryCount = 0;
					pelranixBrowserInterfaceBase.ReadRetryCount = 50;
					pelranixBrowserInterfaceBase.SyncMemWriteAndRead ( "Exit" );
				}
			}
		}

		/// <summary>
		/// PelranixBrowserの起動前に呼び出す、パラメータをセットする
		/// 15-06-12 キー文字コードの入力のために、文字列型に修正。
		/// </summary>
		/// <param name="sStartBrowserPage">MacroBrowserコマンドで起動時に指定したページのURL</param>
		public void BrowserSetParam( string sStartBrowserPage )
		{
			// Starts from the configured scan speed. For example, a setting of 800 becomes 0 when
			// a hard key is in use and TimerInterval is 0, and any negative setting is clamped to
			// 0. The result is stored in PelranixBrowseScanInfo and sent as ScanSpeed.
			peteglobalvariable.PelranixBrowseScanInfo = pelranixSetting.PelranixBrowserScanSpeed;

			// ハードキー、マルチスイッチ、タイマー使用時に、タイマー間隔が0なら手動スキャン
			// 11-12-21 Added.
			if ( true == petehardkeyb.HardKeyFlag ||
				true == petehardkeyb.MultiSwitch ||
				true == peteglobalvariable.TimerFlag )
			{
				if ( 0 == peteglobalvariable.TimerInterval )
				{
					peteglobalvariable.PelranixBrowseScanInfo = 0;
				}
			}
			if ( peteglobalvariable.PelranixBrowseScanInfo < 0 )
			{
				peteglobalvariable.PelranixBrowseScanInfo = 0;
			}

			// StartBrowserに指定された起動時のURL
			string	sPelranixUrl = pelranixSetting.PelranixBrowserHome;
			if ( sStartBrowserPage.Length > 7 )
			{
				// MacroBrowserコマンドの指定がある場合、指定されたページを開く
				sPelranixUrl = sStartBrowserPage;	// Rev.2.2.130以降
			}

			// PelranixBrowser起動
			// スキャン速度を設定して、起動する
			string sWriteData = String.Format(
        				"Set FontSize {0}\n" +						/* フォントサイズを設定する */
						"Set Bold {1}\n" +							/* フォント太さを設定する太字はTrue */
        				"Set ScanSpeed {2}\n" +						/* スキャン速度設定ms0=手動 */
        				"Set TimerSameGroup {3}\n" +
        				"Set TimerWait {4}\n" +						/* マイナス数値は、ディレイカウント */
        				"Set MacroAtInput {5}\n" +
        				"Set MacroAtInputEnd {6}\n" +
        				"Set MacroAtEnd {7}\n" +
        				"Event Url {8}\n" +
                        "Go TopMenu\n" +
        				"Start Scan\n",
					pelranixSetting.PelranixBrowserFontSize,				// 以下の値
					pelranixSetting.PelranixBrowserFontBold?"True":"False",
					peteglobalvariable.PelranixBrowseScanInfo,
					pelranixSetting.PelranixSameGroupMax,
					-peteglobalvariable.TimerCtDefault,
					pelranixSetting.PelranixBrowserMacroAtInput,
					pelranixSetting.PelranixBrowserMacroAtInputEnd,
					pelranixSetting.PelranixBrowserMacroAtEnd,
					sPelranixUrl );

			// データ送信
			pelranixBrowserInterfaceBase.AsyncMemWriteAndRead( sWriteData );
		}

		/// <summary>
		/// PelranixBrowserのページを初期状態のページに戻す
		/// </summary>
		public void BrowserGoHome()
		{
			// Browserが起動していたかどうか確認
			if ( true == peteglobalvariable.BrowserStartf )
			{
				// データ送信
				pelranixBrowserInterfaceBase.AsyncMemWriteAndRead( 
					"Go TopMenu\n");
			}
		}

		/// <summary>
		/// PelranixBrowserのマウスクリックと同じ状態にする
		/// </summary>
		public void BrowserOnClick()
		{
			// Browserが起動していたかどうか確認
			if ( true == peteglobalvariable.BrowserStartf )
			{
				// データ送信
				pelranixBrowserInterfaceBase.AsyncMemWriteAndRead( 
					"Event Click\n");
			}
		}

		/// <summary>
		/// PelranixBrowserの次のスキャン状態にする
		/// </summary>
		public void BrowserOnNext()
		{
			// Browserが起動していたかどうか確認
			if ( true == peteglobalvariable.BrowserStartf )
			{
				// データ送信
				pelranixBrowserInterfaceBase.AsyncMemWriteAndRead( 
					"Event Next\n");
			}
		}

		/// <summary>
		/// PelranixBrowserの前のスキャン状態にする
		/// </summary>
		public void BrowserOnBack()
		{
			// Browserが起動していたかどうか確認
			if ( true == peteglobalvariable.BrowserStartf )
			{
				// データ送信
				pelranixBrowserInterfaceBase.AsyncMemWriteAndRead( 
					"Event Back\n");
			}
		}

		/// <summary>
		/// PelranixBrowserのスキャン動作を停止する
		/// </summary>
		public void BrowserStopScan()
		{
			// Browserが起動していたかどうか確認
			if ( true == peteglobalvariable.BrowserStartf )
			{
				// データ送信
				pelranixBrowserInterfaceBase.AsyncMemWriteAndRead(
					"Stop Scan\n");
			}
		}

		/// <summary>
		/// PelranixBrowserにURLを送信する
		/// </summary>
		public void BrowserSendUrl(string url)
		{
			// Browserが起動していたかどうか確認
			if (peteglobalvariable.BrowserStartf)
			{
				// The URL is inserted as is, in the same Event Url form that BrowserSetParam uses
				// for its start page.
				string s = string.Format("Event Url {0}\n", url);
				// データ送信
				pelranixBrowserInterfaceBase.AsyncMemWriteAndRead(s);
			}
		}
	}
}
