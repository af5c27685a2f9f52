/*
 * PelranixTools.c -- PelranixTools.dll: the main window and its messages, window names,
 * memory below 2 GB for what travels in messages, key names of the macros, the OS type and
 * the licence (trial) check.
 */
#define _GNU_SOURCE
#include <windows.h>
#include <dlfcn.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <strings.h>
#include <time.h>
#include <sys/mman.h>

#define EXPORT __attribute__((visibility("default")))

/* OS types (PelranixTools.cs, PelranixLuncherTools.cs) */
#define WINTYPENOTYET   0
#define WIN98           1
#define WIN2000         2
#define WINXP           3
#define WINUNSUP        4
#define WINVISTA        10
#define WINSEVEN        11

/* PelranixVerify */
#define VERIFY_TRIAL    1
#define VERIFY_OVER     2
#define VERIFY_UNLOCKED 3

#define TRIAL_DAYS      30
#define TRIAL_FILE      "PelranixTrial.dat"
#define ID_FILE         "PelranixID.dat"

static HWND g_hMainWnd = NULL;
static LONG g_nAllocCount = 0;

/*----------------------------------------------------------------------------
 * main window
 *--------------------------------------------------------------------------*/
EXPORT void WINAPI SetMainHwnd(HWND hwnd)
{
    g_hMainWnd = hwnd;
}

EXPORT HWND WINAPI GetMainHwnd(void)
{
    return g_hMainWnd;
}

EXPORT LRESULT WINAPI PelranixSendMessage(UINT message, WPARAM wParam, LPARAM lParam)
{
    return SendMessage(g_hMainWnd, message, wParam, lParam);
}

EXPORT LRESULT WINAPI PelranixPostMessage(UINT message, WPARAM wParam, LPARAM lParam)
{
    return PostMessage(g_hMainWnd, message, wParam, lParam);
}

EXPORT int WINAPI PelranixGetClassName(HWND hwnd, LPSTR lpClassName, int nMaxCount)
{
    return GetClassNameA(hwnd, lpClassName, nMaxCount);
}

EXPORT int WINAPI PelranixGetWindowText(HWND hwnd, LPSTR lpWindowText, int nMaxCount)
{
    return GetWindowTextA(hwnd, lpWindowText, nMaxCount);
}

/*----------------------------------------------------------------------------
 * memory: below 2 GB, so that a pointer fits in a 32-bit message parameter
 *--------------------------------------------------------------------------*/
EXPORT LPVOID WINAPI PelranixAlloc(UINT size)
{
    size_t total = sizeof(size_t) * 2 + size;
    size_t *block = mmap(NULL, total, PROT_READ | PROT_WRITE, MAP_PRIVATE | MAP_ANONYMOUS | MAP_32BIT, -1, 0);

    if (block == MAP_FAILED) {
        return NULL;
    }
    block[0] = total;
    __sync_add_and_fetch(&g_nAllocCount, 1);
    return block + 2;
}

EXPORT LPVOID WINAPI PelranixFree(LPVOID pt)
{
    size_t *block;

    if (pt != NULL) {
        block = (size_t *)pt - 2;
        munmap(block, block[0]);
        __sync_sub_and_fetch(&g_nAllocCount, 1);
    }
    return NULL;
}

EXPORT int WINAPI PelranixFreeCount(void)
{
    return g_nAllocCount;
}

/*----------------------------------------------------------------------------
 * key names of the macros
 *--------------------------------------------------------------------------*/
typedef struct { const char *name; BYTE vk; } KEYNAME;

/* latched modifiers: pressed around the next key */
static const KEYNAME g_SysKeys[] = {
    { "Window", 0x5B }, { "Shift", 0x10 }, { "LRShift", 0xA0 }, { "Ctrl", 0x11 }, { "Alt", 0x12 },
    { NULL, 0 }
};

/* modifiers held down until named again */
static const KEYNAME g_NRlsKeys[] = {
    { "NRlsWindow", 0x5B }, { "NRlsShift", 0x10 }, { "NRlsLRShift", 0xA0 }, { "NRlsCtrl", 0x11 },
    { "NRlsAlt", 0x12 },
    { NULL, 0 }
};

