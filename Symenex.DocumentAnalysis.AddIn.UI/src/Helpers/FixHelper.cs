/*
 * Maps a fix type to display text and to whether its fix can be applied on its own.
 * IsFixableSeparately marks four capitalization fix types as not separately fixable. The two
 * Determine methods pick resource strings from the item's FixType and fall back to a generic text
 * or an empty string for types they don't list.
 */
using Symenex.DocumentAnalysis.AddIn.UI.Properties;
using Symenex.DocumentAnalysis.AddIn.UI.Services;
using Symenex.DocumentAnalysis.AddIn.UI.ViewModels;

namespace Symenex.DocumentAnalysis.AddIn.UI.Helpers
{
    public static class FixHelper
    {
        /// <summary>
        /// Returns true for every fix type except the four capitalization cases below.
        /// </summary>
        public static bool IsFixableSeparately(this FixType fixType)
        {
            var fixedSeparately = true;
            switch (fixType)
            {
                case FixType.FixCitationCapitalization:
                case FixType.FixPhraseCapitalization:
                case FixType.FixStructureCitationCapitalization:
                case FixType.FixStructurePhraseCapitalization:
                    fixedSeparately = false;
                    break;
            }
            return fixedSeparately;
        }



        /// <summary>
        /// Reference fixes (UpdateReference, UpdateReferenceBackLink and FixTypedReference) get
        /// their own text; every other type gets FixedIssueText.
        /// </summary>
        public static string DetermineFixedItemText(ItemViewModel item)
        {
            var text = Resources.FixedIssueText;
            switch (item.FixType)
            {
                case FixType.UpdateReference:
                case FixType.UpdateReferenceBackLink:
                case FixType.FixTypedReference:
                    text = Resources.FixedReferenceIssueText;
                    break;
            }
            return text;
        }

        /// <summary>
        /// Fix types with no case here, such as UpdateReferenceBackLink and the two structure
        /// capitalization types, get an empty string.
        /// </summary>
        public static string DetermineFixHelperText(ItemViewModel item)
        {
            var fixText = string.Empty;
            switch (item.FixType)
            {
                case FixType.UpdateReference:
                    fixText = Resources.FixTextUpdateReference;
                    break;
                case FixType.InsertCrossReference:
                    fixText = Resources.FixTextInsertCrossReference;
                    break;
                // Typed references share the cross-reference insertion text.
                case FixType.FixTypedReference:
                    fixText = Resources.FixTextInsertCrossReference;
                    break;
                case FixType.ConformQuotes:
                    fixText = Resources.FixTextConformQuotes;
                    break;
                case FixType.ConformBullets:
                    fixText = Resources.FixTextConformBullets;
                    break;
                case FixType.ExpandAbbreviation:
                    fixText = Resources.FixTextExpandAbbreviation;
                    break;
                case FixType.AbbreviateExpandedForm:
                    fixText = Resources.FixTextAbbreviateExpandedForm;
                    break;
                case FixType.UseInlineDefinition:
                    fixText = Resources.FixTextUseInlineDefinition;
                    break;
                case FixType.RemoveFromLoa:
                    fixText = Resources.FixTextRemoveFromLoa;
                    break;
                case FixType.AddToLoa:
                    // The text depends on whether WordLoaTable is set: null selects
                    // FixTextMissingLoa. An item whose container is not an
                    // AbbreviationsResultsViewModel gets empty text.
                    if (item.ItemContainer is AbbreviationsResultsViewModel viewModel)
                    {
                        fixText = viewModel.AbbreviationManager.WordLoaTable != null ? Resources.FixTextAddToLoa : Resources.FixTextMissingLoa;
                    }
                    break;
                case FixType.ReplaceInconsistentAbbreviatedForm:
                    fixText = Resources.FixTextReplaceInconsistentAbbreviatedForm;
                    break;
                case FixType.ReplaceInconsistentExpandedForm:
                    fixText = Resources.FixTextReplaceInconsistentExpandedForm;
                    break;
                case FixType.InsertComma:
                    fixText = Resources.FixTextInsertComma;
                    break;
                case FixType.FixTermInstanceCapitalization:
                    fixText = Resources.FixTextTermInstanceCapitalization;
                    break;
                case FixType.FixTableAbbreviations:
                    fixText = Resources.FixTextTableIssue;
                    break;
                case FixType.FixCitationCapitalization:
                    fixText = Resources.FixTextCitationCapitalization;
                    break;
                case FixType.FixPhraseCapitalization:
                    fixText = Resources.FixTextPhraseCapitalization;
                    break;
                case FixType.FixIncorrectSpacing:
                    fixText = Resources.FixTextSpacing;
                    break;
                case FixType.FixInconsistentHyphen:
                    // The text is empty when the item reports no fixable inconsistent hyphen.
                    fixText = item.HasFixableInconsistentHyphen ? Resources.FixTextInconsistentHyphenation : "";
                    break;
            }
            return fixText;
        }
    }
}
