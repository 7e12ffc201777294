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

/* user32 */
void *SendMessage(void *hwnd, int msg, void *wparam, void *lparam) { (void)hwnd; (void)msg; (void)wparam; (void)lparam; return 0; }
void *SendMessageW(void *hwnd, int msg, intptr_t wparam, void *lparam) { (void)hwnd; (void)msg; (void)wparam; (void)lparam; return 0; }
int GetComboBoxInfo(void *hwnd, void *info) { (void)hwnd; (void)info; return 0; }
void *GetActiveWindow(void) { return 0; }
int GetWindowLong(void *hwnd, int index) { (void)hwnd; (void)index; return 0; }
int SetWindowPlacement(void *hwnd, const void *placement) { (void)hwnd; (void)placement; return 0; }
int GetWindowPlacement(void *hwnd, void *placement) { (void)hwnd; (void)placement; return 0; }
uint16_t TileWindows(void *parent, int how, const void *rect, int count, void **kids) { (void)parent; (void)how; (void)rect; (void)count; (void)kids; return 0; }
uint16_t CascadeWindows(void *parent, int how, const void *rect, int count, void **kids) { (void)parent; (void)how; (void)rect; (void)count; (void)kids; return 0; }
int ReleaseCapture(void) { return 0; }
int PrintWindow(void *hwnd, void *hdc, uint32_t flags) { (void)hwnd; (void)hdc; (void)flags; return 0; }
int SetGestureConfig(void *hwnd, int reserved, int count, void *config, int size) { (void)hwnd; (void)reserved; (void)count; (void)config; (void)size; return 0; }
int GetGestureInfo(void *handle, void *info) { (void)handle; (void)info; return 0; }
int CloseGestureInfoHandle(void *handle) { (void)handle; return 0; }
/* WAIT_FAILED: the editor service's drop-down loop then just goes on pumping messages. */
uint32_t MsgWaitForMultipleObjects(int count, void *handles, short waitAll, int milliseconds, int wakeMask) { (void)count; (void)handles; (void)waitAll; (void)milliseconds; (void)wakeMask; return 0xFFFFFFFFu; }
