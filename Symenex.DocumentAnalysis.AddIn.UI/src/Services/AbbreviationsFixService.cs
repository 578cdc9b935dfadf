/*
 * Applies one abbreviation fix of a chosen type to a Word document and reports Fixed, NotFixed or
 * Error. Fix settles the fix type, checks that a source range exists where one is needed, and
 * hands off to a helper. The helpers rewrite one occurrence into abbreviated, expanded or
 * inline-definition form, add or delete a list-of-abbreviations row, or rebuild a table's
 * abbreviation note. Each helper returns the range it changed, which Fix may select and then
 * passes to UpdateFixState. Helpers also move other tracked ranges onto the edited text so later
 * fixes still point at live content.
 */
using System;
using System.Linq;
using System.Runtime.InteropServices;
using Microsoft.Office.Interop.Word;
using Symenex.DocumentAnalysis.AddIn.UI.Abbreviations;
using Symenex.DocumentAnalysis.AddIn.UI.Helpers;
using Symenex.DocumentAnalysis.AddIn.UI.Loggers;
using Symenex.DocumentAnalysis.AddIn.UI.Properties;
using Symenex.DocumentAnalysis.AddIn.UI.ViewModels;
using Symenex.DocumentAnalysis.AddIn.UI.ViewModels.TileDashboard;
using Symenex.DocumentAnalysis.AddIn.UI.WordUtilities;
using Symenex.DocumentAnalysis.Core.Common;
using Extensions = Symenex.DocumentAnalysis.AnalysisClient.Word.Extensions.DocumentExtensions;
using Table = Microsoft.Office.Interop.Word.Table;

namespace Symenex.DocumentAnalysis.AddIn.UI.Services
{
    public class AbbreviationsFixService : FixService, IAbbreviationsFixService
    {
        #region Fields

        /// <summary>
        /// Held alongside the base class's copy so the helpers can reach panes, the application
        /// selection and the undo record.
        /// </summary>
        private readonly Document _document;
        /// <summary>
        /// Does the actual text insertion at the cursor and owns the Word list-of-abbreviations
        /// table.
        /// </summary>
        private readonly AbbreviationManager _manager;

        #endregion

        #region Constructors

        public AbbreviationsFixService(Document document, DashboardViewModelBase dashboard, AbbreviationManager manager)
            : base(document, dashboard)
        {
            _manager = manager;
            _document = document;
        }

        #endregion

        #region Public methods

        /// <summary>
        /// FixType.None succeeds without touching the document. A separately fixable type with no
        /// live source range gives Error. A case that needs a source but gets null gives NotFixed,
        /// and any exception gives Error.
        /// </summary>
        public FixResult Fix(ItemViewModel item, SourceViewModel sourceToFix, bool shouldSelectFix, FixType? fixType = null)
        {
            // An explicit fixType overrides the item's own type; null falls back to it.
            if (fixType == null) fixType = item.FixType;
            FixResult result;

            if (fixType == FixType.None) return FixResult.Fixed;

            if (FixHelper.IsFixableSeparately(fixType.Value))
            {
                // The null-conditional chain returns Error if the source, its lazy range or the
                // resolved range is missing.
                if (sourceToFix?.LazyRange?.Range == null) return FixResult.Error;
            }                

            var fixed_ = false;
            try
            {
                EnsureRangesForParagraphsAffectedByFix(sourceToFix, fixType.Value);

                // For whole-document fixes in a split window, the first pane (COM indexes start at
                // 1) is activated so selection-based edits land in that pane.
                if (!FixHelper.IsFixableSeparately(fixType.Value) && AnalysisClient.Word.Extensions.DocumentExtensions.IsSplitted(_document))
                {
                    _document.ActiveWindow.Panes[1].Activate();
                }

                Range fixRange = null;
                switch (fixType)
                {
                    case FixType.AbbreviateExpandedForm:
                    case FixType.ReplaceInconsistentAbbreviatedForm:
                        // A null source leaves fixed_ false, so the result is NotFixed rather than
                        // Error.
                        if (sourceToFix == null) break;
                        ChangeAbbreviationForm(item, sourceToFix, AbbreviationForm.Abbreviation, out fixRange);
                        fixed_ = true;
                        break;
                    case FixType.ExpandAbbreviation:
                    case FixType.ReplaceInconsistentExpandedForm:
                        if (sourceToFix == null) break;
                        ChangeAbbreviationForm(item, sourceToFix, AbbreviationForm.Description, out fixRange);
                        fixed_ = true;
                        break;
                    case FixType.UseInlineDefinition:
                        if (sourceToFix == null) break;
                        ChangeAbbreviationForm(item, sourceToFix, AbbreviationForm.Definition, out fixRange);
                        fixed_ = true;
                        break;
                    case FixType.RemoveFromLoa:
                        fixed_ = RemoveFromLoa(item, out fixRange);
                        break;
                    case FixType.AddToLoa:
                        fixed_ = AddToLoa(item, out fixRange);
                        break;
                    case FixType.FixTableAbbreviations:
                        fixed_ = FixTableAbbreviations(item, ref fixRange);
                        break;
                    default:
                        // Thrown inside the try, so an unlisted fix type ends up logged and
                        // returned as Error.
                        throw new NotImplementedException("Unexpected Fix type");
                }

                result = fixed_ ? FixResult.Fixed : FixResult.NotFixed;

                if (fixed_)
                {
                    // Selection happens only on request and only when a range came back;
                    // UpdateFixState still runs either way.
                    if (shouldSelectFix && fixRange != null) fixRange.Select();

                    UpdateFixState(sourceToFix, item, fixRange, fixType.Value);
                }
            }
            catch (Exception ex)
            {
                AddinLogger.Instance.RecordException(ex);
                result = FixResult.Error;
            }

            return result;
        }

