/*
 * Lists visible, unowned, titled top-level windows as task candidates and brings a chosen one to
 * the front. GetProcessList walks every top-level window through PelranixWinAPI.FindWindowEx. It
 * drops windows that are owned, hidden, untitled, this program's own, or on fixed title and class
 * lists. When asked, TaskChange first posts a WM_IPC_MACRO message through PelranixTools, choosing
 * it by whether the target or the current foreground window is the browser. IsPelranixBrowser
 * makes that test with a substring match on the class name.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Text;
using System.Windows.Forms;

using RECT = Pelranix.Data.RECT;
using Pelranix.CapsuleDll.Lowlevel;
using Pelranix.Data;
using Pelranix.Main;

namespace Pelranix.Function
{
	/// <summary>
	/// プロセス情報用クラス
	/// </summary>
	internal class PelranixProcessData
	{
		/// <summary>
		/// Holds the title and handle of one listed top-level window; the handle is a window
		/// handle, not a process id.
		/// </summary>
		public string title;
		public IntPtr MainWindowHandle = IntPtr.Zero;
	}

	/// <summary>
	/// プロセス制御類似処理クラス
	/// </summary>
	internal class PelranixProcess
	{
		/// <summary>
		/// プロセス取得
		/// </summary>
		public List<PelranixProcessData> GetProcessList()
		{
			// ウィンドウ探索
			List<PelranixProcessData>	processList = new List<PelranixProcessData>();

			// Each pass feeds the previous handle back as the child-after argument, so the loop
			// visits the top-level windows in turn until FindWindowEx returns zero.
			for ( IntPtr hWin = PelranixWinAPI.FindWindowEx( IntPtr.Zero, IntPtr.Zero, IntPtr.Zero, IntPtr.Zero );
				hWin != IntPtr.Zero;
				hWin = PelranixWinAPI.FindWindowEx( IntPtr.Zero, hWin, IntPtr.Zero, IntPtr.Zero ) )
			{
				if (PelranixWinAPI.GetNextWindow ( hWin, 4 ) != IntPtr.Zero		||	// Owner (GW_OWNER)	: 所有者 最初のオーナー ウインドウが返される
						PelranixWinAPI.IsWindowVisible( hWin ) != true	||
						PelranixWinAPI.GetWindowTextLength( hWin ) <= 0 )
				{
					continue;
				}

				// One 256-character buffer serves both lookups; the title is copied into strTitle
				// before the class name overwrites the buffer.
				StringBuilder title_class = new StringBuilder( 256 );

				// get window title
				PelranixTools.PelranixGetWindowText( hWin, title_class, title_class.Capacity );
				string	strTitle = title_class.ToString();

				if ( strTitle == PelranixEnviroment.PelranixWindowName 
					|| strTitle == PelranixEnviroment.PelranixClassName 
					|| strTitle == PelranixEnviroment.ProgramManager
					|| strTitle == "Bing デスクトップ"
					)
				{
					continue;
				}

				// get window class
				// クラス名: CoreWindow、タイトル: Microsoft Edge
				// クラス名: CoreWindow、タイトル: Microsoft Text Input Application
				// クラス名: Windows.UI.Core.CoreWindow、タイトル: Windows シェル エクスペリエンス ホスト
				PelranixTools.PelranixGetClassName( hWin, title_class, title_class.Capacity );

				// A window is dropped only when the class matches exactly and the title is one of
				// those listed; other windows of that class stay in the list.
				if ( title_class.ToString() == "Windows.UI.Core.CoreWindow" 
					&& (strTitle == "Microsoft Edge" 
					|| strTitle == "Microsoft Text Input Application" 
					|| strTitle == "Microsoft Store" 
					|| strTitle == "Windows の既定のロック画面" 
					|| strTitle == "Cortana" 
					|| strTitle == "スタート" 
					|| strTitle == "Windows シェル エクスペリエンス ホスト" 
					)
					)
				{
					continue;
				}
				PelranixProcessData	processData = new PelranixProcessData();
				processData.title = strTitle;
				processData.MainWindowHandle = hWin;
				processList.Add(processData);
			}
			return processList;
		}

		/// <summary>
		/// タスク切り替え。※Browserへのマクロ発行モードなし
		/// </summary>
		/// <param name="processdata">プロセス情報</param>
		public void TaskChange( PelranixProcessData processdata )
		{
			// ここでは、PelranixBrowserへのマクロ発行モードは未サポート
			TaskChange( processdata.MainWindowHandle, false );
		}

		/// <summary>
		/// タスク切り替え。※Browserへのマクロ発行モードあり
		/// </summary>
		/// <param name="processdata">プロセス情報</param>
		public void TaskChange( PelranixProcessData processdata, bool pelranixBrowsef )
		{
			TaskChange( processdata.MainWindowHandle, pelranixBrowsef );
		}

		/// <summary>
		/// タスク切り替え。※Browserへのマクロ発行モードなし
		/// </summary>
		/// <param name="Hwnd">プロセスのウィンドウハンドル</param>
		public void TaskChange ( IntPtr Hwnd )
		{
			// ここでは、PelranixBrowserへのマクロ発行モードは未サポート
			TaskChange( Hwnd, false );
		}

		/// <summary>
		/// タスク切り替え。※Browserへのマクロ発行モードあり
		/// </summary>
		/// <param name="Hwnd">プロセスのウィンドウハンドル</param>
		public void TaskChange ( IntPtr Hwnd, bool pelranixBrowsef )
		{
			// タスクのウィンドウハンドルの情報を取得
			StringBuilder title_class = new StringBuilder( 256 );
			PelranixTools.PelranixGetWindowText( Hwnd, title_class, title_class.Capacity );

			// PelranixBrowserへマクロを発行する処理
			if ( pelranixBrowsef == true )
			{
				// If the target is the browser, its key configuration goes with the URL message as
				// an ANSI string in unmanaged memory. Otherwise, if the browser is the window
				// being left, the suspend message goes with the "NULL" string. Switching between
				// two non-browser windows posts nothing.
				if ( IsPelranixBrowser ( Hwnd ) == true )
				{
					// Rasterバンクを開く
					PelranixReadSetting pelranixSetting = PelranixReadSetting.GetInstance();
					PelranixTools.PelranixPostMessage ( 
						PelranixMainEvent.WM_IPC_MACRO,
						new System.IntPtr ( PelranixMainEvent.WM_PELRANIX_MAIN_MACRO_BROWSER_URL ), 
						Marshal.StringToHGlobalAnsi( pelranixSetting.PelranixBrowserKeyCfg ) );
				}
				else if ( IsPelranixBrowser ( PelranixWinAPI.GetForegroundWindow() ) == true )
				{
					// Rasterバンクを閉じる
					PelranixTools.PelranixPostMessage ( 
						PelranixMainEvent.WM_IPC_MACRO,
						new System.IntPtr ( PelranixMainEvent.WM_PELRANIX_MAIN_MACRO_BROWSER_SUSPEND ), 
						Marshal.StringToHGlobalAnsi( nopLoadCfg ) );
				}
			}

			// 最小化しているタスクは、実行スクリーンに表示する
			if ( PelranixWinAPI.IsIconic( Hwnd ) == true )
			{
				// Only a minimized window is restored before the switch; a window already shown
				// keeps its size and position.
				PelranixWinAPI.ShowWindow( Hwnd, 9 );
			}

			// タスクを切り替える
			PelranixWinAPI.SetForegroundWindow ( Hwnd );
			// 最前面に表示
			PelranixWinAPI.BringWindowToTop ( Hwnd );
		}

		/// <summary>
		/// タスク候補から、ブラウザのプロセスを取得する
		/// </summary>
		/// <param name="taskcandidatelist">プロセスのタスクのリスト</param>
		public PelranixProcessData GetPelranixBrowserProcess ( List<PelranixProcessData> taskcandidatelist )
		{
			// Returns the first candidate whose class matches, or null when none does, including
			// for an empty list.
			foreach ( PelranixProcessData taskprocess in taskcandidatelist )
			{
				// ブラウザかどうか
				if ( IsPelranixBrowser( taskprocess.MainWindowHandle ) == true )
				{
					return taskprocess;
				}
			}
			return null;
		}
		
		/// <summary>
		/// ブラウザかどうか？
		/// </summary>
		/// <param name="Hwnd">プロセスのウィンドウハンドル</param>
		public Boolean IsPelranixBrowser ( IntPtr Hwnd )
		{
			// タスクのウィンドウハンドルの情報を取得
			StringBuilder title_class = new StringBuilder( 256 );
			// Uses Contains rather than equality, so any class name that includes
			// PelranixBrowserClassName, such as a longer name with a suffix, counts as the
			// browser.
			PelranixTools.PelranixGetClassName( Hwnd, title_class, title_class.Capacity );

			// Browserかどうか
			if ( title_class.ToString().Contains( PelranixEnviroment.PelranixBrowserClassName ) )
			{
				return true;
			}

			return false;
		}

		/// <summary>
		/// Sent in place of a configuration name with the suspend message.
		/// </summary>
		private static string nopLoadCfg = "NULL";
	}
}
