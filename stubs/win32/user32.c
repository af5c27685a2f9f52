/*
 * user32.c -- stand-in for the Windows user32.dll (built to libuser32.so).
 *
 * A plain stand-in for the part of Windows that the program calls, handed to the X server:
 * windows are X windows (class in WM_CLASS, title in WM_NAME), the foreground window and the
 * focus are the X input focus (no window manager runs), keys and mouse go out through XTest,
 * key state is read with XQueryKeymap. Messages, timers and the quit flag live in a queue per
 * thread, as on Windows; the program's own windows get their X events as messages there.
 *
 * The window procedures of the program take 32-bit message parameters (32-bit Windows). A
 * parameter that does not fit in 32 bits is a pointer into this 64-bit process: the procedure
 * gets a pointer to a copy, below 2 GB, of the NUL-terminated string it points to.
 */
#define _GNU_SOURCE
#include <pthread.h>
#include <stdlib.h>
#include <string.h>
#include <time.h>
#include <stdio.h>
#include <unistd.h>
#include <sys/mman.h>
#include <sys/syscall.h>
#include <X11/Xlib.h>
#include <X11/Xutil.h>
#include <X11/Xatom.h>
#include <X11/keysym.h>
#include <X11/XF86keysym.h>
#include <X11/extensions/XTest.h>
#include <X11/extensions/XRes.h>
#include "windows.h"
#include "x11.h"

#define EXPORT __attribute__((visibility("default")))

/* ------------------------------------------------------------------------------------------
 * X connection
 * ---------------------------------------------------------------------------------------- */
static pthread_mutex_t g_lock = PTHREAD_RECURSIVE_MUTEX_INITIALIZER_NP;
static pthread_cond_t g_cond = PTHREAD_COND_INITIALIZER;
static Display *g_dpy = NULL;
static Window g_lastForeground = 0;

static XErrorHandler g_prevHandler = NULL;

/* Windows of other programs may vanish at any time: errors on this connection are not fatal;
 * those of the program's other X connections (WinForms) go to their own handler. */
static int IgnoreXError(Display *dpy, XErrorEvent *ev)
{
    if (dpy != g_dpy && g_prevHandler != NULL) {
        return g_prevHandler(dpy, ev);
    }
    return 0;
}

static Display *XDpy(void)
{
    XErrorHandler current;

    if (g_dpy == NULL) {
        g_dpy = XOpenDisplay(NULL);
    }
    if (g_dpy != NULL) {
        /* WinForms may set its own handler later: ours goes back in front of it */
        current = XSetErrorHandler(IgnoreXError);
        if (current != IgnoreXError) {
            g_prevHandler = current;
        }
    }
    return g_dpy;
}

Display *X11Display(void) { return XDpy(); }
void X11Lock(void) { pthread_mutex_lock(&g_lock); }
void X11Unlock(void) { pthread_mutex_unlock(&g_lock); }

static Atom XAtom(const char *name)
{
    return XInternAtom(XDpy(), name, False);
}

static Window Root(void)
{
    return DefaultRootWindow(XDpy());
}

static BOOL XExists(Window w, XWindowAttributes *attr)
{
    XWindowAttributes a;
    if (w == 0 || XDpy() == NULL) {
        return FALSE;
    }
    return XGetWindowAttributes(XDpy(), w, attr ? attr : &a) != 0;
}

/* Children of parent (root for 0), topmost first, as Windows keeps its Z order. */
static Window *ZOrder(Window parent, unsigned int *count)
{
    Window r, p, *children = NULL, *topFirst;
    unsigned int n = 0, i;

    *count = 0;
    if (XDpy() == NULL || !XQueryTree(XDpy(), parent ? parent : Root(), &r, &p, &children, &n)) {
        return NULL;
    }
    topFirst = malloc(sizeof(Window) * (n + 1));
    for (i = 0; i < n; i++) {
        topFirst[i] = children[n - 1 - i];
    }
    if (children) {
        XFree(children);
    }
    *count = n;
    return topFirst;
}

static Window XParent(Window w)
{
    Window r = 0, p = 0, *children = NULL;
    unsigned int n;

    if (XDpy() == NULL || !XQueryTree(XDpy(), w, &r, &p, &children, &n)) {
        return 0;
    }
    if (children) {
        XFree(children);
    }
    return p;
}

/* The top-level window (a child of the root) that holds w, or 0. */
static Window TopLevel(Window w)
{
    Window root = Root(), p;

    while (w != 0 && w != root && w != PointerRoot) {
        p = XParent(w);
        if (p == root) {
            return w;
        }
        w = p;
    }
    return 0;
}

/* A text property of w as UTF-8 (malloc'd), or NULL. */
static char *XText(Window w, Atom prop, Atom type)
{
    Atom actual;
    int format;
    unsigned long n, after;
    unsigned char *data = NULL;
    char *s = NULL;

    if (XGetWindowProperty(XDpy(), w, prop, 0, 4096, False, type, &actual, &format, &n, &after, &data) == Success
        && data != NULL && actual != None) {
        s = strndup((char *)data, n);
    }
    if (data) {
        XFree(data);
    }
    return s;
}

static char *WindowTitle(HWND hwnd)
{
    Window w = (Window)hwnd;
    char *s;

    if (!XExists(w, NULL)) {
        return NULL;
    }
    s = XText(w, XAtom("_NET_WM_NAME"), XAtom("UTF8_STRING"));
    if (s == NULL) {
        s = XText(w, XA_WM_NAME, AnyPropertyType);
    }
    return s;
}

/* The class name: the class part of WM_CLASS, else its instance part. */
static char *WindowClass(HWND hwnd)
{
    XClassHint hint = { NULL, NULL };
    char *s = NULL;

    if (!XExists((Window)hwnd, NULL) || !XGetClassHint(XDpy(), (Window)hwnd, &hint)) {
        return NULL;
    }
    if (hint.res_class && hint.res_class[0]) {
        s = strdup(hint.res_class);
    } else if (hint.res_name) {
        s = strdup(hint.res_name);
    }
    if (hint.res_name) XFree(hint.res_name);
    if (hint.res_class) XFree(hint.res_class);
    return s;
}

/* UTF-8 to UTF-16; returns the number of units (without the NUL), writing at most n-1. */
static int Utf8ToWide(const char *s, LPWSTR out, int n)
{
    const unsigned char *p = (const unsigned char *)s;
    int len = 0;
    uint32_t c;

    while (p && *p) {
        if (*p < 0x80) { c = *p++; }
        else if ((*p & 0xE0) == 0xC0 && p[1]) { c = ((p[0] & 0x1F) << 6) | (p[1] & 0x3F); p += 2; }
        else if ((*p & 0xF0) == 0xE0 && p[1] && p[2]) { c = ((p[0] & 0x0F) << 12) | ((p[1] & 0x3F) << 6) | (p[2] & 0x3F); p += 3; }
        else if ((*p & 0xF8) == 0xF0 && p[1] && p[2] && p[3]) {
            c = ((p[0] & 0x07) << 18) | ((p[1] & 0x3F) << 12) | ((p[2] & 0x3F) << 6) | (p[3] & 0x3F); p += 4;
        }
        else { c = '?'; p++; }
        if (c >= 0x10000) {
            if (out && len + 2 < n) {
                out[len] = (WCHAR)(0xD800 + ((c - 0x10000) >> 10));
                out[len + 1] = (WCHAR)(0xDC00 + ((c - 0x10000) & 0x3FF));
            }
            len += 2;
        } else {
            if (out && len + 1 < n) {
                out[len] = (WCHAR)c;
            }
            len++;
        }
    }
    if (out && n > 0) {
        out[len < n ? len : n - 1] = 0;
    }
    return (out && len >= n) ? n - 1 : len;
}

