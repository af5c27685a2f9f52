/*
 * PelranixComnMem.c -- PelranixComnMem.dll: named shared memory between two processes.
 *
 * One POSIX shared-memory block per id and X display (the session), with a buffer each way. The first process to create
 * the id is side 0 (it writes buffer 0 and reads buffer 1, sized as it asks, 10 KB for a size
 * of 0); the second is side 1 and uses them the other way round. A written text stays until the other side reads
 * it; a process-shared mutex guards the block.
 */
#define _GNU_SOURCE
#include <windows.h>
#include <errno.h>
#include <fcntl.h>
#include <pthread.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <time.h>
#include <unistd.h>
#include <signal.h>
#include <sys/mman.h>
#include <sys/stat.h>

#define EXPORT __attribute__((visibility("default")))

#define PELRANIX_COMNMEM_RESULT_SUCCESS   0
#define PELRANIX_COMNMEM_RESULT_FAILURE   1
#define PELRANIX_COMNMEM_RESULT_READWAIT  2

#define MAX_HANDLE 16
#define DEFAULT_MEMSIZE (1024 * 10)     /* PELRANIX_CMEM_WIDESIZE, for a size given as 0 */

typedef struct {
    pthread_mutex_t lock;
    int ready;              /* set once the creator has laid the block out */
    int used[2];            /* which sides are attached */
    pid_t pid[2];           /* and by which process */
    int size[2];            /* buffer sizes */
    int len[2];             /* unread bytes in each buffer */
} COMNMEM_HEADER;

typedef struct {
    COMNMEM_HEADER *head;
    size_t mapSize;
    int side;
    char name[256];
} COMNMEM;

static COMNMEM g_Mem[MAX_HANDLE];
static BOOL g_bInit = FALSE;
static pthread_mutex_t g_lock = PTHREAD_MUTEX_INITIALIZER;

static char *Buffer(COMNMEM *m, int n)
{
    return (char *)(m->head + 1) + (n == 0 ? 0 : m->head->size[0]);
}

static COMNMEM *Handle(int handler)
{
    return (handler >= 0 && handler < MAX_HANDLE && g_Mem[handler].head != NULL) ? &g_Mem[handler] : NULL;
}

/* Locks the block: waitTime < 0 waits as long as it takes. */
static BOOL Lock(COMNMEM *m, int waitTime)
{
    struct timespec ts;
    int r;

    if (waitTime < 0) {
        r = pthread_mutex_lock(&m->head->lock);
    } else {
        clock_gettime(CLOCK_REALTIME, &ts);
        ts.tv_sec += waitTime / 1000;
        ts.tv_nsec += (long)(waitTime % 1000) * 1000000;
        if (ts.tv_nsec >= 1000000000) { ts.tv_sec++; ts.tv_nsec -= 1000000000; }
        r = pthread_mutex_timedlock(&m->head->lock, &ts);
    }
    if (r == EOWNERDEAD) {
        pthread_mutex_consistent(&m->head->lock);
        r = 0;
    }
    return r == 0;
}

static void Unlock(COMNMEM *m)
{
    pthread_mutex_unlock(&m->head->lock);
}

EXPORT BOOL WINAPI PelranixMemInitCheck(void)
{
    return g_bInit;
}

EXPORT BOOL WINAPI PelranixMemInit(void)
{
    g_bInit = TRUE;
    return TRUE;
}

EXPORT BOOL WINAPI PelranixMemFinish(void)
{
    g_bInit = FALSE;
    return TRUE;
}

