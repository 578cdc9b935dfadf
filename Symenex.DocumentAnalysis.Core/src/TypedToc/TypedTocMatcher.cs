/*
 * Finds table-of-contents style lines in a document and tags them with the TocTyped category.
 * PopulateTokensToProcess gathers seed tokens in token id order: integers and roman numerals not
 * already tagged Toc, Toa or TocTyped, plus numbering tokens that open a paragraph. Process runs
 * each seed through a matcher tree built once from three token-sequence patterns and turns each
 * hit into the tokens of its line. It then groups lines that lie close together, and each group of
 * at least two lines becomes one TokenResult per line. The tree and search criteria are created
 * lazily under a shared lock and, when a named mutex already exists, also under that mutex.
 */
using Symenex.DocumentAnalysis.Core.Common;
using Symenex.DocumentAnalysis.Core.Common.Comparers;
using Symenex.DocumentAnalysis.Core.Common.Plus;
using Symenex.NaturalLanguageProcessor;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading;

namespace Symenex.DocumentAnalysis.Core.TypedToc
{
	public class TypedTocMatcher : MatcherBase
	{
		/// <summary>
		/// Seed sources read by PopulateTokensToProcess; "NumberingTyped" is taken from
		/// DocumentMatchSet rather than from the category dictionary.
		/// </summary>
		private static readonly string[] TocLineCategoryTriggers = new[] { "NumberingTyped", "Integer", "RomanNumeral" };
		/// <summary>
		/// A run of nearby candidate lines shorter than this is discarded by ProcessLineCandidates.
		/// </summary>
		private const int MinRequiredLines = 2;
		private const int MaxTocLineGap = 3;
		/// <summary>
		/// A line not starting with numbering or a reference is rejected when more than this share
		/// of its words are lowercase and unknown to the word dictionary.
		/// </summary>
		private const double MaxLowercaseWordRatio = 0.5;
		/// <summary>
		/// Static, so every instance shares one lock even though the tree and criteria fields
		/// belong to each instance.
		/// </summary>
		private static readonly object Lock = new object();
		private DocumentMatchSet _documentMatchSet;
		private MatcherTreeNode _rootMatcherTreeNode;
		private SearchCriteria _searchCriteria;
		private readonly HashSet<string> MatchCategories = new HashSet<string>();

		protected override object LockingObject { get { return Lock; } }
		protected override TextTreeNode TextTriggers { get => null; set { } }
		protected override void BuildTriggers() { }

