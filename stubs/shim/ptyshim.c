/* Replaces the modem lines of a real serial port: a pseudo-terminal has none, so Mono's
   SerialPort.Open fails with ENOTTY on TIOCMGET/TIOCMSET. Loaded with LD_PRELOAD, this answers
   those ioctls (lines DTR, RTS, CTS, DSR, CD up) and passes every other ioctl on. */
#define _GNU_SOURCE
#include <dlfcn.h>
#include <stdarg.h>
#include <sys/ioctl.h>

int ioctl(int fd, unsigned long req, ...)
{
    static int (*real)(int, unsigned long, ...);
    va_list ap;
    va_start(ap, req);
    void *arg = va_arg(ap, void *);
    va_end(ap);
    if (req == TIOCMGET) { *(int *)arg = TIOCM_DTR | TIOCM_RTS | TIOCM_CTS | TIOCM_DSR | TIOCM_CD; return 0; }
    if (req == TIOCMSET || req == TIOCMBIS || req == TIOCMBIC) return 0;
    if (!real) real = (int (*)(int, unsigned long, ...))dlsym(RTLD_NEXT, "ioctl");
    return real(fd, req, arg);
}
