/*
 * PelranixKeybConf.c -- PelranixKeybConf.dll: the keyboard's layout.
 *
 * Reads the layout file and the colour file (UTF-8, '#' starts a comment line) into a tree of
 * keys, and answers the navigation the scanning needs. Layout file lines:
 *   Name=value      a registered key (Home, Start, Keyboard, Yosoku, PYosoku, UYosoku, Yomi,
 *                   UrlYomi, KanjiPallet, Authority: a key ID), a registered colour (YosokuColor,
 *                   PYosokuColor, UYosokuColor, YosokuColor2, PYosokuColor2, UYosokuColor2,
 *                   NextCandidateColor, PreviousCandidateColor, ImeCandidateColor,
 *                   UserCandidateColor: a colour ID) or FontHeight (pixels)
 *   kind<TAB>ID<TAB>parent ID<TAB>x<TAB>y<TAB>width<TAB>height<TAB>colour ID<TAB>label
 *       [<TAB>onSelected[<TAB>onSelect[<TAB>onFocus[<TAB>onUnfocus[<TAB>onUnselect]]]]]
 *                   a key: kind is GROUP, SECTION, KEY, TRANS, TAB, STATIC or TABPARENT; the
 *                   parent is 0 for the top; x and y are within the parent.
 * Colour file lines:
 *   ID<TAB>back<TAB>text<TAB>focus back<TAB>focus text<TAB>select back<TAB>select text<TAB>frame
 *                   colours as RRGGBB.
 */
#define _GNU_SOURCE
#include <windows.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <strings.h>
#include "PelranixKey.h"

#define EXPORT __attribute__((visibility("default")))

#define MAX_LINE 4096

static BOOL g_bInit = FALSE;
static char g_szKeyCfgFile[MAX_PATH];
static char g_szColorCfgFile[MAX_PATH];
static PETEKEY *g_pFirstKey = NULL;
static PETECOLOR *g_pColor = NULL;

/* registered keys and colours */
enum { REG_HOME, REG_START, REG_KEYBOARD, REG_YOSOKU, REG_PYOSOKU, REG_UYOSOKU, REG_YOMI, REG_URLYOMI,
       REG_KANJIPALLET, REG_AUTHORITY, REG_KEYS };
static const char *g_szRegKey[REG_KEYS] = { "Home", "Start", "Keyboard", "Yosoku", "PYosoku", "UYosoku",
                                            "Yomi", "UrlYomi", "KanjiPallet", "Authority" };
static PETEKEY *g_pRegKey[REG_KEYS];
enum { COL_YOSOKU, COL_PYOSOKU, COL_UYOSOKU, COL_YOSOKU2, COL_PYOSOKU2, COL_UYOSOKU2, COL_NEXT, COL_PREVIOUS,
       COL_IME, COL_USER, REG_COLORS };
static const char *g_szRegColor[REG_COLORS] = { "YosokuColor", "PYosokuColor", "UYosokuColor", "YosokuColor2",
                                                "PYosokuColor2", "UYosokuColor2", "NextCandidateColor",
                                                "PreviousCandidateColor", "ImeCandidateColor", "UserCandidateColor" };
static PETECOLOR *g_pRegColor[REG_COLORS];
static UINT g_nFontHeight = 20;

static LPSTR KeyString(const char *s)
{
    LPSTR p = PelranixAlloc((UINT)strlen(s) + 1);
    strcpy(p, s);
    return p;
}

/*----------------------------------------------------------------------------
 * the tree: a key handle held from before a layout was loaded again is no key
 *--------------------------------------------------------------------------*/
static PETEKEY *WalkNext(PETEKEY *k)
{
    if (k->child) return k->child;
    while (k != NULL && k->next == NULL) k = k->parent;
    return k ? k->next : NULL;
}

EXPORT BOOL WINAPI IsPetekey(PETEKEY *hkey)
{
    PETEKEY *k;
    for (k = g_pFirstKey; k != NULL; k = WalkNext(k)) {
        if (k == hkey) return TRUE;
    }
    return FALSE;
}

EXPORT PETEKEY *WINAPI GetKey(PETEKEY *hkey)
{
    return IsPetekey(hkey) ? hkey : NULL;
}

