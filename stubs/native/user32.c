/*
 * Stand-in for the Windows user32.dll system-menu functions that 003 LicenseAccountConsole calls
 * (LAFrmConsole greys Close in the first console window's system menu). Mono has no user32; this
 * keeps each window's system menu (the standard Restore/Move/Size/Minimize/Maximize/Close items)
 * and its item states as Windows does. Nothing draws the menu under X11: the state is kept only.
 * Written from the callers; only the functions they call.
 */
#include <stdint.h>
#include <stdlib.h>

#define MF_BYPOSITION 0x00000400u
#define MF_STATEMASK  0x00000003u /* MF_GRAYED | MF_DISABLED */
#define MAX_MENUS 64

static const uint32_t sys_items[] = { 0xF120u /* SC_RESTORE */, 0xF010u /* SC_MOVE */, 0xF000u /* SC_SIZE */,
                                      0xF020u /* SC_MINIMIZE */, 0xF030u /* SC_MAXIMIZE */, 0xF060u /* SC_CLOSE */ };
#define N_ITEMS (sizeof(sys_items) / sizeof(sys_items[0]))

typedef struct {
    void *hwnd;
    uint32_t state[N_ITEMS];
} sys_menu;

static sys_menu menus[MAX_MENUS];

static sys_menu *find_menu(void *hwnd, int create)
{
    sys_menu *free_slot = NULL;
    for (int i = 0; i < MAX_MENUS; i++) {
        if (menus[i].hwnd == hwnd) return &menus[i];
        if (menus[i].hwnd == NULL && free_slot == NULL) free_slot = &menus[i];
    }
    if (create && free_slot != NULL) {
        free_slot->hwnd = hwnd;
        for (size_t j = 0; j < N_ITEMS; j++) free_slot->state[j] = 0;
    }
    return create ? free_slot : NULL;
}

/* HMENU GetSystemMenu(HWND hWnd, BOOL bRevert): the window's own copy of the system menu;
 * bRevert resets it to the default and returns NULL. */
void *GetSystemMenu(void *hWnd, uint32_t bRevert)
{
    if (hWnd == NULL) return NULL;
    if (bRevert) {
        sys_menu *m = find_menu(hWnd, 0);
        if (m != NULL) m->hwnd = NULL;
        return NULL;
    }
    return find_menu(hWnd, 1);
}

/* UINT EnableMenuItem(HMENU hMenu, UINT uIDEnableItem, UINT uEnable): sets the item's
 * enabled/grayed/disabled state; returns the previous state, or (UINT)-1 if there is no such item. */
uint32_t EnableMenuItem(void *hMenu, uint32_t uIDEnableItem, uint32_t uEnable)
{
    sys_menu *m = (sys_menu *)hMenu;
    if (m == NULL || m < menus || m >= menus + MAX_MENUS || m->hwnd == NULL) return (uint32_t)-1;
    for (size_t j = 0; j < N_ITEMS; j++) {
        int match = (uEnable & MF_BYPOSITION) ? (j == uIDEnableItem) : (sys_items[j] == uIDEnableItem);
        if (match) {
            uint32_t previous = m->state[j];
            m->state[j] = uEnable & MF_STATEMASK;
            return previous;
        }
    }
    return (uint32_t)-1;
}