        /// <summary>
        /// Returns false and leaves fixRange untouched when no table can be found. If the table has
        /// abbreviations, they are written into it; otherwise the abbreviations paragraph of its
        /// footer is deleted, if one exists, and that counts as fixed.
        /// </summary>
        private bool FixTableAbbreviations(ItemViewModel item, ref Range fixRange)
        {
            var fixed_ = false;

            var table = TableFromTableItem(item);
            if (table != null)
            {                
                var newAbbrs = InsertAbbreviationsViewModel.AbbreviationsFromTable(table, (TileDashboardViewModel)Dashboard);

                if (newAbbrs.Count > 0)
                {
                    fixed_ = InsertAbbreviationsViewModel.SetTableAbbreviations(table, newAbbrs, _document, _manager);
                }
                else
                {
                    var footer = TableFooter.FromTable(table);
                    var p = footer?.AbbreviationsParagraph;
                    p?.Range.Delete(Type.Missing, Type.Missing);
                    fixed_ = true;
                }

                if (fixed_)
                {
                    // The fixed range is whatever the Word selection covers after the edit, not a
                    // range returned by the helper.
                    fixRange = _document.Application.Selection.Range;

                    // Update all ranges after the table, as the previous fixRange
                    // might have excluded the table footer note (caption).
                    foreach (var child in item.ChildrenFromCurrentDocument)
                    {
                        var childRange = child.LazyRange.Range;
                        // Example: with the table ending at 480, a child starting at 500 is
                        // collapsed onto fixRange, while a child at 300 is left alone.
                        if (childRange.Start >= table.Range.End)
                        {
                            childRange.Start = fixRange.Start;
                            childRange.End = fixRange.End;
                        }
                    }                    
                }
            }

            return fixed_;
        }

        /// <summary>
        /// Works on a duplicate of the first child's range so moving its ends never shifts the
        /// tracked range. Throws if the item has no children.
        /// </summary>
        private Table TableFromTableItem(ItemViewModel item)
        {
            Table result = null;

            var range = item.ChildrenFromCurrentDocument[0].LazyRange.Range.Duplicate;
            try
            {
                // Case one: the child's text lies inside a table, so that table is used.
                if (range.Tables.Count > 0)
                {
                    result = range.Tables[1];
                }
                else
                {
                    // Case two: text with none of ':', ',' or '=' has its end extended by two
                    // paragraphs, and the first table in that span is taken.
                    if (range.Text.IndexOfAny(new[] { ':', ',', '=' }) == -1)
                    {
                        range.MoveEnd(WdUnits.wdParagraph, 2);
                        if (range.Tables.Count > 0)
                        {
                            result = range.Tables[1];
                        }
                    }
                    else
                    {
                        // Case three: the start is moved back to the beginning of the story, and
                        // the last table in the span is taken, which is the table nearest before
                        // or around the text.
                        range.MoveStart(WdUnits.wdStory, -1);
                        if (range.Tables.Count > 0)
                        {
                            result = range.Tables[range.Tables.Count];
                        }
                    }
                }
            }
            finally
            {
                // The duplicate is released even when a Word call throws.
                Marshal.ReleaseComObject(range);
            }

            return result;
        }

        #endregion

        #region Private methods

