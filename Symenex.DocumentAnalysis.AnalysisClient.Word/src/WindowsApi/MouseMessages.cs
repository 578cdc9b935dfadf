namespace Symenex.DocumentAnalysis.AnalysisClient.Word.WindowsApi
{
    /// <summary>
    /// Mouse window messages, as a mouse hook receives them in wParam.
    /// </summary>
    public enum MouseMessages
    {
        WM_LBUTTONDOWN = 0x0201,
        WM_LBUTTONUP = 0x0202
    }
}
