/*
 * Stand-in for the Windows DLLs that the project calls through [DllImport] (kernel32,
 * advapi32, gdi32, shell32, msi, SmartWarePatch.dll, ...). None exists on this machine; each
 * function here does the work from its input where the host can (a volume from the path, the
 * administrators from the real user id, the registry from Mono's store, an MSI view by running
 * its SQL), or, where the host is a device, a renderer or the OS's own UI, is a plain stand-in
 * that lets the code run.
 * Bound to the DLL names with Mono's dllmap in each program's or library's config.
 * Strings are the ANSI (UTF-8) forms unless a function says otherwise.
 */
#define _GNU_SOURCE
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <strings.h>
#include <ctype.h>
#include <stdint.h>
#include <limits.h>
#include <unistd.h>
#include <dirent.h>
#include <iconv.h>
#include <sys/stat.h>
#include <dlfcn.h>
#include <sqlite3.h>

typedef int BOOL;
typedef unsigned int UINT;
typedef unsigned short WCHAR;

/* ---- UTF-16 strings --------------------------------------------------------------------- */

static size_t wlen(const WCHAR *s)
{
    size_t n = 0;
    while (s && s[n])
        n++;
    return n;
}

/* UTF-16 to UTF-8, into a new buffer. */
static char *utf8(const WCHAR *s)
{
    size_t n = wlen(s), i, o = 0;
    char *out = (char *)malloc(n * 3 + 1);
    if (!out)
        return NULL;
    for (i = 0; i < n; i++) {
        unsigned c = s[i];
        if (c >= 0xD800 && c < 0xDC00 && i + 1 < n) {
            c = 0x10000 + ((c - 0xD800) << 10) + (s[++i] - 0xDC00);
        }
        if (c < 0x80) {
            out[o++] = (char)c;
        } else if (c < 0x800) {
            out[o++] = (char)(0xC0 | (c >> 6));
            out[o++] = (char)(0x80 | (c & 0x3F));
        } else if (c < 0x10000) {
            out[o++] = (char)(0xE0 | (c >> 12));
            out[o++] = (char)(0x80 | ((c >> 6) & 0x3F));
            out[o++] = (char)(0x80 | (c & 0x3F));
        } else {
            out[o++] = (char)(0xF0 | (c >> 18));
            out[o++] = (char)(0x80 | ((c >> 12) & 0x3F));
            out[o++] = (char)(0x80 | ((c >> 6) & 0x3F));
            out[o++] = (char)(0x80 | (c & 0x3F));
        }
    }
    out[o] = 0;
    return out;
}

static WCHAR *wdup(const void *s, size_t bytes)
{
    WCHAR *out = (WCHAR *)malloc(bytes + sizeof(WCHAR));
    if (out) {
        memcpy(out, s, bytes);
        out[bytes / sizeof(WCHAR)] = 0;
    }
    return out;
}

/* UTF-8 to UTF-16 (little-endian, as on x86 and Arm), into a new buffer; count gets its
 * characters. */
static WCHAR *utf16(const char *s, size_t *count)
{
    size_t in = strlen(s), out = in * sizeof(WCHAR);
    WCHAR *result = (WCHAR *)calloc(in + 1, sizeof(WCHAR));
    char *from = (char *)s, *to = (char *)result;
    iconv_t cd = iconv_open("UTF-16LE", "UTF-8");
    if (cd != (iconv_t)-1) {
        iconv(cd, &from, &in, &to, &out);
        iconv_close(cd);
    }
    *count = result ? (size_t)((WCHAR *)to - result) : 0;
    return result;
}

/* ---- kernel32: volumes ------------------------------------------------------------------ */

/* Finds the mount that holds path: its mount point (with a trailing '/'), its file system type
 * and its device. Returns 0 when no mount holds it. */
