/* Stand-in for Windows' kernel32: the LoadLibraryW and GetProcAddress calls of BrandingHelper,
   done with dlopen and dlsym; the UTF-16 path is turned into the UTF-8 that dlopen takes. */
#include <dlfcn.h>
#include <iconv.h>
#include <stddef.h>
#include <stdint.h>

void *LoadLibraryW(const uint16_t *fileName)
{
    char path[4096], *in = (char *)fileName, *out = path;
    size_t inLeft = 0, outLeft = sizeof path - 1;
    while (fileName[inLeft])
        inLeft++;
    inLeft *= sizeof *fileName;
    iconv_t utf16ToUtf8 = iconv_open("UTF-8", "UTF-16LE");
    size_t converted = iconv(utf16ToUtf8, &in, &inLeft, &out, &outLeft);
    iconv_close(utf16ToUtf8);
    if (converted == (size_t)-1)
        return NULL;
    *out = 0;
    return dlopen(path, RTLD_NOW);
}

void *GetProcAddress(void *module, const char *procName)
{
    return dlsym(module, procName);
}
