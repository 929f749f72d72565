/*
 * Stand-in for the kernel32.dll calls that LcdWriter.dll makes through P/Invoke and Mono cannot
 * answer here: the dynamic library loader (LoadLibrary, GetProcAddress, FreeLibrary), on top of
 * dlopen, and the thread execution state that keeps the machine awake (SetThreadExecutionState),
 * which is kept and written in hex to $KERNEL32_EXECUTION_STATE or /tmp/kernel32.executionstate.
 * LcdWriter.dll.config maps kernel32 to this library off Windows.
 */
#include <dlfcn.h>
#include <stdio.h>
#include <stdlib.h>

#define ES_CONTINUOUS 0x80000000u

static unsigned execution_state = ES_CONTINUOUS;

/* Returns the state before the call; a state without ES_CONTINUOUS lasts for the call alone. */
unsigned SetThreadExecutionState(unsigned flags)
{
    unsigned previous = execution_state;
    const char *path = getenv("KERNEL32_EXECUTION_STATE");
    FILE *f;
    if (flags & ES_CONTINUOUS)
        execution_state = flags;
    if ((f = fopen(path ? path : "/tmp/kernel32.executionstate", "w"))) {
        fprintf(f, "%08x\n", flags & ES_CONTINUOUS ? execution_state : flags | execution_state);
        fclose(f);
    }
    return previous;
}

void *LoadLibrary(const char *path)
{
    return dlopen(path, RTLD_NOW | RTLD_LOCAL);
}

void *GetProcAddress(void *module, const char *name)
{
    return dlsym(module, name);
}

int FreeLibrary(void *module)
{
    return dlclose(module) == 0;
}
