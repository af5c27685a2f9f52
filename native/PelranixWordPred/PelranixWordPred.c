/*
 * PelranixWordPred.c -- PelranixWordPred.dll: word conversion of the reading being keyed.
 *
 * The candidates for a reading come from the words studied (chosen before), the words
 * registered, and the input method's conversion list (ImmGetConversionList). Modes: all, the
 * input method only ("dictionary"), the registered words only. The dictionary folder holds
 * two files of reading<TAB>word lines: TransUser.txt (registered words) and TransStudy.txt
 * (studied words, with a count as a third field).
 */
#define _GNU_SOURCE
#include <windows.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include "PelranixKey.h"
#include "PelranixCand.h"

#define EXPORT __attribute__((visibility("default")))

#define READ_MAX   1024
#define USER_FILE  "TransUser.txt"
#define STUDY_FILE "TransStudy.txt"

/* candidate fields, as in the dictionary files */
#define F_READ  0
#define F_WORD  1
#define F_COUNT 2

static BOOL g_bInit = FALSE;
static BOOL g_bTrialLock = FALSE;
static BOOL g_bImeOnly = FALSE;
static BOOL g_bUserOnly = FALSE;
static UINT g_nCandidateMode = 0;
static UINT g_nImeMode = 0;
static char g_szDicDir[MAX_PATH];
static char g_szRead[READ_MAX];
static char g_szPre[READ_MAX];
static CANDSET g_Cand;
static CANDSET g_User;      /* word, reading */
static CANDSET g_Study;     /* word, reading, count */

EXPORT BOOL WINAPI TransInitCheck(void) { return g_bInit; }
EXPORT void WINAPI SetCandidateMode(UINT mode) { g_nCandidateMode = mode; }
EXPORT UINT WINAPI GetCandidateMode(void) { return g_nCandidateMode; }
EXPORT void WINAPI SetTransTrialLock(BOOL mode) { g_bTrialLock = mode; }
EXPORT BOOL WINAPI GetTransTrialLock(void) { return g_bTrialLock; }
EXPORT void WINAPI SetModeImeOnly(BOOL mode) { g_bImeOnly = mode; }
EXPORT BOOL WINAPI GetModeImeOnly(void) { return g_bImeOnly; }
EXPORT void WINAPI SetModeUserOnly(BOOL mode) { g_bUserOnly = mode; }
EXPORT BOOL WINAPI GetModeUserOnly(void) { return g_bUserOnly; }
EXPORT void WINAPI SetWordImeMode(UINT mode) { g_nImeMode = mode; }
EXPORT UINT WINAPI GetWordImeMode(void) { return g_nImeMode; }
EXPORT UINT WINAPI GetTransDicDirectory(LPSTR dir) { if (dir) strcpy(dir, g_szDicDir); return (UINT)strlen(g_szDicDir); }
EXPORT void WINAPI SetTransDicDirectory(LPCSTR dir) { snprintf(g_szDicDir, MAX_PATH, "%s", dir ? dir : ""); }

/*----------------------------------------------------------------------------
 * dictionaries
 *--------------------------------------------------------------------------*/
static const char *USER_COMMENT = "# 登録単語: 読み<TAB>単語";
static const char *STUDY_COMMENT = "# 学習した単語: 読み<TAB>単語<TAB>選んだ回数";

EXPORT BOOL WINAPI TransInit(void)
{
    g_szRead[0] = g_szPre[0] = 0;
    CandClear(&g_Cand);
    /* the folder must hold the registered words; the studied words start empty */
    g_bInit = CandLoad(g_szDicDir, USER_FILE, &g_User, 2, 0);
    CandLoad(g_szDicDir, STUDY_FILE, &g_Study, 2, 0);
    return g_bInit;
}

EXPORT BOOL WINAPI TransFinish(void)
{
    CandClear(&g_Cand);
    CandClear(&g_User);
    CandClear(&g_Study);
    g_bInit = FALSE;
    return TRUE;
}

/* A word chosen for a reading is counted; the reading is kept as the previous one. */
EXPORT void WINAPI TransStudy(LPCSTR result, LPCSTR read)
{
    UINT i;

    if (!g_bInit || result == NULL || read == NULL || !result[0] || !read[0]) return;
    for (i = 0; i < g_Study.count; i++) {
        CAND *c = &g_Study.item[i];
        if (strcmp(c->field[F_WORD], result) == 0 && strcmp(c->field[F_READ], read) == 0) {
            CandCountUp(c, F_COUNT);
            break;
        }
    }
    if (i == g_Study.count) {
        CandAdd(&g_Study, 0, read, result, "1", NULL);
    }
    CandSave(g_szDicDir, STUDY_FILE, &g_Study, STUDY_COMMENT);
    snprintf(g_szPre, sizeof(g_szPre), "%s", g_szRead);
    g_szRead[0] = 0;
}

EXPORT void WINAPI TransRegisterWord(LPCSTR result, LPCSTR read)
{
    if (!g_bInit || result == NULL || read == NULL || !result[0] || !read[0]) return;
    CandAdd(&g_User, 0, read, result, NULL, NULL);
    CandSave(g_szDicDir, USER_FILE, &g_User, USER_COMMENT);
}

