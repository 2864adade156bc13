/*
 * Stand-in for the Windows functions (kernel32, advapi32, ole32) that the library's DllImports declare,
 * done with POSIX calls so that those classes run unchanged under Mono on Linux. Mono's <dllmap> in
 * src/Zentevik.EvvaVex.Private.Base.Utilities.dll.config points the DLL names at this library.
 *
 * Declared by (and only what they declare):
 *   NativeEvent, NativeEventHandler, NativeMutex: CreateEventA, SetEvent, ResetEvent, PulseEvent, CreateMutexA,
 *       OpenMutexA, ReleaseMutex, WaitForSingleObject, WaitForMultipleObjects, CloseHandle, GetLastError,
 *       InitializeSecurityDescriptor, SetSecurityDescriptorDacl (advapi32)
 *   FileAccessor: CreateFileW, ReadFile, WriteFile, SetFilePointerEx, GetFileSize, FlushFileBuffers, CloseHandle,
 *       GetLastError, FormatMessageW, WaitNamedPipeA
 *   RawFileReader: CreateFileA, ReadFileEx, CancelIo, CloseHandle, GetSystemInfo
 *   Win32Native: CreateFileW, CreateFileMappingW, OpenFileMappingW, MapViewOfFile, UnmapViewOfFile, CloseHandle
 *   VMInfo: GlobalMemoryStatusEx, GetSystemInfo
 *   NativeUtilities.PlatformUtil: GetCurrentThread, SetThreadAffinityMask
 *   Threading.Task: CoWaitForMultipleHandles (ole32)
 * Left out (nothing here can do them): ProcMon's DeviceIoControl (a Windows driver), AccountInfo's
 * WTSGetActiveConsoleSessionId and the Wtsapi32 sessions, gdi32 DeleteObject and the absent native AVI DLL.
 *
 * Names: Mono marshals CharSet.Auto and Ansi strings as UTF-8 and looks up "<name>" then "<name>A"; CharSet.Unicode
 * as UTF-16 and looks up "<name>W" first. So the A functions take UTF-8, the W functions UTF-16, as in kernel32.
 *
 * Limits: named objects (events, mutexes, file mappings) live in one table per process (not shared between
 * processes); share modes are not enforced; FILE_FLAG_NO_BUFFERING is ignored; ReadFileEx completes on a
 * worker thread (there are no APCs); handles not made here (the runtime's own wait handles) are waited on
 * through Mono's WaitHandle.
 *
 * Errors: SetLastError=true makes Mono read errno after the call, so every function sets errno (and a
 * per-thread copy that GetLastError returns) to the Win32 error code last.
 */
#define _GNU_SOURCE
#include <dlfcn.h>
#include <errno.h>
#include <fcntl.h>
#include <limits.h>
#include <pthread.h>
#include <sched.h>
#include <stdint.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <sys/mman.h>
#include <sys/resource.h>
#include <sys/socket.h>
#include <sys/stat.h>
#include <sys/sysinfo.h>
#include <sys/un.h>
#include <time.h>
#include <unistd.h>

#define EXPORT __attribute__((visibility("default")))

typedef int BOOL;
typedef uint32_t DWORD;
typedef uint16_t WORD;
typedef uint16_t WCHAR;
typedef void *HANDLE;

#define INVALID_HANDLE_VALUE ((HANDLE)(intptr_t)-1)
#define PSEUDO_CURRENT_THREAD ((HANDLE)(intptr_t)-2)
#define INFINITE 0xFFFFFFFFu
#define WAIT_OBJECT_0 0u
#define WAIT_TIMEOUT 258u
#define WAIT_FAILED 0xFFFFFFFFu
#define MAXIMUM_WAIT_OBJECTS 64

/* Win32 error codes */
#define ERROR_SUCCESS 0
#define ERROR_FILE_NOT_FOUND 2
#define ERROR_PATH_NOT_FOUND 3
#define ERROR_TOO_MANY_OPEN_FILES 4
#define ERROR_ACCESS_DENIED 5
#define ERROR_INVALID_HANDLE 6
#define ERROR_NOT_ENOUGH_MEMORY 8
#define ERROR_WRITE_PROTECT 19
#define ERROR_GEN_FAILURE 31
#define ERROR_SHARING_VIOLATION 32
#define ERROR_HANDLE_EOF 38
#define ERROR_FILE_EXISTS 80
#define ERROR_INVALID_PARAMETER 87
#define ERROR_DISK_FULL 112
#define ERROR_SEM_TIMEOUT 121
#define ERROR_NEGATIVE_SEEK 131
#define ERROR_ALREADY_EXISTS 183
#define ERROR_FILENAME_EXCED_RANGE 206
#define ERROR_PIPE_BUSY 231
#define ERROR_NOT_OWNER 288
#define ERROR_MR_MID_NOT_FOUND 317
#define ERROR_INVALID_ADDRESS 487
#define ERROR_OPERATION_ABORTED 995
#define ERROR_NOACCESS 998
#define ERROR_FILE_INVALID 1006
#define ERROR_UNKNOWN_REVISION 1305

/* ------------------------------------------------------------------------------------------------ */
/* last error                                                                                       */

static __thread DWORD last_error;

static void set_error(DWORD code)
{
    last_error = code;
    errno = (int)code;
}

static DWORD win32_error_from_errno(int e)
{
    switch (e)
    {
    case 0: return ERROR_SUCCESS;
    case ENOENT: return ERROR_FILE_NOT_FOUND;
    case ENOTDIR: return ERROR_PATH_NOT_FOUND;
    case EACCES: case EPERM: case EISDIR: return ERROR_ACCESS_DENIED;
    case EMFILE: case ENFILE: return ERROR_TOO_MANY_OPEN_FILES;
    case EBADF: return ERROR_INVALID_HANDLE;
    case ENOMEM: return ERROR_NOT_ENOUGH_MEMORY;
    case EROFS: return ERROR_WRITE_PROTECT;
    case EBUSY: case ETXTBSY: return ERROR_SHARING_VIOLATION;
    case EEXIST: return ERROR_FILE_EXISTS;
    case EINVAL: return ERROR_INVALID_PARAMETER;
    case ENOSPC: return ERROR_DISK_FULL;
    case ENAMETOOLONG: return ERROR_FILENAME_EXCED_RANGE;
    case EFAULT: return ERROR_NOACCESS;
    default: return ERROR_GEN_FAILURE;
    }
}

/* ------------------------------------------------------------------------------------------------ */
/* kernel objects and handles                                                                       */

enum kind { K_EVENT = 1, K_MUTEX, K_FILE, K_MAPPING };

struct object
{
    enum kind kind;
    int refs;                  /* handles + waiters + pending reads */
    char *name;                /* named objects: in the name table while refs > 0 */
    struct object *next_named;
    /* event */
    int manual, signaled, pulse_tokens, waiters;
    unsigned pulse_gen;
    /* mutex */
    pthread_t owner;
    int owner_set, count;
    /* file */
    int fd, overlapped, cancel_gen;
    /* mapping */
    int map_fd, map_prot;
    off_t map_size;
};

#define MAX_HANDLES 4096
#define HANDLE_BASE 0x100      /* handle values are small, non-zero, never -1: they fit the code's int handles */

