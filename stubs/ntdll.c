/* A stand-in for Windows' ntdll, so that the library's file jobs run on Linux. It is built as
 * libntdll.so beside the programs that use the library (stubs/ntdll.targets) and exports only
 * the seven calls that the library makes, with their native signatures and 64-bit layouts. The
 * work is done on this machine's file system: one volume, \??\C:\, whose root is /. Handles are
 * file descriptors; what Windows keeps with a handle lives in a table by descriptor, and short
 * names live in a table by device and inode. */
#define _GNU_SOURCE
#include <dirent.h>
#include <errno.h>
#include <fcntl.h>
#include <limits.h>
#include <pthread.h>
#include <stdint.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <sys/stat.h>
#include <sys/sysmacros.h>
#include <unistd.h>

typedef int32_t NTSTATUS;
typedef uint32_t ULONG;
typedef struct { uint16_t Length, MaximumLength; uint16_t *Buffer; } UNICODE_STRING;
typedef struct { ULONG Length; intptr_t RootDirectory; UNICODE_STRING *ObjectName; ULONG Attributes; void *SecurityDescriptor, *SecurityQualityOfService; } OBJECT_ATTRIBUTES;
typedef struct { intptr_t Status; uintptr_t Information; } IO_STATUS_BLOCK;

#define STATUS_SUCCESS                 0
#define STATUS_BUFFER_OVERFLOW         ((NTSTATUS)0x80000005)
#define STATUS_NO_MORE_FILES           ((NTSTATUS)0x80000006)
#define STATUS_UNSUCCESSFUL            ((NTSTATUS)0xC0000001)
#define STATUS_INVALID_INFO_CLASS      ((NTSTATUS)0xC0000003)
#define STATUS_INFO_LENGTH_MISMATCH    ((NTSTATUS)0xC0000004)
#define STATUS_INVALID_HANDLE          ((NTSTATUS)0xC0000008)
#define STATUS_INVALID_PARAMETER       ((NTSTATUS)0xC000000D)
#define STATUS_NO_SUCH_FILE            ((NTSTATUS)0xC000000F)
#define STATUS_END_OF_FILE             ((NTSTATUS)0xC0000011)
#define STATUS_ACCESS_DENIED           ((NTSTATUS)0xC0000022)
#define STATUS_OBJECT_NAME_INVALID     ((NTSTATUS)0xC0000033)
#define STATUS_OBJECT_NAME_NOT_FOUND   ((NTSTATUS)0xC0000034)
#define STATUS_OBJECT_NAME_COLLISION   ((NTSTATUS)0xC0000035)
#define STATUS_OBJECT_PATH_NOT_FOUND   ((NTSTATUS)0xC000003A)
#define STATUS_DISK_FULL               ((NTSTATUS)0xC000007F)
#define STATUS_FILE_IS_A_DIRECTORY     ((NTSTATUS)0xC00000BA)
#define STATUS_DIRECTORY_NOT_EMPTY     ((NTSTATUS)0xC0000101)
#define STATUS_NOT_A_DIRECTORY         ((NTSTATUS)0xC0000103)

enum { FileDirectoryInformation = 1, FileFullDirectoryInformation, FileBothDirectoryInformation, FileBasicInformation,
       FileStandardInformation, FileInternalInformation, FileEaInformation, FileAccessInformation, FileNameInformation,
       FileRenameInformation, FileLinkInformation, FileNamesInformation, FileDispositionInformation,
       FilePositionInformation, FileModeInformation = 16, FileAlignmentInformation, FileAllInformation,
       FileEndOfFileInformation = 20, FileStreamInformation = 22, FileObjectIdInformation = 29,
       FileReparsePointInformation = 33, FileNetworkOpenInformation, FileAttributeTagInformation,
       FileIdBothDirectoryInformation = 37, FileIdFullDirectoryInformation, FileValidDataLengthInformation,
       FileShortNameInformation, FileIoPriorityHintInformation = 43 };

enum { FILE_SUPERSEDE, FILE_OPEN, FILE_CREATE, FILE_OPEN_IF, FILE_OVERWRITE, FILE_OVERWRITE_IF };
enum { FILE_SUPERSEDED, FILE_OPENED, FILE_CREATED, FILE_OVERWRITTEN };

