/*
 * Runs a legislation pattern matcher over a response's documents and records what it finds. For
 * each document, ProcessResponse reads two seed dictionaries: token texts and token category
 * types. It passes both to the matcher from GetMatcher, then rebuilds the category seeds from the
 * document tokens. When results exist and registration is requested, they are merged under the
 * generic legislation authority type and handed to the subclass's Register.
 */
using System.Collections.Generic;
using Symenex.DocumentAnalysis.Core.Common;
using Symenex.DocumentAnalysis.Core.Common.Plus;
using Symenex.DocumentAnalysis.Core.Properties;
using Symenex.NaturalLanguageProcessor;

namespace Symenex.DocumentAnalysis.Core.Legislations
{
    public abstract class MicroEngineDetectLegislationsBase : MicroEngineDetectAuthoritiesBase
    {
        protected abstract PatternMatcherBase GetMatcher();

        protected abstract EGroupName GroupName { get; }

        public abstract void Register(SoftResponse response, MicroEngineDocument<SequentialTokenPlus> document, List<TokenResult> tokenResults);


        /// <summary>
        /// The two flags combined name the seed types that ProcessResponse reads.
        /// </summary>
        public override EMicroEngineSeedType GetSeedType()
        {
            return (EMicroEngineSeedType.TokenText | EMicroEngineSeedType.TokenCategoryType);
        }

        /// <summary>
        /// With registerResults false, the matcher still runs and the category seeds are still
        /// rebuilt, but merging and Register are skipped.
        /// </summary>
        protected void ProcessResponse(SoftResponse response, PreferencesPlus preferences, bool registerResults = true)
        {
            foreach (MicroEngineDocument<SequentialTokenPlus> document in response.Documents)
            {
                if (document.Id != 0)
                {
                    // Only the document with Id 0 is processed
                    continue;
                }

                // Both dictionaries are looked up by the document's Id, one for token text and one
                // for token category type.
                var seedsUsLegislation = document.Seeds.GetMicroEngineSeedDictionary(document.Id, EMicroEngineSeedType.TokenText);
                var seedsMixedNumber = document.Seeds.GetMicroEngineSeedDictionary(document.Id, EMicroEngineSeedType.TokenCategoryType);
                if (seedsUsLegislation == null || seedsMixedNumber == null)
                {
                    // At least one of the required seed dictionaries was not found
                    response.Messages.Add(new MicroEngineMessage
                    {
                        EngineName = this.GetMicroEngineType(),
                        Severity = Severity.Warning,
                        Message = string.Format(Resources.DocumentMissingSeedDataMessage, document.Name)
                    });

                    continue;
                }

                // A matcher is requested once per processed document.
                var matcher = GetMatcher();
                // bestMatchPatternIndex starts at 0 and is passed by ref. Its value is not read
                // afterwards in this method.
                int bestMatchPatternIndex = 0;
                var tokenResults = matcher.ProcessTokens(seedsUsLegislation, seedsMixedNumber, ref bestMatchPatternIndex, SpecializedTokenCategories.ExcludedFromResultsEmpty);
                // The categories the matcher added are indexed again, so the extended engine that runs next finds them.
                document.Seeds.AddDocumentsSeed(document.Tokens, EMicroEngineSeedType.TokenCategoryType);

                // A null result skips merging and registration. The seeds have already been
                // rebuilt above.
                if (!registerResults || tokenResults == null)
                {
                    continue;
                }

                // Merging runs before Register, and Register receives the same list.
                MergeTaCodeResults(tokenResults, EAuthorityType.GenericLegislation, document);
                Register(response, document, tokenResults);
            }
        }
    }
}
