/*
 * Classifies references in a document and prunes the reference hierarchy. Static and instance
 * predicates decide from a reference's categories, its number and its neighbouring tokens whether
 * a number is really a table value, a ratio, a fraction, a name initial, legislation, a phone
 * number or a range. Other members find section headings next to a reference, apply category sets
 * over ReferencesHierarchy and ReferencesInDocument, and bound a target's description text.
 * Neighbour checks use TokenReferenceMap to tell whether a token begins another reference. The
 * pruning methods remove nodes and return how many they removed.
 */
using System;

namespace Symenex.DocumentAnalysis.Core.References.Raw.Cache
{
	/// <summary>
	/// A manager for references in a document.
	/// </summary>
	public partial class ReferencesManager
	{
		#region Methods
		/// <summary>
		/// Returns true if a numeric reference inside of a table is probably
		/// a value of the table rather than a section number:
		/// an undecorated number whose cluster lacks sufficient directions,
		/// or a decimal that is below one or inline.
		/// </summary>
		public static bool IsReferenceProbablyATableValue(Reference reference)
		{
			// Anything other than a numeric reference inside a table that is not of type
			// TargetAuto falls through to false, including a null reference.
			if (reference != null && reference.InTable && reference.Type != Reference.ReferenceType.TargetAuto && reference.HasCategory(TokenNumber.NumberCategories))
			{
				bool isProbablyValue = false;
				// An undecorated number counts as a table value unless it belongs to a cluster
				// that reports sufficient directions for it.
				if (reference.Number.NumberIsUndecorated)
				{
					if (reference.Cluster == null || !reference.Cluster.HasSufficientDirections(reference, true, true))
					{
						isProbablyValue = true;
					}
				}
				else if (reference.HasCategory("Decimal"))
				{
					// The comparison is strict, so 0.5 counts as a value but 1.0 and 1.1 do not; a
					// decimal of 1 or more still counts if it is inline.
					if (NumberValueBelowMinimum(reference))
					{
						isProbablyValue = true;
					}

					// If this decimal is Inline, it is a complete reference
					// such as 1.1 Factor is not an important inline value.
					else if (reference.Inline)
					{
						isProbablyValue = true;
					}
				}

				if (isProbablyValue)
				{
					return true;
				}
			}

			return false;
		}

		/// <summary>
		/// Returns true if the reference has the category RedundantNumber.
		/// Previously this process relied upon only the number,
		/// the decimal places, and whether or not the number began a
		/// text line independent of all other references.
		/// This method often returned true for higher level references
		/// which were not part of an ordered list that had both higher
		/// and lower references.
		/// Due to the nuanced nature of this logic, this process was moved into a category applied using the mark-up
		/// text files.
		/// </summary>
		public static bool ReferenceIsRedundantNumbering(Reference reference, bool checkForDirections)
		{

			// Only references already carrying the RedundantNumber category, which comes from the
			// mark-up files, can return true.
			if 
			(
				reference != null
				&& reference.HasCategory("RedundantNumber")
			)
			{
				bool isProbablyRedundantNumbering = false;
				// When checkForDirections is false the category alone decides; when it is true, a
				// reference whose cluster has sufficient directions is kept as real numbering.
				if (!checkForDirections || reference.Cluster == null || !reference.Cluster.HasSufficientDirections(reference, true, true))
				{
					isProbablyRedundantNumbering = true;
				}

				if (isProbablyRedundantNumbering)
				{
					return true;
				}
			}

			return false;
		}

		protected bool TargetFormatExists(Reference referenceToProcess)
		{
			if (referenceToProcess != null)
			{
				// A null lookup means no references are indexed under this number's format in
				// ReferencesByFormat.
				ReferencesById referencesById = ReferencesByFormat.Get(referenceToProcess.Number.Format);
				if (referencesById != null)
				{
					return true;
				}
			}

			return false;
		}

		protected bool TargetPrimitiveFormatDoesNotExist(Reference referenceToProcess)
		{
			if (referenceToProcess != null)
			{
				// This is the inverse test, done on the primitive format and
				// ReferencesByPrimitiveFormat; a null reference gives false, not true.
				ReferencesById referencesById = ReferencesByPrimitiveFormat.Get(referenceToProcess.Number.FormatPrimitive);
				if (referencesById == null)
				{
					return true;
				}
			}

			return false;
		}

		protected bool ReferenceMeetsMixedNumberAndTextConstraints(Reference referenceToProcess)
		{

			if (referenceToProcess != null)
			{
				// Only references with a mixed character category are constrained, with 99 as the
				// value limit and ReferenceTextLengthMaximumValue as the length limit; all others,
				// including null, pass with true.
				bool hasMixedCharacterCategory = referenceToProcess.HasCategory(ReferenceMixedCharacterCategories);
				if (hasMixedCharacterCategory)
				{
					return referenceToProcess.Number.MeetsValueAndLengthConstraints(99, ReferenceTextLengthMaximumValue);
				}
			}

			return true;
		}