EXPORT PETEKEY *WINAPI GetKeyFromID(UINT ID)
{
    PETEKEY *k;
    for (k = g_pFirstKey; k != NULL; k = WalkNext(k)) {
        if (k->ID == ID) return k;
    }
    return NULL;
}

static PETECOLOR *ColorFromID(UINT ID)
{
    PETECOLOR *c;
    for (c = g_pColor; c != NULL && c->ID != ID; c = c->next) ;
    return c;
}

/* A key can take the focus: shown, and not a static label. */
EXPORT BOOL WINAPI IsActivePetekey(PETEKEY *hkey)
{
    return IsPetekey(hkey) && hkey->visible && hkey->type != PELRANIX_STATIC;
}

EXPORT BOOL WINAPI IsTabKey(PETEKEY *hkey)
{
    return IsPetekey(hkey) && hkey->type == PELRANIX_TAB;
}

EXPORT BOOL WINAPI IsKeyVisible(PETEKEY *hkey)
{
    return IsPetekey(hkey) && hkey->visible;
}

EXPORT PETEKEY *WINAPI GetParentKey(PETEKEY *hkey)
{
    return IsPetekey(hkey) ? hkey->parent : NULL;
}

static PETEKEY *FirstSibling(PETEKEY *hkey)
{
    return hkey->parent ? hkey->parent->child : g_pFirstKey;
}

EXPORT PETEKEY *WINAPI GetNextKey(PETEKEY *hkey, BOOL cycle)
{
    if (!IsPetekey(hkey)) return NULL;
    if (hkey->next) return hkey->next;
    return (cycle && FirstSibling(hkey) != hkey) ? FirstSibling(hkey) : NULL;
}

EXPORT PETEKEY *WINAPI GetPrevKey(PETEKEY *hkey, BOOL cycle)
{
    PETEKEY *k;
    if (!IsPetekey(hkey)) return NULL;
    if (hkey->prev) return hkey->prev;
    if (!cycle) return NULL;
    for (k = hkey; k->next != NULL; k = k->next) ;
    return k != hkey ? k : NULL;
}

/* The next (previous) active key in the same group; with cycle the walk goes round. */
EXPORT PETEKEY *WINAPI GetNextActiveKey(PETEKEY *hkey, BOOL cycle)
{
    PETEKEY *k;
    for (k = GetNextKey(hkey, cycle); k != NULL && k != hkey; k = GetNextKey(k, cycle)) {
        if (IsActivePetekey(k)) return k;
    }
    return NULL;
}

EXPORT PETEKEY *WINAPI GetPrevActiveKey(PETEKEY *hkey, BOOL cycle)
{
    PETEKEY *k;
    for (k = GetPrevKey(hkey, cycle); k != NULL && k != hkey; k = GetPrevKey(k, cycle)) {
        if (IsActivePetekey(k)) return k;
    }
    return NULL;
}

EXPORT PETEKEY *WINAPI GetNextVisibleKey(PETEKEY *hkey)
{
    PETEKEY *k;
    for (k = IsPetekey(hkey) ? hkey->next : NULL; k != NULL; k = k->next) {
        if (k->visible) return k;
    }
    return NULL;
}

/* The first (first visible) key of a group. */
EXPORT PETEKEY *WINAPI GetTopKey(PETEKEY *hkey)
{
    return hkey == NULL ? g_pFirstKey : IsPetekey(hkey) ? hkey->child : NULL;
}

EXPORT PETEKEY *WINAPI GetTopVisibleKey(PETEKEY *hkey)
{
    PETEKEY *k;
    for (k = GetTopKey(hkey); k != NULL && !k->visible; k = k->next) ;
    return k;
}

/* Another active key of the same group after hkey. */
EXPORT PETEKEY *WINAPI GetOtherActiveKey(PETEKEY *hkey)
{
    return hkey ? GetNextActiveKey(hkey, TRUE) : NULL;
}

