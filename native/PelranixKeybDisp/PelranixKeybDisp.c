/*
 * PelranixKeybDisp.c -- PelranixKeybDisp.dll: the keyboard window.
 *
 * The main window "Pelranix::Keyboard" holds one child window per key of the layout, each
 * inside its group's window. Keys are drawn in their colours for their state (normal, focus,
 * select); state changes are told to the main window as the WM_KEYB_ON* events, and a selected
 * key as WM_KEYB_SELECTED_KEY. Candidate keys are made from a candidate list.
 */
#include <windows.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include "PelranixKey.h"

#define EXPORT __attribute__((visibility("default")))

/* messages to the main window (PelranixMainEvent) */
#define WM_KEYB_ONFOCUS_KEY     2208
#define WM_KEYB_ONUNFOCUS_KEY   2209
#define WM_KEYB_ONSELECT_KEY    2210
#define WM_KEYB_ONUNSELECT_KEY  2211
#define WM_KEYB_SELECTED_KEY    2212

/* candidate key IDs (PelranixEnviroment) */
#define PELRANIX_YOSOKU_START_ID  10000
#define PELRANIX_PYOSOKU_START_ID 10100
#define PELRANIX_UYOSOKU_START_ID 10200

#define KEY_CLASS   "PelranixKey"
#define KEY_MARGIN  2

/* PelranixKeybConf */
BOOL WINAPI KeybdInit(void);
BOOL WINAPI KeybdFinish(void);
BOOL WINAPI SetKeyCfgFile(LPCSTR name);
BOOL WINAPI IsPetekey(PETEKEY *hkey);
PETEKEY *WINAPI GetFirstKey(void);
PETEKEY *WINAPI GetYomiKey(void);
PETEKEY *WINAPI GetYosokuKey(void);
PETEKEY *WINAPI GetPYosokuKey(void);
PETEKEY *WINAPI GetUYosokuKey(void);
PETECOLOR *WINAPI GetImeCandidateColor(void);
PETECOLOR *WINAPI GetUserCandidateColor(void);
UINT WINAPI GetFontHightSize(void);
PETEKEY *WINAPI AddKey(PETEKEY *parent, UINT type, UINT ID, UINT x, UINT y, UINT cx, UINT cy,
                       PETECOLOR *color, LPCSTR name, LPCSTR onSelected);
void WINAPI SetKeyName(PETEKEY *hkey, LPCSTR name);

static HWND g_hMainWnd = NULL;
static HINSTANCE g_hInst = NULL;
static int g_nWindPos = 0;          /* 0: bottom of the screen, 1: top */
static UINT g_nScaleX = 100;        /* size in percent of the layout */
static UINT g_nScaleY = 100;
static HFONT g_hFont = NULL;
static UINT g_nFontSize = 0;
static int g_nZoneType = 0;
static int g_nZoneMode = 0;
static PETEKEY *g_pZoneKey = NULL;

/*----------------------------------------------------------------------------
 * size and place
 *--------------------------------------------------------------------------*/
static int ScaleX(UINT v) { return (int)(v * g_nScaleX / 100); }
static int ScaleY(UINT v) { return (int)(v * g_nScaleY / 100); }

/* The layout's size: the right and bottom edges of the top-level keys. */
static void LayoutSize(UINT *cx, UINT *cy)
{
    PETEKEY *k;

    *cx = *cy = 1;
    for (k = GetFirstKey(); k != NULL; k = k->next) {
        if (k->x + k->cx > *cx) *cx = k->x + k->cx;
        if (k->y + k->cy > *cy) *cy = k->y + k->cy;
    }
}

static void PlaceMainWindow(void)
{
    UINT cx, cy;
    int w, h, x, y;

    LayoutSize(&cx, &cy);
    w = ScaleX(cx);
    h = ScaleY(cy);
    x = (GetSystemMetrics(SM_CXSCREEN) - w) / 2;
    y = g_nWindPos == 1 ? 0 : GetSystemMetrics(SM_CYSCREEN) - h;
    MoveWindow(g_hMainWnd, x < 0 ? 0 : x, y < 0 ? 0 : y, w, h, TRUE);
}