		protected static bool NumberValueBelowMinimum(Reference referenceToProcess)
		{
			if (referenceToProcess.HasCategory(TokenNumber.NumberCategories))
			{
				// The test is strict, so a value of exactly 1 is not below the minimum while 0.99
				// is.
				if (referenceToProcess.Number.Value < Decimal.One)
				{
					return true;
				}
			}

			return false;
		}

		protected bool NumberValueExceedsMaximum(Reference referenceToProcess)
		{
			if (referenceToProcess.HasCategory(TokenNumber.NumberCategories))
			{
				// Only numeric categories are checked, and a value equal to
				// ReferenceNumberMaximumValue still passes.
				if (referenceToProcess.Number.Value > ReferenceNumberMaximumValue)
				{
					return true;
				}
			}

			return false;
		}

		protected bool DecimalPlacesExceeds(Reference referenceToProcess)
		{
			if (referenceToProcess.HasCategory("Decimal"))
			{
				// Only references in the Decimal category are checked, and a count equal to
				// ReferenceNumberDecimalPlaceMaximumValue is allowed.
				if (referenceToProcess.Number.GetNumberOfDecimalPlaces() > ReferenceNumberDecimalPlaceMaximumValue)
				{
					return true;
				}
			}

			return false;
		}

		protected bool ReferenceIsProbablyAnAddress(Reference referenceToProcess)
		{
			if (referenceToProcess != null)
			{
				// All three conditions must hold: the Address category, no decorations as reported
				// by HasDecorations(true, false), and a math number category.
				if (referenceToProcess.HasCategory("Address") && !referenceToProcess.HasDecorations(true, false) && referenceToProcess.HasCategory(TokenNumber.NumberMathCategories))
				{
					return true;
				}
			}

			return false;
		}

		protected bool ReferenceIsProbablyAClause(Reference referenceToProcess)
		{
			if (referenceToProcess != null)
			{
				if (referenceToProcess.HasCategory("ReferenceClause"))
				{
					return true;
				}
			}

			return false;
		}

		protected bool ReferenceIsProbablyNumbering(Reference referenceToProcess)
		{
			if (referenceToProcess != null)
			{
				if (referenceToProcess.HasCategory("Integer"))
				{
					// An integer counts as numbering when it does not sit inline, has text after
					// it and has no keyword.
					if (!referenceToProcess.Inline && referenceToProcess.TokensAfter && !referenceToProcess.HasKeyword())
						return true;
				}
			}

			return false;
		}

		protected bool ReferenceIsProbablyPageNumber(Reference referenceToProcess)
		{
			if (referenceToProcess != null)
			{
				if (referenceToProcess.HasCategory("Integer"))
				{
					// An integer standing alone, with no tokens before or after it, is treated as
					// a page number.
					if (!referenceToProcess.TokensBefore && !referenceToProcess.TokensAfter)
					{
						return true;
					}
				}
			}

			return false;
		}

		protected static bool ReferenceIsProbablyRatio(Reference referenceToProcess)
		{
			if (referenceToProcess != null)
			{
				if (referenceToProcess.HasCategory(TokenNumber.NumberMathCategories) && !referenceToProcess.HasKeyword())
				{
					// Is :250
					if (!referenceToProcess.FirstToken.HasWhiteSpaceBefore)
					{
						// The colon must touch the number, and the previous token must be on the
						// same line, so a colon ending the line above does not make the number a
						// ratio.
						if (referenceToProcess.FirstToken.Previous != null && referenceToProcess.FirstToken.Previous.LineNumber == referenceToProcess.FirstToken.LineNumber)
						{
							// this:250
							if (referenceToProcess.IsPrecededByTokensWithText(":", StringComparison.CurrentCultureIgnoreCase))
							{
								return true;
							}
						}
					}

					// Is 250:
					if (!referenceToProcess.LastToken.HasWhiteSpaceAfter)
					{
						// This mirrors the check above on the right side: the colon must follow
						// with no whitespace and on the same line.
						if (referenceToProcess.LastToken.Next != null && referenceToProcess.LastToken.Next.LineNumber == referenceToProcess.LastToken.LineNumber)
						{
							// 250:this
							if (referenceToProcess.IsFollowedByTokensWithText(":", false, StringComparison.CurrentCultureIgnoreCase))
							{
								return true;
							}
						}
					}

				}
			}

			return false;
		}