static void FreeKey(PETEKEY *k)
{
    LPSTR *s[] = { &k->name, &k->onFocus, &k->onUnfocus, &k->onSelect, &k->onUnselect, &k->onSelected };
    size_t i;

    while (k->child) {
        PETEKEY *c = k->child;
        k->child = c->next;
        FreeKey(c);
    }
    if (k->hwnd) {
        DestroyWindow(k->hwnd);
    }
    for (i = 0; i < sizeof(s) / sizeof(s[0]); i++) {
        PelranixFree(*s[i]);
    }
    for (i = 0; i < REG_KEYS; i++) {
        if (g_pRegKey[i] == k) g_pRegKey[i] = NULL;
    }
    PelranixFree(k);
}

/* Removes the keys of a group (the candidate keys before new ones are made). */
EXPORT BOOL WINAPI DestroyChildKey(PETEKEY *hkey)
{
    if (!IsPetekey(hkey)) return FALSE;
    while (hkey->child) {
        PETEKEY *c = hkey->child;
        hkey->child = c->next;
        FreeKey(c);
    }
    return TRUE;
}

/* Adds a key as the last of its group (the top level for no parent). */
EXPORT PETEKEY *WINAPI AddKey(PETEKEY *parent, UINT type, UINT ID, UINT x, UINT y, UINT cx, UINT cy,
                              PETECOLOR *color, LPCSTR name, LPCSTR onSelected)
{
    PETEKEY *k = PelranixAlloc(sizeof(PETEKEY)), **pk;

    memset(k, 0, sizeof(*k));
    k->type = type;
    k->ID = ID;
    k->x = x; k->y = y; k->cx = cx; k->cy = cy;
    k->color = color;
    k->name = KeyString(name ? name : "");
    k->onSelected = KeyString(onSelected ? onSelected : "");
    k->onSelect = KeyString("");
    k->onFocus = KeyString("");
    k->onUnfocus = KeyString("");
    k->onUnselect = KeyString("");
    k->visible = TRUE;
    k->parent = parent;
    for (pk = parent ? &parent->child : &g_pFirstKey; *pk != NULL; pk = &(*pk)->next) {
        k->prev = *pk;
    }
    *pk = k;
    return k;
}

EXPORT void WINAPI SetKeyName(PETEKEY *hkey, LPCSTR name)
{
    PelranixFree(hkey->name);
    hkey->name = KeyString(name ? name : "");
}

/*----------------------------------------------------------------------------
 * reading the files
 *--------------------------------------------------------------------------*/
static int SplitTabs(char *line, char **field, int max)
{
    int n = 0;
    char *p = line;

    while (n < max) {
        field[n++] = p;
        if ((p = strchr(p, '\t')) == NULL) break;
        *p++ = 0;
    }
    return n;
}

static BOOL ReadColorFile(void)
{
    FILE *fp;
    char line[MAX_LINE], *f[8];
    PETECOLOR *c;
    int i;

    if ((fp = fopen(g_szColorCfgFile, "r")) == NULL) {
        return FALSE;
    }
    while (fgets(line, sizeof(line), fp) != NULL) {
        line[strcspn(line, "\r\n")] = 0;
        if (line[0] == '#' || line[0] == 0) continue;
        if (SplitTabs(line, f, 8) != 8) {
            fclose(fp);
            return FALSE;
        }
        c = PelranixAlloc(sizeof(PETECOLOR));
        memset(c, 0, sizeof(*c));
        c->ID = (UINT)atoi(f[0]);
        for (i = 0; i < 3; i++) {
            UINT b = (UINT)strtoul(f[1 + i * 2], NULL, 16), t = (UINT)strtoul(f[2 + i * 2], NULL, 16);
            c->back[i] = RGB(b >> 16, b >> 8, b);
            c->text[i] = RGB(t >> 16, t >> 8, t);
        }
        i = (int)strtoul(f[7], NULL, 16);
        c->frame = RGB(i >> 16, i >> 8, i);
        c->next = g_pColor;
        g_pColor = c;
    }
    fclose(fp);
    return g_pColor != NULL;
}

static UINT KeyKind(const char *s)
{
    static const char *kinds[] = { "GROUP", "SECTION", "KEY", "TRANS", "TAB", "STATIC", "TABPARENT" };
    UINT i;
    for (i = 0; i < 7; i++) {
        if (strcmp(s, kinds[i]) == 0) return i + 1;
    }
    return 0;
}

