/*
 * PelranixReadSettings.c -- PelranixReadSettings.dll: the keyboard's settings.
 *
 * Two files of Tag="value" lines ('#' starts a comment line), UTF-8: the master file with
 * every setting, and the base file whose values are taken over the master's.
 */
#include <windows.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <strings.h>

#define EXPORT __attribute__((visibility("default")))

#define MAX_SETTING 128
#define MAX_LINE    2048

typedef struct {
    char *tag;
    char *value;
} SETTING;

static SETTING g_Setting[MAX_SETTING];
static int g_nSetting = 0;
static BOOL g_bInit = FALSE;
static char g_szSettingFile[MAX_PATH];
static char g_szSettingMasterFile[MAX_PATH];

static void SettingClear(void)
{
    int i;

    for (i = 0; i < g_nSetting; i++) {
        free(g_Setting[i].tag);
        free(g_Setting[i].value);
    }
    g_nSetting = 0;
}

static void SettingSet(const char *tag, const char *value)
{
    int i;

    for (i = 0; i < g_nSetting; i++) {
        if (strcmp(g_Setting[i].tag, tag) == 0) {
            free(g_Setting[i].value);
            g_Setting[i].value = strdup(value);
            return;
        }
    }
    if (g_nSetting < MAX_SETTING) {
        g_Setting[g_nSetting].tag = strdup(tag);
        g_Setting[g_nSetting].value = strdup(value);
        g_nSetting++;
    }
}

/* Reads Tag="value" lines; FALSE when the file cannot be opened. */
static BOOL SettingReadFile(LPCSTR fileName)
{
    FILE *fp;
    char line[MAX_LINE];
    char *eq, *tag, *value, *end;

    if (fileName == NULL || (fp = fopen(fileName, "r")) == NULL) {
        return FALSE;
    }
    while (fgets(line, sizeof(line), fp) != NULL) {
        line[strcspn(line, "\r\n")] = 0;
        tag = line + strspn(line, " \t");
        if (*tag == '#' || *tag == 0 || (eq = strchr(tag, '=')) == NULL) {
            continue;
        }
        for (end = eq; end > tag && (end[-1] == ' ' || end[-1] == '\t'); end--) ;
        *end = 0;
        value = eq + 1 + strspn(eq + 1, " \t");
        end = value + strlen(value);
        while (end > value && (end[-1] == ' ' || end[-1] == '\t')) *--end = 0;
        if (*value == '"') {
            value++;
            if (end > value && end[-1] == '"') end[-1] = 0;
        }
        SettingSet(tag, value);
    }
    fclose(fp);
    return TRUE;
}

static const char *SettingGet(const char *tag)
{
    int i;

    for (i = 0; i < g_nSetting; i++) {
        if (strcmp(g_Setting[i].tag, tag) == 0) {
            return g_Setting[i].value;
        }
    }
    return NULL;
}

static LPCSTR GetStr(const char *tag)
{
    const char *v = SettingGet(tag);
    return v ? v : "";
}

static int GetInt(const char *tag, int def)
{
    const char *v = SettingGet(tag);
    return (v && *v) ? (int)strtol(v, NULL, 0) : def;
}

static BOOL GetBool(const char *tag)
{
    const char *v = SettingGet(tag);
    return v && (strcasecmp(v, "true") == 0 || strcasecmp(v, "on") == 0 || atoi(v) != 0);
}

/*----------------------------------------------------------------------------
 * initialise / read / finish
 *--------------------------------------------------------------------------*/
EXPORT BOOL WINAPI SettingInit(void)
{
    SettingClear();
    g_bInit = TRUE;
    return TRUE;
}

/* The master file first, then the base file over it; both must be there. */
EXPORT BOOL WINAPI PelranixReadSettings(LPCSTR SettingFilename, LPCSTR SettingMasterFilename)
{
    if (!g_bInit) {
        return FALSE;
    }
    SettingClear();
    snprintf(g_szSettingFile, sizeof(g_szSettingFile), "%s", SettingFilename ? SettingFilename : "");
    snprintf(g_szSettingMasterFile, sizeof(g_szSettingMasterFile), "%s", SettingMasterFilename ? SettingMasterFilename : "");
    if (!SettingReadFile(SettingMasterFilename)) {
        return FALSE;
    }
    return SettingReadFile(SettingFilename);
}