static int find_mount(const char *path, char *mountPoint, size_t mpLen, char *fsType, size_t fsLen,
                      unsigned *major, unsigned *minor)
{
    char full[PATH_MAX], probe[PATH_MAX], line[4096];
    size_t best = 0;
    int found = 0;
    FILE *f;
    char *slash;

    if (!path || !*path)
        return 0;
    /* The nearest existing ancestor decides the mount of a path that does not exist yet. */
    strncpy(probe, path, sizeof(probe) - 1);
    probe[sizeof(probe) - 1] = 0;
    while (!realpath(probe, full)) {
        slash = strrchr(probe, '/');
        if (!slash)
            return 0;
        if (slash == probe) {
            strcpy(probe, "/");
        } else {
            *slash = 0;
        }
    }
    f = fopen("/proc/self/mountinfo", "r");
    if (!f)
        return 0;
    while (fgets(line, sizeof(line), f)) {
        unsigned maj, min;
        char mp[PATH_MAX], fs[256];
        char *sep;
        size_t n;
        if (sscanf(line, "%*u %*u %u:%u %*s %4095s", &maj, &min, mp) != 3)
            continue;
        sep = strstr(line, " - ");
        if (!sep || sscanf(sep + 3, "%255s", fs) != 1)
            continue;
        n = strlen(mp);
        if (strncmp(full, mp, n) != 0 || (n > 1 && full[n] != 0 && full[n] != '/'))
            continue;
        if (n >= best) {
            best = n;
            found = 1;
            snprintf(mountPoint, mpLen, "%s%s", mp, (n > 1) ? "/" : "");
            snprintf(fsType, fsLen, "%s", fs);
            *major = maj;
            *minor = min;
        }
    }
    fclose(f);
    return found;
}

BOOL GetVolumePathName(const char *fileName, char *volumePathName, UINT bufferLength)
{
    char mp[PATH_MAX], fs[256];
    unsigned maj, min;
    if (!find_mount(fileName, mp, sizeof(mp), fs, sizeof(fs), &maj, &min) || strlen(mp) >= bufferLength)
        return 0;
    strcpy(volumePathName, mp);
    return 1;
}

/* DRIVE_NO_ROOT_DIR 1, DRIVE_FIXED 3, DRIVE_REMOTE 4, DRIVE_CDROM 5, DRIVE_RAMDISK 6 */
UINT GetDriveType(const char *rootPathName)
{
    char mp[PATH_MAX], fs[256];
    unsigned maj, min;
    struct stat st;
    if (!rootPathName || stat(rootPathName, &st) != 0
        || !find_mount(rootPathName, mp, sizeof(mp), fs, sizeof(fs), &maj, &min))
        return 1;
    if (!strncmp(fs, "nfs", 3) || !strcmp(fs, "cifs") || !strcmp(fs, "smb3") || !strncmp(fs, "fuse.sshfs", 10))
        return 4;
    if (!strcmp(fs, "iso9660") || !strcmp(fs, "udf"))
        return 5;
    if (!strcmp(fs, "tmpfs") || !strcmp(fs, "ramfs"))
        return 6;
    return 3;
}

/* The volume name is made from the device of the mount, so every mount point of one device
 * gives one name, in the Windows form \\?\Volume{GUID}\ written with this platform's separator. */
BOOL GetVolumeNameForVolumeMountPoint(const char *volumeMountPoint, char *volumeName, UINT bufferLength)
{
    char mp[PATH_MAX], fs[256], name[64];
    unsigned maj, min;
    if (!find_mount(volumeMountPoint, mp, sizeof(mp), fs, sizeof(fs), &maj, &min))
        return 0;
    snprintf(name, sizeof(name), "//?/Volume{%08x-%04x-0000-0000-000000000000}/", maj, min);
    if (strlen(name) >= bufferLength)
        return 0;
    strcpy(volumeName, name);
    return 1;
}

/* ---- kernel32: UI languages ------------------------------------------------------------ */

typedef BOOL (*UILANGUAGE_ENUMPROC)(const char *language, void *lParam);

/* Calls back once with this machine's UI language (from LC_ALL, LC_MESSAGES or LANG, as
 * "en-US"), en-US when none is set. */
BOOL EnumUILanguages(UILANGUAGE_ENUMPROC proc, unsigned flags, void *lParam)
{
    const char *vars[] = { "LC_ALL", "LC_MESSAGES", "LANG" };
    char language[64] = "en-US";
    size_t i, n;
    (void)flags;
    for (i = 0; i < sizeof(vars) / sizeof(vars[0]); i++) {
        const char *v = getenv(vars[i]);
        if (v && *v && strncmp(v, "C.", 2) && strcmp(v, "C") && strcmp(v, "POSIX")) {
            snprintf(language, sizeof(language), "%s", v);
            break;
        }
    }
    n = strcspn(language, ".@");
    language[n] = 0;
    for (i = 0; i < n; i++)
        if (language[i] == '_')
            language[i] = '-';
    if (proc)
        proc(language, lParam);
    return 1;
}

/* ---- gdi32: handed on to libgdiplus, which Mono's System.Drawing already loaded ---------
 * Under Mono a Graphics' HDC is its GpGraphics and Bitmap.GetHbitmap gives a GpBitmap, so a
 * memory DC only remembers the bitmap selected into it, and BitBlt draws that bitmap. */

typedef struct { void *selected; } DC;