		public DocumentMatchSet DocumentMatchSet
		{
			get { return _documentMatchSet; }
			// Rejects null assignments; until it is first set the getter returns null, which
			// PopulateTokensToProcess checks for.
			set { _documentMatchSet = value ?? throw new System.ArgumentNullException(); }
		}
		/// <summary>
		/// Returns the lazily built matcher tree for this instance. The named mutex is used only if
		/// another process already created it; when present it is held across the build. The lock
		/// makes the null check and the assignment atomic among threads.
		/// </summary>
		protected MatcherTreeNode GetRootMatcherTreeNode(SearchCriteria searchCriteria)
		{
			Mutex mutex;
			Mutex.TryOpenExisting("CC Integration Test", out mutex);
			try
			{
				if (mutex != null)
				{
					try
					{
						// WaitOne throws AbandonedMutexException when the previous owner exited
						// without releasing, but ownership still passes to this thread, so the
						// exception is ignored and the release in finally stays valid.
						mutex.WaitOne();
					}
					catch (AbandonedMutexException)
					{
					}
				}
				lock (LockingObject)
				{
					if (_rootMatcherTreeNode == null)
					{
						// Get returns a shared static list, so this sort reorders it in place for
						// every instance.
						var sequenceMatchers = SequenceMatchers.Get(searchCriteria);
						sequenceMatchers.Sort(Symenex.DocumentAnalysis.Core.Common.Comparisons.GetCompareTokenSequenceMatcherPlusComparerCount());
						// Reversing the ascending sort gives the tree the matchers in descending
						// order of that comparison.
						sequenceMatchers.Reverse();
						_rootMatcherTreeNode = new MatcherTreeNode(sequenceMatchers);
					}
				}
			}
			finally
			{
				if (mutex != null)
				{
					mutex.ReleaseMutex();
					mutex.Dispose();
				}
			}
			return _rootMatcherTreeNode;
		}
		/// <summary>
		/// Lazily creates one SearchCriteria with the same mutex and lock pattern as
		/// GetRootMatcherTreeNode, so every caller of this matcher sees the same instance.
		/// </summary>
		protected SearchCriteria SearchCriteria
		{
			get
			{
				Mutex mutex;
				Mutex.TryOpenExisting("CC Integration Test", out mutex);
				try
				{
					if (mutex != null)
					{
						try
						{
							mutex.WaitOne();
						}
						catch (AbandonedMutexException)
						{
						}
					}
					lock (LockingObject)
					{
						if (_searchCriteria == null)
						{
							_searchCriteria = new SearchCriteria(null, true, null, false, null);
						}
					}
				}
				finally
				{
					if (mutex != null)
					{
						mutex.ReleaseMutex();
						mutex.Dispose();
					}
				}
				return _searchCriteria;
			}
		}
		/// <summary>
		/// Seeds go into a dictionary keyed by token id, which drops duplicates across trigger
		/// categories and appends the tokens to the list in ascending id order.
		/// </summary>
		protected override void PopulateTokensToProcess(Dictionary<string, List<ISequentialTokenPlus>> seedDataSortByText, Dictionary<string, List<ISequentialTokenPlus>> seedDataSortByCategory, List<ISequentialTokenPlus> tokens, ref int categoryId)
		{
			var tokensSorted = new SortedDictionary<int, ISequentialTokenPlus>();
			foreach (string triggerCategory in TocLineCategoryTriggers)
			{
				List<ISequentialTokenPlus> values;
				if (triggerCategory == "Integer" || triggerCategory == "RomanNumeral")
				{
					if (seedDataSortByCategory != null && seedDataSortByCategory.TryGetValue(triggerCategory, out values))
					{
						foreach (ISequentialTokenPlus token in values)
						{
							// Tokens already tagged as a table of contents or of authorities,
							// including lines tagged TocTyped by an earlier ProcessLineCandidates,
							// are not seeded again.
							if (token != null && !token.HasCategory("Toc", "Toa", "TocTyped") && !tokensSorted.ContainsKey(token.Id))
							{
								tokensSorted[token.Id] = token;
							}
						}
					}
					continue;
				}
				if (triggerCategory == "NumberingTyped")
				{
					// Only instances of the Numbering group count; their first token is used, and
					// only when its paragraph character offset is zero.
					string groupNameId = Symenex.DocumentAnalysis.Core.Common.MicroEngineGroupNames.GroupsByGroup[Symenex.DocumentAnalysis.Core.Common.EGroupName.Numbering].GroupNameId;
					if (DocumentMatchSet != null && DocumentMatchSet.NumberingInstances != null)
					{
						foreach (TokenResult tokenResult in DocumentMatchSet.NumberingInstances)
						{
							if (tokenResult.GroupNameId == groupNameId && tokenResult.Tokens.Count > 0)
							{
								var token = tokenResult.Tokens.First() as ISequentialTokenPlus;
								if (token != null && token.ParagraphCharacterOffset == 0 && !tokensSorted.ContainsKey(token.Id))
								{
									tokensSorted[token.Id] = token;
								}
							}
						}
					}
				}
			}
			tokens.AddRange(tokensSorted.Values.ToList());
		}
		protected override HashSet<string> MatcherCategories { get { return MatchCategories; } }

