/* Stand-in for the kernel32.dll and user32.dll entry points that Mono lacks (AutoUpgrade's console
 * window calls, RTD_UIForm's drag). No console window and no window messages here: each answers 0. */
#include <stdint.h>

void *GetConsoleWindow(void) { return 0; }
int AllocConsole(void) { return 0; }
int ShowWindow(void *hWnd, int nCmdShow) { return 0; }
int ReleaseCapture(void) { return 0; }
int SendMessage(void *hwnd, int wMsg, int wParam, int lParam) { return 0; }
