/*
 * Finds runs of capitalised tokens that are never defined as abbreviations and records them
 * through an abbreviation aggregator. The base pattern matcher runs patterns whose tokens
 * UnknownAbbreviationSequenceMatcher turns into comparers, and it calls OnPatternMatch for each
 * hit. That method extends the hit across hyphenated pieces and singularizes a non-uppercase last
 * token. It then drops false positives by category, length, case, table parentheses, known
 * abbreviations and sibling references, and passes the rest to the aggregator. Triggers and
 * sequence matchers sit in static fields shared by all instances, with the shared Lock handed to
 * the base as its locking object.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Symenex.Common;
using Symenex.DocumentAnalysis.Core.Common;
using Symenex.DocumentAnalysis.Core.Common.Comparers;
using Symenex.DocumentAnalysis.Core.Common.Plus;
using Symenex.DocumentAnalysis.Core.References;
using Symenex.DocumentAnalysis.Core.References.Raw.Cache;
using Symenex.DocumentAnalysis.Core.Subjects;
using Symenex.NaturalLanguageProcessor;

namespace Symenex.DocumentAnalysis.Core.Abbreviations
{
	internal class UnknownAbbreviationMatcher : PatternMatcherBase
	{
		private static readonly object Lock = new object();
		private static TextTreeNode _textTriggers;
		private static UnknownAbbreviationSequenceMatcher _matchers;

		/// <summary>
		/// A match is dropped if any of its tokens carries one of these categories, such as number
		/// forms, lowercase text, table of contents entries or tokens already tagged as
		/// abbreviations.
		/// </summary>
		private static readonly HashSet<string> CategoriesIgnoredAny = new HashSet<string>
		{
			"Toc",
			"TocTyped",
			"Abbreviation",
			"AbbreviationInstance",
			"AbbreviationDescription",
			"AbbreviationDescriptionInstance",
			"AbbreviationDefinitionUsageInstance",
			"UnknownAbbreviation",
			"Integer",
			"MathNumber",
			"MixedLettersAndDigits",
			"PhoneNumber",
			"Lowercase"
		};

		/// <summary>
		/// These reject a match only when every token has one of them, so a run made wholly of
		/// address or state tokens is skipped while one such token inside a longer run is kept.
		/// </summary>
		private static readonly HashSet<string> CategoriesIgnoredAll = new HashSet<string>
		{
			"NameSuffix", "Address", "UsAddressState", "AusAddressState", "CaAddressState", "InState", "UsAddressStateCode"
		};

		private static readonly HashSet<string> PreviousTokenCategoriesIgnored = new HashSet<string>()
		{
			"Surname"
		};

		private static readonly char[] AbbreviationDelimiterEscapeCharacters =
		{
			'<',
			'>'
		};

		#region Properties

		private IAbbreviationAggregator UnknownAbbreviationAggregator { get; }
		private ICollection<IAbbreviation> KnownAbbreviations { get; }
		private Predicate<IToken> IsInvalidDocumentSectionToken { get; }
		private ReferencesManager ReferencesManager { get; }
		protected override object LockingObject => Lock;
		protected override TextTreeNode TextTriggers
		{
			get { return _textTriggers; }
			set { _textTriggers = value; }
		}
		protected override void BuildTriggers()
		{
			if (TextTriggers == null)
			{
				TextTriggers = new TextTreeNode();
			}
		}
		protected override SequenceMatcherBase SequenceMatchers
		{
			get
			{
				if (_matchers == null)
				{
					_matchers = new UnknownAbbreviationSequenceMatcher();
				}
				return _matchers;
			}
		}
		protected override HashSet<string> MatcherCategories => null;
		/// <summary>
		/// Matches are held to a single line; punctuation is not ignored, with "." listed as the
		/// exception.
		/// </summary>
		protected override SearchCriteria SearchCriteria => new SearchCriteria(categoriesRequired: null, singleLineRestriction: true, punctuationIgnored: false, punctuationIgnoredExceptions: new HashSet<string>() { "." });

		#endregion
		#region Constructors

		public UnknownAbbreviationMatcher(IAbbreviationAggregator unknownAbbreviationAggregator, ICollection<IAbbreviation> knownAbbreviations, Predicate<IToken> isInvalidDocumentSectionToken, MicroEngineDocument<SequentialTokenPlus> document)
		{
			if (unknownAbbreviationAggregator == null)
			{
				throw new ArgumentNullException(nameof(unknownAbbreviationAggregator));
			}
			if (document == null)
			{
				throw new ArgumentNullException(nameof(document));
			}

			UnknownAbbreviationAggregator = unknownAbbreviationAggregator;
			// A null known list becomes an empty set, and the section predicate may stay null
			// because it is checked before use. ReferencesManager is null when the document holds
			// no engine data of that type, which turns off the sibling-reference filter.
			KnownAbbreviations = knownAbbreviations ?? new HashSet<IAbbreviation>();
			IsInvalidDocumentSectionToken = isInvalidDocumentSectionToken;
			ReferencesManager = document.GetEngineData("MicroEngineReferences", "ReferencesManagerDataSet") as ReferencesManager;
		}

		#endregion
		#region ProcessTokens

		public override List<TokenResult> ProcessTokens(Dictionary<string, List<ISequentialTokenPlus>> seedDataSortByText, Dictionary<string, List<ISequentialTokenPlus>> seedDataSortByCategory, ref int categoryId, HashSet<string> excludedFromAllResults)
		{
			return base.ProcessTokens(seedDataSortByText, seedDataSortByCategory, ref categoryId, excludedFromAllResults);
		}

		#endregion
		#region OnPatternMatch

		protected override TokenResult OnPatternMatch(SearchResults searchResults, SearchContext searchContext)
		{
			if (searchResults.Match == null)
			{
				return null;
			}

			var match = searchResults.Match;
			var firstTokenInMatch = match.First(tok => tok != null) as ISequentialTokenPlus;
			if (!TokenIsInValidLocation(firstTokenInMatch))
			{
				return null;
			}

			// Hyphen extension runs before normalization so the length, case and lookup checks
			// below see the whole hyphenated group.
			var fullMatch = GetFullHyphenatedTokenGroup(match);
			var normalizedMatch = GetNormalizedTokens(fullMatch);
			var matchTokens = new AbbreviationDelimiterless(normalizedMatch, "Abbreviation");
			var lastTokenInMatch = normalizedMatch.Last(tok => tok != null) as ISequentialTokenPlus;

			// remove common false positives
			if (normalizedMatch.Any(token => token.HasCategory(CategoriesIgnoredAny))
				|| normalizedMatch.All(token => token.HasCategory(CategoriesIgnoredAll)))
			{
				return null;
			}

			// Uses the normalized last token; a last token of eleven characters rejects the match
			// however short the earlier tokens are.
			if (normalizedMatch.Last().Text.Length > 10)
			{
				return null;
			}

			// After singularizing, the combined text must equal its uppercase form, so any
			// remaining lowercase letter in any token rejects the match.
			if (normalizedMatch.GetCombinedTextNormalized() != normalizedMatch.GetCombinedTextNormalized().ToUpper())
			{
				return null;
			}

			// Only inside tables is a match directly preceded by "(" or directly followed by ")"
			// skipped.
			if (!matchTokens.IsOutsideOfTable())
			{
				var isContentInsideParens = firstTokenInMatch.Previous != null && firstTokenInMatch.Previous.IsTextEqual("(");
				var hasParenAfterContent = lastTokenInMatch.Next != null && lastTokenInMatch.Next.IsTextEqual(")");
				if (isContentInsideParens || hasParenAfterContent)
				{
					return null;
				}
			}

			// persist this match via the UnknownAbbreviationAggregator unless it has already been recognized as a known abbreviation elsewhere
			if (UnknownAbbreviationAggregator.AbbreviationExists(matchTokens)
				|| KnownAbbreviations.Contains(matchTokens))
			{
				return null;
			}
			else if (ReferencesManager != null)
			{
				// A reference for the first token whose node has an older or younger sibling marks
				// the text as one of several sibling sections.
				var reference = ReferencesManager.GetReferenceFromToken(normalizedMatch.First(tok => tok != null) as ISequentialToken);
				if (reference != null)
				{
					if (reference.Node.HasOlderSibling(true) || reference.Node.HasYoungerSibling(true))
					{
						//Do not capture subsections as unknown abbrevs
						return null;
					}
				}
			}

			{
				IAbbreviation collisionAbbreviation;
				// Returns the aggregator's result only when it is a TokenResult, otherwise null;
				// the colliding abbreviation is not used here.
				return UnknownAbbreviationAggregator.TryAddAbbreviation(normalizedMatch, out collisionAbbreviation) as TokenResult;
			}

		}

		#endregion

		#region Helper Methods
		
		/// <summary>
		/// Starting from the last non-null token, appends the hyphen and the token after it while
		/// HasHyphenatedToken holds, so A-B-C grows from one token to five.
		/// </summary>
		private IEnumerable<ISequentialToken> GetFullHyphenatedTokenGroup(IEnumerable<ISequentialToken> match)
		{
			var hyphenatedMatch = new List<ISequentialToken>();
			hyphenatedMatch.AddRange(match);
			var lastToken = hyphenatedMatch.Last(tok => tok != null);
			while (HasHyphenatedToken(lastToken))
			{
				hyphenatedMatch.Add(lastToken.Next);
				hyphenatedMatch.Add(lastToken.Next.Next);
				lastToken = hyphenatedMatch.Last();
			}

			return hyphenatedMatch;
		}

		/// <summary>
		/// Only the last non-null token can change. If its text is not already uppercase, it is
		/// replaced at the end of the list by a new token with the same Id and categories, whose
		/// text has possessive and plural endings removed and is then singularized.
		/// </summary>
		private IEnumerable<IToken> GetNormalizedTokens(IEnumerable<IToken> match)
		{
			var normalizedMatch = new List<IToken>();
			normalizedMatch.AddRange(match);
			var lastToken = normalizedMatch.Last(tok => tok != null);
			
			var originalText = lastToken.Text;
			if (originalText != originalText.ToUpper()) {
				var singularTerm = originalText.RemovePossessivesAndSingularPlural();
				singularTerm = singularTerm.Singularize();
				var singularToken = new SequentialTokenPlus {Id = lastToken.Id, Text = singularTerm};
				singularToken.AddCategories(lastToken.Categories);
				normalizedMatch.Remove(lastToken);
				normalizedMatch.Add(singularToken);
			}

			return normalizedMatch;
		}

		/// <summary>
		/// True only when the next token is a hyphen, no whitespace separates the token, the hyphen
		/// and the token after it, and all three sit on one line; a spaced "A - B" does not join.
		/// </summary>
		private bool HasHyphenatedToken(ISequentialToken token)
		{
			if (token == null || token.Next == null || !token.Next.Text.IsHyphen())
			{
				return false;
			}

			ISequentialToken dash = token.Next;
			ISequentialToken nextToken = dash.Next;

			// ensure there are no gaps between the hyphen and the affixes
			bool isHyphenContinuous = !token.HasWhiteSpaceAfter
				&& !dash.HasWhiteSpaceBefore
				&& !dash.HasWhiteSpaceAfter
				&& nextToken != null
				&& !nextToken.HasWhiteSpaceBefore;

			return  isHyphenContinuous
				&& nextToken != null
				&& token.LineNumber == dash.LineNumber
				&& token.LineNumber == nextToken.LineNumber;
		}

		/// <summary>
		/// Rejects the token when the caller's predicate marks its section invalid, when the
		/// previous token on the same line is a Surname, or when the paragraph check passes for
		/// every token, meaning no word lacks the Uppercase category, as in an all-caps heading.
		/// </summary>
		private bool TokenIsInValidLocation(ISequentialToken token)
		{
			if (IsInvalidDocumentSectionToken != null && IsInvalidDocumentSectionToken(token))
			{
				return false;
			}

			ISequentialToken previousToken = token.Previous;
			if (previousToken != null
				&& previousToken.LineNumber == token.LineNumber
				&& previousToken.HasCategory(PreviousTokenCategoriesIgnored))
			{
				return false;
			}

			Predicate<ISequentialToken> testLowercaseWord = t => !t.HasCategory("Word") || t.HasCategory("Uppercase");
			if (Shared.AllParagraphTokensMeetCriteria(token, testLowercaseWord))
			{
				return false;
			}

			return true;
		}

		#endregion
	}

	/// <summary>
	/// Only to be used by <see cref="UnknownAbbreviationMatcher"/>
	/// </summary>
	internal class UnknownAbbreviationSequenceMatcher : SequenceMatcherBase
	{
		#region Properties

		protected override IEnumerable<string> Patterns => MicroDictionaries.Shared.AbbreviationUnknownPatterns;

		#endregion

		#region GetComparer

		

		/// <summary>
		/// Pattern tokens named TwoOrMoreUppercase, TwoOrMoreMixedCase or Contraction, matched
		/// without regard to case, become comparers for that category with a minimum of two and no
		/// upper limit. Other pattern tokens tagged Uppercase accept punctuation followed by an
		/// Uppercase token, and the rest use the base comparer.
		/// </summary>
		protected override ITokenComparerPlus GetComparer(ISequentialToken patternToken, int comparerCount)
		{
			ITokenComparerPlus comparer;
			if (string.Compare(patternToken.Text, "TwoOrMoreUppercase", StringComparison.OrdinalIgnoreCase) == 0)
			{
				comparer = new TextLengthComparer("Uppercase", 2, int.MaxValue, false);
			}
			else if (string.Compare(patternToken.Text, "TwoOrMoreMixedCase", StringComparison.OrdinalIgnoreCase) == 0)
			{
				comparer = new TextLengthComparer("MixedCase", 2, int.MaxValue, false);
			}
			else if (string.Compare(patternToken.Text, "Contraction", StringComparison.OrdinalIgnoreCase) == 0)
			{
				comparer = new TextLengthComparer("Contraction", 2, int.MaxValue, false);
			}
			else if (patternToken.HasCategory("Uppercase"))
			{
				comparer = new AnyPunctuationFollowedByCategory("Uppercase", true);
			}
			else
			{
				comparer = base.GetComparer(patternToken, comparerCount);
			}
			return comparer;
		}

		#endregion
		
	}
}
