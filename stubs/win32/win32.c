/* Stand-in for the kernel32/advapi32 calls of the toolbar's registry watch thread: real events, and the keys of
   HKEY_CURRENT_USER in Mono's registry (~/.mono/registry/CurrentUser, folders in lower case, values in values.xml). */
#include <pthread.h>
#include <stdlib.h>
#include <stdint.h>
#include <errno.h>
#include <time.h>
#include <stdio.h>
#include <string.h>
#include <ctype.h>
#include <unistd.h>
#include <sys/stat.h>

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

typedef struct { char path[1024]; } key;

/* A key is its folder; a path that names no folder (a value, say) opens none: ERROR_FILE_NOT_FOUND, null key. */
void *RegOpenKey(void *root, const char *subKey, void **result)
{
    key *k = calloc(1, sizeof *k);
    struct stat st;
    int n = snprintf(k->path, sizeof k->path, "%s/.mono/registry/CurrentUser/", getenv("HOME"));
    for (; *subKey && n < (int)sizeof k->path - 1; subKey++)
        k->path[n++] = *subKey == '\\' ? '/' : tolower((unsigned char)*subKey);
    *result = NULL;
    if (stat(k->path, &st) != 0 || !S_ISDIR(st.st_mode)) { free(k); return (void *)2; }
    *result = k;
    return NULL;
}

int64_t RegCloseKey(key *k)
{
    free(k);
    return 0;
}

/* The key's values as Mono last saved them. */
static char *values(const char *path)
{
    char file[1100], *text = calloc(1, 65536);
    snprintf(file, sizeof file, "%s/values.xml", path);
    FILE *f = fopen(file, "rb");
    if (f) { fread(text, 1, 65535, f); fclose(f); }
    return text;
}

typedef struct { char path[1024]; char *seen; event *e; } watch;

/* Mono saves a key's values a few seconds after they change: the file is read every 100 ms until it differs. */
static void *watching(void *arg)
{
    watch *w = arg;
    for (;;) {
        usleep(100000);
        char *now = values(w->path);
        int same = strcmp(now, w->seen) == 0;
        free(now);
        if (!same) break;
    }
    SetEvent(w->e);
    free(w->seen);
    free(w);
    return NULL;
}

/* Signals the event once, at the next change of the key's values (not of its subkeys); a null key is ERROR_INVALID_HANDLE. */
int64_t RegNotifyChangeKeyValue(key *k, int watchSubTree, int32_t notifyFilter, event *regEvent, int async)
{
    pthread_t t;
    if (!k) return 6;
    watch *w = calloc(1, sizeof *w);
    strcpy(w->path, k->path);
    w->seen = values(k->path);
    w->e = regEvent;
    pthread_create(&t, NULL, watching, w);
    pthread_detach(t);
    return 0;
}
