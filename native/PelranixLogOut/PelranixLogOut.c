/*
 * PelranixLogOut.c -- PelranixLogOut.dll: the log file, the input counters and the event log.
 * Each file is appended to, a line an entry, starting with the date and time.
 */
#include <windows.h>
#include <pthread.h>
#include <stdio.h>
#include <string.h>
#include <time.h>
#include <sys/time.h>

#define EXPORT __attribute__((visibility("default")))

/* counter kinds (PelranixLogOut.cs) */
#define PELRANIX_COUNTER_CLICK   0x0001
#define PELRANIX_COUNTER_CHAR    0x0002
#define PELRANIX_COUNTER_CHARBS  0x0004

static pthread_mutex_t g_lock = PTHREAD_MUTEX_INITIALIZER;
static BOOL g_bInit = FALSE;
static BOOL g_bLoggingMode = FALSE;
static BOOL g_bCounterMode = FALSE;
static BOOL g_bEvtLogMode = FALSE;
static char g_szLogFile[MAX_PATH];
static char g_szCounterFile[MAX_PATH];
static char g_szEvtLogFile[MAX_PATH];
static int g_nClick = 0;
static int g_nChar = 0;
static int g_nCharBS = 0;

static UINT GetName(const char *name, LPSTR buf)
{
    if (buf) strcpy(buf, name);
    return (UINT)strlen(name);
}

static BOOL SetName(char *name, LPCSTR value)
{
    snprintf(name, MAX_PATH, "%s", value ? value : "");
    return TRUE;
}

/* Appends "date time<TAB>text" to file; FALSE when it cannot be written. */
static BOOL AppendLine(const char *file, const char *text)
{
    FILE *fp;
    struct timeval tv;
    struct tm tm;

    if (file[0] == 0 || (fp = fopen(file, "a")) == NULL) {
        return FALSE;
    }
    gettimeofday(&tv, NULL);
    localtime_r(&tv.tv_sec, &tm);
    fprintf(fp, "%04d/%02d/%02d %02d:%02d:%02d.%03d\t%s\n", tm.tm_year + 1900, tm.tm_mon + 1, tm.tm_mday,
            tm.tm_hour, tm.tm_min, tm.tm_sec, (int)(tv.tv_usec / 1000), text);
    fclose(fp);
    return TRUE;
}

EXPORT BOOL WINAPI LogInitCheck(void) { return g_bInit; }
EXPORT BOOL WINAPI GetLoggingMode(void) { return g_bLoggingMode; }
EXPORT BOOL WINAPI SetLoggingMode(BOOL Mode) { g_bLoggingMode = Mode; return TRUE; }
EXPORT BOOL WINAPI GetCounterMode(void) { return g_bCounterMode; }
EXPORT BOOL WINAPI SetCounterMode(BOOL Mode) { g_bCounterMode = Mode; return TRUE; }
EXPORT BOOL WINAPI GetEvtLogMode(void) { return g_bEvtLogMode; }
EXPORT BOOL WINAPI SetEvtLogMode(BOOL Mode) { g_bEvtLogMode = Mode; return TRUE; }
EXPORT UINT WINAPI GetLogFile(LPSTR LogFileName) { return GetName(g_szLogFile, LogFileName); }
EXPORT BOOL WINAPI SetLogFile(LPCSTR LogFileName) { return SetName(g_szLogFile, LogFileName); }
EXPORT UINT WINAPI GetCounterFile(LPSTR CounterFilename) { return GetName(g_szCounterFile, CounterFilename); }
EXPORT BOOL WINAPI SetCounterFile(LPCSTR CounterFilename) { return SetName(g_szCounterFile, CounterFilename); }
EXPORT UINT WINAPI GetEvtLogFile(LPSTR LogFileName) { return GetName(g_szEvtLogFile, LogFileName); }
EXPORT BOOL WINAPI SetEvtLogFile(LPCSTR LogFileName) { return SetName(g_szEvtLogFile, LogFileName); }

EXPORT BOOL WINAPI LogInit(void)
{
    pthread_mutex_lock(&g_lock);
    g_bInit = TRUE;
    g_nClick = g_nChar = g_nCharBS = 0;
    pthread_mutex_unlock(&g_lock);
    return TRUE;
}

EXPORT BOOL WINAPI LogFinish(void)
{
    pthread_mutex_lock(&g_lock);
    g_bInit = FALSE;
    pthread_mutex_unlock(&g_lock);
    return TRUE;
}

EXPORT BOOL WINAPI WriteLog(LPCSTR type, LPCSTR msg)
{
    char text[4096];
    BOOL r = FALSE;

    pthread_mutex_lock(&g_lock);
    if (g_bInit && g_bLoggingMode) {
        snprintf(text, sizeof(text), "%s\t%s", type ? type : "", msg ? msg : "");
        r = AppendLine(g_szLogFile, text);
    }
    pthread_mutex_unlock(&g_lock);
    return r;
}

/* Counts one input of the kinds in type; reset writes the counts to the counter file and
 * starts again. Returns the number of inputs counted so far. */
EXPORT int WINAPI AddCounter(UINT type, BOOL reset)
{
    char text[256];
    int total;

    pthread_mutex_lock(&g_lock);
    if (g_bInit && g_bCounterMode) {
        if (type & PELRANIX_COUNTER_CLICK) g_nClick++;
        if (type & PELRANIX_COUNTER_CHAR) g_nChar++;
        if (type & PELRANIX_COUNTER_CHARBS) g_nCharBS++;
    }
    total = g_nClick + g_nChar + g_nCharBS;
    if (g_bInit && g_bCounterMode && reset) {
        snprintf(text, sizeof(text), "Click=%d\tChar=%d\tBS=%d", g_nClick, g_nChar, g_nCharBS);
        AppendLine(g_szCounterFile, text);
        g_nClick = g_nChar = g_nCharBS = 0;
    }
    pthread_mutex_unlock(&g_lock);
    return total;
}

static BOOL EvtLine(const char *text)
{
    BOOL r = FALSE;

    pthread_mutex_lock(&g_lock);
    if (g_bInit && g_bEvtLogMode) {
        r = AppendLine(g_szEvtLogFile, text);
    }
    pthread_mutex_unlock(&g_lock);
    return r;
}

EXPORT BOOL WINAPI WriteEvtLog(LPCSTR pMsgType, LPCSTR pMessage)
{
    char text[4096];

    snprintf(text, sizeof(text), "%s\t%s", pMsgType ? pMsgType : "", pMessage ? pMessage : "");
    return EvtLine(text);
}

EXPORT BOOL WINAPI WriteKeyEvtLog(LPCSTR pMsgType, UINT wParam, UINT lParam)
{
    char text[256];

    snprintf(text, sizeof(text), "%s\tVK=0x%02X\tFlags=0x%04X", pMsgType ? pMsgType : "", wParam, lParam);
    return EvtLine(text);
}

EXPORT BOOL WINAPI WriteMouseEvtLog(LPCSTR pMsgType, UINT wParam, UINT mouse_x, UINT mouse_y)
{
    char text[256];

    snprintf(text, sizeof(text), "%s\tFlags=0x%04X\tX=%d\tY=%d", pMsgType ? pMsgType : "", wParam, (int)mouse_x, (int)mouse_y);
    return EvtLine(text);
}
