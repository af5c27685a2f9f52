/*
 * Declares Win32 constants, P/Invoke signatures for kernel32, user32 and Imm32, and the INPUT
 * structure family used by SendInput, all as static members of one internal class. The private
 * imports FindWindowExW and GetWindow are reached through the public wrappers FindWindowEx and
 * GetNextWindow, which pass their arguments on unchanged. The wrappers keybd_eventR, mouse_eventR
 * and SendInputR each write two entries through PelranixLogOut, then forward their arguments to
 * the matching import and return its result.
 */
using System;
using System.Windows.Forms;
using System.Runtime.InteropServices;
using System.Drawing.Printing;
using System.Text;
using Pelranix.Data;

namespace Pelranix.CapsuleDll.Lowlevel
{
	/// <summary>
	/// PelranixWinAPI の概要の説明です。
	/// </summary>
	/// 
	internal class PelranixWinAPI
	{
#region 定数定義

		//*----------------------
		//* constant 定数
		//*----------------------
		public const int KEYEVENTF_KEYDOWN = 0x0000;
		/// <summary>
		/// KEYEVENTF_KEYDOWN is zero, so a key press is simply the absence of the KEYUP bit. KEYUP
		/// and EXTENDEDKEY are bits that can be combined with OR, e.g. 0x0002 | 0x0001 = 0x0003
		/// releases an extended key.
		/// </summary>
		public const int KEYEVENTF_KEYUP = 0x0002;
		public const int KEYEVENTF_EXTENDEDKEY = 0x0001;

		private const int VK_KANJI = 0x19;
		public const int VK_SHIFT = 0x10;
		public const int VK_CONTROL = 0x11;
		public const int VK_MENU = 0x12;

		/// <summary>
		/// WM_CLOSE asks a window to close, while WM_QUIT in a thread's queue ends that thread's
		/// message loop.
		/// </summary>
		public const uint WM_CLOSE = 0x0010;
		public const uint WM_QUIT = 0x0012;

		/// <summary>
		/// Mouse flags are bits combined with OR; LEFTDOWN | LEFTUP = 0x0006 presses and releases
		/// the left button in a single mouse_event call.
		/// </summary>
		public const int MOUSEEVENTF_MOVE = 0x0001;
		public const int MOUSEEVENTF_LEFTDOWN = 0x0002;
		public const int MOUSEEVENTF_LEFTUP = 0x0004;
		public const int MOUSEEVENTF_RIGHTDOWN = 0x0008;
		public const int MOUSEEVENTF_RIGHTUP = 0x0010;
		public const int MOUSEEVENTF_MIDDLEDOWN = 0x0020;
		public const int MOUSEEVENTF_MIDDLEUP = 0x0040;

		private const int INPUT_MOUSE    = 0;
		/// <summary>
		/// Values for INPUT.type; they select which member of INPUTUNION the API reads.
		/// </summary>
		public const int INPUT_KEYBOARD = 1;
		public const int INPUT_HARDWARE = 2;

#endregion 定数定義

#region メッセージ定義

		//*----------------------
		//* API 定義
		//*----------------------
		// 16bit kernel
		[DllImport("kernel32.dll", SetLastError = true)]
		public static extern uint GetModuleFileName(
			[In] IntPtr hModule,
			[Out] StringBuilder lpFilename,
			[In][MarshalAs(UnmanagedType.U4)] int nSize);

		/// <summary>
		/// uCmdShow takes a ShowWindow code, and a return value above 31 means the program was
		/// started.
		/// </summary>
		[DllImport("kernel32.dll", EntryPoint="WinExec")]
		public static extern uint WinExec(string lpCmdLine, uint uCmdShow);

		// 16bit user32
		[DllImport("user32.dll")]
		public static extern IntPtr SendMessage(IntPtr hwnd, UInt32 message, IntPtr wParam, IntPtr lParam);
		/// <summary>
		/// PostMessage queues the message and returns at once, whereas SendMessage returns only
		/// after the target window has handled it.
		/// </summary>
		[DllImport("user32.dll")]
		public static extern IntPtr PostMessage(IntPtr hwnd, UInt32 message, IntPtr wParam, IntPtr lParam);
		[DllImport("user32.dll")]
		public static extern void   PostQuitMessage(int nExitCode);

		[DllImport("user32.dll")]
		public static extern int    ShowWindow(IntPtr hWnd, int nCmdShow);
		[DllImport("user32.dll")]
		public static extern bool	IsWindow(IntPtr hwnd); 
		[DllImport("user32.dll")]
		public static extern IntPtr SetActiveWindow(IntPtr hwnd);

		// 32bit user32
		[DllImport("user32.dll")]
		private static extern IntPtr FindWindowExW(IntPtr hWndParent, IntPtr hWndChildAfter, IntPtr lpszClass, IntPtr lpszWindow);

