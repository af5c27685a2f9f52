/*
 * PelranixCand.h -- a list of candidates with a current position and a bookmark, as the three
 * prediction libraries (PelranixWordPred, PelranixOprtPred, PelranixUrlPred) keep them.
 */
#ifndef PELRANIX_CAND_H
#define PELRANIX_CAND_H

#include <windows.h>
#include "PelranixKey.h"

#define CAND_FIELDS 4

typedef struct {
    UINT type;
    LPSTR field[CAND_FIELDS];
} CAND;

typedef struct {
    CAND *item;
    UINT count;
    UINT size;
    UINT pos;           /* current candidate, 1-based; 0 for none */
    UINT bookmark;
} CANDSET;

void CandClear(CANDSET *set);
void CandAdd(CANDSET *set, UINT type, LPCSTR f0, LPCSTR f1, LPCSTR f2, LPCSTR f3);
BOOL CandHas(const CANDSET *set, int field, LPCSTR value);
int CandSeek(CANDSET *set, UINT pos, UINT n);
int CandBookmark(CANDSET *set, BOOL onoff);
int CandField(const CANDSET *set, UINT n, int field, LPSTR buf);
/* The list for the display: candidates start..start+max-1 (all for max 0), each shown with
 * field `text` and run with the macro that `macro` writes; the position ends on the last. */
PELRANIX_CANDIDATES *CandExtract(CANDSET *set, UINT start, UINT max, LPCSTR yomi, int text,
                                 void (*macro)(const CAND *c, LPSTR buf, size_t size));
/* Puts the candidates in order of their count, the highest first; equal counts keep their order. */
void CandSortByCount(CANDSET *set, int (*count)(const CAND *c));
/* Adds one to the whole number a field holds. */
void CandCountUp(CAND *c, int field);
/* A tab-separated line into at most max fields, the last one taking the rest of the line (the
 * line is cut up in place). */
int CandSplit(LPSTR line, LPSTR *field, int max);
/* A dictionary file dir/name of tab-separated lines ('#' starts a comment line): each line of
 * at least minFields fields is a candidate of the type given. FALSE when there is no file. */
BOOL CandLoad(LPCSTR dir, LPCSTR name, CANDSET *set, int minFields, UINT type);
/* Writes the candidates back, the comment line first, empty fields at the end left out. */
void CandSave(LPCSTR dir, LPCSTR name, const CANDSET *set, LPCSTR comment);
/* A string from PelranixAlloc, for the caller to PelranixFree. */
LPSTR CandDup(LPCSTR s);

#endif
