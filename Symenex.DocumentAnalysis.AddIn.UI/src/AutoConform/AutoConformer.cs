using System;
using System.Collections.Generic;
using Microsoft.Office.Interop.Word;
using Symenex.DocumentAnalysis.AddIn.UI.Helpers;
using Symenex.DocumentAnalysis.AddIn.UI.Loggers;
using Symenex.DocumentAnalysis.AddIn.UI.Properties;
using Symenex.DocumentAnalysis.AnalysisClient.Word.Extensions;

namespace Symenex.DocumentAnalysis.AddIn.UI.AutoConform
{
    /// <summary>
    /// Do the auto conform actions for each option.
    /// </summary>
    public static class AutoConformer
    {
        /// <summary>
        /// Holds document ids across all calls for the life of the process, so the one-time single
        /// replace runs only once per document.
        /// </summary>
        private static readonly HashSet<int> ListOfTouchedDocuments = new HashSet<int>();

        /// <summary>
        /// Do the auto conforming for quotes on a Word document.
        /// </summary>
        /// <param name="document">A word Document object</param>
        /// <param name="changeToQuoteType">Target quotes type</param>
        public static void ConformQuotes(Document document, QuotesType changeToQuoteType)
        {
            var properties = new Dictionary<string, string> { { "Target quotes type", changeToQuoteType.ToString() } };
            AddinLogger.Instance.RecordEvent("Auto Conform Quotes", properties);

            // Quotes cover every range in the document, while bullets and capitalization work only
            // on the ranges passed in.
            ConformTemplateMethod(document.GetAllRanges(), new QuotesConformer(changeToQuoteType, FindExecute), document);
        }

        /// <summary>
        /// Do the auto conforming for bullets on a Word ranges list.
        /// </summary>
        /// <param name="ranges">Word ranges list</param>
        /// <param name="bulletSize">Target bullets size</param>
        public static void ConformBullets(List<Range> ranges, BulletSize bulletSize)
        {
            var properties = new Dictionary<string, string> { { "Target bullets size", bulletSize.ToString() } };
            AddinLogger.Instance.RecordEvent("Auto Conform Bullets", properties);

            // Null or empty lists are skipped, because the document is taken from the first range.
            if (ranges?.Count > 0)
            {
                ConformTemplateMethod(ranges, new BulletsConformer(bulletSize), ranges[0].Document);
            }
        }

        /// <summary>
        /// Do the auto conforming for capitalization on a Word ranges list.
        /// </summary>
        /// <param name="ranges">Word ranges list</param>
        /// <param name="conformToString">Target citation</param>
        public static void ConformCapitalization(List<Range> ranges, string conformToString)
        {
            // Telemetry - record the auto conform capitalization event
            AddinLogger.Instance.RecordEvent("Auto Conform Citation Capitalization");

            // Unlike bullets, there is no check here, so a null or empty list throws when
            // ranges[0] is read.
            ConformTemplateMethod(ranges, new CapitalizationConformer(conformToString), ranges[0].Document);
        }

        /// <summary>
        /// A template method of auto conforming. 
        /// Wrap with Wait Cursor and Undo record (for a single undo operation!).
        /// Encapsulate the algorithm for walking over ranges and conform.
        /// </summary>
        /// <param name="ranges">Ranges to be conformed</param>
        /// <param name="conformer">A specific conform method</param>
        /// <param name="document">A Word Document object</param>
        private static void ConformTemplateMethod(System.Collections.IEnumerable ranges, IConformer conformer, Document document)
        {
            // The undo record is nested inside the wait cursor, so the whole run is grouped into
            // one undo step named by the conformer.
            using (new WaitCursor())
            {
                using (new CustomUndoRecord(document, conformer.GetUndoLabel()))
                {
                    foreach (Range range in ranges)
                    {
                        ConformRange(range, conformer);
                    }
                }
            }
        }

