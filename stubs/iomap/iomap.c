/* Stand-in of Mono's path mapping (MONO_IOMAP), which the Mono of Debian's packages (6.8) applies
 * to some file calls only: loaded with LD_PRELOAD, it turns each '\' of a path into '/' before
 * the C library's file calls, so that the program's paths built with '\' name real folders. */
#define _GNU_SOURCE
#include <dlfcn.h>
#include <fcntl.h>
#include <limits.h>
#include <stdarg.h>
#include <stdio.h>
#include <string.h>
#include <sys/stat.h>
#include <sys/statfs.h>
#include <sys/statvfs.h>
#include <sys/time.h>
#include <dirent.h>
#include <unistd.h>
#include <utime.h>

static const char *map(const char *path, char *buffer)
{
    if (path == NULL || strchr(path, '\\') == NULL || strlen(path) >= PATH_MAX)
        return path;
    char *out = buffer;
    for (const char *p = path; *p; p++)
        *out++ = *p == '\\' ? '/' : *p;
    *out = '\0';
    return buffer;
}

#define REAL(name) static __typeof__(name) *real; if (!real) real = (__typeof__(name) *)dlsym(RTLD_NEXT, #name)

#define PATH1(ret, name, params, args) \
    ret name params { char b[PATH_MAX]; REAL(name); path = map(path, b); return real args; }

PATH1(int, stat, (const char *path, struct stat *buf), (path, buf))
PATH1(int, lstat, (const char *path, struct stat *buf), (path, buf))
PATH1(int, stat64, (const char *path, struct stat64 *buf), (path, buf))
PATH1(int, lstat64, (const char *path, struct stat64 *buf), (path, buf))
PATH1(FILE *, fopen64, (const char *path, const char *mode), (path, mode))
PATH1(int, access, (const char *path, int mode), (path, mode))
PATH1(int, chdir, (const char *path), (path))
PATH1(int, chmod, (const char *path, mode_t mode), (path, mode))
PATH1(int, rmdir, (const char *path), (path))
PATH1(int, unlink, (const char *path), (path))
PATH1(DIR *, opendir, (const char *path), (path))
PATH1(ssize_t, readlink, (const char *path, char *buf, size_t size), (path, buf, size))
PATH1(char *, realpath, (const char *path, char *resolved), (path, resolved))
PATH1(FILE *, fopen, (const char *path, const char *mode), (path, mode))
PATH1(int, statfs, (const char *path, struct statfs *buf), (path, buf))
PATH1(int, statvfs, (const char *path, struct statvfs *buf), (path, buf))
PATH1(int, utime, (const char *path, const struct utimbuf *times), (path, times))
PATH1(int, utimes, (const char *path, const struct timeval times[2]), (path, times))

/* A path with '\' is one name to the caller, which made its parent: the mapped path's parents are made here */
int mkdir(const char *path, mode_t mode)
{
    char b[PATH_MAX];
    REAL(mkdir);
    const char *mapped = map(path, b);
    if (mapped != path)
        for (char *p = b + 1; *p; p++)
            if (*p == '/')
            {
                *p = '\0';
                real(b, mode);
                *p = '/';
            }
    return real(mapped, mode);
}

int rename(const char *from, const char *to)
{
    char b1[PATH_MAX], b2[PATH_MAX];
    REAL(rename);
    return real(map(from, b1), map(to, b2));
}

int link(const char *from, const char *to)
{
    char b1[PATH_MAX], b2[PATH_MAX];
    REAL(link);
    return real(map(from, b1), map(to, b2));
}

int symlink(const char *target, const char *path)
{
    char b[PATH_MAX];
    REAL(symlink);
    return real(target, map(path, b));
}

#define OPEN(name) \
    int name(const char *path, int flags, ...) \
    { \
        char b[PATH_MAX]; \
        mode_t mode = 0; \
        REAL(name); \
        if (flags & (O_CREAT | O_TMPFILE)) \
        { \
            va_list ap; \
            va_start(ap, flags); \
            mode = va_arg(ap, mode_t); \
            va_end(ap); \
        } \
        return real(map(path, b), flags, mode); \
    }

OPEN(open)
OPEN(open64)
