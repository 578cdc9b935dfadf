/*
 * Finds phrases that repeat across a token stream and reports places where a nearly identical
 * phrase differs by a few tokens, plus case differences. CreateIndex wraps each token in an
 * InconsistentToken chained to the tokens after it on the same line and groups the wrappers by
 * lowercased text. Analyze turns each group with enough occurrences into families of identical
 * following phrases. GetResults then takes families by shortest length, longest first, uses
 * AddSimilar to collect near matches into _similar, and AddResults with ReducePro turns them into
 * TokenResults. Nothing in this class clears _index or _similar.
 */
#region using

using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using Symenex.Common;
using static Symenex.NaturalLanguageProcessor.MicroDictionaries;
using Symenex.NaturalLanguageProcessor;

#endregion

namespace Symenex.NaturalLanguageProcessor {
	public class InconsistentPhrases {
		#region Static Fields

		/// <summary>
		/// Words that score _scoreWeak instead of the standard or capital score; the set is shared
		/// and its contents are not defined here.
		/// </summary>
		private static readonly HashSet<string> WeakWords = Shared.InconsistentPhrasesWeakWords;
		private static readonly HashSet<string> WarningWords = Shared.InconsistentPhrasesWarningWords;

		/// <summary>
		/// Compared ignoring case; ShouldWarn uses it so that a differing conjunction alone only
		/// warns when the other side also has a conjunction there.
		/// </summary>
		private static readonly HashSet<string> Conjuction = new HashSet<string>(StringComparer.OrdinalIgnoreCase) {
			"and", "nor", "or", "and/or", "or/and"
		};

		#endregion

		#region Constants

		/// <summary>
		/// Group name put on every similar-phrase result and its child result.
		/// </summary>
		public const string GroupInconsistent = "InconsistentPhrase";
		public const string GroupCase = "InconsistentCase";

		#endregion

		#region Constructors

		/// <summary>
		/// When recordSimilarPhrases is true, each family kept by BuildFamily2 gets an empty
		/// SimilarPhrases list.
		/// </summary>
		public InconsistentPhrases(TokenLinkedList tokens, bool recordSimilarPhrases = false) {
			_tokens = tokens;
			_recordSimilarPhrases = recordSimilarPhrases;
		}

		#endregion

		#region Fields

		/// <summary>
		/// Lowercased token text mapped to every indexed wrapper with that text, filled by
		/// CreateIndex and read by Analyze.
		/// </summary>
		private readonly Dictionary<string, List<InconsistentToken>> _index = new Dictionary<string, List<InconsistentToken>>();

		/// <summary>
		/// Near-match phrases gathered by AddSimilar from parallel threads and consumed by
		/// AddResults; every access locks this list.
		/// </summary>
		private readonly List<InconsistentPhrase> _similar = new List<InconsistentPhrase>();

		#endregion

		#region Private Methods

		/// <summary>
		/// Walks the tokens from last to first, so each wrapper can be linked to the wrapper after
		/// it, which was built in the previous pass. A null list or index leaves the index
		/// unchanged.
		/// </summary>
		private void CreateIndex(Dictionary<string, List<InconsistentToken>> index, TokenLinkedList tokens, int scoreNeeded) {
			if (tokens == null || index == null) {
				return;
			}

																#region We fortify our dummy node by saying its next is itself

			// Shared end marker: chains that stop use it as NextNeverNull, and because its own
			// NextNeverNull is itself, lookahead in AddSimilar can keep stepping without null
			// checks and stops on IsOutOfBounds.
			var dummyNode = new InconsistentToken {
				Source = new SequentialToken(),
				Text = string.Empty,
				Next = null,
				IsOutOfBounds = true,
				ResultLevel = int.MaxValue
			};
			dummyNode.NextNeverNull = dummyNode;

			#endregion

			InconsistentToken previousReadOnly;

																#region PREPARING TEXT FOR ANALYSIS

			var sw = new Stopwatch();
			sw.Start();
			// The largest single-token score is held back, so a token is indexed only when it and
			// the tokens after it on its line could start a phrase reaching the threshold.
			var minimumScorePlusStartingWord = Math.Max(_scoreWeak, _scorePunctuation);
			minimumScorePlusStartingWord = Math.Max(minimumScorePlusStartingWord, _scoreStandard);
			minimumScorePlusStartingWord = Math.Max(minimumScorePlusStartingWord, _scoreCapital);
			// With the defaults, 40 minus the capital score 15 leaves 25.
			scoreNeeded -= minimumScorePlusStartingWord;
			ISequentialToken candidate = tokens.Last;
			previousReadOnly = null;
			if (candidate != null) {
				int lineNumber = -1;
				int currentNeeded = 0;
				while (candidate != null) //putting these in a list, in reverse order
				{
																			#region Determine Potential Start Status

					// Going backwards, a new line number means this is the last token of its line,
					// so the running score starts over.
					if (lineNumber != candidate.LineNumber) {
						lineNumber = candidate.LineNumber;
						currentNeeded = 0;
					}

					#endregion

					var toIndex = new InconsistentToken {
						OriginalCaseNoCurly = StringHelper.NormalizeCurly(candidate.Text)
					};
					toIndex.Text = toIndex.OriginalCaseNoCurly.ToLowerInvariant();
					toIndex.Score = Score(candidate);
					toIndex.Source = candidate;
					toIndex.TextIndex = candidate.TextIndex;

																				#region SetRejectSimilarOnMismatch

					// Tokens in footnotes, tables of contents, field codes and references are
					// flagged so that a mismatch there ends a similarity walk in AddSimilar.
					if (candidate.HasCategory(
						"FootnoteEndnote",
						"Toc",
						"FieldCode",
						"ReferenceTyped",
						"ReferenceList",
						"ReferenceNumbering")) {
						toIndex.RejectSimilarOnMismatch = true;
					}
					else if (candidate.Text.Length == 1) {
						if (StringHelper.IsQuote(candidate.Text)) {
							if (candidate.HasCategory("TermDefinitionDelimiter")) {
								toIndex.RejectSimilarOnMismatch = true;
							}
						}
						else if (candidate.Text == ".") {
							// previousReadOnly is still the wrapper of the token that follows this
							// period in the text, so the period is flagged when the next token is
							// capitalized but likely starts a sentence.
							if (previousReadOnly != null && tokens.IsCapitalizedButLikelyStartOfSentence(previousReadOnly.Source)) {
								toIndex.RejectSimilarOnMismatch = true;
							}
						}
					}

					#endregion

					toIndex.IsLikelyHeading = candidate.HasCategory("LikelyHeading");

					if (previousReadOnly != null) {
						// The chain to the following token is cut when that token has a tab before
						// it, or when currentNeeded is still 0, which happens when this is the
						// last token of its line, so phrases never cross lines or tab stops.
						if (previousReadOnly.Source.HasTabBefore || currentNeeded == 0) {
							previousReadOnly.Previous = null;
							previousReadOnly = null;
							toIndex.Next = null;
						}
						else {
							previousReadOnly.Previous = toIndex;
							toIndex.Next = previousReadOnly;
						}
					}
					// Without a following wrapper the dummy node stands in, so NextNeverNull is
					// never null.
					toIndex.NextNeverNull = previousReadOnly ?? dummyNode;
					previousReadOnly = toIndex;

					#region Determine Whether it makes sense to consider this but index, and what it sorts by (sorts ignoreNonAlpha -- so two differing things actually sort together)

					// The running score stops growing once the threshold is met, and every earlier
					// token on the same line is then indexed too. For example, a line ending in a
					// period (1) after three standard words (10 each) gives 1, 11, 21, 31, so only
					// the fourth token from the end and those before it are indexed against 25.
					if (currentNeeded < scoreNeeded) {
						currentNeeded += toIndex.Score;
					}

					// Table-of-contents tokens stay in the chains but are never used as phrase
					// starts.
					if (currentNeeded >= scoreNeeded && !candidate.HasCategory("Toc"))
					{
						List<InconsistentToken> indexList;
						if (!index.TryGetValue(toIndex.Text, out indexList) || indexList == null) {
							indexList = new List<InconsistentToken>();
							index[toIndex.Text] = indexList;
						}
						indexList.Add(toIndex);
					}

					#endregion

					candidate = tokens.Previous(candidate);
				}
			}
			#endregion
		}

