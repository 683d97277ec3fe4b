/* Stand-in for the three kernel32 process calls that the plug-in makes, for Mono on Linux.
   Build: gcc -shared -fPIC -o stubs/libkernel32.so stubs/kernel32.c; load with LD_PRELOAD.
   A process handle is the child's pid. */
#include <spawn.h>
#include <stdint.h>
#include <string.h>
#include <sys/wait.h>

extern char **environ;

typedef struct { intptr_t hProcess, hThread; int dwProcessId, dwThreadId; } PROCESS_INFORMATION;

/* Starts the program that the command line names (quoted or not), with the rest as arguments. */
int CreateProcess(const char *application, char *commandLine, void *processAttributes, void *threadAttributes,
	int inheritHandles, int creationFlags, void *environment, const char *currentDirectory, void *startupInfo,
	PROCESS_INFORMATION *information)
{
	char *argv[64], *p = commandLine;
	int argc = 0;
	pid_t pid;
	while (*p && argc < 63) {
		while (*p == ' ')
			p++;
		if (!*p)
			break;
		const char *stop = *p == '"' ? (p++, "\"") : " ";
		argv[argc++] = p;
		p += strcspn(p, stop);
		if (*p)
			*p++ = 0;
	}
	argv[argc] = 0;
	if (!argc)
		return 0;
	for (p = argv[0]; *p; p++)
		if (*p == '\\')
			*p = '/';
	if (posix_spawn(&pid, argv[0], 0, 0, argv, environ))
		return 0;
	information->hProcess = information->hThread = pid;
	information->dwProcessId = information->dwThreadId = pid;
	return 1;
}

/* 259 (STILL_ACTIVE) while the child runs, else its exit code. */
int GetExitCodeProcess(intptr_t process, unsigned *exitCode)
{
	int status;
	pid_t done = waitpid((pid_t)process, &status, WNOHANG);
	if (done < 0)
		return 0;
	*exitCode = done ? WEXITSTATUS(status) : 259;
	return 1;
}

/* The child goes on running. */
int CloseHandle(intptr_t handle)
{
	return 1;
}