		protected static bool ReferenceIsPartOfRatio(Reference referenceToProcess)
		{
			if (referenceToProcess != null)
			{
				if (referenceToProcess.HasCategory(TokenNumber.NumberMathCategories))
				{
					// A : 1
					if (referenceToProcess.LastToken.Next != null)
					{
						// Unlike ReferenceIsProbablyRatio, whitespace and line breaks are not
						// checked here. For "3 to 5", the 3 matches when the token after "to" has
						// the ReferenceNumbering category.
						if (referenceToProcess.LastToken.Next.Text == ":" || referenceToProcess.LastToken.Next.Text == "to")
						{
							Symenex.NaturalLanguageProcessor.ISequentialToken tokenAfter = referenceToProcess.LastToken.Next.Next;
							if (tokenAfter != null && tokenAfter.HasCategory("ReferenceNumbering") && referenceToProcess.HasCategory(TokenNumber.NumberMathCategories))
							{
								return true;
							}
						}
					}

					// 1 : A
					if (referenceToProcess.FirstToken.Previous != null)
					{
						// This mirrors the check above on the left side, for forms such as "B :
						// 2".
						if (referenceToProcess.FirstToken.Previous.Text == ":" || referenceToProcess.FirstToken.Previous.Text == "to")
						{
							Symenex.NaturalLanguageProcessor.ISequentialToken tokenBefore = referenceToProcess.FirstToken.Previous.Previous;
							if (tokenBefore != null && tokenBefore.HasCategory("ReferenceNumbering") && referenceToProcess.HasCategory(TokenNumber.NumberMathCategories))
							{
								return true;
							}
						}
					}
				}
			}

			return false;
		}

		protected bool ReferenceIsProbablyAFraction(Reference referenceToProcess)
		{
			if (referenceToProcess != null)
			{
				if (referenceToProcess.HasCategory(TokenNumber.NumberMathCategories))
				{
					// A / 1
					if (referenceToProcess.FirstToken.Previous != null)
					{
						// Only the directly adjacent token is checked, so in "3/4" both the 3 and
						// the 4 are treated as fractions.
						if (referenceToProcess.FirstToken.Previous.Text == "/")
						{
							return true;
						}
					}

					// 1 / A
					if (referenceToProcess.LastToken.Next != null)
					{
						if (referenceToProcess.LastToken.Next.Text == "/")
						{
							return true;
						}
					}
				}
			}

			return false;
		}

		protected bool ReferenceIsProbablyAName(Reference referenceToProcess)
		{
			if (referenceToProcess != null)
			{
				// John A. Doe & Jane A. Doe
				if (referenceToProcess.HasCategory("NameInitial") && referenceToProcess.HasTrailingPeriod())
				{
					// &
					// John & Jane
					for (Symenex.NaturalLanguageProcessor.ISequentialToken tokenBefore = referenceToProcess.FirstToken.Previous;
						tokenBefore != null;
						tokenBefore = tokenBefore.Previous)
					{
						// The backward scan stays on the reference's line, so a name word at the
						// end of the line above is not considered.
						if (tokenBefore.LineNumber != referenceToProcess.FirstToken.LineNumber)
						{
							break;
						}

						// In "John A. Doe" the reference "A." matches here once the scan reaches
						// "John", which is capitalized and carries a name category.
						if (tokenBefore.HasCategory("Capitalized") && tokenBefore.HasCategory(CategoriesThatIndicateAName))
						{
							return true;
						}

						// Punctuation such as "&" is passed over, which lets "Jane & A." still
						// reach "Jane"; the first other word that is not a name ends the scan.
						if (!Symenex.Common.StringHelper.IsPunctuation(tokenBefore.Text))
						{
							break;
						}
					}

					// Only check later tokens here if
					// We aren't checking the next numbering,
					// and we aren't checking a starting value.
					// Otherwise, we will end up with erroneous
					// matches like 1. President Obama.
					if (referenceToProcess.ParagraphStart && referenceToProcess.HasTypeWithStartingValue())
					{
						return false;
					}
					// The forward scan mirrors the backward one but also accepts Uppercase tokens,
					// and it is skipped for paragraph-start references that have a starting value.
					for (Symenex.NaturalLanguageProcessor.ISequentialToken tokenAfter = referenceToProcess.LastToken.Next;
						tokenAfter != null;
						tokenAfter = tokenAfter.Next)
					{
						if (tokenAfter.LineNumber != referenceToProcess.LastToken.LineNumber)
						{
							break;
						}

						if (tokenAfter.HasCategory("Capitalized") || tokenAfter.HasCategory("Uppercase"))
						{
							if (tokenAfter.HasCategory(CategoriesThatIndicateAName))
							{
								return true;
							}
						}

						if (!Symenex.Common.StringHelper.IsPunctuation(tokenAfter.Text))
						{
							break;
						}
					}
				}
			}

			return false;
		}

		protected bool ReferenceIsProbablyLegislation(Reference referenceToProcess)
		{

			if (referenceToProcess != null)
			{
				// Legislation is a Decimal, but rarely should have reference formats
				if (referenceToProcess.HasCategory("Legislation"))
				{
					// Is 350.50 referenced as Title 350 or Section 350.50
					Symenex.NaturalLanguageProcessor.ISequentialToken tokenBefore = referenceToProcess.FirstToken.Previous;
					// A neighbouring Legislation token only counts when TokenReferenceMap holds no
					// reference for it, for example the "Title" in "Title 350".
					if (tokenBefore != null && tokenBefore.HasCategory("Legislation"))
					{
						Reference referenceBefore = TokenReferenceMap.Get(tokenBefore);
						if (referenceBefore == null)
						{
							return true;
						}
					}

					Symenex.NaturalLanguageProcessor.ISequentialToken tokenAfter = referenceToProcess.LastToken.Next;
					if (tokenAfter != null && tokenAfter.HasCategory("Legislation"))
					{
						Reference referenceAfter = TokenReferenceMap.Get(tokenAfter);
						if (referenceAfter == null)
						{
							return true;
						}
					}
				}
			}

			return false;
		}

