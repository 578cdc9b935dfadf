namespace Telbeno.Zalsatia.TaskPane
{
    /// <summary>The functionality and category names the ribbon's usage events are logged under.</summary>
    public static class NetInsightResources
    {
        /// <summary>
        /// Each value is the exact string logged, so changing a value changes the logged name even
        /// if the member name stays.
        /// </summary>
        public const string ACDRibbonClick = "ACDRibbonClick";
        public const string AppendCitedDocs = "AppendCitedDocs";
        public const string CCFContextMenuClick = "CCFContextMenuClick";
        public const string CCFPopupCancel = "CCFPopupCancel";
        public const string CCFRHPOpen = "CCFRHPOpen";
        public const string CcfRibbonClick = "CcfRibbonClick";
        public const string CheckCiteFormat = "CheckCiteFormat";
        public const string CheckQuotes = "CheckQuotes";
        /// <summary>
        /// The value is "ContextMenu", not the member name.
        /// </summary>
        public const string ContextMenuText = "ContextMenu";
        public const string CQPopupCancel = "CQPopupCancel";
        public const string CQRHPOpen = "CQRHPOpen";
        public const string CqRibbonClick = "CqRibbonClick";
        public const string PermanentHyperlink = "PermanentHyperlink";
        public const string Ribbon = "Ribbon";
        public const string TOA = "TOA";
        public const string TOAPopupCancel = "TOAPopupCancel";
        public const string TOARHPOpen = "TOARHPOpen";
        public const string ToaRibbonClick = "ToaRibbonClick";
    }
}
