/*
 * PelranixHardKeyb.c -- PelranixHardKeyb.dll: the physical keyboard and the switches.
 *
 * A low-level keyboard hook watches the physical keys. With multi-switch on, the switch key
 * (PelranixPressKey) is reported to the main window as press-key down and up; with the hard
 * keyboard on, every other key is reported as a direct key (down, up), which HardKeybDirect
 * then handles: in kana input mode a key adds its kana to the reading. Keys the program sends
 * itself are not reported.
 */
#include <windows.h>
#include <string.h>
#include "PelranixKey.h"

#define EXPORT __attribute__((visibility("default")))

/* messages to the main window (PelranixMainEvent) */
#define WM_IPC_TRANS_MACRO                  2563
#define WM_IPC_TRANS_MACRO_TRANS_ADD_S1     1793
#define WM_PELRANIX_KEYB_HARDKEY_DIRECT1    2368
#define WM_PELRANIX_KEYB_HARDKEY_DIRECT2    2369
#define WM_PELRANIX_KEYB_KEY_SHOW           2376
#define WM_PELRANIX_KEYB_KEY_HIDE           2377
#define WM_PELRANIX_KEYB_PRESSKEY_DOWN      2379
#define WM_PELRANIX_KEYB_PRESSKEY_UP        2380

#define HK_DOWN 1
#define HK_UP   2
#define KANJIPALLET_MAX 6
#define READ_MAX 256

/* PelranixKeybConf, PelranixWordPred */
PETEKEY *WINAPI GetKanjiPalletKey(void);
LPCSTR WINAPI TransAddRead(LPCSTR str);
LPCSTR WINAPI TransDelRead(void);

static BOOL g_bInit = FALSE;
static HHOOK g_hHook = NULL;
static HWND g_hMainWnd = NULL;
static BOOL g_bHardKeyFlag = FALSE;
static BOOL g_bMultiSwitch = FALSE;
static BOOL g_bHardKeyboardOpt = FALSE;
static BOOL g_bBeepMode = FALSE;
static BOOL g_bTimerFlag = FALSE;
static int g_nTimerInterval = 0;
static int g_nPressKey[5];
static int g_HK_Active_Mode, g_HK_Eiji_Mode, g_HK_Mode, g_HK_InputMode, g_HK_Kanji, g_HK_Kigou, g_HK_Tango;
static int g_HK_dakuten, g_HK_handakuten, g_HK_Smallkana;
static UINT g_nKanjiPallet[KANJIPALLET_MAX];
static CHAR g_szRead[READ_MAX];     /* what the hard keys have put into the reading */

#define SETTING(type, name, var) \
    EXPORT type WINAPI Get##name(void) { return var; } \
    EXPORT BOOL WINAPI Set##name(type v) { var = v; return TRUE; }

SETTING(BOOL, HardKeyboardOpt, g_bHardKeyboardOpt)
SETTING(BOOL, BeepMode, g_bBeepMode)
SETTING(int, HK_Active_Mode, g_HK_Active_Mode)
SETTING(int, HK_Eiji_Mode, g_HK_Eiji_Mode)
SETTING(int, HK_Mode, g_HK_Mode)
SETTING(int, HK_InputMode, g_HK_InputMode)
SETTING(int, HK_Kanji, g_HK_Kanji)
SETTING(int, HK_Kigou, g_HK_Kigou)
SETTING(int, HK_Tango, g_HK_Tango)
SETTING(int, HK_dakuten, g_HK_dakuten)
SETTING(int, HK_handakuten, g_HK_handakuten)
SETTING(int, HK_Smallkana, g_HK_Smallkana)
SETTING(int, PelranixPressKey, g_nPressKey[0])
SETTING(int, PelranixPressKey2, g_nPressKey[1])
SETTING(int, PelranixPressKey3, g_nPressKey[2])
SETTING(int, PelranixPressKey4, g_nPressKey[3])
SETTING(int, PelranixPressKey5, g_nPressKey[4])
SETTING(BOOL, PelranixTimerFlag, g_bTimerFlag)
SETTING(int, PelranixTimerInterval, g_nTimerInterval)

EXPORT BOOL WINAPI HardKeybInitCheck(void) { return g_bInit; }
EXPORT BOOL WINAPI GetHardKeyFlag(void) { return g_bHardKeyFlag; }
EXPORT BOOL WINAPI GetMultiSwitch(void) { return g_bMultiSwitch; }

EXPORT BOOL WINAPI HardKeybToggleHardKey(void)
{
    g_bHardKeyFlag = !g_bHardKeyFlag;
    return g_bHardKeyFlag;
}

EXPORT BOOL WINAPI HardKeybToggleMultiSwitch(void)
{
    g_bMultiSwitch = !g_bMultiSwitch;
    return g_bMultiSwitch;
}

static LRESULT CALLBACK KeyboardHookProc(int nCode, WPARAM wParam, LPARAM lParam)
{
    const KBDLLHOOKSTRUCT *k = (const KBDLLHOOKSTRUCT *)lParam;
    BOOL down = (wParam == WM_KEYDOWN || wParam == WM_SYSKEYDOWN);

    if (nCode == HC_ACTION && !(k->flags & LLKHF_INJECTED)) {
        if (g_bMultiSwitch && (int)k->vkCode == g_nPressKey[0]) {
            PostMessage(g_hMainWnd, down ? WM_PELRANIX_KEYB_PRESSKEY_DOWN : WM_PELRANIX_KEYB_PRESSKEY_UP, 0, 0);
        } else if (g_bHardKeyFlag) {
            PostMessage(g_hMainWnd, down ? WM_PELRANIX_KEYB_HARDKEY_DIRECT1 : WM_PELRANIX_KEYB_HARDKEY_DIRECT2, k->vkCode, 0);
        }
    }
    return CallNextHookEx(g_hHook, nCode, wParam, lParam);
}