static void *gdiplus(const char *name)
{
    static void *lib;
    if (!lib)
        lib = dlopen("libgdiplus.so.0", RTLD_LAZY | RTLD_NOLOAD);
    if (!lib)
        lib = dlopen("libgdiplus.so.0", RTLD_LAZY);
    return lib ? dlsym(lib, name) : NULL;
}

void *CreateCompatibleDC(void *hdc)
{
    (void)hdc;
    return calloc(1, sizeof(DC));
}

void *SelectObject(void *hdc, void *object)
{
    DC *dc = (DC *)hdc;
    void *previous;
    if (!dc)
        return NULL;
    previous = dc->selected;
    dc->selected = object;
    return previous;
}

/* Copies (SRCCOPY) the source DC's bitmap at its own size; other raster operations are not known.
 * libgdiplus keeps a Graphics busy while its HDC is out, so it is released for the drawing and
 * taken again, as the caller still holds it. */
BOOL BitBlt(void *hdc, int x, int y, int cx, int cy, void *hdcSrc, int x1, int y1, unsigned rop)
{
    typedef int (*DrawImageRectRectI)(void *, void *, int, int, int, int, int, int, int, int, int, void *, void *, void *);
    typedef int (*GetDC)(void *, void **);
    typedef int (*ReleaseDC)(void *, void *);
    DrawImageRectRectI draw = (DrawImageRectRectI)gdiplus("GdipDrawImageRectRectI");
    GetDC getDC = (GetDC)gdiplus("GdipGetDC");
    ReleaseDC releaseDC = (ReleaseDC)gdiplus("GdipReleaseDC");
    DC *src = (DC *)hdcSrc;
    void *again = NULL;
    int status;
    if (!draw || !getDC || !releaseDC || !hdc || !src || !src->selected || rop != 0x00CC0020)
        return 0;
    releaseDC(hdc, hdc);
    status = draw(hdc, src->selected, x, y, cx, cy, x1, y1, cx, cy, 2 /* UnitPixel */, NULL, NULL, NULL);
    getDC(hdc, &again);
    return 0 == status;
}

BOOL DeleteObject(void *object)
{
    typedef int (*DisposeImage)(void *);
    DisposeImage dispose = (DisposeImage)gdiplus("GdipDisposeImage");
    return object && dispose && 0 == dispose(object);
}

BOOL DeleteDC(void *hdc)
{
    free(hdc);
    return hdc != NULL;
}

/* ---- advapi32: the administrators are the real user id 0 -------------------------------- */

typedef struct { unsigned char authority[6]; unsigned char count; int sub[8]; } SID;

BOOL AllocateAndInitializeSid(const unsigned char *authority, unsigned char count, int s0, int s1, int s2,
                              int s3, int s4, int s5, int s6, int s7, SID **sid)
{
    SID *p = (SID *)calloc(1, sizeof(SID));
    int subs[8] = { s0, s1, s2, s3, s4, s5, s6, s7 };
    if (!p || count > 8)
        return 0;
    memcpy(p->authority, authority, 6);
    p->count = count;
    memcpy(p->sub, subs, sizeof(subs));
    *sid = p;
    return 1;
}

/* Only the token of this process (NULL) is known: it is a member of BUILTIN\Administrators
 * (S-1-5-32-544) exactly when the real user id is 0. */
BOOL CheckTokenMembership(void *token, const SID *sid, BOOL *isMember)
{
    static const unsigned char nt[6] = { 0, 0, 0, 0, 0, 5 };
    if (token || !sid || !isMember)
        return 0;
    *isMember = !memcmp(sid->authority, nt, 6) && sid->count == 2 && sid->sub[0] == 32 && sid->sub[1] == 544
                && getuid() == 0;
    return 1;
}

void *FreeSid(SID *sid)
{
    free(sid);
    return NULL;
}

/* ---- advapi32: the registry, read from Mono's own store ---------------------------------
 * Mono keeps HKEY_LOCAL_MACHINE in folders under its machine store (MONO_REGISTRY_PATH, else
 * "registry" in Mono's configuration folder, as Mono's managed Registry finds it): one folder
 * a key, its name in lower case, and the key's values in its values.xml. A key handle is its
 * folder's path. Reading only; the 32-bit view flag has no meaning there. */
#define ERROR_FILE_NOT_FOUND 2
#define ERROR_INVALID_HANDLE 6
#define ERROR_MORE_DATA 234
#define ERROR_NO_MORE_ITEMS 259
#define ERROR_UNSUPPORTED_TYPE 1630
#define HKEY_LOCAL_MACHINE ((uintptr_t)0x80000002u)

/* The folder of a subkey (or of the key itself, for NULL) of HKEY_LOCAL_MACHINE or of an open
 * key, in a new buffer. */