		/// <summary>
		/// Matches each seed and keeps candidate lines sorted by line number. Whenever the next
		/// candidate lies too far past the highest line collected, the run so far is flushed; the
		/// final run is flushed after the loop. Returns an empty list for null or empty input.
		/// </summary>
		protected override List<TokenResult> Process(List<ISequentialTokenPlus> tokens)
		{
			var results = new List<TokenResult>();
			var lineCandiates = new SortedDictionary<int, List<ISequentialToken>>();
			var rootMatcherTreeNode = GetRootMatcherTreeNode(SearchCriteria);
			if (tokens == null || tokens.Count <= 0)	{ return results; }
			var searchContext = new SearchContext();

			foreach (var token in tokens)
			{
				// A seed on a line that already holds a candidate is skipped, so each line in the
				// current run is matched at most once.
				if (token !=null && !lineCandiates.ContainsKey(token.LineNumber))
				{
					SearchResults searchResults = MatcherTreeNode.FindMatch(rootMatcherTreeNode, token, SearchCriteria, searchContext, true);
					if (searchResults != null && searchResults.Match != null && searchResults.Match.Count > 0)
					{
						var lineCandidate = CreateLineCandidate(searchResults);
						if (lineCandidate != null && lineCandidate.Count > 0)
						{
							var _lineNumber = lineCandidate.First().LineNumber;
							if(lineCandiates.Count > 0)
							{
								var lastLineCandidate = lineCandiates.Last().Value;
								// Compares against the largest line number collected so far: with
								// MaxTocLineGap 3, a last line of 20 admits lines up to 24.
								if(_lineNumber > (lastLineCandidate.First().LineNumber + 1 + MaxTocLineGap))
								{
									// The finished run is tagged only if it reaches
									// MinRequiredLines; otherwise it is simply dropped when the
									// dictionary is cleared.
									ProcessLineCandidates(lineCandiates.Values.ToList(), results);
									lineCandiates.Clear();
								}
							}
							lineCandiates[_lineNumber] = lineCandidate;
						}
					}
				}
			}

			if (lineCandiates.Count > 0)
			{
				ProcessLineCandidates(lineCandiates.Values.ToList(), results);
			}
			return results;
		}

		/// <summary>
		/// Walks back through Previous from the last matched token while the line number stays the
		/// same, so the candidate holds that token and everything before it on its line, then
		/// restores reading order. Returns null when nothing matched and an empty list when the
		/// word filter rejects the line.
		/// </summary>
		private List<ISequentialToken> CreateLineCandidate(SearchResults searchResults)
		{
			List<ISequentialToken> lineCandidate = null;
			if (searchResults != null && searchResults.MatchCount > 0)
			{
				var lowercaseWordCount = 0.0;
				var wordCount = 0;
				var token = searchResults.Match.Last();
				var temp = token;
				lineCandidate = new List<ISequentialToken>();
				while (temp != null && temp.LineNumber == token.LineNumber)
				{
					// Numbering and reference tokens are left out of the word counts, so only the
					// heading text is judged.
					if (!temp.HasCategory("NumberingTyped", "ReferenceTyped") && temp.HasCategory("Word"))
					{
						wordCount++;
						var knownWords = MicroDictionaries.Shared.GetLocalizedHashSet(MicroDictionaries.LocalizedDictionaryType.Words, null, true);
						// A lowercase word counts against the line only when it is not in the
						// localized word dictionary.
						if(temp.HasCategory("Lowercase") && !knownWords.Contains(temp.Text))
						{
							lowercaseWordCount++;
						}
					}
					lineCandidate.Add(temp);
					temp = temp.Previous;
				}
				if (lineCandidate.Count > 0)
				{
					lineCandidate.Reverse();
					if(!lineCandidate.First().HasCategory("NumberingTyped", "ReferenceTyped"))
					{
						// With four words, two unknown lowercase words give 0.5 and the line is
						// kept, while three give 0.75 and it is cleared. A line with no words at
						// all is also cleared.
						if(wordCount == 0 || (lowercaseWordCount / wordCount > MaxLowercaseWordRatio))
						{
							lineCandidate.Clear();
						}
					}
				}
			}
			return lineCandidate;
		}
		