EXPORT BOOL WINAPI HardKeybInit(HWND hwnd)
{
    g_hMainWnd = hwnd;
    if (g_hHook == NULL) {
        g_hHook = SetWindowsHookExA(WH_KEYBOARD_LL, KeyboardHookProc, NULL, 0);
    }
    g_bInit = g_hHook != NULL;
    g_szRead[0] = 0;
    return g_bInit;
}

EXPORT BOOL WINAPI HardKeybFinish(void)
{
    if (g_hHook != NULL) {
        UnhookWindowsHookEx(g_hHook);
        g_hHook = NULL;
    }
    g_bInit = FALSE;
    return TRUE;
}

/*----------------------------------------------------------------------------
 * input
 *--------------------------------------------------------------------------*/
/* The kana of a key on a JIS kana keyboard. */
static LPCSTR KanaOfKey(int vk)
{
    static const struct { int vk; LPCSTR kana; } table[] = {
        { '1', "ぬ" }, { '2', "ふ" }, { '3', "あ" }, { '4', "う" }, { '5', "え" }, { '6', "お" }, { '7', "や" },
        { '8', "ゆ" }, { '9', "よ" }, { '0', "わ" }, { 0xBD, "ほ" }, { 0xDE, "へ" }, { 0xDC, "ー" },
        { 'Q', "た" }, { 'W', "て" }, { 'E', "い" }, { 'R', "す" }, { 'T', "か" }, { 'Y', "ん" }, { 'U', "な" },
        { 'I', "に" }, { 'O', "ら" }, { 'P', "せ" }, { 0xC0, "゛" }, { 0xDB, "゜" },
        { 'A', "ち" }, { 'S', "と" }, { 'D', "し" }, { 'F', "は" }, { 'G', "き" }, { 'H', "く" }, { 'J', "ま" },
        { 'K', "の" }, { 'L', "り" }, { 0xBB, "れ" }, { 0xBA, "け" }, { 0xDD, "む" },
        { 'Z', "つ" }, { 'X', "さ" }, { 'C', "そ" }, { 'V', "ひ" }, { 'B', "こ" }, { 'N', "み" }, { 'M', "も" },
        { 0xBC, "ね" }, { 0xBE, "る" }, { 0xBF, "め" }, { 0xE2, "ろ" },
    };
    size_t i;

    for (i = 0; i < sizeof(table) / sizeof(table[0]); i++) {
        if (table[i].vk == vk) return table[i].kana;
    }
    return NULL;
}

/* A physical key of the hard keyboard. In kana input mode a key down adds its kana to the
 * reading; otherwise the key has already gone to the program in front. */
EXPORT void WINAPI HardKeybDirect(int key, int updownf)
{
    LPCSTR kana;

    if (updownf == HK_DOWN && g_HK_InputMode != 0 && (kana = KanaOfKey(key)) != NULL) {
        PelranixSendMessage(WM_IPC_TRANS_MACRO, WM_IPC_TRANS_MACRO_TRANS_ADD_S1, (LPARAM)kana);
    }
}

/* Puts text into the reading and keeps it as the hard keys' part of it. */
EXPORT LPCSTR WINAPI HardKeybTransCopyRead(LPCSTR str)
{
    if (str != NULL && strlen(g_szRead) + strlen(str) < READ_MAX) {
        strcat(g_szRead, str);
    }
    return TransAddRead(str);
}

EXPORT LPCSTR WINAPI HardKeybDirectClearRead(void)
{
    g_szRead[0] = 0;
    return g_szRead;
}

/* Backspace: takes the last character of the reading, or sends a Backspace key when the hard
 * keys have put nothing there. */
EXPORT BOOL WINAPI HardKeybBS(void)
{
    size_t n = strlen(g_szRead);

    if (n == 0) {
        keybd_event(VK_BACK, 0, 0, 0);
        keybd_event(VK_BACK, 0, KEYEVENTF_KEYUP, 0);
        return TRUE;
    }
    do {
        n--;
    } while (n > 0 && ((BYTE)g_szRead[n] & 0xC0) == 0x80);
    g_szRead[n] = 0;
    TransDelRead();
    return TRUE;
}

/* Types a text's letters, digits and spaces into a window. */
EXPORT void WINAPI HardKeybSendToWin(HWND sendto, LPCSTR str)
{
    BYTE vk;

    if (sendto != NULL) {
        SetForegroundWindow(sendto);
    }
    for (; str != NULL && *str; str++) {
        vk = (*str >= 'a' && *str <= 'z') ? (BYTE)(*str - 'a' + 'A') : (BYTE)*str;
        if ((vk >= 'A' && vk <= 'Z') || (vk >= '0' && vk <= '9') || vk == ' ') {
            keybd_event(vk, 0, 0, 0);
            keybd_event(vk, 0, KEYEVENTF_KEYUP, 0);
        }
    }
}

/*----------------------------------------------------------------------------
 * kanji pallet
 *--------------------------------------------------------------------------*/
EXPORT void WINAPI KanjiPalletSet(UINT type, UINT num)
{
    if (type < KANJIPALLET_MAX) {
        g_nKanjiPallet[type] = num;
    }
}

EXPORT void WINAPI KanjiPalletDisp(void)
{
    PelranixPostMessage(WM_PELRANIX_KEYB_KEY_SHOW, (WPARAM)GetKanjiPalletKey(), 0);
}

EXPORT void WINAPI KanjiPalletHide(void)
{
    PelranixPostMessage(WM_PELRANIX_KEYB_KEY_HIDE, (WPARAM)GetKanjiPalletKey(), 0);
}