static BOOL ReadLayoutLine(char *line)
{
    char *f[14], *eq;
    int n, i;
    UINT type, parentID;
    PETEKEY *parent = NULL, *k;

    if ((eq = strchr(line, '=')) != NULL && strchr(line, '\t') == NULL) {
        *eq = 0;
        for (i = 0; i < REG_KEYS; i++) {
            if (strcmp(line, g_szRegKey[i]) == 0) return (g_pRegKey[i] = GetKeyFromID((UINT)atoi(eq + 1))) != NULL;
        }
        for (i = 0; i < REG_COLORS; i++) {
            if (strcmp(line, g_szRegColor[i]) == 0) return (g_pRegColor[i] = ColorFromID((UINT)atoi(eq + 1))) != NULL;
        }
        if (strcmp(line, "FontHeight") == 0) {
            g_nFontHeight = (UINT)atoi(eq + 1);
            return g_nFontHeight > 0;
        }
        return FALSE;
    }
    n = SplitTabs(line, f, 14);
    if (n < 9 || (type = KeyKind(f[0])) == 0 || atoi(f[1]) <= 0 || GetKeyFromID((UINT)atoi(f[1])) != NULL) {
        return FALSE;
    }
    parentID = (UINT)atoi(f[2]);
    if (parentID != 0 && (parent = GetKeyFromID(parentID)) == NULL) {
        return FALSE;
    }
    k = AddKey(parent, type, (UINT)atoi(f[1]), (UINT)atoi(f[3]), (UINT)atoi(f[4]), (UINT)atoi(f[5]), (UINT)atoi(f[6]),
               ColorFromID((UINT)atoi(f[7])), f[8], n > 9 ? f[9] : "");
    if (k->color == NULL) {
        return FALSE;
    }
    if (n > 10) { PelranixFree(k->onSelect); k->onSelect = KeyString(f[10]); }
    if (n > 11) { PelranixFree(k->onFocus); k->onFocus = KeyString(f[11]); }
    if (n > 12) { PelranixFree(k->onUnfocus); k->onUnfocus = KeyString(f[12]); }
    if (n > 13) { PelranixFree(k->onUnselect); k->onUnselect = KeyString(f[13]); }
    return TRUE;
}

static BOOL ReadLayoutFile(void)
{
    FILE *fp;
    char line[MAX_LINE];
    BOOL ok = TRUE;

    if ((fp = fopen(g_szKeyCfgFile, "r")) == NULL) {
        return FALSE;
    }
    while (ok && fgets(line, sizeof(line), fp) != NULL) {
        line[strcspn(line, "\r\n")] = 0;
        if (line[0] != '#' && line[0] != 0) {
            ok = ReadLayoutLine(line);
        }
    }
    fclose(fp);
    return ok && g_pFirstKey != NULL && g_pRegKey[REG_HOME] != NULL;
}

/*----------------------------------------------------------------------------
 * initialise / finish
 *--------------------------------------------------------------------------*/
EXPORT BOOL WINAPI KeybdFinish(void)
{
    PETECOLOR *c;

    while (g_pFirstKey) {
        PETEKEY *k = g_pFirstKey;
        g_pFirstKey = k->next;
        FreeKey(k);
    }
    while ((c = g_pColor) != NULL) {
        g_pColor = c->next;
        PelranixFree(c);
    }
    memset(g_pRegKey, 0, sizeof(g_pRegKey));
    memset(g_pRegColor, 0, sizeof(g_pRegColor));
    g_bInit = FALSE;
    return TRUE;
}

/* Reads the colour file and the layout file; a file that cannot be read refuses the layout. */
EXPORT BOOL WINAPI KeybdInit(void)
{
    KeybdFinish();
    g_nFontHeight = 20;
    if (!ReadColorFile() || !ReadLayoutFile()) {
        KeybdFinish();
        return FALSE;
    }
    g_bInit = TRUE;
    return TRUE;
}

