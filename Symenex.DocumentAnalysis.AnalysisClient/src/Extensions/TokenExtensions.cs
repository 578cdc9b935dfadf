using Symenex.DocumentAnalysis.AnalysisClient.Data.Analysis.Response;

namespace Symenex.DocumentAnalysis.AnalysisClient.Extensions
{
    public static class TokenExtensions
    {
        /// <summary>
        /// Returns the position of the start of the token in the storyNumber at the sectionIndex.
        /// </summary>
        /// <returns>position of the start of the token in the storyNumber at the sectionIndex</returns>
        public static DocumentPoint GetStartPoint(this Token token)
        {
            // A negative offset is clamped to 0, so the start never falls before the paragraph.
            return new DocumentPoint(token.StoryParagraphNumber, token.StoryType, token.ParagraphCharacterOffset < 0 ? 0 : token.ParagraphCharacterOffset, token.SectionIndex);
        }

        /// <summary>
        /// Returns the position of the end of the token in the storyNumber at the sectionIndex.
        /// </summary>
        /// <returns>position of the end of the token in the storyNumber at the sectionIndex</returns>
        public static DocumentPoint GetEndPoint(this Token token)
        {
            // An all-zero end with a valid start, or an end equal to the start, means no end was
            // set; the end is then computed from the text length, e.g. offset 10 and "Lessee" give
            // 16.
            if((token.StoryParagraphNumberEnd == 0 && token.ParagraphCharacterOffsetEnd == 0 && token.ParagraphCharacterOffset >= 0) || (token.StoryParagraphNumberEnd == token.StoryParagraphNumber && token.ParagraphCharacterOffsetEnd == token.ParagraphCharacterOffset))
            {
                return new DocumentPoint(token.StoryParagraphNumber, token.StoryType, token.ParagraphCharacterOffset + token.Text.Length, token.SectionIndex);
            }
            
            return new DocumentPoint(token.StoryParagraphNumberEnd, token.StoryType, token.ParagraphCharacterOffsetEnd, token.SectionIndex);
        }
    }
}
