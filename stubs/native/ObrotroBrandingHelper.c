/* Stand-in for the native branding library, built as an ELF shared object under its Windows file
   name ObrotroBrandingHelper.dll. The brand name, the help URL and the rebranding type come from
   the environment variables BRANDING_NAME, BRANDING_HELP_URL and BRANDING_TYPE. There is no art
   here, so GetImage gives a blank cx-by-cy bitmap of libgdiplus, the handle that Mono's
   Icon.FromHandle takes. UpdatePinProperty only checks its arguments. */
#include <iconv.h>
#include <stdint.h>
#include <stdlib.h>
#include <string.h>

#define E_INVALIDARG ((int32_t)0x80070057)
#define PixelFormat32bppARGB 0x0026200A

typedef struct {
    uint32_t version;
    void *debugEventCallback;
    int32_t suppressBackgroundThread;
    int32_t suppressExternalCodecs;
} GdiplusStartupInput;

int GdiplusStartup(uintptr_t *token, const GdiplusStartupInput *input, void *output);
int GdipCreateBitmapFromScan0(int width, int height, int stride, int format, uint8_t *scan0, void **bitmap);

/* Copies the variable's UTF-8 text into the caller's UTF-16 buffer of size characters, cut to
   fit; false when the variable is not set. */
static int copy_variable(const char *name, uint16_t *buffer, int size)
{
    const char *value = getenv(name);
    if (size <= 0)
        return 0;
    buffer[0] = 0;
    if (value == NULL)
        return 0;
    iconv_t converter = iconv_open("UTF-16LE", "UTF-8");
    char *in = (char *)value, *out = (char *)buffer;
    size_t inLeft = strlen(value), outLeft = (size_t)(size - 1) * 2;
    iconv(converter, &in, &inLeft, &out, &outLeft);
    iconv_close(converter);
    buffer[size - 1 - outLeft / 2] = 0;
    return 1;
}

int GetBrandName(uint16_t *brandName, int size, int brandingModule)
{
    return copy_variable("BRANDING_NAME", brandName, size);
}

int GetHelpURL(uint16_t *helpUrl, int size)
{
    return copy_variable("BRANDING_HELP_URL", helpUrl, size);
}

/* 0 muted, 1 co-branding, 2 none (also when the variable is not set) */
int GetRebrandingType(void)
{
    const char *value = getenv("BRANDING_TYPE");
    return value ? atoi(value) : 2;
}

void *GetImage(int imageType, int cx, int cy)
{
    static uintptr_t token;
    void *bitmap = NULL;
    if (!token) {
        GdiplusStartupInput input = {1, NULL, 0, 0};
        GdiplusStartup(&token, &input, NULL);
    }
    if (GdipCreateBitmapFromScan0(cx, cy, 0, PixelFormat32bppARGB, NULL, &bitmap) != 0)
        return NULL;
    return bitmap;
}

int UpdatePinProperty(void *hWnd, const uint16_t *appUserModelId)
{
    return hWnd != NULL && appUserModelId != NULL && appUserModelId[0] != 0 ? 0 : E_INVALIDARG;
}
