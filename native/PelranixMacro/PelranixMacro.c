/*
 * PelranixMacro.c -- PelranixMacro.dll: parses a macro into its steps.
 *
 * A macro is a space-separated list of Name(argument) steps, such as
 * "Direct(NRlsWindow) Direct(D) Direct(NRlsWindow)". Each name gives the manager that handles
 * the step (the message sent to the main window) and its function number (wParam); the
 * argument goes as text (lParam). Ten handles can hold a macro each.
 */
#include <windows.h>
#include <stdlib.h>
#include <string.h>

#define EXPORT __attribute__((visibility("default")))

#define PELRANIX_MACROHANDLE_MAX 10
#define PELRANIX_MAX_MACRO       100

/* managers (PelranixEventMessage) */
#define PELRANIX_MACRO_CORE   (WM_USER + 1537)
#define PELRANIX_MACRO_KEYBD  (WM_USER + 1538)
#define PELRANIX_MACRO_TRANS  (WM_USER + 1539)
#define PELRANIX_MACRO_PRED   (WM_USER + 1540)
#define PELRANIX_MACRO_URL    (WM_USER + 1541)

/* candidate positions (CandidateValue.PosCandidate) */
#define PELRANIX_CANDIDATE_GETPOS 0
#define PELRANIX_CANDIDATE_SETPOS 1
#define PELRANIX_CANDIDATE_FIRST  2
#define PELRANIX_CANDIDATE_LAST   3
#define PELRANIX_CANDIDATE_NEXT   4
#define PELRANIX_CANDIDATE_BACK   5

typedef struct {
    const char *name;
    UINT group;
    UINT func;
} MACRONAME;

