/*
 * PelranixUrlPred.c -- PelranixUrlPred.dll: URL prediction.
 *
 * The URL dictionary folder holds Url.txt, with lines code<TAB>title<TAB>URL<TAB>reading<TAB>count.
 * The candidates are the URLs whose reading starts with the reading being keyed (all of them
 * when none is keyed), the ones chosen most often first; a URL chosen or sent from the browser
 * is counted, and added when it is new.
 */
#define _GNU_SOURCE
#include <windows.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include "PelranixKey.h"
#include "PelranixCand.h"

#define EXPORT __attribute__((visibility("default")))

#define URL_FILE     "Url.txt"
#define LINE_MAX_LEN 4096

/* fields (the reading and the count share the last two) */
#define F_CODE  0
#define F_TITLE 1
#define F_URL   2
#define F_MORE  3   /* reading<TAB>count */

/* PelranixWordPred */
LPCSTR WINAPI TransGetRead(void);

static BOOL g_bInit = FALSE;
static BOOL g_bTrialLock = FALSE;
static char g_szDicDir[MAX_PATH];
static CANDSET g_Dic;
static CANDSET g_Cand;

EXPORT BOOL WINAPI UrlPredInitCheck(void) { return g_bInit; }
EXPORT void WINAPI SetUrlPredTrialLock(BOOL mode) { g_bTrialLock = mode; }
EXPORT BOOL WINAPI GetUrlPredTrialLock(void) { return g_bTrialLock; }
EXPORT UINT WINAPI GetUrlPredDicDirectory(LPSTR dir) { if (dir) strcpy(dir, g_szDicDir); return (UINT)strlen(g_szDicDir); }
EXPORT void WINAPI SetUrlPredDicDirectory(LPCSTR dir) { snprintf(g_szDicDir, MAX_PATH, "%s", dir ? dir : ""); }

/* the reading comes first in F_MORE, so a reading given is matched as its start */
static const char *Reading(const CAND *c) { return c->field[F_MORE]; }
static int Count(const CAND *c) { const char *t = strchr(c->field[F_MORE], '\t'); return t ? atoi(t + 1) : 0; }

EXPORT BOOL WINAPI UrlPredInit(void)
{
    CandClear(&g_Cand);
    return g_bInit = CandLoad(g_szDicDir, URL_FILE, &g_Dic, 3, PELRANIX_CANDIDATE_TYPE_PREDEFINED);
}

EXPORT BOOL WINAPI UrlPredFinish(void)
{
    CandClear(&g_Dic);
    CandClear(&g_Cand);
    g_bInit = FALSE;
    return TRUE;
}

static void SaveDic(void)
{
    CandSave(g_szDicDir, URL_FILE, &g_Dic, "# URL 辞書: コード<TAB>タイトル<TAB>URL<TAB>読み<TAB>選んだ回数");
}

static CAND *FindUrl(int field, LPCSTR value)
{
    UINT i;
    for (i = 0; value != NULL && i < g_Dic.count; i++) {
        if (strcmp(g_Dic.item[i].field[field], value) == 0) return &g_Dic.item[i];
    }
    return NULL;
}

/* The URLs for the reading being keyed, the most chosen first. */
EXPORT UINT WINAPI UrlPred(void)
{
    LPCSTR yomi = TransGetRead();
    UINT i;

    CandClear(&g_Cand);
    if (!g_bInit || g_bTrialLock) return 0;
    for (i = 0; i < g_Dic.count; i++) {
        CAND *c = &g_Dic.item[i];
        if (yomi == NULL || strncmp(Reading(c), yomi, strlen(yomi)) == 0) {
            CandAdd(&g_Cand, c->type, c->field[F_CODE], c->field[F_TITLE], c->field[F_URL], c->field[F_MORE]);
        }
    }
    CandSortByCount(&g_Cand, Count);
    return g_Cand.count;
}

EXPORT UINT WINAPI PelranixUrlTrans(UINT max)
{
    UINT n = UrlPred();
    return (max != 0 && n > max) ? max : n;
}

/* A URL chosen is counted; a new one is added with its title. */
EXPORT void WINAPI UrlPredStudy(LPCSTR url, LPCSTR title)
{
    CAND *c;
    char code[16], more[LINE_MAX_LEN];

    if (!g_bInit || url == NULL || url[0] == 0) return;
    if ((c = FindUrl(F_URL, url)) == NULL) {
        snprintf(code, sizeof(code), "U%u", g_Dic.count + 1);
        CandAdd(&g_Dic, PELRANIX_CANDIDATE_TYPE_PREDEFINED, code, title ? title : url, url, "\t0");
        c = &g_Dic.item[g_Dic.count - 1];
    }
    snprintf(more, sizeof(more), "%.*s\t%d", (int)strcspn(Reading(c), "\t"), Reading(c), Count(c) + 1);
    free(c->field[F_MORE]);
    c->field[F_MORE] = strdup(more);
    SaveDic();
}

EXPORT LPSTR WINAPI UrlPredGetTitle(LPCSTR code) { CAND *c = FindUrl(F_CODE, code); return c ? CandDup(c->field[F_TITLE]) : NULL; }
EXPORT LPSTR WINAPI UrlPredGetCode(LPCSTR url) { CAND *c = FindUrl(F_URL, url); return c ? CandDup(c->field[F_CODE]) : NULL; }
EXPORT LPSTR WINAPI UrlPredGetUrl(LPCSTR code) { CAND *c = FindUrl(F_CODE, code); return c ? CandDup(c->field[F_URL]) : NULL; }

EXPORT int WINAPI UrlPredGetCandidateCode(UINT index, LPSTR code) { return CandField(&g_Cand, index, F_CODE, code); }
EXPORT int WINAPI UrlPredGetCandidateTitle(UINT index, LPSTR title) { return CandField(&g_Cand, index, F_TITLE, title); }
EXPORT int WINAPI UrlPredGetCandidateUrl(UINT index, LPSTR url) { return CandField(&g_Cand, index, F_URL, url); }
EXPORT int WINAPI UrlPredGetCandidateNowCode(LPSTR code) { return CandField(&g_Cand, g_Cand.pos, F_CODE, code); }
EXPORT int WINAPI UrlPredGetCandidateNowTitle(LPSTR title) { return CandField(&g_Cand, g_Cand.pos, F_TITLE, title); }
EXPORT int WINAPI UrlPredGetCandidateNowUrl(LPSTR url) { return CandField(&g_Cand, g_Cand.pos, F_URL, url); }
EXPORT int WINAPI UrlPredCandidateSeek(UINT pos, UINT n) { return CandSeek(&g_Cand, pos, n); }
EXPORT void WINAPI UrlPredCandidateBookmarkClear(void) { CandBookmark(&g_Cand, FALSE); }
EXPORT int WINAPI UrlPredCandidateBookmark(BOOL onoff) { return CandBookmark(&g_Cand, onoff); }

/* A chosen URL goes to the browser or the address bar and is counted: UTranslateD(code). */
static void UrlMacro(const CAND *c, LPSTR buf, size_t size)
{
    snprintf(buf, size, "UTranslateD(%s)", c->field[F_CODE]);
}

EXPORT PELRANIX_CANDIDATES *WINAPI PelranixUrlPredExtract(UINT start, UINT max)
{
    return CandExtract(&g_Cand, start, max, "", F_TITLE, UrlMacro);
}

EXPORT void WINAPI PelranixUrlPredExtractRelease(PELRANIX_CANDIDATES *cd)
{
    PelranixFree(cd);
}
