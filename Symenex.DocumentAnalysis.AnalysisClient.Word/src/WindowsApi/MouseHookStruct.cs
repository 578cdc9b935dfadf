namespace Symenex.DocumentAnalysis.AnalysisClient.Word.WindowsApi
{
    using System;
    using System.Runtime.InteropServices;

    /// <summary>
    /// The Win32 MOUSEHOOKSTRUCT that a WH_MOUSE hook receives in lParam.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct MouseHookStruct
    {
        public POINT pt;
        public IntPtr hwnd;
        public uint wHitTestCode;
        public IntPtr dwExtraInfo;
    }

    [StructLayout(LayoutKind.Sequential)]
    public struct POINT
    {
        public int x;
        public int y;
    }
}