/* The names of the PelranixEventMessage macros, function numbers as WM_USER + n there. */
static const MACRONAME g_MacroName[] = {
    { "Direct", PELRANIX_MACRO_CORE, WM_USER + 1 },
    { "DirectPhrase", PELRANIX_MACRO_CORE, WM_USER + 2 },
    { "Kill", PELRANIX_MACRO_CORE, WM_USER + 3 },
    { "LoadSetting", PELRANIX_MACRO_CORE, WM_USER + 4 },
    { "Process", PELRANIX_MACRO_CORE, WM_USER + 8 },
    { "ReleaseSpecialKeys", PELRANIX_MACRO_CORE, WM_USER + 9 },
    { "Wait", PELRANIX_MACRO_CORE, WM_USER + 10 },
    { "DirectDown", PELRANIX_MACRO_CORE, WM_USER + 11 },
    { "ReleaseAltKeys", PELRANIX_MACRO_CORE, WM_USER + 12 },
    { "Mouse", PELRANIX_MACRO_CORE, WM_USER + 13 },
    { "PeteQuit", PELRANIX_MACRO_CORE, WM_USER + 17 },
    { "ResetCounter", PELRANIX_MACRO_CORE, WM_USER + 18 },
    { "WinSizeChange", PELRANIX_MACRO_CORE, WM_USER + 19 },
    { "WinSizeChangeAbs", PELRANIX_MACRO_CORE, WM_USER + 20 },
    { "WinSizeUp", PELRANIX_MACRO_CORE, WM_USER + 21 },
    { "WinSizeDown", PELRANIX_MACRO_CORE, WM_USER + 22 },
    { "BrowserStart", PELRANIX_MACRO_CORE, WM_USER + 550 },
    { "BrowserEnd", PELRANIX_MACRO_CORE, WM_USER + 551 },
    { "BrowserSuspend", PELRANIX_MACRO_CORE, WM_USER + 552 },
    { "RunPeteBrowser", PELRANIX_MACRO_CORE, WM_USER + 553 },
    { "BrowserRestart", PELRANIX_MACRO_CORE, WM_USER + 554 },
    { "Luncher", PELRANIX_MACRO_CORE, WM_USER + 555 },

    { "LoadCfgC", PELRANIX_MACRO_KEYBD, WM_USER + 257 },
    { "LoadCfgNC", PELRANIX_MACRO_KEYBD, WM_USER + 258 },
    { "GoHome", PELRANIX_MACRO_KEYBD, WM_USER + 273 },
    { "GoKeyboard", PELRANIX_MACRO_KEYBD, WM_USER + 274 },
    { "GoYosoku", PELRANIX_MACRO_KEYBD, WM_USER + 275 },
    { "GoPYosoku", PELRANIX_MACRO_KEYBD, WM_USER + 276 },
    { "Hide", PELRANIX_MACRO_KEYBD, WM_USER + 277 },
    { "SetHome", PELRANIX_MACRO_KEYBD, WM_USER + 278 },
    { "SetKeyboard", PELRANIX_MACRO_KEYBD, WM_USER + 279 },
    { "SetYosoku", PELRANIX_MACRO_KEYBD, WM_USER + 280 },
    { "SetPYosoku", PELRANIX_MACRO_KEYBD, WM_USER + 281 },
    { "Show", PELRANIX_MACRO_KEYBD, WM_USER + 282 },
    { "ToggleAutoScan", PELRANIX_MACRO_KEYBD, WM_USER + 284 },
    { "SetFocus", PELRANIX_MACRO_KEYBD, WM_USER + 285 },
    { "SelectKey", PELRANIX_MACRO_KEYBD, WM_USER + 286 },
    { "ToggleHardKey", PELRANIX_MACRO_KEYBD, WM_USER + 287 },
    { "Lock", PELRANIX_MACRO_KEYBD, WM_USER + 289 },
    { "LockSlow", PELRANIX_MACRO_KEYBD, WM_USER + 290 },
    { "LockQuick", PELRANIX_MACRO_KEYBD, WM_USER + 291 },
    { "GoUYosoku", PELRANIX_MACRO_KEYBD, WM_USER + 292 },
    { "KanjiMode", PELRANIX_MACRO_KEYBD, WM_USER + 293 },
    { "KanjiSubMode", PELRANIX_MACRO_KEYBD, WM_USER + 294 },
    { "DirectMode", PELRANIX_MACRO_KEYBD, WM_USER + 295 },
    { "EijiMode", PELRANIX_MACRO_KEYBD, WM_USER + 296 },
    { "KigouMode", PELRANIX_MACRO_KEYBD, WM_USER + 297 },
    { "SetUYosoku", PELRANIX_MACRO_KEYBD, WM_USER + 298 },
    { "LockCancel", PELRANIX_MACRO_KEYBD, WM_USER + 299 },
    { "LockSlowCancel", PELRANIX_MACRO_KEYBD, WM_USER + 300 },
    { "LockQuickCancel", PELRANIX_MACRO_KEYBD, WM_USER + 301 },
    { "PrgChange", PELRANIX_MACRO_KEYBD, WM_USER + 304 },
    { "StartClose", PELRANIX_MACRO_KEYBD, WM_USER + 305 },
    { "TaskChange", PELRANIX_MACRO_KEYBD, WM_USER + 306 },
    { "EventLogStart", PELRANIX_MACRO_KEYBD, WM_USER + 307 },
    { "EventLogStop", PELRANIX_MACRO_KEYBD, WM_USER + 308 },
    { "PeteTrayRead", PELRANIX_MACRO_KEYBD, WM_USER + 309 },

    { "PTranslateD", PELRANIX_MACRO_PRED, WM_USER + 513 },
    { "PTranslateI", PELRANIX_MACRO_PRED, WM_USER + 514 },
    { "PTranslateP", PELRANIX_MACRO_PRED, WM_USER + 515 },
    { "PTranslateW", PELRANIX_MACRO_PRED, WM_USER + 516 },
    { "PNextCandidates", PELRANIX_MACRO_PRED, WM_USER + 517 },
    { "PPreviousCandidates", PELRANIX_MACRO_PRED, WM_USER + 518 },
    { "PredGetCandidates", PELRANIX_MACRO_PRED, WM_USER + 545 },
    { "PredStudy", PELRANIX_MACRO_PRED, WM_USER + 548 },

    { "UTranslateD", PELRANIX_MACRO_URL, WM_USER + 529 },
    { "UTranslateI", PELRANIX_MACRO_URL, WM_USER + 530 },
    { "UTranslateP", PELRANIX_MACRO_URL, WM_USER + 531 },
    { "UTranslateW", PELRANIX_MACRO_URL, WM_USER + 532 },
    { "UNextCandidates", PELRANIX_MACRO_URL, WM_USER + 533 },
    { "UPreviousCandidates", PELRANIX_MACRO_URL, WM_USER + 534 },
    { "RenewUrlYomi", PELRANIX_MACRO_URL, WM_USER + 535 },
    { "UrlPredGetCandidates", PELRANIX_MACRO_URL, WM_USER + 546 },
    { "UrlPredStudy", PELRANIX_MACRO_URL, WM_USER + 549 },

    { "TransGetCandidates", PELRANIX_MACRO_TRANS, WM_USER + 544 },
    { "TransStudy", PELRANIX_MACRO_TRANS, WM_USER + 547 },
    { "AddRead", PELRANIX_MACRO_TRANS, WM_USER + 769 },
    { "GetAllCandidates", PELRANIX_MACRO_TRANS, WM_USER + 770 },
    { "GetImeCandidates", PELRANIX_MACRO_TRANS, WM_USER + 771 },
    { "TranslateD", PELRANIX_MACRO_TRANS, WM_USER + 772 },
    { "TranslateI", PELRANIX_MACRO_TRANS, WM_USER + 773 },
    { "TranslateP", PELRANIX_MACRO_TRANS, WM_USER + 774 },
    { "TranslateW", PELRANIX_MACRO_TRANS, WM_USER + 775 },
    { "ClearRead", PELRANIX_MACRO_TRANS, WM_USER + 785 },
    { "NextCandidates", PELRANIX_MACRO_TRANS, WM_USER + 786 },
    { "PreviousCandidates", PELRANIX_MACRO_TRANS, WM_USER + 787 },
    { "RegisterWord", PELRANIX_MACRO_TRANS, WM_USER + 788 },
    { "SmallKana", PELRANIX_MACRO_TRANS, WM_USER + 789 },
    { "GetUserCandidates", PELRANIX_MACRO_TRANS, WM_USER + 790 },
    { "RegisterKey", PELRANIX_MACRO_TRANS, WM_USER + 791 },
    { "ScanSpeed", PELRANIX_MACRO_TRANS, WM_USER + 792 },
    { NULL, 0, 0 }
};

