/*
 * Detects full names of US legal codes. Triggers come from the code chapter dictionary and from US
 * state codes, names and other forms. The search criteria pair the state-code category with
 * Uppercase. A match is accepted only if each token is capitalized, mixed case, uppercase, a
 * preposition, a year, skippable punctuation or "&". Accepted tokens are tagged
 * UsLegislationFullCodeName and returned with an empty group name.
 */
using System.Collections.Generic;
using Symenex.Common;
using Symenex.DocumentAnalysis.Core.Common;
using Symenex.DocumentAnalysis.Core.Common.Plus;
using Symenex.DocumentAnalysis.Core.Locations.US;
using Symenex.NaturalLanguageProcessor;
using static Symenex.NaturalLanguageProcessor.MicroDictionaries;
using static Symenex.NaturalLanguageProcessor.TokenCategory;

namespace Symenex.DocumentAnalysis.Core.Legislations.US.FullCodeNames
{
	/// <summary>
	/// This class detects UsLegislationFullCodeName
	/// </summary>
	internal class DetectLegislationFullCodeNameMatcher : PatternMatcherBase
	{
		#region Fields
		private static readonly HashSet<string> CanBeSkipped = new HashSet<string>(new[] { "&" });
		private static readonly string[] ValidCategories = new[] { Capitalized, MixedCase, Uppercase, Preposition, Year };

		private static readonly object Lock = new object();
		private static readonly Dictionary<string, List<string>> EnforcedCategoriesByCategory = new Dictionary<string, List<string>> { { UsAddressStateCode, new List<string> { Uppercase } } };
		private static readonly HashSet<string> MatchCategories = new HashSet<string> { UsLegislationFullCodeName };
		private static TextTreeNode _textTriggers;
		private static DetectLegislationFullCodeNameSequenceMatchers _matchers;

		#endregion //Fields

		protected override object LockingObject { get { return Lock; } }
		protected override TextTreeNode TextTriggers { get { return _textTriggers; } set { _textTriggers = value; } }


		protected override void BuildTriggers()
		{
			//add triggers from UsLegislationCodeChapterformatting criteria.
			var matchCategoriesForState = new HashSet<string> { UsLegislationCodeChapterName };
			MergeTriggers(CacheVersion, "UsLegislationCodeChapters", TextTriggers, MicroDictionaries.Shared.UsLegislationCodeChapters, matchCategoriesForState, true, false, true, true, true, false, EValueToList.Yes, false);

			//add triggers from UsAddressStates formatting criteria.
			var matchCodeCategories = new HashSet<string> { UsAddressStateCode, UsAddressState };
			var matchNameCategories = new HashSet<string> { UsAddressState };
			foreach (var item in MicroDictionaries.Shared.UsAddressStates.Values)
			{
				// A state code is merged under both the code and the state category, with its
				// first flag false, while names and other forms pass true.
				MergeTriggers(TextTriggers, item.Code, matchCodeCategories, false, false, true, true, true, false);
				MergeTriggers(TextTriggers, item.Name, matchNameCategories, true, false, true, true, true, false);
				// OtherForms may be null for a state, so it is checked before iterating.
				if (item.OtherForms != null)
				{
					foreach (var otherForm in item.OtherForms)
					{
						MergeTriggers(TextTriggers, otherForm, matchNameCategories, true, false, true, true, true, false);
					}
				}
			}
		}

		protected override SequenceMatcherBase SequenceMatchers
		{
			get
			{
				if (_matchers == null)
				{
					_matchers = new DetectLegislationFullCodeNameSequenceMatchers();
				}
				return _matchers;
			}
		}

		protected override SearchCriteria SearchCriteria { get { return new SearchCriteria(EnforcedCategoriesByCategory, false); } }

		protected override HashSet<string> MatcherCategories { get { return MatchCategories; } }

		protected override TokenResult OnPatternMatch(SearchResults searchResults, SearchContext searchContext)
		{
			TokenResult res = null;

			// Categories are added to the tokens only after validation, so rejected matches leave
			// them untagged.
			if (IsValidFullCodeName(searchResults.Match))
			{
				Token.AddCategory(searchResults.Match, MatcherCategories);
				res = new TokenResult(new List<IToken>(searchResults.Match), string.Empty);
			}
			return res;
		}

		/// <summary>
		/// Stops at the first token that fails all three tests; an empty match returns true.
		/// Example: in "Health &amp; Safety Code" the "&amp;" passes through CanBeSkipped and the
		/// words pass if tagged Capitalized, while a token with none of these rejects the whole
		/// match.
		/// </summary>
		private static bool IsValidFullCodeName(List<ISequentialToken> longestMatch)
		{
			foreach (var token in longestMatch)
			{
				if (!token.HasCategory(ValidCategories) &&
				!Characters.PunctuationToSkeep.Contains(token.Text) &&
				!CanBeSkipped.Contains(token.Text))
				{
					return false;
				}
			}
			return true;
		}
	}
}