/* mouse actions (PelranixTools.VEC); the moves take ":step" or ":x:y" */
static const KEYNAME g_MouseKeys[] = {
    { "MouseMove", 0x01 },
    { "LClick", 0x8E }, { "LDblClick", 0x8F }, { "LPress", 0x88 }, { "LRelease", 0x89 },
    { "RClick", 0x97 }, { "RDblClick", 0x98 }, { "RPress", 0x8A }, { "RRelease", 0x8B },
    { "MClick", 0x99 }, { "MDblClick", 0x9A }, { "MPress", 0x8C }, { "MRelease", 0x8D },
    { "MouseUp", 0x68 }, { "MouseDown", 0x62 }, { "MouseLeft", 0x64 }, { "MouseRight", 0x66 },
    { NULL, 0 }
};

/* plain keys */
static const KEYNAME g_Keys[] = {
    { "BS", 0x08 }, { "Tab", 0x09 }, { "Enter", 0x0D }, { "Shift", 0x10 }, { "LRShift", 0xA0 },
    { "Ctrl", 0x11 }, { "Alt", 0x12 }, { "Pause", 0x13 }, { "CapsLock", 0x14 }, { "Kana", 0x15 },
    { "Kanji", 0x19 }, { "Esc", 0x1B }, { "Henkan", 0x1C }, { "Muhenkan", 0x1D }, { "Space", 0x20 },
    { "PgUp", 0x21 }, { "PgDn", 0x22 }, { "End", 0x23 }, { "Home", 0x24 }, { "Left", 0x25 },
    { "Up", 0x26 }, { "Right", 0x27 }, { "Down", 0x28 }, { "PrtSc", 0x2C }, { "Ins", 0x2D },
    { "Del", 0x2E }, { "Window", 0x5B }, { "Apps", 0x5D },
    { "*", 0x6A }, { "+", 0x6B }, { ";", 0xBA }, { "=", 0xBB }, { ",", 0xBC }, { "-", 0xBD },
    { ".", 0xBE }, { "/", 0xBF }, { "`", 0xC0 }, { "[", 0xDB }, { "\\", 0xDC }, { "]", 0xDD },
    { "'", 0xDE },
    { NULL, 0 }
};

/* The name of a step: up to ':' (a mouse move's argument) */
static BYTE LookUp(const KEYNAME *table, LPCSTR str)
{
    size_t len;
    int i;

    if (str == NULL) {
        return 0;
    }
    len = strcspn(str, ":");
    for (i = 0; table[i].name != NULL; i++) {
        if (strlen(table[i].name) == len && strncmp(table[i].name, str, len) == 0) {
            return table[i].vk;
        }
    }
    return 0;
}

EXPORT BYTE WINAPI SysStringToVk(LPCSTR str)
{
    return (str && strchr(str, ':') == NULL) ? LookUp(g_SysKeys, str) : 0;
}

EXPORT BYTE WINAPI NRlsStringToVk(LPCSTR str)
{
    return LookUp(g_NRlsKeys, str);
}

EXPORT BYTE WINAPI MouseStringToVk(LPCSTR str)
{
    return LookUp(g_MouseKeys, str);
}

EXPORT BYTE WINAPI StringToVk(LPCSTR str)
{
    if (str == NULL || str[0] == 0) {
        return 0;
    }
    if (str[1] == 0 && str[0] >= 'a' && str[0] <= 'z') {
        return (BYTE)(str[0] - 'a' + 'A');
    }
    if (str[1] == 0 && ((str[0] >= 'A' && str[0] <= 'Z') || (str[0] >= '0' && str[0] <= '9'))) {
        return (BYTE)str[0];
    }
    if (str[0] == 'F' && str[1] >= '1' && str[1] <= '9') {
        int n = atoi(str + 1);
        if (n >= 1 && n <= 24) {
            return (BYTE)(0x70 + n - 1);
        }
    }
    if (strncmp(str, "Num", 3) == 0 && str[3] >= '0' && str[3] <= '9' && str[4] == 0) {
        return (BYTE)(0x60 + str[3] - '0');
    }
    return LookUp(g_Keys, str);
}

/* "MouseMove:x:y": the move in pixels */
EXPORT BYTE WINAPI MouseStringToMovePos(LPCSTR str, intptr_t *x, intptr_t *y)
{
    int nx = 0, ny = 0;
    const char *p = str ? strchr(str, ':') : NULL;
    BOOL ok = p != NULL && sscanf(p, ":%d:%d", &nx, &ny) == 2;

    if (x) *x = ok ? nx : 0;
    if (y) *y = ok ? ny : 0;
    return (BYTE)ok;
}

