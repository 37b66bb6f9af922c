/* Stand-in for the Windows user32 window functions the editor calls: the host's one window and its title.
   Built as libuser32.so beside the assemblies, where Mono finds it for DllImport("user32.dll"). */
#include <string.h>

static char title[512] = "EvvavoClient";

/* The window whose title is windowName: the one window, while it has that title. */
void *FindWindow(const char *className, const char *windowName)
{
    return windowName && strcmp(windowName, title) == 0 ? (void *)1 : (void *)0;
}

int SetWindowText(void *window, const char *text)
{
    if (!window || !text) return 0;
    strncpy(title, text, sizeof title - 1);
    return 1;
}

/* What the host shows as the window's title (read by the player's dump). */
const char *GetWindowTitle(void)
{
    return title;
}
