using System.Collections.Generic;

namespace Telbeno.Zalsatia.ClientProxy.ZalsatiaApi
{
    /// <summary>
    /// What the add-in last copied: the selected text with the quote and cite it came with, so a
    /// paste of the same text can bring the cite along.
    /// </summary>
    public static class ZalsatiaClipboardManager
    {
        public static List<ZalsatiaClipboardObject> ZalsatiaClipboardObjects { get; set; }
    }

    public class ZalsatiaClipboardObject
    {
        public string SelectedText { get; set; }
        public int CopyType { get; set; }
        public string CitrusQuote { get; set; }
        public string CitrusCite { get; set; }
    }
}
