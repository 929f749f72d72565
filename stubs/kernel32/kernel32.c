/*
 * Stand-in for the kernel32.dll calls that LcdWriter.dll makes through P/Invoke and Mono cannot
 * answer here: the dynamic library loader (LoadLibrary, GetProcAddress, FreeLibrary), on top of
 * dlopen. LcdWriter.dll.config maps kernel32 to this library off Windows.
 */
#include <dlfcn.h>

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