		/// <summary>
		/// Orders wrappers by the ordinal text of their chains, token by token, so identical
		/// following phrases end up next to each other. A chain that ends sooner sorts after a
		/// longer one with the same prefix, and fully equal chains fall back to document position.
		/// </summary>
		public int SortByPhrase(InconsistentToken first, InconsistentToken second) {
																#region Compare token by token

			int answer = 0;
			// The loop also ends when both chains reach the same wrapper or both reach null, and
			// answer stays 0 then.
			while (first != second) {
				if (first == null) {
					//LESS
					return 1;
				}
				if (second == null) {
					//MORE
					return -1;
				}
				answer = string.CompareOrdinal(first.Text, second.Text);
				if (answer != 0) {
					break;
				}
				first = first.Next;
				second = second.Next;
			}
			if (answer == 0 && first != null && second != null) {
				answer = first.TextIndex.CompareTo(second.TextIndex);
			}

			#endregion

			return answer;
		}

		/// <summary>
		/// On a case-insensitive match the token is moved to the next restrictive token, so
		/// consecutive calls can match a run of words.
		/// </summary>
		private static bool IsTokenText(TokenLinkedList tokens, ref ISequentialToken token, string text) {
			if (tokens != null && token != null && text != null && token.Text.Equals(text, StringComparison.OrdinalIgnoreCase)) {
				token = tokens.NextRestrictive(token);
				return true;
			}
			return false;
		}

		/// <summary>
		/// Scans forward from token until keyWord, skips one punctuation mark or "=", and stores
		/// the value only if the next token is an Integer. For example, "ScoreNeeded = 30" sets
		/// value to 30. If anything is missing, value keeps its previous setting.
		/// </summary>
		private static void GetInteger(TokenLinkedList tokens, ISequentialToken token, string keyWord, ref int value) {
			if (tokens != null && token != null && !string.IsNullOrEmpty(keyWord)) {
				while (token != null && !token.Text.Equals(keyWord, StringComparison.OrdinalIgnoreCase)) {
					token = tokens.NextRestrictive(token);
				}
				if (token != null) {
					token = tokens.NextRestrictive(token);
					// ReSharper disable once UseNullPropagation
					if (token != null) {
						if (StringHelper.IsPunctuation(token.Text) || token.Text == "=") {
							token = tokens.NextRestrictive(token);
						}
					}
					if (token != null && token.HasCategory("Integer")) {
						value = token.NumericValueAsInt;
					}
				}
			}
		}

		/// <summary>
		/// Settings are read only when the document opens with the tokens "Inconsistent" and
		/// "Phrases". Each key is searched from the same position after them, so the keys may
		/// appear in any order, and any key that is absent keeps its default.
		/// </summary>
		public void CheckForEmbeddedSettings() {
															#region Get embedded settings if they exist in the file

			ISequentialToken candidate = _tokens.First;
			if (IsTokenText(_tokens, ref candidate, "Inconsistent") && IsTokenText(_tokens, ref candidate, "Phrases")) {
				GetInteger(_tokens, candidate, "MinimumTokensInAPhrase", ref _minimumTokensInAPhrase);
				GetInteger(_tokens, candidate, "MaximumTokensInAPhrase", ref _maximumTokensInAPhrase);
				GetInteger(_tokens, candidate, "MinimumPhraseOccurrencesForAFamily", ref _minimumPhraseOccurrencesForAFamily);
				GetInteger(_tokens, candidate, "MaximumMissesToBeSimilar", ref _maximumMissesToBeSimilar);
				GetInteger(_tokens, candidate, "ResultLimit", ref _resultLimit);
				GetInteger(_tokens, candidate, "ScorePunctuation", ref _scorePunctuation);
				GetInteger(_tokens, candidate, "ScoreWeak", ref _scoreWeak);
				GetInteger(_tokens, candidate, "ScoreStandard", ref _scoreStandard);
				GetInteger(_tokens, candidate, "ScoreCapital", ref _scoreCapital);
				GetInteger(_tokens, candidate, "ScoreNeeded", ref _scoreNeeded);
			}
			#endregion
		}

