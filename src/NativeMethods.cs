using System;
using System.Runtime.InteropServices;

namespace torneTec.ConfigurationDesk.PropertyConfiguration
{
    /// <summary>
    /// native windows api declarations
    /// </summary>
    internal static class NativeMethods
    {
        /// <summary>
        /// Windows message id for a key press, for comparing against Message.Msg when messages are
        /// filtered or forwarded.
        /// </summary>
        internal const int WM_KEYDOWN = 0x0100;

        /// <summary>
        /// Windows message id for a key press with Alt, and for the Alt key itself.
        /// </summary>
        internal const int WM_SYSKEYDOWN = 0x0104;

        /// <summary>
        /// Reparents a native window under another handle; it returns the previous parent, or
        /// IntPtr.Zero on failure.
        /// </summary>
        [DllImport("user32.dll", EntryPoint = "SetParent")]
        internal static extern IntPtr SetParent(IntPtr hWndChild, IntPtr hWndNewParent);
    }
}
