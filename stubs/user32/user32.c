/*
 * Stand-in for the Windows user32 call that sets the desktop wallpaper (SystemParametersInfo with
 * SPI_SETDESKWALLPAPER, in the export wizard's wallpaper service). Windows is a host these
 * machines lack: here the picture is shown on the X root window by ImageMagick's "display".
 * Built into bin/libuser32.so, which Mono loads for [DllImport("user32.dll")].
 */
#include <stdio.h>
#include <stdlib.h>
#include <unistd.h>
#include <sys/types.h>
#include <sys/wait.h>

#define SPI_SETDESKWALLPAPER 20

/* Nonzero when the wallpaper was set, as on Windows. */
int SystemParametersInfo(int uAction, int uParam, const char *lpvParam, int fWinIni)
{
	char path[4096];
	char *p;
	pid_t pid;
	int status;

	if (uAction != SPI_SETDESKWALLPAPER || lpvParam == NULL || getenv("DISPLAY") == NULL)
		return 0;
	/* the program writes Windows paths */
	snprintf(path, sizeof path, "%s", lpvParam);
	for (p = path; *p; p++)
		if (*p == '\\')
			*p = '/';
	if (access(path, R_OK) != 0)
		return 0;

	pid = fork();
	if (pid == 0) {
		execlp("display", "display", "-window", "root", path, (char *)NULL);
		_exit(127);
	}
	if (pid < 0 || waitpid(pid, &status, 0) < 0)
		return 0;
	/* display exits with 1 after drawing on the root window, 127 when it cannot be run */
	return WIFEXITED(status) && WEXITSTATUS(status) != 127;
}