#define FILE_DIRECTORY_FILE            0x00000001
#define FILE_NON_DIRECTORY_FILE        0x00000040
#define FILE_MODE_OPTIONS              0x0000103E
#define FILE_READ_DATA                 0x00000001
#define FILE_WRITE_DATA                0x00000002
#define FILE_APPEND_DATA               0x00000004
#define FILE_ATTRIBUTE_READONLY        0x00000001
#define FILE_ATTRIBUTE_DIRECTORY       0x00000010
#define FILE_ATTRIBUTE_ARCHIVE         0x00000020
#define FILE_ATTRIBUTE_REPARSE_POINT   0x00000400
#define IO_REPARSE_TAG_SYMLINK         0xA000000C
#define IO_PRIORITY_NORMAL             2

/* What Windows keeps with a handle: reset when NtCreateFile hands its descriptor out again. */
struct handle { DIR *dir; uint16_t *mask; size_t masklength; int scanned; ULONG access, mode, priority; };
static struct handle *handles;
static size_t handlecount;

struct shortname { dev_t dev; ino_t ino; uint8_t length; uint16_t name[12]; };
static struct shortname *shortnames;
static size_t shortnamecount;

/* The tables are shared by all threads, so the calls that use them take this lock. */
static pthread_mutex_t lock = PTHREAD_MUTEX_INITIALIZER;

static struct handle *handle(int fd)
{
    if ((size_t)fd >= handlecount) {
        size_t count = (size_t)fd + 64;
        handles = realloc(handles, count * sizeof *handles);
        memset(handles + handlecount, 0, (count - handlecount) * sizeof *handles);
        handlecount = count;
    }
    return &handles[fd];
}

static struct shortname *shortname(const struct statx *st, int add)
{
    dev_t dev = makedev(st->stx_dev_major, st->stx_dev_minor);
    for (size_t i = 0; i < shortnamecount; i++)
        if (shortnames[i].dev == dev && shortnames[i].ino == st->stx_ino)
            return &shortnames[i];
    if (!add)
        return NULL;
    shortnames = realloc(shortnames, ++shortnamecount * sizeof *shortnames);
    shortnames[shortnamecount - 1] = (struct shortname){ dev, st->stx_ino, 0, { 0 } };
    return &shortnames[shortnamecount - 1];
}

static void put32(uint8_t *p, uint32_t v) { memcpy(p, &v, 4); }
static void put64(uint8_t *p, int64_t v) { memcpy(p, &v, 8); }
static uint32_t get32(const uint8_t *p) { uint32_t v; memcpy(&v, p, 4); return v; }
static int64_t get64(const uint8_t *p) { int64_t v; memcpy(&v, p, 8); return v; }

static NTSTATUS done(IO_STATUS_BLOCK *io, NTSTATUS status, uintptr_t information)
{
    io->Status = status;
    io->Information = information;
    return status;
}

static NTSTATUS status_of(int error)
{
    switch (error) {
    case ENOENT: return STATUS_OBJECT_NAME_NOT_FOUND;
    case EEXIST: return STATUS_OBJECT_NAME_COLLISION;
    case EACCES: case EPERM: return STATUS_ACCESS_DENIED;
    case ENOTEMPTY: return STATUS_DIRECTORY_NOT_EMPTY;
    case EISDIR: return STATUS_FILE_IS_A_DIRECTORY;
    case ENOTDIR: return STATUS_NOT_A_DIRECTORY;
    case EBADF: return STATUS_INVALID_HANDLE;
    case EINVAL: return STATUS_INVALID_PARAMETER;
    case ENOSPC: return STATUS_DISK_FULL;
    default: return STATUS_UNSUCCESSFUL;
    }
}

/* errno of a call on a path: a missing name is "path not found" when its folder is missing too. */
static NTSTATUS path_status(int dirfd, const char *path)
{
    int error = errno;
    const char *slash = strrchr(path, '/');
    char parent[PATH_MAX];
    if (error != ENOENT || !slash)
        return status_of(error);
    snprintf(parent, sizeof parent, "%.*s", (int)(slash - path) + (slash == path), path);
    return faccessat(dirfd, parent, F_OK, 0) ? STATUS_OBJECT_PATH_NOT_FOUND : STATUS_OBJECT_NAME_NOT_FOUND;
}

