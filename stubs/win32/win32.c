/*
 * Stand-in for Windows' kernel32.dll and user32.dll, used only off Windows (under Mono).
 * Mono resolves [DllImport("kernel32.dll")] / [DllImport("user32.dll")] to libkernel32.dll.so /
 * libuser32.dll.so beside the calling assembly; the build compiles this one file into both names.
 * It exports exactly the entry points that the project's DllImports name. Each does nothing and
 * returns the Win32 "nothing done / failed" value (0, NULL, FALSE), so code that calls Windows
 * still runs, and what only Windows can do is not faked.
 */
#include <stdint.h>

/* kernel32 */
uint32_t SetThreadExecutionState(uint32_t flags) { (void)flags; return 0; }
