using System.Collections.Generic;
using Symenex.DocumentAnalysis.Core.Common;
using Symenex.DocumentAnalysis.Core.Common.Plus;
using Symenex.NaturalLanguageProcessor;
using Symenex.DocumentAnalysis.Core.References.Raw.Cache;
using System;
using Symenex.Common;

namespace Symenex.DocumentAnalysis.Core.References.Raw
{
    /// <summary>
    /// Class for producing a reference instance manager
    /// </summary>
	class ReferencesMatcher
	{
        /// <summary>
        /// Gets ordered list of ordered token groups from the input token results.
        /// </summary>
        /// <returns>The tokens from results.</returns>
        /// <param name="tokenResults">Token results.</param>
		public static List<List<ISequentialTokenPlus> > GetTokensFromResults(List<TokenResult> tokenResults)
		{
			List<List<ISequentialTokenPlus>> tokensListOuter = new List<List<ISequentialTokenPlus>>();

			// A null or empty input gives an empty list, never null.
			if(tokenResults != null && tokenResults.Count > 0)
			{
				for (int outerIndex = 0; outerIndex < tokenResults.Count; outerIndex++) 
				{
					TokenResult result = tokenResults[outerIndex]; 
					
					if(result != null && result.Tokens != null && result.Tokens.Count > 0)
					{
						// Keeps only tokens that are ISequentialTokenPlus.
						List<ISequentialTokenPlus> tokensList = TokenResult.GetMatchingTypes<ISequentialTokenPlus, ISequentialToken>(result.Tokens);
									
						// A result is dropped whole if any of its tokens failed the type match, so
						// every kept group is complete.
						if(tokensList != null && tokensList.Count == result.Tokens.Count)
						{
							tokensListOuter.Add(tokensList);
						}

					}
				}
			}

			return tokensListOuter;
		}

        /// <summary>
        /// Gets the ordered reference clusters.
        /// </summary>
        /// <returns>The reference clusters.</returns>
        /// <param name="sortedTokensByText">Sorted tokens by text.</param>
        /// <param name="sortedTokensByCategory">Sorted tokens by category.</param>
        /// <param name="numberingInstances">Numbering instances.</param>
        public static List<List<ISequentialTokenPlus>> GetReferenceClusters(Dictionary<string, List<ISequentialTokenPlus>> sortedTokensByText, Dictionary<string, List<ISequentialTokenPlus>> sortedTokensByCategory, List<TokenResult> numberingInstances)
        {
            int counter = 0;
            ReferenceClusterMatcher referenceClusterMatcher = new ReferenceClusterMatcher();
            // The counter is local and discarded, so each call starts from zero.
            return GetTokensFromResults(referenceClusterMatcher.ProcessTokens(numberingInstances, sortedTokensByText, sortedTokensByCategory, ref counter));
		}
		
        /// <summary>
        /// Gets the ordered definition references.
        /// </summary>
        /// <returns>The definition references.</returns>
        /// <param name="sortedTokensByText">Sorted tokens by text.</param>
        /// <param name="sortedTokensByCategory">Sorted tokens by category.</param>
        /// <param name="numberingInstances">Numbering instances.</param>
        /// <param name="preferences">Preferences.</param>
        public static List<List<ISequentialTokenPlus>> GetDefinitionReferences(Dictionary<string, List<ISequentialTokenPlus>> sortedTokensByText, Dictionary<string, List<ISequentialTokenPlus>> sortedTokensByCategory, List<TokenResult> numberingInstances, PreferencesPlus preferences)
		{
			int counter = 0;
			ReferenceDefinitionMatcher rdm = new ReferenceDefinitionMatcher(preferences);
            return GetTokensFromResults(rdm.ProcessTokens(numberingInstances, sortedTokensByText, sortedTokensByCategory, ref counter));
		}

        /// <summary>
        /// Gets the ordered reference clauses.
        /// </summary>
        /// <returns>The reference clauses.</returns>
        /// <param name="sortedTokensByText">Sorted tokens by text.</param>
        /// <param name="sortedTokensByCategory">Sorted tokens by category.</param>
        /// <param name="numberingInstances">Numbering instances.</param>
        public static List<List<ISequentialTokenPlus> > GetReferenceClauses(Dictionary<string, List<ISequentialTokenPlus>> sortedTokensByText, Dictionary<string, List<ISequentialTokenPlus>> sortedTokensByCategory, List<TokenResult> numberingInstances)
		{
			int counter = 0;
			ReferenceClauseMatcher rcm = new ReferenceClauseMatcher();
            return GetTokensFromResults(rcm.ProcessTokens(numberingInstances, sortedTokensByText, sortedTokensByCategory, ref counter));
		}
		
        /// <summary>
        /// Gets the ordered broken references.
        /// </summary>
        /// <returns>The broken references.</returns>
        /// <param name="sortedTokensByText">Sorted tokens by text.</param>
        /// <param name="sortedTokensByCategory">Sorted tokens by category.</param>
		public static List<List<ISequentialTokenPlus> > GetBrokenReferences(Dictionary<string, List<ISequentialTokenPlus>> sortedTokensByText, Dictionary<string, List<ISequentialTokenPlus>> sortedTokensByCategory)
		{
			int counter = 0;
			ReferenceBrokenMatcher referenceBrokenMatcher = new ReferenceBrokenMatcher();
            // Broken references need no numbering instances, so null is passed for the last
            // argument.
            List<TokenResult> referenceBrokenMatcherResults = referenceBrokenMatcher.ProcessTokens(sortedTokensByText, sortedTokensByCategory, ref counter, null);
			return GetTokensFromResults(referenceBrokenMatcherResults);
		}
		