static char *utf8(const uint16_t *w, size_t n)
{
    char *s = malloc(n * 3 + 1), *p = s;
    for (size_t i = 0; i < n; i++) {
        uint32_t c = w[i];
        if (c >= 0xD800 && c < 0xDC00 && i + 1 < n)
            c = 0x10000 + ((c - 0xD800) << 10) + (w[++i] - 0xDC00);
        if (c < 0x80)
            *p++ = (char)c;
        else {
            int more = c < 0x800 ? 1 : c < 0x10000 ? 2 : 3;
            *p++ = (char)((0xFF00 >> (more + 1)) | (c >> 6 * more));
            while (more--)
                *p++ = (char)(0x80 | ((c >> 6 * more) & 0x3F));
        }
    }
    *p = 0;
    return s;
}

/* Returns the UTF-16 length; w has room for strlen(s) units. */
static size_t utf16(const char *s, uint16_t *w)
{
    const unsigned char *p = (const unsigned char *)s;
    size_t n = 0;
    while (*p) {
        uint32_t c = *p++;
        int more = c >= 0xF0 ? 3 : c >= 0xE0 ? 2 : c >= 0xC0 ? 1 : 0;
        if (more)
            c &= 0x3F >> more;
        while (more-- && (*p & 0xC0) == 0x80)
            c = c << 6 | (*p++ & 0x3F);
        if (c >= 0x10000) {
            c -= 0x10000;
            w[n++] = (uint16_t)(0xD800 | c >> 10);
            c = 0xDC00 | (c & 0x3FF);
        }
        w[n++] = (uint16_t)c;
    }
    return n;
}

/* \??\C:\dir\a.txt is /dir/a.txt; with a root handle the name is relative to that folder.
 * Returns a path to use with *dirfd, or NULL for a name outside the one volume. */
static char *unix_path(intptr_t root, const uint16_t *name, size_t bytes, int *dirfd)
{
    size_t n = bytes / 2;
    char *path;
    *dirfd = root ? (int)root : AT_FDCWD;
    if (!root) {
        if (n < 6 || name[0] != '\\' || name[1] != '?' || name[2] != '?' || name[3] != '\\' || (name[4] | 0x20) != 'c' || name[5] != ':')
            return NULL;
        name += 6;
        n -= 6;
    }
    path = utf8(name, n);
    for (char *p = path; *p; p++)
        if (*p == '\\')
            *p = '/';
    if (!*path) {
        free(path);
        path = strdup(root ? "." : "/");
    }
    return path;
}

static char *fd_path(int fd, char *path)
{
    char link[32];
    ssize_t n;
    snprintf(link, sizeof link, "/proc/self/fd/%d", fd);
    n = readlink(link, path, PATH_MAX - 1);
    path[n < 0 ? 0 : n] = 0;
    return path;
}

static int stat_at(int dirfd, const char *path, int flags, struct statx *st)
{
    return statx(dirfd, path, flags, STATX_BASIC_STATS | STATX_BTIME, st);
}

static int64_t filetime(struct statx_timestamp t)
{
    return (t.tv_sec + 11644473600LL) * 10000000 + t.tv_nsec / 100;
}

static struct timespec timespec_of(int64_t filetime)
{
    int64_t t = filetime - 116444736000000000LL;
    if (filetime == 0 || filetime == -1)
        return (struct timespec){ 0, UTIME_OMIT };
    return (struct timespec){ t / 10000000, t % 10000000 * 100 };
}

static ULONG attributes(const struct statx *st)
{
    return (S_ISDIR(st->stx_mode) ? FILE_ATTRIBUTE_DIRECTORY : FILE_ATTRIBUTE_ARCHIVE)
        | (S_ISLNK(st->stx_mode) ? FILE_ATTRIBUTE_REPARSE_POINT : 0)
        | (st->stx_mode & 0222 ? 0 : FILE_ATTRIBUTE_READONLY);
}