static pthread_mutex_t lock = PTHREAD_MUTEX_INITIALIZER;
static pthread_cond_t changed;  /* broadcast on every state change that may satisfy a wait */
static pthread_once_t once = PTHREAD_ONCE_INIT;
static struct object *handles[MAX_HANDLES];
static struct object *named;

static void init_once(void)
{
    pthread_condattr_t attr;
    pthread_condattr_init(&attr);
    pthread_condattr_setclock(&attr, CLOCK_MONOTONIC);
    pthread_cond_init(&changed, &attr);
    pthread_condattr_destroy(&attr);
}

static void lock_table(void)
{
    pthread_once(&once, init_once);
    pthread_mutex_lock(&lock);
}

/* Unlocks, leaving errno at the error set under the lock (Mono reads errno after the call). */
static void unlock_table(void)
{
    pthread_mutex_unlock(&lock);
    errno = (int)last_error;
}

/* The code passes handles as IntPtr or as int: only the low 32 bits are read. */
static struct object *lookup(HANDLE h)
{
    uint32_t v = (uint32_t)(uintptr_t)h;
    if (v < HANDLE_BASE || v >= HANDLE_BASE + MAX_HANDLES)
        return NULL;
    return handles[v - HANDLE_BASE];
}

/* The object of handle h when it is of that kind, else NULL. */
static struct object *lookup_kind(HANDLE h, enum kind kind)
{
    struct object *o = lookup(h);
    return o && o->kind == kind ? o : NULL;
}

static HANDLE new_handle(struct object *o)
{
    for (int i = 0; i < MAX_HANDLES; i++)
    {
        if (handles[i] == NULL)
        {
            handles[i] = o;
            o->refs++;
            return (HANDLE)(uintptr_t)(HANDLE_BASE + i);
        }
    }
    return NULL;
}

static void release(struct object *o)
{
    if (--o->refs > 0)
        return;
    if (o->name)
    {
        for (struct object **p = &named; *p; p = &(*p)->next_named)
        {
            if (*p == o)
            {
                *p = o->next_named;
                break;
            }
        }
        free(o->name);
    }
    if (o->kind == K_FILE)
        close(o->fd);
    if (o->kind == K_MAPPING)
        close(o->map_fd);
    free(o);
}

/* "Local\x" and "x" name the same object in a session; "Global\x" is kept apart. */
static const char *object_name(const char *name)
{
    if (name && strncasecmp(name, "Local\\", 6) == 0)
        name += 6;
    return (name && *name) ? name : NULL;
}

static struct object *find_named(const char *name)
{
    for (struct object *o = named; o; o = o->next_named)
        if (strcmp(o->name, name) == 0)
            return o;
    return NULL;
}

/* A new handle to the existing object o if it is of that kind; the caller holds the lock. */
static HANDLE open_object(struct object *o, enum kind kind, DWORD success)
{
    if (o->kind != kind)
    {
        set_error(ERROR_INVALID_HANDLE);
        return NULL;
    }
    HANDLE h = new_handle(o);
    set_error(h ? success : ERROR_NOT_ENOUGH_MEMORY);
    return h;
}

/* Creates a (named) object or opens the existing one of that name; the caller holds the lock. */
static HANDLE create_object(enum kind kind, const char *name, struct object **created)
{
    *created = NULL;
    name = object_name(name);
    struct object *existing = name ? find_named(name) : NULL;
    if (existing)
        return open_object(existing, kind, ERROR_ALREADY_EXISTS);
    struct object *o = calloc(1, sizeof *o);
    if (!o)
    {
        set_error(ERROR_NOT_ENOUGH_MEMORY);
        return NULL;
    }
    o->kind = kind;
    o->fd = o->map_fd = -1;
    HANDLE h = new_handle(o);
    if (!h)
    {
        free(o);
        set_error(ERROR_NOT_ENOUGH_MEMORY);
        return NULL;
    }
    if (name)
    {
        o->name = strdup(name);
        o->next_named = named;
        named = o;
    }
    *created = o;
    set_error(ERROR_SUCCESS);
    return h;
}

static HANDLE open_named(enum kind kind, const char *name)
{
    name = object_name(name);
    if (!name)
    {
        set_error(ERROR_INVALID_PARAMETER);
        return NULL;
    }
    struct object *o = find_named(name);
    if (!o)
    {
        set_error(ERROR_FILE_NOT_FOUND);
        return NULL;
    }
    return open_object(o, kind, ERROR_SUCCESS);
}

/* ------------------------------------------------------------------------------------------------ */
/* advapi32: security descriptors (absolute form, as the code declares SECURITY_DESCRIPTOR)         */

struct security_descriptor
{
    uint8_t revision, sbz1;
    uint16_t control;
    void *owner, *group, *sacl, *dacl;
};

#define SE_DACL_PRESENT 0x0004
#define SE_DACL_DEFAULTED 0x0008

EXPORT BOOL InitializeSecurityDescriptor(struct security_descriptor *sd, DWORD revision)
{
    if (revision != 1)
    {
        set_error(ERROR_UNKNOWN_REVISION);
        return 0;
    }
    memset(sd, 0, sizeof *sd);
    sd->revision = 1;
    set_error(ERROR_SUCCESS);
    return 1;
}

EXPORT BOOL SetSecurityDescriptorDacl(struct security_descriptor *sd, BOOL present, void *dacl, BOOL defaulted)
{
    if (sd->revision != 1)
    {
        set_error(ERROR_UNKNOWN_REVISION);
        return 0;
    }
    sd->control &= (uint16_t)~(SE_DACL_PRESENT | SE_DACL_DEFAULTED);
    if (present)
    {
        sd->control |= SE_DACL_PRESENT;
        if (defaulted)
            sd->control |= SE_DACL_DEFAULTED;
    }
    sd->dacl = present ? dacl : NULL;   /* a present NULL DACL: everyone has access (this stand-in checks none) */
    set_error(ERROR_SUCCESS);
    return 1;
}

/* ------------------------------------------------------------------------------------------------ */
/* events and mutexes                                                                               */

EXPORT HANDLE CreateEventA(void *attributes, BOOL manualReset, BOOL initialState, const char *name)
{
    (void)attributes;
    lock_table();
    struct object *o;
    HANDLE h = create_object(K_EVENT, name, &o);
    if (o)
    {
        o->manual = manualReset != 0;
        o->signaled = initialState != 0;
    }
    unlock_table();
    return h;
}

EXPORT HANDLE CreateMutexA(void *attributes, BOOL initialOwner, const char *name)
{
    (void)attributes;
    lock_table();
    struct object *o;
    HANDLE h = create_object(K_MUTEX, name, &o);
    if (o && initialOwner)
    {
        o->owner = pthread_self();
        o->owner_set = 1;
        o->count = 1;
    }
    unlock_table();
    return h;
}

EXPORT HANDLE OpenMutexA(DWORD desiredAccess, BOOL inheritHandle, const char *name)
{
    (void)desiredAccess; (void)inheritHandle;
    lock_table();
    HANDLE h = open_named(K_MUTEX, name);
    unlock_table();
    return h;
}

