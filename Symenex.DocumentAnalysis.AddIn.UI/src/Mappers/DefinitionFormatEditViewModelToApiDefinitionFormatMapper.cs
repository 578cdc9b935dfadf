/*
 * Flattens the definition-format view model back into the service shape: an Id and a list of
 * description and value pairs. Map always starts a new Settings list and then appends entries in a
 * fixed order. The order is style flags through MapFormats, then brackets, quotes and
 * capitalization, then every preceding text and then every following text.
 * ApiDefinitionFormatToDefinitionFormatEditViewModelMapper reads this list back into a view model.
 */
namespace Symenex.DocumentAnalysis.AddIn.UI.Mappers
{
    using System.Collections.Generic;
    using System.Linq;

    using Symenex.DocumentAnalysis.AddIn.UI.ViewModels.Settings;
    using Symenex.DocumentAnalysis.AnalysisClient.Data.Settings;

    using Symenex.Common;

    /// <summary>
    /// Flattens the format view model into a list of description and value pairs. Bold, Italic and
    /// Underline become separate Formats entries, and each preceding or following text becomes its
    /// own entry.
    /// </summary>
    public class DefinitionFormatEditViewModelToApiDefinitionFormatMapper : Mapper<SettingsDefinitionFormatEditViewModel, DefinedTermSetting>
    {
        public override void Map(SettingsDefinitionFormatEditViewModel from, ref DefinedTermSetting to)
        {
            to.Id = from.Id;
            // A new list replaces any earlier one, so mapping into the same object twice does not
            // pile up entries.
            to.Settings = new List<DefinedTermSettingValue>();

            // Style entries come first. For example, Bold and Underline set gives two Formats
            // entries, Bold and then Underline.
            this.MapFormats(from, ref to);

            // Brackets and quotes are sent only when they are set. Capitalization is always sent.
            if (from.Brackets != DefinitionFormatBrackets.DefaultNotUsed)
            {
                // DefaultNotUsed is left out rather than sent, so the reverse mapper leaves its
                // Brackets value unchanged for this setting.
                to.Settings.Add(new DefinedTermSettingValue
                                    {
                                        Description = ApiConstants.DefinedTermSettingBrackets,
                                        Value = from.Brackets.StringValue()
                                    });
            }

            if (from.Quotes != DefinitionFormatQuotes.DefaultNotUsed)
            {
                to.Settings.Add(new DefinedTermSettingValue
                {
                    Description = ApiConstants.DefinedTermSettingQuotes,
                    Value = from.Quotes.StringValue()
                });
            }

            to.Settings.Add(new DefinedTermSettingValue
                                {
                                    Description = ApiConstants.DefinedTermSettingCapitalization,
                                    Value = from.Capitalization.StringValue()
                                });

            // Preceding and Following must not be null here, because a null collection throws.
            foreach (var preceding in from.Preceding)
            {
                // Each text becomes its own entry in collection order. For example, Preceding of
                // "means" and "shall mean" gives two PrecedingText entries, and the reverse mapper
                // adds them back in that order.
                to.Settings.Add(new DefinedTermSettingValue
                {
                    Description = ApiConstants.DefinedTermSettingPrecedingText,
                    Value = preceding
                });
            }

            foreach (var following in from.Following)
            {
                to.Settings.Add(new DefinedTermSettingValue
                {
                    Description = ApiConstants.DefinedTermSettingFollowingText,
                    Value = following
                });
            }

        }

        /// <summary>
        /// The three flags are checked on their own. All three set gives three Formats entries, and
        /// none set adds nothing.
        /// </summary>
        private void MapFormats(SettingsDefinitionFormatEditViewModel from, ref DefinedTermSetting to)
        {
            if (from.Bold)
            {
                to.Settings.Add(new DefinedTermSettingValue
                                    {
                                        Description = ApiConstants.DefinedTermSettingFormats,
                                        Value = ApiConstants.DefinedTermSettingFormatsBold
                });
            }

            if (from.Italic)
            {
                to.Settings.Add(new DefinedTermSettingValue
                {
                    Description = ApiConstants.DefinedTermSettingFormats,
                    Value = ApiConstants.DefinedTermSettingFormatsItalic
                });
            }

            // Always sent as "Underline". The reverse mapper also accepts "Underlined".
            if (from.Underline)
            {
                to.Settings.Add(new DefinedTermSettingValue
                {
                    Description = ApiConstants.DefinedTermSettingFormats,
                    Value = ApiConstants.DefinedTermSettingFormatsUnderline
                });
            }
        }
    }
}
