namespace Symenex.DocumentAnalysis.AnalysisClient.Word.WindowsApi
{
    using System.Runtime.InteropServices;

    /// <summary>
    /// The Win32 RECT: screen coordinates of a window's edges.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct WinApiRect
    {
        public int Left;
        public int Top;
        public int Right;
        public int Bottom;
    }
}
