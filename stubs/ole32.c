/* Stand-in for the Windows firewall's COM server, which Linux lacks: exports ole32's
 * CoCreateInstance for the three class IDs that LorroVik's Firewall.getInstance uses, and only the
 * members Firewall calls. The firewall's state is a text file named by FIREWALL_STATE, a line per
 * authorized application ("app<TAB>path<TAB>name") and per open port ("port<TAB>number<TAB>protocol<TAB>name").
 * Build: gcc -shared -fPIC -o stubs/libole32.so stubs/ole32.c; Mono finds it through LD_LIBRARY_PATH. */
#define _GNU_SOURCE
#include <stdint.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>

typedef int32_t HRESULT;
typedef const uint16_t *BSTR;
typedef struct { uint32_t a; uint16_t b, c; uint8_t d[8]; } GUID;
typedef struct { void **vtbl; char *name, *path; int32_t protocol, port; } Object;

#define S_OK 0
#define E_NOTIMPL ((HRESULT)0x80004001)
#define E_FAIL ((HRESULT)0x80004005)
#define REGDB_E_CLASSNOTREG ((HRESULT)0x80040154)

static const GUID CLSID_NetFwMgr = { 0x304CE942, 0x6E39, 0x40D8, { 0x94, 0x3A, 0xB9, 0x13, 0xC4, 0x0C, 0x9C, 0xD4 } };
static const GUID CLSID_NetFwAuthorizedApplication = { 0xEC9846B3, 0x2762, 0x4A6B, { 0xA2, 0x14, 0x6A, 0xCB, 0x60, 0x34, 0x62, 0xD2 } };
static const GUID CLSID_NetFwOpenPort = { 0x0CA545C6, 0x37AD, 0x4A6C, { 0xBF, 0x92, 0x9F, 0x76, 0x10, 0x06, 0x7E, 0xF5 } };

/* A BSTR is UTF-16LE with its byte count just before it; the state file is UTF-8. */
static char *utf8(BSTR s)
{
    uint32_t n = s ? ((const uint32_t *)s)[-1] / 2 : 0;
    char *out = malloc(n * 3 + 1), *o = out;
    for (uint32_t i = 0; i < n; i++) {
        uint32_t c = s[i];
        if (c >= 0xD800 && c < 0xDC00 && i + 1 < n)
            c = 0x10000 + ((c - 0xD800) << 10) + (s[++i] - 0xDC00);
        if (c < 0x80)
            *o++ = c;
        else {
            int extra = c < 0x800 ? 1 : c < 0x10000 ? 2 : 3;
            *o++ = (0xFF00 >> (extra + 1)) | c >> 6 * extra;
            while (extra--)
                *o++ = 0x80 | (c >> 6 * extra & 0x3F);
        }
    }
    *o = 0;
    return out;
}

static FILE *state(const char *mode)
{
    const char *path = getenv("FIREWALL_STATE");
    return path ? fopen(path, mode) : NULL;
}

/* Rewrites the state without the entry that starts with prefix (which it frees); a new entry, if given, is appended. */
static HRESULT update(char *prefix, const char *name)
{
    FILE *f = state("a+");
    if (!f) {
        free(prefix);
        return E_FAIL;
    }
    fseek(f, 0, SEEK_END);
    long size = ftell(f);
    char *text = calloc(size + 1, 1);
    rewind(f);
    size = fread(text, 1, size, f);
    fclose(f);
    f = state("w");
    for (char *line = strtok(text, "\n"); line; line = strtok(NULL, "\n"))
        if (strncmp(line, prefix, strlen(prefix)))
            fprintf(f, "%s\n", line);
    if (name)
        fprintf(f, "%s%s\n", prefix, name);
    fclose(f);
    free(text);
    free(prefix);
    return S_OK;
}

static HRESULT QueryInterface(Object *self, const GUID *iid, void **out) { *out = self; return S_OK; }
static uint32_t AddRef(Object *self) { return 1; }
static uint32_t Release(Object *self) { return 1; } /* objects live as long as the process */
static HRESULT NotImplemented() { return E_NOTIMPL; }

static void *policyVtbl[], *profileVtbl[], *portsVtbl[], *appsVtbl[];
static Object policy = { policyVtbl }, profile = { profileVtbl }, ports = { portsVtbl }, apps = { appsVtbl };

