/*
 * Translates story types between the core analysis enum and Word's interop enums. One extension
 * method turns a header or footer story type into the Word seek view that shows it, and the other
 * turns a Word story type into the core story type. Both are plain switches with no shared state.
 */
namespace Symenex.DocumentAnalysis.AnalysisClient.Word.Mappers
{
    using Microsoft.Office.Interop.Word;

    using StoryType = Symenex.DocumentAnalysis.Core.Common.EStoryType;

    public static class EnumsMapper
    {
        /// <summary>
        /// Returns null for main text, notes and Unknown, which have no seek view for a header or
        /// footer.
        /// </summary>
        public static WdSeekView? EStoryTypeToWdSeekView(this StoryType storyType)
        {
            switch (storyType)
            {
                // Odd maps to the primary seek view, since Word has no seek view named for odd
                // pages.
                case StoryType.HeaderOdd:
                    return WdSeekView.wdSeekPrimaryHeader;
                case StoryType.HeaderEven:
                    return WdSeekView.wdSeekEvenPagesHeader;
                case StoryType.HeaderFirst:
                    return WdSeekView.wdSeekFirstPageHeader;
                case StoryType.FooterOdd:
                    return WdSeekView.wdSeekPrimaryFooter;
                case StoryType.FooterEven:
                    return WdSeekView.wdSeekEvenPagesFooter;
                case StoryType.FooterFirst:
                    return WdSeekView.wdSeekFirstPageFooter;
                default:
                    return null;
            }
        }

        /// <summary>
        /// Story types with no case here map to Unknown.
        /// </summary>
        public static StoryType WdStoryTypeToEStoryType(this WdStoryType wdStoryType)
        {
            switch (wdStoryType)
            {
                case WdStoryType.wdMainTextStory:
                    return StoryType.MainText;
                case WdStoryType.wdEndnotesStory:
                    return StoryType.Endnote;
                case WdStoryType.wdFootnotesStory:
                    return StoryType.Footnote;
                case WdStoryType.wdEvenPagesHeaderStory:
                    return StoryType.HeaderEven;
                // The two methods agree on the six header and footer cases. For example,
                // wdPrimaryHeaderStory gives HeaderOdd here, and EStoryTypeToWdSeekView turns
                // HeaderOdd back into wdSeekPrimaryHeader.
                case WdStoryType.wdPrimaryHeaderStory:
                    return StoryType.HeaderOdd;
                case WdStoryType.wdFirstPageHeaderStory:
                    return StoryType.HeaderFirst;
                case WdStoryType.wdEvenPagesFooterStory:
                    return StoryType.FooterEven;
                case WdStoryType.wdPrimaryFooterStory:
                    return StoryType.FooterOdd;
                case WdStoryType.wdFirstPageFooterStory:
                    return StoryType.FooterFirst;
                // Word stories without a case, such as the comments story, end up here.
                default:
                    return StoryType.Unknown;
            }   
        }
    }
}
