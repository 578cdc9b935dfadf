/*
 * Checks cross-references in a tokenized document against the bookmarks they point to, and sorts
 * them into up-to-date, out-of-date and not-found results. Process first builds a parent/level
 * tree over the document's numbering and list-number elements with
 * EstablishParentsForNumberingElements. It then walks the tokens once. Along the way it numbers
 * footnote and endnote marks, and tests each reference's switch flags against the target found by
 * FindTargetToken. FormatTextByReference normalizes both sides before every text comparison.
 * Results for references that share a bookmark are grouped under one parent result per bookmark.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Symenex.DocumentAnalysis.Core.Common;
using Symenex.DocumentAnalysis.Core.Common.Plus;
using Symenex.DocumentAnalysis.Core.Properties;
using Symenex.NaturalLanguageProcessor;

namespace Symenex.DocumentAnalysis.Core.References.Auto
{
	/// <summary>
	/// Holds no state between calls; each Process call builds its own result dictionaries,
	/// numbering tree and note counters.
	/// </summary>
	internal static class SectionReferencesMatcher
	{
		#region Consts

		/// <summary>
		/// Space-like characters used as word separators when the F switch strips numbering key
		/// words; runs of them count as one separator because empty entries are dropped.
		/// </summary>
		static readonly char[] Spaces = new char[]
		{
			Characters.Space, Characters.Space14M, Characters.SpaceH, Characters.SpaceM, Characters.SpaceN, Characters.SpaceNonbreaking
		};

		#endregion

		#region Internal Methods

		/// <summary>
		/// Walks tokens in document order. Returns one grouped result per bookmark with valid
		/// references, one per bookmark with out-of-date references, and one individual result per
		/// reference whose bookmark is absent from seedDataBookmarks. A bookmark can appear in both
		/// groups when some of its references match and others do not.
		/// </summary>
		internal static SectionReferencesMatcherReturn Process(List<SequentialTokenPlus> tokens, Dictionary<string, List<ISequentialTokenPlus>> seedDataBookmarks, RequestSource requestSource)
		{
			SectionReferencesMatcherReturn result = new SectionReferencesMatcherReturn();

			// Keyed by bookmark name, so every reference to the same bookmark becomes a child of a
			// single parent result instead of producing its own top-level entry.
			Dictionary<string, TokenResult> dictionaryOfReferenceListResults = new Dictionary<string, TokenResult>();
			Dictionary<string, TokenResult> dictionaryOfReferenceListOutOfDateResults = new Dictionary<string, TokenResult>();

			// Built before the main loop because the W and full-path checks below walk the Parent
			// links and search this list for a target's numbering element.
			List<NumberingElement> numberingElements = EstablishParentsForNumberingElements(tokens);

			// Both counters start at 1, so the first footnote mark becomes "1" and the first
			// endnote mark is looked up with key 1 in the Roman-value table.
			int footnoteCount = 1;
			int endnoteCount = 1;

			foreach (SequentialTokenPlus token in tokens)
			{
				if (token.Anchor != null)
				{
					if (token.StoryType == EStoryType.Main)
					{
						switch (token.Anchor.StoryType)
						{
							case EStoryType.Footnote:
								// Only marks whose text is empty or begins with
								// Characters.Footnote are renumbered; a mark that already carries
								// other text keeps it and does not advance the counter.
								if (String.IsNullOrEmpty(token.Text) || token.Text[0] == Characters.Footnote)
								{
									token.Text = footnoteCount.ToString();
									token.Anchor.FootnoteEndnoteText = footnoteCount.ToString();
									footnoteCount ++;
								}
								break;

							case EStoryType.Endnote:
								if (String.IsNullOrEmpty(token.Text) || token.Text[0] == Characters.Footnote)
								{
									// Endnotes get Roman text while footnotes get Arabic digits;
									// the anchor stores the same text so the note story's own mark
									// can copy it below.
									token.Text = NumberingFactory.DictionaryRomanValues[endnoteCount];
									token.Anchor.FootnoteEndnoteText = token.Text;
									endnoteCount ++;
								}
								break;
						}
					}
					else
					{
						// Tokens outside the main story copy their anchor's text. They get the
						// number assigned above only if the matching main-story token came earlier
						// in the list; otherwise they copy whatever the anchor held at that point.
						if (String.IsNullOrEmpty(token.Text) || token.Text[0] == Characters.Footnote)
						{
							token.Text = token.Anchor.FootnoteEndnoteText;
							token.FontEffect |= EFontEffect.Superscript;
						}
					}
				}

				// Any token carrying a ReferenceElement is a cross-reference; it is checked even
				// when it is also a note mark.
				if (token.ReferenceElement != null)
				{
					ISequentialTokenPlus targetToken = null;
					string reflBookmark = token.ReferenceElement.RefBookmark;

					// An unknown bookmark skips every switch check and goes straight to the
					// not-found branch at the end.
					if (seedDataBookmarks.ContainsKey(reflBookmark))
					{
						NumberingElement referenceElement = token.ReferenceElement;

						bool outOfDate = false;
						List<ISequentialTokenPlus> outOfDateList = new List<ISequentialTokenPlus>();

						// The shown text is formatted with only the P switch, so just a trailing "
						// below"/" above" and the normalizers apply to it, while target texts are
						// formatted with the reference's own switches.
						string displayedText = FormatTextByReference(referenceElement.Text, ERefSwitch.P);

						//- Numbered item (/r)
						if ((referenceElement.RefSwitch & ERefSwitch.R) != 0)
						{
							outOfDateList = seedDataBookmarks[reflBookmark];
							// The R, W and full-path branches each reassign outOfDateList and
							// targetToken, so when several flags are set the last branch run
							// decides which tokens later anchor the result.
							targetToken = FindTargetToken(outOfDateList, token);

							if (targetToken.NumberingElement != null)
							{
								// Numbering text is compared with invariant-culture ignore-case,
								// while the list-number branch below uses ordinal ignore-case.
								if (String.Compare(FormatTextByReference(targetToken.NumberingElement.Text, referenceElement.RefSwitch), displayedText, StringComparison.InvariantCultureIgnoreCase) != 0)
								{
									outOfDate = true;
								}
							}
							else if (targetToken.ListNumElement != null)
							{
								if (String.Compare(FormatTextByReference(targetToken.ListNumElement.Text, referenceElement.RefSwitch), displayedText, StringComparison.OrdinalIgnoreCase) != 0)
								{
									outOfDate = true;
								}
							}
							else
							{
								// A target with neither kind of numbering cannot show an item
								// number, so an R reference to it is always flagged.
								outOfDate = true;
							}
						}

						//- Position Relative (/p)
						if ((referenceElement.RefSwitch & ERefSwitch.P) != 0)
						{
							if (referenceElement.Text.ToLower().EndsWith("below"))
							{
								if (token.LineNumber > seedDataBookmarks[reflBookmark][0].LineNumber)
								{
									outOfDate = true;
								}
							}
							else if (referenceElement.Text.ToLower().EndsWith("above"))
							{
								if (token.LineNumber < seedDataBookmarks[reflBookmark][0].LineNumber)
								{
									outOfDate = true;
								}
							}
							else
							{
								// A P reference whose text ends in neither word is flagged.
								outOfDate = true;
							}
						}

						//- Full path, including the item number (/w)
						if ((referenceElement.RefSwitch & ERefSwitch.W) != 0)
						{
							outOfDateList = seedDataBookmarks[reflBookmark];
							targetToken = FindTargetToken(outOfDateList, token);

							NumberingElement firstTargetTokenNumberingElement = null;

							if (targetToken.NumberingElement != null)
							{
								firstTargetTokenNumberingElement = targetToken.NumberingElement;
							}
							else
							{
								if (targetToken.ListNumElement != null)
								{
									firstTargetTokenNumberingElement = targetToken.ListNumElement;
								}
							}

							if (firstTargetTokenNumberingElement != null)
							{
								// Uses the referencing token's own line to find its numbering
								// context, so the full path can be read from the referencing
								// paragraph's ancestors.
								ISequentialTokenPlus firstTokenInTheLine = Shared.FindFirstNonNumberingTokenInLine(token);

								bool found = false;
								string searchString = FormatTextByReference(targetToken.Text, referenceElement.RefSwitch);

								// When the target itself starts the referencing line, its own text
								// is the whole path and a mismatch is final; otherwise the
								// ancestor walk below decides.
								if (targetToken == firstTokenInTheLine && String.Compare(searchString, displayedText, StringComparison.InvariantCultureIgnoreCase) != 0)
								{
									outOfDate = true;
								}
								else
								{
									// Starts from the parent of the line's numbering element and
									// climbs. fullText holds the text of the ancestor reached
									// last, which is the target itself when found is set.
									if (firstTokenInTheLine != null && firstTokenInTheLine.NumberingElement != null && firstTokenInTheLine.NumberingElement.Parent != null)
									{
										NumberingElement numberingElement = firstTokenInTheLine.NumberingElement.Parent;

										string fullText = string.Empty;
										while (numberingElement != null)
										{
											fullText = numberingElement.Text;

											if (numberingElement == firstTargetTokenNumberingElement)
											{
												found = true;
												break;
											}

											numberingElement = numberingElement.Parent;
										}

										if (found)
										{
											searchString = FormatTextByReference(fullText, referenceElement.RefSwitch);

											if (String.Compare(searchString, displayedText, StringComparison.InvariantCultureIgnoreCase) != 0)
											{
												outOfDate = true;
											}
										}
									}

									if (!found)
									{
										// Matches by equality against the elements collected by
										// EstablishParentsForNumberingElements; if the target's
										// element was never collected, the numbering of the target
										// line's first token is tried instead.
										List<NumberingElement> numberingElementList = numberingElements.Where(x => x == firstTargetTokenNumberingElement).ToList();

										if (numberingElementList.Count == 0)
										{
											targetToken = Shared.FindFirstTokenInLine(targetToken);
											numberingElementList = numberingElements.Where(x => x == targetToken.NumberingElement).ToList();
										}

										if (numberingElementList.Count > 0)
										{
											NumberingElement numberingElement = numberingElementList[0];
											searchString = FormatTextByReference(numberingElement.KeyBasedOnTextFullPathStopNumberingKeyWords, referenceElement.RefSwitch);

											// A match is either equality or the computed path
											// ending with the shown text, so "2.1" shown for a
											// path "1.2.1" still counts as current.
											if (String.Compare(searchString, displayedText, StringComparison.InvariantCultureIgnoreCase) != 0 && !searchString.EndsWith(displayedText, StringComparison.InvariantCultureIgnoreCase))
											{
												// The full path that keeps numbering key words is
												// tried as a second chance only when it differs from
												// the stripped path; when they are equal the first
												// failed comparison is final.
												string fullText = numberingElement.KeyBasedOnTextFullPath;

												// Will be the same if there isn't a transition numbering/list numbering
												// We can just involve the string compare comparison just above rather than re-invoking it.
												if (numberingElement.KeyBasedOnTextFullPathStopNumberingKeyWords != fullText)
												{
													searchString = FormatTextByReference(fullText, referenceElement.RefSwitch);

													if (String.Compare(searchString, displayedText, StringComparison.InvariantCultureIgnoreCase) != 0 && !searchString.EndsWith(displayedText, StringComparison.InvariantCultureIgnoreCase))
													{
														outOfDate = true;
													}
												}
												else
												{
													outOfDate = true;
												}
											}
										}
										else
										{
											outOfDate = true;
										}
									}
								}
							}
							else
							{
								// A W reference whose target has neither a numbering nor a
								// list-number element is flagged.
								outOfDate = true;
							}
						}

						//- Full path not including the item number (/W)
						if ((referenceElement.RefSwitch & ERefSwitch.fullPathNotIncludingTheItem) != 0)
						{
							outOfDateList = seedDataBookmarks[reflBookmark];
							targetToken = FindTargetToken(outOfDateList, token);

							NumberingElement firstTargetTokenNumberingElement = null;

							if (targetToken.NumberingElement != null)
							{
								firstTargetTokenNumberingElement = targetToken.NumberingElement;
							}
							else
							{
								if (targetToken.ListNumElement != null)
								{
									firstTargetTokenNumberingElement = targetToken.ListNumElement;
								}
							}

							// List-number targets take the suffix-repair path below;
							// numbering-list targets and targets without any element fall to the
							// search in the else branch.
							if (firstTargetTokenNumberingElement != null && firstTargetTokenNumberingElement.Type == ENumberingObjectType.ListNumList) // numbering list item
							{
								string searchString = FormatTextByReference(firstTargetTokenNumberingElement.KeyBasedOnTextFullPathStopNumberingKeyWords, referenceElement.RefSwitch);

								// Unlike the other checks, exact equality here is case-sensitive,
								// but the suffix test ignores case.
								if (!searchString.Equals(displayedText) && !searchString.EndsWith(displayedText, StringComparison.OrdinalIgnoreCase))
								{
									// Handles shown text longer than the item's path. Example:
									// shown "3.2(a)" with path "(a)" rebuilds the path from the
									// previous numbering element's stripped path "3.2" plus "(a)"
									// and compares again.
									if (displayedText.EndsWith(searchString, StringComparison.OrdinalIgnoreCase))
									{
										// Takes NumberingElement from the token this helper
										// returns, so the rebuilt path uses that earlier token's
										// numbering.
										ISequentialTokenPlus firstPreviousTokenWithNumberingElement = Shared.FindFirstPreviousTokenWithNumberingElement(targetToken);

										if (firstPreviousTokenWithNumberingElement.NumberingElement != null)
										{
											StringBuilder newNumberingElementText = new StringBuilder(firstPreviousTokenWithNumberingElement.NumberingElement.KeyBasedOnTextFullPathStopNumberingKeyWords);
											newNumberingElementText.Append(searchString);

											searchString = FormatTextByReference(newNumberingElementText.ToString(), referenceElement.RefSwitch);

											if (!searchString.Equals(displayedText) && !searchString.EndsWith(displayedText, StringComparison.OrdinalIgnoreCase))
											{
												outOfDate = true;
											}
										}
										else
										{
											outOfDate = true;
										}
									}
									else
									{
										outOfDate = true;
									}
								}
							}
							else
							{
								// If firstTargetTokenNumberingElement is null, no collected
								// element equals it and the fallback to the target line's first
								// token is used.
								List<NumberingElement> numberingElementList = numberingElements.Where(x => x == firstTargetTokenNumberingElement).ToList();

								if (numberingElementList.Count == 0)
								{
									targetToken = Shared.FindFirstTokenInLine(targetToken);
									numberingElementList = numberingElements.Where(x => x == targetToken.NumberingElement).ToList();
								}

								if (numberingElementList.Count > 0)
								{
									NumberingElement numberingElement = numberingElementList[0];
									string searchString = FormatTextByReference(numberingElement.KeyBasedOnTextFullPathStopNumberingKeyWords, referenceElement.RefSwitch);

									// Same two-stage comparison as the W branch: first the path
									// without numbering key words, then the full path only if it
									// differs.
									if (String.Compare(searchString, displayedText, StringComparison.InvariantCultureIgnoreCase) != 0 && !searchString.EndsWith(displayedText, StringComparison.InvariantCultureIgnoreCase))
									{
										string fullText = numberingElement.KeyBasedOnTextFullPath;

										// Will be the same if there isn't a transition numbering/list numbering
                                    // We can just bypass the string compare line just above rather than re-invoking it.
										if (numberingElement.KeyBasedOnTextFullPathStopNumberingKeyWords != fullText)
										{
											searchString = FormatTextByReference(fullText, referenceElement.RefSwitch);

											if (String.Compare(searchString, displayedText, StringComparison.InvariantCultureIgnoreCase) != 0 && !searchString.EndsWith(displayedText, StringComparison.InvariantCultureIgnoreCase))
											{
												outOfDate = true;
											}
										}
										else
										{
											outOfDate = true;
										}
									}
								}
								else
								{
									outOfDate = true;
								}
							}
						}

						//- Numbered item: no context (/n)
						if ((referenceElement.RefSwitch & ERefSwitch.N) != 0 && ((referenceElement.RefSwitch & ERefSwitch.W) == 0 && (referenceElement.RefSwitch & ERefSwitch.fullPathNotIncludingTheItem) == 0 && (referenceElement.RefSwitch & ERefSwitch.R) == 0 && (referenceElement.RefSwitch & ERefSwitch.NumberedItemNormalContext) == 0) || (!String.IsNullOrEmpty(reflBookmark) && outOfDateList.Count == 0))
						{
							// Runs for N without any of W, the full-path switch, R or
							// NumberedItemNormalContext. It also runs whenever none of the R, W or
							// full-path branches filled outOfDateList, so a reference with only P
							// or no switches is text-compared here too.
							outOfDateList = seedDataBookmarks[reflBookmark].ToList();

							// These RemoveAt calls act on a copy, so the list stored in
							// seedDataBookmarks stays whole for later references to the same bookmark.
							if (outOfDateList.Count > 1 && outOfDateList[outOfDateList.Count - 1].NumberingElement != null)
							{
								// Drops a trailing and then a leading numbering token when more
								// than one token remains, so the compared text is the bookmarked
								// body; a single-token list is left whole.
								outOfDateList.RemoveAt(outOfDateList.Count - 1);
							}
							
							if (outOfDateList.Count > 1 && outOfDateList[0].NumberingElement != null)
							{
								outOfDateList.RemoveAt(0);
							}

							// Joined text of the remaining tokens is formatted with only P,
							// matching how displayedText was formatted.
							string searchString = FormatTextByReference(Shared.GenerateTextForReferences(outOfDateList), ERefSwitch.P);

							if (String.Compare(searchString, displayedText, StringComparison.OrdinalIgnoreCase) != 0)
							{
								outOfDate = true;
							}
						}

						// The parent result for a bookmark is created once, from the first
						// out-of-date reference to it; later references only add child entries.
						if (outOfDate)
						{
							if (!dictionaryOfReferenceListOutOfDateResults.ContainsKey(reflBookmark))
							{
								TokenResult tokenResult = new TokenResult(new List<IToken>(), MicroEngineGroupNames.GroupsByGroup[EGroupName.SectionReferencesListOutOfDate].GroupNameId, null, null, TokenResultSeverity.Info)
														  {
															  EngineName = MicroEngineGroupNames.GroupsByGroup[EGroupName.SectionReferencesListOutOfDate].EngineName,
															  Children = new List<ITokenResult>()
														  };

								// When no switch branch set a target, the first bookmarked token
								// anchors the result.
								targetToken = targetToken ?? outOfDateList[0];

								ISequentialTokenPlus firstTokenInTheLine = Shared.FindFirstTokenInLine(targetToken);

								if (firstTokenInTheLine.Id != targetToken.Id)
								{
									outOfDateList = new[] { firstTokenInTheLine }.Concat(outOfDateList).ToList();
								}

								// The anchor tokens are the first sentence around the target,
								// bounded by the 50 and 50 limits, and replace the list built on
								// the lines just above.
								outOfDateList = Shared.SelectFirstSentenceOrUpToNCharacters(targetToken, 50, 50);

								tokenResult.TextSources[0].Tokens.AddRange(outOfDateList);
								tokenResult.TextSources[0].Anchor = true;
								tokenResult.Text = Shared.GenerateText(outOfDateList);
								tokenResult.Severity = TokenResultSeverity.Warning;
								tokenResult.Message = requestSource == RequestSource.Web ? Resources.ReferenceOutOfDateWebMessage : Resources.ReferenceOutOfDateMessage;
								dictionaryOfReferenceListOutOfDateResults[reflBookmark] = tokenResult;
							}

							// Each referencing token gets its own child entry, so the parent lists
							// every out-of-date reference to the bookmark.
							TokenResult outOfDateEntry = Shared.GetReferenceListTokenResult(token, MicroEngineGroupNames.GroupsByGroup[EGroupName.SectionReferencesListOutOfDate].GroupNameId);
							outOfDateEntry.EngineName = MicroEngineGroupNames.GroupsByGroup[EGroupName.SectionReferencesListOutOfDate].EngineName;

							if (dictionaryOfReferenceListOutOfDateResults[reflBookmark].Children == null)
							{
								dictionaryOfReferenceListOutOfDateResults[reflBookmark].Children = new List<ITokenResult>();
							}

							dictionaryOfReferenceListOutOfDateResults[reflBookmark].Children.Add(outOfDateEntry);
						}
						else
						{
							// The empty-list test runs only before this bookmark's group exists; a
							// current reference with no gathered target tokens then produces no
							// result at all.
							if (!dictionaryOfReferenceListResults.ContainsKey(reflBookmark))
							{
								if (outOfDateList == null || outOfDateList.Count == 0)
								{
									continue;
								}

								TokenResult tokenResult = new TokenResult(new List<IToken>(), MicroEngineGroupNames.GroupsByGroup[EGroupName.SectionReferencesList].GroupNameId, null, null, TokenResultSeverity.Info)
														  {
															  EngineName = MicroEngineGroupNames.GroupsByGroup[EGroupName.SectionReferencesList].EngineName
														  };

								targetToken = targetToken ?? outOfDateList[0];

								ISequentialTokenPlus firstTokenInTheLine = Shared.FindFirstTokenInLine(targetToken);

								if (firstTokenInTheLine.Id != targetToken.Id)
								{
									outOfDateList = new[] { firstTokenInTheLine }.Concat(outOfDateList).ToList();
								}

								outOfDateList = Shared.SelectFirstSentenceOrUpToNCharacters(targetToken, 50, 50);

								tokenResult.TextSources[0].Tokens.AddRange(outOfDateList);
								tokenResult.TextSources[0].Anchor = true;
								tokenResult.Text = Shared.GenerateText(outOfDateList);
								dictionaryOfReferenceListResults[reflBookmark] = tokenResult;
							}

							TokenResult normalEntry = Shared.GetReferenceListTokenResult(token, MicroEngineGroupNames.GroupsByGroup[EGroupName.SectionReferencesList].GroupNameId);
							normalEntry.EngineName = MicroEngineGroupNames.GroupsByGroup[EGroupName.SectionReferencesList].EngineName;

							if (dictionaryOfReferenceListResults[reflBookmark].Children == null)
							{
								dictionaryOfReferenceListResults[reflBookmark].Children = new List<ITokenResult>();
							}

							dictionaryOfReferenceListResults[reflBookmark].Children.Add(normalEntry);
						}
					}
					else
					{
						// Not-found references are never grouped: each one is its own warning,
						// with Anchor set to false on its first text source.
						TokenResult tokenResult = Shared.GetReferenceListTokenResult(token, MicroEngineGroupNames.GroupsByGroup[EGroupName.SectionReferenceListNotFound].GroupNameId);
						tokenResult.EngineName = MicroEngineGroupNames.GroupsByGroup[EGroupName.SectionReferenceListNotFound].EngineName;
						tokenResult.TextSources[0].Anchor = false;
						tokenResult.Severity = TokenResultSeverity.Warning;
						tokenResult.Message = requestSource == RequestSource.Web ? Resources.ReferenceNotFoundWebMessage : Resources.ReferenceNotFoundMessage;
						result.SectionReferencesNotFound.Add(tokenResult);
					}
				}
			}

			// Grouped parents are added only after the loop, so every child from every reference
			// is already attached.
			result.SectionReferences.AddRange(dictionaryOfReferenceListResults.Values.ToList());
			result.SectionReferencesOutOfDate.AddRange(dictionaryOfReferenceListOutOfDateResults.Values.ToList());

			return result;
		}

		/// <summary>
		/// Picks the token that stands for a bookmark's target. Returns null only for a null or
		/// empty list, and otherwise falls back to the first token on the first bookmarked token's
		/// line.
		/// </summary>
		static ISequentialTokenPlus FindTargetToken(IReadOnlyList<ISequentialTokenPlus> targetTokens, ISequentialTokenPlus targetingToken)
		{
			if (targetTokens == null || targetTokens.Count == 0)
			{
				return null;
			}

			ISequentialTokenPlus targetToken = null;

			var firstTokenLine = targetTokens[0].LineNumber;
			var lastTokenLine = targetTokens[targetTokens.Count - 1].LineNumber;

			// The reference is not on the bookmark's last line. If the second token carries a
			// paragraph-mark bookmark with the reference's name, the bookmark starts at the
			// previous paragraph mark and the line of the first token is used.
			if (targetingToken.LineNumber != lastTokenLine)
			{
				if (targetTokens.Count > 1 && targetTokens[1] != null && targetTokens[1].BookmarksFromPreviousParagraphMark != null)
				{
					string refName = targetingToken.ReferenceElement.RefBookmark;
					foreach (KeyValuePair<string, Bookmark> bookmarksFromPreviousParagraphMark in targetTokens[1].BookmarksFromPreviousParagraphMark)
					{
						if (bookmarksFromPreviousParagraphMark.Value.Name == refName)
						{
							// A matching bookmark whose first entry is null returns the second
							// token directly; when no name matches, the loop ends with targetToken
							// still null and the final fallback applies.
							targetToken = targetTokens[0];
							if (targetToken == null)
							{
								return targetTokens[1];
							}
							
							return Shared.FindFirstTokenInLine(targetToken);
						}
					}
				}
				else
				{
					// A list-number element on the last bookmarked token takes priority over every
					// other candidate.
					if (targetTokens[targetTokens.Count - 1].ListNumElement != null)
					{
						return targetTokens[targetTokens.Count - 1];
					}

					// A numbered or list-numbered first token on the first token's line is
					// returned next.
					ISequentialTokenPlus firstTokenInLine = Shared.FindFirstTokenInLine(targetTokens[0]);

					if (firstTokenInLine.NumberingElement != null || firstTokenInLine.ListNumElement != null)
					{
						return firstTokenInLine;
					}

					// Keeps the last token of the first consecutive run of numbered tokens.
					// Candidates are tokens with a numbering element, and first-line tokens with a
					// list-number element; the first non-candidate after a match stops the scan.
					foreach (ISequentialTokenPlus token in targetTokens)
					{
						if (token.LineNumber != firstTokenLine && token.NumberingElement == null)
						{
							if (targetToken != null)
							{
								break;
							}
						}
						else if (token.NumberingElement == null && token.ListNumElement == null)
						{
							if (targetToken != null)
							{
								break;
							}
						}
						else
						{
							targetToken = token;
						}
					}
				}
			}
			else
			{
				// On the bookmark's last line, the first list-number token whose text ends the
				// reference's text is chosen. Example: reference "Step (b)" picks a token whose
				// list-number text is "(b)".
				if (targetingToken.ReferenceElement != null)
				{
					foreach (ISequentialTokenPlus sequentialTokenPlus in targetTokens.Where(x => x.ListNumElement != null).ToList())
					{
						if (targetingToken.ReferenceElement.Text.EndsWith(sequentialTokenPlus.ListNumElement.Text))
						{
							targetToken = sequentialTokenPlus;
							break;
						}
					}
				}
			}

			return targetToken ?? Shared.FindFirstTokenInLine(targetTokens[0]);
		}

		/// <summary>
		/// Builds Parent and Ilvl links for numbering-list and list-number elements in document
		/// order, and returns them in that order. A list-number element is collected only after at
		/// least one element exists, and it is parented only in the cases below.
		/// </summary>
		static List<NumberingElement> EstablishParentsForNumberingElements(List<SequentialTokenPlus> tokens)
		{
			//- Establish the return collection.
			List<NumberingElement> returnCollection = new List<NumberingElement>();

			//- Create a cache to store data to find numbering element structures in constant time. This is a Dictionary where the key is the AbstractNumId
			//- and the value is a Dictionary where the Key is the Ilvl and the value is the NumberingElement itself. When we assess the parent for a numbering, list object,
			//- we need to consider its previous elements. If the numbering element text is at a higher level than a previous numbering element, the previous
			//- numbering element is its parent. Otherwise, we search the cache for the element with the same AbstractNumId
			//- at this level or a lower one.
			Dictionary<string, Dictionary<int, NumberingElement>> numberingElementCache = new Dictionary<string, Dictionary<int, NumberingElement>>();

			//- Cache the SequentialTokenPlus object of each NumberingElement
			//- to look up its line number and justification.
			Dictionary<NumberingElement, ISequentialTokenPlus> numberingElementTokenLookup = new Dictionary<NumberingElement, ISequentialTokenPlus>();

			foreach (SequentialTokenPlus token in tokens)
			{
				if (token.NumberingElement != null && token.NumberingElement.Type == ENumberingObjectType.NumberingList)
				{
					// A numbering element after a centered list-number element gets no parent
					// assignment, so its Parent stays as it was.
					if (returnCollection.Count > 0)
					{
						NumberingElement lastNumberingElement = returnCollection.Last();

						if (lastNumberingElement.Type == ENumberingObjectType.NumberingList)
						{
							AssignParentForNumberingListElement(lastNumberingElement, token, numberingElementCache);
						}
						else if (lastNumberingElement.Type == ENumberingObjectType.ListNumList && numberingElementTokenLookup[lastNumberingElement].Justification != EJustfication.Center)
						{
							AssignParentForNumberingListElement(lastNumberingElement, token, numberingElementCache);
						}
					}

					// AssignParent runs before the cache update, so the cache searched there holds
					// only earlier elements.
					numberingElementTokenLookup[token.NumberingElement] = token;

					UpdateNumberingElementsLevelCache(numberingElementCache, token.NumberingElement);

					returnCollection.Add(token.NumberingElement);
				}
				else if (token.ListNumElement != null && token.ListNumElement.Type == ENumberingObjectType.ListNumList && returnCollection.Count > 0)
				{
					// Only reached once an element was collected, so list-number tokens before the
					// first numbering element are neither parented nor collected.
					NumberingElement lastNumberingElement = returnCollection.Last();

					if (lastNumberingElement.Type == ENumberingObjectType.NumberingList)
					{
						// Becomes a child of the preceding numbering element only when on the same
						// line or the next line; further away it is collected with its links
						// untouched.
						if (numberingElementTokenLookup[lastNumberingElement].LineNumber == token.LineNumber || token.LineNumber - numberingElementTokenLookup[lastNumberingElement].LineNumber == 1)
						{
							token.ListNumElement.Parent = lastNumberingElement;
							token.ListNumElement.Ilvl = lastNumberingElement.Ilvl + 1;
						}
					}
					else if (lastNumberingElement.Type == ENumberingObjectType.ListNumList)
					{
						// Same list name or same pattern makes it a sibling of the previous
						// list-number element, copying that element's parent and level.
						if (lastNumberingElement.ListNumListName == token.ListNumElement.ListNumListName || lastNumberingElement.PatternArrayRawTypesString == token.ListNumElement.PatternArrayRawTypesString)
						{
							token.ListNumElement.Parent = lastNumberingElement.Parent;
							token.ListNumElement.Ilvl = lastNumberingElement.Ilvl;
						}
						else if (numberingElementTokenLookup[lastNumberingElement].LineNumber == token.LineNumber)
						{
							bool foundNumberingElementMatch = false;

							// Iterate backwards, while we remain on the same line (token.LineNumber), to find the last list numbering element
							// with the same abstractNumId. If found, it becomes the parent and its level is kept;
							// otherwise the last numbering element is the parent, one level up.
							for (int x = returnCollection.Count - 1; x >= 0; x--)
							{
								// The backward scan stops at the first numbering-list element or
								// at an element on another line, so only list-number elements of
								// the current line are considered.
								if (returnCollection[x].Type == ENumberingObjectType.NumberingList || numberingElementTokenLookup[returnCollection[x]].LineNumber != token.LineNumber)
								{
									break;
								}

								if (returnCollection[x].AbstractNumId == token.ListNumElement.AbstractNumId)
								{
									lastNumberingElement = returnCollection[x];
									foundNumberingElementMatch = true;
									break;
								}
							}

							token.ListNumElement.Parent = lastNumberingElement;

							// When a same-line match is found, the new element takes that match as
							// parent but keeps its level; otherwise it sits one level below the
							// last element.
							if (foundNumberingElementMatch)
							{
								token.ListNumElement.Ilvl = lastNumberingElement.Ilvl;
							}
							else
							{
								token.ListNumElement.Ilvl = lastNumberingElement.Ilvl + 1;
							}
						}
						else if (numberingElementTokenLookup[lastNumberingElement].Justification != EJustfication.Center)
						{
							// An off-line list-number after a non-centered one attaches to the
							// nearest earlier numbering-list element, one level deeper; if there
							// is none it stays unparented.
							for (int x = returnCollection.Count - 1; x >= 0; x--)
							{
								if (returnCollection[x].Type == ENumberingObjectType.NumberingList)
								{
									token.ListNumElement.Parent = returnCollection[x];
									token.ListNumElement.Ilvl = returnCollection[x].Ilvl + 1;
									break;
								}
							}
						}
						else
						{
							// After a centered list-number on another line the element is reset to
							// level 0 without a parent.
							token.ListNumElement.Ilvl = 0;
						}
					}

					// Every collected element is also put in the token lookup, so the lookups by
					// lastNumberingElement and returnCollection[x] always find a key.
					numberingElementTokenLookup[token.ListNumElement] = token;
					UpdateNumberingElementsLevelCache(numberingElementCache, token.ListNumElement);
					
					returnCollection.Add(token.ListNumElement);
				}
			}

			return returnCollection;
		}

		/// <summary>
		/// Sets token.NumberingElement.Parent from the previous element's level. Equal means
		/// sibling, deeper means child, and shallower means the cache is searched; if the cache has
		/// no entry for the AbstractNumId or no level found, Parent is left unchanged.
		/// </summary>
		static void AssignParentForNumberingListElement(NumberingElement lastNumberingElement, SequentialTokenPlus token, Dictionary<string, Dictionary<int, NumberingElement>> numberingElementsLevelCache)
		{
			//- If the last numbering element ilvl is equivalent, the current token is a sibling of the last numbering element.
			if (lastNumberingElement.Ilvl == token.NumberingElement.Ilvl)
			{
				token.NumberingElement.Parent = lastNumberingElement.Parent;
				return;
			}
			// If the last numbering element ilvl is less than this token's ilvl, the last numbering element is a parent of this token.
			if (lastNumberingElement.Ilvl < token.NumberingElement.Ilvl)
			{
				token.NumberingElement.Parent = lastNumberingElement;
				return;
			}

			Dictionary<int, NumberingElement> cacheDictionary;

			//- If the last numbering element ilvl is greater than this token's ilvl, we need to search our collection for the highest numbering element
			//- for the same abstractNumId, starting with the ilvl of this token. In short, we start where this token's ilvl (and search for its parent)
			//- and work down to the zero element. So if the ilvl if 2, search for 2, then 1, then 0.
			if (lastNumberingElement.Ilvl > token.NumberingElement.Ilvl && numberingElementsLevelCache.TryGetValue(token.NumberingElement.AbstractNumId, out cacheDictionary))
			{
				// Example: after 1 (level 0), 1.1 (level 1) and 1.1.1 (level 2), a new level-0
				// item finds the cached level-0 "1" and takes its parent, becoming a sibling of
				// "1".
				for (int x = token.NumberingElement.Ilvl; x >= 0; x--)
				{
					NumberingElement numberingElement;
					if (cacheDictionary.TryGetValue(x, out numberingElement))
					{
						// A cached element at the same level is a sibling, so its parent is
						// shared; one found at a lower level is itself the parent.
						if (token.NumberingElement.Ilvl == x)
						{
							token.NumberingElement.Parent = numberingElement.Parent;
						}
						else
						{
							token.NumberingElement.Parent = numberingElement;
						}
						
						return;
					}
				}
			}
		}

		/// <summary>
		/// Keeps, per AbstractNumId, the current chain of open levels. Adding an element drops its
		/// own level and every deeper one, then stores it.
		/// </summary>
		static void UpdateNumberingElementsLevelCache(IDictionary<string, Dictionary<int, NumberingElement>> numberingElementsLevelCache, NumberingElement numberingElement)
		{
			Dictionary<int, NumberingElement> levelCacheDictionary;
			if (!numberingElementsLevelCache.TryGetValue(numberingElement.AbstractNumId, out levelCacheDictionary))
			{
				levelCacheDictionary = new Dictionary<int, NumberingElement>();
				numberingElementsLevelCache[numberingElement.AbstractNumId] = levelCacheDictionary;
			}

			// Remove anything higher or equal.
			List<int> keys = levelCacheDictionary.Keys.ToList();
			keys.Sort();

			// Example: cache {0:A, 1:B, 2:C} plus D at level 1 removes 1 and 2, leaving {0:A,
			// 1:D}; this removal also keeps the Add below from hitting an existing key.
			for (int x = (keys.Count - 1); x >= 0; x--)
			{
				if (keys[x] >= numberingElement.Ilvl)
				{
					levelCacheDictionary.Remove(keys[x]);
				}
			}

			levelCacheDictionary.Add(numberingElement.Ilvl, numberingElement);
		}

		/// <summary>
		/// Reduces a numbering or reference text to the form used in comparisons, according to the
		/// switch flags. The flags are applied in this order: key-word removal, trailing period,
		/// then the below/above suffix, with the normalizers last.
		/// </summary>
		static string FormatTextByReference(string numberingString, ERefSwitch eRefSwitch)
		{
			//- Drop numbering key words when the text holds more than one word.
			if ((eRefSwitch & ERefSwitch.F) != 0)
			{
				// Single-word text is kept even if it is a key word, so a lone key word is never
				// reduced to an empty string.
				string[] sn = numberingString.Split(Spaces, StringSplitOptions.RemoveEmptyEntries);

				if (sn.Length > 1)
				{
					StringBuilder sb = new StringBuilder();
					foreach (var s in sn)
					{
						if (!NumberingFactory.HashSetNumberingKeyWords.Contains(s))
						{
							if (sb.Length > 0)
							{
								sb.Append(Characters.Space);
							}

							sb.Append(s);
						}
					}

					numberingString = sb.ToString();
				}
			}

			// The full-path, W and R cases each remove at most one trailing period. Example:
			// "2.1." becomes "2.1" but "2.1.." keeps one period.
			if ((eRefSwitch & ERefSwitch.fullPathNotIncludingTheItem) != 0)
			{
				if (numberingString.EndsWith("."))
				{
					numberingString = numberingString.Substring(0, numberingString.Length - 1);
				}
			}
			else if ((eRefSwitch & ERefSwitch.W) != 0)
			{
				if (numberingString.EndsWith("."))
				{
					numberingString = numberingString.Substring(0, numberingString.Length - 1);
				}
			}
			else if ((eRefSwitch & ERefSwitch.R) != 0 && numberingString.EndsWith("."))
			{
				numberingString = numberingString.Substring(0, numberingString.Length - 1);
			}

			// Removes the suffix with its leading space and ignores case. Example: "Section 4
			// Below" becomes "Section 4"; text ending in "below" without a space before it is left
			// alone.
			if ((eRefSwitch & ERefSwitch.P) != 0)
			{
				if (numberingString.ToLower().EndsWith(" below"))
				{
					numberingString = numberingString.Substring(0, numberingString.Length - " below".Length);
				}
				else if (numberingString.ToLower().EndsWith(" above"))
				{
					numberingString = numberingString.Substring(0, numberingString.Length - " above".Length);
				}
			}

			// The Shared normalizers run innermost first, from GetNormalizedText out to
			// RemoveSpaceCharacters, with a Trim before the last one.
			return Shared.RemoveSpaceCharacters(Shared.RemoveFootnoteEndnoteCharacters(Shared.RemoveNoWidthNonBreak(Shared.RemoveNoWidthOptionalBreak(Shared.RemoveLeftToRightMark(Shared.GetNormalizedText(numberingString))))).Trim());
		}

		#endregion
	}
}