static char *WideToUtf8(LPCWSTR w)
{
    size_t n = 0, i;
    char *s, *p;

    while (w[n]) n++;
    s = p = malloc(n * 4 + 1);
    for (i = 0; i < n; i++) {
        uint32_t c = w[i];
        if (c >= 0xD800 && c < 0xDC00 && i + 1 < n) {
            c = 0x10000 + ((c - 0xD800) << 10) + (w[++i] - 0xDC00);
        }
        if (c < 0x80) { *p++ = (char)c; }
        else if (c < 0x800) { *p++ = (char)(0xC0 | (c >> 6)); *p++ = (char)(0x80 | (c & 0x3F)); }
        else if (c < 0x10000) {
            *p++ = (char)(0xE0 | (c >> 12)); *p++ = (char)(0x80 | ((c >> 6) & 0x3F)); *p++ = (char)(0x80 | (c & 0x3F));
        } else {
            *p++ = (char)(0xF0 | (c >> 18)); *p++ = (char)(0x80 | ((c >> 12) & 0x3F));
            *p++ = (char)(0x80 | ((c >> 6) & 0x3F)); *p++ = (char)(0x80 | (c & 0x3F));
        }
    }
    *p = 0;
    return s;
}

static int CopyUtf8(char *s, LPSTR buf, int n)
{
    int len;

    if (buf && n > 0) buf[0] = 0;
    if (s == NULL) return 0;
    len = (int)strlen(s);
    if (buf && n > 0) {
        if (len >= n) len = n - 1;
        memcpy(buf, s, len);
        buf[len] = 0;
    }
    free(s);
    return len;
}

static int CopyWide(char *s, LPWSTR buf, int n)
{
    int len;

    if (buf && n > 0) buf[0] = 0;
    if (s == NULL) return 0;
    len = Utf8ToWide(s, buf, n);
    free(s);
    return len;
}

/* ------------------------------------------------------------------------------------------
 * Message queues: one a thread
 * ---------------------------------------------------------------------------------------- */
typedef struct QMSG { MSG msg; struct QMSG *next; } QMSG;
typedef struct TIMER {
    HWND hwnd; UINT_PTR id; UINT elapse; uint64_t due; TIMERPROC proc; struct TIMER *next;
} TIMER;
typedef struct SENT {
    HWND hwnd; UINT msg; WPARAM wParam; LPARAM lParam; LRESULT result; BOOL done; struct SENT *next;
} SENT;
typedef struct QUEUE {
    DWORD tid;
    QMSG *head, *tail;
    SENT *sent;
    TIMER *timers;
    BOOL quit;
    int quitCode;
    struct QUEUE *next;
} QUEUE;

static QUEUE *g_queues = NULL;
static __thread QUEUE *t_queue = NULL;

static DWORD ThreadId(void)
{
    return (DWORD)syscall(SYS_gettid);
}

static uint64_t NowMs(void)
{
    struct timespec ts;
    clock_gettime(CLOCK_MONOTONIC, &ts);
    return (uint64_t)ts.tv_sec * 1000 + ts.tv_nsec / 1000000;
}

static QUEUE *ThreadQueue(void)
{
    if (t_queue == NULL) {
        pthread_mutex_lock(&g_lock);
        t_queue = calloc(1, sizeof(QUEUE));
        t_queue->tid = ThreadId();
        t_queue->next = g_queues;
        g_queues = t_queue;
        pthread_mutex_unlock(&g_lock);
    }
    return t_queue;
}

static void QueuePost(QUEUE *q, HWND hwnd, UINT msg, WPARAM wParam, LPARAM lParam)
{
    QMSG *m = calloc(1, sizeof(QMSG));

    m->msg.hwnd = hwnd;
    m->msg.message = msg;
    m->msg.wParam = wParam;
    m->msg.lParam = lParam;
    m->msg.time = (DWORD)NowMs();
    pthread_mutex_lock(&g_lock);
    if (q->tail) q->tail->next = m; else q->head = m;
    q->tail = m;
    pthread_cond_broadcast(&g_cond);
    pthread_mutex_unlock(&g_lock);
}

/* ------------------------------------------------------------------------------------------
 * The program's own windows
 * ---------------------------------------------------------------------------------------- */
typedef struct CLASS { char name[64]; WNDPROC proc; struct CLASS *next; } CLASS;
typedef struct WND {
    HWND hwnd; HWND parent; WNDPROC proc; QUEUE *queue; LONG style; BOOL invalid, gone; int width, height;
    struct WND *next;
} WND;

static CLASS *g_classes = NULL;
static WND *g_wnds = NULL;

static WND *FindWnd(HWND hwnd)
{
    WND *w;
    for (w = g_wnds; w != NULL && w->hwnd != hwnd; w = w->next) ;
    return w;
}

/* A copy below 2 GB of the string p points to, for a procedure that takes 32 bits. */
static LPARAM LowParam(uintptr_t v, void **copy)
{
    size_t n;
    char *low;

    if (v <= 0xFFFFFFFFu) {
        return (LPARAM)v;
    }
    n = strlen((const char *)v) + 1;
    low = mmap(NULL, n, PROT_READ | PROT_WRITE, MAP_PRIVATE | MAP_ANONYMOUS | MAP_32BIT, -1, 0);
    if (low == MAP_FAILED) {
        return 0;
    }
    memcpy(low, (const char *)v, n);
    *copy = low;
    return (LPARAM)(uintptr_t)low;
}

static LRESULT CallProc(WNDPROC proc, HWND hwnd, UINT msg, WPARAM wParam, LPARAM lParam)
{
    void *w = NULL, *l = NULL;
    LRESULT r;
    WPARAM wp = (WPARAM)LowParam(wParam, &w);
    LPARAM lp = LowParam((uintptr_t)lParam, &l);

    r = proc(hwnd, msg, wp, lp);
    if (w) munmap(w, strlen(w) + 1);
    if (l) munmap(l, strlen(l) + 1);
    return r;
}

EXPORT WORD WINAPI RegisterClassA(const WNDCLASSA *wc)
{
    CLASS *c = calloc(1, sizeof(CLASS));

    snprintf(c->name, sizeof(c->name), "%s", wc->lpszClassName);
    c->proc = wc->lpfnWndProc;
    pthread_mutex_lock(&g_lock);
    c->next = g_classes;
    g_classes = c;
    pthread_mutex_unlock(&g_lock);
    return 1;
}