		protected bool ReferenceIsProbablyPhoneNumber(Reference referenceToProcess)
		{

			if (referenceToProcess != null)
			{
				if (referenceToProcess.HasCategory(TokenNumber.NumberMathCategories))
				{
					// Preceded by part of a phone number
					if (referenceToProcess.FirstToken.Previous != null)
					{
						// Only the immediately adjacent tokens are inspected, so a phone-number
						// part two tokens away is missed.
						if (referenceToProcess.FirstToken.Previous.HasCategory("PhoneNumber"))
						{
							return true;
						}
					}

					// Followed by part of a phone number
					if (referenceToProcess.LastToken.Next != null)
					{
						if (referenceToProcess.LastToken.Next.HasCategory("PhoneNumber"))
						{
							return true;
						}
					}
				}
			}

			return false;
		}

		protected bool ReferenceIsProbablyRange(Reference referenceToProcess)
		{
			if (referenceToProcess != null)
			{
				// "-1 to -67 degrees fahrenheit" "loans of between .6 to 5000 dollars"
				// Has a hyphen before or after
				if (referenceToProcess.HasCategory("Decimal"))
				{
					// Preceded by a hyphen
					if (referenceToProcess.FirstToken.Previous != null)
					{
						// For "-1 to -67" the 1 matches because the hyphen string comes just
						// before it; the text is compared as a whole against HyphenStrings.
						if (Symenex.Common.StringHelper.HyphenStrings.Contains(referenceToProcess.FirstToken.Previous.Text))
						{
							return true;
						}
					}

					// Followed by a hyphen
					if (referenceToProcess.LastToken.Next != null)
					{
						if (Symenex.Common.StringHelper.HyphenStrings.Contains(referenceToProcess.LastToken.Next.Text))
						{
							return true;
						}
					}
				}
			}

			return false;
		}

		protected bool ReferenceIsPrecededByHyphenAndReference(Reference referenceToProcess, bool whiteSpaceBeforeHyphenMustBeThis, bool whiteSpaceAfterHyphenMustBeThis, bool precedingReferenceMustBeStartingValue)
		{

			// Both whitespace flags on the hyphen must equal the requested values exactly, so "1 -
			// 5" matches with (true, true) and "1-5" only with (false, false).
			if (referenceToProcess?.FirstToken.Previous != null)
			{
				if (Symenex.Common.StringHelper.HyphenStrings.Contains(referenceToProcess.FirstToken.Previous.Text))
				{
					Symenex.NaturalLanguageProcessor.ISequentialToken tokenHyphenBefore = referenceToProcess.FirstToken.Previous;
					if (tokenHyphenBefore.HasWhiteSpaceBefore == whiteSpaceBeforeHyphenMustBeThis && tokenHyphenBefore.HasWhiteSpaceAfter == whiteSpaceAfterHyphenMustBeThis)
					{
						// Only the token directly before the hyphen is looked up, so the preceding
						// reference must end right at the hyphen.
						Reference referenceBefore = TokenReferenceMap.Get(tokenHyphenBefore.Previous);
						if (referenceBefore != null)
						{
							if (precedingReferenceMustBeStartingValue == false || referenceBefore.HasTypeWithStartingValue())
							{
								return true;
							}
						}
					}
				}
			}

			return false;
		}

		protected bool ReferenceIsFollowedByHyphenAndReference(Reference referenceToProcess, bool whiteSpaceBeforeHyphenMustBeThis, bool whiteSpaceAfterHyphenMustBeThis, bool referenceMustBeStartingValue)
		{

			// This mirrors ReferenceIsPrecededByHyphenAndReference on the right side, looking up
			// the token directly after the hyphen.
			if (referenceToProcess?.LastToken.Next != null)
			{
				if (Symenex.Common.StringHelper.HyphenStrings.Contains(referenceToProcess.LastToken.Next.Text))
				{
					Symenex.NaturalLanguageProcessor.ISequentialToken tokenHyphenAfter = referenceToProcess.LastToken.Next;
					if (tokenHyphenAfter.HasWhiteSpaceBefore == whiteSpaceBeforeHyphenMustBeThis && tokenHyphenAfter.HasWhiteSpaceAfter == whiteSpaceAfterHyphenMustBeThis)
					{
						Reference referenceAfter = TokenReferenceMap.Get(tokenHyphenAfter.Next);
						if (referenceAfter != null)
						{
							if (referenceMustBeStartingValue == false || referenceAfter.HasTypeWithStartingValue())
							{
								return true;
							}
						}
					}
				}
			}

			return false;
		}

		protected bool ReferenceIsFollowedByReference(Reference reference)
		{

			if (reference?.LastToken.Next != null)
			{
				// Only the immediately next token is looked up, so punctuation between two
				// references makes this false.
				Reference referenceAfter = TokenReferenceMap.Get(reference.LastToken.Next);
				if (referenceAfter != null)
				{
					return true;
				}
			}

			return false;
		}

