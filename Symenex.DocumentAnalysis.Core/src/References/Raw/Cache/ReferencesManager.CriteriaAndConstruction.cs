/*
 * Declares the shared search criteria and the category and punctuation sets used across the
 * references manager. It also reports numbering inconsistencies and builds a manager from document
 * inputs. CreateReferencesManager runs a fixed pipeline: load and index references, map them, load
 * clusters, clauses, broken and external references, filter, load targets, then trim the hierarchy
 * and apply categories. TrimHierarchy repeats a series of removal passes until a round removes
 * nothing or five rounds have run.
 */
namespace Symenex.DocumentAnalysis.Core.References.Raw.Cache
{
	#region Using Directives

		using System;
		using System.Collections.Generic;
		using Symenex.Common;
		using Symenex.DocumentAnalysis.Core.Common;
		using Symenex.DocumentAnalysis.Core;
		using ICategoryNames = Symenex.NaturalLanguageProcessor.TokenCategory;
		using Symenex.DocumentAnalysis.Core.Common.Plus;
		using Symenex.NaturalLanguageProcessor;

	#endregion

	public partial class ReferencesManager
	{
		#region Variables

			/// <summary>
			/// These criteria are public static fields, not readonly, and each is one shared
			/// instance, so changing a property on one changes it for every caller. Format|Number
			/// with CriteriaMustAllBeMetForMatch requires both comparisons to match. Where that
			/// setter is absent, the criteria keep whatever default ReferenceSearchCriteria gives.
			/// </summary>
			public static ReferenceSearchCriteria MatchingChildFormatAndNumber = new ReferenceSearchCriteria(
					Reference.ComparisonResult.Format | Reference.ComparisonResult.Number)
				{
					CriteriaMustAllBeMetForMatch = true,
					IncludeCurrentNodeInResult = false,
				};

			public static ReferenceSearchCriteria MatchingChildNumber = new ReferenceSearchCriteria(
					Reference.ComparisonResult.Number)
				{
					IncludeCurrentNodeInResult = false,
				};

			/// <summary>
			/// Differs from MatchingChildFormatAndNumber only by setting SearchDepthMaximum to 0.
			/// </summary>
			public static ReferenceSearchCriteria MatchingFormatAndNumberParent = new ReferenceSearchCriteria(
					Reference.ComparisonResult.Format | Reference.ComparisonResult.Number)
				{
					CriteriaMustAllBeMetForMatch = true,
					IncludeCurrentNodeInResult = false,
					SearchDepthMaximum = 0, // Go up all the levels of parents
				};

			public static ReferenceSearchCriteria MatchingNumberParent = new ReferenceSearchCriteria(
					Reference.ComparisonResult.Number)
				{
					IncludeCurrentNodeInResult = false,
					SearchDepthMaximum = 0, // Go up all the levels of parents
				};

			/// <summary>
			/// Unlike the child and parent criteria, this one and MatchingNumber leave
			/// IncludeCurrentNodeInResult at its default.
			/// </summary>
			public static ReferenceSearchCriteria MatchingFormatAndNumber = new ReferenceSearchCriteria(
					Reference.ComparisonResult.Format | Reference.ComparisonResult.Number)
				{
					CriteriaMustAllBeMetForMatch = true,
				};

			public static ReferenceSearchCriteria MatchingNumber = new ReferenceSearchCriteria(
					Reference.ComparisonResult.Number);

			/// <summary>
			/// Same as MatchingFormatAndNumberParent, with SearchForContextPath turned on.
			/// </summary>
			public static ReferenceSearchCriteria MatchingFormatAndNumberContextPath = new ReferenceSearchCriteria(
					Reference.ComparisonResult.Format | Reference.ComparisonResult.Number)
				{
					CriteriaMustAllBeMetForMatch = true,
					IncludeCurrentNodeInResult = false,
					SearchDepthMaximum = 0, // Go up all the levels of parents
					SearchForContextPath = true,
				};

			/// <summary>
			/// Same as MatchingNumberParent, with SearchForContextPath turned on.
			/// </summary>
			public static ReferenceSearchCriteria MatchingNumberContextPath = new ReferenceSearchCriteria(
					Reference.ComparisonResult.Number)
				{
					IncludeCurrentNodeInResult = false,
					SearchDepthMaximum = 0, // Go up all the levels of parents
					SearchForContextPath = true,
				};

