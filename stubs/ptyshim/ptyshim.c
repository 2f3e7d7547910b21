/*
 * Stand-in for the USB serial driver of the wM-Bus receiver module: an LD_PRELOAD library that
 * lets Mono's SerialPort open a pseudo-terminal (the socat pair that replaces the module's port).
 *
 * A pty has no modem lines, so the kernel answers TIOCMGET, TIOCMSET, TIOCMBIS and TIOCMBIC on it
 * with ENOTTY, and Mono's SerialPort.Open fails on that. Here the real ioctl is called first;
 * only when it fails with ENOTTY for one of those four requests on a pty does the call succeed:
 * setting lines does nothing, and reading them reports DSR, CTS and CD up, as a module that is
 * plugged in and powered would. Every other call is passed through untouched.
 *
 * Build: gcc -shared -fPIC -o ptyshim.so ptyshim.c -ldl (stubs/with-pty-shim does it).
 */
#define _GNU_SOURCE
#include <dlfcn.h>
#include <errno.h>
#include <stdarg.h>
#include <stdlib.h>
#include <sys/ioctl.h>
#include <sys/stat.h>
#include <sys/sysmacros.h>

/* Unix98 pty slaves (/dev/pts/N) have majors 136..143, masters come from /dev/ptmx (5, 2). */
static int is_pty(int fd)
{
    struct stat st;

    if (fstat(fd, &st) != 0 || !S_ISCHR(st.st_mode))
    {
        return 0;
    }
    return (major(st.st_rdev) >= 136 && major(st.st_rdev) <= 143)
        || (major(st.st_rdev) == 5 && minor(st.st_rdev) == 2);
}

static int is_modem_request(unsigned long request)
{
    return request == TIOCMGET || request == TIOCMSET || request == TIOCMBIS || request == TIOCMBIC;
}

int ioctl(int fd, unsigned long request, ...)
{
    static int (*real_ioctl)(int, unsigned long, void *);
    va_list ap;
    void *arg;
    int rc;

    va_start(ap, request);
    arg = va_arg(ap, void *);
    va_end(ap);

    if (real_ioctl == NULL)
    {
        real_ioctl = (int (*)(int, unsigned long, void *))dlsym(RTLD_NEXT, "ioctl");
        if (real_ioctl == NULL)
        {
            abort();
        }
    }

    rc = real_ioctl(fd, request, arg);
    if (rc == -1 && errno == ENOTTY && is_modem_request(request) && is_pty(fd))
    {
        if (request == TIOCMGET && arg != NULL)
        {
            *(int *)arg = TIOCM_DSR | TIOCM_CTS | TIOCM_CD;
        }
        errno = 0;
        rc = 0;
    }
    return rc;
}