		public List<TokenResult> GetResults() {
			List<InconsistentPhraseFamily> families;
			return GetResults(out families);
		}

		/// <summary>
		/// Families are grouped by their shortest member length and handled longest first, so
		/// tokens taken by a result for a long phrase carry a ResultLevel that keeps later, shorter
		/// near matches over them out of the results.
		/// </summary>
		public List<TokenResult> GetResults(out List<InconsistentPhraseFamily> families) {
			CheckForEmbeddedSettings();
			families = Analyze();

			var results = new List<TokenResult>();

			// Shortest member length mapped to the families of that length.
			var actualLengthToFamily = new Dictionary<int, List<InconsistentPhraseFamily>>();
			foreach (InconsistentPhraseFamily family in families) {
				if (family == null) {
					continue;
				}
				int length = family.ShortestLength;
				List<InconsistentPhraseFamily> list;
				if (!actualLengthToFamily.TryGetValue(length, out list) || list == null) {
					list = new List<InconsistentPhraseFamily>();
					actualLengthToFamily[length] = list;
				}
				list.Add(family);
			}
			List<KeyValuePair<int, List<InconsistentPhraseFamily>>> sorted =
				new List<KeyValuePair<int, List<InconsistentPhraseFamily>>>(actualLengthToFamily);
			sorted.Sort(LargestKey);
			foreach (KeyValuePair<int, List<InconsistentPhraseFamily>> familyPair in sorted) {
				ComputeSimilar(familyPair.Value);
				if (results.Count >= _resultLimit) {
					break;
				}
				// Passing key minus one makes AddResults stop as soon as it reaches a near match
				// whose family is shorter than this group, leaving it for the later pass over that
				// length.
				AddResults(results, familyPair.Key - 1);
			}

			// This last pass, with stop length 0, adds every near match still in _similar, up to
			// the limit check done between groups.
			if (results.Count < _resultLimit) {
				AddResults(results, 0);
			}

			var caseDifferenceLock = new object();
			// Case-difference results may take the total up to 25 percent past the result limit.
			// For example, the default 10000 allows up to 12500.
			var secondaryLimit = _resultLimit * 1.25;
			foreach (var familyPair in sorted) {
				Parallel.ForEach(familyPair.Value, delegate(InconsistentPhraseFamily family) {
				                                   	if (family != null && results.Count < secondaryLimit) {
				                                   		family.AddCaseDifferenceResult(_tokens, results, caseDifferenceLock);
				                                   	}
				                                   });
			}
			return results;
		}

		/// <summary>
		/// Runs the near-match search for every family of one length in parallel. Each family first
		/// prepares its AlreadySeenTheseTokens set, and its own original candidates, which are the
		/// tokens sharing its first word, are the only ones searched.
		/// </summary>
		private void ComputeSimilar(List<InconsistentPhraseFamily> families) {
			if (families != null) {
				Parallel.ForEach(families, delegate(InconsistentPhraseFamily family) {
				                           	if (family != null) {
				                           		family.PrepareAlreadySeenTheseTokens();
				                           		if (family.OriginalCandidates != null && family.OriginalCandidates.Count > 0) {
				                           			AddSimilar(family, family.OriginalCandidates, false);
				                           		}
				                           	}
				                           });
			}
		}

		/// <summary>
		/// Sorts keys in descending order by negating the ascending comparison.
		/// </summary>
		private static int LargestKey(KeyValuePair<int, List<InconsistentPhraseFamily>> x, KeyValuePair<int, List<InconsistentPhraseFamily>> y) {
			return x.Key.CompareTo(y.Key) * -1;
		}

		/// <summary>
		/// Builds the index, then builds families in parallel for each text that occurs at least
		/// _minimumPhraseOccurrencesForAFamily times and whose first wrapper's source is a Word.
		/// Found families are added to results under a lock inside BuildFamily2.
		/// </summary>
		public List<InconsistentPhraseFamily> Analyze() {
			var results = new List<InconsistentPhraseFamily>();
			CreateIndex(_index, _tokens, _scoreNeeded);

			Parallel.ForEach(_index.Values, delegate(List<InconsistentToken> sameTextTokens) {
			                                if (sameTextTokens != null && sameTextTokens.Count >= _minimumPhraseOccurrencesForAFamily &&
			                                    sameTextTokens[0].Source.HasCategory("Word")) {
			                                	BuildFamily2(sameTextTokens, results);
			                                }
			                                });
			return results;
		}

