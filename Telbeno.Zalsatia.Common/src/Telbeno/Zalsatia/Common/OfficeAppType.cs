namespace Telbeno.Zalsatia.Common
{
    /// <summary>OfficeAppType: the values the callers use.</summary>
    public enum OfficeAppType
    {
        /// <summary>
        /// Members differing only in case, such as Word and WORD, are distinct values; compare
        /// against the exact member used.
        /// </summary>
        Unknown,
        ActiveWord,
        Word,
        Outlook,
        Microsoft_Word,
        OutLook,
        PowerPoint,
        OutlookApp,
        OneNote,
        WORD,
        OUTLOOK,
        MSWORD,
        WOR,
        Excel,
        EXCEL,
        ZALSATIA_Word,
        ZALSATIA_PowerPoint,
        OFFICE_WORD,
        OFFICE_POWERPOINT,
        WORD_FOOTNOTE_PREVIEW,
        NotCertified,
        TransactionalDrafting
    }
}
