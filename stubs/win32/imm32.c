/*
 * imm32.c -- stand-in for the Windows imm32.dll (built to libimm32.so): the input method's
 * conversion list for a reading, handed to Anthy (Debian's libanthy), the Japanese input
 * method engine this system has.
 */
#include <stdlib.h>
#include <string.h>
#include <anthy/anthy.h>
#include "windows.h"

#define EXPORT __attribute__((visibility("default")))

#define MAX_CAND 64
#define CAND_LEN 256

/* The whole reading as one segment, and its candidates; the number of candidates. */
static int Convert(LPCSTR src, char cand[MAX_CAND][CAND_LEN])
{
    static int init = 0;
    anthy_context_t ac;
    struct anthy_conv_stat cs;
    struct anthy_segment_stat ss;
    int n = 0, i, guard;

    if (!init) {
        if (anthy_init() != 0) return 0;
        init = 1;
    }
    if ((ac = anthy_create_context()) == NULL) return 0;
    anthy_context_set_encoding(ac, ANTHY_UTF8_ENCODING);
    if (anthy_set_string(ac, src) == 0 && anthy_get_stat(ac, &cs) == 0) {
        for (guard = 0; cs.nr_segment > 1 && guard < 64; guard++) {
            anthy_resize_segment(ac, 0, 1);
            anthy_get_stat(ac, &cs);
        }
        if (anthy_get_segment_stat(ac, 0, &ss) == 0) {
            for (i = 0; i < ss.nr_candidate && n < MAX_CAND; i++) {
                if (anthy_get_segment(ac, 0, i, cand[n], CAND_LEN) > 0) n++;
            }
        }
    }
    anthy_release_context(ac);
    return n;
}

EXPORT HIMC WINAPI ImmGetContext(HWND hwnd)
{
    (void)hwnd;
    return (HIMC)1;
}

EXPORT BOOL WINAPI ImmReleaseContext(HWND hwnd, HIMC himc)
{
    (void)hwnd; (void)himc;
    return TRUE;
}

/* GCL_CONVERSION: the conversions of a reading as a CANDIDATELIST; with no buffer, its size. */
EXPORT DWORD WINAPI ImmGetConversionListA(HKL hkl, HIMC himc, LPCSTR src, LPCANDIDATELIST dst, DWORD len, UINT flag)
{
    char (*cand)[CAND_LEN] = malloc(MAX_CAND * CAND_LEN);
    int n, i;
    DWORD size, offset;

    (void)hkl; (void)himc;
    if (src == NULL || flag != GCL_CONVERSION) {
        free(cand);
        return 0;
    }
    n = Convert(src, cand);
    size = offsetof(CANDIDATELIST, dwOffset) + sizeof(DWORD) * (n ? n : 1);
    for (i = 0; i < n; i++) size += (DWORD)strlen(cand[i]) + 1;
    if (dst != NULL && len >= size) {
        memset(dst, 0, size);
        dst->dwSize = size;
        dst->dwStyle = IME_CAND_READ;
        dst->dwCount = (DWORD)n;
        dst->dwPageSize = (DWORD)n;
        offset = offsetof(CANDIDATELIST, dwOffset) + sizeof(DWORD) * (n ? n : 1);
        for (i = 0; i < n; i++) {
            dst->dwOffset[i] = offset;
            strcpy((char *)dst + offset, cand[i]);
            offset += (DWORD)strlen(cand[i]) + 1;
        }
    } else if (dst != NULL) {
        size = 0;
    }
    free(cand);
    return size;
}
