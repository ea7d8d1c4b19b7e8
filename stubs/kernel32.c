/* Stand-in for kernel32's thread calls on Linux: OpenThread, SuspendThread, ResumeThread and
   CloseHandle for threads of the calling process. A suspended thread waits in a SIGUSR2 handler,
   a signal the .NET runtime leaves alone, until its suspend count is back at zero. */
#define _GNU_SOURCE
#include <errno.h>
#include <limits.h>
#include <linux/futex.h>
#include <pthread.h>
#include <signal.h>
#include <stdio.h>
#include <stdlib.h>
#include <sys/syscall.h>
#include <unistd.h>

/* One entry a thread, claimed under the lock on first use and kept, so the signal handler finds
   it without locking or allocating. */
struct thread_state
{
    int tid;
    unsigned count;
    unsigned parked;
};

static struct thread_state threads[1024];
static pthread_mutex_t lock = PTHREAD_MUTEX_INITIALIZER;

static void futex(unsigned *word, int op, unsigned value)
{
    syscall(SYS_futex, word, op, value, NULL, NULL, 0);
}

static struct thread_state *find(int tid, int claim)
{
    for (size_t i = 0; i < sizeof threads / sizeof *threads; i++)
    {
        int found = __atomic_load_n(&threads[i].tid, __ATOMIC_SEQ_CST);
        if (found == 0 && claim)
        {
            __atomic_store_n(&threads[i].tid, tid, __ATOMIC_SEQ_CST);
            return &threads[i];
        }
        if (found == tid)
        {
            return &threads[i];
        }
    }
    return NULL;
}

/* Runs on the suspended thread: reports it parked, then waits until the count is zero. */
static void park(int signal)
{
    int saved = errno;
    struct thread_state *state = find(gettid(), 0);
    unsigned count;
    do
    {
        __atomic_store_n(&state->parked, 1, __ATOMIC_SEQ_CST);
        futex(&state->parked, FUTEX_WAKE, INT_MAX);
        count = __atomic_load_n(&state->count, __ATOMIC_SEQ_CST);
        if (count != 0)
        {
            futex(&state->count, FUTEX_WAIT, count);
        }
    } while (count != 0);
    errno = saved;
}

void *OpenThread(unsigned desiredAccess, int inheritHandle, unsigned threadId)
{
    char path[64];
    snprintf(path, sizeof path, "/proc/self/task/%u", threadId);
    if (access(path, F_OK) != 0)
    {
        return NULL;
    }
    pthread_mutex_lock(&lock);
    struct thread_state *state = find((int)threadId, 1);
    pthread_mutex_unlock(&lock);
    if (state == NULL)
    {
        return NULL;
    }
    struct thread_state **handle = malloc(sizeof *handle);
    *handle = state;
    return handle;
}

unsigned SuspendThread(void *thread)
{
    static int installed;
    struct thread_state *state = *(struct thread_state **)thread;
    pthread_mutex_lock(&lock);
    if (!installed)
    {
        struct sigaction action = { .sa_handler = park, .sa_flags = SA_RESTART };
        sigaction(SIGUSR2, &action, NULL);
        installed = 1;
    }
    unsigned previous = __atomic_fetch_add(&state->count, 1, __ATOMIC_SEQ_CST);
    if (previous == 0)
    {
        __atomic_store_n(&state->parked, 0, __ATOMIC_SEQ_CST);
    }
    pthread_mutex_unlock(&lock);
    if (previous == 0)
    {
        syscall(SYS_tgkill, getpid(), state->tid, SIGUSR2);
        while (__atomic_load_n(&state->parked, __ATOMIC_SEQ_CST) == 0)
        {
            futex(&state->parked, FUTEX_WAIT, 0);
        }
    }
    return previous;
}

unsigned ResumeThread(void *thread)
{
    struct thread_state *state = *(struct thread_state **)thread;
    pthread_mutex_lock(&lock);
    unsigned previous = __atomic_load_n(&state->count, __ATOMIC_SEQ_CST);
    if (previous != 0 && __atomic_sub_fetch(&state->count, 1, __ATOMIC_SEQ_CST) == 0)
    {
        futex(&state->count, FUTEX_WAKE, INT_MAX);
    }
    pthread_mutex_unlock(&lock);
    return previous;
}

int CloseHandle(void *handle)
{
    free(handle);
    return 1;
}
