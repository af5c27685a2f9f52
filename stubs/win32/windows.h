/*
 * windows.h -- stand-in for the Windows SDK header, for the C of stubs/win32 and native/.
 * Only the types, constants and functions that the program's code uses; the functions are
 * those of the stand-in libraries libuser32.so and libkernel32.so (see user32.c, kernel32.c).
 */
#ifndef PELRANIX_WINDOWS_H
#define PELRANIX_WINDOWS_H

#include <stdint.h>
#include <stddef.h>

#define WINAPI
#define CALLBACK

typedef int BOOL;
typedef unsigned char BYTE;
typedef unsigned short WORD;
typedef uint32_t DWORD;
typedef uint32_t UINT;
typedef int32_t LONG;
typedef short SHORT;
typedef char CHAR;
typedef uint16_t WCHAR;
typedef CHAR *LPSTR;
typedef const CHAR *LPCSTR;
typedef WCHAR *LPWSTR;
typedef const WCHAR *LPCWSTR;
typedef void *LPVOID;
typedef DWORD *LPDWORD;
typedef BYTE *PBYTE;
typedef uintptr_t WPARAM;
typedef intptr_t LPARAM;
typedef intptr_t LRESULT;
typedef uintptr_t UINT_PTR;
typedef void *HANDLE;
typedef HANDLE HWND;
typedef HANDLE HINSTANCE;
typedef HANDLE HMODULE;
typedef HANDLE HDC;
typedef HANDLE HHOOK;
typedef HANDLE HBRUSH;
typedef HANDLE HFONT;
typedef DWORD COLORREF;

#define RGB(r, g, b)   ((COLORREF)(((BYTE)(r)) | ((WORD)((BYTE)(g)) << 8) | (((DWORD)(BYTE)(b)) << 16)))
#define GetRValue(c)   ((BYTE)(c))
#define GetGValue(c)   ((BYTE)((c) >> 8))
#define GetBValue(c)   ((BYTE)((c) >> 16))
#define LOWORD(l)      ((WORD)((uintptr_t)(l) & 0xFFFF))
#define HIWORD(l)      ((WORD)(((uintptr_t)(l) >> 16) & 0xFFFF))

#define MAX_PATH 260

#define TRUE 1
#define FALSE 0

typedef struct tagPOINT { LONG x; LONG y; } POINT;
typedef struct tagRECT { LONG left; LONG top; LONG right; LONG bottom; } RECT, *LPRECT;

typedef struct tagMSG {
    HWND hwnd;
    UINT message;
    WPARAM wParam;
    LPARAM lParam;
    DWORD time;
    POINT pt;
} MSG, *LPMSG;

typedef struct tagPAINTSTRUCT {
    HDC hdc;
    BOOL fErase;
    RECT rcPaint;
    BOOL fRestore;
    BOOL fIncUpdate;
    BYTE rgbReserved[32];
} PAINTSTRUCT, *LPPAINTSTRUCT;

typedef LRESULT (CALLBACK *WNDPROC)(HWND, UINT, WPARAM, LPARAM);
typedef LRESULT (CALLBACK *HOOKPROC)(int, WPARAM, LPARAM);

typedef struct tagWNDCLASSA {
    UINT style;
    WNDPROC lpfnWndProc;
    int cbClsExtra;
    int cbWndExtra;
    HINSTANCE hInstance;
    HANDLE hIcon;
    HANDLE hCursor;
    HANDLE hbrBackground;
    LPCSTR lpszMenuName;
    LPCSTR lpszClassName;
} WNDCLASSA;

typedef struct tagMSLLHOOKSTRUCT {
    POINT pt;
    DWORD mouseData;
    DWORD flags;
    DWORD time;
    uintptr_t dwExtraInfo;
} MSLLHOOKSTRUCT;

/* imm32 */
typedef HANDLE HIMC;
typedef HANDLE HKL;
#define GCL_CONVERSION   1
#define IME_CAND_READ    1
typedef struct tagCANDIDATELIST {
    DWORD dwSize;
    DWORD dwStyle;
    DWORD dwCount;
    DWORD dwSelection;
    DWORD dwPageStart;
    DWORD dwPageSize;
    DWORD dwOffset[1];
} CANDIDATELIST, *LPCANDIDATELIST;
DWORD WINAPI ImmGetConversionListA(HKL hkl, HIMC himc, LPCSTR src, LPCANDIDATELIST dst, DWORD len, UINT flag);