static void PlaceKeys(PETEKEY *k)
{
    for (; k != NULL; k = k->next) {
        if (k->hwnd) {
            MoveWindow(k->hwnd, ScaleX(k->x), ScaleY(k->y), ScaleX(k->cx), ScaleY(k->cy), TRUE);
        }
        PlaceKeys(k->child);
    }
}

static HFONT KeyFont(void)
{
    UINT size = (UINT)ScaleY(GetFontHightSize());

    if (g_hFont == NULL || size != g_nFontSize) {
        if (g_hFont) DeleteObject(g_hFont);
        g_hFont = CreateFontA(-(int)size, 0, 0, 0, FW_NORMAL, 0, 0, 0, 0, 0, 0, 0, 0, NULL);
        g_nFontSize = size;
    }
    return g_hFont;
}

/*----------------------------------------------------------------------------
 * key windows
 *--------------------------------------------------------------------------*/
static void CreateKeyWindows(PETEKEY *k, HWND parent)
{
    for (; k != NULL; k = k->next) {
        k->hwnd = CreateWindowExA(0, KEY_CLASS, k->name, WS_CHILD | (k->visible ? WS_VISIBLE : 0),
                                  ScaleX(k->x), ScaleY(k->y), ScaleX(k->cx), ScaleY(k->cy), parent, NULL, g_hInst, NULL);
        CreateKeyWindows(k->child, k->hwnd);
    }
}

static PETEKEY *FindWindowKey(PETEKEY *k, HWND hwnd)
{
    PETEKEY *found;

    for (; k != NULL; k = k->next) {
        if (k->hwnd == hwnd) return k;
        if ((found = FindWindowKey(k->child, hwnd)) != NULL) return found;
    }
    return NULL;
}

EXPORT PETEKEY *WINAPI GetKeyFromWindow(HWND hwnd)
{
    return hwnd ? FindWindowKey(GetFirstKey(), hwnd) : NULL;
}

/* The key at a point of a key window (its own coordinates): a key of its group under the
 * point, else the key of the window. */
EXPORT PETEKEY *WINAPI GetKeyFromPt(HWND hwnd, POINT pt)
{
    PETEKEY *key = GetKeyFromWindow(hwnd), *c;

    for (c = key ? key->child : NULL; c != NULL; c = c->next) {
        if (c->visible && pt.x >= ScaleX(c->x) && pt.x < ScaleX(c->x + c->cx) && pt.y >= ScaleY(c->y) && pt.y < ScaleY(c->y + c->cy)) {
            return c;
        }
    }
    return key;
}

EXPORT PETEKEY *WINAPI GetMouseKey(void)
{
    POINT pt;
    return GetCursorPos(&pt) ? GetKeyFromWindow(WindowFromPoint(pt)) : NULL;
}

EXPORT BOOL WINAPI IsPelranixWindow(HWND hwnd)
{
    for (; hwnd != NULL; hwnd = GetParent(hwnd)) {
        if (hwnd == g_hMainWnd) return TRUE;
    }
    return FALSE;
}

/*----------------------------------------------------------------------------
 * drawing
 *--------------------------------------------------------------------------*/
EXPORT BOOL WINAPI DrawKey(PETEKEY *hkey)
{
    HDC hdc;
    RECT rc;
    HBRUSH brush;
    int state;

    if (!IsPetekey(hkey) || hkey->hwnd == NULL || hkey->color == NULL || (hdc = GetDC(hkey->hwnd)) == NULL) {
        return FALSE;
    }
    state = (hkey->Mode & PELRANIX_MODE_SELECT) ? PELRANIX_SELECT : (hkey->Mode & PELRANIX_MODE_FOCUS) ? PELRANIX_FOCUS : PELRANIX_NORMAL;
    GetClientRect(hkey->hwnd, &rc);
    brush = CreateSolidBrush(hkey->color->back[state]);
    FillRect(hdc, &rc, brush);
    DeleteObject(brush);
    brush = CreateSolidBrush(hkey->color->frame);
    FrameRect(hdc, &rc, brush);
    DeleteObject(brush);
    if (hkey->child == NULL && hkey->name[0] != 0) {
        SelectObject(hdc, KeyFont());
        SetBkMode(hdc, TRANSPARENT);
        SetTextColor(hdc, hkey->color->text[state]);
        DrawTextA(hdc, hkey->name, -1, &rc, DT_CENTER | DT_VCENTER | DT_SINGLELINE);
    }
    ReleaseDC(hkey->hwnd, hdc);
    return TRUE;
}