static char *key_folder(void *key, const char *subKey)
{
    const char *(*configDir)(void) = (const char *(*)(void))dlsym(RTLD_DEFAULT, "mono_get_config_dir");
    const char *store = getenv("MONO_REGISTRY_PATH");
    char base[PATH_MAX], *path, *p;
    if ((uintptr_t)key == HKEY_LOCAL_MACHINE && store)
        snprintf(base, sizeof(base), "%s/LocalMachine", store);
    else if ((uintptr_t)key == HKEY_LOCAL_MACHINE)
        snprintf(base, sizeof(base), "%s/mono/registry/LocalMachine", configDir ? configDir() : "/etc");
    else
        snprintf(base, sizeof(base), "%s", (const char *)key);
    if (asprintf(&path, "%s/%s", base, subKey ? subKey : "") < 0)
        return NULL;
    for (p = path + strlen(base); *p; p++)
        *p = (*p == '\\') ? '/' : (char)tolower((unsigned char)*p);
    return path;
}

/* The subkeys of a key: the folders in its folder, sorted by name. */
static int subkeys(void *key, char ***names)
{
    char *folder = key_folder(key, NULL), path[PATH_MAX];
    struct dirent **entries = NULL;
    struct stat st;
    int n = folder ? scandir(folder, &entries, NULL, alphasort) : -1, i, count = 0;
    *names = (char **)calloc(n > 0 ? (size_t)n : 1, sizeof(char *));
    for (i = 0; i < n; i++) {
        snprintf(path, sizeof(path), "%s/%s", folder, entries[i]->d_name);
        if (entries[i]->d_name[0] != '.' && !stat(path, &st) && S_ISDIR(st.st_mode))
            (*names)[count++] = strdup(entries[i]->d_name);
        free(entries[i]);
    }
    free(entries);
    free(folder);
    return count;
}

static void free_names(char **names, int count)
{
    while (count > 0)
        free(names[--count]);
    free(names);
}

/* Replaces the XML escapes that Mono writes (&lt; &gt; &amp; &quot; &apos;) in place. */
static void unescape(char *s)
{
    static const char *escapes[] = { "&lt;", "&gt;", "&amp;", "&quot;", "&apos;" };
    static const char chars[] = "<>&\"'";
    char *out = s;
    size_t i;
    while (*s) {
        for (i = 0; i < 5 && strncmp(s, escapes[i], strlen(escapes[i])); i++)
            ;
        if (i < 5) {
            *out++ = chars[i];
            s += strlen(escapes[i]);
        } else {
            *out++ = *s++;
        }
    }
    *out = 0;
}

/* An attribute (key="...") of the tag that runs from start to end, unescaped, in a new buffer. */
static char *attribute(const char *start, const char *end, const char *key)
{
    char pattern[16], *at, *close, *value = NULL;
    snprintf(pattern, sizeof(pattern), "%s=\"", key);
    at = strstr(start, pattern);
    if (at && at < end && (close = strchr(at + strlen(pattern), '"'))) {
        value = strndup(at + strlen(pattern), (size_t)(close - at) - strlen(pattern));
        unescape(value);
    }
    return value;
}

/* A value of a key (<value name="..." type="...">text</value> in its values.xml, the name
 * compared without case as Windows does): its text, unescaped, in a new buffer, and its type;
 * NULL when the key has no such value. */
static char *read_value(void *key, const char *name, char **type)
{
    char *folder = key_folder(key, "values.xml"), *xml = NULL, *p, *text = NULL;
    FILE *file = folder ? fopen(folder, "rb") : NULL;
    long size;
    free(folder);
    *type = NULL;
    if (!file)
        return NULL;
    fseek(file, 0, SEEK_END);
    size = ftell(file);
    rewind(file);
    xml = (char *)calloc((size_t)size + 1, 1);
    if (fread(xml, 1, (size_t)size, file) != (size_t)size)
        xml[0] = 0;
    fclose(file);
    for (p = strstr(xml, "<value "); p && !text; p = strstr(p + 1, "<value ")) {
        char *end = strchr(p, '>'), *valueName = end ? attribute(p, end, "name") : NULL, *close;
        if (valueName && !strcasecmp(valueName, name)) {
            *type = attribute(p, end, "type");
            close = (end[-1] == '/') ? end + 1 : strstr(end, "</value>");
            text = strndup(end + 1, close ? (size_t)(close - end - 1) : 0);
            unescape(text);
        }
        free(valueName);
    }
    free(xml);
    return text;
}

