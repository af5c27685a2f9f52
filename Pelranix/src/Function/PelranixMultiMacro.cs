using System;
using System.Windows.Forms;
using Pelranix.CapsuleDll.Lowlevel;
using Pelranix.Data;
using Pelranix.Main;

namespace Pelranix.Function
{
	/// <summary>
	/// 複数のマクロの多重起動を制御する
	/// </summary>
	internal class PelranixMultiMacro
	{
		/// <summary>
		/// Default number of slots one instance may use at the same time.
		/// </summary>
		private const int PELRANIX_MULTIMACRO_MAX 	=	5;
		private PelranixMacro[] pelranixMacros;
		private PelranixGlobalVariable peteglobalvariable = PelranixGlobalVariable.GetInstance();

		//15-06-05 集中ロック時の用
		private string	pelranixLockMacroString;

		// private init as -1;
		private int	macropointer 		=	-1;
		private int	macropointerstart 	=	-1;
		private int	macropointermultiple 	=	-1;

		/// <summary>
		/// コンストラクタ
		/// </summary>
		public PelranixMultiMacro()
		{
			macropointer = 0;
			macropointerstart = 0;
			macropointermultiple = PELRANIX_MULTIMACRO_MAX;
			pelranixMacros = new PelranixMacro[PelranixMacro.PELRANIX_MACROHANDLE_MAX];

			MacroClassInitial();
		}

		/// <summary>
		/// コンストラクタ
		/// </summary>
		/// <param name="start">開始位置</param>
		public PelranixMultiMacro(int start)
		{
			// Outside the range every field stays -1 and pelranixMacros stays null. Near the end of
			// the handle table the instance gets only the slots that are left.
			if ( start >= 0 && start < PelranixMacro.PELRANIX_MACROHANDLE_MAX )
			{
				macropointer = start;
				macropointerstart = start;
				macropointermultiple = Math.Min( PELRANIX_MULTIMACRO_MAX, PelranixMacro.PELRANIX_MACROHANDLE_MAX - start );
				pelranixMacros = new PelranixMacro[PelranixMacro.PELRANIX_MACROHANDLE_MAX];

				MacroClassInitial();
			}
		}

		/// <summary>
		/// コンストラクタ
		/// </summary>
		/// <param name="start">開始位置</param>
		/// <param name="multiple">同時実行数</param>
		public PelranixMultiMacro(int start, int multiple)
		{
			// Requires start+multiple to fit in the handle table, e.g. start 2 and multiple 3 use
			// slots 2 to 4.
			if ( start >= 0 && start < PelranixMacro.PELRANIX_MACROHANDLE_MAX &&
				 multiple > 0 && start+multiple <= PelranixMacro.PELRANIX_MACROHANDLE_MAX )
			{
				macropointer = start;
				macropointerstart = start;
				macropointermultiple = multiple;
				pelranixMacros = new PelranixMacro[PelranixMacro.PELRANIX_MACROHANDLE_MAX];

				MacroClassInitial();
			}
		}

		/// <summary>
		/// 初期化
		/// </summary>
		private void MacroClassInitial()
		{
			for ( int i=0; i<pelranixMacros.Length; i++ )
			{
				pelranixMacros[i] = null;
			}
		}

		/// <summary>
		/// マクロ実行
		/// </summary>
		/// <param name="macro">実行マクロ名</param>
		/// <returns>マクロの実行状態</returns>
		public bool MultiMacroExecStart( string macro )
		{
			// クラスが不正な場合
			if ( macropointer < 0 )
			{
				return false;
			}
			else
			{
				// Lock 解除 [13-12-06h]
				if ( peteglobalvariable.LockKey == IntPtr.Zero )
				{
					// 15-06-05 実行マクロ名保存
					pelranixLockMacroString = macro;

					// An empty slot or a finished macro is reused; only a running macro moves the
					// pointer forward.
					if ( pelranixMacros[macropointer] == null )
					{
						// マクロ実行
						MultiMacroExec( macropointer, macro );
					}
					else
					{
						// マクロが完了している
						if ( pelranixMacros[macropointer].MacroInitStat() == false )
						{
							// マクロ実行
							MultiMacroExec( macropointer, macro );
						}
						// マクロが実行中
						else
						{
							// マクロポインタをオーバーフローしている
							if ( macropointer >= (macropointerstart+macropointermultiple-1) )
							{
								PelranixLogOut.WriteLog ( "MultiMacroExec", "Overflow" );
								return false;
							}
							// A macro that completes in one call frees its slot, so the pointer
							// steps back; one still running keeps the slot.
							macropointer++;

							if ( MultiMacroExec( macropointer, macro ) )
							{
								macropointer--;
							}
						}
					}
				}
				// Lock [13-12-06h]
				else
				{
					// 15-06-05 実行マクロ名の確認追加
					if ( macro != pelranixLockMacroString )
					{
						// 15-06-18 マクロ同時実行モードで行う。
						MultiMacroExec( PelranixEnviroment.PELRANIX_SUBMACROHANDLE, macro, false );
					}
					// 15-06-05 集中ロック解除
					else
					{
						// ロック解除メッセージ
						PelranixTools.PelranixSendMessage ( 
							PelranixMainEvent.WM_PELRANIX_KEYB_TOGGLE_KEYLOCK,
							System.IntPtr.Zero, 
							System.IntPtr.Zero );

						// マクロ終了
						MultiMacroExecLockEndEx();
					}
				}
			}

			return true;
		}