/* An X window, its class in WM_CLASS and its title in WM_NAME; it belongs to this thread. */
EXPORT HWND WINAPI CreateWindowExA(DWORD exStyle, LPCSTR className, LPCSTR title, DWORD style, int x, int y,
                                   int width, int height, HWND parent, HANDLE menu, HINSTANCE inst, LPVOID param)
{
    CLASS *c;
    WND *w;
    Window xw;
    XClassHint hint;
    XWMHints hints;
    Atom del;
    long pid = getpid();
    QUEUE *q = ThreadQueue();

    (void)exStyle; (void)menu; (void)inst; (void)param;
    pthread_mutex_lock(&g_lock);
    for (c = g_classes; c != NULL && strcmp(c->name, className) != 0; c = c->next) ;
    if (c == NULL || XDpy() == NULL) {
        pthread_mutex_unlock(&g_lock);
        return NULL;
    }
    if (width <= 0) width = 1;
    if (height <= 0) height = 1;
    xw = XCreateSimpleWindow(XDpy(), parent ? (Window)parent : Root(), x, y, width, height, 0,
                             BlackPixel(XDpy(), DefaultScreen(XDpy())), WhitePixel(XDpy(), DefaultScreen(XDpy())));
    hint.res_name = hint.res_class = (char *)className;
    XSetClassHint(XDpy(), xw, &hint);
    if (title) {
        XStoreName(XDpy(), xw, title);
        XChangeProperty(XDpy(), xw, XAtom("_NET_WM_NAME"), XAtom("UTF8_STRING"), 8, PropModeReplace,
                        (const unsigned char *)title, (int)strlen(title));
    }
    XChangeProperty(XDpy(), xw, XAtom("_NET_WM_PID"), XA_CARDINAL, 32, PropModeReplace, (unsigned char *)&pid, 1);
    hints.flags = InputHint;
    hints.input = False;
    XSetWMHints(XDpy(), xw, &hints);
    del = XAtom("WM_DELETE_WINDOW");
    XSetWMProtocols(XDpy(), xw, &del, 1);
    XSelectInput(XDpy(), xw, ExposureMask | ButtonPressMask | ButtonReleaseMask | PointerMotionMask | StructureNotifyMask);
    w = calloc(1, sizeof(WND));
    w->hwnd = (HWND)xw;
    w->parent = parent;
    w->proc = c->proc;
    w->queue = q;
    w->style = (LONG)style;
    w->width = width;
    w->height = height;
    w->next = g_wnds;
    g_wnds = w;
    pthread_mutex_unlock(&g_lock);

    CallProc(w->proc, w->hwnd, WM_CREATE, 0, 0);
    if (style & WS_VISIBLE) {
        pthread_mutex_lock(&g_lock);
        XMapRaised(XDpy(), xw);
        XFlush(XDpy());
        pthread_mutex_unlock(&g_lock);
    }
    return w->hwnd;
}

EXPORT BOOL WINAPI DestroyWindow(HWND hwnd)
{
    WND *w, **pw;
    WNDPROC proc;

    pthread_mutex_lock(&g_lock);
    w = FindWnd(hwnd);
    proc = w ? w->proc : NULL;
    pthread_mutex_unlock(&g_lock);
    if (proc == NULL) {
        return FALSE;
    }
    CallProc(proc, hwnd, WM_DESTROY, 0, 0);
    pthread_mutex_lock(&g_lock);
    /* the window and every window inside it */
    for (w = g_wnds; w != NULL; w = w->next) {
        WND *up;
        for (up = w; up != NULL && up->hwnd != hwnd; up = FindWnd(up->parent)) ;
        w->gone = up != NULL;
    }
    for (pw = &g_wnds; *pw != NULL; ) {
        if ((*pw)->gone) {
            w = *pw;
            *pw = w->next;
            free(w);
        } else {
            pw = &(*pw)->next;
        }
    }
    XDestroyWindow(XDpy(), (Window)hwnd);
    XFlush(XDpy());
    pthread_mutex_unlock(&g_lock);
    return TRUE;
}

/* X events of the program's windows become messages in their threads' queues. */
static void PumpXEvents(void)
{
    XEvent ev;
    WND *w;

    while (XDpy() != NULL && XPending(XDpy()) > 0) {
        XNextEvent(XDpy(), &ev);
        if ((w = FindWnd((HWND)ev.xany.window)) == NULL) {
            continue;
        }
        switch (ev.type) {
        case Expose:
            w->invalid = TRUE;
            break;
        case ButtonPress:
        case ButtonRelease:
            if (ev.xbutton.button == Button1 || ev.xbutton.button == Button3) {
                UINT msg = ev.xbutton.button == Button1 ? WM_LBUTTONDOWN : WM_RBUTTONDOWN;
                QueuePost(w->queue, w->hwnd, ev.type == ButtonPress ? msg : msg + 1, 0,
                          (LPARAM)((ev.xbutton.x & 0xFFFF) | ((ev.xbutton.y & 0xFFFF) << 16)));
            }
            break;
        case MotionNotify:
            QueuePost(w->queue, w->hwnd, WM_MOUSEMOVE, 0, (LPARAM)((ev.xmotion.x & 0xFFFF) | ((ev.xmotion.y & 0xFFFF) << 16)));
            break;
        case ConfigureNotify:
            if (ev.xconfigure.width != w->width || ev.xconfigure.height != w->height) {
                w->width = ev.xconfigure.width;
                w->height = ev.xconfigure.height;
                QueuePost(w->queue, w->hwnd, WM_SIZE, 0, (LPARAM)((w->width & 0xFFFF) | ((w->height & 0xFFFF) << 16)));
            }
            break;
        case ClientMessage:
            if ((Atom)ev.xclient.data.l[0] == XAtom("WM_DELETE_WINDOW")) {
                QueuePost(w->queue, w->hwnd, WM_CLOSE, 0, 0);
            }
            break;
        }
    }
}

/* Runs the messages other threads sent to this thread's windows. */
static void RunSent(QUEUE *q)
{
    SENT *s;
    WND *w;
    WNDPROC proc;

    pthread_mutex_lock(&g_lock);
    while ((s = q->sent) != NULL) {
        q->sent = s->next;
        w = FindWnd(s->hwnd);
        proc = w ? w->proc : NULL;
        pthread_mutex_unlock(&g_lock);
        s->result = proc ? CallProc(proc, s->hwnd, s->msg, s->wParam, s->lParam) : 0;
        pthread_mutex_lock(&g_lock);
        s->done = TRUE;
        pthread_cond_broadcast(&g_cond);
    }
    pthread_mutex_unlock(&g_lock);
}

/* A message for a window of another program: WM_CLOSE asks it to close (WM_DELETE_WINDOW, else
 * its connection is closed), WM_QUIT closes its connection. */
static void ForeignMessage(HWND hwnd, UINT msg)
{
    Window w = (Window)hwnd;
    Atom *protocols = NULL;
    int n = 0, i;
    BOOL canDelete = FALSE;
    XEvent ev;

    if (!XExists(w, NULL)) {
        return;
    }
    if (msg == WM_CLOSE) {
        if (XGetWMProtocols(XDpy(), w, &protocols, &n)) {
            for (i = 0; i < n; i++) {
                if (protocols[i] == XAtom("WM_DELETE_WINDOW")) canDelete = TRUE;
            }
            XFree(protocols);
        }
        if (canDelete) {
            memset(&ev, 0, sizeof(ev));
            ev.xclient.type = ClientMessage;
            ev.xclient.window = w;
            ev.xclient.message_type = XAtom("WM_PROTOCOLS");
            ev.xclient.format = 32;
            ev.xclient.data.l[0] = (long)XAtom("WM_DELETE_WINDOW");
            ev.xclient.data.l[1] = CurrentTime;
            XSendEvent(XDpy(), w, False, NoEventMask, &ev);
        } else {
            XKillClient(XDpy(), w);
        }
    } else if (msg == WM_QUIT) {
        XKillClient(XDpy(), w);
    }
    XSync(XDpy(), False);
}

EXPORT BOOL WINAPI PostMessage(HWND hwnd, UINT msg, WPARAM wParam, LPARAM lParam)
{
    WND *w;
    QUEUE *q = NULL;

    if (hwnd == NULL) {
        q = ThreadQueue();
    } else {
        pthread_mutex_lock(&g_lock);
        if ((w = FindWnd(hwnd)) != NULL) {
            q = w->queue;
        } else {
            ForeignMessage(hwnd, msg);
        }
        pthread_mutex_unlock(&g_lock);
    }
    if (q != NULL) {
        QueuePost(q, hwnd, msg, wParam, lParam);
    }
    return TRUE;
}

/* To a window of this thread the procedure runs at once; from another thread the message waits
 * for the window's thread, which runs it when it next looks at its queue. */
