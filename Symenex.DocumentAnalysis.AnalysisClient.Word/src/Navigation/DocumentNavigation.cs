namespace Symenex.DocumentAnalysis.AnalysisClient.Word.Navigation
{
    using System;
    using System.Collections.Generic;
    using System.Linq;

    using Microsoft.Office.Interop.Word;

    using Symenex.DocumentAnalysis.AnalysisClient.Data.Analysis.Response;
    using Symenex.DocumentAnalysis.AnalysisClient.Extensions;
    using Symenex.DocumentAnalysis.Core.Common;

    using DocumentPoint = Symenex.DocumentAnalysis.AnalysisClient.DocumentPoint;
    using Range = Microsoft.Office.Interop.Word.Range;

    /// <summary>
    /// Maps the points of an analysis response (section, story, paragraph, visible character
    /// offset) back to ranges of the analysed Word document. It is made before the document's XML
    /// is read, and its paragraphs keep their correction maps, so later edits are not reflected.
    /// </summary>
    public class DocumentNavigation
    {
        private readonly Dictionary<Tuple<int, EStoryType, int>, WordParagraph> _paragraphs = new Dictionary<Tuple<int, EStoryType, int>, WordParagraph>();

        public DocumentNavigation(Document document)
        {
            Document = document;
        }

        public Document Document { get; }

        /// <summary>
        /// The paragraph the point lies in; null when the document has no such paragraph.
        /// </summary>
        public WordParagraph ContainingParagraph(DocumentPoint point)
        {
            var key = Tuple.Create(point.SectionIndex, point.ParagraphStory, point.ParagraphIndex);
            WordParagraph paragraph;
            if (!_paragraphs.TryGetValue(key, out paragraph))
            {
                try
                {
                    // The service numbers the paragraphs of a story from 0, Word from 1.
                    paragraph = new WordParagraph(RangeCalculator.GetParagraph(Document, point.ParagraphIndex + 1, point.ParagraphStory, point.SectionIndex));
                }
                catch (Exception)
                {
                    return null;
                }

                _paragraphs[key] = paragraph;
            }

            return paragraph;
        }

        /// <summary>
        /// The Word range from startPoint to endPoint. trimStart and trimEnd leave out the spaces
        /// and paragraph marks at that edge of the range.
        /// </summary>
        public Range GetNavigationRange(DocumentPoint startPoint, DocumentPoint endPoint, bool trimStart = false, bool trimEnd = false)
        {
            var range = RangeCalculator.Range(Document, startPoint.CharacterOffset, ContainingParagraph(startPoint), endPoint.CharacterOffset, ContainingParagraph(endPoint));

            while (trimStart && range.Start < range.End && IsBlank(range.Text.First()))
            {
                range.Start++;
            }

            while (trimEnd && range.Start < range.End && IsBlank(range.Text.Last()))
            {
                range.End--;
            }

            return range;
        }

        /// <summary>
        /// The range from the first token of the source to its last.
        /// </summary>
        public Range GetNavigationRange(Source source, Dictionary<int, Token> allDocumentTokens)
        {
            return GetNavigationRange(allDocumentTokens[source.TokenIds.First().Id].GetStartPoint(), allDocumentTokens[source.TokenIds.Last().Id].GetEndPoint());
        }

        public LightweightRange GetNavigationLightWeightRange(DocumentPoint startPoint, DocumentPoint endPoint)
        {
            return RangeCalculator.LightweightRange(Document, startPoint.CharacterOffset, ContainingParagraph(startPoint), endPoint.CharacterOffset, ContainingParagraph(endPoint));
        }

        private static bool IsBlank(char character)
        {
            return character == ' ' || character == '\r' || character == '\t';
        }
    }
}