		/// <summary>
		/// After sorting, each entry is compared with the entries that follow it in the sorted
		/// list. Their shared chain length can only shrink as j grows, so one family collects every
		/// later entry that shares at least _minimumTokensInAPhrase tokens with the current one.
		/// </summary>
		private void BuildFamily2(List<InconsistentToken> sameTextTokens, List<InconsistentPhraseFamily> familiesFound) {
			List<InconsistentPhraseFamily> families = null;
			sameTextTokens.Sort(SortByPhrase);
			var family = new InconsistentPhraseFamily();
			for (int i = 0; i < sameTextTokens.Count; i++) {
				InconsistentToken current = sameTextTokens[i];
				if (current == null) {
					continue;
				}
				InconsistentToken token = current.Next;
				if (token == null) {
					continue;
				}
				InconsistentToken base_ = token;
				int lengthThatContinued = 0;
				// Later entries only: earlier ones were already compared when they were the
				// current entry.
				int limit = sameTextTokens.Count - i;
				for (int j = 1; j < limit; j++) {
					InconsistentToken further = sameTextTokens[i + j];
					if (further == null) {
						continue;
					}
					// The count starts at 1 for the first token, which every entry in this list
					// shares, and it grows while both chains keep matching up to
					// _maximumTokensInAPhrase.
					int currentLength = 1; //kinda covers "foo foo foo
					for (InconsistentToken farther = further.Next;
					     farther != null && token != null && token.Text == farther.Text && currentLength <= _maximumTokensInAPhrase;
					     currentLength++) {
						token = token.Next;
						farther = farther.Next;
					}
					// The inner loop ends at the first entry that shares too little, or that
					// already belongs to a family of the same or a greater length, which also
					// keeps duplicate families out.
					if (currentLength < _minimumTokensInAPhrase || currentLength <= further.FamilyLength) {
						break;
					}
					// The family starts only if the current entry's phrase of this length meets
					// _scoreNeeded. Otherwise nothing is added for this entry.
					if (family.CountOfFamilyMembers == 0) {
						if (Score(current, currentLength) < _scoreNeeded) {
							break;
						}
						family.AddToFamily(current, currentLength);
						family.OriginalCandidates = sameTextTokens;
					}
					else if (currentLength < lengthThatContinued && family.CountOfFamilyMembers >= _minimumPhraseOccurrencesForAFamily) {
						InconsistentPhraseFamily familyClone = family.CopyFamilyMembers();
						if (families == null) {
							families = new List<InconsistentPhraseFamily>();
						}
						families.Add(familyClone);
					}
					// Records the length on the member so later entries cannot pull it into a
					// family that is the same length or shorter.
					further.FamilyLength = currentLength;
					family.AddToFamily(further, currentLength);
					token = base_;
					lengthThatContinued = currentLength;
				}

				// The family is kept when it has enough members and a new one is started;
				// otherwise the same object goes through QuickReuse before the next entry.
				if (family.CountOfFamilyMembers >= _minimumPhraseOccurrencesForAFamily) {
					if (families == null) {
						families = new List<InconsistentPhraseFamily>();
					}
					families.Add(family);
					family = new InconsistentPhraseFamily();
				}
				else {
					family.QuickReuse();
				}
			}
			// Each kept family is reduced and registered for results before it is published under
			// a lock on the shared list.
			if (families != null) {
				foreach (InconsistentPhraseFamily familySeparated in families) {
					familySeparated.ReduceFamily();
					familySeparated.AddToResults();
					if (_recordSimilarPhrases) {
						familySeparated.SimilarPhrases = new List<InconsistentPhrase>();
					}
					lock (familiesFound) {
						familiesFound.Add(familySeparated);
					}
				}
			}
		}

		/// <summary>
		/// Alternative family builder: compares each entry with all later ones, adds the current
		/// entry at its longest shared length, keeps the family only if its reduced shortest member
		/// scores at least _scoreNeeded, and merges duplicates through MergeIdenticalFamilies.
		/// </summary>
		private void BuildFamily(List<InconsistentToken> sameTextTokens, List<InconsistentPhraseFamily> familiesFound) {
			List<InconsistentPhraseFamily> families = null;
			sameTextTokens.Sort(SortByPhrase);
			var family = new InconsistentPhraseFamily();
			if (_recordSimilarPhrases) {
				family.SimilarPhrases = new List<InconsistentPhrase>();
			}
			InconsistentToken startOfFamilyMember = null;
			int lengthAtStartOfFamilyMember = 0;
			for (int i = 0; i < sameTextTokens.Count; i++) {
				InconsistentToken first = sameTextTokens[i];
				if (first != null) {
					InconsistentToken nextFirst = first.Next;
					if (nextFirst != null) {
						InconsistentToken prevStartOfFamilyMember = startOfFamilyMember;
						int prevLengthAtStartOfFamilyMember = lengthAtStartOfFamilyMember;

						InconsistentToken removeMe = nextFirst;
						startOfFamilyMember = null;
						int longestForCurrentFamilyMember = 0;
						for (int j = i + 1; j < sameTextTokens.Count; j++) {
							InconsistentToken second = sameTextTokens[j];
							if (second != null) {
								int currentLength = 1; //kinda covers "foo foo foo
								InconsistentToken firstFarther = second.Next;
								while (firstFarther != null && nextFirst != null && nextFirst.Text == firstFarther.Text &&
								       currentLength <= _maximumTokensInAPhrase) {
									currentLength++;
									nextFirst = nextFirst.Next;
									firstFarther = firstFarther.Next;
								}
								if (currentLength < _minimumTokensInAPhrase)
								{
									break;
								}
								// When the previous entry's family began with this entry at the
								// same length, this entry would rebuild that family, so the scan
								// stops.
								if (prevStartOfFamilyMember == first) {
									if (prevLengthAtStartOfFamilyMember == currentLength) {
										break;
									}
									prevStartOfFamilyMember = null;
								}
								if (startOfFamilyMember == null) {
									startOfFamilyMember = second;
									lengthAtStartOfFamilyMember = currentLength;
								}
								family.AddToFamily(second, currentLength);
								if (longestForCurrentFamilyMember < currentLength) {
									longestForCurrentFamilyMember = currentLength;
								}
							}
							nextFirst = removeMe;
						}
						// One less than the minimum, because first is added just after.
						if (family.CountOfFamilyMembers >= _minimumPhraseOccurrencesForAFamily - 1) {
							family.AddToFamily(first, longestForCurrentFamilyMember);
							family.ReduceFamily(_minimumPhraseOccurrencesForAFamily);

							//here we determine if it makes any sense at all to have the family -- the shortest member has to exceed score needed
							if (Score(family) < _scoreNeeded || family.CountOfFamilyMembers < _minimumPhraseOccurrencesForAFamily) {
								family.QuickReuse();
								continue;
							}
							if (families == null) {
								families = new List<InconsistentPhraseFamily>();
							}
							families.Add(family);
							family.AddToResults();
							family.OriginalCandidates = sameTextTokens;
							family = new InconsistentPhraseFamily();
							if (_recordSimilarPhrases) {
								family.SimilarPhrases = new List<InconsistentPhrase>();
							}
						}
						else {
							family.QuickReuse();
						}
					}
				}
			}
			if (families != null) {
				MergeIdenticalFamilies(families, familiesFound);
			}
		}

