/*
 * Applies a capitalization correction to the Word range of one source. It hands that range and the
 * item's first suggested replacement to a CapitalizationConformer, then optionally selects the
 * range and records the fix through the base FixService. Any exception is logged and reported as
 * FixResult.Error.
 */
using Microsoft.Office.Interop.Word;
using Symenex.DocumentAnalysis.AddIn.UI.AutoConform;
using Symenex.DocumentAnalysis.AddIn.UI.Loggers;
using Symenex.DocumentAnalysis.AddIn.UI.ViewModels;
using System;
using System.Linq;

namespace Symenex.DocumentAnalysis.AddIn.UI.Services
{
    internal class CapitalizationFixService : FixService, IGenericFixService
    {
        public CapitalizationFixService(Document document, DashboardViewModelBase dashboard) : base(document, dashboard)
        {
        }

        public FixResult Fix(ItemViewModel item, SourceViewModel sourceToFix, bool shouldSelectFix)
        {
            FixResult result;
            // Only the first suggested replacement is used. With an empty Replacements list this
            // is null, and it is passed to the conformer unchanged.
            var replacementText = item.Replacements.FirstOrDefault();
            if (item.FixType == FixType.None)
            {
                return FixResult.Fixed;
            }

            // The null-conditional chain turns a missing source, lazy range or range into Error
            // before anything in the document is touched.
            if (sourceToFix?.LazyRange?.Range == null)
            {
                return FixResult.Error;
            }

            try
            {
                EnsureRangesForParagraphsAffectedByFix(sourceToFix, item.FixType);

                var conformer = new CapitalizationConformer(replacementText);
                conformer.ProcessString(sourceToFix.LazyRange.Range);
                result = FixResult.Fixed;
                if (shouldSelectFix)
                {
                    sourceToFix.LazyRange.Range.Select();
                }

                // The fix state is recorded against the whole source range, because the conformer
                // edits that range in place.
                UpdateFixState(sourceToFix, item, sourceToFix.LazyRange.Range);
            }
            catch (Exception ex)
            {
                AddinLogger.Instance.RecordException(ex);
                result = FixResult.Error;
            }

            return result;
        }
    }
}