typedef struct {
    UINT group;
    UINT func;
    char *arg;
} MACROSTEP;

typedef struct {
    BOOL init;
    UINT max;
    UINT count;
    UINT pos;           /* current step, 1-based; 0 before the first */
    MACROSTEP *step;
} MACRO;

static MACRO g_Macro[PELRANIX_MACROHANDLE_MAX];

static MACRO *Handle(int pmHandle)
{
    return (pmHandle >= 0 && pmHandle < PELRANIX_MACROHANDLE_MAX) ? &g_Macro[pmHandle] : NULL;
}

static void MacroClear(MACRO *m)
{
    UINT i;

    for (i = 0; i < m->count; i++) {
        free(m->step[i].arg);
    }
    free(m->step);
    m->step = NULL;
    m->count = 0;
    m->pos = 0;
}

EXPORT BOOL WINAPI MacroInitCheck(int pmHandle)
{
    MACRO *m = Handle(pmHandle);
    return m != NULL && m->init;
}

EXPORT BOOL WINAPI MacroInit(int pmHandle, UINT max)
{
    MACRO *m = Handle(pmHandle);

    if (m == NULL) {
        return FALSE;
    }
    MacroClear(m);
    m->max = max ? max : PELRANIX_MAX_MACRO;
    m->init = TRUE;
    return TRUE;
}

EXPORT BOOL WINAPI MacroFinish(int pmHandle)
{
    MACRO *m = Handle(pmHandle);

    if (m == NULL) {
        return FALSE;
    }
    MacroClear(m);
    m->init = FALSE;
    return TRUE;
}

static const MACRONAME *FindName(const char *name, size_t len)
{
    int i;

    for (i = 0; g_MacroName[i].name != NULL; i++) {
        if (strlen(g_MacroName[i].name) == len && strncmp(g_MacroName[i].name, name, len) == 0) {
            return &g_MacroName[i];
        }
    }
    return NULL;
}

/* Parses the steps; a step whose name is unknown or whose brackets do not close refuses the
 * whole macro, which then has no step. */
