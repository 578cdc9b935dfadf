namespace Telbeno.Zalsatia.Ribbon
{
    /// <summary>
    /// What the tab-selection worker hands to its completed handler: the ribbon control the tab
    /// was selected from and whether the document has WordRake suggestions pending.
    /// </summary>
    public class AsyncValues<TCtrl, TFlag>
    {
        public AsyncValues(TCtrl ctrl, TFlag wordRakeHasSuggestions)
        {
            Ctrl = ctrl;
            WordRakeHasSuggestions = wordRakeHasSuggestions;
        }

        public TCtrl Ctrl { get; private set; }

        public TFlag WordRakeHasSuggestions { get; private set; }
    }
}
