/* Stand-in for a serial port's modem lines on a pseudo-terminal (the COM port that socat makes), preloaded into
   Mono (LD_PRELOAD=.../libptyserial.so). Mono's SerialPort reads and sets DTR and RTS (TIOCMGET, TIOCMSET) when it
   opens a port, and the open fails when they fail; a pty has no modem lines and answers ENOTTY. Here those
   requests on a terminal succeed as on a port whose lines are all low (TIOCMGET gives 0); every other call is
   passed on as it is. */
#define _GNU_SOURCE
#include <dlfcn.h>
#include <errno.h>
#include <stdarg.h>
#include <sys/ioctl.h>
#include <unistd.h>

int ioctl(int fd, unsigned long request, ...)
{
	static int (*real_ioctl)(int, unsigned long, void *);
	va_list args;
	va_start(args, request);
	void *arg = va_arg(args, void *);
	va_end(args);

	if (!real_ioctl)
		real_ioctl = (int (*)(int, unsigned long, void *))dlsym(RTLD_NEXT, "ioctl");
	int result = real_ioctl(fd, request, arg);
	if (result == -1 && errno == ENOTTY && isatty(fd) &&
	    (request == TIOCMGET || request == TIOCMSET || request == TIOCMBIS || request == TIOCMBIC))
	{
		if (request == TIOCMGET)
			*(int *)arg = 0;
		result = 0;
	}
	return result;
}