			public const decimal ReferenceNumberMinimumValue = 1m;
			public const decimal ReferenceNumberMaximumValue = 99m;

			public static readonly List<EFieldCode> FieldCodesThatAreNeverReferenceSources = new List<EFieldCode>
			{
				EFieldCode.Ref,
				EFieldCode.Hyperlink,
				EFieldCode.PageRef,
				EFieldCode.IndexEntry, // Index Entry
			};

			public static readonly List<EFontEffect> FontEffectsThatAreNeverReferences = new List<EFontEffect>
			{
				EFontEffect.Superscript,
			};

			/// <summary>
			/// PersonsName appears here, in CategoriesThatAreNeverReferences and in
			/// CategoriesThatIndicateAName. A check against any of these three sets can therefore
			/// match the same token.
			/// </summary>
			public static readonly HashSet<string> CategoriesThatLookLikeReferences = new HashSet<string>
			{
				ICategoryNames.CompanyName,
				ICategoryNames.MeasurementValue,
				ICategoryNames.PersonsName,
				ICategoryNames.UsTimeZone,
				ICategoryNames.UsTimeZonePart,
			};

			public static readonly HashSet<string> CategoriesThatAreNeverReferences = new HashSet<string>
			{
				ICategoryNames.Citation,
				ICategoryNames.FootnoteEndnote,
				ICategoryNames.HeaderFooter,
				ICategoryNames.ListTyped,
				ICategoryNames.Negotiable,
				ICategoryNames.PersonsName,
				ICategoryNames.PhoneNumber,
				ICategoryNames.Toc,
				ICategoryNames.TocTyped,
			};

			public static readonly HashSet<string> CategoriesWithInsufficientDirectionsThatShouldBeIgnored = new HashSet<string>
			{
				ICategoryNames.Integer,
				ICategoryNames.Decimal,
				ICategoryNames.Negotiable,
				ICategoryNames.SingleLetter,
			};

			public static readonly HashSet<string> CategoriesThatShouldBeIgnoredIfSolitarySearchFormat = new HashSet<string>
			{
				ICategoryNames.SingleLetter,
			};

			public static readonly HashSet<string> CategoriesThatCanBeReferenceClusterAdded = new HashSet<string>
			{
				ICategoryNames.ReferenceNumberingAppended,
			};

			public static readonly HashSet<string> CategoriesFollowingAReferenceThatIndicateASource = new HashSet<string>
			{
				ICategoryNames.Preposition,
			};

			public static readonly HashSet<string> CategoriesThatIndicateAName = new HashSet<string>
			{
				ICategoryNames.GivenName,
				ICategoryNames.NameInitial,
				ICategoryNames.NamePrefix,
				ICategoryNames.NameSuffix,
				ICategoryNames.PersonsName,
				ICategoryNames.Surname,
			};

			/// <summary>
			/// Each manual set pairs the general ReferenceManual category with a specific kind.
			/// ReferenceNotFoundManualCategories holds only its own category, and
			/// ReferenceBrokenManualCategories also adds ReferenceBroken.
			/// </summary>
			public static readonly HashSet<string> ReferenceListManualCategories = new HashSet<string>
			{
				ICategoryNames.ReferenceManual, ICategoryNames.ReferenceListManual,
			};

			public static readonly HashSet<string> ReferenceListnumManualCategories = new HashSet<string>
			{
				ICategoryNames.ReferenceManual, ICategoryNames.ReferenceListnumManual,
			};

			public static readonly HashSet<string> ReferenceSectionManualCategories = new HashSet<string>
			{
				ICategoryNames.ReferenceManual, ICategoryNames.ReferenceSectionManual,
			};

			public static readonly HashSet<string> ReferenceNotFoundManualCategories = new HashSet<string>
			{
				ICategoryNames.ReferenceNotFoundManual,
			};

			public static readonly HashSet<string> ReferenceAmbiguousCategories = new HashSet<string>
			{
				ICategoryNames.ReferenceManual, ICategoryNames.ReferenceAmbiguous,
			};