static HRESULT GetLocalPolicy(Object *self, Object **out) { *out = &policy; return S_OK; }
static HRESULT GetCurrentProfile(Object *self, Object **out) { *out = &profile; return S_OK; }
static HRESULT GetGloballyOpenPorts(Object *self, Object **out) { *out = &ports; return S_OK; }
static HRESULT GetAuthorizedApplications(Object *self, Object **out) { *out = &apps; return S_OK; }

static HRESULT PutName(Object *self, BSTR name) { free(self->name); self->name = utf8(name); return S_OK; }
static HRESULT PutPath(Object *self, BSTR path) { free(self->path); self->path = utf8(path); return S_OK; }
static HRESULT PutProtocol(Object *self, int32_t protocol) { self->protocol = protocol; return S_OK; }
static HRESULT PutPort(Object *self, int32_t port) { self->port = port; return S_OK; }

static HRESULT AddApp(Object *self, Object *app)
{
    char *prefix;
    asprintf(&prefix, "app\t%s\t", app->path ? app->path : "");
    return update(prefix, app->name ? app->name : "");
}

static HRESULT RemoveApp(Object *self, BSTR path)
{
    char *prefix, *p = utf8(path);
    asprintf(&prefix, "app\t%s\t", p);
    free(p);
    return update(prefix, NULL);
}

static HRESULT AddPort(Object *self, Object *port)
{
    char *prefix;
    asprintf(&prefix, "port\t%d\t%d\t", port->port, port->protocol);
    return update(prefix, port->name ? port->name : "");
}

static HRESULT RemovePort(Object *self, int32_t number, int32_t protocol)
{
    char *prefix;
    asprintf(&prefix, "port\t%d\t%d\t", number, protocol);
    return update(prefix, NULL);
}

/* Slots 0-2 are IUnknown's, 3-6 IDispatch's (never called), then each interface's members in the firewall's
 * own order, property getters before setters; members Firewall doesn't call answer E_NOTIMPL. */
#define UNKNOWN_DISPATCH (void *)QueryInterface, (void *)AddRef, (void *)Release, \
    (void *)NotImplemented, (void *)NotImplemented, (void *)NotImplemented, (void *)NotImplemented
#define NOT_CALLED (void *)NotImplemented
static void *mgrVtbl[] = { UNKNOWN_DISPATCH, (void *)GetLocalPolicy };
static void *policyVtbl[] = { UNKNOWN_DISPATCH, (void *)GetCurrentProfile };
/* Type, FirewallEnabled, ExceptionsNotAllowed, NotificationsDisabled, UnicastResponsesToMulticastBroadcastDisabled,
 * RemoteAdminSettings, IcmpSettings, GloballyOpenPorts, Services, AuthorizedApplications */
static void *profileVtbl[] = { UNKNOWN_DISPATCH, NOT_CALLED, NOT_CALLED, NOT_CALLED, NOT_CALLED, NOT_CALLED, NOT_CALLED,
    NOT_CALLED, NOT_CALLED, NOT_CALLED, NOT_CALLED, NOT_CALLED, (void *)GetGloballyOpenPorts, NOT_CALLED,
    (void *)GetAuthorizedApplications };
/* Count, Add, Remove */
static void *appsVtbl[] = { UNKNOWN_DISPATCH, NOT_CALLED, (void *)AddApp, (void *)RemoveApp };
static void *portsVtbl[] = { UNKNOWN_DISPATCH, NOT_CALLED, (void *)AddPort, (void *)RemovePort };
/* Name, ProcessImageFileName */
static void *appVtbl[] = { UNKNOWN_DISPATCH, NOT_CALLED, (void *)PutName, NOT_CALLED, (void *)PutPath };
/* Name, IpVersion, Protocol, Port */
static void *portVtbl[] = { UNKNOWN_DISPATCH, NOT_CALLED, (void *)PutName, NOT_CALLED, NOT_CALLED,
    NOT_CALLED, (void *)PutProtocol, NOT_CALLED, (void *)PutPort };

HRESULT CoCreateInstance(const GUID *clsid, void *outer, uint32_t context, const GUID *iid, void **out)
{
    Object *object = calloc(1, sizeof *object);
    object->vtbl = !memcmp(clsid, &CLSID_NetFwMgr, sizeof *clsid) ? mgrVtbl
        : !memcmp(clsid, &CLSID_NetFwAuthorizedApplication, sizeof *clsid) ? appVtbl
        : !memcmp(clsid, &CLSID_NetFwOpenPort, sizeof *clsid) ? portVtbl : NULL;
    if (!object->vtbl) {
        free(object);
        object = NULL;
    }
    *out = object;
    return object ? S_OK : REGDB_E_CLASSNOTREG;
}