/*----------------------------------------------------------------------------
 * the reading
 *--------------------------------------------------------------------------*/
EXPORT LPCSTR WINAPI TransAddRead(LPCSTR str)
{
    if (str != NULL && strlen(g_szRead) + strlen(str) < READ_MAX) {
        strcat(g_szRead, str);
    }
    return g_szRead;
}

EXPORT LPCSTR WINAPI TransGetRead(void) { return g_szRead; }
EXPORT LPCSTR WINAPI TransGetPre(void) { return g_szPre; }

static void DelLastChar(char *s)
{
    size_t n = strlen(s);

    if (n == 0) return;
    do {
        n--;
    } while (n > 0 && ((BYTE)s[n] & 0xC0) == 0x80);
    s[n] = 0;
}

EXPORT LPCSTR WINAPI TransDelRead(void) { DelLastChar(g_szRead); return g_szRead; }
EXPORT LPCSTR WINAPI TransDelPre(void) { g_szPre[0] = 0; return g_szPre; }

EXPORT LPCSTR WINAPI TransClearRead(void)
{
    g_szRead[0] = 0;
    CandClear(&g_Cand);
    return g_szRead;
}

/*----------------------------------------------------------------------------
 * conversion
 *--------------------------------------------------------------------------*/
static int Count(const CAND *c)
{
    return atoi(c->field[F_COUNT]);
}

static void AddWord(LPCSTR word, LPCSTR read, UINT type)
{
    if (!CandHas(&g_Cand, F_WORD, word)) {
        CandAdd(&g_Cand, type, read, word, NULL, NULL);
    }
}

static void AddIme(LPCSTR read)
{
    DWORD size = ImmGetConversionListA(NULL, NULL, read, NULL, 0, GCL_CONVERSION), i;
    CANDIDATELIST *list;

    if (size == 0 || (list = malloc(size)) == NULL) return;
    if (ImmGetConversionListA(NULL, NULL, read, list, size, GCL_CONVERSION) == size) {
        for (i = 0; i < list->dwCount; i++) {
            AddWord((char *)list + list->dwOffset[i], read, PELRANIX_CANDIDATE_TYPE_IME);
        }
    }
    free(list);
}

/* The candidates of a reading, in the mode set; their number (at most max, 0 for all). */
EXPORT UINT WINAPI Trans(LPCSTR Yomi)
{
    CANDSET studied = { 0 };
    UINT i;

    CandClear(&g_Cand);
    if (!g_bInit || g_bTrialLock || Yomi == NULL || Yomi[0] == 0) return 0;
    if (!g_bImeOnly) {
        for (i = 0; i < g_Study.count; i++) {
            if (strcmp(g_Study.item[i].field[F_READ], Yomi) == 0) {
                CandAdd(&studied, 0, Yomi, g_Study.item[i].field[F_WORD], g_Study.item[i].field[F_COUNT], NULL);
            }
        }
        CandSortByCount(&studied, Count);
        for (i = 0; i < studied.count; i++) {
            AddWord(studied.item[i].field[F_WORD], Yomi, PELRANIX_CANDIDATE_TYPE_PHRASE);
        }
        CandClear(&studied);
        free(studied.item);
        for (i = 0; i < g_User.count; i++) {
            if (strcmp(g_User.item[i].field[F_READ], Yomi) == 0) {
                AddWord(g_User.item[i].field[F_WORD], Yomi, PELRANIX_CANDIDATE_TYPE_WORD);
            }
        }
    }
    if (!g_bUserOnly) {
        AddIme(Yomi);
        AddWord(Yomi, Yomi, PELRANIX_CANDIDATE_TYPE_PREDEFINED);
    }
    return g_Cand.count;
}

EXPORT UINT WINAPI PelranixWordTrans(UINT max)
{
    UINT n = Trans(g_szRead);
    return (max != 0 && n > max) ? max : n;
}

EXPORT int WINAPI TransGetCandidate(UINT index, LPSTR cand) { return CandField(&g_Cand, index, F_WORD, cand); }
EXPORT int WINAPI TransGetCandidateNow(LPSTR cand) { return CandField(&g_Cand, g_Cand.pos, F_WORD, cand); }
EXPORT int WINAPI TransCandidateSeek(UINT pos, UINT n) { return CandSeek(&g_Cand, pos, n); }
EXPORT void WINAPI TransCandidateBookmarkClear(void) { CandBookmark(&g_Cand, FALSE); }
EXPORT int WINAPI TransCandidateBookmark(BOOL onoff) { return CandBookmark(&g_Cand, onoff); }

/* A chosen candidate is pasted and studied: TranslateI(word<LF>reading). */
static void TransMacro(const CAND *c, LPSTR buf, size_t size)
{
    snprintf(buf, size, "TranslateI(%s\n%s)", c->field[F_WORD], c->field[F_READ]);
}

EXPORT PELRANIX_CANDIDATES *WINAPI PelranixTransExtract(UINT start, UINT max)
{
    return CandExtract(&g_Cand, start, max, g_szRead, F_WORD, TransMacro);
}

EXPORT void WINAPI PelranixTransExtractRelease(PELRANIX_CANDIDATES *cd)
{
    PelranixFree(cd);
}