static int64_t end_of_file(const struct statx *st) { return S_ISDIR(st->stx_mode) ? 0 : (int64_t)st->stx_size; }
static int64_t allocation_size(const struct statx *st) { return (int64_t)st->stx_blocks * 512; }

/* Creation, last access, last write and change times, 32 bytes. */
static void put_times(uint8_t *p, const struct statx *st)
{
    put64(p, filetime(st->stx_mask & STATX_BTIME ? st->stx_btime : st->stx_ctime));
    put64(p + 8, filetime(st->stx_atime));
    put64(p + 16, filetime(st->stx_mtime));
    put64(p + 24, filetime(st->stx_ctime));
}

static void put_standard(uint8_t *p, const struct statx *st)
{
    put64(p, allocation_size(st));
    put64(p + 8, end_of_file(st));
    put32(p + 16, st->stx_nlink);
    p[20] = st->stx_nlink == 0;
    p[21] = S_ISDIR(st->stx_mode) != 0;
}

static void put_network_open(uint8_t *p, const struct statx *st)
{
    put_times(p, st);
    put64(p + 32, allocation_size(st));
    put64(p + 40, end_of_file(st));
    put32(p + 48, attributes(st));
}

/* FileNameLength, then the name as \dir\a.txt; returns the bytes written. */
static ULONG put_name(int fd, uint8_t *p)
{
    char path[PATH_MAX];
    uint16_t *name = (uint16_t *)(p + 4);
    size_t n = utf16(fd_path(fd, path), name);
    for (size_t i = 0; i < n; i++)
        if (name[i] == '/')
            name[i] = '\\';
    put32(p, (uint32_t)n * 2);
    return 4 + (ULONG)n * 2;
}

/* Where the name starts in a directory entry of the class; 0 for the classes without one. */
static ULONG name_offset(ULONG class)
{
    switch (class) {
    case FileDirectoryInformation: return 64;
    case FileFullDirectoryInformation: return 68;
    case FileBothDirectoryInformation: return 94;
    case FileNamesInformation: return 12;
    case FileIdBothDirectoryInformation: return 104;
    case FileIdFullDirectoryInformation: return 80;
    default: return 0;
    }
}

static void put_entry(uint8_t *p, ULONG class, const struct statx *st, const uint16_t *name, size_t n)
{
    struct shortname *s;
    if (class == FileObjectIdInformation) {
        put64(p, (int64_t)st->stx_ino);
        put64(p + 8, (int64_t)makedev(st->stx_dev_major, st->stx_dev_minor));
        put64(p + 16, (int64_t)st->stx_ino);
        return;
    }
    if (class == FileReparsePointInformation) {
        put64(p, (int64_t)st->stx_ino);
        put32(p + 8, IO_REPARSE_TAG_SYMLINK);
        return;
    }
    if (class == FileNamesInformation)
        put32(p + 8, (uint32_t)n * 2);
    else {
        put_times(p + 8, st);
        put64(p + 40, end_of_file(st));
        put64(p + 48, allocation_size(st));
        put32(p + 56, attributes(st));
        put32(p + 60, (uint32_t)n * 2);
    }
    if ((class == FileBothDirectoryInformation || class == FileIdBothDirectoryInformation) && (s = shortname(st, 0))) {
        p[68] = s->length * 2;
        memcpy(p + 70, s->name, s->length * 2);
    }
    if (class == FileIdBothDirectoryInformation)
        put64(p + 96, (int64_t)st->stx_ino);
    if (class == FileIdFullDirectoryInformation)
        put64(p + 72, (int64_t)st->stx_ino);
    memcpy(p + name_offset(class), name, n * 2);
}

static int match(const uint16_t *mask, size_t masklength, const uint16_t *name, size_t n)
{
    if (masklength == 0)
        return n == 0;
    if (*mask == '*')
        return match(mask + 1, masklength - 1, name, n) || (n && match(mask, masklength, name + 1, n - 1));
    return n && (*mask == '?' || *mask == *name) && match(mask + 1, masklength - 1, name + 1, n - 1);
}