EXPORT BOOL WINAPI RedrawKeyChange(PETEKEY *hpetekey)
{
    return DrawKey(hpetekey);
}

static void DrawKeys(PETEKEY *k)
{
    for (; k != NULL; k = k->next) {
        if (k->visible) {
            DrawKey(k);
            DrawKeys(k->child);
        }
    }
}

static void ShowKeyTree(PETEKEY *k, BOOL show)
{
    ShowWindow(k->hwnd, show && k->visible ? SW_SHOWNORMAL : SW_HIDE);
}

EXPORT BOOL WINAPI ShowKey(PETEKEY *hkey)
{
    if (!IsPetekey(hkey)) return FALSE;
    hkey->visible = TRUE;
    ShowKeyTree(hkey, TRUE);
    DrawKey(hkey);
    DrawKeys(hkey->child);
    return TRUE;
}

EXPORT BOOL WINAPI HideKey(PETEKEY *hkey)
{
    if (!IsPetekey(hkey)) return FALSE;
    hkey->visible = FALSE;
    ShowKeyTree(hkey, FALSE);
    return TRUE;
}

/*----------------------------------------------------------------------------
 * key states
 *--------------------------------------------------------------------------*/
static BOOL SetState(PETEKEY *hkey, UINT bit, BOOL on, UINT event)
{
    if (!IsPetekey(hkey)) return FALSE;
    hkey->preMode = hkey->Mode;
    hkey->Mode = on ? (hkey->Mode | bit) : (hkey->Mode & ~bit);
    DrawKey(hkey);
    PelranixSendMessage(event, (WPARAM)hkey, 0);
    return TRUE;
}

EXPORT BOOL WINAPI KeybdSetStateFocus(PETEKEY *k) { return SetState(k, PELRANIX_MODE_FOCUS, TRUE, WM_KEYB_ONFOCUS_KEY); }
EXPORT BOOL WINAPI KeybdSetStateUnfocus(PETEKEY *k) { return SetState(k, PELRANIX_MODE_FOCUS, FALSE, WM_KEYB_ONUNFOCUS_KEY); }
EXPORT BOOL WINAPI KeybdSetStateSelect(PETEKEY *k) { return SetState(k, PELRANIX_MODE_SELECT, TRUE, WM_KEYB_ONSELECT_KEY); }
EXPORT BOOL WINAPI KeybdSetStateUnselect(PETEKEY *k) { return SetState(k, PELRANIX_MODE_SELECT, FALSE, WM_KEYB_ONUNSELECT_KEY); }

/* The key is chosen: its onSelected macro runs in the main window. */
EXPORT BOOL WINAPI KeybdSelectedKey(PETEKEY *hpetekey)
{
    if (!IsPetekey(hpetekey)) return FALSE;
    PelranixPostMessage(WM_KEYB_SELECTED_KEY, (WPARAM)hpetekey, 0);
    return TRUE;
}

/*----------------------------------------------------------------------------
 * candidate keys
 *--------------------------------------------------------------------------*/
static BOOL CreateCandidateKey(PETEKEY *parent, PELRANIX_CANDIDATES *cd, PETECOLOR *color, UINT startID)
{
    UINT i, w, h;
    PETECOLOR *c;
    PETEKEY *k;

    if (!IsPetekey(parent) || cd == NULL) {
        return FALSE;
    }
    if (cd->count == 0) {
        DrawKey(parent);
        return TRUE;
    }
    w = (parent->cx - KEY_MARGIN * 2) / cd->count;
    h = parent->cy - KEY_MARGIN * 2;
    for (i = 0; i < cd->count; i++) {
        c = color;
        if (cd->item[i].type == PELRANIX_CANDIDATE_TYPE_IME && GetImeCandidateColor()) {
            c = GetImeCandidateColor();
        } else if ((cd->item[i].type == PELRANIX_CANDIDATE_TYPE_WORD || cd->item[i].type == PELRANIX_CANDIDATE_TYPE_PHRASE)
                   && GetUserCandidateColor()) {
            c = GetUserCandidateColor();
        }
        k = AddKey(parent, PELRANIX_KEY, startID + i, KEY_MARGIN + w * i, KEY_MARGIN, w, h, c ? c : parent->color,
                   cd->item[i].text, cd->item[i].macro);
        k->hwnd = CreateWindowExA(0, KEY_CLASS, k->name, WS_CHILD | (parent->visible ? WS_VISIBLE : 0),
                                  ScaleX(k->x), ScaleY(k->y), ScaleX(k->cx), ScaleY(k->cy), parent->hwnd, NULL, g_hInst, NULL);
        DrawKey(k);
    }
    DrawKey(parent);
    return TRUE;
}

