/*
 * gdi.c -- stand-in for the few GDI calls (gdi32.dll, and the drawing calls of user32.dll) that
 * the keyboard's drawing makes, built into libuser32.so. A device context draws on an X window:
 * rectangles with Xlib, text with Xft in a font that shows Japanese.
 */
#define _GNU_SOURCE
#include <pthread.h>
#include <stdlib.h>
#include <string.h>
#include <X11/Xlib.h>
#include <X11/Xft/Xft.h>
#include "windows.h"
#include "x11.h"

#define EXPORT __attribute__((visibility("default")))

#define BRUSH_TAG 0x01000000u

typedef struct DC {
    Window window;
    GC gc;
    XftDraw *draw;
    XftFont *font;
    COLORREF text;
} DC;

typedef struct FONT { XftFont *xft; } FONT;

static unsigned long Pixel(COLORREF c)
{
    return ((unsigned long)GetRValue(c) << 16) | ((unsigned long)GetGValue(c) << 8) | GetBValue(c);
}

HDC X11CreateDC(Window w)
{
    DC *dc = calloc(1, sizeof(DC));
    Display *dpy = X11Display();

    dc->window = w;
    dc->gc = XCreateGC(dpy, w, 0, NULL);
    dc->draw = XftDrawCreate(dpy, w, DefaultVisual(dpy, DefaultScreen(dpy)), DefaultColormap(dpy, DefaultScreen(dpy)));
    return (HDC)dc;
}

void X11DeleteDC(HDC hdc)
{
    DC *dc = (DC *)hdc;

    if (dc != NULL) {
        XftDrawDestroy(dc->draw);
        XFreeGC(X11Display(), dc->gc);
        XFlush(X11Display());
        free(dc);
    }
}

/* A brush is its colour. */
EXPORT HBRUSH WINAPI CreateSolidBrush(COLORREF color)
{
    return (HBRUSH)(uintptr_t)(BRUSH_TAG | (color & 0xFFFFFF));
}

EXPORT HFONT WINAPI CreateFontA(int height, int width, int escapement, int orientation, int weight, DWORD italic,
                                DWORD underline, DWORD strikeOut, DWORD charSet, DWORD outPrecision, DWORD clipPrecision,
                                DWORD quality, DWORD pitchAndFamily, LPCSTR face)
{
    FONT *f;
    XftFont *xft;

    (void)width; (void)escapement; (void)orientation; (void)italic; (void)underline; (void)strikeOut;
    (void)charSet; (void)outPrecision; (void)clipPrecision; (void)quality; (void)pitchAndFamily;
    X11Lock();
    xft = XftFontOpen(X11Display(), DefaultScreen(X11Display()),
                      XFT_FAMILY, XftTypeString, (face && face[0]) ? face : "IPAGothic",
                      FC_LANG, XftTypeString, "ja",
                      XFT_PIXEL_SIZE, XftTypeDouble, (double)(height < 0 ? -height : (height ? height : 16)),
                      XFT_WEIGHT, XftTypeInteger, weight >= 700 ? XFT_WEIGHT_BOLD : XFT_WEIGHT_MEDIUM,
                      NULL);
    X11Unlock();
    if (xft == NULL) {
        return NULL;
    }
    f = calloc(1, sizeof(FONT));
    f->xft = xft;
    return (HFONT)f;
}

EXPORT BOOL WINAPI DeleteObject(HANDLE obj)
{
    FONT *f = (FONT *)obj;

    if (obj == NULL || ((uintptr_t)obj & ~(uintptr_t)0xFFFFFF) == BRUSH_TAG) {
        return TRUE;
    }
    X11Lock();
    XftFontClose(X11Display(), f->xft);
    X11Unlock();
    free(f);
    return TRUE;
}

/* Only fonts are selected into a device context here. */
EXPORT HANDLE WINAPI SelectObject(HDC hdc, HANDLE obj)
{
    DC *dc = (DC *)hdc;
    XftFont *prev = dc->font;

    dc->font = obj ? ((FONT *)obj)->xft : NULL;
    (void)prev;
    return NULL;
}

EXPORT COLORREF WINAPI SetTextColor(HDC hdc, COLORREF color)
{
    DC *dc = (DC *)hdc;
    COLORREF prev = dc->text;

    dc->text = color;
    return prev;
}

EXPORT int WINAPI SetBkMode(HDC hdc, int mode)
{
    (void)hdc; (void)mode;
    return TRANSPARENT;
}

EXPORT int WINAPI FillRect(HDC hdc, const RECT *rc, HBRUSH brush)
{
    DC *dc = (DC *)hdc;

    X11Lock();
    XSetForeground(X11Display(), dc->gc, Pixel((COLORREF)((uintptr_t)brush & 0xFFFFFF)));
    XFillRectangle(X11Display(), dc->window, dc->gc, rc->left, rc->top, rc->right - rc->left, rc->bottom - rc->top);
    X11Unlock();
    return 1;
}

EXPORT int WINAPI FrameRect(HDC hdc, const RECT *rc, HBRUSH brush)
{
    DC *dc = (DC *)hdc;

    X11Lock();
    XSetForeground(X11Display(), dc->gc, Pixel((COLORREF)((uintptr_t)brush & 0xFFFFFF)));
    XDrawRectangle(X11Display(), dc->window, dc->gc, rc->left, rc->top, rc->right - rc->left - 1, rc->bottom - rc->top - 1);
    X11Unlock();
    return 1;
}

/* UTF-8 text in rc, centred when asked (DT_CENTER, DT_VCENTER with DT_SINGLELINE). */
EXPORT int WINAPI DrawTextA(HDC hdc, LPCSTR text, int len, RECT *rc, UINT format)
{
    DC *dc = (DC *)hdc;
    XGlyphInfo ext;
    XftColor color;
    XRenderColor rc16;
    int x, y;

    if (text == NULL || dc->font == NULL) {
        return 0;
    }
    if (len < 0) {
        len = (int)strlen(text);
    }
    X11Lock();
    XftTextExtentsUtf8(X11Display(), dc->font, (const FcChar8 *)text, len, &ext);
    x = rc->left;
    y = rc->top + dc->font->ascent;
    if (format & DT_CENTER) {
        x = rc->left + ((rc->right - rc->left) - ext.xOff) / 2;
    }
    if (format & DT_VCENTER) {
        y = rc->top + ((rc->bottom - rc->top) - (dc->font->ascent + dc->font->descent)) / 2 + dc->font->ascent;
    }
    rc16.red = (unsigned short)(GetRValue(dc->text) * 257);
    rc16.green = (unsigned short)(GetGValue(dc->text) * 257);
    rc16.blue = (unsigned short)(GetBValue(dc->text) * 257);
    rc16.alpha = 0xFFFF;
    XftColorAllocValue(X11Display(), DefaultVisual(X11Display(), DefaultScreen(X11Display())),
                       DefaultColormap(X11Display(), DefaultScreen(X11Display())), &rc16, &color);
    XftDrawStringUtf8(dc->draw, &color, dc->font, x, y, (const FcChar8 *)text, len);
    XftColorFree(X11Display(), DefaultVisual(X11Display(), DefaultScreen(X11Display())),
                 DefaultColormap(X11Display(), DefaultScreen(X11Display())), &color);
    X11Unlock();
    return dc->font->ascent + dc->font->descent;
}
