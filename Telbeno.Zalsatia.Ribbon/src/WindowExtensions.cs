/*
 * Adds an extension that removes the minimize and maximize buttons from a WPF window by editing
 * its native window style through user32 calls. It needs the window's handle, so it must run after
 * the source is initialized.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Interop;

namespace Telbeno.Zalsatia.Ribbon
{
    internal static class WindowExtensions
    {
        [DllImport("user32.dll", EntryPoint = "GetWindowLong")]
        static extern int GetWindowLong(IntPtr hwnd, int index);

        [DllImport("user32.dll", EntryPoint = "SetWindowLong")]
        static extern int SetWindowLong(IntPtr hwnd, int index, int value);

        const int GWL_STYLE = -16;
        const int WS_MINIMIZEBOX = 0x00020000;
        const int WS_MAXIMIZEBOX = 0x00010000;

        internal static void HideMinimizeAndMaximizeButtons(this Window window)
        {
            if (window == null)
            {
                throw new InvalidOperationException(
                    "The set cite format window has not yet completely initialized");
            }

            var hwnd = new WindowInteropHelper(window).Handle;
            var currentStyle = GetWindowLong(hwnd, GWL_STYLE);

            // Both style bits are masked off and every other bit is kept; for example, a style
            // containing 0x00030000 loses exactly those bits.
            SetWindowLong(hwnd, GWL_STYLE, (currentStyle & ~WS_MAXIMIZEBOX & ~WS_MINIMIZEBOX));
        }
    }
}