		/// <summary>
		/// Private; callers use GetNextWindow, which passes uCmd through unchanged.
		/// </summary>
		[DllImport("user32.dll")]
		private static extern IntPtr GetWindow(IntPtr hwnd, uint uCmd);
		[DllImport("user32.dll")]
		public static extern IntPtr GetTopWindow(IntPtr hwnd);
		[DllImport("user32.dll")]
		public static extern IntPtr GetDesktopWindow();
		[DllImport("user32.dll")]
		public static extern IntPtr GetForegroundWindow();
		[DllImport("user32.dll")]
		public static extern bool   SetForegroundWindow(IntPtr hwnd);
		[DllImport("user32.dll")]
		public static extern bool   BringWindowToTop(IntPtr hwnd);
		[DllImport("user32.dll")]
		public static extern bool   GetWindowRect(IntPtr hwnd,ref RECT rect);
		[DllImport("user32.dll")]
		public static extern bool   IsWindowVisible(IntPtr hwnd);
		[DllImport("user32.dll")]
		public static extern int    GetWindowTextLength(IntPtr hwnd);
		[DllImport("user32.dll")]
		public static extern bool   IsIconic(IntPtr hWnd) ;

		[DllImport("user32.dll")]
		public static extern bool   ReleaseCapture();
		[DllImport("user32.dll")]
		public static extern IntPtr GetFocus();
		[DllImport("user32.dll")]
		public static extern IntPtr SetFocus(IntPtr hWnd);

		/// <summary>
		/// GetCurrentThreadId and GetWindowThreadProcessId supply the two thread ids that
		/// AttachThreadInput joins; passing IntPtr.Zero as lpdwProcessId skips the process id
		/// output.
		/// </summary>
		[DllImport("kernel32.dll")]
		public static extern int    GetCurrentThreadId();
		[DllImport("user32.dll")]
		public static extern bool   AttachThreadInput(int idAttach,int idAttachTo,bool fAttach);
		[DllImport("user32.dll")]
		public static extern int	GetWindowThreadProcessId(IntPtr hWnd,IntPtr lpdwProcessId); 

		[DllImport("user32.dll")]
		public static extern uint	SetTimer(IntPtr hwnd,uint nIDEvent,uint uElapse,IntPtr lpTimerFunc); 
		[DllImport("user32.dll")]
		public static extern bool	KillTimer(IntPtr hwnd,uint nIDEvent ); 

		[DllImport("user32.dll")]
		public static extern long	DefWindowProc(IntPtr hwnd,uint msg,uint wParam,int lParam); 

		[DllImport("user32.dll")]
		public static extern bool	GetUpdateRect(IntPtr hwnd,ref RECT rect,bool bErase); 
		[DllImport("user32.dll")]
		public static extern bool	BeginPaint(IntPtr hwnd,ref PAINTSTRUCT ps ); 
		[DllImport("user32.dll")]
		public static extern bool   EndPaint(IntPtr hwnd,ref PAINTSTRUCT ps ); 

		[DllImport("user32.dll")]
		public static extern bool	MessageBeep(int uType); 

		// ed 2012-05-29
		[DllImport("user32.dll")]
		public static extern bool	keybd_event(byte bVk,byte bScan,int dwFlags,IntPtr dwExtraInfo); 
		[DllImport("user32.dll")]
		public static extern bool	mouse_event(int dwFlags,int dx,int dy,int dwData,IntPtr dwExtraInfo); 
		[DllImport("user32.dll")]
		public static extern int	SendInput(int nInputs,
			                                 ref INPUT pInputs,
			                                 int cbSize
											 ); 
		[DllImport("user32.dll")]
		public static extern IntPtr GetMessageExtraInfo(); 

		// added 2013-12-11
		[DllImport("User32.dll")]
		public static extern bool GetKeyboardState(byte[] KeyState);
		[DllImport("User32.dll")]
		public static extern bool SetKeyboardState(byte[] KeyState);
		/// <summary>
		/// The high bit of the returned short is set while the key is down, so a negative value
		/// means pressed. GetKeyboardState and SetKeyboardState work on a 256-byte array indexed by
		/// virtual-key code.
		/// </summary>
		[DllImport("User32.dll")]
		public static extern short GetKeyState(int nVirtKey); 
		[DllImport("User32.dll")]
		public static extern short GetAsyncKeyState(int vKey); 

		[DllImport("User32.dll")]
		public static extern IntPtr	GetCapture(); 

		[DllImport("User32.dll")]
		public static extern IntPtr GetParent(IntPtr hWnd);   

		// added 2014-08-28 
		[DllImport("Imm32.dll")]
		public static extern IntPtr ImmGetContext(IntPtr hWnd);   
		/// <summary>
		/// A context taken with ImmGetContext is handed back with ImmReleaseContext for the same
		/// hWnd; ImmGetOpenStatus returns nonzero while the input method is open.
		/// </summary>
		[DllImport("Imm32.dll")]
		public static extern int    ImmGetOpenStatus(IntPtr hIMC);   
		[DllImport("Imm32.dll")]
		public static extern bool   ImmReleaseContext(IntPtr hWnd, IntPtr hIMC);   

#endregion メッセージ定義

#region 構造体
		//*----------------------
		//* 構造体
		//*----------------------
		// ed 2012-05-29
		[StructLayout(LayoutKind.Sequential)]
		public struct INPUT
		{
			/// <summary>
			/// Sequential layout puts the union u after the 4-byte type field at the alignment of
			/// its pointer member, as Win32 does: offset 4 in a 32-bit process, 8 in a 64-bit one.
			/// </summary>
			public const UInt32 INPUT_KEYBOARD = 1;