        /// <summary>
        /// Processes the input tokens and returns the resultant typed results.
        /// </summary>
        /// <returns>The tokens.</returns>
        /// <param name="engine">Engine.</param>
        /// <param name="document">Document.</param>
        /// <param name="requestSource">Request source.</param>
        /// <param name="preferences">Preferences.</param>
        /// <param name="sortedTokensByText">Sorted tokens by text.</param>
        /// <param name="sortedTokensByCategory">Sorted tokens by category.</param>
        /// <param name="enforcedCategories">Enforced categories.</param>
        /// <param name="referenceInputs">Reference inputs.</param>
        public static ReferenceTypedResults ProcessTokens(AEngine engine, MicroEngineDocument<SequentialTokenPlus> document, RequestSource requestSource, PreferencesPlus preferences, Dictionary<string, List<ISequentialTokenPlus>> sortedTokensByText, Dictionary<string, List<ISequentialTokenPlus>> sortedTokensByCategory, HashSet<string> enforcedCategories, MicroEngineReferenceInputs referenceInputs)
		{
            // With no inputs nothing is processed and null is returned.
            if (referenceInputs != null)
            {
                ReferenceInputs InferenceInputs = new ReferenceInputs();

                // Clusters must be matched before term definitions are merged in, so they see
                // numbering instances only.
                InferenceInputs.ReferenceClusters = GetReferenceClusters(sortedTokensByText, sortedTokensByCategory, referenceInputs.NumberingInstances);
                // From here the numbering instances also hold term definitions; the list is
                // changed in place.
                referenceInputs.NumberingInstances.AddRange(referenceInputs.TermDefinitions);
                // Sorting by position after the merge keeps items in document order for the
                // matchers below.
                referenceInputs.NumberingInstances.Sort(Comparisons.GetCompareTokenResultPositionAsc());
                InferenceInputs.NumberingTokens = GetTokensFromResults(referenceInputs.NumberingInstances);

                // Definition references and clauses are matched against the merged, sorted list.
                InferenceInputs.DefinitionReferences = GetDefinitionReferences(sortedTokensByText, sortedTokensByCategory, referenceInputs.NumberingInstances, preferences);
                InferenceInputs.ReferenceClauses = GetReferenceClauses(sortedTokensByText, sortedTokensByCategory, referenceInputs.NumberingInstances);
                InferenceInputs.BrokenReferences = GetBrokenReferences(sortedTokensByText, sortedTokensByCategory);
                InferenceInputs.ExternalReferences = GetTokensFromResults(referenceInputs.ExternalReferences);
                InferenceInputs.TermDefinitions = referenceInputs.TermDefinitions;
                return Process(engine, document, requestSource, InferenceInputs);
            }

            return null;
        }		

        /// <summary>
        /// Processes the input tokens with the passed manager reference and returns back
        /// the typed results.
        /// </summary>
        /// <returns>The process.</returns>
        /// <param name="engine">Engine.</param>
        /// <param name="document">Document.</param>
        /// <param name="requestSource">Request source.</param>
        /// <param name="referenceInputs">Reference inputs.</param>
		private static ReferenceTypedResults Process(AEngine engine, MicroEngineDocument<SequentialTokenPlus> document, RequestSource requestSource, ReferenceInputs referenceInputs)
		{
			ReferencesManager referenceManager = ReferencesManager.CreateReferencesManager(referenceInputs);
			// Inconsistencies are found before any pre-processing changes the manager's state.
			ReferenceTypedResults firstResult = referenceManager.FindInconsistencies();

            referenceManager.PreProcessAutoReferences(document, requestSource);
            referenceManager.PreProcessOutOfDateReferences(document, requestSource);

			ReferenceTypedResults results = referenceManager.ProcessReferences(requestSource); 

            // The numbering inconsistency lists from the first pass replace whatever
            // ProcessReferences put in those fields.
            if (firstResult != null)
            {
                results.NumberingInconsistentIncompatibleFormat = firstResult.NumberingInconsistentIncompatibleFormat;
                results.NumberingInconsistentNonStartingValue = firstResult.NumberingInconsistentNonStartingValue;
                results.NumberingInconsistentOutOfOrder = firstResult.NumberingInconsistentOutOfOrder;
                results.NumberingInconsistentSkippedValue = firstResult.NumberingInconsistentSkippedValue;
                results.NumberingInconsistentRepeated = firstResult.NumberingInconsistentRepeated;
            }

            // Auto and out-of-date references are processed after the main results and their
            // inconsistency lists are in place.
            referenceManager.ProcessAutoReferences(document, requestSource);
            referenceManager.ProcessOutOfDateReferences(document, requestSource);

            referenceManager.PostProcessReferences(document, requestSource, results);

			referenceManager.PostProcessResults(results);

            TokenResult hierarchyTokenResult = referenceManager.GetHierarchyAsTokenResult();

			// The hierarchy is added only when the manager produced one.
			if(hierarchyTokenResult != null)
            {
                results.ReferencesHierarchy.Add(hierarchyTokenResult);
			}

            // The manager is stored on the document only when an engine is given.
            if (engine != null)
                document.StoreEngineData("MicroEngineReferences", "ReferencesManagerDataSet", referenceManager);
 
			return results;
		}
    }
}