EXPORT BOOL WINAPI ReadMacro(int pmHandle, LPCSTR str)
{
    MACRO *m = Handle(pmHandle);
    const char *p = str, *name, *arg;
    const MACRONAME *mn;
    size_t len;
    int depth;

    if (m == NULL || !m->init || str == NULL) {
        return FALSE;
    }
    MacroClear(m);
    m->step = calloc(m->max, sizeof(MACROSTEP));
    while (*(p += strspn(p, " \t\r\n")) != 0) {
        name = p;
        len = strcspn(p, "( \t");
        if (p[len] != '(' || (mn = FindName(name, len)) == NULL || m->count >= m->max) {
            MacroClear(m);
            return FALSE;
        }
        arg = p = name + len + 1;
        /* the argument ends at the bracket that closes it and stands before a space or the end */
        for (depth = 0; *p != 0; p++) {
            if (*p == '(') depth++;
            else if (*p == ')' && depth > 0) depth--;
            else if (*p == ')' && (p[1] == 0 || p[1] == ' ' || p[1] == '\t' || p[1] == '\r' || p[1] == '\n')) break;
        }
        if (*p != ')') {
            MacroClear(m);
            return FALSE;
        }
        m->step[m->count].group = mn->group;
        m->step[m->count].func = mn->func;
        m->step[m->count].arg = strndup(arg, p - arg);
        m->count++;
        p++;
    }
    return m->count > 0;
}

EXPORT UINT WINAPI MacroGetCandidateCnt(int pmHandle)
{
    MACRO *m = Handle(pmHandle);
    return (m != NULL && m->init) ? m->count : 0;
}

static int StepOut(MACRO *m, UINT n, LPARAM *group, WPARAM *func, LPSTR arg)
{
    *group = 0;
    *func = 0;
    if (m == NULL || !m->init || n < 1 || n > m->count) {
        if (arg) arg[0] = 0;
        return 0;
    }
    *group = m->step[n - 1].group;
    *func = m->step[n - 1].func;
    if (arg) strcpy(arg, m->step[n - 1].arg);
    return (int)strlen(m->step[n - 1].arg);
}

/* Step n (1-based): its manager and function, the argument into arg; returns its length. */
EXPORT UINT WINAPI MacroGetCandidate(int pmHandle, UINT n, LPARAM *group, WPARAM *func, LPSTR arg)
{
    return (UINT)StepOut(Handle(pmHandle), n, group, func, arg);
}

EXPORT int WINAPI MacroGetCandidateNow(int pmHandle, LPARAM *group, WPARAM *func, LPSTR arg)
{
    MACRO *m = Handle(pmHandle);
    return StepOut(m, m ? m->pos : 0, group, func, arg);
}

/* Moves the current step: returns the new step's argument length, or -1 when there is no such
 * step; GETPOS returns the current position. */
EXPORT int WINAPI MacroCandidateSeek(int pmHandle, UINT pos, UINT n)
{
    MACRO *m = Handle(pmHandle);
    UINT next;

    if (m == NULL || !m->init) {
        return -1;
    }
    switch (pos) {
    case PELRANIX_CANDIDATE_GETPOS: return (int)m->pos;
    case PELRANIX_CANDIDATE_SETPOS: next = n; break;
    case PELRANIX_CANDIDATE_FIRST:  next = 1; break;
    case PELRANIX_CANDIDATE_LAST:   next = m->count; break;
    case PELRANIX_CANDIDATE_NEXT:   next = m->pos + 1; break;
    case PELRANIX_CANDIDATE_BACK:   next = m->pos - 1; break;
    default: return -1;
    }
    if (next < 1 || next > m->count) {
        return -1;
    }
    m->pos = next;
    return (int)strlen(m->step[next - 1].arg);
}

/* The keyboard-lock macros hold the run until the lock ends. */
EXPORT BOOL WINAPI IsLockMacro(int func)
{
    return (func >= WM_USER + 289 && func <= WM_USER + 291) || (func >= WM_USER + 299 && func <= WM_USER + 301);
}

/* The lock macros whose end cancels the rest of the run. */
EXPORT BOOL WINAPI IsLockMacroCancel(int func)
{
    return func >= WM_USER + 299 && func <= WM_USER + 301;
}