/* Runs fn on the event of handle h under the lock. */
static BOOL with_event(HANDLE h, void (*fn)(struct object *))
{
    lock_table();
    struct object *o = lookup_kind(h, K_EVENT);
    if (!o)
    {
        pthread_mutex_unlock(&lock);
        set_error(ERROR_INVALID_HANDLE);
        return 0;
    }
    fn(o);
    pthread_cond_broadcast(&changed);
    pthread_mutex_unlock(&lock);
    set_error(ERROR_SUCCESS);
    return 1;
}

static void do_set(struct object *o) { o->signaled = 1; }
static void do_reset(struct object *o) { o->signaled = 0; }

/* Frees the threads waiting now (manual reset) or one of them (auto reset), then leaves the event reset. */
static void do_pulse(struct object *o)
{
    if (o->waiters > 0)
    {
        if (o->manual)
            o->pulse_gen++;
        else
            o->pulse_tokens = 1;
    }
    o->signaled = 0;
}

EXPORT BOOL SetEvent(HANDLE h) { return with_event(h, do_set); }
EXPORT BOOL ResetEvent(HANDLE h) { return with_event(h, do_reset); }
EXPORT BOOL PulseEvent(HANDLE h) { return with_event(h, do_pulse); }

EXPORT BOOL ReleaseMutex(HANDLE h)
{
    lock_table();
    struct object *o = lookup_kind(h, K_MUTEX);
    DWORD e = ERROR_SUCCESS;
    if (!o)
        e = ERROR_INVALID_HANDLE;
    else if (!o->owner_set || !pthread_equal(o->owner, pthread_self()))
        e = ERROR_NOT_OWNER;
    else if (--o->count == 0)
    {
        o->owner_set = 0;
        pthread_cond_broadcast(&changed);
    }
    pthread_mutex_unlock(&lock);
    set_error(e);
    return e == ERROR_SUCCESS;
}

/* Is the object signaled for this thread? gen: the event's pulse generation when the wait began. */
static int is_signaled(struct object *o, unsigned gen)
{
    switch (o->kind)
    {
    case K_EVENT:
        return o->signaled || o->pulse_tokens > 0 || o->pulse_gen != gen;
    case K_MUTEX:
        return !o->owner_set || pthread_equal(o->owner, pthread_self());
    default:
        return 1;   /* a file handle is signaled when no I/O is pending */
    }
}

static void acquire(struct object *o)
{
    if (o->kind == K_EVENT)
    {
        if (o->signaled)
        {
            if (!o->manual)
                o->signaled = 0;
        }
        else if (o->pulse_tokens > 0)
            o->pulse_tokens--;
    }
    else if (o->kind == K_MUTEX)
    {
        o->owner = pthread_self();
        o->owner_set = 1;
        o->count++;
    }
}

static void deadline_after(struct timespec *ts, DWORD ms)
{
    clock_gettime(CLOCK_MONOTONIC, ts);
    ts->tv_sec += ms / 1000;
    ts->tv_nsec += (long)(ms % 1000) * 1000000L;
    if (ts->tv_nsec >= 1000000000L)
    {
        ts->tv_sec++;
        ts->tv_nsec -= 1000000000L;
    }
}

/* Waits on our own objects; returns WAIT_OBJECT_0 + i, WAIT_TIMEOUT or WAIT_FAILED (error set). */
static DWORD wait_objects(DWORD count, HANDLE *hs, int waitAll, DWORD ms)
{
    struct object *objs[MAXIMUM_WAIT_OBJECTS];
    unsigned gens[MAXIMUM_WAIT_OBJECTS];
    if (count == 0 || count > MAXIMUM_WAIT_OBJECTS || hs == NULL)
    {
        set_error(ERROR_INVALID_PARAMETER);
        return WAIT_FAILED;
    }
    struct timespec deadline;
    if (ms != INFINITE)
        deadline_after(&deadline, ms);
    lock_table();
    for (DWORD i = 0; i < count; i++)
    {
        objs[i] = lookup(hs[i]);
        if (!objs[i])
        {
            pthread_mutex_unlock(&lock);
            set_error(ERROR_INVALID_HANDLE);
            return WAIT_FAILED;
        }
    }
    for (DWORD i = 0; i < count; i++)
    {
        objs[i]->refs++;
        objs[i]->waiters++;
        gens[i] = objs[i]->pulse_gen;
    }
    DWORD result = WAIT_TIMEOUT;
    for (;;)
    {
        if (waitAll)
        {
            DWORD i = 0;
            while (i < count && is_signaled(objs[i], gens[i]))
                i++;
            if (i == count)
            {
                for (i = 0; i < count; i++)
                    acquire(objs[i]);
                result = WAIT_OBJECT_0;
                break;
            }
        }
        else
        {
            DWORD i = 0;
            while (i < count && !is_signaled(objs[i], gens[i]))
                i++;
            if (i < count)
            {
                acquire(objs[i]);
                result = WAIT_OBJECT_0 + i;
                break;
            }
        }
        if (ms == 0)
            break;
        int rc = (ms == INFINITE) ? pthread_cond_wait(&changed, &lock) : pthread_cond_timedwait(&changed, &lock, &deadline);
        if (rc == ETIMEDOUT)
            ms = 0;   /* one last look, then time out */
    }
    for (DWORD i = 0; i < count; i++)
    {
        objs[i]->waiters--;
        release(objs[i]);
    }
    pthread_cond_broadcast(&changed);
    pthread_mutex_unlock(&lock);
    set_error(ERROR_SUCCESS);
    return result;
}

EXPORT DWORD WaitForSingleObject(HANDLE h, DWORD ms)
{
    return wait_objects(1, &h, 0, ms);
}

EXPORT DWORD WaitForMultipleObjects(DWORD count, HANDLE *hs, BOOL waitAll, DWORD ms)
{
    return wait_objects(count, hs, waitAll != 0, ms);
}

EXPORT BOOL CloseHandle(HANDLE h)
{
    if (h == PSEUDO_CURRENT_THREAD)
    {
        set_error(ERROR_SUCCESS);
        return 1;
    }
    lock_table();
    struct object *o = lookup(h);
    if (o)
    {
        handles[(uint32_t)(uintptr_t)h - HANDLE_BASE] = NULL;
        release(o);
    }
    pthread_mutex_unlock(&lock);
    set_error(o ? ERROR_SUCCESS : ERROR_INVALID_HANDLE);
    return o != NULL;
}

EXPORT DWORD GetLastError(void)
{
    DWORD e = last_error;
    errno = (int)e;
    return e;
}

/* ------------------------------------------------------------------------------------------------ */
/* ole32: CoWaitForMultipleHandles                                                                  */

#define COWAIT_WAITALL 0x1
#define S_OK 0
#define RPC_S_CALLPENDING ((int32_t)0x80010115)
#define E_INVALIDARG ((int32_t)0x80070057)

