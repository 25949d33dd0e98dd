/* Stand-in for the Windows shell's SHAppBarMessage (SHELL32), which CyveTra.Windows.Taskbar calls.
 * The bar is described by the environment variable SHELL32_TASKBAR as
 * "<uEdge> <left> <top> <right> <bottom> <state>", numbers as the shell gives them
 * (uEdge: 0 left, 1 top, 2 right, 3 bottom; state: 0 manual, 1 auto-hide, 2 always on top, 3 both).
 * Unset, or with a cbSize other than sizeof(APPBARDATA), it changes nothing and returns 0.
 * Build: gcc -shared -fPIC -o libSHELL32.so shell32.c */
#include <stdint.h>
#include <stdio.h>
#include <stdlib.h>

typedef struct
{
    int left, top, right, bottom;
} RECT;

typedef struct
{
    int cbSize;
    void *hWnd;
    int uCallbackMessage;
    int uEdge;
    RECT rc;
    intptr_t lParam;
} APPBARDATA;

enum { ABM_GETSTATE = 4, ABM_GETTASKBARPOS = 5 };

unsigned int SHAppBarMessage(int dwMessage, APPBARDATA *pData)
{
    const char *bar = getenv("SHELL32_TASKBAR");
    int edge, left, top, right, bottom;
    unsigned int state;

    if (bar == NULL || pData->cbSize != sizeof(APPBARDATA) || sscanf(bar, "%d %d %d %d %d %u", &edge, &left, &top, &right, &bottom, &state) != 6)
        return 0;
    if (dwMessage == ABM_GETSTATE)
        return state;
    if (dwMessage == ABM_GETTASKBARPOS)
    {
        pData->uEdge = edge;
        pData->rc.left = left;
        pData->rc.top = top;
        pData->rc.right = right;
        pData->rc.bottom = bottom;
        return 1;
    }
    return 0;
}
