/*
 * Stand-in for the modem-control lines of a real serial line, loaded with LD_PRELOAD.
 * Mono's SerialPort sets DTR and RTS on open with ioctl TIOCMGET and TIOCMSET, which a
 * pseudo-terminal refuses ("Inappropriate ioctl for device"); a real serial line accepts them.
 * On a pty, and only there, these two calls succeed (TIOCMGET reports no line set); every other
 * call goes to the real ioctl unchanged.
 */
#define _GNU_SOURCE
#include <dlfcn.h>
#include <errno.h>
#include <stdarg.h>
#include <string.h>
#include <sys/ioctl.h>
#include <unistd.h>

int ioctl(int fd, unsigned long request, ...)
{
    static int (*real_ioctl)(int, unsigned long, ...);
    va_list args;
    va_start(args, request);
    void *arg = va_arg(args, void *);
    va_end(args);
    if (!real_ioctl)
        real_ioctl = (int (*)(int, unsigned long, ...))dlsym(RTLD_NEXT, "ioctl");
    int result = real_ioctl(fd, request, arg);
    if (result < 0 && errno == ENOTTY && (request == TIOCMGET || request == TIOCMSET)) {
        const char *name = ttyname(fd);
        if (name && strncmp(name, "/dev/pts/", 9) == 0) {
            if (request == TIOCMGET)
                *(int *)arg = 0;
            return 0;
        }
        errno = ENOTTY;
    }
    return result;
}