        /// <summary>
        /// An already fixed instance is edited at its FixedRange, otherwise at its lazy range. If
        /// the item title cannot be parsed into an abbreviation, nothing is changed and resultRange
        /// stays null.
        /// </summary>
        private void ChangeAbbreviationForm(ItemViewModel item, SourceViewModel instance, AbbreviationForm desiredForm, out Range resultRange)
        {
            var range = instance.IsFixed ? instance.FixedRange : instance.LazyRange.Range;

            resultRange = null;

            var abbreviation = Abbreviation.FromDisplayForm(item.IsTitleWordML
                ? new WordText(item.TitleWordML)
                : WordText.FromStringWithNoFormatting(item.Title));

            if (abbreviation != null)
            {
                // Collected before the insertion, so these tracked ranges can be moved onto the
                // new text afterwards.
                var matchingRanges = MatchingRanges(range);

                // Selecting is required because both manager calls insert at the cursor.
                range.Select();

                // First attempt to insert the replacement test that we got from the Web service
                var replacementForFix = GetReplacementForFix(instance as AbbreviationSourceViewModel, desiredForm);
                if (replacementForFix != null)
                {
                    // Fixing abbreviations which are not labeled as "Expanded form" in 
                    // Business Rule is done by simple replacement of the text from the webservice,
                    // if possible (for example, inconsistent expanded forms).
                    var wordText = new WordText(replacementForFix);
                    _manager.InsertWordTextAtCursor(wordText, out resultRange, false);
                }
                else
                {
                    // This other type of fixing will search for the abbreviation range and will
                    // let the manipulator handle the fix with the changes that are needed
                    _manager.InsertAbbreviationAtCursor(abbreviation, desiredForm, out resultRange, true, false);
                }

                foreach (var r in matchingRanges)
                {
                    r.Start = resultRange.Start;
                    r.End = resultRange.End;
                }
            }
        }

        /// <summary>
        /// Maps the desired form to the result type and looks it up by its integer value in
        /// FixMarkups. Returns null when the instance is not an AbbreviationSourceViewModel, has no
        /// markups, or has no entry for that key.
        /// </summary>
        private string GetReplacementForFix(AbbreviationSourceViewModel instance, AbbreviationForm desiredForm)
        {
            string result = null;
            if (instance?.FixMarkups != null)
            {
                AbbreviationResultType abbrType;
                switch (desiredForm)
                {
                    case AbbreviationForm.Abbreviation:
                        abbrType = AbbreviationResultType.Abbreviation;
                        break;
                    case AbbreviationForm.Description:
                        abbrType = AbbreviationResultType.Description;
                        break;
                    case AbbreviationForm.Definition:
                        abbrType = AbbreviationResultType.Definition;
                        break;
                    default:
                        abbrType = AbbreviationResultType.Unknown;
                        break;
                }
                instance.FixMarkups.TryGetValue((int)abbrType, out result);
            }

            return result;
        }

        /// <summary>
        /// The parsed abbreviation is passed to the table's Add as is. Other tracked ranges are
        /// shifted only when Add reports success.
        /// </summary>
        private bool AddToLoa(ItemViewModel item, out Range loaEntryRange)
        {
            var abbreviation = Abbreviation.FromDisplayForm(item.IsTitleWordML
                ? new WordText(item.TitleWordML)
                : WordText.FromStringWithNoFormatting(item.Title));

            var result = _manager.WordLoaTable.Add(abbreviation, out loaEntryRange);
            if (result)
            {
                AdjustRangesForInsertion(loaEntryRange);
            }

            return result;
        }

        /// <summary>
        /// Uses the first child's range. An empty range returns false at once. A row is deleted
        /// only when the range lies in exactly one table and has a cell, and then the first cell's
        /// row is removed.
        /// </summary>
        private bool RemoveFromLoa(ItemViewModel item, out Range resultRange)
        {
            var table = _manager.WordLoaTable;
            var range = item.ChildrenFromCurrentDocument[0].LazyRange.Range;

            var result = false;
            resultRange = null;

            if (range.Start == range.End)
            {
                return false;
            }
            // This process is in a specific Undo block so a Undo action will only
            // undo this process, and not the other ones that may happen while navigating this book
            // e.g.: track changes changed, or "accept/reject all tracked changes"

            using (new CustomUndoRecord(_document, Resources.UndoFixRemoveFromLoa))
            {
                if (range.Tables.Count == 1)
                {
                    var loaEntries = range.Cells;
                    if (loaEntries.Count > 0)
                    {
                        // The row range is copied before the row is deleted, so the caller still
                        // gets a range object after the deletion.
                        resultRange = loaEntries[1].Row.Range.Duplicate;
                        loaEntries[1].Row.Delete();
                        result = true;
                    }
                }

            }

            return result;
        }

        #endregion
    }
}
