/*
 * Stand-in for user32.dll under Mono: SendMessage, which _ListReport calls for its list's header
 * (LVM_GETHEADER) and the header's font (WM_GETFONT, WM_SETFONT). There is no native list header or
 * font handle here, so every message answers 0; Font.FromHfont(0) then gives the default font.
 */
#include <stdint.h>

intptr_t SendMessage(intptr_t hWnd, int uMsg, intptr_t wParam, intptr_t lParam)
{
    return 0;
}