			public UInt32 type;
			public INPUTUNION u;
		};

		/// <summary>
		/// The Win32 union of INPUT: mi, ki and hi all start at its beginning.
		/// </summary>
		[StructLayout(LayoutKind.Explicit)]
		public struct INPUTUNION
		{
			/// <summary>
			/// Writing ki overwrites the leading bytes of mi and hi, so only the member named by
			/// INPUT.type holds meaningful data.
			/// </summary>
			[FieldOffset(0)]
			public MOUSEINPUT mi;
			[FieldOffset(0)]
			public KEYBDINPUT ki;
			[FieldOffset(0)]
			public HARDWAREINPUT hi;
		};


		public struct MOUSEINPUT
		{
		   public int dx;
		   public int dy;
		   public uint mouseData;
		   public uint dwFlags;
		   public uint time;
		   public IntPtr dwExtraInfo;
		};

		public struct KEYBDINPUT
		{
           public ushort wVk;
           public ushort wScan;
           public uint dwFlags;
           public uint time;
           public IntPtr dwExtraInfo;
		};

		public struct HARDWAREINPUT
		{
		   /// <summary>
		   /// wParamL and wParamH are the low and high 16-bit words of the message parameter.
		   /// </summary>
		   public uint uMsg ;
		   public ushort wParamL ;
		   public ushort wParamH ;
		};
#endregion 構造体

		/// <summary>
		/// With a zero parent and zero child-after, this returns the first top-level window.
		/// Passing each result back as hWndChildAfter yields the next one, and IntPtr.Zero ends the
		/// walk. The class and title arguments are raw pointers, so IntPtr.Zero means no filter.
		/// </summary>
		public static IntPtr FindWindowEx(IntPtr hWndParent, IntPtr hWndChildAfter, IntPtr lpszClass, IntPtr lpszWindow)
		{
			return FindWindowExW(hWndParent, hWndChildAfter, lpszClass, lpszWindow);
		}

		public static IntPtr GetNextWindow(IntPtr hwnd, uint wCmd)
		{
			return GetWindow(hwnd, wCmd);
		}

		// ed 2012-05-29
		public static bool keybd_eventR(byte bVk, byte bScan, int dwFlags, IntPtr dwExtraInfo)
		{
			// The first entry names the wrapper and the virtual-key code in decimal. The second
			// goes to the key event log with the flags, and both are written before the key is
			// sent.
			string sWriteString = "(仮想キーコード=" + bVk.ToString() + ")";
			PelranixLogOut.WriteLog("keybd_eventR", sWriteString);

			PelranixLogOut.WriteKeyEvtLog ( "PELRANIX_KEY   ", bVk, (uint)dwFlags );

			return  keybd_event( bVk,bScan,dwFlags,dwExtraInfo); 
		}

		public static bool mouse_eventR(int dwFlags, int dx, int dy, int dwData, IntPtr dwExtraInfo)
		{
			string sWriteString = "(dwFlags=" + dwFlags.ToString() + ")";
			PelranixLogOut.WriteLog("mouse_eventR", sWriteString);

			// dx and dy are cast to uint only for the log, so a relative move of -1 is logged as
			// 4294967295; the API call still receives the signed values.
			PelranixLogOut.WriteMouseEvtLog ( "PELRANIX_MOUSE ", (uint)dwFlags, (uint)dx, (uint)dy );

			return  mouse_event(dwFlags, dx, dy, dwData, dwExtraInfo); 
		}

		public static int SendInputR(
			int nInputs,
			ref INPUT pInputs,
		    int cbSize )
		{
			// Reads pInputs.u.ki even for mouse input; there the values are the overlapping bytes of
			// mi.
			string sWriteString = "(入力イベントの数=" + nInputs.ToString() + ",wVk=" + pInputs.u.ki.wVk.ToString() +")";
			PelranixLogOut.WriteLog("SendInputR", sWriteString);

			// Only the first element is read, and only as keyboard data. The same ref then goes to
			// SendInput with the caller's nInputs and cbSize, where cbSize is the byte size of one
			// INPUT; that size changes with the process's pointer size.
			uint uiVk = pInputs.u.ki.wVk;
			uint uiFlags = pInputs.u.ki.dwFlags;
			PelranixLogOut.WriteKeyEvtLog ( "PELRANIX_KEY   ", uiVk, uiFlags );

			return	SendInput( nInputs,
		     					ref pInputs,
		    					cbSize ); 
		}
	}
}