/* Waits on handles of the runtime (a ManualResetEvent's handle) through Mono's WaitHandle.Wait_internal. */
static DWORD wait_runtime_handles(DWORD count, HANDLE *hs, int waitAll, DWORD ms)
{
    typedef void *(*get_corlib_fn)(void);
    typedef void *(*class_from_name_fn)(void *, const char *, const char *);
    typedef void *(*method_from_name_fn)(void *, const char *, int);
    typedef void *(*runtime_invoke_fn)(void *, void *, void **, void **);
    typedef void *(*object_unbox_fn)(void *);
    get_corlib_fn get_corlib = (get_corlib_fn)dlsym(RTLD_DEFAULT, "mono_get_corlib");
    class_from_name_fn class_from_name = (class_from_name_fn)dlsym(RTLD_DEFAULT, "mono_class_from_name");
    method_from_name_fn method_from_name = (method_from_name_fn)dlsym(RTLD_DEFAULT, "mono_class_get_method_from_name");
    runtime_invoke_fn runtime_invoke = (runtime_invoke_fn)dlsym(RTLD_DEFAULT, "mono_runtime_invoke");
    object_unbox_fn object_unbox = (object_unbox_fn)dlsym(RTLD_DEFAULT, "mono_object_unbox");
    if (!get_corlib || !class_from_name || !method_from_name || !runtime_invoke || !object_unbox)
    {
        set_error(ERROR_INVALID_HANDLE);
        return WAIT_FAILED;
    }
    void *klass = class_from_name(get_corlib(), "System.Threading", "WaitHandle");
    void *method = klass ? method_from_name(klass, "Wait_internal", 4) : NULL;
    if (!method)
    {
        set_error(ERROR_INVALID_HANDLE);
        return WAIT_FAILED;
    }
    int32_t num = (int32_t)count, timeout = (int32_t)ms;
    uint8_t all = (uint8_t)(waitAll != 0);
    void *args[4] = { hs, &num, &all, &timeout };   /* a pointer argument is passed as itself, value types by address */
    void *exc = NULL;
    void *boxed = runtime_invoke(method, NULL, args, &exc);
    if (exc || !boxed)
    {
        set_error(ERROR_INVALID_HANDLE);
        return WAIT_FAILED;
    }
    int32_t r = *(int32_t *)object_unbox(boxed);
    set_error(ERROR_SUCCESS);
    return r == 0x102 /* WaitHandle.WaitTimeout */ ? WAIT_TIMEOUT : (DWORD)r;
}

EXPORT int32_t CoWaitForMultipleHandles(DWORD flags, DWORD timeout, DWORD count, HANDLE *hs, DWORD *index)
{
    if (count == 0 || count > MAXIMUM_WAIT_OBJECTS || hs == NULL || index == NULL)
        return E_INVALIDARG;
    int ours = 1;
    lock_table();
    for (DWORD i = 0; i < count; i++)
        ours = ours && lookup(hs[i]) != NULL;
    pthread_mutex_unlock(&lock);
    int waitAll = (flags & COWAIT_WAITALL) != 0;
    DWORD r = ours ? wait_objects(count, hs, waitAll, timeout) : wait_runtime_handles(count, hs, waitAll, timeout);
    if (r == WAIT_TIMEOUT)
        return RPC_S_CALLPENDING;
    if (r == WAIT_FAILED)
        return (int32_t)(0x80070000u | last_error);
    *index = r;
    return S_OK;
}

/* ------------------------------------------------------------------------------------------------ */
/* files                                                                                            */

#define GENERIC_READ 0x80000000u
#define GENERIC_WRITE 0x40000000u
#define GENERIC_ALL 0x10000000u
#define FILE_READ_DATA 0x1u
#define FILE_WRITE_DATA 0x2u
#define FILE_APPEND_DATA 0x4u
#define CREATE_NEW 1
#define CREATE_ALWAYS 2
#define OPEN_EXISTING 3
#define OPEN_ALWAYS 4
#define TRUNCATE_EXISTING 5
#define FILE_FLAG_OVERLAPPED 0x40000000u
#define FILE_FLAG_WRITE_THROUGH 0x80000000u

/* A Windows path here: '\' separates like '/', and \\.\pipe\NAME is $TMPDIR/NAME (/tmp/NAME), where Mono's IpcChannel puts its port NAME. */
static char *unix_path(const char *path)
{
    static const char pipe_prefix[] = "\\\\.\\pipe\\";
    char *p;
    if (strncasecmp(path, pipe_prefix, sizeof pipe_prefix - 1) == 0)
    {
        const char *tmp = getenv("TMPDIR");
        if (asprintf(&p, "%s/%s", tmp && *tmp ? tmp : "/tmp", path + sizeof pipe_prefix - 1) < 0)
            return NULL;
    }
    else if (!(p = strdup(path)))
        return NULL;
    for (char *c = p; *c; c++)
        if (*c == '\\')
            *c = '/';
    return p;
}

/* NULL for NULL (no name) */
static char *utf8_from_utf16(const WCHAR *w)
{
    if (!w)
        return NULL;
    size_t n = 0;
    while (w[n])
        n++;
    char *s = malloc(n * 3 + 1), *d = s;
    if (!s)
        return NULL;
    for (size_t i = 0; i < n; i++)
    {
        uint32_t c = w[i];
        if (c >= 0xD800 && c < 0xDC00 && i + 1 < n && w[i + 1] >= 0xDC00 && w[i + 1] < 0xE000)
            c = 0x10000 + ((c - 0xD800) << 10) + (w[++i] - 0xDC00);
        if (c < 0x80)
            *d++ = (char)c;
        else if (c < 0x800)
        {
            *d++ = (char)(0xC0 | (c >> 6));
            *d++ = (char)(0x80 | (c & 0x3F));
        }
        else if (c < 0x10000)
        {
            *d++ = (char)(0xE0 | (c >> 12));
            *d++ = (char)(0x80 | ((c >> 6) & 0x3F));
            *d++ = (char)(0x80 | (c & 0x3F));
        }
        else
        {
            *d++ = (char)(0xF0 | (c >> 18));
            *d++ = (char)(0x80 | ((c >> 12) & 0x3F));
            *d++ = (char)(0x80 | ((c >> 6) & 0x3F));
            *d++ = (char)(0x80 | (c & 0x3F));
        }
    }
    *d = 0;
    return s;
}

/* The client end of a Unix socket (a pipe's server end here, e.g. a Mono IpcChannel's port), or -1 (errno). */
static int connect_unix(const char *path)
{
    struct sockaddr_un addr = { .sun_family = AF_UNIX };
    if (strlen(path) >= sizeof addr.sun_path)
    {
        errno = ENAMETOOLONG;
        return -1;
    }
    strcpy(addr.sun_path, path);
    int fd = socket(AF_UNIX, SOCK_STREAM | SOCK_CLOEXEC, 0);
    if (fd >= 0 && connect(fd, (struct sockaddr *)&addr, sizeof addr) != 0)
    {
        int e = errno;
        close(fd);
        errno = e;
        return -1;
    }
    return fd;
}