static NTSTATUS create_file(intptr_t *FileHandle, ULONG DesiredAccess, OBJECT_ATTRIBUTES *ObjectAttributes, IO_STATUS_BLOCK *IoStatusBlock,
                            int64_t *AllocationSize, ULONG CreateDisposition, ULONG CreateOptions)
{
    /* What GenericAll, GenericExecute, GenericWrite and GenericRead grant on a file. */
    static const ULONG generic[4] = { 0x1F01FF, 0x1200A0, 0x120116, 0x120089 };
    static const int flags[6] = { O_CREAT | O_TRUNC, 0, O_CREAT | O_EXCL, O_CREAT, O_TRUNC, O_CREAT | O_TRUNC };
    ULONG access = DesiredAccess & 0x0FFFFFFF, information;
    struct statx st;
    struct handle *h;
    int dirfd, exists, directory, fd;
    char *path = unix_path(ObjectAttributes->RootDirectory, ObjectAttributes->ObjectName->Buffer, ObjectAttributes->ObjectName->Length, &dirfd);
    NTSTATUS status = STATUS_SUCCESS;

    if (!path)
        return STATUS_OBJECT_NAME_INVALID;
    for (int i = 0; i < 4; i++)
        if (DesiredAccess & (0x10000000u << i))
            access |= generic[i];
    exists = stat_at(dirfd, path, 0, &st) == 0;
    directory = exists ? S_ISDIR(st.stx_mode) : (CreateOptions & FILE_DIRECTORY_FILE) != 0;
    if (CreateDisposition > FILE_OVERWRITE_IF)
        status = STATUS_INVALID_PARAMETER;
    else if (exists && CreateDisposition == FILE_CREATE)
        status = STATUS_OBJECT_NAME_COLLISION;
    else if (exists && directory && (CreateOptions & FILE_NON_DIRECTORY_FILE))
        status = STATUS_FILE_IS_A_DIRECTORY;
    if (status) {
        free(path);
        return status;
    }
    information = !exists ? FILE_CREATED
        : CreateDisposition == FILE_SUPERSEDE ? FILE_SUPERSEDED
        : flags[CreateDisposition] & O_TRUNC ? FILE_OVERWRITTEN : FILE_OPENED;

    if (directory && !exists && (flags[CreateDisposition] & O_CREAT) && mkdirat(dirfd, path, 0777) && errno != EEXIST)
        fd = -1;
    else if (directory || (CreateOptions & FILE_DIRECTORY_FILE))
        fd = openat(dirfd, path, O_RDONLY | O_DIRECTORY | O_CLOEXEC);
    else
        fd = openat(dirfd, path, flags[CreateDisposition] | O_CLOEXEC
                    | (access & (FILE_WRITE_DATA | FILE_APPEND_DATA) ? (access & FILE_READ_DATA ? O_RDWR : O_WRONLY) : O_RDONLY), 0666);
    if (fd < 0)
        status = path_status(dirfd, path);
    else if (information == FILE_CREATED && !directory && AllocationSize && *AllocationSize > 0
             && fallocate(fd, FALLOC_FL_KEEP_SIZE, 0, *AllocationSize)) {
        status = status_of(errno);
        close(fd);
    }
    free(path);
    if (status)
        return status;

    h = handle(fd);
    if (h->dir)
        closedir(h->dir);
    free(h->mask);
    *h = (struct handle){ NULL, NULL, 0, 0, access, CreateOptions & FILE_MODE_OPTIONS, IO_PRIORITY_NORMAL };
    *FileHandle = fd;
    return done(IoStatusBlock, STATUS_SUCCESS, information);
}

