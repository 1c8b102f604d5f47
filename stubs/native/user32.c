/* Stand-in for the user32 entry point that Mono on Linux lacks and SPListDb (020) calls:
   GetActiveWindow has no Win32 window to give here and answers NULL, as Windows does when the calling thread has
   no active window; the dialogs then open without an owner. Built into libuser32.so (stubs/native/native.targets). */
#include <stddef.h>

void *GetActiveWindow(void)
{
    return NULL;
}