static HANDLE create_file(const char *name, DWORD access, DWORD disposition, DWORD flags)
{
    if (!name)
    {
        set_error(ERROR_PATH_NOT_FOUND);
        return INVALID_HANDLE_VALUE;
    }
    char *path = unix_path(name);
    if (!path)
    {
        set_error(ERROR_NOT_ENOUGH_MEMORY);
        return INVALID_HANDLE_VALUE;
    }
    int rd = (access & (GENERIC_READ | GENERIC_ALL | FILE_READ_DATA)) != 0;
    int wr = (access & (GENERIC_WRITE | GENERIC_ALL | FILE_WRITE_DATA | FILE_APPEND_DATA)) != 0;
    int oflags = O_CLOEXEC | (wr ? (rd ? O_RDWR : O_WRONLY) : O_RDONLY);
    if ((access & FILE_APPEND_DATA) && !(access & (GENERIC_WRITE | GENERIC_ALL | FILE_WRITE_DATA)))
        oflags |= O_APPEND;
    if (flags & FILE_FLAG_WRITE_THROUGH)
        oflags |= O_DSYNC;
    struct stat st;
    int existed = stat(path, &st) == 0;
    switch (disposition)
    {
    case CREATE_NEW: oflags |= O_CREAT | O_EXCL; break;
    case CREATE_ALWAYS: oflags |= O_CREAT | O_TRUNC; break;
    case OPEN_EXISTING: break;
    case OPEN_ALWAYS: oflags |= O_CREAT; break;
    case TRUNCATE_EXISTING: oflags |= O_TRUNC; break;
    default:
        free(path);
        set_error(ERROR_INVALID_PARAMETER);
        return INVALID_HANDLE_VALUE;
    }
    int fd = open(path, oflags, 0666);
    if (fd < 0 && errno == ENXIO)
        fd = connect_unix(path);
    int open_errno = errno;
    if (fd < 0 && open_errno == ENOENT)
    {
        /* Windows tells a missing folder (path not found) from a missing file */
        char *slash = strrchr(path, '/');
        if (slash && slash != path)
        {
            *slash = 0;
            if (stat(path, &st) != 0)
                open_errno = ENOTDIR;
        }
    }
    free(path);
    if (fd < 0)
    {
        set_error(win32_error_from_errno(open_errno));
        return INVALID_HANDLE_VALUE;
    }
    lock_table();
    struct object *o;
    HANDLE h = create_object(K_FILE, NULL, &o);
    if (o)
    {
        o->fd = fd;
        o->overlapped = (flags & FILE_FLAG_OVERLAPPED) != 0;
    }
    pthread_mutex_unlock(&lock);
    if (!h)
    {
        close(fd);
        set_error(ERROR_NOT_ENOUGH_MEMORY);
        return INVALID_HANDLE_VALUE;
    }
    /* CREATE_ALWAYS and OPEN_ALWAYS tell that the file was there already */
    set_error(existed && (disposition == CREATE_ALWAYS || disposition == OPEN_ALWAYS) ? ERROR_ALREADY_EXISTS : ERROR_SUCCESS);
    return h;
}

EXPORT HANDLE CreateFileA(const char *name, DWORD access, DWORD share, void *security, DWORD disposition, DWORD flags, HANDLE tmpl)
{
    (void)share; (void)security; (void)tmpl;
    return create_file(name, access, disposition, flags);
}

EXPORT HANDLE CreateFileW(const WCHAR *name, DWORD access, DWORD share, void *security, DWORD disposition, DWORD flags, HANDLE tmpl)
{
    (void)share; (void)security; (void)tmpl;
    char *s = utf8_from_utf16(name);
    HANDLE h = create_file(s, access, disposition, flags);
    DWORD e = last_error;
    free(s);
    set_error(e);
    return h;
}

/* The file descriptor of a file handle, or -1 (error set). */
static int file_fd(HANDLE h)
{
    lock_table();
    struct object *o = lookup_kind(h, K_FILE);
    int fd = o ? o->fd : -1;
    pthread_mutex_unlock(&lock);
    if (fd < 0)
        set_error(ERROR_INVALID_HANDLE);
    return fd;
}

/* Windows' OVERLAPPED */
struct overlapped
{
    uintptr_t internal, internal_high;
    DWORD offset, offset_high;
    HANDLE event;
};

/* A pointer below the lowest address Linux maps is a 0 passed as int (FileAccessor passes "int overlapped"). */
static struct overlapped *overlapped_arg(void *p)
{
    return (uintptr_t)p < 0x10000 ? NULL : (struct overlapped *)p;
}

static off_t overlapped_offset(const struct overlapped *ov)
{
    return (off_t)(((uint64_t)ov->offset_high << 32) | ov->offset);
}

/* Reads/writes all n bytes unless end of file; returns the count or -1 (errno). */
static ssize_t transfer(int fd, void *buf, size_t n, off_t offset, int positioned, int writing)
{
    size_t done = 0;
    while (done < n)
    {
        ssize_t r;
        char *p = (char *)buf + done;
        if (writing)
            r = positioned ? pwrite(fd, p, n - done, offset + (off_t)done) : write(fd, p, n - done);
        else
            r = positioned ? pread(fd, p, n - done, offset + (off_t)done) : read(fd, p, n - done);
        if (r < 0)
        {
            if (errno == EINTR)
                continue;
            return done > 0 ? (ssize_t)done : -1;
        }
        if (r == 0)
            break;
        done += (size_t)r;
    }
    return (ssize_t)done;
}

static BOOL read_write(HANDLE h, void *buf, DWORD n, DWORD *count, void *ovp, int writing)
{
    struct overlapped *ov = overlapped_arg(ovp);
    if (count)
        *count = 0;
    int fd = file_fd(h);
    if (fd < 0)
        return 0;
    if (n > 0 && buf == NULL)
    {
        set_error(ERROR_INVALID_PARAMETER);
        return 0;
    }
    ssize_t r = transfer(fd, buf, n, ov ? overlapped_offset(ov) : 0, ov != NULL, writing);
    if (r < 0)
    {
        set_error(win32_error_from_errno(errno));
        return 0;
    }
    if (count)
        *count = (DWORD)r;
    if (ov)
    {
        ov->internal = 0;
        ov->internal_high = (uintptr_t)r;
    }
    set_error(ERROR_SUCCESS);
    return 1;
}

EXPORT BOOL ReadFile(HANDLE h, void *buf, DWORD n, DWORD *count, void *overlapped)
{
    return read_write(h, buf, n, count, overlapped, 0);
}

EXPORT BOOL WriteFile(HANDLE h, const void *buf, DWORD n, DWORD *count, void *overlapped)
{
    return read_write(h, (void *)buf, n, count, overlapped, 1);
}

EXPORT BOOL SetFilePointerEx(HANDLE h, int64_t distance, int64_t *newPosition, DWORD method)
{
    int fd = file_fd(h);
    if (fd < 0)
        return 0;
    if (method > 2)
    {
        set_error(ERROR_INVALID_PARAMETER);
        return 0;
    }
    off_t base = method == 0 ? 0 : lseek(fd, 0, method == 1 ? SEEK_CUR : SEEK_END);
    if (base < 0)
    {
        set_error(win32_error_from_errno(errno));
        return 0;
    }
    if (base + distance < 0)
    {
        set_error(ERROR_NEGATIVE_SEEK);
        return 0;
    }
    off_t pos = lseek(fd, base + distance, SEEK_SET);
    if (pos < 0)
    {
        set_error(win32_error_from_errno(errno));
        return 0;
    }
    if (newPosition)
        *newPosition = pos;
    set_error(ERROR_SUCCESS);
    return 1;
}