int RegOpenKeyEx(void *key, const char *subKey, int options, int sam, void **result)
{
    struct stat st;
    char *folder = key_folder(key, subKey);
    (void)options; (void)sam;
    *result = NULL;
    if (!folder || stat(folder, &st) || !S_ISDIR(st.st_mode)) {
        free(folder);
        return ERROR_FILE_NOT_FOUND;
    }
    *result = folder;
    return 0;
}

/* Counts the subkeys (and the longest name); the class is empty, the other counts 0. */
int RegQueryInfoKey(void *key, char *cls, unsigned *clsLen, void *reserved, unsigned *subKeys, unsigned *maxSubKey,
                    unsigned *maxClass, unsigned *values, unsigned *maxValueName, unsigned *maxValue,
                    unsigned *securityDescriptor, void *lastWrite)
{
    unsigned *outs[] = { subKeys, maxSubKey, maxClass, values, maxValueName, maxValue, securityDescriptor };
    char **names;
    int count = subkeys(key, &names), i;
    size_t n;
    (void)reserved; (void)lastWrite;
    for (n = 0; n < sizeof(outs) / sizeof(outs[0]); n++)
        if (outs[n])
            *outs[n] = 0;
    for (i = 0; i < count && maxSubKey; i++)
        if (strlen(names[i]) > *maxSubKey)
            *maxSubKey = (unsigned)strlen(names[i]);
    if (subKeys)
        *subKeys = (unsigned)count;
    if (cls && clsLen && *clsLen)
        cls[0] = 0;
    if (clsLen)
        *clsLen = 0;
    free_names(names, count);
    return 0;
}

/* The index-th subkey's name; nameLen is in characters, with the terminator going in. */
int RegEnumKeyEx(void *key, unsigned index, char *name, unsigned *nameLen, void *reserved, void *cls, void *clsLen,
                 long long *lastWrite)
{
    char **names;
    int count = subkeys(key, &names), rc = ERROR_NO_MORE_ITEMS;
    (void)reserved; (void)cls; (void)clsLen;
    if (lastWrite)
        *lastWrite = 0;
    if (index < (unsigned)count && strlen(names[index]) >= *nameLen) {
        rc = ERROR_MORE_DATA;
    } else if (index < (unsigned)count) {
        strcpy(name, names[index]);
        *nameLen = (unsigned)strlen(names[index]);
        rc = 0;
    }
    free_names(names, count);
    return rc;
}

/* A string value (REG_SZ or REG_EXPAND_SZ) into data; dataLen is in bytes, with the
 * terminator. Values of other types are not read here. */
int RegQueryValueExW(void *key, const WCHAR *name, void *reserved, unsigned *type, void *data, unsigned *dataLen)
{
    char *valueName = utf8(name), *kind = NULL, *text = valueName ? read_value(key, valueName, &kind) : NULL;
    WCHAR *value = NULL;
    size_t count = 0;
    unsigned bytes;
    int rc = ERROR_FILE_NOT_FOUND;
    (void)reserved;
    free(valueName);
    if (type)
        *type = 0;
    if (text && kind && (!strcmp(kind, "string") || !strcmp(kind, "expand"))) {
        value = utf16(text, &count);
        bytes = (unsigned)((count + 1) * sizeof(WCHAR));
        if (type)
            *type = strcmp(kind, "string") ? 2 /* REG_EXPAND_SZ */ : 1 /* REG_SZ */;
        if (data && dataLen && *dataLen < bytes) {
            rc = ERROR_MORE_DATA;
        } else {
            if (data && value)
                memcpy(data, value, bytes);
            rc = 0;
        }
        if (dataLen)
            *dataLen = bytes;
    } else if (text) {
        rc = ERROR_UNSUPPORTED_TYPE;
    }
    free(kind);
    free(value);
    free(text);
    return rc;
}

int RegCloseKey(void *key)
{
    if ((uintptr_t)key != HKEY_LOCAL_MACHINE)
        free(key);
    return 0;
}

/* ---- shell32: the elevation prompt (the OS's own UI) declines -------------------------- */

BOOL ShellExecuteEx(void *info)
{
    (void)info;
    return 0;
}

/* ---- msi: a package is a SQLite file holding the MSI tables (Property, ...) ------------- */

#define ERROR_OPEN_FAILED 110
#define ERROR_BAD_QUERY_SYNTAX 1615
#define ERROR_FUNCTION_FAILED 1627
#define ERROR_INSTALL_PACKAGE_OPEN_FAILED 1619
#define ERROR_INSTALL_PACKAGE_INVALID 1620

enum { H_DATABASE = 1, H_VIEW, H_RECORD };

typedef struct { int kind; sqlite3 *db; sqlite3_stmt *stmt; int count; WCHAR **fields; } MSIHANDLE_DATA;