/* Conversion candidates; the reading they are for is shown on the reading key. */
EXPORT BOOL WINAPI CreateTransKey(PETEKEY *hparent, PELRANIX_CANDIDATES *cd, PETECOLOR *hcolor, BOOL zoneSelect)
{
    (void)zoneSelect;
    if (cd != NULL && IsPetekey(GetYomiKey())) {
        SetKeyName(GetYomiKey(), cd->yomi);
        DrawKey(GetYomiKey());
    }
    return CreateCandidateKey(hparent, cd, hcolor, PELRANIX_YOSOKU_START_ID);
}

EXPORT BOOL WINAPI CreatePredKey(PETEKEY *hparent, PELRANIX_CANDIDATES *cd, PETECOLOR *hcolor, BOOL zoneSelect)
{
    (void)zoneSelect;
    return CreateCandidateKey(hparent, cd, hcolor, PELRANIX_PYOSOKU_START_ID);
}

EXPORT BOOL WINAPI CreateUrlPredKey(PETEKEY *hparent, PELRANIX_CANDIDATES *cd, PETECOLOR *hcolor, BOOL zoneSelect)
{
    (void)zoneSelect;
    return CreateCandidateKey(hparent, cd, hcolor, PELRANIX_UYOSOKU_START_ID);
}

EXPORT BOOL WINAPI ChangeUrlYomi(PETEKEY *hkey, LPCSTR yomi)
{
    if (!IsPetekey(hkey)) return FALSE;
    SetKeyName(hkey, yomi);
    return DrawKey(hkey);
}

/* Zone selection (hard keyboard option): the candidate keys of one window, stepped through. */
EXPORT void WINAPI ZoneSelectInit(int Window_type)
{
    PETEKEY *zones[] = { GetYosokuKey(), GetPYosokuKey(), GetUYosokuKey() };

    g_nZoneType = (Window_type >= 0 && Window_type < 3) ? Window_type : 0;
    g_nZoneMode = 0;
    g_pZoneKey = zones[g_nZoneType] ? zones[g_nZoneType]->child : NULL;
}

EXPORT void WINAPI ZoneSelectMode(int select_key)
{
    g_nZoneMode = select_key;
    if (IsPetekey(g_pZoneKey)) {
        (g_nZoneMode ? KeybdSetStateFocus : KeybdSetStateUnfocus)(g_pZoneKey);
    }
}

EXPORT void WINAPI ZoneSelectChange(void)
{
    PETEKEY *next;

    if (!IsPetekey(g_pZoneKey)) {
        ZoneSelectInit(g_nZoneType);
        return;
    }
    KeybdSetStateUnfocus(g_pZoneKey);
    next = g_pZoneKey->next ? g_pZoneKey->next : (g_pZoneKey->parent ? g_pZoneKey->parent->child : g_pZoneKey);
    g_pZoneKey = next;
    KeybdSetStateFocus(g_pZoneKey);
}

/*----------------------------------------------------------------------------
 * the main window
 *--------------------------------------------------------------------------*/
EXPORT HWND WINAPI GetPelranixHwnd(void) { return g_hMainWnd; }
EXPORT int WINAPI GetPelranixWindPos(void) { return g_nWindPos; }
EXPORT void WINAPI SetPelranixWindPos(int pos) { g_nWindPos = pos; }