EXPORT UINT WINAPI GetSettingFile(LPSTR SettingFilename)
{
    if (SettingFilename) strcpy(SettingFilename, g_szSettingFile);
    return (UINT)strlen(g_szSettingFile);
}

EXPORT UINT WINAPI GetSettingMasterFile(LPSTR SettingFilename)
{
    if (SettingFilename) strcpy(SettingFilename, g_szSettingMasterFile);
    return (UINT)strlen(g_szSettingMasterFile);
}

EXPORT BOOL WINAPI SettingFinish(void)
{
    SettingClear();
    g_bInit = FALSE;
    return TRUE;
}

/*----------------------------------------------------------------------------
 * settings
 *--------------------------------------------------------------------------*/
#define SP_STR(name)        EXPORT LPCSTR WINAPI SPGet##name(void) { return GetStr(#name); }
#define SP_INT(name, def)   EXPORT int WINAPI SPGet##name(void) { return GetInt(#name, def); }
#define SP_BOOL(name)       EXPORT BOOL WINAPI SPGet##name(void) { return GetBool(#name); }

SP_INT(PelranixMaxCandidates, 10)
SP_STR(LogFile)
SP_STR(CounterFile)
SP_BOOL(LoggingMode)
SP_BOOL(CounterMode)
SP_STR(EvtLogFile)
SP_BOOL(EvtLogMode)
SP_STR(KillOnQuit)
SP_INT(KillProcessWait, 5)
SP_STR(ProcessOnQuit)
SP_STR(PelranixBrowserKeyCfg)
SP_STR(PelranixBrowserHome)
SP_STR(PelranixBrowserMacroAtInput)
SP_STR(PelranixBrowserMacroAtInputEnd)
SP_STR(PelranixBrowserMacroAtEnd)
SP_INT(PelranixBrowserScanSpeed, 10)
SP_STR(PelranixBrowserFontSize)
SP_BOOL(PelranixBrowserFontBold)
SP_INT(TimerInterval, 10)
SP_INT(TimerCtDefault, -8)
SP_INT(LockInterval, 10)
SP_INT(LockIntervalSlow, 20)
SP_INT(LockIntervalQuick, 5)
SP_BOOL(TimerFlag)
SP_BOOL(HardKeyFlag)
SP_BOOL(HardKeyboardOpt)
SP_BOOL(MultiSwitch)
SP_INT(HK_Active_Mode, 0)
SP_INT(HK_Eiji_Mode, 0)
SP_INT(HK_Mode, 0)
SP_INT(HK_InputMode, 0)
SP_INT(HK_Kanji, 0)
SP_INT(HK_Kigou, 0)
SP_INT(HK_Tango, 0)
SP_INT(HK_dakuten, 0)
SP_INT(HK_handakuten, 0)
SP_INT(HK_Smallkana, 0)
SP_STR(KeyCfgFile)
SP_STR(ColorCfgFile)
SP_STR(TransDir)
SP_STR(OperationDir)
SP_STR(UrlPredDir)
SP_INT(PelranixPressKey, 0)
SP_INT(PelranixPressKey2, 0)
SP_INT(PelranixPressKey3, 0)
SP_INT(PelranixPressKey4, 0)
SP_INT(PelranixPressKey5, 0)
SP_INT(PelranixSameGroupMax, 2)
SP_BOOL(PelranixMouseOnScan)
SP_BOOL(BeepMode)
SP_INT(OsType, 0)
SP_INT(ImeMode, 0)
SP_INT(CandidateMode, 0)
SP_INT(PelranixWindPos, 0)
SP_INT(DesktopPos, 0)
SP_INT(MouseMoveValue, 10)
