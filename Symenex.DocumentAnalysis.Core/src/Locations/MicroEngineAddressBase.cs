/*
 * Abstract engine that runs an address matcher over the seed data of document 0 and files the
 * results as locations. A subclass supplies the matcher through GetMatcher and decides how results
 * are registered through Register. ProcessResponse drives both: it reads the token-text and
 * token-category seed dictionaries, passes them to the matcher, then calls Register before
 * appending the results to the document's Locations list.
 */
namespace Symenex.DocumentAnalysis.Core.Locations
{
    using System.Collections.Generic;

    using Symenex.DocumentAnalysis.Core.Common;
    using Symenex.DocumentAnalysis.Core.Common.Plus;
    using Symenex.DocumentAnalysis.Core.Properties;
    using Symenex.NaturalLanguageProcessor;

    /// <summary>
    ///     The micro engine address base.
    /// </summary>
    public abstract class MicroEngineAddressBase : AEngine
    {
        /// <summary>
        ///     Gets the matcher.
        /// </summary>
        protected abstract AddressMatcherBase GetMatcher();

        #region Protected Methods

        /// <summary>
        ///     Gets the group name.
        /// </summary>
        protected abstract EGroupName GroupName { get; }

        /// <summary>
        /// The get seed type.
        /// </summary>
        /// <returns>
        /// The <see cref="EMicroEngineSeedType"/>.
        /// </returns>
        public override EMicroEngineSeedType GetSeedType()
        {
            // Both seed kinds are requested with a bitwise OR because ProcessResponse reads a
            // TokenText and a TokenCategoryType dictionary.
            return (EMicroEngineSeedType.TokenText | EMicroEngineSeedType.TokenCategoryType);
        }

        #endregion
        #region Public Methods

        /// <summary>
        /// The process response.
        /// </summary>
        /// <param name="response">
        /// The response.
        /// </param>
        /// <param name="preferences">
        /// The preferences.
        /// </param>
        public void ProcessResponse(SoftResponse response, PreferencesPlus preferences)
        {
            foreach (MicroEngineDocument<SequentialTokenPlus> document in response.Documents)
            {
                // Documents whose Id is not 0 are skipped without any message.
                if (document.Id == 0)
                {
                    Dictionary<string, List<ISequentialTokenPlus>> setOfTokens = document.Seeds.GetMicroEngineSeedDictionary(document.Id, EMicroEngineSeedType.TokenText);
                    Dictionary<string, List<ISequentialTokenPlus>> setOfTokensSeed = document.Seeds.GetMicroEngineSeedDictionary(document.Id, EMicroEngineSeedType.TokenCategoryType);
                    // Only the text seed is checked; a null category seed is passed to the matcher
                    // as it is.
                    if (setOfTokens == null)
                    {
                        response.Messages.Add(
                            new MicroEngineMessage
                                {
                                    EngineName = this.GetMicroEngineType(),
                                    Severity = Severity.Warning,
                                    Message = string.Format(
                                        Resources.DocumentMissingSeedDataMessage,
                                        document.Name)
                                });
                        // After the warning, the loop moves to the next document and leaves its
                        // Matches untouched.
                        continue;
                    }

                    AddressMatcherBase matcher = this.GetMatcher();
                    // The index starts at 0 and is passed by reference; its value after the call
                    // is not read here.
                    var index = 0;
                    List<TokenResult> mergedResults = matcher.ProcessTokens(
                        setOfTokens,
                        setOfTokensSeed,
                        ref index,
                        SpecializedTokenCategories.ExcludedFromResultsEmpty);
                    // A null result list means nothing is registered and Locations is left as it
                    // was.
                    if (mergedResults != null)
                    {
                        this.Register(response, document, mergedResults);
                        // Locations can already hold results added earlier, for example by the US
                        // address engine, so results are appended rather than replacing the list.
                        if (document.Matches.Locations != null)
                        {
                            document.Matches.Locations.AddRange(mergedResults);
                        }
                        else
                        {
                            // A new list is made so that later additions to Locations do not
                            // change the mergedResults list already handed to Register.
                            document.Matches.Locations = new List<TokenResult>(mergedResults);
                        }
                    }
                }
            }
        }
        #endregion

        /// <summary>
        ///     Registe tokens results of multiple entities
        /// </summary>
        /// <param name="response"></param>
        /// <param name="document"></param>
        /// <param name="tokenResults"></param>
        public abstract void Register(SoftResponse response, MicroEngineDocument<SequentialTokenPlus> document, List<TokenResult> tokenResults);
    }
}
