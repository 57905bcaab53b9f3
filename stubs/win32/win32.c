/*
 * Stand-in for the Windows calls that Mono lacks (user32, advapi32, kernel32, powrprof),
 * mapped onto this library by the <dllmap> entries of dashboard.exe.config. SendMessage
 * delivers the message to the window with that handle in the running program, through the
 * Mono runtime of the same process (its embedding API, from libmono-2.0-dev), and answers
 * that window's result. Each other call says on stderr what Windows would have done and
 * answers success.
 */
#include <stdio.h>
#include <stdint.h>
#include <mono/metadata/image.h>
#include <mono/metadata/class.h>
#include <mono/metadata/object.h>

int SendMessage(int hWnd, int nMsg, int wParam, int lParam)
{
	/* System.Windows.Forms' own XplatUI.SendMessage(IntPtr, Msg, IntPtr, IntPtr). */
	MonoImage *image = mono_image_loaded("System.Windows.Forms");
	MonoClass *xplatui = mono_class_from_name(image, "System.Windows.Forms", "XplatUI");
	MonoMethod *method = mono_class_get_method_from_name(xplatui, "SendMessage", 4);
	intptr_t nHandle = hWnd, nWParam = wParam, nLParam = lParam;
	void *args[] = { &nHandle, &nMsg, &nWParam, &nLParam };
	MonoObject *result = mono_runtime_invoke(method, NULL, args, NULL);
	return (int)*(intptr_t *)mono_object_unbox(result);
}

int ExitWindowsEx(int nFlags, unsigned int nReason)
{
	const char *what = (nFlags & 0x2) ? "restart the computer" : (nFlags & 0x1) ? "shut down the computer" : "log the user off";
	fprintf(stderr, "win32 stand-in: ExitWindowsEx(0x%x, 0x%x): Windows would %s\n", nFlags, nReason, what);
	fflush(stderr);
	return 1;
}

int AnimateWindow(void *hWnd, int nTime, int nFlags)
{
	fprintf(stderr, "win32 stand-in: AnimateWindow(0x%x) over %d ms\n", nFlags, nTime);
	return 1;
}

void *GetCurrentProcess(void)
{
	return (void *)-1;
}

int OpenProcessToken(void *hProcess, int nAccess, void **phToken)
{
	*phToken = (void *)1;
	return 1;
}

int LookupPrivilegeValue(const char *host, const char *name, long long *pLuid)
{
	*pLuid = 19;
	return 1;
}

int AdjustTokenPrivileges(void *hToken, int bDisableAll, void *pNewState, int nLength, void *pPrevious, void *pReturnLength)
{
	fprintf(stderr, "win32 stand-in: AdjustTokenPrivileges: the shutdown privilege enabled\n");
	return 1;
}

int SetSuspendState(int bHibernate, int bForceCritical, int bDisableWakeEvent)
{
	fprintf(stderr, "win32 stand-in: SetSuspendState(%d, %d, %d): Windows would %s\n", bHibernate, bForceCritical, bDisableWakeEvent, bHibernate ? "hibernate" : "stand by");
	fflush(stderr);
	return 1;
}

int IsPwrHibernateAllowed(void)
{
	return 1;
}

int IsPwrSuspendAllowed(void)
{
	return 1;
}