/* Opens an existing SQLite file read-only, or gives NULL. */
static sqlite3 *open_package(const char *path)
{
    sqlite3 *db = NULL;
    if (!path || sqlite3_open_v2(path, &db, SQLITE_OPEN_READONLY, NULL) != SQLITE_OK
        || sqlite3_exec(db, "SELECT 1 FROM sqlite_master", NULL, NULL, NULL) != SQLITE_OK) {
        sqlite3_close(db);
        return NULL;
    }
    return db;
}

unsigned MsiOpenDatabase(const WCHAR *path, void *persist, MSIHANDLE_DATA **handle)
{
    char *p = utf8(path);
    sqlite3 *db = open_package(p);
    (void)persist;
    free(p);
    *handle = NULL;
    if (!db)
        return ERROR_OPEN_FAILED;
    *handle = (MSIHANDLE_DATA *)calloc(1, sizeof(MSIHANDLE_DATA));
    (*handle)->kind = H_DATABASE;
    (*handle)->db = db;
    return 0;
}

int MsiDatabaseOpenView(MSIHANDLE_DATA *database, const WCHAR *query, MSIHANDLE_DATA **view)
{
    sqlite3_stmt *stmt = NULL;
    *view = NULL;
    if (!database || database->kind != H_DATABASE)
        return ERROR_INVALID_HANDLE;
    if (sqlite3_prepare16_v2(database->db, query, -1, &stmt, NULL) != SQLITE_OK)
        return ERROR_BAD_QUERY_SYNTAX;
    *view = (MSIHANDLE_DATA *)calloc(1, sizeof(MSIHANDLE_DATA));
    (*view)->kind = H_VIEW;
    (*view)->stmt = stmt;
    return 0;
}

int MsiViewExecute(MSIHANDLE_DATA *view, void *record)
{
    (void)record;
    if (!view || view->kind != H_VIEW)
        return ERROR_INVALID_HANDLE;
    sqlite3_reset(view->stmt);
    return 0;
}

unsigned MsiViewFetch(MSIHANDLE_DATA *view, MSIHANDLE_DATA **record)
{
    int rc, i;
    *record = NULL;
    if (!view || view->kind != H_VIEW)
        return ERROR_INVALID_HANDLE;
    rc = sqlite3_step(view->stmt);
    if (rc == SQLITE_DONE)
        return ERROR_NO_MORE_ITEMS;
    if (rc != SQLITE_ROW)
        return ERROR_FUNCTION_FAILED;
    *record = (MSIHANDLE_DATA *)calloc(1, sizeof(MSIHANDLE_DATA));
    (*record)->kind = H_RECORD;
    (*record)->count = sqlite3_column_count(view->stmt);
    (*record)->fields = (WCHAR **)calloc((size_t)(*record)->count + 1, sizeof(WCHAR *));
    for (i = 0; i < (*record)->count; i++) {
        const void *text = sqlite3_column_text16(view->stmt, i);
        (*record)->fields[i] = wdup(text ? text : (const void *)"", text ? (size_t)sqlite3_column_bytes16(view->stmt, i) : 0);
    }
    return 0;
}

/* Field 1 is the first column; the length is in characters, without the terminator. */
int MsiRecordGetString(MSIHANDLE_DATA *record, int field, WCHAR *buffer, int *length)
{
    const WCHAR *value;
    size_t n;
    if (!record || record->kind != H_RECORD || !length)
        return ERROR_INVALID_HANDLE;
    value = (field >= 1 && field <= record->count) ? record->fields[field - 1] : NULL;
    n = wlen(value);
    if (!buffer || (size_t)*length <= n) {
        *length = (int)n;
        return ERROR_MORE_DATA;
    }
    if (n)
        memcpy(buffer, value, n * sizeof(WCHAR));
    buffer[n] = 0;
    *length = (int)n;
    return 0;
}

unsigned MsiCloseHandle(MSIHANDLE_DATA *handle)
{
    int i;
    if (!handle)
        return ERROR_INVALID_HANDLE;
    if (handle->kind == H_DATABASE)
        sqlite3_close(handle->db);
    else if (handle->kind == H_VIEW)
        sqlite3_finalize(handle->stmt);
    else if (handle->kind == H_RECORD) {
        for (i = 0; i < handle->count; i++)
            free(handle->fields[i]);
        free(handle->fields);
    }
    free(handle);
    return 0;
}

static int uiLevel = 1; /* INSTALLUILEVEL_DEFAULT */

int MsiSetInternalUI(int level, void **window)
{
    int previous = uiLevel;
    (void)window;
    uiLevel = level;
    return previous;
}

