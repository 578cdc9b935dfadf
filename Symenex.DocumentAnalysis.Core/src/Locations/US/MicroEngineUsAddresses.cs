/*
 * Finds US addresses in document 0 with a new UsAddressesMatcher built for each document and fed
 * the token-text and token-category seed dictionaries. The results become the document's
 * AddressesUs and are registered under the Addresses group. They are also added to the Locations
 * list that other location engines share.
 */
namespace Symenex.DocumentAnalysis.Core.Locations.US
{
    using System.Collections.Generic;

    using Symenex.DocumentAnalysis.Core.Common;
    using Symenex.DocumentAnalysis.Core.Common.Plus;
    using Symenex.DocumentAnalysis.Core.Locations;
    using Symenex.DocumentAnalysis.Core.Properties;
    using Symenex.NaturalLanguageProcessor;

    /// <summary>
    ///     The micro engine locations.
    /// </summary>
    public class MicroEngineUsAddresses : AEngine
    {
        #region Public Methods

        /// <summary>
        /// The get seed type.
        /// </summary>
        /// <returns>
        /// The <see cref="EMicroEngineSeedType"/>.
        /// </returns>
        public override EMicroEngineSeedType GetSeedType()
        {
            return (EMicroEngineSeedType.TokenText | EMicroEngineSeedType.TokenCategoryType);
        }

        /// <summary>
        /// The think.
        /// </summary>
        /// <param name="response">
        /// The response.
        /// </param>
        /// <param name="preferences">
        /// The preferences.
        /// </param>
        public override void Think(SoftResponse response, PreferencesPlus preferences)
        {
            foreach (var document in response.Documents)
            {
                // Only the document whose Id is 0 is processed; all others are skipped silently.
                if (document.Id == 0)
                {
                    var setOfTokens = document.Seeds.GetMicroEngineSeedDictionary(document.Id, EMicroEngineSeedType.TokenText);
                    var setOfTokensSeed = document.Seeds.GetMicroEngineSeedDictionary(document.Id, EMicroEngineSeedType.TokenCategoryType);

                    // Only the text seed is checked: a missing text seed yields a warning and
                    // skips the document, while a null category seed goes to the matcher as it is.
                    if (setOfTokens == null)
                    {
                        response.Messages.Add(
                            new MicroEngineMessage
                                {
                                    EngineName = this.GetMicroEngineType(),
                                    Severity = Severity.Warning,
                                    Message = $"Document: {document.Name} - missing seed data"
                                });
                        continue;
                    }

                    var index = 0;
                    var matcher = new UsAddressesMatcher();
                    var mergedResults = matcher.ProcessTokens(setOfTokens, setOfTokensSeed, ref index, SpecializedTokenCategories.ExcludedFromResultsEmpty);
                    // AddressesUs is overwritten, while Locations below is appended to, so
                    // Locations can hold results from several engines.
                    document.Matches.AddressesUs = mergedResults;
                    response.Register(
                        mergedResults,
                        document.Id,
                        this.GetMicroEngineType(),
                        MicroEngineGroupNames.GroupsByGroup[EGroupName.Addresses].GroupNameId,
                        Member.GetName(() => document.Matches.AddressesUs));
                    if (document.Matches.Locations != null)
                    {
                        document.Matches.Locations.AddRange(mergedResults);
                    }
                    else
                    {
                        // Copying into a new list keeps AddressesUs and Locations as separate
                        // lists, so later additions to Locations do not change AddressesUs or the
                        // registered results.
                        document.Matches.Locations = new List<TokenResult>(mergedResults);
                    }
                }
            }
        }

        #endregion
    }
}