/* Registers the two window classes with the program's procedures and makes the window with a
 * child window for each key of the layout read by PelranixKeybConf. */
EXPORT BOOL WINAPI KeybDispInit(HINSTANCE hThisInst, HINSTANCE hPrevInst, LPCSTR lpszArgs, int nWinMode, WNDPROC MainProc,
                                WNDPROC proc, LPCSTR MainClassName, LPCSTR MainWinName, int IDIcon)
{
    WNDCLASSA wc;

    (void)hPrevInst; (void)lpszArgs; (void)IDIcon;
    if (GetFirstKey() == NULL) {
        return FALSE;
    }
    g_hInst = hThisInst;
    memset(&wc, 0, sizeof(wc));
    wc.lpfnWndProc = MainProc;
    wc.hInstance = hThisInst;
    wc.lpszClassName = MainClassName;
    RegisterClassA(&wc);
    wc.lpfnWndProc = proc;
    wc.lpszClassName = KEY_CLASS;
    RegisterClassA(&wc);
    g_hMainWnd = CreateWindowExA(0, MainClassName, MainWinName, WS_POPUP, 0, 0, 1, 1, NULL, NULL, hThisInst, NULL);
    if (g_hMainWnd == NULL) {
        return FALSE;
    }
    CreateKeyWindows(GetFirstKey(), g_hMainWnd);
    PlaceMainWindow();
    ShowWindow(g_hMainWnd, nWinMode ? SW_SHOWNORMAL : SW_HIDE);
    return TRUE;
}

EXPORT BOOL WINAPI KeybDispFinish(void)
{
    if (g_hMainWnd) {
        DestroyWindow(g_hMainWnd);
        g_hMainWnd = NULL;
    }
    if (g_hFont) {
        DeleteObject(g_hFont);
        g_hFont = NULL;
    }
    return TRUE;
}

/* Loads another layout file into the window. */
EXPORT BOOL WINAPI ReloadKeybd(LPCSTR FileName)
{
    SetKeyCfgFile(FileName);
    if (!KeybdInit()) {
        return FALSE;
    }
    CreateKeyWindows(GetFirstKey(), g_hMainWnd);
    PlaceMainWindow();
    DrawKeys(GetFirstKey());
    return TRUE;
}

/* The size in percent follows the window's size. */
EXPORT void WINAPI SetPelranixMetrics(HWND hwnd)
{
    RECT rc;
    UINT cx, cy;

    if (GetClientRect(hwnd, &rc) && rc.right > 1 && rc.bottom > 1) {
        LayoutSize(&cx, &cy);
        g_nScaleX = (UINT)(rc.right * 100 / cx);
        g_nScaleY = (UINT)(rc.bottom * 100 / cy);
    }
}

/* Lays the keys out again in the window's size and redraws them. */
EXPORT void WINAPI KeybDispCallback(HWND hwndAccessBar, UINT uNotifyMsg, LPARAM lParam)
{
    (void)hwndAccessBar; (void)uNotifyMsg; (void)lParam;
    PlaceKeys(GetFirstKey());
    DrawKeys(GetFirstKey());
}

static void Resize(UINT x, UINT y)
{
    g_nScaleX = x < 20 ? 20 : x;
    g_nScaleY = y < 20 ? 20 : y;
    PlaceMainWindow();
}

EXPORT void WINAPI KeybDispSizeChange(UINT size, BOOL save) { (void)save; Resize(g_nScaleX * size / 100, g_nScaleY * size / 100); }
EXPORT void WINAPI KeybDispSizeChangeAbs(UINT size, BOOL save) { (void)save; Resize(size, size); }
EXPORT void WINAPI KeybDispSizeChangeAbsX(UINT size, BOOL save) { (void)save; Resize(size, g_nScaleY); }
EXPORT void WINAPI KeybDispSizeChangeAbsY(UINT size, BOOL save) { (void)save; Resize(g_nScaleX, size); }
EXPORT void WINAPI KeybDispSizeUp(void) { Resize(g_nScaleX * 11 / 10, g_nScaleY * 11 / 10); }
EXPORT void WINAPI KeybDispSizeDown(void) { Resize(g_nScaleX * 10 / 11, g_nScaleY * 10 / 11); }
