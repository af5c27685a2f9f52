/*
 * PelranixOprtPred.c -- PelranixOprtPred.dll: operation prediction.
 *
 * The operation dictionary folder holds the application list, AppList.txt, with lines
 * window class<TAB>keyboard file<TAB>operation dictionary, and the operation dictionaries, with
 * lines code<TAB>name<TAB>macro<TAB>count. The candidates are the operations of the dictionary
 * of the program in front (Default.txt for a class the list does not name), the ones chosen
 * most often first; choosing one counts it.
 */
#define _GNU_SOURCE
#include <windows.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include "PelranixKey.h"
#include "PelranixCand.h"

#define EXPORT __attribute__((visibility("default")))

#define APPLIST_FILE "AppList.txt"
#define DEFAULT_DIC  "Default.txt"

/* fields */
#define F_CODE  0
#define F_NAME  1
#define F_MACRO 2
#define F_COUNT 3

static BOOL g_bInit = FALSE;
static BOOL g_bTrialLock = FALSE;
static UINT g_nOsType = 0;
static char g_szDicDir[MAX_PATH];
static char g_szDic[MAX_PATH];
static char g_szFound[MAX_PATH];
static CANDSET g_AppList;   /* class, keyboard, dictionary */
static CANDSET g_Dic;       /* the operations of the current dictionary */
static CANDSET g_Cand;

EXPORT BOOL WINAPI PredInitCheck(void) { return g_bInit; }
EXPORT void WINAPI SetPredTrialLock(BOOL mode) { g_bTrialLock = mode; }
EXPORT BOOL WINAPI GetPredTrialLock(void) { return g_bTrialLock; }
EXPORT UINT WINAPI GetPredDicDirectory(LPSTR dir) { if (dir) strcpy(dir, g_szDicDir); return (UINT)strlen(g_szDicDir); }
EXPORT void WINAPI SetPredDicDirectory(LPCSTR dir) { snprintf(g_szDicDir, MAX_PATH, "%s", dir ? dir : ""); }
EXPORT void WINAPI SetWordPredOsType(UINT ostype) { g_nOsType = ostype; }
EXPORT UINT WINAPI GetWordPredOsType(void) { return g_nOsType; }

static BOOL LoadFile(const char *name, CANDSET *set)
{
    return CandLoad(g_szDicDir, name, set, 3, PELRANIX_CANDIDATE_TYPE_PREDEFINED);
}

static void SaveDic(void)
{
    CandSave(g_szDicDir, g_szDic, &g_Dic, "# 操作辞書: コード<TAB>名前<TAB>マクロ<TAB>選んだ回数");
}

static CAND *FindOprt(int field, LPCSTR value)
{
    UINT i;
    for (i = 0; value != NULL && i < g_Dic.count; i++) {
        if (strcmp(g_Dic.item[i].field[field], value) == 0) return &g_Dic.item[i];
    }
    return NULL;
}

/* The application list entry of a window class: 1 its keyboard file, 2 its dictionary. */
EXPORT LPCSTR WINAPI PredAppListSearch(LPCSTR ClassName, int type)
{
    UINT i;

    for (i = 0; ClassName != NULL && i < g_AppList.count; i++) {
        if (strcmp(g_AppList.item[i].field[0], ClassName) == 0 && (type == 1 || type == 2)) {
            snprintf(g_szFound, sizeof(g_szFound), "%s", g_AppList.item[i].field[type]);
            return g_szFound;
        }
    }
    return NULL;
}

/* Takes the dictionary of the window class as the current one. */
EXPORT BOOL WINAPI PredSetAppDic(LPCSTR ClassName)
{
    LPCSTR dic = PredAppListSearch(ClassName, 2);

    snprintf(g_szDic, sizeof(g_szDic), "%s", (dic && dic[0]) ? dic : DEFAULT_DIC);
    CandClear(&g_Cand);
    return LoadFile(g_szDic, &g_Dic);
}

EXPORT BOOL WINAPI PredInit(void)
{
    g_bInit = LoadFile(APPLIST_FILE, &g_AppList) && PredSetAppDic(NULL);
    return g_bInit;
}