			public static readonly HashSet<string> ReferenceBrokenManualCategories = new HashSet<string>
			{
				ICategoryNames.ReferenceManual, ICategoryNames.ReferenceBroken, ICategoryNames.ReferenceBrokenManual,
			};

			/// <summary>
			/// Starts as a copy of Reference.ReferenceAutoCategories and adds ReferenceAmbiguous
			/// and ReferenceManual. Later changes to the source set are not reflected here.
			/// </summary>
			public static readonly HashSet<string> ReferenceCategories = new HashSet<string>(Reference.ReferenceAutoCategories)
			{
				ICategoryNames.ReferenceAmbiguous,
				ICategoryNames.ReferenceManual,
			};

			public static readonly HashSet<string> ReferenceExternalCategories = new HashSet<string>
			{
				ICategoryNames.ReferenceExternal,
			};

			public static readonly HashSet<string> ReferenceKeywordCategories = new HashSet<string>
			{
				ICategoryNames.ReferenceNumberingKeyword,
			};

			public static readonly HashSet<string> ReferenceSectionKeywordCategories = new HashSet<string>
			{
				ICategoryNames.ReferenceSectionKeyword,
			};

			/// <summary>
			/// This set and the next two hold the same three categories, but they are separate
			/// instances, so editing one leaves the others unchanged.
			/// </summary>
			public static readonly HashSet<string> ReferenceInlineInvalidCategories = new HashSet<string>
			{
				ICategoryNames.MixedLettersAndDigits,
				ICategoryNames.DigitFollowedByLettersAndDigits,
				ICategoryNames.LetterFollowedByDigitsAndLetters,
			};

			public static readonly HashSet<string> ReferenceNoTargetFormatInvalidCategories = new HashSet<string>
			{
				ICategoryNames.MixedLettersAndDigits,
				ICategoryNames.DigitFollowedByLettersAndDigits,
				ICategoryNames.LetterFollowedByDigitsAndLetters,
			};

			public static readonly HashSet<string> ReferenceMixedCharacterCategories = new HashSet<string>
			{
				ICategoryNames.MixedLettersAndDigits,
				ICategoryNames.DigitFollowedByLettersAndDigits,
				ICategoryNames.LetterFollowedByDigitsAndLetters,
			};

			public static readonly HashSet<string> ReferenceBetweenPunctuationIsNotTarget = new HashSet<string>
			{
				",",
			};

			public static readonly HashSet<string> ReferenceFollowingTextIndicatingNonTarget = new HashSet<string>
			{
				",",
				";",
			};

			public static readonly HashSet<string> ReferencePrecedingPunctuationIndicatingChildText = new HashSet<string>
			{
				":",
			};

			/// <summary>
			/// Starts from StringHelper.HyphenCharacters and adds period and colon. A duplicate
			/// character is simply absorbed by the set.
			/// </summary>
			public static readonly HashSet<char> ReferenceTrailingPunctuationIgnored = new HashSet<char>(StringHelper.HyphenCharacters)
			{
				'.',
				':',
			};

			public enum ProcessingStage
			{
				None,
				Indented,
				Inline,
				ParentValidation,
			}

			/// <summary>
			/// Matching uses OrdinalIgnoreCase, so "ID" and "Ill" are found as well.
			/// </summary>
			public static readonly HashSet<string> ReferenceInvalidRomanNumeralText = new HashSet<string>(StringComparer.OrdinalIgnoreCase)
			{
				"id",
				"ill"
			};

			private int _referenceNotFoundIgnoredTextFollowingLongestLength = -1;

		#endregion

		#region Constructors

		/// <summary>
		/// Does no loading. CreateReferencesManager fills a new instance through its load and map
		/// calls.
		/// </summary>
		public ReferencesManager()
		{
		}

		#endregion

		#region Methods