		protected bool ReferenceIsAdjacentToHyphenAndReference(Reference referenceToProcess)
		{
			if (referenceToProcess != null)
			{
				// Only hyphens with whitespace on both sides count, and the neighbouring reference
				// need not have a starting value.
				if (ReferenceIsPrecededByHyphenAndReference(referenceToProcess, true, true, false))
				{
					return true;
				}

				if (ReferenceIsFollowedByHyphenAndReference(referenceToProcess, true, true, false))
				{
					return true;
				}
			}

			return false;
		}

		protected bool ReferenceIsFollowedByIgnoredText(Reference referenceToProcess, System.Collections.Generic.HashSet<string> categoriesToIgnore)
		{

			if (referenceToProcess != null && categoriesToIgnore != null)
			{
				// The reference must carry one of the ignore categories before any following text
				// is read.
				if (referenceToProcess.HasCategory(categoriesToIgnore))
				{
					// A length of zero or less turns the check off; otherwise that many tokens
					// after the reference are joined with spaces.
					int ignoredTextFollowingLongestLength = ReferenceNotFoundIgnoredTextFollowingLongestLength;
					if (ignoredTextFollowingLongestLength > 0)
					{
						System.Collections.Generic.List<Symenex.NaturalLanguageProcessor.ISequentialToken> tokensAfter = RetrievedTokens.GetTokens(referenceToProcess.LastToken.Next, true, ignoredTextFollowingLongestLength);
						if (tokensAfter != null)
						{
							string combinedText = Symenex.NaturalLanguageProcessor.TokenHelper.GetCombinedText(tokensAfter, " ");
							if (!String.IsNullOrEmpty(combinedText))
							{
								System.Collections.Generic.IEnumerable<string> ignoredTextFollowing = Symenex.NaturalLanguageProcessor.MicroDictionaries.Shared.ReferenceNotFoundIgnoredTextFollowing;
								foreach (string ignoredText in ignoredTextFollowing)
								{
									// The match is a case-insensitive substring search, so a
									// dictionary phrase found anywhere within the joined text
									// counts.
									if (combinedText.IndexOf(ignoredText, 0, StringComparison.OrdinalIgnoreCase) >= 0)
									{
										return true;
									}
								}
							}
						}
					}
				}
			}

			return false;
		}

		public References GetMatchingPrecedingSectionHeadingReference(Reference reference, bool stopOnFirstMatch)
		{
			if (reference != null)
			{
				References foundReferences = null;
				// The preceding word has its plural and possessive forms removed and is matched
				// against heading endings; each candidate is then confirmed by comparing its
				// description tokens with the text before the reference.
				Symenex.DocumentAnalysis.Core.Common.Plus.ISequentialTokenPlus tokenBefore = reference.GetPrecedingToken(false, true);
				if (tokenBefore != null && !String.IsNullOrEmpty(tokenBefore.Text))
				{
					ReferencesById referencesById = ReferenceSectionHeadings.GetWithEnding(Symenex.NaturalLanguageProcessor.NaturalWordHelper.RemovePluralAndPossessive(tokenBefore.Text));
					if (referencesById != null)
					{
						foundReferences = new References();
						foreach (Reference referenceTarget in referencesById.Values)
						{
							if (referenceTarget != null)
							{
								if (ReferenceCommon.MatchesPrecedingTokens(reference.FirstToken, referenceTarget.DescriptionTokens, true, true, StringComparison.OrdinalIgnoreCase))
								{
									foundReferences.Add(referenceTarget);
									if (stopOnFirstMatch)
									{
										break;
									}
								}
							}
						}
					}
				}

				// The result is null when there is no usable preceding token or no heading matches
				// the word, and an empty collection when candidates exist but none of them match.
				return foundReferences;
			}

			return null;
		}

		public bool HasPrecedingSectionHeadingReference(Reference reference)
		{
			References foundReferences = GetMatchingPrecedingSectionHeadingReference(reference, true);
			// A null result makes the lifted comparison false, so a null reference gives false
			// here.
			if (foundReferences?.Count > 0)
			{
				return true;
			}

			return false;
		}

		public References GetMatchingFollowingSectionHeadingReference(Reference reference, bool stopOnFirstMatch, bool removePluralPossessive)
		{
			// When the next token starts another reference, no heading search is done and null is
			// returned.
			if (reference != null && !ReferenceIsFollowedByReference(reference))
			{
				References foundReferences = null;
				Symenex.DocumentAnalysis.Core.Common.Plus.ISequentialTokenPlus tokenAfter = reference.GetFollowingToken(false, true);
				if (tokenAfter != null && !string.IsNullOrEmpty(tokenAfter.Text))
				{
					// This mirrors the preceding search, matching the cleaned following word
					// against heading beginnings and then confirming against the tokens after the
					// reference.
					ReferencesById referencesById = ReferenceSectionHeadings.GetWithStarting(Symenex.NaturalLanguageProcessor.NaturalWordHelper.RemovePluralAndPossessive(tokenAfter.Text));
					if (referencesById != null)
					{
						foundReferences = new References();
						foreach (Reference referenceTarget in referencesById.Values)
						{
							if (referenceTarget != null)
							{
								if (ReferenceCommon.MatchesFollowingTokens(reference.LastToken, referenceTarget.DescriptionTokens, true, true, StringComparison.OrdinalIgnoreCase))
								{
									foundReferences.Add(referenceTarget);
									if (stopOnFirstMatch)
									{
										break;
									}
								}
							}
						}
					}
				}

				return foundReferences;
			}

			return null;
		}

