/*
 * Builds a tree of trigger phrases on first use and uses it to mark categories on seed tokens.
 * Several dictionaries are merged into the tree, each under its own category set. The Triggers
 * getter builds the tree under a static lock, and also waits on a named system mutex when one
 * already exists. ResetTextTriggers clears the cached tree so the next read rebuilds it. Localized
 * dictionaries are merged under cache names that end in AnalysisLanguage, and ProcessTokens hands
 * the tree to the token helper.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using Symenex.DocumentAnalysis.Core.Common;
using Symenex.DocumentAnalysis.Core.Common.Plus;
using Symenex.DocumentAnalysis.Core.Helpers;
using ECategory = Symenex.NaturalLanguageProcessor.TokenCategory;

namespace Symenex.DocumentAnalysis.Core
{
    using static Symenex.NaturalLanguageProcessor.MicroDictionaries;
    class CategoryMarker
    {
        /// <summary>
        /// Cached trigger tree. Null means it is not built yet, and the next Triggers read builds
        /// it.
        /// </summary>
        private TextTreeNode _triggers;

        /// <summary>
        /// Static, so trigger building is serialized across every CategoryMarker instance, even
        /// though each instance caches its own tree.
        /// </summary>
        private static readonly object LockingObject = new object();

        public TextTreeNode Triggers
        {
            get
            {
                Mutex mutex;
                // Only opens a mutex that already exists and never creates one. When none exists,
                // mutex stays null and only the lock guards the build.
                Mutex.TryOpenExisting("CC Integration Test", out mutex);
                try
                {
                    // WaitOne throws AbandonedMutexException when the previous owner exited
                    // without releasing, but the caller still gains ownership, so the build
                    // carries on and the finally block releases it.
                    if (mutex != null)
                        try { mutex.WaitOne();}
                        catch (AbandonedMutexException) { }
                    lock (LockingObject)
                    {
                        // Checked inside the lock so that concurrent first reads build the tree
                        // once. The early return still runs the finally block.
                        if (_triggers != null)
                            return _triggers;

                        _triggers = new TextTreeNode();
                        // Each lowercase-title entry is merged one at a time with the
                        // TitleAllowedLowercase category.
                        foreach (var trigger in Shared.TitleLowercase)
                            MatcherBase.MergeTriggers(_triggers, trigger, new HashSet<string> { "TitleAllowedLowercase" }, false, false, true, true, true, false);

                        // ReSharper disable once StringLiteralTypo
                        var nzCourtCategories = new HashSet<string> { ECategory.NzCourtAbbreviation};

                        MatcherBase.MergeTriggers(MatcherBase.GetCacheVersion(), "NzCourtNames", _triggers, Shared.NzCourtNames, nzCourtCategories);


                        var categories1 = new HashSet<string> { ECategory.TermUndefinedHasToBe };
                        MatcherBase.MergeTriggers(MatcherBase.GetCacheVersion(), "TermsUndefinedHaveToBe", _triggers, Shared.TermsUndefinedHaveToBe, categories1);

                        var categories3 = new HashSet<string> {ECategory.ReferenceExternalDocumentsConnector };
                        MatcherBase.MergeTriggers(MatcherBase.GetCacheVersion(),"ReferencesExternalDocumentsConnectors", _triggers, Shared.ReferencesExternalDocumentsConnectors, categories3);

                        var categories4 = new HashSet<string> { ECategory.WorldLocationPart };
                        var dictionary4 = Shared.GetLocalizedHashSet(LocalizedDictionaryType.WorldLocations);
                        // World locations go through the variant that processes H characters, with
                        // a cache name such as "WorldLocationsEN".
                        MatcherBase.MergeTriggersWithProcessingHCharacters(MatcherBase.GetCacheVersion(),GetLocalizedCacheName("WorldLocations"), _triggers, dictionary4, categories4, true, true, false, false, true, false);

                        var categories5 = new HashSet<string> { ECategory.BusinessTitlePart };
                        var dictionary5 = Shared.GetLocalizedHashSet(LocalizedDictionaryType.BusinessTitles);
                        MatcherBase.MergeTriggers(MatcherBase.GetCacheVersion(),GetLocalizedCacheName("BusinessTitles"), _triggers, dictionary5, categories5, true, true, true, true, true, true);

                        var categories6 = new HashSet<string> () { 
                            ECategory.TermInconsistentCapsCandidateExclusion 
                        };
                        var categories7 = new HashSet<string> {ECategory.TermInconsistentCapsPhraseExclusion };

                        // The same exclusions dictionary is merged twice, under two categories and
                        // two cache names. The second call also passes EValueToList.Split.
                        MatcherBase.MergeTriggers(MatcherBase.GetCacheVersion(),nameof(ECategory.TermInconsistentCapsCandidateExclusion), _triggers, Shared.TermDefinitionInconsistentCapsExclusions, categories6, true, true, true, true, true);
                        MatcherBase.MergeTriggers(MatcherBase.GetCacheVersion(),nameof(ECategory.TermInconsistentCapsPhraseExclusion), _triggers, Shared.TermDefinitionInconsistentCapsExclusions, categories7, true, true, true, true, true, false, EValueToList.Split);
                        return _triggers;
                    }
                }
                finally
                {
                    // Runs on both the cached and the freshly built path, releasing and disposing
                    // only a mutex that was actually opened.
                    mutex?.ReleaseMutex();
                    mutex?.Dispose();
                }
            }
            // Writes the field directly, without the lock or the mutex. Assigning null forces a
            // rebuild on the next read.
            set { _triggers = value; }
        }
        public string AnalysisLanguage { get; set; } = "EN";

        public string GetLocalizedCacheName(string baseName)
        {
            // Concatenates with no separator, e.g. "BusinessTitles" with AnalysisLanguage "EN"
            // gives "BusinessTitlesEN".
            return baseName + AnalysisLanguage;
        }

        protected virtual SortedSet<string> EffectiveLocalization
        {
            get
            {
                // "ES" yields {"EN", "ES"}, while any other code yields a single-entry set, e.g.
                // "FR" gives {"FR"}.
                var result = AnalysisLanguage;
                if (result == "ES")
                    return new SortedSet<string> {"EN", "ES"};
                return new SortedSet<string> { AnalysisLanguage };
          }
        }

        public void ProcessTokens(Dictionary<string, List<ISequentialTokenPlus>> seedDataSortByText, ref int categoryId)
        {
            // A fresh empty list is made on each call. categoryId is passed by ref so the caller
            // sees the counter as the helper leaves it.
            List<ISequentialTokenPlus> tokens = new List<ISequentialTokenPlus>();
            TokenSequenceMatcherHelper.PopulateTokensToProcess(seedDataSortByText, Triggers, tokens, false, ref categoryId);
        }

        public void ResetTextTriggers()
        {
            // Goes through the setter, so the next Triggers read rebuilds the tree from the
            // dictionaries.
            Triggers = null;
        }
    }
}