		/// <summary>
		/// Returns an empty result when the hierarchy reports null or no inconsistencies, and null
		/// entries are skipped. IncompatibleFormat is reported as a Warning and the other four
		/// kinds as Error. NonStartingValue goes to the group for formats that do not start with
		/// one, and any unlisted kind falls to default and is dropped.
		/// </summary>
		public ReferenceTypedResults FindInconsistencies()
		{
			var result = new ReferenceTypedResults();
			var referenceInconsistencies = ReferenceNode.GetInconsistencies(ReferencesHierarchy);
			if (referenceInconsistencies != null)
			{
				foreach (var tupleReferenceInconsistency in referenceInconsistencies)
				{
					if (tupleReferenceInconsistency == null)
					{
						continue;
					}

					TokenResult tokenResult;
					switch (tupleReferenceInconsistency.Item2)
					{
						case Reference.Inconsistency.IncompatibleFormat:
							tokenResult = CreateNumberingTokenResult(tupleReferenceInconsistency.Item1,
									MicroEngineGroupNames.GroupsByGroup[EGroupName.NumberingInconsistentIncompatibleFormat].GroupNameId,
									(int) GetReferenceTargetType(tupleReferenceInconsistency.Item1),
									TokenResultSeverity.Warning);
							result.NumberingInconsistentIncompatibleFormat.Add(tokenResult);
							break;

						case Reference.Inconsistency.NonStartingValue:
							tokenResult = CreateNumberingTokenResult(tupleReferenceInconsistency.Item1,
									MicroEngineGroupNames.GroupsByGroup[EGroupName.NumberingInconsistentFormatDoesNotStartWithOne].GroupNameId,
									(int) GetReferenceTargetType(tupleReferenceInconsistency.Item1),
									TokenResultSeverity.Error);
							result.NumberingInconsistentNonStartingValue.Add(tokenResult);
							break;

						case Reference.Inconsistency.OutOfOrder:
							tokenResult = CreateNumberingTokenResult(tupleReferenceInconsistency.Item1,
									MicroEngineGroupNames.GroupsByGroup[EGroupName.NumberingInconsistentOutOfOrder].GroupNameId,
									(int) GetReferenceTargetType(tupleReferenceInconsistency.Item1),
									TokenResultSeverity.Error);
							result.NumberingInconsistentOutOfOrder.Add(tokenResult);
							break;

						case Reference.Inconsistency.Repeated:
							tokenResult = CreateNumberingTokenResult(tupleReferenceInconsistency.Item1,
									MicroEngineGroupNames.GroupsByGroup[EGroupName.NumberingInconsistentRepeated].GroupNameId,
									(int) GetReferenceTargetType(tupleReferenceInconsistency.Item1),
									TokenResultSeverity.Error);
							result.NumberingInconsistentRepeated.Add(tokenResult);
							break;

						case Reference.Inconsistency.SkippedValue:
							tokenResult = CreateNumberingTokenResult(tupleReferenceInconsistency.Item1,
									MicroEngineGroupNames.GroupsByGroup[EGroupName.NumberingInconsistentValueIsSkipped].GroupNameId,
									(int) GetReferenceTargetType(tupleReferenceInconsistency.Item1),
									TokenResultSeverity.Error);
							result.NumberingInconsistentSkippedValue.Add(tokenResult);
							break;

						default:
							break;
					}
				}
			}
			return result;
		}