typedef struct tagKBDLLHOOKSTRUCT {
    DWORD vkCode;
    DWORD scanCode;
    DWORD flags;
    DWORD time;
    uintptr_t dwExtraInfo;
} KBDLLHOOKSTRUCT;

typedef struct _OSVERSIONINFOA {
    DWORD dwOSVersionInfoSize;
    DWORD dwMajorVersion;
    DWORD dwMinorVersion;
    DWORD dwBuildNumber;
    DWORD dwPlatformId;
    CHAR szCSDVersion[128];
} OSVERSIONINFOA;
typedef void (CALLBACK *TIMERPROC)(HWND, UINT, UINT_PTR, DWORD);

/* messages */
#define WM_NULL          0x0000
#define WM_CREATE        0x0001
#define WM_DESTROY       0x0002
#define WM_SIZE          0x0005
#define WM_PAINT         0x000F
#define WM_CLOSE         0x0010
#define WM_QUIT          0x0012
#define WM_ERASEBKGND    0x0014
#define WM_KEYDOWN       0x0100
#define WM_KEYUP         0x0101
#define WM_SYSKEYDOWN    0x0104
#define WM_TIMER         0x0113
#define WM_MOUSEMOVE     0x0200
#define WM_LBUTTONDOWN   0x0201
#define WM_LBUTTONUP     0x0202
#define WM_RBUTTONDOWN   0x0204
#define WM_RBUTTONUP     0x0205
#define WM_USER          0x0400

#define PM_NOREMOVE      0x0000
#define PM_REMOVE        0x0001

/* drawing */
#define DT_CENTER        0x0001
#define DT_VCENTER       0x0004
#define DT_SINGLELINE    0x0020
#define TRANSPARENT      1
#define FW_NORMAL        400
#define FW_BOLD          700
#define SM_CXSCREEN      0
#define SM_CYSCREEN      1

/* hooks */
#define WH_KEYBOARD_LL   13
#define WH_MOUSE_LL      14
#define LLKHF_INJECTED   0x00000010
#define HC_ACTION        0

/* GetWindow */
#define GW_HWNDFIRST     0
#define GW_HWNDLAST      1
#define GW_HWNDNEXT      2
#define GW_HWNDPREV      3
#define GW_OWNER         4
#define GW_CHILD         5

/* ShowWindow */
#define SW_HIDE          0
#define SW_SHOWNORMAL    1
#define SW_SHOWMINIMIZED 2
#define SW_MINIMIZE      6
#define SW_SHOWMINNOACTIVE 7
#define SW_RESTORE       9

/* styles */
#define GWL_STYLE        (-16)
#define WS_OVERLAPPED    0x00000000L
#define WS_POPUP         0x80000000L
#define WS_CHILD         0x40000000L
#define WS_VISIBLE       0x10000000L
#define WS_DISABLED      0x08000000L
#define WS_CAPTION       0x00C00000L
#define WS_SYSMENU       0x00080000L
#define WS_THICKFRAME    0x00040000L

/* input */
#define INPUT_MOUSE      0
#define INPUT_KEYBOARD   1
#define KEYEVENTF_KEYUP  0x0002
#define MOUSEEVENTF_MOVE       0x0001
#define MOUSEEVENTF_LEFTDOWN   0x0002
#define MOUSEEVENTF_LEFTUP     0x0004
#define MOUSEEVENTF_RIGHTDOWN  0x0008
#define MOUSEEVENTF_RIGHTUP    0x0010
#define MOUSEEVENTF_MIDDLEDOWN 0x0020
#define MOUSEEVENTF_MIDDLEUP   0x0040

#define VK_LBUTTON 0x01
#define VK_RBUTTON 0x02
#define VK_MBUTTON 0x04
#define VK_BACK    0x08