EXPORT LRESULT WINAPI SendMessage(HWND hwnd, UINT msg, WPARAM wParam, LPARAM lParam)
{
    QUEUE *q = ThreadQueue();
    WND *w;
    WNDPROC proc = NULL;
    SENT s, **ps;
    struct timespec ts;

    if (hwnd == NULL) {
        return 0;
    }
    pthread_mutex_lock(&g_lock);
    if ((w = FindWnd(hwnd)) == NULL) {
        ForeignMessage(hwnd, msg);
        pthread_mutex_unlock(&g_lock);
        return 0;
    }
    if (w->queue == q) {
        proc = w->proc;
        pthread_mutex_unlock(&g_lock);
        return CallProc(proc, hwnd, msg, wParam, lParam);
    }
    memset(&s, 0, sizeof(s));
    s.hwnd = hwnd; s.msg = msg; s.wParam = wParam; s.lParam = lParam;
    for (ps = &w->queue->sent; *ps != NULL; ps = &(*ps)->next) ;
    *ps = &s;
    pthread_cond_broadcast(&g_cond);
    while (!s.done) {
        pthread_mutex_unlock(&g_lock);
        RunSent(q);
        pthread_mutex_lock(&g_lock);
        if (!s.done) {
            clock_gettime(CLOCK_REALTIME, &ts);
            ts.tv_nsec += 10000000;
            if (ts.tv_nsec >= 1000000000) { ts.tv_sec++; ts.tv_nsec -= 1000000000; }
            pthread_cond_timedwait(&g_cond, &g_lock, &ts);
        }
    }
    pthread_mutex_unlock(&g_lock);
    return s.result;
}

EXPORT void WINAPI PostQuitMessage(int nExitCode)
{
    QUEUE *q = ThreadQueue();

    pthread_mutex_lock(&g_lock);
    q->quit = TRUE;
    q->quitCode = nExitCode;
    pthread_cond_broadcast(&g_cond);
    pthread_mutex_unlock(&g_lock);
}

static BOOL Matches(const MSG *m, HWND hwnd, UINT min, UINT max)
{
    if (hwnd != NULL && m->hwnd != hwnd) return FALSE;
    if ((min != 0 || max != 0) && (m->message < min || m->message > max)) return FALSE;
    return TRUE;
}

EXPORT BOOL WINAPI PeekMessage(LPMSG lpMsg, HWND hwnd, UINT min, UINT max, UINT remove)
{
    QUEUE *q = ThreadQueue();
    QMSG *m, *prev = NULL;
    TIMER *t;
    uint64_t now = NowMs();
    BOOL found = FALSE;
    WND *w;

    RunSent(q);
    pthread_mutex_lock(&g_lock);
    PumpXEvents();
    for (m = q->head; m != NULL; prev = m, m = m->next) {
        if (Matches(&m->msg, hwnd, min, max)) {
            *lpMsg = m->msg;
            if (remove & PM_REMOVE) {
                if (prev) prev->next = m->next; else q->head = m->next;
                if (q->tail == m) q->tail = prev;
                free(m);
            }
            found = TRUE;
            break;
        }
    }
    if (!found && q->quit) {
        memset(lpMsg, 0, sizeof(MSG));
        lpMsg->message = WM_QUIT;
        lpMsg->wParam = (WPARAM)q->quitCode;
        if (remove & PM_REMOVE) q->quit = FALSE;
        found = TRUE;
    }
    for (w = g_wnds; !found && w != NULL; w = w->next) {
        MSG pm = { w->hwnd, WM_PAINT, 0, 0, (DWORD)now, { 0, 0 } };
        if (w->queue == q && w->invalid && Matches(&pm, hwnd, min, max)) {
            *lpMsg = pm;
            found = TRUE;
        }
    }
    for (t = q->timers; !found && t != NULL; t = t->next) {
        MSG tm = { t->hwnd, WM_TIMER, t->id, (LPARAM)t->proc, (DWORD)now, { 0, 0 } };
        if (t->due <= now && Matches(&tm, hwnd, min, max)) {
            *lpMsg = tm;
            if (remove & PM_REMOVE) t->due = now + t->elapse;
            found = TRUE;
        }
    }
    pthread_mutex_unlock(&g_lock);
    return found;
}

EXPORT BOOL WINAPI TranslateMessage(const MSG *lpMsg)
{
    (void)lpMsg;
    return FALSE;
}

EXPORT LRESULT WINAPI DispatchMessage(const MSG *lpMsg)
{
    WND *w;
    WNDPROC proc;

    if (lpMsg->message == WM_TIMER && lpMsg->lParam != 0) {
        ((TIMERPROC)lpMsg->lParam)(lpMsg->hwnd, WM_TIMER, lpMsg->wParam, lpMsg->time);
        return 0;
    }
    pthread_mutex_lock(&g_lock);
    w = FindWnd(lpMsg->hwnd);
    proc = w ? w->proc : NULL;
    pthread_mutex_unlock(&g_lock);
    return proc ? CallProc(proc, lpMsg->hwnd, lpMsg->message, lpMsg->wParam, lpMsg->lParam) : 0;
}

EXPORT LRESULT WINAPI DefWindowProc(HWND hwnd, UINT msg, WPARAM wParam, LPARAM lParam)
{
    WND *w;

    (void)wParam; (void)lParam;
    if (msg == WM_CLOSE) {
        DestroyWindow(hwnd);
    } else if (msg == WM_PAINT) {
        pthread_mutex_lock(&g_lock);
        if ((w = FindWnd(hwnd)) != NULL) w->invalid = FALSE;
        pthread_mutex_unlock(&g_lock);
    }
    return 0;
}

EXPORT UINT_PTR WINAPI SetTimer(HWND hwnd, UINT_PTR id, UINT elapse, TIMERPROC proc)
{
    QUEUE *q = ThreadQueue();
    TIMER *t;

    pthread_mutex_lock(&g_lock);
    for (t = q->timers; t != NULL; t = t->next) {
        if (t->hwnd == hwnd && t->id == id) break;
    }
    if (t == NULL) {
        t = calloc(1, sizeof(TIMER));
        t->hwnd = hwnd;
        t->id = id;
        t->next = q->timers;
        q->timers = t;
    }
    t->elapse = elapse ? elapse : 1;
    t->proc = proc;
    t->due = NowMs() + t->elapse;
    pthread_mutex_unlock(&g_lock);
    return id ? id : 1;
}

EXPORT BOOL WINAPI KillTimer(HWND hwnd, UINT_PTR id)
{
    QUEUE *q = ThreadQueue();
    TIMER **pt, *t;
    BOOL done = FALSE;

    pthread_mutex_lock(&g_lock);
    for (pt = &q->timers; *pt != NULL; ) {
        t = *pt;
        if (t->hwnd == hwnd && t->id == id) {
            *pt = t->next;
            free(t);
            done = TRUE;
        } else {
            pt = &t->next;
        }
    }
    pthread_mutex_unlock(&g_lock);
    return done;
}

/* ------------------------------------------------------------------------------------------
 * Windows
 * ---------------------------------------------------------------------------------------- */
EXPORT HWND WINAPI GetDesktopWindow(void)
{
    HWND h;
    pthread_mutex_lock(&g_lock);
    h = XDpy() ? (HWND)Root() : NULL;
    pthread_mutex_unlock(&g_lock);
    return h;
}

EXPORT BOOL WINAPI IsWindow(HWND hwnd)
{
    BOOL r;
    pthread_mutex_lock(&g_lock);
    r = XExists((Window)hwnd, NULL);
    pthread_mutex_unlock(&g_lock);
    return r;
}

EXPORT BOOL WINAPI IsWindowVisible(HWND hwnd)
{
    XWindowAttributes a;
    BOOL r;
    pthread_mutex_lock(&g_lock);
    r = XExists((Window)hwnd, &a) && a.map_state == IsViewable;
    pthread_mutex_unlock(&g_lock);
    return r;
}