		public bool HasFollowingSectionHeadingReference(Reference reference)
		{
			References foundReferences = GetMatchingFollowingSectionHeadingReference(reference, true, true);
			if (foundReferences?.Count > 0)
			{
				return true;
			}

			return false;
		}

		public bool IsAdjacentToSectionHeading(Reference reference)
		{
			// The preceding side is checked first, and a match there skips the following lookup.
			if (HasPrecedingSectionHeadingReference(reference))
			{
				return true;
			}

			if (HasFollowingSectionHeadingReference(reference))
			{
				return true;
			}

			return false;
		}

		public void ApplyReferenceTargetCategories()
		{
			// Untyped targets are left alone. Inline targets get ReferenceListnumManualCategories
			// and indented ones get ReferenceListManualCategories.
			System.Collections.Generic.List<Reference> allTargetReferences = ReferencesHierarchy.GetReferencesById();
			if (allTargetReferences != null)
			{
				foreach (Reference referenceTarget in allTargetReferences)
				{
					if (referenceTarget != null)
					{
						if (referenceTarget.Typed)
						{
							System.Collections.Generic.HashSet<string> categoriesToApply = ReferenceListnumManualCategories;
							if (!referenceTarget.Inline)
							{
								categoriesToApply = ReferenceListManualCategories;
							}

							referenceTarget.AddCategory(categoriesToApply);
						}
					}
				}
			}
		}

		public void ApplyReferenceSectionKeywordCategories()
		{
			foreach (Reference reference in ReferencesInDocument.References)
			{
				if (reference != null)
				{
					if (reference.Typed)
					{
						if (reference.HasKeyword())
						{
							// Only whether any target carries the keyword matters here; Int16.MaxValue sets
							// the count requested.
							ReferencesById referenceTargets = GetReferenceTargetsWithKeyword(reference.Keyword, Int16.MaxValue);
							if (referenceTargets != null)
							{
								// This is only reached for typed references with a keyword for
								// which GetReferenceTargetsWithKeyword returned a non-null set.
								reference.AddCategoryIfCategoriesExist(ReferenceKeywordCategories, ReferenceSectionKeywordCategories);
							}
						}
					}
				}
			}
		}

		/// <summary>
		/// The target categories are applied before the section keyword categories.
		/// </summary>
		public void ApplyReferenceCategories()
		{
			ApplyReferenceTargetCategories();
			ApplyReferenceSectionKeywordCategories();
		}
		public void ApplyReferenceSectionHeadingCategories()
		{
			// When the keyword file yields no categories, nothing is applied.
			Symenex.DocumentAnalysis.Core.SectionHeadings.Cache.SectionHeadingsManager sectionHeadingsManager = new Symenex.DocumentAnalysis.Core.SectionHeadings.Cache.SectionHeadingsManager("Section Heading Category Keywords.tsv");
			if (sectionHeadingsManager.ComparerCachesByCategory.Count > 0)
			{
				foreach (Reference reference in ReferencesInDocument.References)
				{
					if (reference != null)
					{
						foreach (Symenex.DocumentAnalysis.Core.SectionHeadings.Cache.SectionHeadingComparerCache comparerCache in sectionHeadingsManager.ComparerCachesByCategory.Values)
						{
							foreach (System.Collections.Generic.List<Symenex.DocumentAnalysis.Core.SectionHeadings.Cache.SectionHeadingsComparer> comparers in comparerCache.Values)
							{
								foreach (Symenex.DocumentAnalysis.Core.SectionHeadings.Cache.SectionHeadingsComparer sectionHeadingsComparer in comparers)
								{
									// Every comparer in every category is tested against each
									// reference, so the work grows with references times
									// comparers, and one reference can gain comparers under
									// several categories.
									if (sectionHeadingsComparer.IsMatch(reference.DescriptionTokens))
									{
										reference.DescriptionTokens.AddComparer(sectionHeadingsComparer.Category, sectionHeadingsComparer);
									}
								}
							}
						}
					}
				}
			}
		}