EXPORT DWORD GetFileSize(HANDLE h, DWORD *high)
{
    int fd = file_fd(h);
    struct stat st;
    if (fd < 0)
        return 0xFFFFFFFFu;
    if (fstat(fd, &st) != 0)
    {
        set_error(win32_error_from_errno(errno));
        return 0xFFFFFFFFu;
    }
    if (high)
        *high = (DWORD)((uint64_t)st.st_size >> 32);
    set_error(ERROR_SUCCESS);
    return (DWORD)st.st_size;
}

EXPORT BOOL FlushFileBuffers(HANDLE h)
{
    int fd = file_fd(h);
    if (fd < 0)
        return 0;
    if (fsync(fd) != 0 && errno != EINVAL && errno != EROFS)   /* pipes and special files: nothing to flush */
    {
        set_error(win32_error_from_errno(errno));
        return 0;
    }
    set_error(ERROR_SUCCESS);
    return 1;
}

/* A pipe "exists" when its FIFO or socket is there: Linux FIFOs have no instances to wait for. */
EXPORT BOOL WaitNamedPipeA(const char *name, DWORD timeout)
{
    (void)timeout;
    char *path = name ? unix_path(name) : NULL;
    struct stat st;
    int ok = path && stat(path, &st) == 0 && (S_ISFIFO(st.st_mode) || S_ISSOCK(st.st_mode));
    free(path);
    set_error(ok ? ERROR_SUCCESS : ERROR_FILE_NOT_FOUND);
    return ok;
}

/* ------------------------------------------------------------------------------------------------ */
/* overlapped reads completing through a callback (ReadFileEx), CancelIo                            */

typedef void (*completion_routine)(DWORD error, DWORD bytes, struct overlapped *ov);

struct pending_read
{
    struct object *file;
    void *buf;
    DWORD n;
    struct overlapped *ov;
    completion_routine done;
    int cancel_gen;
};

static void *read_worker(void *arg)
{
    struct pending_read *r = arg;
    ssize_t got = transfer(r->file->fd, r->buf, r->n, overlapped_offset(r->ov), 1, 0);
    DWORD error = got < 0 ? win32_error_from_errno(errno) : (got == 0 && r->n > 0 ? ERROR_HANDLE_EOF : ERROR_SUCCESS);
    lock_table();
    if (r->file->cancel_gen != r->cancel_gen)
    {
        error = ERROR_OPERATION_ABORTED;
        got = 0;
    }
    release(r->file);
    pthread_mutex_unlock(&lock);
    if (got < 0)
        got = 0;
    r->ov->internal = error;
    r->ov->internal_high = (uintptr_t)got;
    r->done(error, (DWORD)got, r->ov);
    free(r);
    return NULL;
}

EXPORT BOOL ReadFileEx(HANDLE h, void *buf, DWORD n, struct overlapped *ov, completion_routine done)
{
    struct pending_read *r = calloc(1, sizeof *r);
    if (!r)
    {
        set_error(ERROR_NOT_ENOUGH_MEMORY);
        return 0;
    }
    lock_table();
    struct object *o = lookup_kind(h, K_FILE);
    DWORD e = !o ? ERROR_INVALID_HANDLE
            : !o->overlapped || ov == NULL || done == NULL || (n > 0 && buf == NULL) ? ERROR_INVALID_PARAMETER
            : ERROR_SUCCESS;
    if (e == ERROR_SUCCESS)
    {
        r->file = o;
        o->refs++;
        r->cancel_gen = o->cancel_gen;
    }
    pthread_mutex_unlock(&lock);
    if (e != ERROR_SUCCESS)
    {
        free(r);
        set_error(e);
        return 0;
    }
    r->buf = buf;
    r->n = n;
    r->ov = ov;
    r->done = done;
    ov->internal = 0x103;   /* STATUS_PENDING */
    pthread_t t;
    pthread_attr_t attr;
    pthread_attr_init(&attr);
    pthread_attr_setdetachstate(&attr, PTHREAD_CREATE_DETACHED);
    int rc = pthread_create(&t, &attr, read_worker, r);
    pthread_attr_destroy(&attr);
    if (rc != 0)
    {
        lock_table();
        release(r->file);
        pthread_mutex_unlock(&lock);
        free(r);
        set_error(ERROR_NOT_ENOUGH_MEMORY);
        return 0;
    }
    set_error(ERROR_SUCCESS);
    return 1;
}

/* Reads still pending on the handle complete with ERROR_OPERATION_ABORTED. */
EXPORT BOOL CancelIo(HANDLE h)
{
    lock_table();
    struct object *o = lookup_kind(h, K_FILE);
    if (o)
        o->cancel_gen++;
    pthread_mutex_unlock(&lock);
    set_error(o ? ERROR_SUCCESS : ERROR_INVALID_HANDLE);
    return o != NULL;
}

/* ------------------------------------------------------------------------------------------------ */
/* file mappings                                                                                    */

#define PAGE_READONLY 0x02
#define PAGE_READWRITE 0x04
#define PAGE_WRITECOPY 0x08
#define PAGE_EXECUTE_READ 0x20
#define PAGE_EXECUTE_READWRITE 0x40
#define FILE_MAP_COPY 0x1
#define FILE_MAP_WRITE 0x2
#define FILE_MAP_READ 0x4

struct view
{
    void *addr;
    size_t length;
    struct view *next;
};

static struct view *views;

EXPORT HANDLE CreateFileMappingW(HANDLE file, void *attributes, DWORD protect, DWORD sizeHigh, DWORD sizeLow, const WCHAR *wname)
{
    (void)attributes;
    off_t size = (off_t)(((uint64_t)sizeHigh << 32) | sizeLow);
    int writable = (protect & 0xFF) == PAGE_READWRITE || (protect & 0xFF) == PAGE_EXECUTE_READWRITE;
    int fd;
    if (file == INVALID_HANDLE_VALUE)
    {
        /* backed by the paging file: anonymous shared memory of the given size */
        if (size == 0)
        {
            set_error(ERROR_INVALID_PARAMETER);
            return NULL;
        }
        fd = memfd_create("evvavex-mapping", MFD_CLOEXEC);
        if (fd < 0 || ftruncate(fd, size) != 0)
        {
            DWORD e = win32_error_from_errno(errno);
            if (fd >= 0)
                close(fd);
            set_error(e);
            return NULL;
        }
        writable = 1;
    }
    else
    {
        int src = file_fd(file);
        if (src < 0)
            return NULL;
        struct stat st;
        if (fstat(src, &st) != 0)
        {
            set_error(win32_error_from_errno(errno));
            return NULL;
        }
        if (size == 0 && st.st_size == 0)
        {
            set_error(ERROR_FILE_INVALID);
            return NULL;
        }
        if (size > st.st_size && (!writable || ftruncate(src, size) != 0))
        {
            set_error(ERROR_DISK_FULL);
            return NULL;
        }
        if (size == 0)
            size = st.st_size;
        fd = fcntl(src, F_DUPFD_CLOEXEC, 0);
        if (fd < 0)
        {
            set_error(win32_error_from_errno(errno));
            return NULL;
        }
    }
    char *name = utf8_from_utf16(wname);
    lock_table();
    struct object *o;
    HANDLE h = create_object(K_MAPPING, name, &o);
    if (o)
    {
        o->map_fd = fd;
        o->map_size = size;
        o->map_prot = writable ? PROT_READ | PROT_WRITE : PROT_READ;
    }
    else
        close(fd);   /* an existing mapping of that name was opened (or none could be) */
    free(name);
    unlock_table();
    return h;
}