static NTSTATUS query_directory(int fd, IO_STATUS_BLOCK *io, uint8_t *out, ULONG length, ULONG class, int single, UNICODE_STRING *mask, int restart)
{
    struct handle *h = handle(fd);
    int chained = class != FileObjectIdInformation && class != FileReparsePointInformation, first, full = 0;
    ULONG used = 0, last = 0, count = 0;
    uint16_t name[NAME_MAX + 1];
    struct dirent *e;
    long position;

    if (chained && !name_offset(class))
        return STATUS_INVALID_INFO_CLASS;
    if (!h->dir) {
        int dirfd = openat(fd, ".", O_RDONLY | O_DIRECTORY | O_CLOEXEC);
        if (dirfd < 0 || !(h->dir = fdopendir(dirfd)))
            return status_of(errno);
    }
    if (restart) {
        rewinddir(h->dir);
        h->scanned = 0;
    }
    if (mask && mask->Length && !h->scanned) {
        free(h->mask);
        h->mask = malloc(mask->Length);
        memcpy(h->mask, mask->Buffer, mask->Length);
        h->masklength = mask->Length / 2;
    }
    while ((position = telldir(h->dir)), (e = readdir(h->dir))) {
        size_t n = utf16(e->d_name, name);
        struct statx st;
        ULONG start, size;
        if ((h->mask && !match(h->mask, h->masklength, name, n)) || stat_at(dirfd(h->dir), e->d_name, AT_SYMLINK_NOFOLLOW, &st))
            continue;
        if (class == FileReparsePointInformation && !S_ISLNK(st.stx_mode))
            continue;
        /* Chained entries start 8-aligned; object ID and reparse point records are packed. */
        start = chained ? (used + 7) & ~7u : used;
        size = class == FileObjectIdInformation ? 72 : class == FileReparsePointInformation ? 16 : name_offset(class) + (ULONG)n * 2;
        if (start + size > length) {
            seekdir(h->dir, position);
            full = 1;
            break;
        }
        memset(out + start, 0, size);
        put_entry(out + start, class, &st, name, n);
        if (count++ && chained)
            put32(out + last, start - last);
        last = start;
        used = start + size;
        if (single)
            break;
    }
    first = !h->scanned;
    h->scanned = 1;
    if (!count)
        return full ? STATUS_BUFFER_OVERFLOW : first ? STATUS_NO_SUCH_FILE : STATUS_NO_MORE_FILES;
    return done(io, STATUS_SUCCESS, used);
}

static NTSTATUS query_information(int fd, IO_STATUS_BLOCK *io, uint8_t *out, ULONG length, ULONG class)
{
    static uint8_t info[104 + PATH_MAX * 2];
    struct handle *h = handle(fd);
    struct statx st;
    ULONG size, fixed;

    if (stat_at(fd, "", AT_EMPTY_PATH, &st))
        return status_of(errno);
    memset(info, 0, 104);
    switch (class) {
    case FileBasicInformation: put_times(info, &st); put32(info + 32, attributes(&st)); size = 40; break;
    case FileStandardInformation: put_standard(info, &st); size = 24; break;
    case FileInternalInformation: put64(info, (int64_t)st.stx_ino); size = 8; break;
    case FileEaInformation: case FileAlignmentInformation: size = 4; break;
    case FileAccessInformation: put32(info, h->access); size = 4; break;
    case FileNameInformation: size = put_name(fd, info); break;
    case FilePositionInformation: put64(info, lseek(fd, 0, SEEK_CUR)); size = 8; break;
    case FileModeInformation: put32(info, h->mode); size = 4; break;
    case FileAllInformation:
        put_times(info, &st);
        put32(info + 32, attributes(&st));
        put_standard(info + 40, &st);
        put64(info + 64, (int64_t)st.stx_ino);
        put32(info + 76, h->access);
        put64(info + 80, lseek(fd, 0, SEEK_CUR));
        put32(info + 88, h->mode);
        size = 96 + put_name(fd, info + 96);
        break;
    case FileStreamInformation:
        size = 0;
        if (!S_ISDIR(st.stx_mode)) {
            put32(info + 4, 14);
            put64(info + 8, end_of_file(&st));
            put64(info + 16, allocation_size(&st));
            memcpy(info + 24, u"::$DATA", 14);
            size = 38;
        }
        break;
    case FileNetworkOpenInformation: put_network_open(info, &st); size = 56; break;
    case FileAttributeTagInformation: put32(info, attributes(&st)); put32(info + 4, S_ISLNK(st.stx_mode) ? IO_REPARSE_TAG_SYMLINK : 0); size = 8; break;
    case FileIoPriorityHintInformation: put32(info, h->priority); size = 4; break;
    default: return STATUS_INVALID_INFO_CLASS;
    }
    /* A name or stream that does not fit is cut short, with STATUS_BUFFER_OVERFLOW. */
    fixed = class == FileNameInformation ? 4 : class == FileAllInformation ? 100 : class == FileStreamInformation ? 0 : size;
    if (length < fixed)
        return STATUS_INFO_LENGTH_MISMATCH;
    memcpy(out, info, size < length ? size : length);
    return done(io, size > length ? STATUS_BUFFER_OVERFLOW : STATUS_SUCCESS, size < length ? size : length);
}