		/// <summary>
		/// Adds families to familiesFound under a lock, folding a family into the one before it
		/// when both have the same shortest length and equal sort text. Sorting happens only for
		/// more than two families, so equal families have to be adjacent for a merge.
		/// </summary>
		private static void MergeIdenticalFamilies(List<InconsistentPhraseFamily> families, List<InconsistentPhraseFamily> familiesFound) {
			if (families == null || families.Count <= 0) {
				return;
			}

			InconsistentPhraseFamily one = families[0];
			if (families.Count == 1) {
				lock (familiesFound) {
					familiesFound.Add(one);
				}
				return;
			}

			StringBuilder sb = one.StringBuilder;
			if (families.Count > 2) {
				families.Sort(one.ByFamilyLengthAndText);
			}

			InconsistentPhraseFamily previous = null;

			foreach (InconsistentPhraseFamily two in families) {
				if (previous != null) {
					if (previous.ShortestLength == two.ShortestLength) {
						if (previous.IsSortTextEqual(sb, two)) {
							previous.MergeToFamily(two);
							continue;
						}
					}
				}
				lock (familiesFound) {
					familiesFound.Add(two);
				}
				previous = two;
			}
		}

		/// <summary>
		/// Turns near matches into results, highest entries of the ByLowestScore order first. A
		/// match is skipped if any of its tokens already has a positive ResultLevel, which is the
		/// level of an earlier result. With stopAtLength above 0, every entry visited is removed.
		/// Reaching a family whose shortest member is no longer than stopAtLength returns at once
		/// and leaves the rest.
		/// </summary>
		private void AddResults(List<TokenResult> results, int stopAtLength) {
			if (results == null) {
				return;
			}
			lock (_similar) {
				_similar.Sort(InconsistentPhrase.ByLowestScore);
				for (int i = _similar.Count - 1; i >= 0; i--) {
					InconsistentPhrase similarPhrase = _similar[i];
					if (similarPhrase != null) {
						if (similarPhrase.Start != null && similarPhrase.Length > 0 && similarPhrase.SimilarToFamily != null) {
							bool continueOuter = false;
							InconsistentToken start = similarPhrase.Start;
							int length = similarPhrase.Length;
							while (start != null && length > 0) {
								if (start.ResultLevel > 0) {
									continueOuter = true;
									break;
								}
								length--;
								start = start.Next;
							}
							if (!continueOuter) {
								InconsistentPhrase shortest = similarPhrase.SimilarToFamily.GetShortestFamilyMemberAfterReduction();
								// ReSharper disable once UseNullPropagation
								if (shortest != null) {
									if (shortest.Length <= stopAtLength) {
										return; //we are done since we did the larger operations first
									}
									var actual = new List<IToken>();

									start = similarPhrase.Start;
									length = similarPhrase.Length;
									while (start != null && length > 0) {
										actual.Add(start.Source);
										// Each token gets the number of tokens left in the phrase,
										// counting down, which marks it as taken for later matches
										// here and for the ResultLevel check in AddSimilar.
										start.ResultLevel = length;
										length--;
										start = start.Next;
									}

									// The family's wording starts at its shortest member and runs
									// for the matched length, and it becomes the suggestion.
									List<IToken> alpha = TokenLinkedList.ToITokenList(shortest.Start.Source, similarPhrase.SimilarFamilyMatchLength);
									var alphaNormalized = new List<IToken>(alpha);
									var betaNormalized = new List<IToken>(actual);
									TokenResultSeverity severity = TokenResultSeverity.None;
									// ReducePro trims both copies to the differing area, and the
									// warning severity applies only when the difference involves a
									// warning word.
									if (ReducePro(alphaNormalized, betaNormalized)) {
										severity = TokenResultSeverity.Warning;
									}
									string correct = TokenHelper.GetCombinedText(alphaNormalized, " ", null, null);
									string candidate = TokenHelper.GetCombinedText(betaNormalized, " ", null, null);
									// ReSharper disable once UseStringInterpolation
									string shortMessage = string.Format("Did you mean {1}{2}{3}? (Used {0} times)",
									                                    similarPhrase.SimilarToFamily.CountOfFamilyMembers,
									                                    '“', correct, '”');
									var tokenResult = new TokenResult(alpha, GroupInconsistent, candidate, shortMessage, severity);
									tokenResult.Text = candidate;
									if (tokenResult.Children == null) {
										tokenResult.Children = new List<ITokenResult>();
									}
									tokenResult.Children.Add(new TokenResult(actual, GroupInconsistent));
									results.Add(tokenResult);
								}
							}
						}
					}
					if (stopAtLength > 0) {
						_similar.RemoveAt(i);
					}
				}
			}
		}

		/// <summary>
		/// Converts both tokens to text. When both are null there is nothing to compare and the
		/// result is false.
		/// </summary>
		private static bool ShouldWarn(IToken alpha, bool foundAlphaMatch, IToken beta, bool foundBetaMatch) {
			string alphaAsString = alpha == null ? null : alpha.Text;
			string betaAsString = beta == null ? null : beta.Text;
			return (alphaAsString != null || betaAsString != null) && ShouldWarn(alphaAsString, foundAlphaMatch, betaAsString, foundBetaMatch);
		}