/* Opens the block of id (creating it when it is new) and attaches a free side. */
EXPORT int WINAPI PelranixMemCreateEx(LPCSTR id, int memSize1, int memSize2)
{
    COMNMEM *m = NULL;
    COMNMEM_HEADER head;
    pthread_mutexattr_t attr;
    struct stat st;
    size_t mapSize;
    int handler, fd, i, created = 0;

    if (!g_bInit || id == NULL || memSize1 < 0 || memSize2 < 0) {
        return -1;
    }
    if (memSize1 == 0) memSize1 = DEFAULT_MEMSIZE;
    if (memSize2 == 0) memSize2 = DEFAULT_MEMSIZE;
    pthread_mutex_lock(&g_lock);
    for (handler = 0; handler < MAX_HANDLE && g_Mem[handler].head != NULL; handler++) ;
    if (handler == MAX_HANDLE) {
        pthread_mutex_unlock(&g_lock);
        return -1;
    }
    m = &g_Mem[handler];
    /* named objects belong to a session, as on Windows: here the X display */
    snprintf(m->name, sizeof(m->name), "/PelranixComnMem_%s_%s", getenv("DISPLAY") ? getenv("DISPLAY") : "", id);
    for (i = 1; m->name[i]; i++) {
        if (m->name[i] == '/') m->name[i] = '_';
    }
    mapSize = sizeof(COMNMEM_HEADER) + memSize1 + memSize2;
    fd = shm_open(m->name, O_RDWR | O_CREAT | O_EXCL, 0600);
    if (fd >= 0) {
        created = 1;
        if (ftruncate(fd, mapSize) != 0) {
            close(fd);
            shm_unlink(m->name);
            pthread_mutex_unlock(&g_lock);
            return -1;
        }
    } else if ((fd = shm_open(m->name, O_RDWR, 0600)) >= 0) {
        /* the other side's block: wait until it is laid out, then take its size */
        for (i = 0; i < 100; i++) {
            if (fstat(fd, &st) == 0 && (size_t)st.st_size >= sizeof(COMNMEM_HEADER)
                && pread(fd, &head, sizeof(head), 0) == sizeof(head) && head.ready) {
                break;
            }
            usleep(10000);
        }
        if (i == 100) {
            close(fd);
            pthread_mutex_unlock(&g_lock);
            return -1;
        }
        mapSize = sizeof(COMNMEM_HEADER) + head.size[0] + head.size[1];
    } else {
        pthread_mutex_unlock(&g_lock);
        return -1;
    }
    m->head = mmap(NULL, mapSize, PROT_READ | PROT_WRITE, MAP_SHARED, fd, 0);
    close(fd);
    if (m->head == MAP_FAILED) {
        m->head = NULL;
        pthread_mutex_unlock(&g_lock);
        return -1;
    }
    m->mapSize = mapSize;
    if (created) {
        pthread_mutexattr_init(&attr);
        pthread_mutexattr_setpshared(&attr, PTHREAD_PROCESS_SHARED);
        pthread_mutexattr_setrobust(&attr, PTHREAD_MUTEX_ROBUST);
        pthread_mutex_init(&m->head->lock, &attr);
        pthread_mutexattr_destroy(&attr);
        m->head->size[0] = memSize1;
        m->head->size[1] = memSize2;
        __sync_synchronize();
        m->head->ready = 1;
    }
    Lock(m, -1);
    /* a side whose process has ended is free again */
    for (i = 0; i < 2; i++) {
        if (m->head->used[i] && m->head->pid[i] != getpid() && kill(m->head->pid[i], 0) != 0 && errno == ESRCH) {
            m->head->used[i] = 0;
        }
    }
    m->side = m->head->used[0] ? 1 : 0;
    if (m->head->used[m->side]) {
        Unlock(m);
        munmap(m->head, m->mapSize);
        m->head = NULL;
        pthread_mutex_unlock(&g_lock);
        return -1;
    }
    m->head->used[m->side] = 1;
    m->head->pid[m->side] = getpid();
    m->head->len[m->side] = 0;
    Unlock(m);
    pthread_mutex_unlock(&g_lock);
    return handler;
}

/* Detaches; the last side to go removes the block. */
EXPORT BOOL WINAPI PelranixMemRelease(int handler)
{
    COMNMEM *m;
    BOOL last;

    pthread_mutex_lock(&g_lock);
    if ((m = Handle(handler)) == NULL) {
        pthread_mutex_unlock(&g_lock);
        return FALSE;
    }
    Lock(m, -1);
    m->head->used[m->side] = 0;
    last = !m->head->used[1 - m->side];
    Unlock(m);
    if (last) {
        shm_unlink(m->name);
    }
    munmap(m->head, m->mapSize);
    m->head = NULL;
    pthread_mutex_unlock(&g_lock);
    return TRUE;
}

EXPORT int WINAPI PelranixGetMemSizeRead(int handler)
{
    COMNMEM *m = Handle(handler);
    return m ? m->head->size[1 - m->side] : 0;
}

EXPORT int WINAPI PelranixGetMemSizeWrite(int handler)
{
    COMNMEM *m = Handle(handler);
    return m ? m->head->size[m->side] : 0;
}

/* Takes what the other side wrote: its length, 0 when there is nothing, -1 on failure. */
EXPORT int WINAPI PelranixMemReadEx(int handler, LPSTR readData, int readSize, int waitTime)
{
    COMNMEM *m = Handle(handler);
    int other, n;

    if (m == NULL || readData == NULL || readSize <= 0 || !Lock(m, waitTime)) {
        return -1;
    }
    other = 1 - m->side;
    n = m->head->len[other];
    if (n >= readSize) {
        n = readSize - 1;
    }
    memcpy(readData, Buffer(m, other), n);
    readData[n] = 0;
    m->head->len[other] = 0;
    Unlock(m);
    return n;
}

EXPORT int WINAPI PelranixMemRead(int handler, LPSTR readData, int readSize)
{
    return PelranixMemReadEx(handler, readData, readSize, -1);
}

/* Leaves a text for the other side. While an earlier one is unread it is replaced only with
 * overWrite, else the result is READWAIT. */
EXPORT int WINAPI PelranixMemWriteEx(int handler, LPCSTR writeData, BOOL overWrite, int waitTime)
{
    COMNMEM *m = Handle(handler);
    int n;

    if (m == NULL || writeData == NULL || !Lock(m, waitTime)) {
        return PELRANIX_COMNMEM_RESULT_FAILURE;
    }
    n = (int)strlen(writeData);
    if (m->head->len[m->side] > 0 && !overWrite) {
        Unlock(m);
        return PELRANIX_COMNMEM_RESULT_READWAIT;
    }
    if (n >= m->head->size[m->side]) {
        Unlock(m);
        return PELRANIX_COMNMEM_RESULT_FAILURE;
    }
    memcpy(Buffer(m, m->side), writeData, n);
    m->head->len[m->side] = n;
    Unlock(m);
    return PELRANIX_COMNMEM_RESULT_SUCCESS;
}

EXPORT int WINAPI PelranixMemWrite(int handler, LPCSTR writeData, BOOL overWrite)
{
    return PelranixMemWriteEx(handler, writeData, overWrite, -1);
}
