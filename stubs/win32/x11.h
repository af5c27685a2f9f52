/*
 * x11.h -- what the parts of the Windows stand-in (user32.c, gdi.c) share inside libuser32.so.
 */
#ifndef PELRANIX_X11_H
#define PELRANIX_X11_H

#include <X11/Xlib.h>

Display *X11Display(void);
void X11Lock(void);
void X11Unlock(void);
HDC X11CreateDC(Window w);
void X11DeleteDC(HDC hdc);

#endif
