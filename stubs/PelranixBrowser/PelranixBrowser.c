/*
 * PelranixBrowser.c -- stand-in for PelranixBrowser, another program the keyboard starts and
 * talks to; it is no browser. Built to PelranixBrowser.exe beside the keyboard.
 *
 * An X window whose class is "PelranixBrowser" shows (and PelranixBrowser.log keeps) every
 * command the keyboard sends over the PelranixToBrowser block (Set ..., Go TopMenu,
 * Event Click/Next/Back/Url, Start/Stop Scan, Exit), each answered "OK"; "Exit" or closing the
 * window ends it. Started with --stdin, each line read from standard input is sent to the
 * keyboard over the BrowserToPelranix block, as a command line (a macro) or, written as
 * UrlPredStudy(title<TAB>url), a URL to study; the keyboard's answer (OK or NG) is shown too.
 */
#define _GNU_SOURCE
#include <fcntl.h>
#include <stdarg.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <unistd.h>
#include <X11/Xlib.h>
#include <X11/Xutil.h>
#include <X11/Xatom.h>

/* PelranixComnMem */
int PelranixMemInit(void);
int PelranixMemCreateEx(const char *id, int memSize1, int memSize2);
int PelranixMemRelease(int handler);
int PelranixMemRead(int handler, char *readData, int readSize);
int PelranixMemWrite(int handler, const char *writeData, int overWrite);

#define LINES 18
#define BUFSIZE (1024 * 10)

static Display *dpy;
static Window win;
static char lines[LINES][256];
static int nLines = 0;
static FILE *logFile;

static void Show(const char *fmt, ...)
{
    char text[BUFSIZE];
    va_list ap;
    int i;

    va_start(ap, fmt);
    vsnprintf(text, sizeof(text), fmt, ap);
    va_end(ap);
    fprintf(logFile, "%s\n", text);
    fflush(logFile);
    printf("%s\n", text);
    fflush(stdout);
    if (nLines == LINES) {
        for (i = 1; i < LINES; i++) strcpy(lines[i - 1], lines[i]);
        nLines--;
    }
    snprintf(lines[nLines++], sizeof(lines[0]), "%.255s", text);
    XClearArea(dpy, win, 0, 0, 0, 0, True);
}

static void Draw(void)
{
    GC gc = DefaultGC(dpy, DefaultScreen(dpy));
    int i;

    XSetForeground(dpy, gc, BlackPixel(dpy, DefaultScreen(dpy)));
    for (i = 0; i < nLines; i++) {
        XDrawString(dpy, win, gc, 6, 16 + i * 15, lines[i], (int)strlen(lines[i]));
    }
}

int main(int argc, char **argv)
{
    int toBrowser, toKeyboard, n, readStdin = argc > 1 && strcmp(argv[1], "--stdin") == 0;
    char buf[BUFSIZE], line[BUFSIZE], *p, *end;
    size_t used = 0;
    XClassHint hint = { "PelranixBrowser", "PelranixBrowser" };
    Atom del;
    long pid = getpid();
    XEvent ev;

    if ((dpy = XOpenDisplay(NULL)) == NULL) {
        fprintf(stderr, "PelranixBrowser: no display\n");
        return 1;
    }
    logFile = fopen("PelranixBrowser.log", "a");
    if (logFile == NULL) logFile = stderr;
    PelranixMemInit();
    toBrowser = PelranixMemCreateEx("PelranixToBrowser", 0, 0);
    toKeyboard = PelranixMemCreateEx("BrowserToPelranix", 0, 0);
    if (toBrowser < 0 || toKeyboard < 0) {
        fprintf(stderr, "PelranixBrowser: no shared memory\n");
        return 1;
    }
    win = XCreateSimpleWindow(dpy, DefaultRootWindow(dpy), 0, 0, 520, 290, 1,
                              BlackPixel(dpy, 0), WhitePixel(dpy, 0));
    XSetClassHint(dpy, win, &hint);
    XStoreName(dpy, win, "PelranixBrowser");
    XChangeProperty(dpy, win, XInternAtom(dpy, "_NET_WM_PID", False), XA_CARDINAL, 32, PropModeReplace,
                    (unsigned char *)&pid, 1);
    del = XInternAtom(dpy, "WM_DELETE_WINDOW", False);
    XSetWMProtocols(dpy, win, &del, 1);
    XSelectInput(dpy, win, ExposureMask | StructureNotifyMask);
    XMapRaised(dpy, win);
    XSync(dpy, False);
    XSetInputFocus(dpy, win, RevertToParent, CurrentTime);
    if (readStdin) {
        fcntl(0, F_SETFL, fcntl(0, F_GETFL) | O_NONBLOCK);
    }
    Show("PelranixBrowser (stand-in) pid %ld", pid);

    for (;;) {
        while (XPending(dpy)) {
            XNextEvent(dpy, &ev);
            if (ev.type == Expose && ev.xexpose.count == 0) Draw();
            if (ev.type == ClientMessage && (Atom)ev.xclient.data.l[0] == del) goto done;
        }
        /* a command from the keyboard */
        if ((n = PelranixMemRead(toBrowser, buf, sizeof(buf))) > 0) {
            for (p = buf; *p; p = end + (*end != 0)) {
                end = p + strcspn(p, "\n");
                if (end > p) Show("recv: %.*s", (int)(end - p), p);
                if (strncmp(p, "Exit", 4) == 0) {
                    PelranixMemWrite(toBrowser, "OK\n", 1);
                    goto done;
                }
            }
            PelranixMemWrite(toBrowser, "OK\n", 1);
        }
        /* the keyboard's answer to what was sent */
        if ((n = PelranixMemRead(toKeyboard, buf, sizeof(buf))) > 0) {
            buf[strcspn(buf, "\n")] = 0;
            Show("answer: %s", buf);
        }
        /* a line to send */
        if (readStdin && (n = (int)read(0, line + used, sizeof(line) - used - 1)) > 0) {
            used += n;
            line[used] = 0;
            while ((end = strchr(line, '\n')) != NULL) {
                *end = 0;
                if (line[0]) {
                    PelranixMemWrite(toKeyboard, line, 1);
                    Show("send: %s", line);
                }
                memmove(line, end + 1, strlen(end + 1) + 1);
                used = strlen(line);
            }
        }
        usleep(50000);
    }
done:
    Show("PelranixBrowser ends");
    PelranixMemRelease(toBrowser);
    PelranixMemRelease(toKeyboard);
    XCloseDisplay(dpy);
    return 0;
}