		/// <summary>
		/// Returns false and adds nothing when given fewer than MinRequiredLines lines. Otherwise
		/// it adds one TokenResult per line, with the line's tokens joined by spaces, and tags
		/// those tokens TocTyped.
		/// </summary>
		public static bool ProcessLineCandidates(List<List<ISequentialToken>> lineCandidates, List<TokenResult> results)
		{
			if (lineCandidates == null || lineCandidates.Count < MinRequiredLines) { return false; }
			foreach (var lineCandidate in lineCandidates)
			{
				TokenResult tokenResult = new TokenResult(new List<IToken> (lineCandidate), string.Empty, TokenHelper.GetCombinedText(lineCandidate, " "));
				results.Add(tokenResult);
				Token.AddCategory(lineCandidate, "TocTyped");
			}
			return true;
		}
		/// <summary>
		/// Builds the matcher list once and caches it statically; Get has no lock of its own and is
		/// reached from GetRootMatcherTreeNode inside the lock.
		/// </summary>
		private static class SequenceMatchers
		{
			private static List<TokenSequenceMatcherPlus> _sequenceMatchers;
			internal static List<TokenSequenceMatcherPlus> Get(SearchCriteria searchCriteria)
			{
				if (_sequenceMatchers == null)
				{
					_sequenceMatchers = Create(searchCriteria);
				}
				return _sequenceMatchers;
			}
			private static List<TokenSequenceMatcherPlus> Create(SearchCriteria searchCriteria)
			{
				List<TokenSequenceMatcherPlus> list = new List<TokenSequenceMatcherPlus>();
				TokenSequenceMatcherPlus tokenSequenceMatcherPlus = new TokenSequenceMatcherPlus();
				// First pattern: a NumberingTyped token, then any tokens up to a number, then that
				// number with an optional period closing the match.
				var BeforeNumbering = new TokenComparerPlus(new HashSet<string> {"NumberingTyped"}, false);
				var beforeWildCard = new TokenComparerPlus(string.Empty, false) { IsWildcard = true };
				// The wildcard keeps consuming tokens until the following number comparer applies,
				// with no limit on how many.
				var beforeTokens = new StartAndFollowedByComparer(
					new List<ITokenComparerPlus> { beforeWildCard },
					new List<ITokenComparerPlus> { new NumberOptionalPeriodEnding(searchCriteria, new HashSet<string> { "Date",
						"Currency", "NumberingTyped", "ReferenceTyped" }) }, Int32.MaxValue);
				// Dates, currency and tokens already tagged as numbering or reference are not
				// accepted as the closing number.
				var numberComparer = new NumberOptionalPeriodEnding(searchCriteria, new HashSet<string> { "Date",
						"Currency", "NumberingTyped", "ReferenceTyped" });

				tokenSequenceMatcherPlus.AddComparer(BeforeNumbering);
				tokenSequenceMatcherPlus.AddComparer(beforeTokens);
				tokenSequenceMatcherPlus.AddComparer(numberComparer);
				list.Add(tokenSequenceMatcherPlus);

				// 2.	Number[tab] Number
				// 3.	Number[tab] RomanNumeral
				tokenSequenceMatcherPlus = new TokenSequenceMatcherPlus();
				tokenSequenceMatcherPlus.AddComparer(new TabNumberOptionalPeriodEnding(searchCriteria, new HashSet<string> {
					"Date", "Currency"}));
				list.Add(tokenSequenceMatcherPlus);

				tokenSequenceMatcherPlus = new TokenSequenceMatcherPlus();


				// Third pattern: a NumberingTyped token, any tokens, then three to five
				// ReferenceTyped tokens that start after a tab and close the match.
				BeforeNumbering = new TokenComparerPlus("NumberingTyped", false);
				beforeWildCard = new TokenComparerPlus(string.Empty, false) { IsWildcard = true };
				var followBeforeTokens = new StartAndFollowedByComparer(
					new List<ITokenComparerPlus> { beforeWildCard },
					new List<ITokenComparerPlus> { new TabCategorySequenceEnding(searchCriteria, "ReferenceTyped", 3, 5) }, Int32.MaxValue);
				var wordTokenComparer = new TabCategorySequenceEnding(searchCriteria, "ReferenceTyped", 3, 5);
				{
					tokenSequenceMatcherPlus.AddComparer(BeforeNumbering);
					tokenSequenceMatcherPlus.AddComparer(followBeforeTokens);
					tokenSequenceMatcherPlus.AddComparer(wordTokenComparer);
				}
				list.Add(tokenSequenceMatcherPlus);

				return list;
			}
		}
		/// <summary>
		/// Custom NumberOptionalPeriodEnding
		/// </summary>
		private class WhiteSpaceNumberOptionalPeriodEnding : NumberOptionalPeriodEnding
		{
			public WhiteSpaceNumberOptionalPeriodEnding(SearchCriteria searchCriteria, HashSet<string> ignoreNumberCategories, int minWhiteSpaceBeforeNumber)
				: base(searchCriteria, ignoreNumberCategories)
			{
				WhiteSpaceBeforeCount = minWhiteSpaceBeforeNumber;
			}
		}