EXPORT BOOL WINAPI IsIconic(HWND hwnd)
{
    Atom actual;
    int format;
    unsigned long n, after;
    unsigned char *data = NULL;
    BOOL r = FALSE;

    pthread_mutex_lock(&g_lock);
    if (XExists((Window)hwnd, NULL)
        && XGetWindowProperty(XDpy(), (Window)hwnd, XAtom("WM_STATE"), 0, 2, False, AnyPropertyType,
                              &actual, &format, &n, &after, &data) == Success && data != NULL && n > 0) {
        r = ((long *)data)[0] == IconicState;
    }
    if (data) XFree(data);
    pthread_mutex_unlock(&g_lock);
    return r;
}

/* GWL_STYLE from the X state: visible when viewable, a child when its parent is not the root. */
EXPORT LONG WINAPI GetWindowLong(HWND hwnd, int index)
{
    XWindowAttributes a;
    LONG style = 0;

    WND *w;

    pthread_mutex_lock(&g_lock);
    if (index == GWL_STYLE && (w = FindWnd(hwnd)) != NULL && XExists((Window)hwnd, &a)) {
        style = (w->style & ~WS_VISIBLE) | (a.map_state == IsViewable ? WS_VISIBLE : 0);
    } else if (index == GWL_STYLE && XExists((Window)hwnd, &a)) {
        if (a.map_state == IsViewable) style |= WS_VISIBLE;
        if ((Window)hwnd != Root() && XParent((Window)hwnd) != Root()) style |= WS_CHILD;
        else style |= WS_CAPTION | WS_SYSMENU | WS_THICKFRAME;
    }
    pthread_mutex_unlock(&g_lock);
    return style;
}

/* A window's title or class name, as UTF-8 (the A calls) or UTF-16 (the W calls). */
#define WINDOW_TEXT(name, type, copy, text) \
    EXPORT int WINAPI name(HWND hwnd, type buf, int n) \
    { \
        int r; \
        pthread_mutex_lock(&g_lock); \
        r = copy(text(hwnd), buf, n); \
        pthread_mutex_unlock(&g_lock); \
        return r; \
    }

WINDOW_TEXT(GetWindowTextA, LPSTR, CopyUtf8, WindowTitle)
WINDOW_TEXT(GetWindowTextW, LPWSTR, CopyWide, WindowTitle)
WINDOW_TEXT(GetClassNameA, LPSTR, CopyUtf8, WindowClass)
WINDOW_TEXT(GetClassNameW, LPWSTR, CopyWide, WindowClass)

EXPORT int WINAPI GetWindowTextLength(HWND hwnd)
{
    return GetWindowTextA(hwnd, NULL, 0);
}

EXPORT int WINAPI GetWindowTextLengthW(HWND hwnd)
{
    return GetWindowTextW(hwnd, NULL, 0);
}

static BOOL TextIs(char *s, const char *want)
{
    BOOL r = (want == NULL) || (s != NULL && strcmp(s, want) == 0);
    free(s);
    return r;
}

EXPORT HWND WINAPI FindWindowExW(HWND parent, HWND after, LPCWSTR className, LPCWSTR title)
{
    Window *z;
    unsigned int n, i = 0;
    char *wantClass, *wantTitle;
    HWND found = NULL;

    pthread_mutex_lock(&g_lock);
    wantClass = className ? WideToUtf8(className) : NULL;
    wantTitle = title ? WideToUtf8(title) : NULL;
    z = ZOrder((Window)parent, &n);
    if (after != NULL) {
        while (i < n && z[i] != (Window)after) i++;
        i++;
    }
    for (; i < n && found == NULL; i++) {
        if (TextIs(WindowClass((HWND)z[i]), wantClass) && TextIs(WindowTitle((HWND)z[i]), wantTitle)) {
            found = (HWND)z[i];
        }
    }
    free(z);
    free(wantClass);
    free(wantTitle);
    pthread_mutex_unlock(&g_lock);
    return found;
}

/* The owner of a top-level window is its WM_TRANSIENT_FOR. */
static HWND Owner(Window w)
{
    Window owner = 0;
    if (XGetTransientForHint(XDpy(), w, &owner) && owner != 0 && owner != Root()) {
        return (HWND)owner;
    }
    return NULL;
}

EXPORT HWND WINAPI GetWindow(HWND hwnd, UINT cmd)
{
    Window *z;
    unsigned int n, i;
    HWND r = NULL;

    pthread_mutex_lock(&g_lock);
    if (XExists((Window)hwnd, NULL)) {
        if (cmd == GW_OWNER) {
            r = Owner((Window)hwnd);
        } else if (cmd == GW_CHILD) {
            z = ZOrder((Window)hwnd, &n);
            r = n > 0 ? (HWND)z[0] : NULL;
            free(z);
        } else {
            z = ZOrder(XParent((Window)hwnd), &n);
            for (i = 0; i < n && z[i] != (Window)hwnd; i++) ;
            if (n > 0) {
                if (cmd == GW_HWNDFIRST) r = (HWND)z[0];
                else if (cmd == GW_HWNDLAST) r = (HWND)z[n - 1];
                else if (cmd == GW_HWNDNEXT && i + 1 < n) r = (HWND)z[i + 1];
                else if (cmd == GW_HWNDPREV && i > 0 && i < n) r = (HWND)z[i - 1];
            }
            free(z);
        }
    }
    pthread_mutex_unlock(&g_lock);
    return r;
}

EXPORT HWND WINAPI GetTopWindow(HWND hwnd)
{
    Window *z;
    unsigned int n;
    HWND r = NULL;

    pthread_mutex_lock(&g_lock);
    if (XDpy() != NULL) {
        z = ZOrder((Window)hwnd, &n);
        r = n > 0 ? (HWND)z[0] : NULL;
        free(z);
    }
    pthread_mutex_unlock(&g_lock);
    return r;
}

EXPORT HWND WINAPI GetParent(HWND hwnd)
{
    Window p;
    HWND r = NULL;

    pthread_mutex_lock(&g_lock);
    if (XExists((Window)hwnd, NULL)) {
        p = XParent((Window)hwnd);
        r = (p != 0 && p != Root()) ? (HWND)p : Owner((Window)hwnd);
    }
    pthread_mutex_unlock(&g_lock);
    return r;
}

/* The process of a window: _NET_WM_PID, else the X client's process (X-Resource). The thread
 * is the process's main thread. */
EXPORT DWORD WINAPI GetWindowThreadProcessId(HWND hwnd, LPDWORD pid)
{
    Atom actual;
    int format, major, minor;
    unsigned long n, after;
    unsigned char *data = NULL;
    long nIds = 0;
    XResClientIdSpec spec;
    XResClientIdValue *ids = NULL;
    DWORD p = 0;

    pthread_mutex_lock(&g_lock);
    if (XExists((Window)hwnd, NULL)) {
        if (XGetWindowProperty(XDpy(), (Window)hwnd, XAtom("_NET_WM_PID"), 0, 1, False, XA_CARDINAL,
                               &actual, &format, &n, &after, &data) == Success && data != NULL && n > 0) {
            p = (DWORD)((unsigned long *)data)[0];
        }
        if (data) XFree(data);
        if (p == 0 && XResQueryExtension(XDpy(), &major, &minor)) {
            spec.client = (XID)hwnd;
            spec.mask = XRES_CLIENT_ID_PID_MASK;
            if (XResQueryClientIds(XDpy(), 1, &spec, &nIds, &ids) == Success && nIds > 0) {
                pid_t v = XResGetClientPid(&ids[0]);
                p = v > 0 ? (DWORD)v : 0;
            }
            if (ids) XResClientIdsDestroy(nIds, ids);
        }
    }
    pthread_mutex_unlock(&g_lock);
    if (pid) *pid = p;
    return p;
}

/* The foreground window is the top-level window holding the X input focus. When the focus
 * falls back to the root because that window was hidden, it stays the foreground window
 * while it exists, as a hidden active window does on Windows. */