		public bool IsReferencePrecededByReference(Reference reference, Reference referenceTarget, bool ignorePunctuation = true)
		{
			if (reference != null && referenceTarget != null)
			{
				Symenex.NaturalLanguageProcessor.ISequentialToken tokenBefore;
				if (ignorePunctuation)
				{
					// With ignorePunctuation, the walk goes back over punctuation so that "1.1
					// (a)" style gaps are crossed; otherwise only the immediately previous token
					// is used.
					tokenBefore = ReferenceCommon.ReverseWhile(reference.FirstToken, new ReferenceCommon.TokenRequirementsMet(ReferenceCommon.IsPunctuation));
				}
				else
				{
					tokenBefore = reference.FirstToken.Previous;
				}

				// referenceTarget is only null-checked; any reference found before the reference
				// gives true.
				Reference referenceBefore = TokenReferenceMap.Get(tokenBefore);
				if (referenceBefore != null)
				{
					return true;
				}
			}

			return false;
		}

		protected Symenex.NaturalLanguageProcessor.ISequentialToken GetTokenLimit(Reference reference, Reference referenceTarget)
		{
			Symenex.NaturalLanguageProcessor.ISequentialToken limitTokenFirst = null;
			// The limit starts at the referring reference's own first token when it comes after
			// the target by Id and is not directly preceded by another reference.
			if (reference != null && reference.Id > referenceTarget.Id && IsReferencePrecededByReference(reference, referenceTarget, true) == false)
			{
				// To catch cases where:
				// "Sec. 1.
				// "Sec. 1."
				limitTokenFirst = reference.FirstToken;
			}

			// Get the next Reference to ensure that we don't end up with the rest of the text.
			References referencesAfter = GetReferenceTargetsInParagraph(referenceTarget, ReferenceNavigation.Direction.Below, 2);
			// Two candidates are fetched so that a second one can replace the first when the first
			// is unusable; references in the same paragraph below the target are tried before the
			// hierarchy.
			if ((referencesAfter == null || referencesAfter.Count == 0))
			{
				referencesAfter = GetNextReferencesInHierarchy(referenceTarget, 2);
			}

			if (referencesAfter.Count > 0)
			{
				Reference nextReference = referencesAfter[0];
				// A candidate only replaces the current limit when it starts earlier, comparing
				// adjusted token Ids.
				if (limitTokenFirst == null || ReferenceCommon.GetAdjustedId(nextReference.FirstToken.Id) < ReferenceCommon.GetAdjustedId(limitTokenFirst.Id))
				{
					// A candidate that starts right after the target, for example "(a)" directly
					// after "1.", would give an empty description, so the second candidate or none
					// is used instead.
					if (referenceTarget.LastToken.Next != null && referenceTarget.LastToken.Next.Id == nextReference.FirstToken.Id)
					{
						if (referencesAfter.Count > 1)
						{
							nextReference = referencesAfter[1];
						}
						else
						{
							nextReference = null;
						}
					}

					// Don't use numbers which are shared.
					if (IsReferencePrecededByReference(nextReference, referenceTarget, true))
					{
						if (referencesAfter.Count > 1)
						{
							nextReference = referencesAfter[1];
						}
						else
						{
							nextReference = null;
						}
					}

					// The limit is only moved when a candidate remains and it does not begin at
					// the target's last token.
					if (nextReference != null && referenceTarget.LastToken != null && referenceTarget.LastToken.Id != nextReference.FirstToken.Id)
					{
						limitTokenFirst = nextReference.FirstToken;
					}
				}
			}

			// A null limit leaves the description bounded only by punctuation and the token count.
			return limitTokenFirst;
		}

		public System.Collections.Generic.List<Symenex.NaturalLanguageProcessor.ISequentialToken> GetReferenceDescription(Reference reference, Reference referenceTarget, int maximumNumberOfTokensToGet)
		{
			System.Collections.Generic.List<Symenex.NaturalLanguageProcessor.ISequentialToken> referenceDescriptionTokens = null;
			if (referenceTarget != null)
			{
				// The description starts after any invalid starting tokens that follow the target,
				// and it stops before the limit token.
				Symenex.NaturalLanguageProcessor.ISequentialToken limitTokenFirst = GetTokenLimit(reference, referenceTarget);

				Symenex.NaturalLanguageProcessor.ISequentialToken tokenFirst = ReferenceCommon.SkipWhile(referenceTarget.LastToken.Next, new ReferenceCommon.TokenRequirementsMet(Reference.IsInvalidReferenceDescriptionStartingToken));
				// Inline targets stop at ending punctuation; indented targets also use list
				// categories and stylized punctuation to end the description.
				if (referenceTarget.Inline)
				{
					// There may be titles with punctuation at the end,
					// so we don't adjust the max number of tokens to
					// retrieve here
					referenceDescriptionTokens = RetrievedTokens.GetFollowingTokensUpTo(tokenFirst, limitTokenFirst, ReferenceCommon.ReferenceEndingPunctuation, true, false, maximumNumberOfTokensToGet);
				}
				else
				{
					referenceDescriptionTokens = RetrievedTokens.GetDescription(tokenFirst, limitTokenFirst, ReferenceListManualCategories, ReferenceCommon.ReferenceEndingPunctuationStylized, ReferenceCommon.ReferenceEndingPunctuation, false, maximumNumberOfTokensToGet);
				}
			}

			return referenceDescriptionTokens;
		}

