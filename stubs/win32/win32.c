/* Stand-in for the kernel32/advapi32 calls of the toolbar's registry watch thread: real events, no registry keys. */
#include <pthread.h>
#include <stdlib.h>
#include <stdint.h>
#include <errno.h>
#include <time.h>

typedef struct { pthread_mutex_t m; pthread_cond_t c; int manual, set; } event;

void *CreateEvent(void *attributes, int manualReset, int initialState, const char *name)
{
    event *e = calloc(1, sizeof *e);
    if (!e) return NULL;
    pthread_mutex_init(&e->m, NULL);
    pthread_cond_init(&e->c, NULL);
    e->manual = manualReset;
    e->set = initialState;
    return e;
}

int SetEvent(event *e)
{
    if (!e) return 0;
    pthread_mutex_lock(&e->m);
    e->set = 1;
    pthread_cond_broadcast(&e->c);
    pthread_mutex_unlock(&e->m);
    return 1;
}

/* WAIT_OBJECT_0 = 0, WAIT_TIMEOUT = 0x102, WAIT_FAILED = 0xFFFFFFFF; a timeout of -1 (INFINITE) waits for ever. */
int64_t WaitForSingleObject(event *e, int32_t timeout)
{
    int r = 0;
    struct timespec t;
    if (!e) return 0xFFFFFFFF;
    if (timeout != -1) {
        clock_gettime(CLOCK_REALTIME, &t);
        t.tv_sec += timeout / 1000;
        t.tv_nsec += (long)(timeout % 1000) * 1000000;
        if (t.tv_nsec >= 1000000000) { t.tv_sec++; t.tv_nsec -= 1000000000; }
    }
    pthread_mutex_lock(&e->m);
    while (!e->set && r != ETIMEDOUT)
        r = timeout == -1 ? pthread_cond_wait(&e->c, &e->m) : pthread_cond_timedwait(&e->c, &e->m, &t);
    int ok = e->set;
    if (ok && !e->manual) e->set = 0;
    pthread_mutex_unlock(&e->m);
    return ok ? 0 : 0x102;
}

void *CloseHandle(event *e)
{
    if (!e) return NULL;
    pthread_mutex_destroy(&e->m);
    pthread_cond_destroy(&e->c);
    free(e);
    return (void *)1;
}

/* No key exists here, as the watched path (a value name) has no key on Windows: ERROR_FILE_NOT_FOUND, null key. */
void *RegOpenKey(void *key, const char *subKey, void **result)
{
    if (result) *result = NULL;
    return (void *)2;
}

/* A null key is ERROR_INVALID_HANDLE; the event is never signalled. */
int64_t RegNotifyChangeKeyValue(void *key, int watchSubTree, int32_t notifyFilter, void *regEvent, int async)
{
    return key ? 0 : 6;
}
