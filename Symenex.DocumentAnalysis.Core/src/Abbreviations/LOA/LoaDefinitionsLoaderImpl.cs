using Symenex.DocumentAnalysis.Core.Common.Plus;
using Symenex.NaturalLanguageProcessor;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Symenex.DocumentAnalysis.Core.Abbreviations.LOA
{
    /// <summary>
    /// A structure that loads an AbbreviationDefinition from a row that contains an abbreviation and a segment of multiple paragraphs of descriptive text.
    /// </summary>
    internal class LoaDefinitionsLoaderImpl : ILoaDefinitionsLoader
    {
        private IAbbreviationDefinitionAggregator AbbreviationDefinitionAggregator { get; set; }

        public LoaDefinitionsLoaderImpl(IAbbreviationDefinitionAggregator abbreviationDefinitionAggregator)
        {
            this.AbbreviationDefinitionAggregator = abbreviationDefinitionAggregator ?? throw new ArgumentNullException(nameof(abbreviationDefinitionAggregator));
        }

        /// <summary>
        /// Loads abbreviation definitions from a processed abbreviation-definition LOA table.
        /// </summary>
        /// <returns>
        /// A collection of abbreviation definition token results.
        /// Gets a collection of abbreviation definitions based upon the provided LOA table to build the abbreviation definitions from.
        /// </returns>
        public IEnumerable<TokenResult> LoadDefinitions(TokenLoaTable loaTable) => loaTable.GetAbbreviationRows().Select(x => 
        
            LoadDefinition(x.AbbreviationTokens, x.DescriptionTokens)
        );

        /// <summary>
        /// Loads an abbreviation definition from abbreviation tokens and description tokens into a TokenResult.
        /// </summary>
        /// <param name="abbreviationTokens">
        /// Gets abbreviation tokens.
        /// </param>
        /// <param name="descriptionTokens">
        /// Gets description tokens.
        /// </param>
        /// <param name="passValidationToLoad">
        /// Whether the description must pass validation for the definition to be loaded.
        /// </param>
        /// <returns>
        /// An abbreviation defintion token result.
        /// </returns>
        private TokenResult LoadDefinition(
            IEnumerable<ISequentialTokenPlus> abbreviationTokens,
            IEnumerable<ISequentialTokenPlus> descriptionTokens,
            bool passValidationToLoad = false)
        {
            // No abbreviation tokens means no definition; a missing description is replaced by an
            // empty list instead.
            if (abbreviationTokens == null) return null;

            List<ISequentialTokenPlus> abbreviationList = abbreviationTokens.ToList(),
                                       definitionList   = descriptionTokens != null ? descriptionTokens.ToList() : new List<ISequentialTokenPlus>();

            // The default is false and LoadDefinitions never passes true, so rows reach the
            // aggregator without this validation.
            if (passValidationToLoad && DescriptionParser<ISequentialTokenPlus>.Validate(definitionList, abbreviationList) < 0) return null;
            
            // The aggregator result is cast with 'as', so any result that is not a TokenResult
            // becomes null.
            return this.AbbreviationDefinitionAggregator.TryAddAbbreviationDefinition(abbreviationList, definitionList, out IAbbreviationDefinition _) as TokenResult;
        }
    }
}
