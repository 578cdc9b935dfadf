using System.Collections.Generic;
using Symenex.DocumentAnalysis.Core.Common;
using Symenex.DocumentAnalysis.Core.Common.Plus;
using Symenex.NaturalLanguageProcessor;

namespace Symenex.DocumentAnalysis.Core.Cultures
{
    using static Symenex.NaturalLanguageProcessor.MicroDictionaries;
	/// <summary>
	/// Matcher that finds entries of the shared Cultures dictionary in a token stream. It rejects
	/// any hit made only of lowercase words. It also rejects a hit whose neighbouring token in the
	/// same sentence is capitalized, mixed case or uppercase. The trigger tree and the lock are
	/// static, so all instances share them. OnMatch runs each raw match through IsValidMatch and
	/// returns null for rejected matches instead of passing them to the base.
	/// </summary>
	internal class DetectCultureMatcher : MatcherBase
	{
		#region static readonly fields
		static readonly object Lock = new object();
		static readonly string GrpName = MicroEngineGroupNames.GroupsByGroup[EGroupName.Culture].GroupNameId;
		private static readonly string[] NotValidSurroundedCategories = new[]{"Capitalized", "MixedCase", "Uppercase"};
        private static readonly HashSet<string> MatchCategories = new HashSet<string> { "Culture" };
		#endregion

		#region static fields

		/// <summary>
		/// Static, so every instance reads and fills one shared trigger tree.
		/// </summary>
		private static TextTreeNode _textTriggers;
		#endregion

		#region protected properties

		protected override object LockingObject { get { return Lock; } }
		protected override TextTreeNode TextTriggers
		{
			get { return _textTriggers; }
			set { _textTriggers = value; }
		}
		#endregion

		#region protected methods

		protected override void BuildTriggers()
		{
            var categories = new HashSet<string> { "CulturePart" };
			// Dictionary entries are tagged CulturePart in the tree, while matches are reported
			// under the Culture category in MatchCategories.
			MergeTriggers(CacheVersion, "Cultures", TextTriggers, Shared.Cultures, categories, true, true, true, true, true, false, EValueToList.None, false);
		}

		protected override string GroupNameId { get { return DetectCultureMatcher.GrpName; } }
        protected override string GroupCategory { get { return "CulturePart"; } }
		protected override HashSet<string> MatcherCategories { get { return MatchCategories; } }

		protected override TokenResult OnMatch(List<ISequentialTokenPlus> match)
		{
			if (IsValidMatch(match)) return base.OnMatch(match);
			else return null;
		}
		protected static bool IsValidMatch(List<ISequentialTokenPlus> match)
		{
			if (!ContainsNonLowercaseWord(match))
			{
				return false;
			}

			// The code assumes a non-empty match; an empty list would throw on match[0].
			int count = match.Count;
			var previous = match[0].Previous; 
			var next = match[count - 1].Next;
			int sentenceNumber = match[0].SentenceNumber;
			// A neighbour disqualifies the match only within the same sentence. For example,
			// "France" right after a capitalized "Port" in one sentence is rejected. A capitalized
			// word that ends the previous sentence does not count.
			if (previous != null && previous.HasCategory(NotValidSurroundedCategories) && sentenceNumber == previous.SentenceNumber)
			{
				return false;
			}

            if (next != null && next.HasCategory(NotValidSurroundedCategories) && sentenceNumber == next.SentenceNumber)
			{
				return false;
			}
			return true;
		}
		#endregion
	}
}