		/// <summary>
		/// Warns when an unmatched token on either side is in WarningWords. A conjunction there
		/// warns only when the other side is also a conjunction, so "and" against "or" warns but
		/// "and" against a non-conjunction does not.
		/// </summary>
		private static bool ShouldWarn(string alpha, bool foundAlphaMatch, string beta, bool foundBetaMatch) {
			if (!string.IsNullOrEmpty(alpha) && !foundAlphaMatch) {
				if (WarningWords.Contains(alpha)) {
																			#region Commas Are A Big Deal

					if (Conjuction.Contains(alpha)) {
						if (Conjuction.Contains(beta)) {
							return true;
						}
						return false;
					}

					#endregion

					return true;
				}
			}
			if (!string.IsNullOrEmpty(beta) && !foundBetaMatch) {
				if (WarningWords.Contains(beta)) {
																			#region Commas Are A Big Deal

					if (Conjuction.Contains(beta)) {
						if (Conjuction.Contains(alpha)) {
							return true;
						}
						return false;
					}

					#endregion

					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// Trims the shared start and end of both token lists down to word boundaries so the
		/// message shows the difference with a word of context, and reports whether the difference
		/// needs a warning. For example, "the big red dog" against "the big blue dog" mismatches at
		/// index 2. The last word start before it is "big" (index 1), so "the" is removed. From the
		/// back, "dog" matches and "red" against "blue" is checked by ShouldWarn, leaving "big red
		/// dog" and "big blue dog".
		/// </summary>
		private static bool ReducePro(List<IToken> alpha, List<IToken> beta) {
			bool needsProofingWarning = false;
			if (alpha != null && beta != null) {
				int lengthToScour = Math.Min(alpha.Count, beta.Count);
				int firstNonMatchFromFront = -1;
				int startOfWordFromFront = -1;
				IToken firstFromFront = null;
				IToken secondFromFront = null;
				for (int i = 0; i < lengthToScour; i++) {
					string first = alpha[i].Text;
					string second = beta[i].Text;

					if (!first.Equals(second, StringComparison.OrdinalIgnoreCase)) {
						firstNonMatchFromFront = i;
						firstFromFront = alpha[i];
						secondFromFront = beta[i];
						break;
					}
					if (first.Length > 0) {
						// Remembers the last letter token with whitespace before it, or the first
						// letter token, ahead of the first mismatch.
						if (char.IsLetter(first[0]) && (startOfWordFromFront == -1 || alpha[i].HasWhiteSpaceBefore)) {
							startOfWordFromFront = i;
						}
					}
				}

				if (firstNonMatchFromFront >= 0) {
					if (startOfWordFromFront == -1) {
						startOfWordFromFront = 0;
					}
					bool computedFirstMismatch = false;
					bool computedSecondMismatch = false;

					// Limits the back scan to the tokens from the first mismatch onward, plus one.
					int reverse = Math.Min(lengthToScour, lengthToScour - firstNonMatchFromFront + 1);
					if (reverse > 0) {
						int firstStartOfWordFromBack = -1;
						int reverseFirst = alpha.Count - 1;
						int reverseSecond = beta.Count - 1;
						for (int i = 0; i < reverse; i++) {
							IToken firstFromBack = alpha[reverseFirst - i];
							IToken secondFromBack = beta[reverseSecond - i];
							string alphaText = firstFromBack.Text;
							string betaText = secondFromBack.Text;
							if (!alphaText.Equals(betaText, StringComparison.OrdinalIgnoreCase)) {
								// If the tokens at the matching index from the front are equal,
								// the longer side or both sides are marked as matched for
								// ShouldWarn.
								int indexOfPrevMatch = lengthToScour - i - 1;
								bool alphaMatched = false;
								bool betaMatched = false;
								if (alpha[indexOfPrevMatch].Text.Equals(beta[indexOfPrevMatch].Text, StringComparison.OrdinalIgnoreCase)) {
									if (alpha.Count <= beta.Count) {
										alphaMatched = true;
									}
									if (alpha.Count >= beta.Count) {
										betaMatched = true;
									}
								}
								needsProofingWarning = ShouldWarn(firstFromBack, alphaMatched, secondFromBack, betaMatched);
								break;
							}
							if (alphaText.Length > 0) {
								if (char.IsLetter(alphaText[0]) && (startOfWordFromFront == -1 || firstFromBack.HasWhiteSpaceAfter)) {
									firstStartOfWordFromBack = i;
								}
							}
							if (firstFromFront == firstFromBack) {
								computedFirstMismatch = true;
							}
							if (secondFromFront == secondFromBack) {
								computedSecondMismatch = true;
							}
						}
						// Removes the trailing shared tokens beyond the last letter token followed
						// by whitespace that was found before the back mismatch, keeping that
						// word. The same count is removed from both lists.
						if (firstStartOfWordFromBack > 0) {
							try {
								alpha.RemoveRange(alpha.Count - firstStartOfWordFromBack, firstStartOfWordFromBack);
								beta.RemoveRange(beta.Count - firstStartOfWordFromBack, firstStartOfWordFromBack);
							}
							catch (Exception) {
							}
						}
					}
					needsProofingWarning |= ShouldWarn(firstFromFront, computedFirstMismatch, secondFromFront, computedSecondMismatch);

					// Removes the same number of leading tokens from both lists, up to the
					// remembered word start.
					if (startOfWordFromFront > 0) {
						try {
							alpha.RemoveRange(0, startOfWordFromFront);
							beta.RemoveRange(0, startOfWordFromFront);
						}
						catch (Exception) {
						}
					}
				}
			}
			return needsProofingWarning;
		}

		/// <summary>
		/// Weak words are checked first, then single-character punctuation, then capitalization.
		/// With the defaults these give 5, 1, 15 and otherwise 10.
		/// </summary>
		private int Score(ISequentialToken candidateCurrent) {
			if (WeakWords.Contains(candidateCurrent.Text)) {
				return _scoreWeak;
			}
			if (candidateCurrent.Text.Length == 1) {
				if (StringHelper.IsPunctuation(candidateCurrent.Text)) //we don't score parenthesis or quotes
				{
					return _scorePunctuation;
				}
			}
			if (candidateCurrent.HasCategory("Capitalized")) {
				return _scoreCapital;
			}
			return _scoreStandard;
		}

		/// <summary>
		/// Sums the token scores of the family's shortest member after reduction; an empty or null
		/// family scores 0.
		/// </summary>
		private static int Score(InconsistentPhraseFamily family) {
			int score = 0;
			if (family != null) {
				InconsistentPhrase shortestFamilyMember = family.GetShortestFamilyMemberAfterReduction();
				if (shortestFamilyMember != null) {
					int length = shortestFamilyMember.Length;
					InconsistentToken token = shortestFamilyMember.Start;
					while (token != null && length > 0) {
						score += token.Score;
						length--;
						token = token.Next;
					}
				}
			}
			return score;
		}

		/// <summary>
		/// Sums the scores of up to count tokens along the Next chain and stops early where the
		/// chain ends.
		/// </summary>
		private static int Score(InconsistentToken start, int count) {
			int score = 0;
			while (start != null && count > 0) {
				score += start.Score;
				count--;
				start = start.Next;
			}
			return score;
		}

		/// <summary>
		/// Walks each candidate alongside the family's shortest member, allowing up to
		/// _maximumMissesToBeSimilar mismatches with small lookahead to realign. A candidate whose
		/// walk scores enough, contains important matches, and differs inside the phrase rather
		/// than only at its tail is recorded as a similar phrase.
		/// </summary>
		private void AddSimilar(InconsistentPhraseFamily family, List<InconsistentToken> candidates, bool checkPreviousWord) {
			if (family == null || candidates == null || candidates.Count <= 0) {
				return;
			}

			HashSet<InconsistentToken> alreadySeenTheseTokens = family.AlreadySeenTheseTokens;
			InconsistentPhrase shortestFamilyMember = family.GetShortestFamilyMemberAfterReduction();
			if (shortestFamilyMember == null || alreadySeenTheseTokens == null) {
				return;
			}

			InconsistentToken startOfShortestFamilyMemberAfterReduction = shortestFamilyMember.Start;
			if (startOfShortestFamilyMemberAfterReduction == null || shortestFamilyMember.End == null) {
				return;
			}
			int endIndex = shortestFamilyMember.End.TextIndex;

			// Stored as a negative number so it can be compared directly with ResultLevel values
			// at or below zero.
			int lengthOfShortestFamilyMember = -shortestFamilyMember.Length;
			int misses;
			int allowedMisses = _maximumMissesToBeSimilar;

			int minimumScoreNeeded = _scoreNeeded;

			int countOfCandidates = candidates.Count;
			for (int j = 0; j < countOfCandidates; j++) {
				InconsistentToken second = candidates[j];
				if (checkPreviousWord) {
					second = second.Previous;
				}

				if (second == null || second.IsOutOfBounds) {
					continue;
				}
				// Skips tokens whose ResultLevel is nonzero, except negative levels above the
				// negated length. For example, with length 5 a level of -3 is kept, and -5 is
				// skipped.
				if (second.ResultLevel != 0 && (second.ResultLevel >= 0 || second.ResultLevel <= lengthOfShortestFamilyMember)) {
					continue;
				}
				if (alreadySeenTheseTokens.Contains(second)) {
					continue;
				}

				misses = 0;
				int firstScore = 0;
				int requiredMissesForImportantWords = 0;
				int maxPunctuationScore = 0;

				InconsistentToken firstBase = startOfShortestFamilyMemberAfterReduction;
				InconsistentToken f = second;

				InconsistentToken matchOfFirstScoreOrMaxPunctuation = null;
				InconsistentToken matchOfSecondScoreOrMaxPunctuation = null;

				// Matched tokens add to the score and advance both sides, and the walk ends after
				// the member's last token. Matches scoring at least _scoreStandard count as
				// important and become the latest anchor. maxPunctuationScore counts the misses
				// since the last anchor, so it resets on those matches.
				while (f != null && firstBase != null && misses <= allowedMisses) //better to have a miss on false start and then make it
				{
					if (firstBase.Text == f.Text) {
						if (firstBase.TextIndex > endIndex) {
							break;
						}
						firstScore += f.Score;
						if (f.Score >= _scoreStandard) {
							requiredMissesForImportantWords++;
						}
						if (f.Score >= _scoreStandard || maxPunctuationScore == 0) {
							matchOfFirstScoreOrMaxPunctuation = firstBase;
							matchOfSecondScoreOrMaxPunctuation = f;
							maxPunctuationScore = 0;
						}
						if (firstBase.TextIndex == endIndex) {
							break;
						}
						firstBase = firstBase.Next;
						f = f.Next;
						continue;
					}
					misses++;
					maxPunctuationScore++;

					// A flagged token ends the walk unless both sides are flagged and both are in
					// footnotes or endnotes; clearing the anchor prevents a result.
					if (firstBase.RejectSimilarOnMismatch || f.RejectSimilarOnMismatch) {
						if (firstBase.RejectSimilarOnMismatch != f.RejectSimilarOnMismatch ||
						    !firstBase.Source.HasCategory("FootnoteEndnote") || !f.Source.HasCategory("FootnoteEndnote")) {
							matchOfFirstScoreOrMaxPunctuation = null;
							break;
						}
					}
					// A comma against a period or parenthesis, in either direction, ends the walk
					// without a result.
					if (firstBase.Text == ",") {
						string secondText = f.Text;
						if (secondText == "." || secondText == ")" || secondText == "(") {
							matchOfFirstScoreOrMaxPunctuation = null;
							break;
						}
					}
					if (f.Text == ",") {
						string firstText = firstBase.Text;
						if (firstText == "." || firstText == ")" || firstText == "(") {
							matchOfFirstScoreOrMaxPunctuation = null;
							break;
						}
					}
					// After a miss, it tries skipping one token on both sides, then on the
					// candidate only, then on the member only. If none lines up, each further miss
					// looks one token deeper with more combinations. The walk stops when both
					// lookaheads reach the dummy node or no combination matches.
					if (misses <= allowedMisses) {
						InconsistentToken firstMissBase = firstBase.NextNeverNull;
						InconsistentToken firstMissBase1 = f.NextNeverNull;

						if (firstMissBase.IsOutOfBounds && firstMissBase1.IsOutOfBounds) {
							break;
						}

						if (firstMissBase.Text == firstMissBase1.Text) {
							firstBase = firstMissBase;
							f = firstMissBase1;
						}
						else if (firstBase.Text == firstMissBase1.Text) {
							f = firstMissBase1;
						}
						else if (firstMissBase.Text == f.Text) {
							firstBase = firstMissBase;
						}
						else {
							misses++;
							maxPunctuationScore++;
							if (misses <= allowedMisses) {
								InconsistentToken firstMiss1 = firstMissBase.NextNeverNull;
								InconsistentToken firstMiss11 = firstMissBase1.NextNeverNull;

								if (firstMiss1.IsOutOfBounds && firstMiss11.IsOutOfBounds) {
									break;
								}
								if (firstMiss1.Text == firstMiss11.Text) {
									firstBase = firstMiss1;
									f = firstMiss11;
								}
								else if (firstBase.Text == firstMiss11.Text) {
									f = firstMiss11;
								}
								else if (firstMiss1.Text == f.Text) {
									firstBase = firstMiss1;
								}
								else if (firstMissBase.Text == firstMiss11.Text) {
									firstBase = firstMissBase;
									f = firstMiss11;
								}
								else if (firstMiss1.Text == firstMissBase1.Text) {
									firstBase = firstMiss1;
									f = firstMissBase1;
								}
								else {
									misses++;
									maxPunctuationScore++;
									if (misses <= allowedMisses) {
										InconsistentToken firstMiss2 = firstMiss1.NextNeverNull;
										InconsistentToken firstMiss12 = firstMiss11.NextNeverNull;

										if (firstMiss2.IsOutOfBounds && firstMiss12.IsOutOfBounds) {
											break;
										}
										if (firstMiss2.Text == firstMiss12.Text) {
											firstBase = firstMiss2;
											f = firstMiss12;
										}
										else if (firstBase.Text == firstMiss12.Text) {
											f = firstMiss12;
										}
										else if (firstMiss2.Text == f.Text) {
											firstBase = firstMiss2;
										}
										else if (firstMissBase.Text == firstMiss12.Text) {
											firstBase = firstMissBase;
											f = firstMiss12;
										}
										else if (firstMiss2.Text == firstMissBase1.Text) {
											firstBase = firstMiss2;
											f = firstMissBase1;
										}
										else if (firstMiss1.Text == firstMiss12.Text) {
											firstBase = firstMiss1;
											f = firstMiss12;
										}
										else if (firstMiss2.Text == firstMiss11.Text) {
											firstBase = firstMiss2;
											f = firstMiss11;
										}
										else {
											break;
										}
									}
								}
							}
						}
					}
				}

				// Requires the matched score to reach _scoreNeeded, at least two important
				// matches, and at least one miss, with some miss falling before the last anchor
				// rather than all after it.
				if (firstScore >= minimumScoreNeeded) {
					if (matchOfFirstScoreOrMaxPunctuation != null && requiredMissesForImportantWords >= 2) {
						if (misses != maxPunctuationScore && misses > 0) {
							if (family.HasIntroBeforeIt(second)) {
								continue;
							}

							int startingPoint = InconsistentToken.CountThese(startOfShortestFamilyMemberAfterReduction, matchOfFirstScoreOrMaxPunctuation);
							int otherStartingPoint = InconsistentToken.CountThese(second, matchOfSecondScoreOrMaxPunctuation);

							// The phrase score grows with family size and with misses after the
							// last anchor. For example, a matched score of 50 with 5 members, 2
							// misses and 1 after the anchor gives 50 × 4 = 200.
							var otherPhrase = new InconsistentPhrase(
								second, otherStartingPoint, family, startingPoint, firstScore*Math.Max(1, (family.CountOfFamilyMembers - misses + maxPunctuationScore)));
							// Only phrases the family accepts go into the shared list, under its
							// lock.
							if (family.AddToSimilar(otherPhrase)) {
								lock (_similar) {
									_similar.Add(otherPhrase);
								}
							}
						}
					}
				}
			}
		}

		#endregion

		#region Fields

		private readonly bool _recordSimilarPhrases;
		private readonly TokenLinkedList _tokens;

		/// <summary>
		/// Defaults for the scores and limits; CheckForEmbeddedSettings can overwrite any of them
		/// from the document text.
		/// </summary>
		private int _scorePunctuation = 1;
		private int _scoreWeak = 5;
		private int _scoreStandard = 10;
		private int _scoreCapital = 15;
		private int _scoreNeeded = 40;
		private int _minimumTokensInAPhrase = 4;
		private int _maximumTokensInAPhrase = 100; //super-long is usually something odd
		private int _maximumMissesToBeSimilar = 3;
		/// <summary>
		/// Also the minimum size for a text group to be analyzed at all, and for a family to be
		/// kept.
		/// </summary>
		private int _minimumPhraseOccurrencesForAFamily = 3;
		private int _resultLimit = 10000;

		#endregion
	}
}