/* "MouseUp:10": the step in pixels, 0 when none is given */
EXPORT BYTE WINAPI MouseStringToMoveStep(LPCSTR psTag)
{
    const char *p = psTag ? strchr(psTag, ':') : NULL;
    int n = p ? atoi(p + 1) : 0;

    return (BYTE)((n > 0 && n < 256) ? n : 0);
}

/*----------------------------------------------------------------------------
 * OS type, from the version the system reports
 *--------------------------------------------------------------------------*/
EXPORT UINT WINAPI PelranixGetOsType(void)
{
    OSVERSIONINFOA vi;

    memset(&vi, 0, sizeof(vi));
    vi.dwOSVersionInfoSize = sizeof(vi);
    if (!GetVersionExA(&vi)) {
        return WINTYPENOTYET;
    }
    if (vi.dwMajorVersion < 5) return WIN98;
    if (vi.dwMajorVersion == 5) return vi.dwMinorVersion == 0 ? WIN2000 : WINXP;
    if (vi.dwMajorVersion == 6 && vi.dwMinorVersion == 0) return WINVISTA;
    return WINSEVEN;
}

/* The OS tags of PelranixLuncher.xml */
EXPORT LPCSTR WINAPI PelranixGetOsTypeString(UINT OsType)
{
    switch (OsType) {
    case WIN98:    return "Win98";
    case WIN2000:  return "Win2000";
    case WINXP:    return "WinXP";
    case WINUNSUP: return "WinUnsup";
    case WINVISTA: return "WinVista";
    case WINSEVEN: return "Win7";
    }
    return NULL;
}

/*----------------------------------------------------------------------------
 * licence: a trial from the first run; no key is accepted here
 *--------------------------------------------------------------------------*/
/* A file beside this library (the program's folder). */
static void ToolsPath(const char *name, char *path, size_t size)
{
    Dl_info info;
    const char *slash;

    if (dladdr((void *)ToolsPath, &info) && info.dli_fname && (slash = strrchr(info.dli_fname, '/')) != NULL) {
        snprintf(path, size, "%.*s/%s", (int)(slash - info.dli_fname), info.dli_fname, name);
    } else {
        snprintf(path, size, "%s", name);
    }
}

EXPORT BOOL WINAPI PelranixPasswdCheck(LPCSTR pass)
{
    (void)pass;
    return FALSE;
}

EXPORT BOOL WINAPI PelranixWriteIDFile(LPCSTR str)
{
    char path[1024];
    FILE *fp;

    if (!PelranixPasswdCheck(str)) {
        return FALSE;
    }
    ToolsPath(ID_FILE, path, sizeof(path));
    if ((fp = fopen(path, "w")) == NULL) {
        return FALSE;
    }
    fprintf(fp, "%s\n", str);
    fclose(fp);
    return TRUE;
}

/* 3: unlocked (a key that passes the check), 1: in the trial, 2: the trial is over.
 * The trial starts with the first run, whose time is kept in the trial file. */
EXPORT UINT WINAPI PelranixVerify(void)
{
    char path[1024], key[256];
    FILE *fp;
    long long first = 0;
    time_t now = time(NULL);

    ToolsPath(ID_FILE, path, sizeof(path));
    if ((fp = fopen(path, "r")) != NULL) {
        if (fgets(key, sizeof(key), fp) != NULL) {
            key[strcspn(key, "\r\n")] = 0;
            if (PelranixPasswdCheck(key)) {
                fclose(fp);
                return VERIFY_UNLOCKED;
            }
        }
        fclose(fp);
    }
    ToolsPath(TRIAL_FILE, path, sizeof(path));
    if ((fp = fopen(path, "r")) != NULL) {
        /* a trial file that does not hold a start time has no trial left */
        if (fscanf(fp, "%lld", &first) != 1 || first <= 0) {
            fclose(fp);
            return VERIFY_OVER;
        }
        fclose(fp);
    } else {
        first = now;
        if ((fp = fopen(path, "w")) != NULL) {
            fprintf(fp, "%lld\n", first);
            fclose(fp);
        }
    }
    if (now < first || now - first > (time_t)TRIAL_DAYS * 24 * 60 * 60) {
        return VERIFY_OVER;
    }
    return VERIFY_TRIAL;
}
