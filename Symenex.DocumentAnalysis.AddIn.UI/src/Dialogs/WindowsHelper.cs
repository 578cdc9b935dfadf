/*
 * Makes a WPF window with no WPF owner behave as modal to Word. It gives the window Word's
 * top-level window as its native owner and optionally centres it on Word. It also installs a
 * WinEvent hook that reactivates the window whenever an event arrives for a window of Word's
 * class. The helper stays reachable through its handlers on the window, and closing the window
 * removes the hook.
 */
using System;
using System.Diagnostics;
using System.Runtime.InteropServices;
using System.Text;
using System.Windows;
using System.Windows.Interop;
using WindowsApi =  Symenex.DocumentAnalysis.AnalysisClient.Word.WindowsApi;

namespace Symenex.DocumentAnalysis.AddIn.UI.Dialogs
{
    class WindowsHelper
    {
        private readonly Window _window;
        private readonly WindowInteropHelper _windowInteropHelper;
        private readonly IntPtr _wordWindowHandle;
        private IntPtr _hook;
        /// <summary>
        /// Held in a field so the delegate handed to native code is not garbage collected while the
        /// hook is installed.
        /// </summary>
        private WindowsApi.Win32Api.WinEventProc _winProcDelegate;

        public static void MakeWindowModalToWord(Window window)
        {
            // The instance is not stored anywhere; its handlers on the window keep it reachable.
            new WindowsHelper(window);
        }

        private WindowsHelper(Window window)
        {
            _window = window;
            _wordWindowHandle = GetWordWindowHandle();
            _window.Closed += WindowOnClosed;

            _windowInteropHelper = new WindowInteropHelper(_window)
            {
                Owner = _wordWindowHandle
            };

            SetHook();
            if (_window.WindowStartupLocation == WindowStartupLocation.CenterOwner)
            {
                // Centring waits for SourceInitialized because the window's HwndSource and its
                // device transform exist only from then on.
                _window.SourceInitialized += WindowOnSourceInitialized;
            }
        }

        private static IntPtr GetWordWindowHandle()
        {
            var ptrHandle = Process.GetCurrentProcess().MainWindowHandle;
            var stringBuilder = new StringBuilder(100);

            // If the process main window is not of class OpusApp, the first OpusApp window found
            // is used instead; if GetClassName fails, the main window handle is kept.
            if (WindowsApi.Win32Api.GetClassName(ptrHandle, stringBuilder, stringBuilder.Capacity) != 0 &&
                !"OpusApp".Equals(stringBuilder.ToString(), StringComparison.OrdinalIgnoreCase))
            {
                ptrHandle = WindowsApi.Win32Api.FindWindow("OpusApp", null);
            }

            return ptrHandle;
        }

        private void WindowOnSourceInitialized(object sender, EventArgs eventArgs)
        {
            WindowsApi.WinApiRect wordWindowRect = default(WindowsApi.WinApiRect);

            if (!WindowsApi.Win32Api.GetWindowRect(new HandleRef(this, _wordWindowHandle), ref wordWindowRect))
            {
                return;
            }

            int wordWidth = wordWindowRect.Left;
            int wordHeight = Math.Abs(wordWindowRect.Right - wordWindowRect.Left);
            int wordLeft = wordWindowRect.Top;
            int wordTop = Math.Abs(wordWindowRect.Top - wordWindowRect.Bottom);

            HwndSource source = HwndSource.FromHwnd(_windowInteropHelper.Handle);

            if (source == null || source.CompositionTarget == null)
            {
                return;
            }

            var fromDevice = source.CompositionTarget.TransformFromDevice;

            // device1 holds Word's width and height, and device2 holds its left and top, both
            // converted from device pixels to WPF units. E.g. at 96 DPI, Word at left 100 with
            // width 1000 and a 400-wide dialog gives Left = 100 + (1000 - 400) / 2 = 400.
            Point device1 = fromDevice.Transform(new Point(wordHeight, wordTop));
            Point device2 = fromDevice.Transform(new Point(wordWidth, wordLeft));

            _window.WindowStartupLocation = WindowStartupLocation.Manual;
            _window.Left = device2.X + (device1.X - _window.Width) / 2;
            _window.Top = device2.Y + (device1.Y - _window.Height) / 2;

            // Negative positions are clamped to 0, so the dialog never starts left of or above the
            // screen origin.
            _window.Left = _window.Left < 0 ? 0 : _window.Left;
            _window.Top = _window.Top < 0 ? 0 : _window.Top;
        }

        private void WindowOnClosed(object sender, EventArgs eventArgs)
        {
            Release();
        }

        private void SetHook()
        {
            _winProcDelegate = WinProcHandle;
            // Covers events 0 through EVENT_SYSTEM_FOREGROUND for all processes and threads;
            // WINEVENT_OUTOFCONTEXT delivers them on this thread through its message loop.
            _hook = WindowsApi.Win32Api.SetWinEventHook(0,
                WindowsApi.Win32Api.EVENT_SYSTEM_FOREGROUND, IntPtr.Zero, _winProcDelegate, 0, 0,
                WindowsApi.Win32Api.WINEVENT_OUTOFCONTEXT);
            if (_hook == IntPtr.Zero)
            {
                throw new ApplicationException(string.Format("Cannot set hook ({0})", Marshal.GetLastWin32Error()));
            }
        }

        private void WinProcHandle(IntPtr hWinEventHook, uint evt, IntPtr hwnd, int idObject, int idChild,
            uint dwEventThread, uint dwmsEventTime)
        {
            var windowClass = new StringBuilder(100);

            // Any window of class OpusApp triggers activation, not only the one that owns this
            // dialog.
            if (WindowsApi.Win32Api.GetClassName(hwnd, windowClass, windowClass.Capacity) != 0 &&
                "OpusApp".Equals(windowClass.ToString(), StringComparison.OrdinalIgnoreCase))
            {
                _window.Activate();
            }
        }

        private void Release()
        {
            if (_hook != IntPtr.Zero)
            {
                WindowsApi.Win32Api.UnhookWinEvent(_hook);
            }
        }
    }
}