EXPORT HWND WINAPI GetForegroundWindow(void)
{
    Window focus = 0, top;
    int revert;
    HWND r = NULL;

    pthread_mutex_lock(&g_lock);
    if (XDpy() != NULL) {
        XGetInputFocus(XDpy(), &focus, &revert);
        top = TopLevel(focus);
        if (top != 0) {
            g_lastForeground = top;
        } else if (!XExists(g_lastForeground, NULL)) {
            g_lastForeground = 0;
        }
        r = (HWND)g_lastForeground;
    }
    pthread_mutex_unlock(&g_lock);
    return r;
}

EXPORT HWND WINAPI GetFocus(void)
{
    Window focus = 0;
    int revert;

    pthread_mutex_lock(&g_lock);
    if (XDpy() != NULL) {
        XGetInputFocus(XDpy(), &focus, &revert);
    }
    pthread_mutex_unlock(&g_lock);
    return (focus == PointerRoot || focus == None) ? NULL : (HWND)focus;
}

EXPORT HWND WINAPI SetFocus(HWND hwnd)
{
    HWND prev = GetFocus();
    XWindowAttributes a;

    pthread_mutex_lock(&g_lock);
    if (XExists((Window)hwnd, &a) && a.map_state == IsViewable) {
        XSetInputFocus(XDpy(), (Window)hwnd, RevertToParent, CurrentTime);
        XSync(XDpy(), False);
    }
    pthread_mutex_unlock(&g_lock);
    return prev;
}

EXPORT BOOL WINAPI BringWindowToTop(HWND hwnd)
{
    BOOL r;
    pthread_mutex_lock(&g_lock);
    r = XExists((Window)hwnd, NULL);
    if (r) {
        XRaiseWindow(XDpy(), (Window)hwnd);
        XSync(XDpy(), False);
    }
    pthread_mutex_unlock(&g_lock);
    return r;
}

EXPORT BOOL WINAPI SetForegroundWindow(HWND hwnd)
{
    XWindowAttributes a;
    BOOL r = FALSE;

    pthread_mutex_lock(&g_lock);
    if (XExists((Window)hwnd, &a) && a.map_state == IsViewable) {
        XRaiseWindow(XDpy(), (Window)hwnd);
        XSetInputFocus(XDpy(), (Window)hwnd, RevertToParent, CurrentTime);
        XSync(XDpy(), False);
        g_lastForeground = (Window)hwnd;
        r = TRUE;
    }
    pthread_mutex_unlock(&g_lock);
    return r;
}

/* The active window of a thread that is not in front does not take the focus from the program
 * in front, as on Windows: only the foreground window's own thread may move it. */
EXPORT HWND WINAPI SetActiveWindow(HWND hwnd)
{
    HWND prev = GetForegroundWindow();
    WND *w;
    BOOL own;

    pthread_mutex_lock(&g_lock);
    w = prev ? FindWnd(prev) : NULL;
    own = w != NULL && w->queue == ThreadQueue() && FindWnd(hwnd) != NULL;
    pthread_mutex_unlock(&g_lock);
    if (own) {
        SetForegroundWindow(hwnd);
    }
    return prev;
}

EXPORT BOOL WINAPI ShowWindow(HWND hwnd, int cmd)
{
    XWindowAttributes a;
    BOOL wasVisible = FALSE;

    pthread_mutex_lock(&g_lock);
    if (XExists((Window)hwnd, &a)) {
        wasVisible = a.map_state == IsViewable;
        if (cmd == SW_HIDE) {
            XUnmapWindow(XDpy(), (Window)hwnd);
        } else if (cmd == SW_MINIMIZE || cmd == SW_SHOWMINIMIZED || cmd == SW_SHOWMINNOACTIVE) {
            XIconifyWindow(XDpy(), (Window)hwnd, DefaultScreen(XDpy()));
        } else {
            XMapRaised(XDpy(), (Window)hwnd);
        }
        XSync(XDpy(), False);
    }
    pthread_mutex_unlock(&g_lock);
    return wasVisible;
}

/* The program holds no pointer grab of its own. */
EXPORT HWND WINAPI GetCapture(void)
{
    return NULL;
}

EXPORT BOOL WINAPI ReleaseCapture(void)
{
    return TRUE;
}

/* X keeps one focus for all clients: every thread already sees it. */
EXPORT BOOL WINAPI AttachThreadInput(DWORD idAttach, DWORD idAttachTo, BOOL fAttach)
{
    (void)idAttach; (void)idAttachTo; (void)fAttach;
    return TRUE;
}

EXPORT BOOL WINAPI MessageBeep(UINT type)
{
    (void)type;
    pthread_mutex_lock(&g_lock);
    if (XDpy() != NULL) {
        XBell(XDpy(), 0);
        XFlush(XDpy());
    }
    pthread_mutex_unlock(&g_lock);
    return TRUE;
}

/* ------------------------------------------------------------------------------------------
 * Keyboard and mouse (XTest)
 * ---------------------------------------------------------------------------------------- */
static KeySym VkToKeysym(BYTE vk)
{
    static const struct { BYTE vk; KeySym sym; } table[] = {
        { 0x08, XK_BackSpace }, { 0x09, XK_Tab }, { 0x0C, XK_Clear }, { 0x0D, XK_Return },
        { 0x10, XK_Shift_L }, { 0x11, XK_Control_L }, { 0x12, XK_Alt_L }, { 0x13, XK_Pause },
        { 0x14, XK_Caps_Lock }, { 0x15, XK_Hiragana_Katakana }, { 0x19, XK_Zenkaku_Hankaku },
        { 0x1B, XK_Escape }, { 0x1C, XK_Henkan }, { 0x1D, XK_Muhenkan }, { 0x20, XK_space },
        { 0x21, XK_Prior }, { 0x22, XK_Next }, { 0x23, XK_End }, { 0x24, XK_Home },
        { 0x25, XK_Left }, { 0x26, XK_Up }, { 0x27, XK_Right }, { 0x28, XK_Down },
        { 0x2C, XK_Print }, { 0x2D, XK_Insert }, { 0x2E, XK_Delete },
        { 0x5B, XK_Super_L }, { 0x5C, XK_Super_R }, { 0x5D, XK_Menu },
        { 0x6A, XK_KP_Multiply }, { 0x6B, XK_KP_Add }, { 0x6C, XK_KP_Separator },
        { 0x6D, XK_KP_Subtract }, { 0x6E, XK_KP_Decimal }, { 0x6F, XK_KP_Divide },
        { 0x90, XK_Num_Lock }, { 0x91, XK_Scroll_Lock },
        { 0xA0, XK_Shift_L }, { 0xA1, XK_Shift_R }, { 0xA2, XK_Control_L }, { 0xA3, XK_Control_R },
        { 0xA4, XK_Alt_L }, { 0xA5, XK_Alt_R },
        { 0xBA, XK_semicolon }, { 0xBB, XK_equal }, { 0xBC, XK_comma }, { 0xBD, XK_minus },
        { 0xBE, XK_period }, { 0xBF, XK_slash }, { 0xC0, XK_grave }, { 0xDB, XK_bracketleft },
        { 0xDC, XK_backslash }, { 0xDD, XK_bracketright }, { 0xDE, XK_apostrophe },
        { 0xE2, XK_backslash },
    };
    size_t i;

    if (vk >= '0' && vk <= '9') return XK_0 + (vk - '0');
    if (vk >= 'A' && vk <= 'Z') return XK_a + (vk - 'A');
    if (vk >= 0x60 && vk <= 0x69) return XK_KP_0 + (vk - 0x60);
    if (vk >= 0x70 && vk <= 0x87) return XK_F1 + (vk - 0x70);
    for (i = 0; i < sizeof(table) / sizeof(table[0]); i++) {
        if (table[i].vk == vk) return table[i].sym;
    }
    return NoSymbol;
}