		/// <summary>
		/// Same as NumberOptionalPeriodEnding with CareAboutTabBefore and TabBefore switched on;
		/// Create uses it for the single-comparer tab pattern.
		/// </summary>
		private class TabNumberOptionalPeriodEnding : NumberOptionalPeriodEnding
		{
			public TabNumberOptionalPeriodEnding(SearchCriteria searchCriteria, HashSet<string> ignoreNumberCategories) : base(searchCriteria, ignoreNumberCategories)
			{
				CareAboutTabBefore = true;
				TabBefore= true;
			}
		}
		/// <summary>
		/// Accepts an Integer or RomanNumeral token that is the last one selected, or such a token
		/// followed by a final period. Per-search state records whether the number has already been
		/// seen.
		/// </summary>
		private class NumberOptionalPeriodEnding : CustomComparerBase
		{
			private static readonly HashSet<string> MatchCategories = new HashSet<string> { "Integer", "RomanNumeral" };
			/// <summary>
			/// A roman numeral above this value, such as L (50), is not accepted.
			/// </summary>
			private const int MaxRomanNumeral = 49;
			private SearchCriteria SearchCriteria { get; set; }
			public NumberOptionalPeriodEnding(SearchCriteria searchCriteria, HashSet<string> ignoreNumberCategories)
				: base(false, MatchCategories, true)
			{
				if (searchCriteria == null) { throw new ArgumentNullException("searchCriteria"); }
				NotCategories = ignoreNumberCategories;
				SearchCriteria = searchCriteria;
			}
			public override CompareResult EqualsPlus(SearchContext searchContext, ISequentialTokenPlus token)
			{
				if (token == null) { return CompareResult.NoMatch; }
				CompareResult compareResult = CompareResult.NoMatch;

				// The token counts as last when the search criteria select no following token.
				var isLast = SearchCriteria.SelectNextToken(token) == null;
				var state = GetState<State>(searchContext);
				switch (state.MatchCount)
				{
					case 0:
						if (base.EqualsPlus(searchContext, token) != (CompareResult.NoMatch))
						{
							// If we are Roman Numeral discard any numbers that are greater than roman numeral 49.
							if (!token.HasCategory("RomanNumeral") || token.NumericValue <= MaxRomanNumeral)
							{
								// A number with more tokens after it only partially matches and
								// moves the state to 1, so the next token is tested as a period.
								compareResult = isLast ? CompareResult.FullMatch : CompareResult.PartialMatch;
								if (compareResult == CompareResult.PartialMatch)
								{
									SetLastResult(searchContext, compareResult);
									state.MatchCount++;
								}
							}
						}
						break;
					case 1:
						// For example, "12" followed by "." as the final token gives FullMatch;
						// any other second token gives NoMatch.
						if (token.Text == "." && isLast && !token.HasCategory("ReferenceTyped"))
						{
							compareResult = CompareResult.FullMatch;
							PushResultIfMatch(searchContext, compareResult);
						}

						// The state returns to 0 after the second token whether or not it matched,
						// so a later number starts fresh.
						state.MatchCount = 0;
						break;
				}
				return compareResult;
			}
			
