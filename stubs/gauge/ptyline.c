/* Stand-in for a serial line's modem lines (see README.md), preloaded into Mono with LD_PRELOAD.
 * Mono's SerialPort.Open sets DTR and RTS with TIOCMGET/TIOCMSET, which a pseudo-terminal refuses
 * ("Inappropriate ioctl for device"). On a pseudo-terminal those calls succeed here and keep the
 * lines' state per descriptor; every other call goes to the C library's ioctl. And as a serial
 * line opened anew holds nothing that came in while it was closed, opening a pseudo-terminal
 * drops what its gauge sent before. */
#define _GNU_SOURCE
#include <dlfcn.h>
#include <fcntl.h>
#include <stdarg.h>
#include <stdlib.h>
#include <sys/ioctl.h>
#include <sys/sysmacros.h>
#include <sys/stat.h>
#include <termios.h>

static int lines[1024];

static int is_pty(int fd)
{
    struct stat st;
    /* Unix98 pseudo-terminal slaves have the major numbers 136 to 143. */
    return fstat(fd, &st) == 0 && S_ISCHR(st.st_mode) && major(st.st_rdev) >= 136 && major(st.st_rdev) <= 143;
}

int ioctl(int fd, unsigned long request, ...)
{
    static int (*real_ioctl)(int, unsigned long, void *);
    va_list ap;
    va_start(ap, request);
    void *arg = va_arg(ap, void *);
    va_end(ap);
    if (!real_ioctl)
        real_ioctl = (int (*)(int, unsigned long, void *))dlsym(RTLD_NEXT, "ioctl");
    if (fd >= 0 && fd < 1024 && is_pty(fd)) {
        int *bits = arg;
        switch (request) {
        case TIOCMGET: *bits = lines[fd]; return 0;
        case TIOCMSET: lines[fd] = *bits; return 0;
        case TIOCMBIS: lines[fd] |= *bits; return 0;
        case TIOCMBIC: lines[fd] &= ~*bits; return 0;
        }
    }
    return real_ioctl(fd, request, arg);
}

int open(const char *name, int flags, ...)
{
    static int (*real_open)(const char *, int, ...);
    va_list ap;
    va_start(ap, flags);
    mode_t mode = (flags & (O_CREAT | O_TMPFILE)) ? va_arg(ap, mode_t) : 0;
    va_end(ap);
    if (!real_open)
        real_open = (int (*)(const char *, int, ...))dlsym(RTLD_NEXT, "open");
    int fd = real_open(name, flags, mode);
    if (fd >= 0 && fd < 1024 && is_pty(fd)) {
        lines[fd] = 0;
        tcflush(fd, TCIFLUSH);
    }
    return fd;
}

/* On 64-bit systems open64 is open. */
int open64(const char *name, int flags, ...) __attribute__((alias("open")));