static NTSTATUS set_information(int fd, IO_STATUS_BLOCK *io, const uint8_t *in, ULONG length, ULONG class)
{
    static const uint8_t sizes[44] = {
        [FileBasicInformation] = 40, [FileRenameInformation] = 20, [FileLinkInformation] = 20, [FileDispositionInformation] = 1,
        [FilePositionInformation] = 8, [FileEndOfFileInformation] = 8, [FileValidDataLengthInformation] = 8,
        [FileShortNameInformation] = 4, [FileIoPriorityHintInformation] = 4 };
    char source[PATH_MAX];
    struct statx st;

    if (class >= 44 || !sizes[class])
        return STATUS_INVALID_INFO_CLASS;
    if (length < sizes[class])
        return STATUS_INFO_LENGTH_MISMATCH;
    if (stat_at(fd, "", AT_EMPTY_PATH, &st))
        return status_of(errno);
    switch (class) {
    case FileBasicInformation: {
        struct timespec times[2] = { timespec_of(get64(in + 8)), timespec_of(get64(in + 16)) };
        if (futimens(fd, times))
            return status_of(errno);
        break;
    }
    case FileRenameInformation: case FileLinkInformation: {
        ULONG n = get32(in + 16);
        int dirfd, failed;
        char *target;
        NTSTATUS status;
        if (length < 20 + n)
            return STATUS_INFO_LENGTH_MISMATCH;
        if (!(target = unix_path((intptr_t)get64(in + 8), (const uint16_t *)(in + 20), n, &dirfd)))
            return STATUS_OBJECT_NAME_INVALID;
        fd_path(fd, source);
        if (class == FileRenameInformation)
            failed = renameat2(AT_FDCWD, source, dirfd, target, in[0] ? 0 : RENAME_NOREPLACE);
        else {
            if (in[0])
                unlinkat(dirfd, target, 0);
            failed = linkat(AT_FDCWD, source, dirfd, target, 0);
        }
        status = failed ? path_status(dirfd, target) : STATUS_SUCCESS;
        free(target);
        if (status)
            return status;
        break;
    }
    case FileDispositionInformation:
        if (in[0] && unlinkat(AT_FDCWD, fd_path(fd, source), S_ISDIR(st.stx_mode) ? AT_REMOVEDIR : 0))
            return status_of(errno);
        break;
    case FilePositionInformation:
        if (lseek(fd, get64(in), SEEK_SET) < 0)
            return status_of(errno);
        break;
    case FileEndOfFileInformation:
        if (ftruncate(fd, get64(in)))
            return status_of(errno);
        break;
    case FileValidDataLengthInformation:
        if (get64(in) > end_of_file(&st))
            return STATUS_INVALID_PARAMETER;
        break;
    case FileShortNameInformation: {
        ULONG n = get32(in);
        struct shortname *s;
        if (n > 24 || length < 4 + n)
            return STATUS_INVALID_PARAMETER;
        s = shortname(&st, 1);
        s->length = (uint8_t)(n / 2);
        memcpy(s->name, in + 4, n);
        break;
    }
    case FileIoPriorityHintInformation:
        handle(fd)->priority = get32(in);
        break;
    }
    return done(io, STATUS_SUCCESS, 0);
}