EXPORT HANDLE OpenFileMappingW(DWORD access, BOOL inherit, const WCHAR *wname)
{
    (void)access; (void)inherit;
    char *name = utf8_from_utf16(wname);
    lock_table();
    HANDLE h = open_named(K_MAPPING, name);
    free(name);
    unlock_table();
    return h;
}

EXPORT void *MapViewOfFile(HANDLE mapping, DWORD access, DWORD offsetHigh, DWORD offsetLow, size_t bytes)
{
    lock_table();
    struct object *o = lookup_kind(mapping, K_MAPPING);
    int fd = -1, prot = 0;
    off_t size = 0;
    if (o)
    {
        fd = o->map_fd;
        prot = o->map_prot;
        size = o->map_size;
    }
    pthread_mutex_unlock(&lock);
    if (fd < 0)
    {
        set_error(ERROR_INVALID_HANDLE);
        return NULL;
    }
    off_t offset = (off_t)(((uint64_t)offsetHigh << 32) | offsetLow);
    int want_write = (access & FILE_MAP_WRITE) != 0;
    if (offset % sysconf(_SC_PAGESIZE) != 0 || offset > size || (want_write && !(prot & PROT_WRITE)))
    {
        set_error(want_write && !(prot & PROT_WRITE) ? ERROR_ACCESS_DENIED : ERROR_INVALID_PARAMETER);
        return NULL;
    }
    if (bytes == 0)
        bytes = (size_t)(size - offset);
    if (bytes == 0 || (off_t)bytes > size - offset)
    {
        set_error(ERROR_ACCESS_DENIED);
        return NULL;
    }
    int copy = (access & FILE_MAP_COPY) && !want_write;
    void *addr = mmap(NULL, bytes, want_write || copy ? PROT_READ | PROT_WRITE : PROT_READ,
                      copy ? MAP_PRIVATE : MAP_SHARED, fd, offset);
    if (addr == MAP_FAILED)
    {
        set_error(win32_error_from_errno(errno));
        return NULL;
    }
    struct view *v = malloc(sizeof *v);
    if (!v)
    {
        munmap(addr, bytes);
        set_error(ERROR_NOT_ENOUGH_MEMORY);
        return NULL;
    }
    v->addr = addr;
    v->length = bytes;
    lock_table();
    v->next = views;
    views = v;
    pthread_mutex_unlock(&lock);
    set_error(ERROR_SUCCESS);
    return addr;
}

EXPORT BOOL UnmapViewOfFile(const void *addr)
{
    struct view *found = NULL;
    lock_table();
    for (struct view **p = &views; *p; p = &(*p)->next)
    {
        if ((*p)->addr == addr)
        {
            found = *p;
            *p = found->next;
            break;
        }
    }
    pthread_mutex_unlock(&lock);
    if (!found)
    {
        set_error(ERROR_INVALID_ADDRESS);
        return 0;
    }
    munmap(found->addr, found->length);
    free(found);
    set_error(ERROR_SUCCESS);
    return 1;
}

/* ------------------------------------------------------------------------------------------------ */
/* system information                                                                               */

/* SYSTEM_INFO as Windows lays it out for the process' bitness */
struct system_info
{
    WORD processor_architecture, reserved;
    DWORD page_size;
    void *minimum_application_address, *maximum_application_address;
    uintptr_t active_processor_mask;
    DWORD number_of_processors, processor_type, allocation_granularity;
    WORD processor_level, processor_revision;
};

/* The top of the user address space: from the highest mapping in /proc/self/maps, rounded up to a power of 2. */
static uint64_t user_address_space(void)
{
    uint64_t top = 0;
    FILE *f = fopen("/proc/self/maps", "r");
    if (f)
    {
        char line[512];
        while (fgets(line, sizeof line, f))
        {
            unsigned long long lo, hi;
            if (sscanf(line, "%llx-%llx", &lo, &hi) == 2 && hi > top && hi < (1ULL << 60))
                top = hi;
        }
        fclose(f);
    }
    uint64_t space = 1ULL << 32;
    while (space < top)
        space <<= 1;
    return sizeof(void *) == 4 ? (1ULL << 31) : space;
}

/* The processors of a CPU set as a Windows affinity mask */
static uintptr_t mask_of(const cpu_set_t *set)
{
    uintptr_t mask = 0;
    for (int i = 0; i < (int)(8 * sizeof mask); i++)
        if (CPU_ISSET(i, set))
            mask |= (uintptr_t)1 << i;
    return mask;
}

EXPORT void GetSystemInfo(struct system_info *si)
{
    long page = sysconf(_SC_PAGESIZE);
    long cpus = sysconf(_SC_NPROCESSORS_ONLN);
    memset(si, 0, sizeof *si);
#if defined(__x86_64__)
    si->processor_architecture = 9;    /* PROCESSOR_ARCHITECTURE_AMD64 */
    si->processor_type = 8664;         /* PROCESSOR_AMD_X8664 */
#elif defined(__aarch64__)
    si->processor_architecture = 12;   /* PROCESSOR_ARCHITECTURE_ARM64 */
    si->processor_type = 0;
#elif defined(__i386__)
    si->processor_architecture = 0;    /* PROCESSOR_ARCHITECTURE_INTEL */
    si->processor_type = 586;
#endif
    si->page_size = (DWORD)page;
    si->minimum_application_address = (void *)(uintptr_t)0x10000;
    si->maximum_application_address = (void *)(uintptr_t)(user_address_space() - 0x10000 - 1);
    cpu_set_t set;
    CPU_ZERO(&set);
    if (sched_getaffinity(0, sizeof set, &set) == 0)
        si->active_processor_mask = mask_of(&set);
    si->number_of_processors = (DWORD)cpus;
    si->allocation_granularity = page > 0x10000 ? (DWORD)page : 0x10000;
    si->processor_level = 0;
    si->processor_revision = 0;
}

struct memory_status_ex
{
    DWORD length, memory_load;
    uint64_t total_phys, avail_phys, total_page_file, avail_page_file, total_virtual, avail_virtual,
        avail_extended_virtual;
};

/* The "Name:   N kB" values of a /proc file, in bytes, read in one pass; -1 for each one absent. */
static void proc_kb(const char *file, int count, const char *const keys[], int64_t values[])
{
    for (int i = 0; i < count; i++)
        values[i] = -1;
    FILE *f = fopen(file, "r");
    if (!f)
        return;
    char line[256];
    while (fgets(line, sizeof line, f))
    {
        for (int i = 0; i < count; i++)
        {
            size_t keylen = strlen(keys[i]);
            if (values[i] < 0 && strncmp(line, keys[i], keylen) == 0 && line[keylen] == ':')
                values[i] = strtoll(line + keylen + 1, NULL, 10) * 1024;
        }
    }
    fclose(f);
}

