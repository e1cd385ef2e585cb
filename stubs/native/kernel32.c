/* Stand-in for Windows' kernel32: the LoadLibrary and GetProcAddress calls of BrandingHelper,
   done with dlopen and dlsym. */
#include <dlfcn.h>

void *LoadLibrary(const char *fileName)
{
    return dlopen(fileName, RTLD_NOW);
}

void *GetProcAddress(void *module, const char *procName)
{
    return dlsym(module, procName);
}