		// When all references in the document get loaded sometimes they
		// turn out to be after being merged to be completely consistent.
		// Trimming is done by removing references that are either duplicates
		// or where there is a clear consistent ordering.
		public void TrimHierarchy()
		{
			int removedCount;
			var iteration = 0;
			do
			{
				removedCount = 0;
				// Reference types are refreshed at the start of every round, so the passes below
				// see the state left by the previous round's removals.
				UpdateHierarchyReferenceTypes(ReferencesHierarchy.GetChildren(), true);

				// There's no need to remove only children references after the first iteration
				if (iteration == 0)
				{
					// Runs only in round zero, and later rounds skip it.
					var removeOnlyChildCount = RemoveOnlyChildReferences(false);
					if (removeOnlyChildCount > 0)
					{
						removedCount += removeOnlyChildCount;
						// The node map is rebuilt after each pass that removed something, so the
						// next pass does not work from nodes that are gone. Passes that removed
						// nothing skip the rebuild.
						MapHierarchyNodes();
					}
				}

				var reconcileFormatsCount = ReconcileReferencesByFormat(true);
				if (reconcileFormatsCount > 0)
				{
					removedCount += reconcileFormatsCount;
					MapHierarchyNodes();
				}

				var reconcileInconsistentInlineChildrenCount = ReconcileInconsistentInlineChildren(true);
				if (reconcileInconsistentInlineChildrenCount > 0)
				{
					removedCount += reconcileInconsistentInlineChildrenCount;
					MapHierarchyNodes();
				}

				var removeSameClusterSiblingCount = RemoveSameClusterSiblings();
				if (removeSameClusterSiblingCount > 0)
				{
					removedCount += removeSameClusterSiblingCount;
					MapHierarchyNodes();
				}

				var removeSameValueSiblingCount = RemoveSameValueSiblings();
				if (removeSameValueSiblingCount > 0)
				{
					removedCount += removeSameValueSiblingCount;
					MapHierarchyNodes();
				}

				var removeMisalignedInlineChildrenCount = RemoveMisalignedInlineChildren();
				if (removeMisalignedInlineChildrenCount > 0)
				{
					removedCount += removeMisalignedInlineChildrenCount;
					MapHierarchyNodes();
				}

				// Example: if round 0 removes three references and round 1 removes none, two
				// rounds run. If every round removes something, the loop still stops after five
				// rounds, even if more could be removed.
				iteration++;
			} while (removedCount > 0 && (iteration < 5)); // Iterate at most 5 times or until none found

			// Runs even when the last round removed nothing, so the node and reference maps are
			// rebuilt from the final hierarchy.
			MapHierarchyNodes();
			MapHierarchyReferences();
		}

		#endregion

		#region Static methods

		/// <summary>
		/// A null input gives null rather than an exception. ReferenceClusters is used twice: first
		/// for appended references before the indexes are built, then again as clusters after
		/// references and formats are mapped. LoadReferenceTargets receives
		/// ReferencesInDocumentFiltered only after FilterReferencesInDocument has run on
		/// ReferencesInDocument.References. The hierarchy is mapped and then trimmed before any
		/// categories are applied.
		/// </summary>
		public static ReferencesManager CreateReferencesManager(ReferenceInputs referenceInputs)
		{
			if (referenceInputs == null)
			{
				return null;
			}

			var referencesManager = new ReferencesManager();
			referencesManager.LoadReferencesFromDocument(referenceInputs.NumberingTokens);
			referencesManager.LoadAppendedReferences(referenceInputs.ReferenceClusters);
			referencesManager.BuildReferenceIndexes();
			referencesManager.MapDocumentReferences();
			referencesManager.MapDocumentFormats();
			referencesManager.LoadReferenceClusters(referenceInputs.ReferenceClusters);
			referencesManager.LoadReferenceDefinitionClusters(referenceInputs.DefinitionReferences);
			referencesManager.LoadReferenceClauses(referenceInputs.ReferenceClauses);
			referencesManager.LoadReferenceBroken(referenceInputs.BrokenReferences);
			referencesManager.LoadReferenceExternal(referenceInputs.ExternalReferences);
			referencesManager.MapTermInstancesToDefinitions(referenceInputs.TermDefinitions);
			referencesManager.FilterReferencesInDocument(referencesManager.ReferencesInDocument.References);
			referencesManager.LoadReferenceTargets(referencesManager.ReferencesInDocumentFiltered);
			referencesManager.MapHierarchyNodes();
			referencesManager.TrimHierarchy();
			referencesManager.ApplyReferenceCategories();
			referencesManager.ApplyReferenceSectionHeadingCategories();
			return referencesManager;
		}

		/// <summary>
		/// ReferenceEquals tests for null without calling any == overload TokenResult may define.
		/// Only LoadReferencesFromTokenResult runs, so none of the indexing, mapping or trimming
		/// steps of the other overload are applied.
		/// </summary>
		public static ReferencesManager CreateReferencesManager(TokenResult tokenResult)
		{
			if (ReferenceEquals(tokenResult, null))
			{
				return null;
			}

			var referencesManager = new ReferencesManager();
			referencesManager.LoadReferencesFromTokenResult(tokenResult);
			return referencesManager;
		}

		#endregion
	}
}
