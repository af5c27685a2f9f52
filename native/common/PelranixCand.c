/*
 * PelranixCand.c -- the candidate list the prediction libraries share (PelranixCand.h).
 */
#define _GNU_SOURCE
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include "PelranixCand.h"

/* candidate positions (CandidateValue.PosCandidate) */
#define POS_GETPOS 0
#define POS_SETPOS 1
#define POS_FIRST  2
#define POS_LAST   3
#define POS_NEXT   4
#define POS_BACK   5
#define POS_WIND   6
#define POS_REWIND 7

void CandClear(CANDSET *set)
{
    UINT i;
    int f;

    for (i = 0; i < set->count; i++) {
        for (f = 0; f < CAND_FIELDS; f++) free(set->item[i].field[f]);
    }
    set->count = set->pos = set->bookmark = 0;
}

void CandAdd(CANDSET *set, UINT type, LPCSTR f0, LPCSTR f1, LPCSTR f2, LPCSTR f3)
{
    LPCSTR v[CAND_FIELDS] = { f0, f1, f2, f3 };
    int f;

    if (set->count == set->size) {
        set->size = set->size ? set->size * 2 : 16;
        set->item = realloc(set->item, sizeof(CAND) * set->size);
    }
    set->item[set->count].type = type;
    for (f = 0; f < CAND_FIELDS; f++) {
        set->item[set->count].field[f] = strdup(v[f] ? v[f] : "");
    }
    set->count++;
}

BOOL CandHas(const CANDSET *set, int field, LPCSTR value)
{
    UINT i;
    for (i = 0; i < set->count; i++) {
        if (strcmp(set->item[i].field[field], value) == 0) return TRUE;
    }
    return FALSE;
}

/* Moves the position: returns the new position, or -1 when there is no such candidate.
 * REWIND goes to the one after the bookmark (the next page), WIND back to the bookmark. */
int CandSeek(CANDSET *set, UINT pos, UINT n)
{
    UINT next;

    switch (pos) {
    case POS_GETPOS: return (int)set->pos;
    case POS_SETPOS: next = n; break;
    case POS_FIRST:  next = 1; break;
    case POS_LAST:   next = set->count; break;
    case POS_NEXT:   next = set->pos + 1; break;
    case POS_BACK:   next = set->pos - 1; break;
    case POS_WIND:   next = set->bookmark; break;
    case POS_REWIND: next = set->bookmark + 1; break;
    default: return -1;
    }
    if (next < 1 || next > set->count) {
        return -1;
    }
    set->pos = next;
    return (int)next;
}

int CandBookmark(CANDSET *set, BOOL onoff)
{
    set->bookmark = onoff ? set->pos : 0;
    return (int)set->bookmark;
}

int CandField(const CANDSET *set, UINT n, int field, LPSTR buf)
{
    LPCSTR v = (n >= 1 && n <= set->count) ? set->item[n - 1].field[field] : "";

    if (buf) strcpy(buf, v);
    return (int)strlen(v);
}

PELRANIX_CANDIDATES *CandExtract(CANDSET *set, UINT start, UINT max, LPCSTR yomi, int text,
                                 void (*macro)(const CAND *c, LPSTR buf, size_t size))
{
    UINT i, n = 0;
    PELRANIX_CANDIDATES *cd;

    if (start < 1) start = 1;
    if (start <= set->count) {
        n = set->count - start + 1;
        if (max != 0 && n > max) n = max;
    }
    cd = PelranixAlloc(sizeof(PELRANIX_CANDIDATES) + sizeof(PELRANIX_CANDIDATE) * (n ? n : 1));
    memset(cd, 0, sizeof(PELRANIX_CANDIDATES));
    snprintf(cd->yomi, sizeof(cd->yomi), "%s", yomi ? yomi : "");
    for (i = 0; i < n; i++) {
        const CAND *c = &set->item[start - 1 + i];
        cd->item[i].type = c->type;
        snprintf(cd->item[i].text, sizeof(cd->item[i].text), "%s", c->field[text]);
        macro(c, cd->item[i].macro, sizeof(cd->item[i].macro));
    }
    cd->count = n;
    if (n > 0) {
        set->pos = start + n - 1;
    }
    return cd;
}

void CandSortByCount(CANDSET *set, int (*count)(const CAND *c))
{
    UINT i, j;

    for (i = 1; i < set->count; i++) {
        CAND c = set->item[i];
        for (j = i; j > 0 && count(&set->item[j - 1]) < count(&c); j--) {
            set->item[j] = set->item[j - 1];
        }
        set->item[j] = c;
    }
}

void CandCountUp(CAND *c, int field)
{
    char num[16];

    snprintf(num, sizeof(num), "%d", atoi(c->field[field]) + 1);
    free(c->field[field]);
    c->field[field] = strdup(num);
}

int CandSplit(LPSTR line, LPSTR *field, int max)
{
    int n = 0;
    LPSTR p = line;

    line[strcspn(line, "\r\n")] = 0;
    while (n < max) {
        field[n++] = p;
        if (n == max || (p = strchr(p, '\t')) == NULL) break;
        *p++ = 0;
    }
    return n;
}

BOOL CandLoad(LPCSTR dir, LPCSTR name, CANDSET *set, int minFields, UINT type)
{
    char path[MAX_PATH * 2], line[4096];
    LPSTR f[CAND_FIELDS];
    FILE *fp;
    int n;

    CandClear(set);
    snprintf(path, sizeof(path), "%s/%s", dir, name);
    if ((fp = fopen(path, "r")) == NULL) {
        return FALSE;
    }
    while (fgets(line, sizeof(line), fp) != NULL) {
        if (line[0] == '#') continue;
        if ((n = CandSplit(line, f, CAND_FIELDS)) >= minFields && f[0][0]) {
            CandAdd(set, type, f[0], f[1], n > 2 ? f[2] : NULL, n > 3 ? f[3] : NULL);
        }
    }
    fclose(fp);
    return TRUE;
}

void CandSave(LPCSTR dir, LPCSTR name, const CANDSET *set, LPCSTR comment)
{
    char path[MAX_PATH * 2];
    FILE *fp;
    UINT i;
    int f, last;

    snprintf(path, sizeof(path), "%s/%s", dir, name);
    if ((fp = fopen(path, "w")) == NULL) {
        return;
    }
    fprintf(fp, "%s\n", comment);
    for (i = 0; i < set->count; i++) {
        for (last = CAND_FIELDS - 1; last > 0 && set->item[i].field[last][0] == 0; last--) ;
        for (f = 0; f <= last; f++) {
            fprintf(fp, f ? "\t%s" : "%s", set->item[i].field[f]);
        }
        fprintf(fp, "\n");
    }
    fclose(fp);
}

LPSTR CandDup(LPCSTR s)
{
    LPSTR p;

    if (s == NULL) return NULL;
    p = PelranixAlloc((UINT)strlen(s) + 1);
    strcpy(p, s);
    return p;
}
