/* Part of the stand-in serial line (not for a real serial adapter): a pseudo-terminal has no
 * modem lines, so Mono's SerialPort.Open fails there with "Inappropriate ioctl for device" when
 * it sets DTR and RTS. Loaded with LD_PRELOAD, this makes TIOCMGET and TIOCMSET succeed where the
 * kernel answers ENOTTY, TIOCMGET reporting no lines set. */
#define _GNU_SOURCE
#include <dlfcn.h>
#include <errno.h>
#include <stdarg.h>
#include <stddef.h>
#include <sys/ioctl.h>

int ioctl(int fd, unsigned long request, ...)
{
    static int (*real_ioctl)(int, unsigned long, void *);
    va_list args;
    void *arg;
    int result;

    va_start(args, request);
    arg = va_arg(args, void *);
    va_end(args);
    if (real_ioctl == NULL)
        real_ioctl = (int (*)(int, unsigned long, void *))dlsym(RTLD_NEXT, "ioctl");

    result = real_ioctl(fd, request, arg);
    if (result == -1 && errno == ENOTTY && (request == TIOCMGET || request == TIOCMSET))
    {
        if (request == TIOCMGET)
            *(int *)arg = 0;
        return 0;
    }
    return result;
}
