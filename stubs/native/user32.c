/* Stand-in for Windows' user32: SendMessage, with which BrandingHelperUI sets a window's icons.
   There is no window manager behind it here, so it does nothing and returns 0. */
#include <stdint.h>

intptr_t SendMessage(void *hWnd, unsigned msg, int wParam, intptr_t lParam)
{
    return 0;
}