		/// <summary>
		/// 終了化
		/// </summary>
		/// <returns>終了化状態</returns>
		public bool Finalize() 
		{
			// The loop covers the instance's own slots, from its start for macropointermultiple
			// slots, the same bound as in MultiMacroExecStart.
			for ( int i=macropointerstart; i<macropointerstart+macropointermultiple; i++ )
			{
				if ( pelranixMacros[i] != null )
				{
					if ( pelranixMacros[i].MacroInitStat() == true )
					{
						pelranixMacros[i].Finalize();
						pelranixMacros[i] = null;
					}
				}
			}

			return true;
		}

		/// <summary>
		/// マクロ実行
		/// </summary>
		/// <param name="pmHandle">マクロのハンドル</param>
		/// <param name="macro">実行マクロ名</param>
		/// <returns>マクロが最後まで完結したかどうか(true:完結、false:マクロ実行中)</returns>
		private bool MultiMacroExec( int pmHandle, string macro )
		{
			return	this.MultiMacroExec( pmHandle, macro, true );
		}

		/// <summary>
		/// マクロ実行
		/// </summary>
		/// <param name="pmHandle">マクロのハンドル</param>
		/// <param name="macro">実行マクロ名</param>
		/// <param name="lockexecf">Lockマクロを実行するかどうかのフラグ</param>
		/// <returns>マクロが最後まで完結したかどうか(true:完結、false:マクロ実行中)</returns>
		private bool MultiMacroExec( int pmHandle, string macro , bool lockexecf)
		{
			// Any object already in the slot is replaced without Finalize.
			pelranixMacros[pmHandle] = new PelranixMacro( pmHandle );
			pelranixMacros[pmHandle].Initialize( macro );
			if ( pelranixMacros[pmHandle].ExecMacro( true, lockexecf ) )
			{
				pelranixMacros[pmHandle].Finalize();
				pelranixMacros[pmHandle] = null;
				return	true;
			}

			return	false;
		}

		/// <summary>
		/// マクロL-Lock解除
		/// </summary>
		public void MultiMacroExecLockEnd()
		{
			// Taskが存在するかどうか確認する。
			if ( macropointer >= 0 )
			{
				if ( pelranixMacros[macropointer] != null )
				{
					// Plockマクロが実行中か確認する。
					if ( pelranixMacros[macropointer].IsPelranixLockMacroCancel() == true )
					{
						// 中止マクロ実行
						MultiMacroExec( PelranixEnviroment.PELRANIX_SUBMACROHANDLE, "Direct(Esc)", false );

						pelranixMacros[macropointer].Finalize();
						pelranixMacros[macropointer] = null;
						if ( macropointer > macropointerstart )
						{
							macropointer--;
						}
					}
					// Plockマクロが実行中でない場合は、Lock解除マクロを実行する。
					else
					{
						MultiMacroExecLockEndEx();
					}
				}
			}

		}

		/// <summary>
		/// マクロL-Lock解除(Plockマクロ実行中以外)
		/// </summary>
		private void MultiMacroExecLockEndEx()
		{
			if ( macropointer >= 0 && pelranixMacros[macropointer] != null )
			{
				// ExecMacro(false) runs the lock-release part; the slot is freed only when it
				// reports completion.
				bool	bRet = pelranixMacros[macropointer].ExecMacro(false);
				if ( bRet == true )
				{
					pelranixMacros[macropointer].Finalize();
					pelranixMacros[macropointer] = null;
					if ( macropointer > macropointerstart )
					{
						macropointer--;
					}
				}
			}
		}
	}
}