EXPORT BOOL GlobalMemoryStatusEx(struct memory_status_ex *ms)
{
    if (ms->length != sizeof *ms)
    {
        set_error(ERROR_INVALID_PARAMETER);
        return 0;
    }
    static const char *const mem_keys[] = { "MemTotal", "MemAvailable", "SwapTotal", "SwapFree" };
    static const char *const vm_key[] = { "VmSize" };
    int64_t mem[4], vm_size;
    proc_kb("/proc/meminfo", 4, mem_keys, mem);
    proc_kb("/proc/self/status", 1, vm_key, &vm_size);
    int64_t total = mem[0], avail = mem[1], swap_total = mem[2], swap_free = mem[3];
    if (total < 0)
    {
        struct sysinfo s;
        if (sysinfo(&s) != 0)
        {
            set_error(win32_error_from_errno(errno));
            return 0;
        }
        total = (int64_t)s.totalram * s.mem_unit;
        avail = (int64_t)s.freeram * s.mem_unit;
        swap_total = (int64_t)s.totalswap * s.mem_unit;
        swap_free = (int64_t)s.freeswap * s.mem_unit;
    }
    if (avail < 0)
        avail = 0;
    if (swap_total < 0)
        swap_total = 0;
    if (swap_free < 0)
        swap_free = 0;
    uint64_t space = user_address_space();
    struct rlimit rl;
    if (getrlimit(RLIMIT_AS, &rl) == 0 && rl.rlim_cur != RLIM_INFINITY && rl.rlim_cur < space)
        space = rl.rlim_cur;
    ms->memory_load = total > 0 ? (DWORD)(100 * (total - avail) / total) : 0;
    ms->total_phys = (uint64_t)total;
    ms->avail_phys = (uint64_t)avail;
    ms->total_page_file = (uint64_t)(total + swap_total);
    ms->avail_page_file = (uint64_t)(avail + swap_free);
    ms->total_virtual = space;
    ms->avail_virtual = vm_size >= 0 && (uint64_t)vm_size < space ? space - (uint64_t)vm_size : 0;
    ms->avail_extended_virtual = 0;
    set_error(ERROR_SUCCESS);
    return 1;
}

/* ------------------------------------------------------------------------------------------------ */
/* threads                                                                                          */

EXPORT HANDLE GetCurrentThread(void)
{
    return PSEUDO_CURRENT_THREAD;
}

/* Only the calling thread's pseudo handle is known here. Returns the previous mask, 0 on failure. */
EXPORT uintptr_t SetThreadAffinityMask(HANDLE thread, uintptr_t mask)
{
    cpu_set_t old, set;
    if (thread != PSEUDO_CURRENT_THREAD)
    {
        set_error(ERROR_INVALID_HANDLE);
        return 0;
    }
    if (mask == 0 || sched_getaffinity(0, sizeof old, &old) != 0)
    {
        set_error(ERROR_INVALID_PARAMETER);
        return 0;
    }
    CPU_ZERO(&set);
    for (int i = 0; i < (int)(8 * sizeof mask); i++)
        if (mask & ((uintptr_t)1 << i))
            CPU_SET(i, &set);
    if (sched_setaffinity(0, sizeof set, &set) != 0)
    {
        set_error(ERROR_INVALID_PARAMETER);
        return 0;
    }
    set_error(ERROR_SUCCESS);
    return mask_of(&old);
}

/* ------------------------------------------------------------------------------------------------ */
/* FormatMessageW for the system's messages of the errors above                                     */

#define FORMAT_MESSAGE_ALLOCATE_BUFFER 0x100
#define FORMAT_MESSAGE_FROM_SYSTEM 0x1000

static const struct { DWORD code; const char *text; } messages[] = {
    { ERROR_SUCCESS, "The operation completed successfully." },
    { ERROR_FILE_NOT_FOUND, "The system cannot find the file specified." },
    { ERROR_PATH_NOT_FOUND, "The system cannot find the path specified." },
    { ERROR_TOO_MANY_OPEN_FILES, "The system cannot open the file." },
    { ERROR_ACCESS_DENIED, "Access is denied." },
    { ERROR_INVALID_HANDLE, "The handle is invalid." },
    { ERROR_NOT_ENOUGH_MEMORY, "Not enough memory resources are available to process this command." },
    { ERROR_WRITE_PROTECT, "The media is write protected." },
    { ERROR_GEN_FAILURE, "A device attached to the system is not functioning." },
    { ERROR_SHARING_VIOLATION, "The process cannot access the file because it is being used by another process." },
    { ERROR_HANDLE_EOF, "Reached the end of the file." },
    { ERROR_FILE_EXISTS, "The file exists." },
    { ERROR_INVALID_PARAMETER, "The parameter is incorrect." },
    { ERROR_DISK_FULL, "There is not enough space on the disk." },
    { ERROR_SEM_TIMEOUT, "The semaphore timeout period has expired." },
    { ERROR_NEGATIVE_SEEK, "An attempt was made to move the file pointer before the beginning of the file." },
    { ERROR_ALREADY_EXISTS, "Cannot create a file when that file already exists." },
    { ERROR_FILENAME_EXCED_RANGE, "The filename or extension is too long." },
    { ERROR_PIPE_BUSY, "All pipe instances are busy." },
    { ERROR_NOT_OWNER, "Attempt to release mutex not owned by caller." },
    { ERROR_INVALID_ADDRESS, "Attempt to access invalid address." },
    { ERROR_NOACCESS, "Invalid access to memory location." },
    { ERROR_OPERATION_ABORTED, "The I/O operation has been aborted because of either a thread exit or an application request." },
    { ERROR_FILE_INVALID, "The volume for a file has been externally altered so that the opened file is no longer valid." },
    { ERROR_UNKNOWN_REVISION, "The revision level is unknown." },
};

EXPORT DWORD FormatMessageW(DWORD flags, const void *source, DWORD id, DWORD language, WCHAR *buffer, DWORD size, void *arguments)
{
    (void)source; (void)language; (void)arguments;
    const char *text = NULL;
    if (flags & FORMAT_MESSAGE_FROM_SYSTEM)
        for (size_t i = 0; i < sizeof messages / sizeof messages[0]; i++)
            if (messages[i].code == id)
                text = messages[i].text;
    if (!text)
    {
        set_error(ERROR_MR_MID_NOT_FOUND);
        return 0;
    }
    if ((flags & FORMAT_MESSAGE_ALLOCATE_BUFFER) || buffer == NULL)
    {
        set_error(ERROR_INVALID_PARAMETER);   /* no caller here asks for an allocated buffer */
        return 0;
    }
    size_t n = strlen(text) + 2;   /* the system's messages end with CR LF; all ASCII */
    if (n + 1 > size)
    {
        set_error(122);   /* ERROR_INSUFFICIENT_BUFFER */
        return 0;
    }
    size_t i = 0;
    for (; text[i]; i++)
        buffer[i] = (WCHAR)(unsigned char)text[i];
    buffer[i++] = '\r';
    buffer[i++] = '\n';
    buffer[i] = 0;
    set_error(ERROR_SUCCESS);
    return (DWORD)n;
}
