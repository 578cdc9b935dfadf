namespace Symenex.DocumentAnalysis.AnalysisClient.Word.WindowsApi
{
    using System;
    using System.Runtime.InteropServices;
    using System.Text;

    /// <summary>
    /// user32/kernel32 calls for the thread hooks and the focus checks of the Word window.
    /// Window handles are passed as int, as the callers compare them with 0.
    /// </summary>
    public static class WinApi
    {
        public delegate IntPtr LowLevelKeyboardProc(int nCode, IntPtr wParam, IntPtr lParam);

        public delegate IntPtr LowLevelMouseProc(int nCode, IntPtr wParam, IntPtr lParam);

        [DllImport("user32.dll")]
        public static extern int GetForegroundWindow();

        [DllImport("user32.dll", SetLastError = true)]
        public static extern uint GetWindowThreadProcessId(IntPtr hWnd, out int lpdwProcessId);

        [DllImport("user32.dll", SetLastError = true)]
        public static extern IntPtr SetWindowsHookEx(int idHook, LowLevelKeyboardProc lpfn, IntPtr hMod, uint dwThreadId);

        [DllImport("user32.dll", SetLastError = true)]
        public static extern IntPtr SetWindowsHookEx(int idHook, LowLevelMouseProc lpfn, IntPtr hMod, uint dwThreadId);

        [DllImport("user32.dll", SetLastError = true)]
        [return: MarshalAs(UnmanagedType.Bool)]
        public static extern bool UnhookWindowsHookEx(IntPtr hhk);

        [DllImport("user32.dll")]
        public static extern IntPtr CallNextHookEx(IntPtr hhk, int nCode, IntPtr wParam, IntPtr lParam);

        [DllImport("kernel32.dll")]
        public static extern uint GetCurrentThreadId();

        [DllImport("user32.dll")]
        public static extern int GetWindowRect(int hWnd, ref WinApiRect lpRect);

        [DllImport("user32.dll")]
        public static extern IntPtr SetFocus(IntPtr hWnd);

        [DllImport("user32.dll")]
        private static extern int GetFocus();

        [DllImport("user32.dll", CharSet = CharSet.Auto)]
        private static extern int GetClassName(int hWnd, StringBuilder lpClassName, int nMaxCount);

        /// <summary>
        /// The window with the keyboard focus in this thread's queue; 0 when there is none.
        /// </summary>
        public static int GetFocusedWindowHandle()
        {
            return GetFocus();
        }

        public static string GetFocusedWindowClassName()
        {
            return GetFocusedWindowClassName(GetFocusedWindowHandle());
        }

        /// <summary>
        /// Empty when the handle is 0 or its class cannot be read.
        /// </summary>
        public static string GetFocusedWindowClassName(int hWnd)
        {
            var className = new StringBuilder(256);
            return hWnd != 0 && GetClassName(hWnd, className, className.Capacity) > 0 ? className.ToString() : string.Empty;
        }
    }
}