NTSTATUS NtCreateFile(intptr_t *FileHandle, ULONG DesiredAccess, OBJECT_ATTRIBUTES *ObjectAttributes, IO_STATUS_BLOCK *IoStatusBlock,
                      int64_t *AllocationSize, ULONG FileAttributes, ULONG ShareAccess, ULONG CreateDisposition, ULONG CreateOptions,
                      void *EaBuffer, ULONG EaLength)
{
    NTSTATUS status;
    pthread_mutex_lock(&lock);
    status = create_file(FileHandle, DesiredAccess, ObjectAttributes, IoStatusBlock, AllocationSize, CreateDisposition, CreateOptions);
    pthread_mutex_unlock(&lock);
    return status;
}

NTSTATUS NtReadFile(intptr_t FileHandle, intptr_t Event, void *ApcRoutine, void *ApcContext, IO_STATUS_BLOCK *IoStatusBlock,
                    void *Buffer, ULONG Length, int64_t *ByteOffset, ULONG *Key)
{
    ssize_t n;
    if (ByteOffset && lseek((int)FileHandle, *ByteOffset, SEEK_SET) < 0)
        return status_of(errno);
    if ((n = read((int)FileHandle, Buffer, Length)) < 0)
        return status_of(errno);
    return done(IoStatusBlock, n == 0 && Length ? STATUS_END_OF_FILE : STATUS_SUCCESS, (uintptr_t)n);
}

NTSTATUS NtWriteFile(intptr_t FileHandle, intptr_t Event, void *ApcRoutine, void *ApcContext, IO_STATUS_BLOCK *IoStatusBlock,
                     const void *Buffer, ULONG Length, int64_t *ByteOffset, ULONG *Key)
{
    ssize_t n;
    if (ByteOffset && lseek((int)FileHandle, *ByteOffset, SEEK_SET) < 0)
        return status_of(errno);
    if ((n = write((int)FileHandle, Buffer, Length)) < 0)
        return status_of(errno);
    return done(IoStatusBlock, STATUS_SUCCESS, (uintptr_t)n);
}

NTSTATUS NtQueryDirectoryFile(intptr_t FileHandle, intptr_t Event, void *ApcRoutine, void *ApcContext, IO_STATUS_BLOCK *IoStatusBlock,
                              void *FileInformation, ULONG Length, ULONG FileInformationClass, uint8_t ReturnSingleEntry,
                              UNICODE_STRING *FileName, uint8_t RestartScan)
{
    NTSTATUS status;
    pthread_mutex_lock(&lock);
    status = query_directory((int)FileHandle, IoStatusBlock, FileInformation, Length, FileInformationClass, ReturnSingleEntry, FileName, RestartScan);
    pthread_mutex_unlock(&lock);
    return status;
}

NTSTATUS NtQueryInformationFile(intptr_t FileHandle, IO_STATUS_BLOCK *IoStatusBlock, void *FileInformation, ULONG Length, ULONG FileInformationClass)
{
    NTSTATUS status;
    pthread_mutex_lock(&lock);
    status = query_information((int)FileHandle, IoStatusBlock, FileInformation, Length, FileInformationClass);
    pthread_mutex_unlock(&lock);
    return status;
}

NTSTATUS NtSetInformationFile(intptr_t FileHandle, IO_STATUS_BLOCK *IoStatusBlock, void *FileInformation, ULONG Length, ULONG FileInformationClass)
{
    NTSTATUS status;
    pthread_mutex_lock(&lock);
    status = set_information((int)FileHandle, IoStatusBlock, FileInformation, Length, FileInformationClass);
    pthread_mutex_unlock(&lock);
    return status;
}

NTSTATUS NtQueryFullAttributesFile(OBJECT_ATTRIBUTES *ObjectAttributes, void *FileInformation)
{
    struct statx st;
    int dirfd, failed;
    NTSTATUS status = STATUS_SUCCESS;
    char *path = unix_path(ObjectAttributes->RootDirectory, ObjectAttributes->ObjectName->Buffer, ObjectAttributes->ObjectName->Length, &dirfd);
    if (!path)
        return STATUS_OBJECT_NAME_INVALID;
    if ((failed = stat_at(dirfd, path, 0, &st)))
        status = path_status(dirfd, path);
    free(path);
    if (!failed)
        put_network_open(FileInformation, &st);
    return status;
}
