/*
 * Converts a service defined-term setting, which is an Id plus a list of description and value
 * pairs, into the definition-format edit view model. Map walks the pairs once and dispatches each
 * one on its description. MapFormats turns a style name into one flag, and the three enum helpers
 * parse capitalization, quotes and brackets. The view model is filled in place through the ref
 * parameter. The pairs read here have the same shape as those written by
 * DefinitionFormatEditViewModelToApiDefinitionFormatMapper.
 */
using System.Linq;

using Symenex.DocumentAnalysis.AnalysisClient.Data.Settings;
using Symenex.DocumentAnalysis.AddIn.UI.ViewModels.Settings;

using System.Collections.ObjectModel;

using Symenex.Common;

namespace Symenex.DocumentAnalysis.AddIn.UI.Mappers
{
    /// <summary>
    /// Builds the view model from the setting list. Entries with an unknown description are
    /// ignored, and repeated Formats entries add up.
    /// </summary>
    public class ApiDefinitionFormatToDefinitionFormatEditViewModelMapper : Mapper<DefinedTermSetting, SettingsDefinitionFormatEditViewModel>
    {
        /// <summary>
        /// Pairs are applied in list order, so a repeated Capitalization, Quotes or Brackets entry
        /// overwrites the earlier one. For example, two Quotes entries leave the value of the
        /// second.
        /// </summary>
        public override void Map(DefinedTermSetting from, ref SettingsDefinitionFormatEditViewModel to)
        {
            to.Id = from.Id;

            // Clearing in case we re-use the object
            if (to.Preceding == null)
            {
                // A collection is created only when missing, so an existing instance is kept and
                // emptied below rather than replaced.
                to.Preceding = new ObservableCollection<string>();
            }

            if (to.Following == null)
            {
                to.Following = new ObservableCollection<string>();
            }

            // The text collections are cleared so that a reused object does not collect
            // duplicates. Bold, Italic, Underline, quotes and brackets are not reset, so values
            // absent from the service response keep what they had before.
            to.Preceding.Clear();
            to.Following.Clear();

            // With a null Settings list, only the Id is set and both text lists end up empty.
            if (from.Settings != null)
            {
                foreach (var setting in from.Settings)
                {
                    // A string switch matches exactly and is case-sensitive, so a description such
                    // as "formats" falls to the default case and is dropped.
                    switch (setting.Description)
                    {
                        case ApiConstants.DefinedTermSettingFormats:
                            // Each Formats entry names a single style, so a term that is both bold
                            // and italic arrives as two entries.
                            this.MapFormats(setting.Value, ref to);
                            break;
                        case ApiConstants.DefinedTermSettingCapitalization:
                            to.Capitalization = this.MapApiCapitalizationToEnumCapitalization(setting.Value);
                            break;
                        case ApiConstants.DefinedTermSettingQuotes:
                            to.Quotes = this.MapApiQuotesToEnumQuotes(setting.Value);
                            break;
                        case ApiConstants.DefinedTermSettingBrackets:
                            to.Brackets = this.MapApiBracketsToEnumBrackets(setting.Value);
                            break;
                        case ApiConstants.DefinedTermSettingPrecedingText:
                            // Texts are appended in list order, and duplicate values are kept.
                            to.Preceding.Add(setting.Value);
                            break;
                        case ApiConstants.DefinedTermSettingFollowingText:
                            to.Following.Add(setting.Value);
                            break;
                        default:
                            break;
                    }
                }
            }
        }

        /// <summary>
        /// Sets at most one flag per call and only ever sets it to true. A style name it does not
        /// know changes nothing.
        /// </summary>
        private void MapFormats(string formats, ref SettingsDefinitionFormatEditViewModel to)
        {
            switch (formats)
            {
                case ApiConstants.DefinedTermSettingFormatsBold:
                    to.Bold = true;
                    break;
                case ApiConstants.DefinedTermSettingFormatsItalic:
                    to.Italic = true;
                    break;
                case ApiConstants.DefinedTermSettingFormatsUnderline:
                // Both spellings are accepted when reading service values.
                case ApiConstants.DefinedTermSettingFormatsUnderlined:
                    to.Underline = true;
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Finds the enum member that matches the service string through EnumHelper. The reverse
        /// mapper writes these values with StringValue().
        /// </summary>
        private DefinitionFormatCapitalization MapApiCapitalizationToEnumCapitalization(string apiCapitalization)
        {
           return EnumHelper.GetEnumByStringValue<DefinitionFormatCapitalization>(apiCapitalization);
        }

        private DefinitionFormatQuotes MapApiQuotesToEnumQuotes(string apiQuotes)
        {
            return EnumHelper.GetEnumByStringValue<DefinitionFormatQuotes>(apiQuotes);
        }

        private DefinitionFormatBrackets MapApiBracketsToEnumBrackets(string apiBrackets)
        {
            return EnumHelper.GetEnumByStringValue<DefinitionFormatBrackets>(apiBrackets);
        }
    }
}