static KeyCode VkToKeycode(BYTE vk)
{
    KeySym sym = VkToKeysym(vk);
    return sym == NoSymbol ? 0 : XKeysymToKeycode(XDpy(), sym);
}

/* Keys this program has pressed: the keyboard hook reports them as injected. */
static BOOL g_injected[256];

static void KeyEvent(BYTE vk, DWORD flags)
{
    KeyCode code;

    pthread_mutex_lock(&g_lock);
    if (XDpy() != NULL && (code = VkToKeycode(vk)) != 0) {
        g_injected[vk] = TRUE;
        XTestFakeKeyEvent(XDpy(), code, (flags & KEYEVENTF_KEYUP) ? False : True, CurrentTime);
        XSync(XDpy(), False);
    }
    pthread_mutex_unlock(&g_lock);
}

static void MouseEvent(DWORD flags, LONG dx, LONG dy)
{
    static const struct { DWORD flag; unsigned int button; Bool down; } buttons[] = {
        { MOUSEEVENTF_LEFTDOWN, 1, True }, { MOUSEEVENTF_LEFTUP, 1, False },
        { MOUSEEVENTF_RIGHTDOWN, 3, True }, { MOUSEEVENTF_RIGHTUP, 3, False },
        { MOUSEEVENTF_MIDDLEDOWN, 2, True }, { MOUSEEVENTF_MIDDLEUP, 2, False },
    };
    size_t i;

    pthread_mutex_lock(&g_lock);
    if (XDpy() != NULL) {
        if (flags & MOUSEEVENTF_MOVE) {
            XTestFakeRelativeMotionEvent(XDpy(), dx, dy, CurrentTime);
        }
        for (i = 0; i < sizeof(buttons) / sizeof(buttons[0]); i++) {
            if (flags & buttons[i].flag) {
                XTestFakeButtonEvent(XDpy(), buttons[i].button, buttons[i].down, CurrentTime);
            }
        }
        XSync(XDpy(), False);
    }
    pthread_mutex_unlock(&g_lock);
}

EXPORT BOOL WINAPI keybd_event(BYTE vk, BYTE scan, DWORD flags, uintptr_t extra)
{
    (void)scan; (void)extra;
    KeyEvent(vk, flags);
    return TRUE;
}

EXPORT BOOL WINAPI mouse_event(DWORD flags, LONG dx, LONG dy, DWORD data, uintptr_t extra)
{
    (void)data; (void)extra;
    MouseEvent(flags, dx, dy);
    return TRUE;
}

/* INPUT as Win32 lays it out: type at 0, then the union at the alignment of its pointer
 * member (4 in a 32-bit process, 8 in a 64-bit one). */
EXPORT UINT WINAPI SendInput(UINT n, const BYTE *inputs, int size)
{
    UINT i;
    DWORD type, v[4];

    for (i = 0; i < n; i++) {
        const BYTE *p = inputs + (size_t)i * size;
        memcpy(&type, p, 4);
        memcpy(v, p + sizeof(void *), 16);
        if (type == INPUT_KEYBOARD) {
            KeyEvent((BYTE)(v[0] & 0xFFFF), v[1]);
        } else if (type == INPUT_MOUSE) {
            MouseEvent(v[3], (LONG)v[0], (LONG)v[1]);
        }
    }
    return n;
}

EXPORT LPARAM WINAPI GetMessageExtraInfo(void)
{
    return 0;
}

static BOOL VkDown(const char keys[32], unsigned int mask, BYTE vk)
{
    KeyCode code;

    if (vk == VK_LBUTTON) return (mask & Button1Mask) != 0;
    if (vk == VK_RBUTTON) return (mask & Button3Mask) != 0;
    if (vk == VK_MBUTTON) return (mask & Button2Mask) != 0;
    if (vk == 0x10 || vk == 0x11 || vk == 0x12) {
        return VkDown(keys, mask, (BYTE)(0xA0 + (vk - 0x10) * 2)) || VkDown(keys, mask, (BYTE)(0xA1 + (vk - 0x10) * 2));
    }
    code = VkToKeycode(vk);
    return code != 0 && (keys[code / 8] & (1 << (code % 8))) != 0;
}

static BOOL ReadKeys(char keys[32], unsigned int *mask)
{
    Window r, c;
    int rx, ry, wx, wy;

    *mask = 0;
    if (XDpy() == NULL) return FALSE;
    XQueryKeymap(XDpy(), keys);
    XQueryPointer(XDpy(), Root(), &r, &c, &rx, &ry, &wx, &wy, mask);
    return TRUE;
}

EXPORT SHORT WINAPI GetAsyncKeyState(int vk)
{
    char keys[32];
    unsigned int mask;
    BOOL down;

    pthread_mutex_lock(&g_lock);
    down = ReadKeys(keys, &mask) && VkDown(keys, mask, (BYTE)vk);
    pthread_mutex_unlock(&g_lock);
    return down ? (SHORT)0x8000 : 0;
}

EXPORT SHORT WINAPI GetKeyState(int vk)
{
    return GetAsyncKeyState(vk) ? (SHORT)0xFF80 : 0;
}

EXPORT BOOL WINAPI GetKeyboardState(PBYTE state)
{
    char keys[32];
    unsigned int mask;
    int vk;

    pthread_mutex_lock(&g_lock);
    if (!ReadKeys(keys, &mask)) {
        pthread_mutex_unlock(&g_lock);
        return FALSE;
    }
    for (vk = 0; vk < 256; vk++) {
        state[vk] = VkDown(keys, mask, (BYTE)vk) ? 0x80 : 0;
    }
    pthread_mutex_unlock(&g_lock);
    return TRUE;
}

/* The key state is the X server's: the table set here is not kept. */
EXPORT BOOL WINAPI SetKeyboardState(const BYTE *state)
{
    (void)state;
    return TRUE;
}

/* ------------------------------------------------------------------------------------------
 * Low-level mouse hook: the pointer is watched, and each move or button change is handed to
 * the hook procedure.
 * ---------------------------------------------------------------------------------------- */
typedef struct HOOK { HOOKPROC proc; BOOL stop; pthread_t thread; } HOOK;

static void *MouseHookThread(void *arg)
{
    HOOK *h = arg;
    Window r, c;
    int rx, ry, wx, wy, lastX = -1, lastY = -1;
    unsigned int mask, lastMask = 0;
    MSLLHOOKSTRUCT info;
    static const struct { unsigned int mask; WPARAM down; } buttons[] = {
        { Button1Mask, WM_LBUTTONDOWN }, { Button3Mask, WM_RBUTTONDOWN },
    };
    size_t i;

    while (!h->stop) {
        pthread_mutex_lock(&g_lock);
        mask = lastMask;
        rx = lastX; ry = lastY;
        if (XDpy() != NULL) {
            XQueryPointer(XDpy(), Root(), &r, &c, &rx, &ry, &wx, &wy, &mask);
        }
        pthread_mutex_unlock(&g_lock);
        memset(&info, 0, sizeof(info));
        info.pt.x = rx;
        info.pt.y = ry;
        if (lastX >= 0 && (rx != lastX || ry != lastY)) {
            h->proc(HC_ACTION, WM_MOUSEMOVE, (LPARAM)&info);
        }
        for (i = 0; i < sizeof(buttons) / sizeof(buttons[0]); i++) {
            if ((mask ^ lastMask) & buttons[i].mask) {
                h->proc(HC_ACTION, (mask & buttons[i].mask) ? buttons[i].down : buttons[i].down + 1, (LPARAM)&info);
            }
        }
        lastX = rx; lastY = ry; lastMask = mask;
        usleep(20000);
    }
    return NULL;
}

