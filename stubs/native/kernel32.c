/*
 * Stands in for kernel32.dll (Windows) on Linux/Mono: LoadLibrary, GetProcAddress (by ordinal) and FreeLibrary,
 * as LAService's LAControlThread declares them (DllImport "kernel32", mapped to libkernel32.so by a <dllmap>).
 *
 * LoadLibrary("name.dll") loads the stand-in libname.so (lower case) from the folder this library was loaded
 * from, else through the usual dlopen search. Handles are small numbers (the callers keep them in an int, which
 * cannot hold a 64-bit pointer). GetProcAddress takes an ordinal n (below 0x10000, as on Windows) and returns the
 * stand-in's exported symbol "ordinal_<n>".
 */
#define _GNU_SOURCE
#include <ctype.h>
#include <dlfcn.h>
#include <limits.h>
#include <stdio.h>
#include <string.h>

#define MAX_MODULES 64

static void *modules[MAX_MODULES];

static void *open_beside_self(const char *file)
{
    Dl_info info;
    char path[PATH_MAX];
    const char *slash;

    if (!dladdr((void *)&open_beside_self, &info) || !info.dli_fname)
        return NULL;
    slash = strrchr(info.dli_fname, '/');
    if (!slash)
        return NULL;
    if (snprintf(path, sizeof path, "%.*s/%s", (int)(slash - info.dli_fname), info.dli_fname, file) >= (int)sizeof path)
        return NULL;
    return dlopen(path, RTLD_NOW | RTLD_LOCAL);
}

int LoadLibrary(const char *lpLibFileName)
{
    char file[256];
    size_t len, i;
    const char *base;
    void *h;

    if (!lpLibFileName)
        return 0;
    base = strrchr(lpLibFileName, '\\');
    base = base ? base + 1 : lpLibFileName;
    len = strlen(base);
    if (len > 4 && strcasecmp(base + len - 4, ".dll") == 0)
        len -= 4;
    if (len == 0 || len > sizeof file - 8)
        return 0;
    memcpy(file, "lib", 3);
    for (i = 0; i < len; i++)
        file[3 + i] = (char)tolower((unsigned char)base[i]);
    strcpy(file + 3 + len, ".so");

    h = open_beside_self(file);
    if (!h)
        h = dlopen(file, RTLD_NOW | RTLD_LOCAL);
    if (!h)
        return 0;
    for (i = 0; i < MAX_MODULES; i++) {
        if (!modules[i]) {
            modules[i] = h;
            return (int)i + 1;
        }
    }
    dlclose(h);
    return 0;
}

void *GetProcAddress(int hModule, int lpProcName)
{
    char name[32];

    if (hModule < 1 || hModule > MAX_MODULES || !modules[hModule - 1])
        return NULL;
    if ((unsigned int)lpProcName > 0xFFFF)
        return NULL; /* only ordinals: the callers pass an int */
    snprintf(name, sizeof name, "ordinal_%d", lpProcName);
    return dlsym(modules[hModule - 1], name);
}

int FreeLibrary(int hLibModule)
{
    void *h;

    if (hLibModule < 1 || hLibModule > MAX_MODULES || !modules[hLibModule - 1])
        return 0;
    h = modules[hLibModule - 1];
    modules[hLibModule - 1] = NULL;
    return dlclose(h) == 0;
}