EXPORT BOOL WINAPI PredFinish(void)
{
    CandClear(&g_AppList);
    CandClear(&g_Dic);
    CandClear(&g_Cand);
    g_bInit = FALSE;
    return TRUE;
}

static int Count(const CAND *c)
{
    return atoi(c->field[F_COUNT]);
}

/* The operations of the current dictionary, the most chosen first. */
EXPORT UINT WINAPI Pred(void)
{
    UINT i;

    CandClear(&g_Cand);
    if (!g_bInit || g_bTrialLock) return 0;
    for (i = 0; i < g_Dic.count; i++) {
        CAND *c = &g_Dic.item[i];
        CandAdd(&g_Cand, c->type, c->field[F_CODE], c->field[F_NAME], c->field[F_MACRO], c->field[F_COUNT]);
    }
    CandSortByCount(&g_Cand, Count);
    return g_Cand.count;
}

EXPORT UINT WINAPI PelranixOprtTrans(UINT max)
{
    UINT n = Pred();
    return (max != 0 && n > max) ? max : n;
}

/* An operation chosen is counted in the dictionary. */
EXPORT void WINAPI PredStudy(LPCSTR code, LPCSTR name)
{
    CAND *c = FindOprt(F_CODE, code);

    (void)name;
    if (c == NULL) return;
    CandCountUp(c, F_COUNT);
    SaveDic();
}

/* Lookups: a string from PelranixAlloc (PelranixFree it), NULL when there is none. */
EXPORT LPSTR WINAPI PredGetName(LPCSTR code) { CAND *c = FindOprt(F_CODE, code); return c ? CandDup(c->field[F_NAME]) : NULL; }
EXPORT LPSTR WINAPI PredGetCode(LPCSTR macro) { CAND *c = FindOprt(F_MACRO, macro); return c ? CandDup(c->field[F_CODE]) : NULL; }
EXPORT LPSTR WINAPI PredGetMacro(LPCSTR code) { CAND *c = FindOprt(F_CODE, code); return c ? CandDup(c->field[F_MACRO]) : NULL; }

EXPORT int WINAPI PredGetCandidateCode(UINT index, LPSTR code) { return CandField(&g_Cand, index, F_CODE, code); }
EXPORT int WINAPI PredGetCandidateName(UINT index, LPSTR name) { return CandField(&g_Cand, index, F_NAME, name); }
EXPORT int WINAPI PredGetCandidateMacro(UINT index, LPSTR macro) { return CandField(&g_Cand, index, F_MACRO, macro); }
EXPORT int WINAPI PredGetCandidateNowCode(LPSTR code) { return CandField(&g_Cand, g_Cand.pos, F_CODE, code); }
EXPORT int WINAPI PredGetCandidateNowName(LPSTR name) { return CandField(&g_Cand, g_Cand.pos, F_NAME, name); }
EXPORT int WINAPI PredGetCandidateNowMacro(LPSTR macro) { return CandField(&g_Cand, g_Cand.pos, F_MACRO, macro); }
EXPORT int WINAPI PredCandidateSeek(UINT pos, UINT n) { return CandSeek(&g_Cand, pos, n); }
EXPORT void WINAPI PredCandidateBookmarkClear(void) { CandBookmark(&g_Cand, FALSE); }
EXPORT int WINAPI PredCandidateBookmark(BOOL onoff) { return CandBookmark(&g_Cand, onoff); }

/* A chosen operation runs its macro and is counted: PTranslateD(code<TAB>name). */
static void PredMacro(const CAND *c, LPSTR buf, size_t size)
{
    snprintf(buf, size, "PTranslateD(%s\t%s)", c->field[F_CODE], c->field[F_NAME]);
}

EXPORT PELRANIX_CANDIDATES *WINAPI PelranixPredExtract(UINT start, UINT max)
{
    return CandExtract(&g_Cand, start, max, "", F_NAME, PredMacro);
}

EXPORT void WINAPI PelranixPredExtractRelease(PELRANIX_CANDIDATES *cd)
{
    PelranixFree(cd);
}
