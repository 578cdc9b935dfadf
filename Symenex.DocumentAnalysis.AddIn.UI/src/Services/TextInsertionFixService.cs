/*
 * Inserts a string, fixed at construction, directly after a source's marked range. The only fix
 * type it handles is InsertComma. The public Fix validates the item and source, prepares the
 * affected paragraphs through the base class and calls the private Fix. After a successful insert
 * it selects the source range if asked and records the fix.
 */
using Microsoft.Office.Interop.Word;
using Symenex.DocumentAnalysis.AddIn.UI.Loggers;
using Symenex.DocumentAnalysis.AddIn.UI.ViewModels;
using System;

namespace Symenex.DocumentAnalysis.AddIn.UI.Services
{
    public class TextInsertionFixService : FixService, IGenericFixService
    {
        private readonly string _textToInsert;

        public TextInsertionFixService(
            string textToInsert,
            Document document,
            DashboardViewModelBase dashboard) : base(document, dashboard)
        {
            _textToInsert = textToInsert;
        }

        public FixResult Fix(ItemViewModel item, SourceViewModel sourceToFix, bool shouldSelectFix)
        {
            if (item.FixType == FixType.None)
            {
                return FixResult.Fixed;
            }

            if (sourceToFix?.LazyRange?.Range == null)
            {
                return FixResult.Error;
            }

            FixResult result;

            try
            {
                EnsureRangesForParagraphsAffectedByFix(sourceToFix, item.FixType);

                // Calls the private overload. Any other fix type makes it throw
                // NotImplementedException, which the catch below logs and returns as Error.
                var fixed_ = Fix(item.FixType, sourceToFix, sourceToFix.LazyRange.Range, out var fixRange);
                result = fixed_ ? FixResult.Fixed : FixResult.NotFixed;
                if (fixed_)
                {
                    if (shouldSelectFix && fixRange != null)
                    {
                        fixRange.Select();
                    }

                    UpdateFixState(sourceToFix, item, fixRange);
                }
            }
            catch (Exception ex)
            {
                AddinLogger.Instance.RecordException(ex);
                result = FixResult.Error;
            }

            return result;
        }

        private bool Fix(FixType fixType, SourceViewModel sourceViewModel, Range range, out Range fixRange)
        {
            fixRange = null;

            if (range == null)
            {
                return false;
            }

            switch (fixType)
            {
                case FixType.InsertComma:
                    // The insertion point comes from MarkedRange, while the selected and recorded
                    // range is a duplicate of LazyRange. A null MarkedRange throws and ends as
                    // Error.
                    var r = sourceViewModel.MarkedRange.Range.Duplicate;

                    try
                    {
                        fixRange = range.Duplicate;
                        // Collapsing to the end makes the Text assignment insert after the marked
                        // text instead of replacing it.
                        r.Collapse(WdCollapseDirection.wdCollapseEnd);
                        r.Text = _textToInsert;
                    }
                    finally
                    {
                        // The duplicate COM range is released even when the insertion throws.
                        System.Runtime.InteropServices.Marshal.ReleaseComObject(r);
                    }

                    break;

                default:
                    throw new NotImplementedException("Unexpected Fix type");
            }

            return true;
        }
    }
}
