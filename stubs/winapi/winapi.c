/*
 * Stand-in for the Windows DLLs that the project calls through [DllImport] (kernel32,
 * advapi32, gdi32, shell32, msi, SmartWarePatch.dll, ...). None exists on this machine; each
 * function here does the work from its input where the host can (a volume from the path, the
 * administrators from the real user id, an MSI view by running its SQL), or, where the host is
 * a device, a renderer or the OS's own UI, is a plain stand-in that lets the code run.
 * Bound to the DLL names with Mono's dllmap in each program's or library's config.
 * Strings are the ANSI (UTF-8) forms unless a function says otherwise.
 */
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <limits.h>
#include <sys/stat.h>

typedef int BOOL;
typedef unsigned int UINT;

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
