/*
 * Fixes reference items by refreshing Word REF fields. Fix checks the fix type, prepares the
 * affected paragraphs through the base class and calls UpdateReference. UpdateReference first
 * updates the first REF field found inside the range. If that fails, it updates every REF field
 * that encloses the range, paragraph by paragraph. For any non-null range UpdateReference returns
 * true, so Fix reports Fixed unless an exception is thrown.
 */
using Microsoft.Office.Interop.Word;
using Symenex.DocumentAnalysis.AddIn.UI.Loggers;
using Symenex.DocumentAnalysis.AddIn.UI.ViewModels;
using System;

namespace Symenex.DocumentAnalysis.AddIn.UI.Services
{
    public class ReferencesFixService : FixService, IReferencesFixService
    {
        public ReferencesFixService(
            Document document,
            DashboardViewModelBase dashboard)
            : base(document, dashboard)

        {
        }


        public FixResult Fix(
            ItemViewModel item,
            SourceViewModel sourceToFix,
            bool shouldSelectFix)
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

                // fixRange is a duplicate of the source range. Selection and fix state therefore
                // cover the source range, not the field that was updated.
                var fixed_ = UpdateReference(sourceToFix.LazyRange.Range, out var fixRange);
                result = fixed_ ? FixResult.Fixed : FixResult.NotFixed;
                if (fixed_)
                {
                    if (shouldSelectFix)
                    {
                        fixRange?.Select();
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

        private bool UpdateReference(Range range, out Range fixRange)
        {
            fixRange = null;

            if (range == null)
            {
                return false;
            }

            // The simple path only looks at fields lying inside the range. The complex path
            // handles a range that sits inside a field's code or result.
            if (!UpdateFieldSimpleLogic(range, WdFieldType.wdFieldRef))
            {
                UpdateFieldComplexLogic(range, WdFieldType.wdFieldRef);
            }

            fixRange = range.Duplicate;

            return true;
        }

        /// <summary>
        /// Walks every paragraph of the range through Word's 1-based collections and updates each
        /// field of the given type that fully encloses the original range. Errors from locked
        /// fields are swallowed.
        /// </summary>
        private void UpdateFieldComplexLogic(Range range, WdFieldType fieldType)
        {
            var start = range.Start;
            var end = range.End;
            for (int i = 1; i <= range.Paragraphs.Count; i++)
            {
                var fields = range.Paragraphs[i].Range.Fields;

                if (fields != null)
                {
                    for (int j = 1; j < fields.Count + 1; j++)

                    {
                        var f = fields[j];

                        if (f.Type == fieldType)
                        {
                            try
                            {
                                // The field is kept only if its code starts at or before the range
                                // start and its result ends at or after the range end. For a range
                                // 100–110, a field with code start 95 and result end 120 is
                                // updated. A field whose code starts at 105 is skipped.
                                if (f.Code.Start > start || f.Result.End < end)
                                {
                                    continue;
                                }

                                f.Update();
                            }
                            catch
                            {
                                // Avoid promotion of locked fields
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Updates at most one field, the first one of the requested type. The loop breaks after
        /// that field even when its update threw, so a locked first REF field returns false and
        /// sends the caller to the complex logic.
        /// </summary>
        private bool UpdateFieldSimpleLogic(Range range, WdFieldType fieldType)
        {
            var fixed_ = false;
            var fields = range.Fields;

            for (int i = 1; i < fields.Count + 1; i++)

            {
                var field = fields[i];

                if (field.Type == fieldType)
                {
                    try
                    {
                        field.Update();
                        fixed_ = true;
                    }
                    catch
                    {
                        // Avoid promotion of locked fields
                    }

                    break;
                }
            }

            return fixed_;
        }
    }
}