/* user32 */
LRESULT WINAPI SendMessage(HWND hwnd, UINT msg, WPARAM wParam, LPARAM lParam);
BOOL WINAPI PostMessage(HWND hwnd, UINT msg, WPARAM wParam, LPARAM lParam);
void WINAPI PostQuitMessage(int nExitCode);
BOOL WINAPI PeekMessage(LPMSG lpMsg, HWND hwnd, UINT min, UINT max, UINT remove);
LRESULT WINAPI DispatchMessage(const MSG *lpMsg);
LRESULT WINAPI DefWindowProc(HWND hwnd, UINT msg, WPARAM wParam, LPARAM lParam);
UINT_PTR WINAPI SetTimer(HWND hwnd, UINT_PTR id, UINT elapse, TIMERPROC proc);
BOOL WINAPI KillTimer(HWND hwnd, UINT_PTR id);
BOOL WINAPI IsWindow(HWND hwnd);
BOOL WINAPI IsWindowVisible(HWND hwnd);
HWND WINAPI GetForegroundWindow(void);
BOOL WINAPI SetForegroundWindow(HWND hwnd);
int WINAPI GetClassNameA(HWND hwnd, LPSTR buf, int n);
int WINAPI GetWindowTextA(HWND hwnd, LPSTR buf, int n);
DWORD WINAPI GetWindowThreadProcessId(HWND hwnd, LPDWORD pid);
BOOL WINAPI MessageBeep(UINT type);
BOOL WINAPI keybd_event(BYTE vk, BYTE scan, DWORD flags, uintptr_t extra);
HWND WINAPI GetParent(HWND hwnd);
WORD WINAPI RegisterClassA(const WNDCLASSA *wc);
HWND WINAPI CreateWindowExA(DWORD exStyle, LPCSTR className, LPCSTR title, DWORD style, int x, int y,
                            int width, int height, HWND parent, HANDLE menu, HINSTANCE inst, LPVOID param);
BOOL WINAPI DestroyWindow(HWND hwnd);
BOOL WINAPI ShowWindow(HWND hwnd, int cmd);
BOOL WINAPI MoveWindow(HWND hwnd, int x, int y, int width, int height, BOOL repaint);
BOOL WINAPI GetClientRect(HWND hwnd, LPRECT rc);
BOOL WINAPI InvalidateRect(HWND hwnd, const RECT *rc, BOOL erase);
BOOL WINAPI UpdateWindow(HWND hwnd);
HDC WINAPI BeginPaint(HWND hwnd, LPPAINTSTRUCT ps);
BOOL WINAPI EndPaint(HWND hwnd, const PAINTSTRUCT *ps);
HDC WINAPI GetDC(HWND hwnd);
int WINAPI ReleaseDC(HWND hwnd, HDC hdc);
BOOL WINAPI GetCursorPos(POINT *pt);
HWND WINAPI WindowFromPoint(POINT pt);
int WINAPI GetSystemMetrics(int index);
HBRUSH WINAPI CreateSolidBrush(COLORREF color);
HFONT WINAPI CreateFontA(int height, int width, int escapement, int orientation, int weight, DWORD italic,
                         DWORD underline, DWORD strikeOut, DWORD charSet, DWORD outPrecision, DWORD clipPrecision,
                         DWORD quality, DWORD pitchAndFamily, LPCSTR face);
BOOL WINAPI DeleteObject(HANDLE obj);
HANDLE WINAPI SelectObject(HDC hdc, HANDLE obj);
COLORREF WINAPI SetTextColor(HDC hdc, COLORREF color);
int WINAPI SetBkMode(HDC hdc, int mode);
int WINAPI FillRect(HDC hdc, const RECT *rc, HBRUSH brush);
int WINAPI FrameRect(HDC hdc, const RECT *rc, HBRUSH brush);
int WINAPI DrawTextA(HDC hdc, LPCSTR text, int len, RECT *rc, UINT format);
HHOOK WINAPI SetWindowsHookExA(int idHook, HOOKPROC proc, HINSTANCE hmod, DWORD threadId);
BOOL WINAPI UnhookWindowsHookEx(HHOOK hook);
LRESULT WINAPI CallNextHookEx(HHOOK hook, int nCode, WPARAM wParam, LPARAM lParam);

/* kernel32 */
DWORD WINAPI GetCurrentThreadId(void);
BOOL WINAPI GetVersionExA(OSVERSIONINFOA *vi);

#endif
