/*
 * Turns citation token results into grouped case citations and appends diagnostic results to the
 * same list. GroupCitations wraps each TokenResult in a CaseCitation, pairs them in
 * _citationHolder, sorts the citations and runs fixed passes: link short and long forms, flag
 * capitalization variants, merge matching groups, copy each group root's text and group fields
 * onto its members, and flag short forms left unmatched. Groups are keyed in _groupings by their
 * root citation, and generated warnings map back to their citation in _errorCitations.
 * SetCitationLookups reads both maps, so it belongs after GroupCitations. The static
 * FixStateFederalGroupings separately moves results between federal and state lists by text.
 */
using Symenex.DocumentAnalysis.Core.Citations;
using Symenex.DocumentAnalysis.Core.Common;
using Symenex.DocumentAnalysis.Core.Properties;
using Symenex.NaturalLanguageProcessor;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Symenex.DocumentAnalysis.Core.Citations
{
    internal class CitationGrouper
    {
        /// <summary>
        /// The error message group name id
        /// </summary>
        public static string ErrorGroupNameId = "Citation";

        /// <summary>
        /// The citations
        /// </summary>
        public readonly List<CaseCitation> Citations;

        /// <summary>
        /// The citation holder dictionary
        /// </summary>
        private readonly Dictionary<CaseCitation, TokenResult> _citationHolder;

        /// <summary>
        /// The error citations
        /// </summary>
        private readonly Dictionary<TokenResult, CaseCitation> _errorCitations;

        /// <summary>
        /// The groupings
        /// </summary>
        private readonly Dictionary<CaseCitation, List<CaseCitation>> _groupings;

        /// <summary>
        /// The short to long dictionary
        /// </summary>
        private readonly Dictionary<string, string> _shortToLongDictionary;

        /// <summary>
        /// The case names
        /// </summary>
        private readonly HashSet<string> _caseNames;

        /// <summary>
        /// The commonly used names
        /// </summary>
        private readonly HashSet<string> _commonlyUsedNames;

        /// <summary>
        /// The groups without the groupName with no pincite at the end
        /// </summary>
        private static readonly HashSet<string> NoPinciteStringExclusionGroupNameIds = new HashSet<string>()
        {
            EGroupName.California_50_1995_1990.ToString(),
            EGroupName.California_50_1980_1970.ToString(),
            EGroupName.California_50_1995_1970.ToString(),
            EGroupName.California_50_1965_1945.ToString(),
            EGroupName.California_50_1940_1797.ToString(),
            EGroupName.NorthEastern_List_Date.ToString(),
            EGroupName.NorthWestern_List_Date.ToString(),
            EGroupName.SouthEastern_List_Date.ToString(),
            EGroupName.SouthWestern_List_Date.ToString(),
            EGroupName.MidAtlantic_List_Date.ToString()
        };

        /// <summary>
        /// Initializes a new instance of the <see cref="CitationGrouper"/> class
        /// </summary>
        /// <param name="tokenResults">The token results</param>
        /// <param name="shortToLongDictionary">The dictionary to help group long and short forms</param>
        /// <exception cref="ArgumentNullException">Exception thrown if token results null or empty</exception>
        public CitationGrouper(List<TokenResult> tokenResults, Dictionary<string, string> shortToLongDictionary = null)
        {
            if (tokenResults == null || tokenResults.Count == 0)
            {
                throw new ArgumentNullException(nameof(tokenResults));
            }

            // TokenResults keeps the caller's list itself, not a copy, so the warning and
            // capitalization results appended during GroupCitations show up in the caller's list
            // too.
            TokenResults = tokenResults;
            _citationHolder = new Dictionary<CaseCitation, TokenResult>();
            _errorCitations = new Dictionary<TokenResult, CaseCitation>();
            Citations = new List<CaseCitation>();
            _groupings = new Dictionary<CaseCitation, List<CaseCitation>>();
            _caseNames = new HashSet<string>();
            _commonlyUsedNames = new HashSet<string>();
            // Without a supplied dictionary, an empty one with case-insensitive current-culture
            // keys is used; a supplied dictionary keeps its own comparer, which then governs the
            // short-to-long lookups in MatchesTaFlaggedShortLongGroup.
            _shortToLongDictionary = shortToLongDictionary ?? new Dictionary<string, string>(StringComparer.CurrentCultureIgnoreCase);
        }

        /// <summary>
        /// Gets the token results
        /// </summary>
        public List<TokenResult> TokenResults { get; }

        /// <summary>
        /// Groups the citations
        /// </summary>
        public void GroupCitations()
        {
            foreach (var tokenResult in this.TokenResults)
            {
                var citation = new CaseCitation(tokenResult);
                // TaggedForm keeps the form given on the token result, so later passes can still
                // tell a user-tagged form from one inferred below, even after
                // tokenResult.CitationForm is overwritten.
                citation.TaggedForm = tokenResult.CitationForm;
                if (tokenResult.CitationForm == CitationForm.Unknown)
                {
                    // For Unknown forms the text becomes the citation without its pincite, except
                    // for the groups listed in NoPinciteStringExclusionGroupNameIds, whose text is
                    // left unchanged.
                    if (!NoPinciteStringExclusionGroupNameIds.Contains(tokenResult.GroupNameId))
                    {
                        tokenResult.Text = citation.GetNoPinciteString();
                    }

                    // Only the token result gets the inferred form; citation.TaggedForm stays
                    // Unknown.
                    tokenResult.CitationForm = citation.IsLongForm ? CitationForm.LongForm : CitationForm.ShortForm;
                }

                this.Citations.Add(citation);
                _citationHolder.Add(citation, tokenResult);
            }

            // The passes below depend on this order: backward scans treat earlier-sorted citations
            // as preceding ones, and the first matching key in sorted order wins when merging.
            this.Citations.Sort();

            if (this.Citations.Count > 0)
            {
                // Order matters: MergeSameGroupings also links leftover citations to existing
                // groups, so the final unmatched short-form check must come after it, and
                // GroupChildrenWithParent must see the merged groups before rewriting member text.
                this.GroupCitationsInternal();
                this.CheckCapitalizationDiscrepency();
                this.MergeSameGroupings();
                this.GroupChildrenWithParent();
                this.FinalShortFormUsedWithoutLongFormCheck();
            }
        }

        /// <summary>
        /// Sets the citation lookups
        /// </summary>
        public void SetCitationLookups()
        {
            // Inverts _citationHolder so each original result finds its citation. Results added by
            // grouping are not in it: warnings are found through _errorCitations, and
            // capitalization results fall through to a new CaseCitation built from themselves. If
            // this runs before GroupCitations, both maps are empty and every result gets a new
            // CaseCitation.
            var tokenResultDictionary = _citationHolder.ToDictionary(x => x.Value, x => x.Key);

            foreach (var result in this.TokenResults)
            {
                if (!tokenResultDictionary.TryGetValue(result, out var citation) &&
                    !_errorCitations.TryGetValue(result, out citation))
                {
                    citation = new CaseCitation(result);
                }

                // Each result gets lookups from its own citation, so grouped members keep their
                // own lookups even though their Text now matches the root's.
                result.CitationLookups = citation.CitationLookups();
            }
        }

        /// <summary>
        /// Groups the citations into short and long form groupings
        /// </summary>
        private void GroupCitationsInternal()
        {
            // An index loop lets the grouping helpers scan both earlier and later citations from
            // the current position. A citation already linked as another's child is skipped,
            // though its party names are still recorded.
            for (var currentIndex = 0; currentIndex < this.Citations.Count; currentIndex++)
            {
                var currentCitation = this.Citations[currentIndex];
                this.UpdateCaseNames(currentCitation);

                // handle unmatched citations
                if (!currentCitation.IsMatched)
                {
                    // Tagged ShortForm wins over detection, while any citation not detected as
                    // long form takes the short-form path, including one tagged LongForm.
                    if (!currentCitation.IsLongForm || currentCitation.TaggedForm == CitationForm.ShortForm)
                    {
                        this.GroupShortForms(currentCitation, currentIndex);
                    }
                    else
                    {
                        // Detected long forms not tagged ShortForm gather their own group here.
                        this.GroupLongForms(currentCitation, currentIndex);
                    }
                }
            }
        }

        /// <summary>
        /// Groups short forms
        /// </summary>
        /// <param name="currentCitation">The current citation</param>
        /// <param name="currentIndex">The current index</param>
        private void GroupShortForms(CaseCitation currentCitation, int currentIndex)
        {
            // case implicit short form
            if (currentCitation.IsImplicitShortForm && currentIndex > 0 && !this._citationHolder[currentCitation].TaCodeAdjacent)
            {
                // An implicit short form joins the group of the citation right before it in sorted
                // order, unless its token result is flagged TaCodeAdjacent, in which case it is
                // matched like any other short form.
                LinkCitations(this.Citations[currentIndex - 1], currentCitation);
                return;
            }

            // find group
            for (var citationIndex = currentIndex - 1; citationIndex >= 0; citationIndex--)
            {
                var otherCitation = this.Citations[citationIndex];
                // Scans earlier citations nearest first and compares against each one's group
                // root. Because && binds tighter than ||, the implicit short form exclusion only
                // guards CitationsMatch; the TA-code check applies to implicit short forms too.
                if (!otherCitation.IsImplicitShortForm && CitationsMatch(otherCitation.ParentCitation, currentCitation) ||
                    MatchesTaFlaggedShortLongGroup(otherCitation, currentCitation))
                {
                    LinkCitations(otherCitation, currentCitation);
                    break;
                }
            }

            if (!currentCitation.IsMatched)
            {
                // Fallback when nothing earlier matched: link to the first later citation that is
                // a long form, inferred or tagged.
                for (var citationIndex = currentIndex + 1; citationIndex < this.Citations.Count; citationIndex++)
                {
                    var otherCitation = this.Citations[citationIndex];
                    if ((otherCitation.IsLongForm || otherCitation.TaggedForm == CitationForm.LongForm) &&
                        (CitationsMatch(otherCitation.ParentCitation, currentCitation) || MatchesTaFlaggedShortLongGroup(otherCitation, currentCitation)))
                    {
                        LinkCitations(otherCitation, currentCitation);
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// Groups long forms
        /// </summary>
        /// <param name="currentCitation">The current citation</param>
        /// <param name="currentIndex">The current index</param>
        private void GroupLongForms(CaseCitation currentCitation, int currentIndex)
        {
            // get all forms
            for (var citationIndex = currentIndex + 1; citationIndex < this.Citations.Count; citationIndex++)
            {
                // get matches between citations
                var otherCitation = this.Citations[citationIndex];
                // Parties that GetMatchingParties returns for each later citation go into
                // _commonlyUsedNames, whether or not the two citations end up linked.
                var matchedParties = currentCitation.GetMatchingParties(otherCitation);
                if (matchedParties != null)
                {
                    foreach (var matchedParty in matchedParties)
                    {
                        _commonlyUsedNames.Add(matchedParty.Text);
                    }
                }

                // check match
                if (!otherCitation.IsImplicitShortForm &&
                    !otherCitation.HasCategory(CaseCitation.CitationCategory.SingleParty) &&
                    CitationsMatch(currentCitation, otherCitation))
                {
                    // No break here: one long form collects every later matching citation, except
                    // implicit short forms and single-party citations.
                    LinkCitations(currentCitation, otherCitation);
                }
            }

            if (!currentCitation.IsMatched)
            {
                // A long form that matched nothing later is attached to the nearest earlier long
                // form it matches, becoming part of that group.
                for (var citationIndex = currentIndex - 1; citationIndex >= 0; citationIndex--)
                {
                    var otherCitation = this.Citations[citationIndex];
                    if ((otherCitation.IsLongForm || otherCitation.TaggedForm == CitationForm.LongForm) &&
                        CitationsMatch(otherCitation, currentCitation))
                    {
                        LinkCitations(otherCitation, currentCitation);
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// Checks capitalization discrepancies among all found citations
        /// </summary>
        private void CheckCapitalizationDiscrepency()
        {
            // Results are buffered and added to TokenResults once all citations have been
            // compared. added holds indexes already handled, so a citation that joined an earlier
            // set never becomes an anchor itself.
            var results = new List<TokenResult>();
            var added = new HashSet<int>();
            for (int i = 0; i < this.Citations.Count; i++)
            {
                var anchorCitation = this.Citations[i];
                // Citations with no tokens, or whose first token is not an ISequentialTokenPlus,
                // are left out of the comparison.
                var firstCitationToken = anchorCitation.Tokens.Count > 0 ? anchorCitation.Tokens[0] as Common.Plus.ISequentialTokenPlus : null;
                bool hasErrorsForThisCitation = false;
                var capitalizationTypes = new List<ReplacementForm>();
                var capitalizedCitationTokens = new List<TokenResult>();
                var capitalizedCitations = new Dictionary<string, CaseCitation>();
                if (added.Contains(i))
                {
                    continue;
                }

                added.Add(i);
                if (firstCitationToken == null)
                {
                    continue;
                }

                // A citation inside a paragraph that IsParagraphUppercased reports as uppercased
                // is skipped, unless the citation stands alone on its lines as
                // IsCitationWholeParagraph judges it.
                if (!this.IsCitationWholeParagraph(anchorCitation) && Common.Shared.IsParagraphUppercased(firstCitationToken))
                {
                    continue;
                }

                capitalizedCitationTokens.Add(this._citationHolder[anchorCitation]);
                // The anchor's text starts with one occurrence and each new variant with zero;
                // each later match adds one to its own text's entry. Example: anchor "Alpha v.
                // Beta" plus two "alpha v. beta" ends with counts 1 and 2.
                capitalizationTypes.Add(new ReplacementForm(anchorCitation.ConformedText, new CitationSortingCriteria(1, anchorCitation.BeginningIndex, anchorCitation.FootnoteSubIndex)));

                for (int j = i + 1; j < this.Citations.Count; j++)
                {
                    var compareCitation = this.Citations[j];
                    var compareCitationToken = compareCitation.Tokens.Count > 0 ? compareCitation.Tokens[0] as Common.Plus.ISequentialTokenPlus : null;
                    if (compareCitationToken == null)
                    {
                        continue;
                    }

                    if (!IsCitationWholeParagraph(compareCitation) && Common.Shared.IsParagraphUppercased(compareCitationToken))
                    {
                        continue;
                    }

                    // Membership is decided case-insensitively; only texts that then differ in
                    // exact casing, checked ordinally below, count as a discrepancy.
                    if (string.Equals(anchorCitation.ConformedText, compareCitation.ConformedText, StringComparison.OrdinalIgnoreCase))
                    {
                        // Looks up the exact text, so a repeat of the anchor's own casing finds
                        // the anchor's entry rather than creating a variant.
                        var capitalizationTypeRank = GetCapitalizationTypeWithText(compareCitation.ConformedText, capitalizationTypes);
                        if (capitalizationTypeRank == null)
                        {
                            capitalizationTypeRank = new ReplacementForm(compareCitation.ConformedText, new CitationSortingCriteria(0, compareCitation.BeginningIndex, compareCitation.FootnoteSubIndex));
                            capitalizationTypes.Add(capitalizationTypeRank);
                            // The map holds the anchor under its own text, and each differing
                            // variant is added below. This keeps capitalizedCitations[text] filled
                            // for whichever text sorts first.
                            capitalizedCitations[anchorCitation.ConformedText] = anchorCitation;
                        }

                        if (capitalizationTypeRank.SortingCriteria is CitationSortingCriteria kvp)
                        {
                            kvp.Occurrences++;
                        }

                        // Every case-insensitive match joins the set, including exact repeats of
                        // the anchor, so all of them get a result if any variant exists.
                        added.Add(j);
                        capitalizedCitationTokens.Add(_citationHolder[compareCitation]);
                        if (!anchorCitation.ConformedText.Equals(compareCitation.ConformedText))
                        {
                            if (!capitalizedCitations.ContainsKey(compareCitation.ConformedText))
                            {
                                capitalizedCitations.Add(compareCitation.ConformedText, compareCitation);
                            }

                            hasErrorsForThisCitation = true;
                        }
                    }
                }

                if (hasErrorsForThisCitation)
                {
                    // After sorting, the first entry is taken as the correct text and every
                    // entry's text is offered as a replacement.
                    capitalizationTypes.Sort();

                    if (capitalizationTypes.Count > 0)
                    {
                        var correctConformedText = capitalizationTypes[0];
                        foreach (var tokenResult in capitalizedCitationTokens)
                        {
                            // One Info result per member of the set, including members already
                            // using the chosen casing. Its Text is the chosen casing, or that
                            // citation's no-pincite string when its tagged form was Unknown, and
                            // its engine name comes from the member's own group.
                            var incorrectCitationTokenResult = new TokenResult(
                                textSources: tokenResult.TextSources,
                                group: ErrorGroupNameId,
                                messageTitle: null,
                                message: Resources.CitationInconsistentCapitalization,
                                severity: TokenResultSeverity.Info)
                            {
                                EngineName = MicroEngineGroupNames.GroupsByGroupNameId[tokenResult.GroupNameId].EngineName,
                                Text = capitalizedCitations[correctConformedText.Text].TaggedForm == CitationForm.Unknown ? capitalizedCitations[correctConformedText.Text].GetNoPinciteString() : correctConformedText.Text,
                                Replacements = capitalizationTypes.Select(r => r.Text).ToList()
                            };

                            results.Add(incorrectCitationTokenResult);
                        }
                    }
                }
            }

            TokenResults.AddRange(results);
        }

        /// <summary>
        /// Gets the capitalization type with the provided text
        /// </summary>
        /// <param name="text">The text to search for</param>
        /// <param name="types">The types to search in</param>
        /// <returns>The capitalization type with the provided text or null</returns>
        private static ReplacementForm GetCapitalizationTypeWithText(string text, List<ReplacementForm> types)
        {
            // Linear, exact and case-sensitive search; returns null for a null list, an empty text
            // or no hit, and the first entry when texts repeat.
            ReplacementForm type = null;
            if (types != null && !string.IsNullOrEmpty(text))
            {
                foreach (var t in types)
                {
                    if (!string.IsNullOrEmpty(t?.Text) && t.Text.Equals(text))
                    {
                        type = t;
                        break;
                    }
                }
            }

            return type;
        }

        /// <summary>
        /// Returns true if the citation is the entire paragraph
        /// </summary>
        /// <param name="citation">The citation</param>
        /// <returns>True if the citation is the entire paragraph</returns>
        private bool IsCitationWholeParagraph(CaseCitation citation)
        {
            // A citation counts as a whole paragraph when no token before it shares its first
            // token's line and no token after it shares its last token's line; null or empty
            // tokens give false. Example: a token just before the citation with the same line
            // number makes the result false.
            var tokens = citation.Tokens;
            if (tokens?.Count > 0)
            {
                var firstToken = tokens[0];
                var lastToken = tokens[tokens.Count - 1];
                if (firstToken != null && lastToken != null)
                {
                    var tokenBeforeCitation = firstToken.Previous;
                    var tokenAfterCitation = lastToken.Next;
                    return (tokenBeforeCitation == null || tokenBeforeCitation.LineNumber != firstToken.LineNumber) && (tokenAfterCitation == null || tokenAfterCitation.LineNumber != lastToken.LineNumber);
                }
            }

            return false;
        }

        /// <summary>
        /// Merges same groupings together
        /// </summary>
        private void MergeSameGroupings()
        {
            // Keys are sorted the same way as the citations, so groups are merged forward into
            // later-sorted keys.
            var keys = _groupings.Keys.ToList();
            keys.Sort();

            //// merges same groups
            var keysToRemove = new List<CaseCitation>();
            for (int i = 0; i < keys.Count; i++)
            {
                var currentKey = keys[i];
                // Keys already merged away are skipped; their entries now live under a later key.
                if (keysToRemove.Contains(currentKey))
                {
                    continue;
                }

                if (currentKey.IsLongForm || currentKey.TaggedForm == CitationForm.LongForm)
                {
                    // A long-form key is merged into every later matching long-form key, not just
                    // the first; matching keys that are not long forms are passed over.
                    for (int j = i + 1; j < keys.Count; j++)
                    {
                        // cases match for sure
                        var comparisonCitation = keys[j];
                        if (CanMergeCitationGroups(currentKey, comparisonCitation, keysToRemove))
                        {
                            if (comparisonCitation.IsLongForm || comparisonCitation.TaggedForm == CitationForm.LongForm)
                            {
                                // Merging copies the current group's citations into the later
                                // key's list, so the later key ends up as the combined group's
                                // root.
                                _groupings[comparisonCitation].AddRange(_groupings[currentKey]);
                                keysToRemove.Add(currentKey);
                            }
                        }
                    }
                }
                else
                {
                    // A short-form key is merged into the first later matching key of either form,
                    // then the search stops.
                    for (int j = i + 1; j < keys.Count; j++)
                    {
                        var comparisonCitation = keys[j];
                        if (CanMergeCitationGroups(currentKey, comparisonCitation, keysToRemove))
                        {
                            _groupings[comparisonCitation].AddRange(_groupings[currentKey]);
                            keysToRemove.Add(currentKey);
                            break;
                        }
                    }
                }
            }

            foreach (var key in keysToRemove)
            {
                _groupings.Remove(key);
            }

            //// handle final unmatched citations
            this.GroupFinalUnmatchedCitations(keys);
        }

        /// <summary>
        /// Returns true if the the case name and court should match for citation grouping
        /// </summary>
        /// <param name="citationOne">The first citation</param>
        /// <param name="citationTwo">The second citation</param>
        /// <param name="keysToRemove">The keys to remove</param>
        /// <returns>True if the two citation groupings can be merged together</returns>
        private bool CanMergeCitationGroups(CaseCitation citationOne, CaseCitation citationTwo, List<CaseCitation> keysToRemove)
        {
            // Besides CitationsMatch, the two must share at least one associated reporter unless
            // either has none; a key already merged away is never a target.
            return !keysToRemove.Contains(citationTwo) && this.CitationsMatch(citationOne, citationTwo) &&
                (citationOne.AssociatedReporters.Count == 0 || citationTwo.AssociatedReporters.Count == 0 || citationOne.AssociatedReporters.Overlaps(citationTwo.AssociatedReporters));
        }

        /// <summary>
        /// Groups final unmatched citations
        /// </summary>
        /// <param name="keys">The keys</param>
        private void GroupFinalUnmatchedCitations(List<CaseCitation> keys)
        {
            // Each citation still unmatched after merging is linked to the first key in sorted
            // order that it matches.
            keys.Sort();
            foreach (var citation in this.Citations)
            {
                if (!citation.IsMatched)
                {
                    foreach (var key in keys)
                    {
                        if (CitationsMatch(citation, key))
                        {
                            LinkCitations(key, citation);
                            break;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Groups the children with their parent
        /// </summary>
        private void GroupChildrenWithParent()
        {
            // Each group's members take the root's text, messages and group fields, and short
            // forms listed before the group's first long form get warnings.
            var keyArray = new CaseCitation[_groupings.Keys.Count];
            this._groupings.Keys.CopyTo(keyArray, 0);

            for (var keyIdx = 0; keyIdx < this._groupings.Keys.Count; keyIdx++)
            {
                bool foundMainCitation = false;
                string currentLongText = null;
                var parentCitation = keyArray[keyIdx];
                var parentTokenResult = _citationHolder[parentCitation];
                // Text copied to every member: the root's no-pincite string when its form was
                // untagged, else its own text.
                var parentTextToSet = parentCitation.TaggedForm == CitationForm.Unknown ? parentCitation.GetNoPinciteString() : parentCitation.AsText;
                // The group list starts with the root itself, as LinkCitations creates it, so
                // after sorting the root is walked like any member and can get a warning too.
                _groupings[parentCitation].Sort();
                var toolTips = new List<TokenResult>();
                var citationsToSetAsParentCitationForm = new List<TokenResult> { _citationHolder[parentCitation] };
                // Tracks the longest TaCodeLongForm among the root and its members; a non-empty
                // winner replaces the text of all of them below. Example: codes of 5 and 12
                // characters leave the 12-character one as every member's text.
                string longestCitationText = parentTokenResult.TaCodeLongForm ?? string.Empty;
                foreach (var childCitation in _groupings[parentCitation])
                {
                    if (currentLongText == null)
                    {
                        // The first member's text in sorted order is the Text shown on every
                        // warning in this group.
                        currentLongText = childCitation.TaggedForm == CitationForm.Unknown ? childCitation.GetNoPinciteString() : childCitation.AsText;
                    }

                    if (!foundMainCitation)
                    {
                        // A member counts as the main long form when tagged LongForm, or detected
                        // as long form and not tagged ShortForm. Example: sorted members short,
                        // short, long give two warnings, and the long one stops further warnings.
                        if (childCitation.TaggedForm == CitationForm.LongForm || (childCitation.IsLongForm && childCitation.TaggedForm != CitationForm.ShortForm))
                        {
                            foundMainCitation = true;
                        }
                        else
                        {
                            // handle tool tip for errors
                            var parentTokenResultText = _citationHolder[childCitation];
                            var toolTip = new TokenResult(
                                textSources: parentTokenResultText.TextSources,
                                group: ErrorGroupNameId,
                                messageTitle: null,
                                message: Resources.CitationShortformUsedWithoutLongform,
                                severity: TokenResultSeverity.Warning)
                            {
                                EngineName = MicroEngineGroupNames.GroupsByGroupNameId[parentTokenResultText.GroupNameId].EngineName,
                                Text = currentLongText,
                            };

                            toolTips.Add(toolTip);
                            // Recorded so SetCitationLookups can give this warning the lookups of
                            // the citation it flags.
                            _errorCitations[toolTip] = childCitation;
                        }
                    }

                    var tokenResult = _citationHolder[childCitation];
                    if (tokenResult.TaCodeLongForm != null && tokenResult.TaCodeLongForm.Length > longestCitationText.Length)
                    {
                        longestCitationText = tokenResult.TaCodeLongForm;
                    }

                    citationsToSetAsParentCitationForm.Add(tokenResult);
                    // The member takes on the root's text, messages and group fields so the group
                    // reports as one entry.
                    tokenResult.Text = parentTextToSet;
                    tokenResult.MessageTitle = parentTokenResult.MessageTitle;
                    tokenResult.Message = parentTokenResult.Message;
                    tokenResult.GroupNameId = parentTokenResult.GroupNameId;
                    tokenResult.GroupName = parentTokenResult.GroupName;
                    tokenResult.EngineName = parentTokenResult.EngineName;
                }

                if (!string.IsNullOrEmpty(longestCitationText))
                {
                    parentTokenResult.Text = longestCitationText;
                    foreach (var citationTokenResult in citationsToSetAsParentCitationForm)
                    {
                        citationTokenResult.Text = longestCitationText;
                    }
                }

                // When a long form exists later in the group, the warnings are reworded to say the
                // short form came before it; otherwise they keep the without-long-form message.
                if (foundMainCitation)
                {
                    foreach (var toolTip in toolTips)
                    {
                        toolTip.Message = Resources.CitationShortformUsedBeforeLongform;
                    }
                }

                // Warnings are appended group by group, after the original results.
                TokenResults.AddRange(toolTips);
            }
        }

        /// <summary>
        /// Performs the final short form used without long form check
        /// </summary>
        private void FinalShortFormUsedWithoutLongFormCheck()
        {
            // Flags short forms, tagged or untagged and not detected as long, that no pass linked
            // to any group; unlike the warnings from GroupChildrenWithParent, no Text is assigned
            // here.
            foreach (var citation in this.Citations)
            {
                if (citation.TaggedForm == CitationForm.ShortForm || (citation.TaggedForm == CitationForm.Unknown && !citation.IsLongForm))
                {
                    if (!citation.IsMatched)
                    {
                        var tokenResult = _citationHolder[citation];
                        var toolTip = new TokenResult(
                            textSources: tokenResult.TextSources,
                            group: ErrorGroupNameId,
                            messageTitle: null,
                            message: Resources.CitationShortformUsedWithoutLongform,
                            severity: TokenResultSeverity.Warning)
                        {
                            EngineName = MicroEngineGroupNames.GroupsByGroupNameId[tokenResult.GroupNameId].EngineName,
                        };

                        TokenResults.Add(toolTip);
                        this._errorCitations[toolTip] = citation;
                    }
                }
            }
        }

        /// <summary>
        /// Fixes the grouping for state and federal reports
        /// </summary>
        /// <param name="results">The results</param>
        /// <param name="federalResults">The federal results</param>
        /// <param name="stateResults">The state results</param>
        /// <param name="federalGroupName">The federal group name</param>
        /// <param name="stateGroupName">The state group name</param>
        public static void FixStateFederalGroupings(List<TokenResult> results, List<TokenResult> federalResults, List<TokenResult> stateResults, EGroupName federalGroupName, EGroupName stateGroupName)
        {
            // group the results with the same text together instead of sorting by result type
            HashSet<string> federalTitles = new HashSet<string>();
            HashSet<string> stateTitles = new HashSet<string>();
            // Walks backwards so RemoveAt leaves the indexes still to visit unchanged; a null
            // results list makes the loop run zero times.
            for (var resultIdx = (results?.Count ?? 0) - 1; resultIdx >= 0; resultIdx--)
            {
                var tokenResult = results[resultIdx];
                var text = tokenResult.Text;
                // Federal wins over state when a text is in both lists; the two sets cache texts
                // already found, so repeats of a found text skip the list scans.
                bool fedResult = false;
                bool stateResult = false;
                // check sets first
                if (federalTitles.Contains(text))
                {
                    fedResult = true;
                }
                else if (stateTitles.Contains(text))
                {
                    stateResult = true;
                }
                else if (ResultsListHasResultWithTitle(text, federalResults))
                {
                    fedResult = true;
                    federalTitles.Add(text);
                }
                else if (ResultsListHasResultWithTitle(text, stateResults))
                {
                    stateResult = true;
                    stateTitles.Add(text);
                }

                if (fedResult)
                {
                    // A moved result takes the target group's id, name and engine name, is added
                    // to that list and leaves results; results whose text is in neither list stay
                    // put.
                    tokenResult.GroupNameId = MicroEngineGroupNames.GroupsByGroup[federalGroupName].GroupNameId;
                    tokenResult.GroupName = MicroEngineGroupNames.GroupsByGroup[federalGroupName].GroupName;
                    tokenResult.EngineName = MicroEngineGroupNames.GroupsByGroup[federalGroupName].EngineName;
                    federalResults.Add(tokenResult);
                    results.RemoveAt(resultIdx);
                }
                else if (stateResult)
                {
                    tokenResult.GroupNameId = MicroEngineGroupNames.GroupsByGroup[stateGroupName].GroupNameId;
                    tokenResult.GroupName = MicroEngineGroupNames.GroupsByGroup[stateGroupName].GroupName;
                    tokenResult.EngineName = MicroEngineGroupNames.GroupsByGroup[stateGroupName].EngineName;
                    stateResults.Add(tokenResult);
                    results.RemoveAt(resultIdx);
                }
            }
        }

        /// <summary>
        /// Returns true if any token result within results has text matching title
        /// </summary>
        /// <param name="title">The title</param>
        /// <param name="results">The token results</param>
        /// <returns>True if any token result within results has text matching title</returns>
        private static bool ResultsListHasResultWithTitle(string title, List<TokenResult> results)
        {
            // Compares with string ==, which is ordinal and case-sensitive; the first hit ends the
            // scan.
            foreach (var result in results)
            {
                if (result.Text == title)
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Updates the data structures containing the lastnames
        /// </summary>
        /// <param name="currentCitation">The current citation</param>
        private void UpdateCaseNames(CaseCitation currentCitation)
        {
            // Only multiple-party citations feed the name sets: a party name already in
            // _caseNames, as CaseCitation.ContainsIgnoreCase judges, goes into _commonlyUsedNames,
            // otherwise into _caseNames.
            if (currentCitation.HasCategory(CaseCitation.CitationCategory.MultipleParty))
            {
                foreach (var lastName in currentCitation.GetCitationComponents(CaseCitation.CitationCategory.Party))
                {
                    if (lastName != null)
                    {
                        if (CaseCitation.ContainsIgnoreCase(lastName.Text, this._caseNames, true))
                        {
                            _commonlyUsedNames.Add(lastName.Text);
                        }
                        else
                        {
                            this._caseNames.Add(lastName.Text);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Links the child citation with the parent citation
        /// </summary>
        /// <param name="parentCitation">The parent citation</param>
        /// <param name="childCitation">The child citation</param>
        private void LinkCitations(CaseCitation parentCitation, CaseCitation childCitation)
        {
            // Both sides are marked matched, which keeps later passes from grouping the child
            // again. The child points at the parent's root, so chains flatten and every group is
            // keyed by its root, whose list starts with the root itself.
            parentCitation.IsMatched = true;
            childCitation.IsMatched = true;
            childCitation.ParentCitation = parentCitation.ParentCitation;
            // The child's reporters are merged into the parent's, and the child then holds the
            // same reporter set object, so later additions through either citation are seen by
            // both.
            Symenex.Common.StringHelper.AddAllNotNullOrEmpty(parentCitation.AssociatedReporters, childCitation.AssociatedReporters);
            childCitation.AssociatedReporters = parentCitation.AssociatedReporters;
            if (!this._groupings.TryGetValue(parentCitation.ParentCitation, out var grouping))
            {
                grouping = new List<CaseCitation> { parentCitation.ParentCitation };
                this._groupings[parentCitation.ParentCitation] = grouping;
            }

            grouping.Add(childCitation);
        }

        /// <summary>
        /// Returns true if a short form with a tag form matches a long form with a tag form
        /// </summary>
        /// <param name="citationA">The first citation</param>
        /// <param name="citationB">The second  citation</param>
        /// <returns>True if True if a short form with a tag form matches a long form with a tag form</returns>
        private bool MatchesTaFlaggedShortLongGroup(CaseCitation citationA, CaseCitation citationB)
        {
            // get tag forms
            string shortFormA = null;
            string longFormA = null;
            string shortFormB = null;
            string longFormB = null;
            // TA codes come from each citation's token result and stay null when the citation has
            // none.
            if (this._citationHolder.TryGetValue(citationA, out var result))
            {
                shortFormA = result.TaCodeShortForm;
                longFormA = result.TaCodeLongForm;
            }

            if (this._citationHolder.TryGetValue(citationB, out result))
            {
                shortFormB = result.TaCodeShortForm;
                longFormB = result.TaCodeLongForm;
            }

            // handle long / long
            if (longFormA != null && longFormB != null)
            {
                // Two long-form codes match only when equal ordinally and case-sensitively.
                if (string.Equals(longFormA, longFormB))
                {
                    return true;
                }
            }

            bool shortFormMatched = false;
            bool longFormMatched = false;
            // Otherwise each side's short code, or its text, is looked up in the short-to-long
            // dictionary, and the value is compared case-insensitively with the other side's long
            // code or text, so the test is symmetric. Example: entry Alpha to "Alpha v. Beta", A
            // coded short "Alpha", B text "alpha v. beta" gives true.
            var key = shortFormA ?? citationA.AsText;
            if (this._shortToLongDictionary.TryGetValue(key, out var value))
            {
                var comparisonKey = longFormB ?? citationB.AsText;
                shortFormMatched = string.Equals(value, comparisonKey, StringComparison.CurrentCultureIgnoreCase);
            }

            key = shortFormB ?? citationB.AsText;
            if (this._shortToLongDictionary.TryGetValue(key, out value))
            {
                var comparisonKey = longFormA ?? citationA.AsText;
                longFormMatched = string.Equals(value, comparisonKey, StringComparison.CurrentCultureIgnoreCase);
            }

            return shortFormMatched || longFormMatched;
        }

        /// <summary>
        /// Returns true if both citations match
        /// </summary>
        /// <param name="citationA">The first citation</param>
        /// <param name="citationB">The second citation</param>
        /// <returns>True if both citations match</returns>
        private bool CitationsMatch(CaseCitation citationA, CaseCitation citationB)
        {
            // Either CaseCitation.IsSameCitation or the TA-code and dictionary test is enough.
            return (citationA.IsSameCitation(citationB) || this.MatchesTaFlaggedShortLongGroup(citationA, citationB));
        }
    }
}
