/*
 * PelranixKey.h -- the records the native libraries share: a key of the keyboard (as
 * PelranixKeyStructure.cs reads it), a colour set, and a candidate list (made by the
 * prediction libraries' *Extract calls, shown by PelranixKeybDisp's Create*Key calls).
 * All of them are allocated with PelranixAlloc, below 2 GB, as their handles travel in
 * 32-bit message parameters.
 */
#ifndef PELRANIX_KEY_H
#define PELRANIX_KEY_H

#include <windows.h>

/* key kinds (PelranixEnviroment) */
#define PELRANIX_GROUP      1
#define PELRANIX_SECTION    2
#define PELRANIX_KEY        3
#define PELRANIX_TRANS      4
#define PELRANIX_TAB        5
#define PELRANIX_STATIC     6
#define PELRANIX_TABPARENT  7

/* key state bits (PETEKEY.Mode) */
#define PELRANIX_MODE_FOCUS  0x01
#define PELRANIX_MODE_SELECT 0x02

/* colour states */
#define PELRANIX_NORMAL 0
#define PELRANIX_FOCUS  1
#define PELRANIX_SELECT 2

typedef struct PETECOLOR {
    UINT ID;
    COLORREF back[3];       /* background: normal, focus, select */
    COLORREF text[3];       /* text: normal, focus, select */
    COLORREF frame;
    struct PETECOLOR *next;
} PETECOLOR;

typedef struct PETEKEY {
    UINT type;
    HWND hwnd;
    struct PETEKEY *parent;
    UINT x;
    UINT y;
    UINT cx;
    UINT cy;
    UINT ID;
    LPSTR name;
    LPSTR onFocus;
    LPSTR onUnfocus;
    LPSTR onSelect;
    LPSTR onUnselect;
    LPSTR onSelected;
    UINT preMode;
    UINT Mode;
    PETECOLOR *color;
    UINT wleft;
    UINT wtop;
    UINT wright;
    UINT wbottom;
    /* the tree */
    struct PETEKEY *child;
    struct PETEKEY *next;
    struct PETEKEY *prev;
    BOOL visible;
} PETEKEY;

/* candidate types (CandidateValue.CandidateType) */
#define PELRANIX_CANDIDATE_TYPE_PHRASE     1
#define PELRANIX_CANDIDATE_TYPE_WORD       2
#define PELRANIX_CANDIDATE_TYPE_PREDEFINED 3
#define PELRANIX_CANDIDATE_TYPE_IME        4

#define PELRANIX_CANDIDATE_TEXT  256
#define PELRANIX_CANDIDATE_MACRO 1024

typedef struct {
    UINT type;
    CHAR text[PELRANIX_CANDIDATE_TEXT];     /* shown on the key */
    CHAR macro[PELRANIX_CANDIDATE_MACRO];   /* run when the key is selected */
} PELRANIX_CANDIDATE;

typedef struct {
    UINT count;
    CHAR yomi[PELRANIX_CANDIDATE_TEXT];     /* the reading the candidates are for */
    PELRANIX_CANDIDATE item[1];
} PELRANIX_CANDIDATES;

/* PelranixTools */
LPVOID WINAPI PelranixAlloc(UINT size);
LPVOID WINAPI PelranixFree(LPVOID pt);
LRESULT WINAPI PelranixSendMessage(UINT message, WPARAM wParam, LPARAM lParam);
LRESULT WINAPI PelranixPostMessage(UINT message, WPARAM wParam, LPARAM lParam);
HWND WINAPI GetMainHwnd(void);

/* PelranixLogOut */
BOOL WINAPI WriteLog(LPCSTR type, LPCSTR msg);

#endif