			private class State
			{
				public int MatchCount;
			}
		}

		private class CategorySequenceParagraphEnding : CustomComparerBase
		{
			private int MinSequenceLength { get; set; }
			private int MaxSequenceLength { get; set; }
			private SearchCriteria SearchCriteria { get; set; }

			public CategorySequenceParagraphEnding(SearchCriteria searchCriteria, string category, int minSequenceLength = 1, int maxSequenceLength = 20)
				: base(category, true)
			{
				if (searchCriteria == null)
				{
					throw new ArgumentNullException("searchCriteria");
				}
				SearchCriteria = searchCriteria;
				MinSequenceLength = minSequenceLength;
				MaxSequenceLength = maxSequenceLength;
			}
			/// <summary>
			/// Adds the minimum and maximum lengths to the base description under MINSL and MAXSL,
			/// leaving out either one that is zero or negative.
			/// </summary>
			public override string ToString(bool ignoreOptional)
			{
				var sb = new StringBuilder(base.ToString(true));
				if (MinSequenceLength > 0)
					TokenComparer.GetCriteria(sb, MinSequenceLength.ToString(), "MINSL");
				if (MaxSequenceLength > 0)
					TokenComparer.GetCriteria(sb, MaxSequenceLength.ToString(), "MAXSL");
				return base.ApplyOptionalFormattingIfRequired(sb, ignoreOptional);
			}
			/// <summary>
			/// Counts consecutive matching tokens. Below the minimum, it keeps collecting. From the
			/// minimum up to the maximum, it passes only at the end of the line. Reaching the
			/// maximum before the line ends fails. For example, with 3 to 5 and a line that ends
			/// after the fourth token, the result is FullMatch; if a sixth token follows the fifth, the
			/// result is NoMatch.
			/// </summary>
			public override CompareResult EqualsPlus(SearchContext searchContext, ISequentialTokenPlus token)
			{
				CompareResult result = CompareResult.NoMatch;
				if (base.EqualsPlus(searchContext, token) != (CompareResult.NoMatch))
				{
					int count = GetResultsCount(searchContext);
					if (count < MinSequenceLength)
					{
						result = CompareResult.PartialMatch;
					}
					else if (count <= MaxSequenceLength)
					{
						if (SearchCriteria.SelectNextToken(token) == null)
						{
							result = CompareResult.FullMatch;
						}
						else if (count == MaxSequenceLength)
						{
							result = CompareResult.NoMatch;
						}
						else
						{
							result = CompareResult.PartialMatch;
						}
					}
					else
					{
						result = CompareResult.NoMatch;
					}
					if (result == CompareResult.NoMatch)
					{
						ResetLastFullMatch(searchContext);
					}
				}
				return result;
			}			
		}

		/// <summary>
		/// Applies the same length rule, but the first token of the sequence must have a tab before
		/// it; later tokens skip the tab check.
		/// </summary>
		private class TabCategorySequenceEnding : CategorySequenceParagraphEnding
		{
			public TabCategorySequenceEnding(SearchCriteria searchCriteria, string category, int minSequenceLength = 1, int maxSequenceLength = 20)
			: base(searchCriteria, category, minSequenceLength, maxSequenceLength)
			{
			}
			public override CompareResult EqualsPlus(SearchContext searchContext, ISequentialTokenPlus token)
			{
				// If the first token is not prefixed by a tab then stop processing.
				if (GetResultsCount(searchContext) != 0 || token.HasTabBefore)
					return base.EqualsPlus(searchContext, token);
				return CompareResult.NoMatch;
			}
		}
	}
}