/* What is installed lives in one SQLite file beside this library: installed-products.db,
 * table Installed (ProductCode, UpgradeCode, ProductVersion). */
static sqlite3 *open_state(void)
{
    Dl_info info;
    char path[PATH_MAX];
    char *slash;
    sqlite3 *db = NULL;
    if (!dladdr((void *)open_state, &info) || !info.dli_fname)
        return NULL;
    snprintf(path, sizeof(path), "%s", info.dli_fname);
    slash = strrchr(path, '/');
    snprintf(slash ? slash + 1 : path, sizeof(path) - (size_t)(slash ? slash + 1 - path : 0), "installed-products.db");
    if (sqlite3_open(path, &db) != SQLITE_OK
        || sqlite3_exec(db, "CREATE TABLE IF NOT EXISTS Installed (ProductCode TEXT PRIMARY KEY, UpgradeCode TEXT, ProductVersion TEXT)",
                        NULL, NULL, NULL) != SQLITE_OK) {
        sqlite3_close(db);
        return NULL;
    }
    return db;
}

static char *package_property(sqlite3 *db, const char *name)
{
    sqlite3_stmt *stmt = NULL;
    char *value = NULL;
    if (sqlite3_prepare_v2(db, "SELECT Value FROM Property WHERE Property = ?", -1, &stmt, NULL) == SQLITE_OK) {
        sqlite3_bind_text(stmt, 1, name, -1, SQLITE_STATIC);
        if (sqlite3_step(stmt) == SQLITE_ROW && sqlite3_column_text(stmt, 0))
            value = strdup((const char *)sqlite3_column_text(stmt, 0));
    }
    sqlite3_finalize(stmt);
    return value;
}

/* Installs a package: records its ProductCode, UpgradeCode and ProductVersion as installed,
 * in place of what was installed under the same UpgradeCode or ProductCode. */
unsigned MsiInstallProduct(const WCHAR *package, const WCHAR *commandLine)
{
    char *path = utf8(package);
    sqlite3 *db = open_package(path);
    sqlite3 *state;
    sqlite3_stmt *stmt = NULL;
    char *productCode, *upgradeCode, *version;
    unsigned rc = 0;
    (void)commandLine;
    free(path);
    if (!db)
        return ERROR_INSTALL_PACKAGE_OPEN_FAILED;
    productCode = package_property(db, "ProductCode");
    upgradeCode = package_property(db, "UpgradeCode");
    version = package_property(db, "ProductVersion");
    sqlite3_close(db);
    if (!productCode) {
        rc = ERROR_INSTALL_PACKAGE_INVALID;
    } else if (!(state = open_state())) {
        rc = ERROR_FUNCTION_FAILED;
    } else {
        if (sqlite3_prepare_v2(state, "DELETE FROM Installed WHERE UpgradeCode = ?1 OR ProductCode = ?2", -1, &stmt, NULL) == SQLITE_OK) {
            sqlite3_bind_text(stmt, 1, upgradeCode ? upgradeCode : "", -1, SQLITE_STATIC);
            sqlite3_bind_text(stmt, 2, productCode, -1, SQLITE_STATIC);
            sqlite3_step(stmt);
        }
        sqlite3_finalize(stmt);
        if (sqlite3_prepare_v2(state, "INSERT INTO Installed (ProductCode, UpgradeCode, ProductVersion) VALUES (?1, ?2, ?3)", -1, &stmt, NULL) != SQLITE_OK)
            rc = ERROR_FUNCTION_FAILED;
        else {
            sqlite3_bind_text(stmt, 1, productCode, -1, SQLITE_STATIC);
            sqlite3_bind_text(stmt, 2, upgradeCode, -1, SQLITE_STATIC);
            sqlite3_bind_text(stmt, 3, version, -1, SQLITE_STATIC);
            if (sqlite3_step(stmt) != SQLITE_DONE)
                rc = ERROR_FUNCTION_FAILED;
        }
        sqlite3_finalize(stmt);
        sqlite3_close(state);
    }
    free(productCode);
    free(upgradeCode);
    free(version);
    return rc;
}

/* ---- SmartWarePatch.dll: the product's own helper --------------------------------------- */

/* Patching the cached installer: nothing is cached here, so it succeeds. */
BOOL Patch(void)
{
    return 1;
}

/* The installed version (UTF-16, freed by the caller's marshaller), empty when nothing is
 * installed. */
