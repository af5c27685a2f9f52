/*
 * PelranixMouseHook.c -- PelranixMouseHook.dll: a global mouse hook. When a mouse button is
 * released, the keyboard's main window is told to keep the window now in front, so that the
 * keys go to the program the user clicked.
 */
#include <windows.h>

#define EXPORT __attribute__((visibility("default")))

#define WM_PELRANIX_MAIN_FOREGROUND_SAVE 2129

static HHOOK g_hHook = NULL;
static HWND g_hNotifyWnd = NULL;

static LRESULT CALLBACK MouseHookProc(int nCode, WPARAM wParam, LPARAM lParam)
{
    if (nCode == HC_ACTION && (wParam == WM_LBUTTONUP || wParam == WM_RBUTTONUP)) {
        PostMessage(g_hNotifyWnd, WM_PELRANIX_MAIN_FOREGROUND_SAVE, 0, 0);
    }
    return CallNextHookEx(g_hHook, nCode, wParam, lParam);
}

EXPORT int WINAPI SetHookMouse(HWND hwnd)
{
    if (g_hHook != NULL) {
        return 0;
    }
    g_hNotifyWnd = hwnd;
    g_hHook = SetWindowsHookExA(WH_MOUSE_LL, MouseHookProc, NULL, 0);
    return g_hHook != NULL;
}

EXPORT int WINAPI ResetHookMouse(void)
{
    BOOL r = FALSE;

    if (g_hHook != NULL) {
        r = UnhookWindowsHookEx(g_hHook);
        g_hHook = NULL;
    }
    return r;
}