        /// <summary>
        /// Do conforming operation for range
        /// </summary>
        /// <param name="range">The range that should be conformed</param>
        /// <param name="conformer">A conform instance</param>
        private static void ConformRange(Range range, IConformer conformer)
        {
            // Ranges that are null or have no text are skipped before any Word option is read or
            // changed.
            if (range?.Text == null)
            {
                return;
            }
            // The quote auto-format option is saved here so it can be restored in the finally
            // block, even if the conformer changes it or throws.
            bool autoFormatAsYouTypeReplaceQuotes = range.Application.Options.AutoFormatAsYouTypeReplaceQuotes;

            try
            {
                // Init runs before the length check, so it also runs for single-character ranges.
                conformer.Init(range);

                // "single chat" code
                if (range.Text.Length == 1)
                {
                    conformer.ProcessSingleChar(range);
                    return;
                }

                // "multiple chars" code
                if (range.Text.Length > 1)
                {
                    conformer.ProcessString(range);
                }
            }
            finally
            {
                // Restores the user's option even when conforming throws.
                range.Application.Options.AutoFormatAsYouTypeReplaceQuotes = autoFormatAsYouTypeReplaceQuotes;
            }           
        }

        private static void FindExecute(Range range, string toFind, string replaceWith, string fontName)
        {
            // The id is recorded only after the first single replace has run.
            var docId = range.Document.GetDocIdPlus();
            if (!ListOfTouchedDocuments.Contains(docId))
            {
                // Changing a single quote to a double quote may produce an error that message box 
                // for confirmation (if the quote is in the middle of a word) is appear twice:
                //     - for the first ("Replace") find
                //     - for the second ("ReplaceAll") find
                // The problem of this error message appears only when we change to double quote, never for single quote
                // Trying to catch this exception do not solve this issue - only show two messages boxes instead one
                // and to throw exception that needs to be caught at the Auto Conform Quote has no effect.

                // Attempt to catch messages in separated threads always fails beacause there are no new process running in parallel,
                // so there is no any message boxes except the original that cause the problem. One again, it can't be catch.

                // It seems that the only way to avoid in "general order" only the sense before call for double quote the 
                // "ReplaceAll" just first call "Replace" will do the work and not doing the second find and message box 
                // (every call for double quote conforming with "ReplaceAll" will show both of message boxes, "Replace" and "ReplaceAll").
                FindExecute(range, toFind, replaceWith, fontName, WdReplace.wdReplaceOne);
                ListOfTouchedDocuments.Add(docId);
            }
            // It is crucial that this call will be executed for all single quotes for both doubles and singles conforming operation flow. 
            // If double quote try to replace only with "ReplaceOne" option - then all double curly (outside quotes),
            // exist in the document will remain unchanged, otherwise (just for the "inside quotes" - so do count as errors).
            // If single quote try to replace only with "ReplaceAll" option - then all "inside quotes" single curly 
            // will be conformed but not for "outside quotes" ones (because "ReplaceAll" just first time). To avoid this,
            // a collection with all touched already documents is aggregated and the "wdReplaceOne" are used. 
            FindExecute(range, toFind, replaceWith, fontName, WdReplace.wdReplaceAll);
        }

        private static void FindExecute(Range range, string toFind, string replaceWith, string fontName, WdReplace wdReplace)
        {
            // Runs on a duplicate, so the find does not move or shrink the caller's range.
            Range conformRange = range.Duplicate;
            Find find = conformRange.Find;
            find.ClearFormatting();
            find.Replacement.ClearFormatting();

            if (!string.IsNullOrEmpty(fontName))
            {
                find.Replacement.Font.Name = fontName;
            }

            // Format is true so the replacement font set above is applied; wrap continue lets the
            // search go past the range end.
            find.Execute(FindText: toFind,
                MatchCase: false,
                MatchWholeWord: false,
                MatchWildcards: false,
                MatchSoundsLike: false,
                MatchAllWordForms: true,
                Forward: true,
                Wrap: WdFindWrap.wdFindContinue,
                Format: true,
                ReplaceWith: replaceWith,
                Replace: wdReplace
            );
            // Releases the COM wrappers straight away, so that Word objects are not kept alive
            // until garbage collection.
            System.Runtime.InteropServices.Marshal.ReleaseComObject(find);
            System.Runtime.InteropServices.Marshal.ReleaseComObject(conformRange);
        }
    }
}