WCHAR *SmartWareVersion(void)
{
    sqlite3 *state = open_state();
    sqlite3_stmt *stmt = NULL;
    WCHAR *version = NULL;
    if (state && sqlite3_prepare_v2(state, "SELECT ProductVersion FROM Installed WHERE ProductVersion IS NOT NULL LIMIT 1", -1, &stmt, NULL) == SQLITE_OK
        && sqlite3_step(stmt) == SQLITE_ROW)
        version = wdup(sqlite3_column_text16(stmt, 0), (size_t)sqlite3_column_bytes16(stmt, 0));
    sqlite3_finalize(stmt);
    sqlite3_close(state);
    return version ? version : wdup("", 0);
}

/* ---- netapi32: a plain stand-in, share connections command other machines -------------- */

/* Connecting to a share (level 2, credentials in the USE_INFO_2) is accepted. */
unsigned NetUseAdd(const WCHAR *server, unsigned level, void *buffer, unsigned *parmError)
{
    (void)server; (void)buffer;
    if (parmError)
        *parmError = 0;
    return level == 2 ? 0 : 124 /* ERROR_INVALID_LEVEL */;
}

unsigned NetUseDel(const WCHAR *server, const WCHAR *useName, unsigned force)
{
    (void)server; (void)useName; (void)force;
    return 0;
}

/* No server is reached: no shares are listed. */
unsigned NetShareEnum(const WCHAR *server, unsigned level, void **buffer, unsigned maxLength, unsigned *entriesRead,
                      unsigned *totalEntries, unsigned *resume)
{
    (void)server; (void)level; (void)maxLength; (void)resume;
    *buffer = NULL;
    *entriesRead = 0;
    *totalEntries = 0;
    return 0;
}

unsigned NetApiBufferFree(void *buffer)
{
    free(buffer);
    return 0;
}

/* ---- msi: what is installed, from the state file that MsiInstallProduct writes ---------- */

#define ERROR_UNKNOWN_PRODUCT 1605
#define ERROR_UNKNOWN_PROPERTY 1608

/* The index-th installed product of an upgrade code: its product code into a buffer of 39
 * characters. */
unsigned MsiEnumRelatedProducts(const WCHAR *upgradeCode, int reserved, int index, WCHAR *productCode)
{
    sqlite3 *state = open_state();
    sqlite3_stmt *stmt = NULL;
    char *code = utf8(upgradeCode);
    unsigned rc = ERROR_NO_MORE_ITEMS;
    (void)reserved;
    if (state && code && sqlite3_prepare_v2(state, "SELECT ProductCode FROM Installed WHERE UpgradeCode = ?1 ORDER BY ProductCode LIMIT 1 OFFSET ?2", -1, &stmt, NULL) == SQLITE_OK) {
        sqlite3_bind_text(stmt, 1, code, -1, SQLITE_STATIC);
        sqlite3_bind_int(stmt, 2, index);
        if (sqlite3_step(stmt) == SQLITE_ROW) {
            size_t n = (size_t)sqlite3_column_bytes16(stmt, 0) / sizeof(WCHAR);
            if (n > 38)
                n = 38;
            memcpy(productCode, sqlite3_column_text16(stmt, 0), n * sizeof(WCHAR));
            productCode[n] = 0;
            rc = 0;
        }
    }
    sqlite3_finalize(stmt);
    sqlite3_close(state);
    free(code);
    return rc;
}

/* VersionString of an installed product: its ProductVersion in the state file. */
int MsiGetProductInfo(const WCHAR *product, const WCHAR *property, WCHAR *value, int *length)
{
    sqlite3 *state = open_state();
    sqlite3_stmt *stmt = NULL;
    char *code = utf8(product);
    char *name = utf8(property);
    int known = name && !strcmp(name, "VersionString");
    int rc = ERROR_UNKNOWN_PRODUCT;
    if (state && code && sqlite3_prepare_v2(state, "SELECT ProductVersion FROM Installed WHERE ProductCode = ?1", -1, &stmt, NULL) == SQLITE_OK) {
        sqlite3_bind_text(stmt, 1, code, -1, SQLITE_STATIC);
        if (sqlite3_step(stmt) == SQLITE_ROW) {
            const WCHAR *text = (const WCHAR *)sqlite3_column_text16(stmt, 0);
            size_t n = text ? (size_t)sqlite3_column_bytes16(stmt, 0) / sizeof(WCHAR) : 0;
            if (!known) {
                rc = ERROR_UNKNOWN_PROPERTY;
            } else if (!value || (size_t)*length <= n) {
                *length = (int)n;
                rc = ERROR_MORE_DATA;
            } else {
                if (n)
                    memcpy(value, text, n * sizeof(WCHAR));
                value[n] = 0;
                *length = (int)n;
                rc = 0;
            }
        }
    }
    sqlite3_finalize(stmt);
    sqlite3_close(state);
    free(code);
    free(name);
    return rc;
}
