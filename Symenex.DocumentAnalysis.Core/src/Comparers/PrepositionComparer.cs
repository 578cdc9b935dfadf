/*
 * Token comparer that returns a full match when the token's text is in the shared localized
 * preposition set for English, French or both, as chosen at construction. ToString adds one short
 * code for each enabled language to the base description, so comparers with different language
 * settings print differently.
 */
using System.Text;
using Symenex.DocumentAnalysis.Core.Common.Comparers;
using Symenex.DocumentAnalysis.Core.Common.Plus;
using Symenex.NaturalLanguageProcessor;
using static Symenex.NaturalLanguageProcessor.MicroDictionaries;
using SearchContext = Symenex.DocumentAnalysis.Core.Common.SearchContext;

namespace Symenex.DocumentAnalysis.Core.Comparers
{
    public class PrepositionComparer : CustomComparerBase
    {
		private readonly bool _includeEnglishPrepositions;
		private readonly bool _includeFrenchPrepositions;

		/// <summary>
        /// Initializes a new instance of the <see cref="PrepositionComparer" /> class.
        /// </summary>
        public PrepositionComparer(bool includeEnglishPrepositions = true, bool includeFrenchPrepositions = false)
            : base("", false)
        {
			_includeEnglishPrepositions = includeEnglishPrepositions;
			_includeFrenchPrepositions = includeFrenchPrepositions;
        }
		/// <summary>
		/// English is looked up first; the French set is consulted only when English is off or does
		/// not contain the text. If both flags are false, every token is NoMatch.
		/// </summary>
		public override CompareResult EqualsPlus(SearchContext searchContext, ISequentialTokenPlus token)
		{
			if (token != null)
			{
				if ((_includeEnglishPrepositions && MicroDictionaries.Shared.GetLocalizedHashSet(LocalizedDictionaryType.Prepositions, "EN", true).Contains(token.Text))
					|| (_includeFrenchPrepositions && MicroDictionaries.Shared.GetLocalizedHashSet(LocalizedDictionaryType.Prepositions, "FR", true).Contains(token.Text)))
					return CompareResult.FullMatch;
			}
			// A null token is NoMatch rather than an error.
			return CompareResult.NoMatch;
		}
		public override string ToString(bool ignoreOptional)
		{
			// The base text is built with true, and the caller's ignoreOptional flag is applied
			// once, at the end.
			var result = new StringBuilder(base.ToString(true));
			if (_includeEnglishPrepositions)
			{
				// With the default constructor (English on, French off), only IEP is added.
				TokenComparer.GetCriteria(result, "IEP");
			}
			if (_includeFrenchPrepositions)
			{ 
				TokenComparer.GetCriteria(result, "IFP"); 
			}
			return ApplyOptionalFormattingIfRequired(result, ignoreOptional);
		}
    }
}
