/*
 * Holds string constants for API setting values, and maps a dictionary setting from the analysis
 * API onto the term-edit view model used in settings. The mapper copies the id and the resource
 * name as the displayed text. It derives the ignored flag from the resource type.
 */
using System.Linq;
using Symenex.DocumentAnalysis.AnalysisClient.Data.Settings;
using Symenex.DocumentAnalysis.AddIn.UI.ViewModels.Settings;

namespace Symenex.DocumentAnalysis.AddIn.UI.Mappers
{
    public class ApiConstants
    {
        public const string DictionarySettingResourceTypeIgnore = "Remove";
        public const string DictionarySettingResourceTypeRecognize = "Add";

        public const string DefinedTermSettingFormats = "Formats";
        public const string DefinedTermSettingFormatsBold = "Bold";
        public const string DefinedTermSettingFormatsItalic = "Italic";
        public const string DefinedTermSettingFormatsUnderline = "Underline";
        public const string DefinedTermSettingFormatsUnderlined = "Underlined";
        public const string DefinedTermSettingCapitalization = "Capitalization";
        public const string DefinedTermSettingQuotes = "Quotes";
        public const string DefinedTermSettingBrackets = "Brackets";
        public const string DefinedTermSettingPrecedingText = "PrecedingText";
        public const string DefinedTermSettingFollowingText = "FollowingText";
    }

    /// <summary>
    /// Instances come from the base Mapper, which creates the view model and then calls this
    /// in-place Map.
    /// </summary>
    public class ApiDictionarySettingToTermEditViewModelMapper : Mapper<DictionarySetting, SettingsTermEditViewModel>
    {
        public override void Map(DictionarySetting from, ref SettingsTermEditViewModel to)
        {
            to.Id = from.Id;
            to.Text = from.ResourceName;
            // The comparison is ordinal and case-sensitive: only "Remove" gives true; "Add", any
            // other value or null gives false.
            to.IsIgnored = from.ResourceType == ApiConstants.DictionarySettingResourceTypeIgnore;
        }
    }
}
