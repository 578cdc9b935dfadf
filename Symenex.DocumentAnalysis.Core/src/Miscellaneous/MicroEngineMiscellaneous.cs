/*
 * Finds miscellaneous terms among the main document's tokens and registers them as the
 * Miscellaneous result group. DetectMiscellaneousMatcher gives its base class a static lock, a
 * trigger tree built from the localized miscellaneous-terms set, and the group identifier and
 * categories. MicroEngineMiscellaneous requests a matcher from a static store by analysis language
 * and runs it over the document's seeds. It stores the results on doc.Matches.Miscellaneous and
 * registers them with the response. Only the document with Id 0 is processed, and a missing seed
 * dictionary yields an error message instead of results.
 */
using System;
using System.Collections.Generic;
using Symenex.NaturalLanguageProcessor;

using Symenex.DocumentAnalysis.Core.Common;
using Symenex.DocumentAnalysis.Core.Common.Plus;

namespace Symenex.DocumentAnalysis.Core.Miscellaneous
{
    using static Symenex.NaturalLanguageProcessor.MicroDictionaries;
    internal class DetectMiscellaneousMatcher : MatcherBase
    {
        /// <summary>
        /// One static object shared by every instance and handed to the base class through
        /// LockingObject.
        /// </summary>
        private static readonly object Lock = new object();
        /// <summary>
        /// Read once, when the type is first used, from the Miscellaneous entry of the group table.
        /// </summary>
        private static readonly string GrpName = MicroEngineGroupNames.GroupsByGroup[EGroupName.Miscellaneous].GroupNameId;

        private TextTreeNode _textTriggers;
        private static readonly HashSet<string> MatchCategories = new HashSet<string> { TokenCategory.Miscellaneous };
        protected override object LockingObject
        {
            get
            {
                return Lock;
            }
        }

        protected override TextTreeNode TextTriggers
        {
            get { return _textTriggers; }
            set { _textTriggers = value; }
        }

        protected override void BuildTriggers()
        {
            var categoryNamesHashSet = new HashSet<string> { "MiscellaneousPart" };
            var sourceHashSet = Shared.GetLocalizedHashSet(LocalizedDictionaryType.MiscellaneousTerms, null, true);
            // Merges the whole localized term set into the TextTriggers tree under a cache name
            // built from "MiscellaneousTerms" and the current CacheVersion, and tags each trigger
            // with the MiscellaneousPart category.
            MergeTriggers(CacheVersion, GetLocalizedCacheName("MiscellaneousTerms"), TextTriggers, sourceHashSet, categoryNamesHashSet, true, true, true, true, true, false);
        }

        protected override string GroupNameId
        {
            get { return GrpName; }
        }
        protected override string GroupCategory
        {
            get { return TokenCategory.MiscellaneousPart; }
        }
        protected override HashSet<string> MatcherCategories
        {
            get { return MatchCategories; }
        }
    }

    public class MicroEngineMiscellaneous : AEngine
    {
        /// <summary>
        /// Static, so it is shared by every engine instance for the life of the process; matchers
        /// are requested from it by analysis language.
        /// </summary>
        static readonly LocalizedObjectStore MatcherStore = new LocalizedObjectStore();
        public override EMicroEngineSeedType GetSeedType()
        {
            // The two flags are combined with a bitwise OR to declare both seed kinds this engine
            // asks for.
            return (EMicroEngineSeedType.TokenText | EMicroEngineSeedType.TokenCategoryType);
        }

        public override void Think(SoftResponse response, PreferencesPlus preferences)
        {
            foreach (var doc in response.Documents)
            {
                // Documents with any other Id are ignored.
                if (doc.Id == 0)
                {
                    var entityDictAll = doc.Seeds.GetMicroEngineSeedDictionary(doc.Id, EMicroEngineSeedType.TokenText);
                    var excludedDictAll = doc.Seeds.GetMicroEngineSeedDictionary(doc.Id, EMicroEngineSeedType.TokenText);

                    // Only the text dictionary is checked; after reporting the error, continue
                    // moves on to the next document without storing results.
                    if (entityDictAll == null)
                    {
                        response.Messages.Add(new MicroEngineMessage
                        {
                            EngineName = GetMicroEngineType(),
                            Severity = Severity.Error,
                            Message = String.Format("Document: {0} - missing seed data", doc.Name)
                        });
                        continue;
                    }

                    // Starts at zero and is passed by reference, so the matcher may advance it.
                    int categoryId = 0;

                    var relatedPartsResults = MatcherStore.GetMatcher<DetectMiscellaneousMatcher>(preferences.AnalysisLanguage).ProcessTokens(entityDictAll, excludedDictAll, ref categoryId, SpecializedTokenCategories.ExcludedFromResultsEmpty);
                    doc.Matches.Miscellaneous = relatedPartsResults;
                    // The property name comes from the lambda, so the registration stays tied to
                    // doc.Matches.Miscellaneous even if that property is renamed.
                    response.Register(relatedPartsResults, doc.Id, GetMicroEngineType(), MicroEngineGroupNames.GroupsByGroup[EGroupName.Miscellaneous].GroupNameId, Member.GetName(() => doc.Matches.Miscellaneous));
                }

            }
        }
    }
}