/* Low-level keyboard hook: the key map is watched, and each key that goes down or up is handed
 * to the hook procedure, flagged as injected when this program pressed it. */
static void *KeyboardHookThread(void *arg)
{
    HOOK *h = arg;
    char keys[32];
    unsigned int mask;
    BOOL last[256], down[256], injected[256], ok;
    KBDLLHOOKSTRUCT info;
    int vk;

    memset(last, 0, sizeof(last));
    while (!h->stop) {
        pthread_mutex_lock(&g_lock);
        ok = ReadKeys(keys, &mask);
        for (vk = 0; vk < 256; vk++) {
            down[vk] = ok && vk >= 8 && VkToKeysym((BYTE)vk) != NoSymbol && VkDown(keys, mask, (BYTE)vk);
            injected[vk] = g_injected[vk];
            if (last[vk] && !down[vk]) g_injected[vk] = FALSE;
        }
        pthread_mutex_unlock(&g_lock);
        for (vk = 0; vk < 256; vk++) {
            if (down[vk] != last[vk]) {
                memset(&info, 0, sizeof(info));
                info.vkCode = (DWORD)vk;
                info.flags = injected[vk] ? LLKHF_INJECTED : 0;
                h->proc(HC_ACTION, down[vk] ? WM_KEYDOWN : WM_KEYUP, (LPARAM)&info);
                last[vk] = down[vk];
            }
        }
        usleep(5000);    /* a key tapped by a program stays down for a few ms only */
    }
    return NULL;
}

EXPORT HHOOK WINAPI SetWindowsHookExA(int idHook, HOOKPROC proc, HINSTANCE hmod, DWORD threadId)
{
    HOOK *h;

    (void)hmod; (void)threadId;
    if ((idHook != WH_MOUSE_LL && idHook != WH_KEYBOARD_LL) || proc == NULL) {
        return NULL;
    }
    h = calloc(1, sizeof(HOOK));
    h->proc = proc;
    if (pthread_create(&h->thread, NULL, idHook == WH_MOUSE_LL ? MouseHookThread : KeyboardHookThread, h) != 0) {
        free(h);
        return NULL;
    }
    return (HHOOK)h;
}

EXPORT BOOL WINAPI UnhookWindowsHookEx(HHOOK hook)
{
    HOOK *h = (HOOK *)hook;

    if (h == NULL) {
        return FALSE;
    }
    h->stop = TRUE;
    pthread_join(h->thread, NULL);
    free(h);
    return TRUE;
}

EXPORT LRESULT WINAPI CallNextHookEx(HHOOK hook, int nCode, WPARAM wParam, LPARAM lParam)
{
    (void)hook; (void)nCode; (void)wParam; (void)lParam;
    return 0;
}

/* ------------------------------------------------------------------------------------------
 * Geometry and painting of the program's windows
 * ---------------------------------------------------------------------------------------- */
EXPORT BOOL WINAPI MoveWindow(HWND hwnd, int x, int y, int width, int height, BOOL repaint)
{
    WND *w;

    pthread_mutex_lock(&g_lock);
    if (XExists((Window)hwnd, NULL)) {
        XMoveResizeWindow(XDpy(), (Window)hwnd, x, y, width > 0 ? width : 1, height > 0 ? height : 1);
        if (repaint && (w = FindWnd(hwnd)) != NULL) {
            w->invalid = TRUE;
        }
        XFlush(XDpy());
    }
    pthread_mutex_unlock(&g_lock);
    return TRUE;
}

EXPORT BOOL WINAPI GetClientRect(HWND hwnd, LPRECT rc)
{
    XWindowAttributes a;
    BOOL r;

    pthread_mutex_lock(&g_lock);
    r = XExists((Window)hwnd, &a);
    rc->left = rc->top = 0;
    rc->right = r ? a.width : 0;
    rc->bottom = r ? a.height : 0;
    pthread_mutex_unlock(&g_lock);
    return r;
}

EXPORT BOOL WINAPI InvalidateRect(HWND hwnd, const RECT *rc, BOOL erase)
{
    WND *w;

    (void)rc; (void)erase;
    pthread_mutex_lock(&g_lock);
    if ((w = FindWnd(hwnd)) != NULL) {
        w->invalid = TRUE;
        pthread_cond_broadcast(&g_cond);
    }
    pthread_mutex_unlock(&g_lock);
    return w != NULL;
}

EXPORT BOOL WINAPI GetUpdateRect(HWND hwnd, LPRECT rc, BOOL erase)
{
    WND *w;
    BOOL invalid;

    (void)erase;
    pthread_mutex_lock(&g_lock);
    w = FindWnd(hwnd);
    invalid = w != NULL && w->invalid;
    pthread_mutex_unlock(&g_lock);
    if (rc) {
        GetClientRect(hwnd, rc);
    }
    return invalid;
}

EXPORT BOOL WINAPI UpdateWindow(HWND hwnd)
{
    if (GetUpdateRect(hwnd, NULL, FALSE)) {
        SendMessage(hwnd, WM_PAINT, 0, 0);
    }
    return TRUE;
}

EXPORT HDC WINAPI GetDC(HWND hwnd)
{
    HDC hdc;

    pthread_mutex_lock(&g_lock);
    hdc = XExists((Window)hwnd, NULL) ? X11CreateDC((Window)hwnd) : NULL;
    pthread_mutex_unlock(&g_lock);
    return hdc;
}

EXPORT int WINAPI ReleaseDC(HWND hwnd, HDC hdc)
{
    (void)hwnd;
    pthread_mutex_lock(&g_lock);
    X11DeleteDC(hdc);
    pthread_mutex_unlock(&g_lock);
    return 1;
}

EXPORT HDC WINAPI BeginPaint(HWND hwnd, LPPAINTSTRUCT ps)
{
    WND *w;

    memset(ps, 0, sizeof(*ps));
    pthread_mutex_lock(&g_lock);
    if ((w = FindWnd(hwnd)) != NULL) {
        w->invalid = FALSE;
    }
    pthread_mutex_unlock(&g_lock);
    GetClientRect(hwnd, &ps->rcPaint);
    ps->hdc = GetDC(hwnd);
    return ps->hdc;
}

EXPORT BOOL WINAPI EndPaint(HWND hwnd, const PAINTSTRUCT *ps)
{
    ReleaseDC(hwnd, ps->hdc);
    return TRUE;
}

EXPORT BOOL WINAPI GetCursorPos(POINT *pt)
{
    Window r, c;
    int wx, wy;
    unsigned int mask;
    BOOL ok = FALSE;

    pthread_mutex_lock(&g_lock);
    if (XDpy() != NULL) {
        ok = XQueryPointer(XDpy(), Root(), &r, &c, (int *)&pt->x, (int *)&pt->y, &wx, &wy, &mask);
    }
    pthread_mutex_unlock(&g_lock);
    return ok;
}

/* The deepest window under the point (screen coordinates). */
EXPORT HWND WINAPI WindowFromPoint(POINT pt)
{
    Window from, child, found = 0;
    int x, y;

    pthread_mutex_lock(&g_lock);
    if (XDpy() != NULL) {
        from = Root();
        while (XTranslateCoordinates(XDpy(), Root(), from, pt.x, pt.y, &x, &y, &child) && child != 0) {
            found = from = child;
        }
    }
    pthread_mutex_unlock(&g_lock);
    return (HWND)found;
}

EXPORT int WINAPI GetSystemMetrics(int index)
{
    int r = 0;

    pthread_mutex_lock(&g_lock);
    if (XDpy() != NULL) {
        if (index == SM_CXSCREEN) r = DisplayWidth(XDpy(), DefaultScreen(XDpy()));
        if (index == SM_CYSCREEN) r = DisplayHeight(XDpy(), DefaultScreen(XDpy()));
    }
    pthread_mutex_unlock(&g_lock);
    return r;
}
