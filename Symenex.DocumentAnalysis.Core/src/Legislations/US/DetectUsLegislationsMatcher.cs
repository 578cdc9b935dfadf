/*
 * Detects US legislation citations by building a shared trigger tree from dictionary entries and
 * running the US legislation sequence matchers over document tokens. The trigger tree and the
 * sequence matchers are static, so every instance shares them. Before matching, the token set is
 * extended with legislation names of cases. A pattern match becomes a result only when an author
 * and title can be found in it; the match is then trimmed at its end, wrapped with the US
 * legislation group id and tagged with the matcher categories.
 */
using System.Collections.Generic;
using System.Globalization;
using Symenex.DocumentAnalysis.Core.Common;
using Symenex.DocumentAnalysis.Core.Common.Plus;
using Symenex.NaturalLanguageProcessor;
using static Symenex.NaturalLanguageProcessor.MicroDictionaries;
using static Symenex.NaturalLanguageProcessor.TokenCategory;

namespace Symenex.DocumentAnalysis.Core.Legislations.US
{
	/// <summary>
	/// This class detects US legislation
	/// </summary>
	internal class DetectUsLegislationsMatcher : PatternMatcherBase
	{
		private static readonly HashSet<string> GroupSequenceCategories = new HashSet<string> { UsLegislationNameOfActReference };
		private static readonly object Lock = new object();
		private static readonly string GrpName = MicroEngineGroupNames.GroupsByGroup[EGroupName.LegislationUs].GroupNameId;
		private static readonly HashSet<string> MatchCategories = new HashSet<string> { UsLegislation, "UsLegislationFederal" };

		private static TextTreeNode _textTriggers;
		private static DetectUsLegislationSequenceMatchers _matchers;

		protected override HashSet<string> ApplyGroupSequenceCategories { get { return GroupSequenceCategories; } }
		protected override object LockingObject { get { return Lock; } }
		protected override TextTreeNode TextTriggers { get { return _textTriggers; } set { _textTriggers = value; } }


		/// <summary>
		/// Triggers come from the section sign, the names-of-acts dictionary, code chapter keys,
		/// district abbreviations and their names, and the treasure regulation keywords. Each
		/// source gets its own category, so the sequence matchers can tell them apart.
		/// </summary>
		protected override void BuildTriggers()
		{
			var textTriggers = TextTriggers;
			// 28 USC § 1331
			MergeTriggers(textTriggers, Characters.SectionChar.ToString(CultureInfo.InvariantCulture), new HashSet<string> { "SectionSign" }, true, false, true, true, true, false);

			// US LEGISLATIONS
			var nameOfActMatchCategories = new HashSet<string> { UsLegislationNameOfAct };
			var nameOfActReferenceMatchCategories = new HashSet<string> { UsLegislationNameOfActReference };
			// The same dictionary is merged twice, with a different cache key, category and
			// EValueToList option each time. The second pass feeds the
			// UsLegislationNameOfActReference category that GroupSequenceCategories names.
			MergeTriggers(CacheVersion, "UsLegislationNamesOfActsKeys", textTriggers, MicroDictionaries.Shared.UsLegislationNamesOfActs, nameOfActMatchCategories, true, false, true, true, true, false, EValueToList.No, false);
			MergeTriggers(CacheVersion, "UsLegislationNamesOfActsValues", textTriggers, MicroDictionaries.Shared.UsLegislationNamesOfActs, nameOfActReferenceMatchCategories, true, false, true, true, true, false, EValueToList.Yes, false);
			
			var codeChapterMatchCategories = new HashSet<string> { UsLegislationCodeChapter };
			foreach (var pair in MicroDictionaries.Shared.UsLegislationCodeChapters)
			{
				MergeTriggers(textTriggers, pair.Key, codeChapterMatchCategories, true, false, true, true, true, false);
			}

			var districtAbbreviationMatchCategories = new HashSet<string> { UsCitationDistrictAbbreviation };
			var districtNameMatchCategories = new HashSet<string> { UsCitationDistrictName };
			// Each pair adds two triggers: the key as a district abbreviation and the value as a
			// district name.
			foreach (var pair in MicroDictionaries.Shared.UsCitationDistrictAbbreviations)
			{
				MergeTriggers(textTriggers, pair.Key, districtAbbreviationMatchCategories, true, false, true, true, true, false);
				MergeTriggers(textTriggers, pair.Value, districtNameMatchCategories, true, false, true, true, true, false);
			}

			var legislationTreasureRegulationMatchCategories = new HashSet<string> { UsLegislationTresRegKeyWord };
			foreach (var s in MicroDictionaries.Shared.LegislationTreasureRegulationKeywords)
			{
				MergeTriggers(textTriggers, s, legislationTreasureRegulationMatchCategories, true, false, true, true, true, false);
			}
		}

		protected override HashSet<string> GroupSequenceExcludedPunctuations { get { return null; } }

		/// <summary>
		/// Base population runs first. The shared helper then adds legislation names of cases to
		/// the tokens, advancing categoryId through the same ref.
		/// </summary>
		protected override void PopulateTokensToProcess(Dictionary<string, List<ISequentialTokenPlus>> sortedTokensByText, Dictionary<string, List<ISequentialTokenPlus>> sortedTokensByCategory, List<ISequentialTokenPlus> tokens, ref int categoryId)
		{
			base.PopulateTokensToProcess(sortedTokensByText, sortedTokensByCategory, tokens, ref categoryId);
			DetectLegislationsMatcher.ExtendTokensToProcessWithLegslationNamesOfCases(sortedTokensByText, tokens, ref categoryId);
		}

		protected override SequenceMatcherBase SequenceMatchers
		{
			get
			{
				// Created on first access and kept in a static field, so later instances reuse it.
				if (_matchers == null)
				{
					_matchers = new DetectUsLegislationSequenceMatchers();
				}
				return _matchers;
			}
		}

		protected override string GroupNameId { get { return GrpName; } }

		protected override TokenResult OnPatternMatch(SearchResults searchResults, SearchContext searchContext)
		{
			TokenResult res = null;
			var sequenceMatchers = searchResults.GetSequenceMatchers();
			// Works on a copy, so trimming tokens from the end leaves searchResults.Match
			// unchanged. Null is returned when no author and title are found.
			var allTokens = new List<ISequentialToken>(searchResults.Match);

			if (DetectLegislationsMatcher.TryToFindAuthorAndTitle(sequenceMatchers, allTokens, UsLegislationTitle))
			{
				DetectLegislationsMatcher.RemoveUnnecessaryTokenFromTheEnd(allTokens, sequenceMatchers);
				res = new TokenResult(new List<IToken>(allTokens), GroupNameId);
				Token.AddCategory(allTokens, MatcherCategories);
			}
			return res;
		}

		protected override SearchCriteria SearchCriteria { get { return new SearchCriteria(null, true); } }

		protected override HashSet<string> MatcherCategories { get { return MatchCategories; } }
	}
}
