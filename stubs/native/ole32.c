/* Stand-in for Windows' ole32 and the two URL-zone objects of urlmon: CoCreateInstance makes the
   internet security manager, whose MapUrlToZone puts file: URLs in zone 0, hosts without a dot
   (localhost, a plain intranet name) in zone 1 (Intranet) and any other host in zone 3
   (Internet), and the zone manager, whose GetZoneActionPolicy answers the user logon action with
   Windows' default templates: automatic logon only in the Intranet zone for zones 0-3, prompt
   for zone 4. */
#include <stdint.h>
#include <stdlib.h>
#include <string.h>

#define S_OK 0
#define E_NOTIMPL ((int32_t)0x80004001)
#define E_NOINTERFACE ((int32_t)0x80004002)
#define E_INVALIDARG ((int32_t)0x80070057)
#define REGDB_E_CLASSNOTREG ((int32_t)0x80040154)
#define URLACTION_CREDENTIALS_USE 0x1A00

typedef struct { uint32_t data1; uint16_t data2, data3; uint8_t data4[8]; } GUID;
typedef struct { void **vtbl; const GUID *iid; int32_t refs; } Object;

static const GUID IID_IUnknown = {0x00000000, 0x0000, 0x0000, {0xc0, 0, 0, 0, 0, 0, 0, 0x46}};
static const GUID CLSID_InternetSecurityManager = {0x7b8a2d94, 0x0ac9, 0x11d1, {0x89, 0x6c, 0x00, 0xc0, 0x4f, 0xb6, 0xbf, 0xc4}};
static const GUID CLSID_InternetZoneManager = {0x7b8a2d95, 0x0ac9, 0x11d1, {0x89, 0x6c, 0x00, 0xc0, 0x4f, 0xb6, 0xbf, 0xc4}};
static const GUID IID_IInternetSecurityManager = {0x79eac9ee, 0xbaf9, 0x11ce, {0x8c, 0x82, 0x00, 0xaa, 0x00, 0x4b, 0xa9, 0x0b}};
static const GUID IID_IInternetZoneManager = {0x79eac9ef, 0xbaf9, 0x11ce, {0x8c, 0x82, 0x00, 0xaa, 0x00, 0x4b, 0xa9, 0x0b}};

static int32_t QueryInterface(Object *self, const GUID *iid, void **object)
{
    if (memcmp(iid, &IID_IUnknown, sizeof(GUID)) != 0 && memcmp(iid, self->iid, sizeof(GUID)) != 0) {
        *object = NULL;
        return E_NOINTERFACE;
    }
    self->refs++;
    *object = self;
    return S_OK;
}

static uint32_t AddRef(Object *self)
{
    return ++self->refs;
}

static uint32_t Release(Object *self)
{
    int32_t refs = --self->refs;
    if (refs == 0)
        free(self);
    return refs;
}

/* Fills the slots before the called ones, so that these keep their places in the vtable. */
static int32_t NotImplemented(void)
{
    return E_NOTIMPL;
}

static int ascii_lower(uint16_t c)
{
    return c >= 'A' && c <= 'Z' ? c + 32 : c;
}

static int32_t MapUrlToZone(Object *self, const uint16_t *url, uint32_t *zone, uint32_t flags)
{
    const char *file = "file:";
    int i = 0;
    while (file[i] && ascii_lower(url[i]) == file[i])
        i++;
    if (!file[i]) {
        *zone = 0;
        return S_OK;
    }
    for (i = 0; url[i] && !(url[i] == ':' && url[i + 1] == '/' && url[i + 2] == '/'); i++)
        ;
    if (!url[i])
        return E_INVALIDARG;
    *zone = 1;
    for (i += 3; url[i] && url[i] != '/' && url[i] != ':' && url[i] != '?' && url[i] != '#'; i++)
        if (url[i] == '.')
            *zone = 3;
    return S_OK;
}

static int32_t GetZoneActionPolicy(Object *self, uint32_t zone, uint32_t action, uint8_t *policy,
                                   uint32_t size, uint32_t urlZoneReg)
{
    uint32_t value = zone == 4 ? 0x00010000 : 0x00020000;
    if (action != URLACTION_CREDENTIALS_USE || zone > 4 || size < sizeof(value))
        return E_INVALIDARG;
    memcpy(policy, &value, sizeof(value));
    return S_OK;
}

/* IUnknown, SetSecuritySite, GetSecuritySite, MapUrlToZone */
static void *securityManagerVtbl[] = {QueryInterface, AddRef, Release, NotImplemented, NotImplemented, MapUrlToZone};
/* IUnknown, GetZoneAttributes, SetZoneAttributes, GetZoneCustomPolicy, SetZoneCustomPolicy,
   GetZoneActionPolicy */
static void *zoneManagerVtbl[] = {QueryInterface, AddRef, Release, NotImplemented, NotImplemented,
                                  NotImplemented, NotImplemented, GetZoneActionPolicy};

int32_t CoCreateInstance(const GUID *clsid, void *outer, uint32_t context, const GUID *iid, void **object)
{
    Object *created = malloc(sizeof(Object));
    if (memcmp(clsid, &CLSID_InternetSecurityManager, sizeof(GUID)) == 0) {
        created->vtbl = securityManagerVtbl;
        created->iid = &IID_IInternetSecurityManager;
    } else if (memcmp(clsid, &CLSID_InternetZoneManager, sizeof(GUID)) == 0) {
        created->vtbl = zoneManagerVtbl;
        created->iid = &IID_IInternetZoneManager;
    } else {
        free(created);
        *object = NULL;
        return REGDB_E_CLASSNOTREG;
    }
    created->refs = 0;
    int32_t result = QueryInterface(created, iid, object);
    if (result != S_OK)
        free(created);
    return result;
}
