// A stand-in for Microsoft Word's enumerations (Microsoft.Office.Interop.Word), with Word's own values.
namespace Microsoft.Office.Interop.Word
{
    /// <summary>
    /// Each enum holds only the members listed, a few of those Word defines. Any other Word value
    /// cast to one of these types is still accepted, but it prints as a bare number.
    /// </summary>
    public enum WdBorderType { wdBorderTop = -1, wdBorderLeft = -2, wdBorderBottom = -3, wdBorderRight = -4 }
    public enum WdBreakType { wdPageBreak = 7 }
    public enum WdBuiltinStyle { wdStyleNormal = -1, wdStyleTOAHeading = -37, wdStyleTOCHeading = -267 }
    public enum WdCollapseDirection { wdCollapseEnd = 0, wdCollapseStart = 1 }
    public enum WdColor
    {
        wdColorAutomatic = -16777216, wdColorBlack = 0, wdColorWhite = 16777215, wdColorRed = 255,
        wdColorDarkBlue = 8388608, wdColorLightBlue = 16737843, wdColorGray30 = 11776947
    }
    public enum WdColorIndex { wdNoHighlight = 0, wdAuto = 0, wdYellow = 7 }
    public enum WdCompatibilityMode { wdWord2003 = 11, wdCurrent = 65535 }
    public enum WdContentControlType { wdContentControlRichText = 0 }
    public enum WdFieldKind { wdFieldKindNone = 0, wdFieldKindCold = 3 }
    public enum WdFieldType
    {
        wdFieldEmpty = -1, wdFieldRef = 3, wdFieldIndexEntry = 4, wdFieldTOCEntry = 9, wdFieldTOC = 13,
        wdFieldEmbed = 58, wdFieldTOA = 73, wdFieldTOAEntry = 74, wdFieldAddin = 81, wdFieldHyperlink = 88, wdFieldListNum = 90
    }
    public enum WdFindWrap { wdFindStop = 0, wdFindContinue = 1 }
    public enum WdHeaderFooterIndex { wdHeaderFooterPrimary = 1, wdHeaderFooterFirstPage = 2, wdHeaderFooterEvenPages = 3 }
    public enum WdInformation { wdActiveEndAdjustedPageNumber = 1, wdActiveEndPageNumber = 3, wdWithInTable = 12 }
    public enum WdLineEndingType { wdCRLF = 0 }
    public enum WdLineStyle { wdLineStyleNone = 0, wdLineStyleSingle = 1 }
    public enum WdPageNumberStyle { wdPageNumberStyleArabic = 0, wdPageNumberStyleUppercaseRoman = 1, wdPageNumberStyleLowercaseRoman = 2 }
    public enum WdParagraphAlignment { wdAlignParagraphLeft = 0, wdAlignParagraphCenter = 1, wdAlignParagraphJustify = 3 }
    public enum WdPasteDataType { wdPasteHTML = 10 }
    public enum WdPasteOptions { wdKeepSourceFormatting = 0, wdMatchDestinationFormatting = 1, wdKeepTextOnly = 2, wdUseDestinationStyles = 3 }
    public enum WdProtectionType { wdNoProtection = -1, wdAllowOnlyRevisions = 0, wdAllowOnlyComments = 1, wdAllowOnlyFormFields = 2, wdAllowOnlyReading = 3 }
    public enum WdReplace { wdReplaceNone = 0, wdReplaceOne = 1, wdReplaceAll = 2 }
    public enum WdRevisionType
    {
        wdNoRevision = 0, wdRevisionInsert = 1, wdRevisionDelete = 2, wdRevisionMovedFrom = 14, wdRevisionMovedTo = 15, wdRevisionCellDeletion = 17
    }
    public enum WdRevisionsMode { wdBalloonRevisions = 0, wdInLineRevisions = 1, wdMixedRevisions = 2 }
    public enum WdRevisionsView { wdRevisionsViewFinal = 0, wdRevisionsViewOriginal = 1 }
    public enum WdSaveFormat { wdFormatDocument = 0, wdFormatXMLDocument = 12 }
    public enum WdSaveOptions { wdDoNotSaveChanges = 0, wdSaveChanges = -1, wdPromptToSaveChanges = -2 }
    public enum WdSeekView
    {
        wdSeekMainDocument = 0, wdSeekPrimaryHeader = 1, wdSeekFirstPageHeader = 2, wdSeekEvenPagesHeader = 3,
        wdSeekPrimaryFooter = 4, wdSeekFirstPageFooter = 5, wdSeekEvenPagesFooter = 6
    }
    public enum WdSelectionType { wdNoSelection = 0, wdSelectionIP = 1, wdSelectionNormal = 2 }
    public enum WdSpecialPane { wdPaneNone = 0 }
    public enum WdStoryType
    {
        wdMainTextStory = 1, wdFootnotesStory = 2, wdEndnotesStory = 3, wdCommentsStory = 4, wdTextFrameStory = 5,
        wdEvenPagesHeaderStory = 6, wdPrimaryHeaderStory = 7, wdEvenPagesFooterStory = 8, wdPrimaryFooterStory = 9,
        wdFirstPageHeaderStory = 10, wdFirstPageFooterStory = 11
    }
    public enum WdTextureIndex { wdTextureNone = 0 }
    public enum WdUnderline { wdUnderlineNone = 0, wdUnderlineSingle = 1, wdUnderlineDouble = 3, wdUnderlineThick = 6 }
    public enum WdUnits { wdCharacter = 1, wdWord = 2, wdSentence = 3, wdParagraph = 4, wdStory = 6 }
    public enum WdWordDialog { wdDialogFileSaveAs = 84, wdDialogInsertSymbol = 162, wdDialogMarkCitation = 463 }
    public enum WdWrapTypeMerged { wdWrapMergeInline = 7 }
}
