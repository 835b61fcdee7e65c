/*
 * Stand-in for the one call that the library makes into Windows' user32.dll, SetParent,
 * which Mono does not have. Mono's Windows Forms on X11 hands out the client X window of a
 * control as its handle; the control's outer window is that window's parent. SetParent moves
 * the child's outer window into the new parent's client window, so the child shows inside it.
 * Mapped for Mono by a dllmap in the library's .dll.config.
 */
#include <stdint.h>
#include <X11/Xlib.h>

static int failed;

static int ignore_error(Display *display, XErrorEvent *error)
{
    (void)display;
    (void)error;
    failed = 1;
    return 0;
}

/* The parent of a window, or 0 when the window cannot be queried. */
static Window parent_of(Display *display, Window window, Window *root)
{
    Window parent, *children = NULL;
    unsigned int count = 0;
    if (!XQueryTree(display, window, root, &parent, &children, &count))
        return 0;
    if (children)
        XFree(children);
    return parent;
}

/* Returns the previous parent window, or 0 when the windows could not be reparented. */
intptr_t SetParent(intptr_t child, intptr_t new_parent)
{
    Display *display = XOpenDisplay(NULL);
    Window root = 0, outer, previous;
    XErrorHandler old_handler;
    if (display == NULL || child == 0 || new_parent == 0)
    {
        if (display)
            XCloseDisplay(display);
        return 0;
    }
    failed = 0;
    old_handler = XSetErrorHandler(ignore_error);
    /* The outer window is the client window's parent, unless that is already the root. */
    outer = parent_of(display, (Window)child, &root);
    if (outer == root)
        outer = (Window)child;
    previous = outer ? parent_of(display, outer, &root) : 0;
    if (previous)
    {
        XReparentWindow(display, outer, (Window)new_parent, 0, 0);
        XSync(display, False);
    }
    XSetErrorHandler(old_handler);
    XCloseDisplay(display);
    return failed ? 0 : (intptr_t)previous;
}
