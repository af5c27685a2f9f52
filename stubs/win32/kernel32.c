/*
 * kernel32.c -- stand-in for the Windows kernel32.dll (built to libkernel32.so).
 *
 * The few kernel calls the program makes, handed to Linux: thread ids are the kernel's,
 * WinExec starts the command line through /bin/sh, and the system says it is Windows 7
 * (6.1), the newest version the program knows.
 */
#define _GNU_SOURCE
#include <spawn.h>
#include <string.h>
#include <unistd.h>
#include <sys/syscall.h>
#include "windows.h"

#define EXPORT __attribute__((visibility("default")))

extern char **environ;

EXPORT DWORD WINAPI GetCurrentThreadId(void)
{
    return (DWORD)syscall(SYS_gettid);
}

/* Starts the command line; like Windows it returns a value above 31 on success. */
EXPORT UINT WINAPI WinExec(LPCSTR cmdLine, UINT cmdShow)
{
    pid_t pid;
    char *argv[] = { "/bin/sh", "-c", (char *)cmdLine, NULL };

    (void)cmdShow;
    if (cmdLine == NULL || posix_spawn(&pid, "/bin/sh", NULL, NULL, argv, environ) != 0) {
        return 2;   /* ERROR_FILE_NOT_FOUND */
    }
    return 33;
}

/* The path of the program for NULL; any other handle is no module of this process. */
EXPORT DWORD WINAPI GetModuleFileName(HMODULE module, LPSTR buf, DWORD size)
{
    ssize_t n;

    if (buf == NULL || size == 0) {
        return 0;
    }
    buf[0] = 0;
    if (module != NULL) {
        return 0;
    }
    n = readlink("/proc/self/exe", buf, size - 1);
    if (n < 0) {
        return 0;
    }
    buf[n] = 0;
    return (DWORD)n;
}

EXPORT BOOL WINAPI GetVersionExA(OSVERSIONINFOA *vi)
{
    if (vi == NULL) {
        return FALSE;
    }
    vi->dwMajorVersion = 6;
    vi->dwMinorVersion = 1;
    vi->dwBuildNumber = 7601;
    vi->dwPlatformId = 2;   /* VER_PLATFORM_WIN32_NT */
    strcpy(vi->szCSDVersion, "");
    return TRUE;
}
