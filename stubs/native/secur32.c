/* Stand-in for Windows' secur32 (SSPI): AcquireCredentialsHandle succeeds for a package that the
   environment variable SSPI_PACKAGES lists (comma-separated, e.g. "CREDSSP,Negotiate") and
   fails with SEC_E_SECPKG_NOT_FOUND for any other; FreeCredentialsHandle has nothing to free. */
#include <stdint.h>
#include <stdlib.h>
#include <string.h>
#include <strings.h>

#define SEC_E_OK 0
#define SEC_E_SECPKG_NOT_FOUND ((int)0x80090305)

typedef struct { uintptr_t lower, upper; } SecHandle;

static int is_listed(const char *package)
{
    const char *list = getenv("SSPI_PACKAGES");
    size_t length = strlen(package);
    while (list && *list) {
        const char *end = strchr(list, ',');
        size_t n = end ? (size_t)(end - list) : strlen(list);
        if (n == length && strncasecmp(list, package, n) == 0)
            return 1;
        list = end ? end + 1 : NULL;
    }
    return 0;
}

int AcquireCredentialsHandle(const char *principal, const char *package, int credentialUse,
                             void *logonId, void *authData, int getKeyFn, void *getKeyArgument,
                             SecHandle *credential, int64_t *expiry)
{
    static uintptr_t lastHandle;
    if (package == NULL || !is_listed(package))
        return SEC_E_SECPKG_NOT_FOUND;
    credential->lower = ++lastHandle;
    credential->upper = 0;
    return SEC_E_OK;
}

int FreeCredentialsHandle(SecHandle *credential)
{
    return SEC_E_OK;
}