		/// <summary>
		/// Collates every child reference by format and removes those in the wrong order.
		/// </summary>
		public int ReconcileReferencesByFormat(bool allowSingleFormatOutlineReferences = true)
		{
			// Returns the count reported by ReconcileChildrenByFormat for the whole hierarchy.
			return ReferenceNode.ReconcileChildrenByFormat(ReferencesHierarchy, allowSingleFormatOutlineReferences);
		}

		public int ReconcileInconsistentInlineChildren(bool allowSingleFormatOutlineReferences = true)
		{
			return ReferenceNode.ReconcileInconsistentInlineChildren(ReferencesHierarchy, allowSingleFormatOutlineReferences);
		}

		public int RemoveSameClusterSiblings()
		{
			References parents = new References();
			int removeCount = 0;
			// Walks the document from its last reference to its first and collects those present
			// in the hierarchy; each one's parent node is processed next.
			for (int i = ReferencesInDocument.Count - 1; i >= 0; i--)
			{
				Reference reference = ReferencesInDocument.GetAt(i);
				if (reference != null)
				{
					if (ReferencesHierarchy.HasReference(reference))
					{
						parents.Add(reference);
					}
				}
			}

			for (int i = 0; i < parents.Count; i++)
			{
				ReferenceNode parent = parents[i].Node.Parent;
				// A parent with several children is reached once per child, and parents with a
				// single child are skipped.
				if (parent.ChildCount > 1)
				{
					removeCount += parent.RemoveChildrenIfInSameCluster();
				}
			}

			return removeCount;
		}

		public int RemoveSameValueSiblings()
		{
			References parents = new References();
			int removeCount = 0;
			for (int i = ReferencesInDocument.Count - 1; i >= 0; i--)
			{
				Reference reference = ReferencesInDocument.GetAt(i);
				if (reference != null)
				{
					if (ReferencesHierarchy.HasReference(reference))
					{
						parents.Add(reference);
					}
				}
			}

			for (int i = 0; i < parents.Count; i++)
			{
				ReferenceNode parent = parents[i].Node.Parent;
				if (parent.ChildCount > 1)
				{
					// Passes true to RemoveChildrenIfAllSiblingsHaveTheSameNumber and adds up the
					// children removed under each parent.
					removeCount += parent.RemoveChildrenIfAllSiblingsHaveTheSameNumber(true);
				}
			}

			return removeCount;
		}

		public int RemoveMisalignedInlineChildren()
		{
			References parents = new References();
			int removeCount = 0;
			for (int i = ReferencesInDocument.Count - 1; i >= 0; i--)
			{
				Reference reference = ReferencesInDocument.GetAt(i);
				if (reference != null)
				{
					if (ReferencesHierarchy.HasReference(reference))
					{
						parents.Add(reference);
					}
				}
			}

			for (int i = 0; i < parents.Count; i++)
			{
				ReferenceNode parent = parents[i].Node.Parent;
				if (parent.ChildCount > 1)
				{
					// Each parent decides for itself which inline children are misaligned; the
					// counts are summed.
					removeCount += parent.RemoveMisalignedInlineChildren();
				}
			}

			return removeCount;
		}

		/// <param name="removeIndented">
		/// Indented references will be removed if only
		/// unnecessary qualifiers exist such as "PageRef".
		/// </param>
		public int RemoveOnlyChildReferences(bool removeIndented = false)
		{
			References parents = new References();
			int removeCount = 0;
			// Unlike the other passes, any reference with a parent node is collected, without
			// checking ReferencesHierarchy.HasReference.
			for (int i = ReferencesInDocument.Count - 1; i >= 0; i--)
			{
				Reference reference = ReferencesInDocument.GetAt(i);
				if (reference != null)
				{
					if (reference.Node.Parent != null)
					{
						parents.Add(reference);
					}
				}
			}

			for (int i = 0; i < parents.Count; i++)
			{
				Reference reference = parents[i];
				ReferenceNode parent = reference.Node.Parent;
				bool removed = false;

				// All invalid indented references have to be inline
				if (removeIndented || reference.Inline)
				{
					// When Children.Count == 0
					if (reference.Node.ChildCount == 0)
					{
						// A leaf that has siblings is removed only if its parent judges it an
						// invalid inline reference. An only child is removed unless it has a
						// keyword or decorations.
						if (parent.ChildCount != 1)
						{
							removed = parent.RemoveIfInvalidInlineReference(reference.Node);
						}
						else if (!reference.HasKeyword() && !reference.HasDecorations(true, false))
						{
							removed = parent.RemoveChild(reference.Node);
						}
					}
					else if (parent.ChildCount != 1)
					{
						// A reference that has children of its own is only considered when it has
						// siblings, so an only child with children is kept.
						removed = parent.RemoveIfInvalidInlineReference(reference.Node);
					}

					if (removed)
					{
						removeCount++;
						// Only indented references, which are reached when removeIndented is true,
						// are flagged as removed for inconsistency.
						if (reference.Inline == false)
						{
							reference.RemovedForInconsistency = true;
						}
					}
				}
			}

			return removeCount;
		}
		#endregion
	}
}