EXPORT UINT WINAPI GetKeyCfgFile(LPSTR name) { if (name) strcpy(name, g_szKeyCfgFile); return (UINT)strlen(g_szKeyCfgFile); }
EXPORT BOOL WINAPI SetKeyCfgFile(LPCSTR name) { snprintf(g_szKeyCfgFile, MAX_PATH, "%s", name ? name : ""); return TRUE; }
EXPORT UINT WINAPI GetColorCfgFile(LPSTR name) { if (name) strcpy(name, g_szColorCfgFile); return (UINT)strlen(g_szColorCfgFile); }
EXPORT BOOL WINAPI SetColorCfgFile(LPCSTR name) { snprintf(g_szColorCfgFile, MAX_PATH, "%s", name ? name : ""); return TRUE; }

EXPORT PETEKEY *WINAPI GetFirstKey(void) { return g_pFirstKey; }

EXPORT PETEKEY *WINAPI GetLastKey(void)
{
    PETEKEY *k, *last = NULL;
    for (k = g_pFirstKey; k != NULL; k = WalkNext(k)) last = k;
    return last;
}

/* Registered keys: Get returns it, Register sets it and returns the one before. */
#define REGISTERED_KEY(name, index) \
    EXPORT PETEKEY *WINAPI Get##name##Key(void) { return g_pRegKey[index]; } \
    EXPORT PETEKEY *WINAPI Register##name##Key(PETEKEY *hkey) \
    { PETEKEY *prev = g_pRegKey[index]; g_pRegKey[index] = hkey; return prev; }

REGISTERED_KEY(Home, REG_HOME)
REGISTERED_KEY(Start, REG_START)
REGISTERED_KEY(Keyboard, REG_KEYBOARD)
REGISTERED_KEY(Yosoku, REG_YOSOKU)
REGISTERED_KEY(PYosoku, REG_PYOSOKU)
REGISTERED_KEY(UYosoku, REG_UYOSOKU)
REGISTERED_KEY(Yomi, REG_YOMI)
REGISTERED_KEY(UrlYomi, REG_URLYOMI)
REGISTERED_KEY(KanjiPallet, REG_KANJIPALLET)
REGISTERED_KEY(Authority, REG_AUTHORITY)

#define REGISTERED_COLOR(name, index) \
    EXPORT PETECOLOR *WINAPI Get##name(void) { return g_pRegColor[index]; } \
    EXPORT PETECOLOR *WINAPI Register##name(PETECOLOR *hcolor) \
    { PETECOLOR *prev = g_pRegColor[index]; g_pRegColor[index] = hcolor; return prev; }

REGISTERED_COLOR(YosokuColor, COL_YOSOKU)
REGISTERED_COLOR(PYosokuColor, COL_PYOSOKU)
REGISTERED_COLOR(UYosokuColor, COL_UYOSOKU)
REGISTERED_COLOR(YosokuColor2, COL_YOSOKU2)
REGISTERED_COLOR(PYosokuColor2, COL_PYOSOKU2)
REGISTERED_COLOR(UYosokuColor2, COL_UYOSOKU2)
REGISTERED_COLOR(NextCandidateColor, COL_NEXT)
REGISTERED_COLOR(PreviousCandidateColor, COL_PREVIOUS)
REGISTERED_COLOR(ImeCandidateColor, COL_IME)
REGISTERED_COLOR(UserCandidateColor, COL_USER)

EXPORT UINT WINAPI GetFontHightSize(void) { return g_nFontHeight; }

EXPORT UINT WINAPI RegisterFontHightSize(UINT fontsize)
{
    UINT prev = g_nFontHeight;
    g_nFontHeight = fontsize;
    return prev;
}

/* A colour set whose ID is known replaces that colour's values. */
EXPORT void WINAPI RegisterColors(PETECOLOR *set)
{
    PETECOLOR *c = set ? ColorFromID(set->ID) : NULL;

    if (c != NULL && c != set) {
        memcpy(c->back, set->back, sizeof(c->back));
        memcpy(c->text, set->text, sizeof(c->text));
        c->frame = set->frame;
    }
}

EXPORT BOOL WINAPI KeybdWriteLog(LPCSTR type, LPCSTR msg, PETEKEY *hkey)
{
    char text[1024];

    if (!IsPetekey(hkey)) hkey = NULL;
    snprintf(text, sizeof(text), "%s [%u %s]", msg ? msg : "", hkey ? hkey->ID : 0, hkey ? hkey->name : "");
    return WriteLog(type, text);
}
