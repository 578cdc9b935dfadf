/*
 * Finds typed table-of-contents matches for the document whose Id is 0 and appends them to that
 * document's TocTyped list. It reads the token-text seed dictionary and gets a TypedTocMatcher for
 * the analysis language from a static store. It runs the matcher over the tokens and registers the
 * result with the response under the OtherData group. If the seed dictionary is missing, it
 * records a fatal message and skips the document.
 */
namespace Symenex.DocumentAnalysis.Core.TypedToc
{
    using System.Collections.Generic;

    using Symenex.NaturalLanguageProcessor;
    using Core.Common;
    using Core.Common.Plus;

    public class MicroEngineTypedToc : AEngine
    {
        /// <summary>
        /// Static, so every instance of this engine uses the same store; the matcher is looked up
        /// by the analysis language on each call.
        /// </summary>
        static readonly LocalizedObjectStore MatcherStore = new LocalizedObjectStore();


        public override EMicroEngineSeedType GetSeedType()
        {
            // The two seed flags are combined with bitwise OR into one value.
            return (EMicroEngineSeedType.TokenText | EMicroEngineSeedType.TokenCategoryType);
        }

        public override void Think(SoftResponse response, PreferencesPlus preferences)
        {
            foreach (var document in response.Documents)
            {
                // Only document Id 0 is matched, which is the id the warm-up run gives its single
                // document.
                if (document.Id != 0)
                    continue;

                var toc = document.Seeds.GetMicroEngineSeedDictionary(document.Id, EMicroEngineSeedType.TokenText);
                var toc2 = document.Seeds.GetMicroEngineSeedDictionary(document.Id, EMicroEngineSeedType.TokenText);

                // Without a seed dictionary there is nothing to match. A fatal message naming the
                // document is recorded, and the loop moves on instead of throwing.
                if (toc == null)
                {
                    response.Messages.Add(new MicroEngineMessage
                    {
                        EngineName = GetMicroEngineType(),
                        Severity = Severity.Fatal,
                        Message = $"Document: {document.Name} - missing seed data"
                    });
                    continue;
                }

                var matchesEngine = MatcherStore.GetMatcher<TypedTocMatcher>(preferences.AnalysisLanguage);
                // The document's match set is assigned before ProcessTokens so the matcher is tied
                // to this document's matches.
                matchesEngine.DocumentMatchSet = document.Matches;

                int typedTocMatchCount = 0;
                // The count starts at 0 and is passed by ref for the matcher to update.
                List<TokenResult> typedTocMatches = matchesEngine.ProcessTokens(toc, toc2, ref typedTocMatchCount, SpecializedTokenCategories.ExcludedFromResultsEmpty);

                if (typedTocMatches != null)
                {
                    // check for null list, in case matches were added by another MicroEngine...
                    if (document.Matches.TocTyped != null)
                    {
                        // Appending keeps any TocTyped entries that are already present rather
                        // than replacing them.
                        document.Matches.TocTyped.AddRange(typedTocMatches);
                    }
                    else
                    {
                        document.Matches.TocTyped = typedTocMatches;
                    }
                }

                // This runs whether or not typedTocMatches is null. The result is keyed by
                // document id and engine type, under the OtherData group id.
                response.Register(typedTocMatches, document.Id, GetMicroEngineType(), MicroEngineGroupNames.GroupsByGroup[EGroupName.OtherData].GroupNameId, Member.GetName<List<TokenResult>>(() => document.Matches.TocTyped));
            }
        }
    }
}
