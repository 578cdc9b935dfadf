/*
 * Filters candidate phrases down to those reported as terms used but not defined. It first removes
 * excluded words and pronouns, strips cross references, splits off a leading term instance and
 * trims leading filler words. Elect is the entry point and runs these steps in order, keeping
 * units that pass base rules and the IsGood overlap test against term matches and specific matches
 * such as names, dates and locations. A unit found only at sentence heads is dropped or retried
 * without its first word, and multi-word units are split at connective prepositions when a part is
 * itself a known term or specific. Final passes remove numbering overlaps, exclusions, document
 * names after "this" and "No." numbering phrases, while the exclusion set and leading-word list
 * are built lazily from Shared and kept in static fields for later calls.
 */
using Symenex.DocumentAnalysis.Core.Common;
using Symenex.DocumentAnalysis.Core.Common.Plus;
using Symenex.DocumentAnalysis.Core.Helpers;
using Symenex.DocumentAnalysis.Core.Properties;
using Symenex.NaturalLanguageProcessor;
using Symenex.Common;
using Symenex.XmlParser;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Symenex.DocumentAnalysis.Core.Terms.UsedButNotDefined
{
    using static Symenex.NaturalLanguageProcessor.MicroDictionaries;
    /// <summary>
    /// Apart from the two lazily filled caches below, every method works only on the lists passed
    /// to it, and several of them edit those lists in place.
    /// </summary>
    public static class TermsUsedButNotDefinedGovernor
    {
        /// <summary>
        /// Category names that mark a token as belonging to a specific or common-term class. A
        /// preposition carrying any of them is not used as a split point, and a part whose tokens
        /// all share one of them counts as a known specific.
        /// </summary>
        private static readonly string[] SpecificAndCommonCategories =
            {
                "Date",
                "PersonsName",
                "CompanyName",
                "UsAddress",
                "CaAddress",
                "NzAddress",
                "UkAddress",
                "AusAddress",
                "Currency",
                "BusinessTitle",
                "DepartmentAndAgency",
                "Legislation",
                "ReferenceExternal",
                "WorldLanguage",
                "WorldLocation",
                "Holiday",
                "Miscellaneous",
                "UsTimeZone",
                "Culture",
                "PolicyStandard",
                "WrittenNumber",
                "CommonTermUnit"
            };

        /// <summary>
        /// Words checked by the comma-rule method. A unit containing one of them before its last
        /// token, and preceded by a comma after a capitalized word, gets an extra message.
        /// </summary>
        private static readonly string[]              OxfordRulesPrepositions   = { "and", "or" };
        /// <summary>
        /// Text of the word before a unit's head, compared case-insensitively, that triggers the
        /// document-name filter.
        /// </summary>
        private static readonly string                ThisPreposition           = "this";
        /// <summary>
        /// Token texts, compared case-insensitively, that start a numbering phrase such as "No.
        /// 12".
        /// </summary>
        private static readonly string[]              NumberPrefix              = { "No", "No." };
        /// <summary>
        /// Filled on the first read of TermsUndefinedExclusions and reused afterwards; null means
        /// the set is not built yet.
        /// </summary>
        private static HashSet<string>                _termsUndefinedExclusions = null;
        /// <summary>
        /// Same lazy pattern for the leading-word list, which is kept sorted longest first.
        /// </summary>
        private static List<string>                   _termsUndefinedLeadingWordsToDrop = null;

        private static HashSet<string> TermsUndefinedExclusions
        {
            get
            {
                if (_termsUndefinedExclusions != null)
                    return _termsUndefinedExclusions;

                // Lookups in this set ignore case, so each exclusion and every generated form
                // match in any capitalization.
                _termsUndefinedExclusions = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
                foreach (var exclusion in Shared.TermsUndefinedExclusions)
                {
                    _termsUndefinedExclusions.Add(exclusion.Key);
                    // Also stores the exclusion rebuilt from its tokenizer tokens joined by single
                    // spaces. This gives a second spelling to match when the tokenizer splits the
                    // text where the raw key has no space.
                    var sentForm = TokenizerPlus.GetSequentialTokens(new XmlParserData(0, exclusion.Key, false, ETrackChangesView.Original, EStoryType.StoryRangeOther), true).ToList().Aggregate("", (text, token) => text + " " + token.Text).Trim();
                    _termsUndefinedExclusions.Add(sentForm);

                    // Plain whitespace split. Only the last word is inflected below, so in a
                    // multi-word exclusion the earlier words stay as written.
                    var tokens = exclusion.Key.Split();
                    var count = tokens.Count();
                    var lastTokenIndex = count - 1;
                    var lastToken = tokens[lastTokenIndex];
                    var forms = new HashSet<string>();
                    var onlyOneToken = count == 1;

                    // The stored value picks which forms of the last word are generated. AsIs adds
                    // none, so only the two spellings above are stored for it.
                    switch ((ExclusionFormsType)exclusion.Value)
                    {
                        case ExclusionFormsType.AsIs:
                            break;
                        case ExclusionFormsType.OnlyPlural:
                            lastToken.GetSingularPluralForms(forms);
                            lastToken.AddPlural(forms);
                            break;
                        case ExclusionFormsType.OnlyPossessive:
                            forms.Add(lastToken);
                            forms.AddPossessiveForms();
                            break;
                        case ExclusionFormsType.All:
                            var forms0 = new PluralPossessiveHelper(lastToken, true, false, true, false);
                            foreach (var form in forms0)
                                forms.Add(form);
                            break;
                    }

                    // A one-word exclusion adds each form directly, while a longer one rebuilds
                    // the phrase with the form in place of its last word. For example, if "Day"
                    // yields "Days", then "Business Day" also adds "Business Days".
                    foreach (var form in forms)
                    {
                        if (onlyOneToken)
                            _termsUndefinedExclusions.Add(form);
                        else
                        {
                            // Overwriting the same slot on each pass is fine, because every
                            // iteration sets it before joining.
                            tokens[lastTokenIndex] = form;
                            var sentForm0 = tokens.Aggregate("", (text, token) => text + " " + token).Trim();
                            _termsUndefinedExclusions.Add(sentForm0);
                        }
                    }

                }

                return _termsUndefinedExclusions;
            }
        }

        private static List<string> TermsUndefinedLeadingWordsToDrop
        {
            get
            {
                if (_termsUndefinedLeadingWordsToDrop != null)
                    return _termsUndefinedLeadingWordsToDrop;

                // Sorted by length, longest first, so a longer entry is tried before any shorter
                // entry it starts with, and TrimSpecialLeadingWords drops the longest matching
                // lead.
                _termsUndefinedLeadingWordsToDrop = Shared.TermsUndefinedLeadingWordsToDrop.OrderByDescending(w => w.Length).ToList();

                return _termsUndefinedLeadingWordsToDrop;
            }
        }

        /// <summary>
        /// The caller's candidates list is edited in place by the first steps (removals, splits,
        /// trims) before the variable is rebound to a filtered copy. The returned list is a new
        /// list built from goodUnits.
        /// </summary>
        public static List<SemanticUnit> Elect(List<SemanticUnit> candidates, DocumentMatchSet matchSet)
        {
            // Numbering instances are held apart and used only in the final false-positive pass,
            // not in IsGood.
            var bans = new List<ISemanticUnit>();
            if (matchSet.NumberingInstances != null) bans.AddRange(matchSet.NumberingInstances);

            // Specific matches, with null lists in the match set skipped. These feed the specifics
            // cache that IsGood consults.
            var banned = new List<ISemanticUnit>();
            if (matchSet.Locations != null) banned.AddRange(matchSet.Locations);
            if (matchSet.PersonNames != null) banned.AddRange(matchSet.PersonNames);
            if (matchSet.CompanyNames != null) banned.AddRange(matchSet.CompanyNames);
            if (matchSet.Legislations != null) banned.AddRange(matchSet.Legislations);
            if (matchSet.BusinessTitles != null) banned.AddRange(matchSet.BusinessTitles);
            if (matchSet.CurrencyInstances != null) banned.AddRange(matchSet.CurrencyInstances);
            if (matchSet.DepartmentsAndAgencies != null) banned.AddRange(matchSet.DepartmentsAndAgencies);
            if (matchSet.WorldLocations != null) banned.AddRange(matchSet.WorldLocations);
            if (matchSet.Dates != null) banned.AddRange(matchSet.Dates);
            if (matchSet.SectionReferencesExternalDocuments != null) banned.AddRange(matchSet.SectionReferencesExternalDocuments);

            // Term instances and definitions together form the terms side of the IsGood test.
            var derived = new List<ISemanticUnit>();
            if (matchSet.TermInstances != null) derived.AddRange(matchSet.TermInstances);
            if (matchSet.TermDefinitions != null) derived.AddRange(matchSet.TermDefinitions);

            // Order matters here. A leading term instance is split off before leading filler words
            // are trimmed, and trimming then stops at any TermInstance token, so it never cuts
            // into a term instance.
            CleanExclusions(candidates);
            TrimCrossReferences(candidates);
            var termInstancesIdentities = GetTermInstancesIdentities(matchSet.TermInstances);
            SplitCandidateByLeadingWord(candidates, termInstancesIdentities);
            TrimSpecialLeadingWords(candidates);

            // The caches are created from the current candidate list, so they are built only after
            // the splits and trims.
            var termsCache = new AnyIntersectionCache(candidates, derived);
            var specificsCache = new AnyIntersectionCache(candidates, banned);

            candidates = candidates.Where(IsCandidateInGoodPlace).ToList();
            // goodUnits keeps the units that pass both base rules and IsGood; headUnits are the
            // ones among them that sit at a sentence head.
            var goodUnits = candidates.Where(u => u.CheckBaseRules() && u.IsGood(termsCache, specificsCache)).ToList();
            var headUnits = goodUnits.Where(u => u.IsSentenceHead()).ToList();

            // Two separate caches are needed because each Count call memoizes counts for one
            // collection only. Sharing one cache would return good-unit counts for head units.
            var goodCountCache = new SortedDictionary<String, Int32>();
            var headCountCache = new SortedDictionary<String, Int32>();
            // Both maps are keyed by every good unit and hold how many units with the same
            // BaseLexView exist in goodUnits and in headUnits. ToDictionary throws if goodUnits
            // holds the same unit twice.
            var goodUnitUsings = goodUnits.ToDictionary(u => u, u => goodUnits.Count(u.BaseLexView, goodCountCache));
            var headUnitUsings = goodUnits.ToDictionary(u => u, u => headUnits.Count(u.BaseLexView, headCountCache));

            // A good unit is elected if it is not at a sentence head, or if its base form also
            // appears somewhere other than a head. Example: a base form used 3 times, twice at
            // heads, gives 3 - 2 = 1, so the head occurrences are elected too. A base form used
            // twice, both at heads, gives 2 - 2 = 0 and is rejected.
            var electedUnits = goodUnits.Where(u => !headUnits.Contains(u) || (headUnits.Contains(u) && goodUnitUsings[u] - headUnitUsings[u] > 0)).ToList();

            // Rejected head units of two or more tokens get a second chance without their first
            // token, after a head trim. Units left with no tokens are dropped.
            var electedCuttedUnits = headUnits.Where(u => u.Tokens.Count > 1 && !electedUnits.Contains(u)).Select(u => new SemanticUnit(u.HeadToken.Next, u.TailToken).TrimHead()).Where(u => u.Tokens.Count > 0).ToList();

            // The caches are rebuilt because the cut units are new. Only IsGood is applied to
            // them, not CheckBaseRules.
            termsCache = new AnyIntersectionCache(electedCuttedUnits, derived);
            specificsCache = new AnyIntersectionCache(electedCuttedUnits, banned);

            var electedCuttedGoodUnits = electedCuttedUnits.Where(u => u.IsGood(termsCache, specificsCache)).ToList();
            electedUnits.AddRange(electedCuttedGoodUnits);

            // This step may remove elected units that split into parts and add the parts. It may
            // also restore head units in place of their cut versions.
            SplitTermsByPrepositions(electedUnits, derived, banned, termInstancesIdentities, headUnits, goodUnitUsings, headUnitUsings, electedCuttedGoodUnits);

            // Trimming runs again because splitting created new units that may start with a
            // leading word.
            TrimSpecialLeadingWords(electedUnits);

            // First removes overlaps with numbering instances, then reapplies exclusions to units
            // created since the first exclusion pass.
            CleanFalsePositives(electedUnits, bans);
            CleanExclusions(electedUnits);
            CleanDocumentNamesPrecededByThis(electedUnits);
            CleanNumberDescriptions(electedUnits);

            return electedUnits;
        }

        /// <summary>
        /// For each unit of two or more tokens, drops the longest listed leading word or phrase
        /// when the unit's tokens spell it exactly from the start, then head-trims the unit. The
        /// character-level StartsWith is only a prefilter; the token walk confirms whole-token
        /// matches, so "the" does not strip the start of "Theory Costs".
        /// </summary>
        private static void TrimSpecialLeadingWords(List<SemanticUnit> candidates)
        {
            foreach (var candidate in candidates)
            {
                var tokensCount = candidate.Tokens.Count;
                if (tokensCount < 2) continue;

                var mainAction = false;
                foreach (var wordToCheck in TermsUndefinedLeadingWordsToDrop)
                {
                    if (mainAction)
                        break;

                    if (candidate.LexView.StartsWith(wordToCheck, StringComparison.InvariantCultureIgnoreCase))
                    {
                        var minimalOutboundSize = 0;

                        var consistedWord = wordToCheck;
                        // Consumes the word from the front, token by token. When it becomes empty,
                        // the number of tokens consumed is recorded and the loop ends. Example:
                        // the word "in the" against tokens [In, the, Lease]: "In" leaves "the",
                        // then "the" leaves "", so 2 tokens are removed.
                        for (var index = 0; index < tokensCount && !string.IsNullOrWhiteSpace(consistedWord); index++)
                        {
                            var token = candidate.Tokens[index];

                            // A term instance inside the leading words cancels the drop, so this
                            // method never strips a defined term.
                            if (token.HasCategory("TermInstance"))
                            {
                                minimalOutboundSize = 0;
                                break;
                            }

                            if (consistedWord.StartsWith(token.Text, StringComparison.InvariantCultureIgnoreCase))
                            {
                                consistedWord = consistedWord.Remove(0, token.Text.Length).TrimStart();
                                if (string.IsNullOrEmpty(consistedWord))
                                    minimalOutboundSize = index + 1;
                            }
                            else
                            {
                                // Any token that is not a prefix of the remaining word cancels the
                                // drop. So does a word longer than the unit's tokens, since the
                                // count then stays zero.
                                minimalOutboundSize = 0;
                                break;
                            }
                        }

                        if (minimalOutboundSize > 0)
                        {
                            for (var i = 0; i < minimalOutboundSize; i++)
                                candidate.Tokens?.RemoveAt(0);

                            candidate.TrimHead();
                            // After one word is dropped, no other word is tried for this unit.
                            mainAction = true;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Removes units that come right after "this" when any of their tokens is in the list of
        /// words that external document references must contain. For example, "this Agreement" is
        /// removed if that list holds "Agreement".
        /// </summary>
        private static void CleanDocumentNamesPrecededByThis(List<SemanticUnit> electedUnits)
        {
            // Walks backwards so that removals do not shift the indexes still to be visited.
            for (var i = electedUnits.Count - 1; i >= 0; i--)
            {
                var electedUnit = electedUnits[i];
                if (electedUnit.HeadToken.Previous != null && electedUnit.HeadToken.Previous.Text.Equals(ThisPreposition, StringComparison.InvariantCultureIgnoreCase))
                {
                    if (electedUnit.Tokens.Any(t => Shared.ReferencesExternalDocumentsMustContain.Contains(t.Text, StringComparer.InvariantCultureIgnoreCase)))
                        electedUnits.Remove(electedUnit);
                }
            }
        }

        /// <summary>
        /// Removes numbering phrases: units ending in "No" or "No.", and units where only numbering
        /// pieces follow the last such token, as in "Schedule No. 3". "Form No. 3 Report" stays as
        /// long as "Report" has none of the numbering categories.
        /// </summary>
        private static void CleanNumberDescriptions(List<SemanticUnit> electedUnits)
        {
            for (var i = electedUnits.Count - 1; i >= 0; i--)
            {
                var electedUnit = electedUnits[i];
                // The last prefix token is the one used, so an earlier "No" in the unit has no
                // effect.
                var numberToken = electedUnit.Tokens.LastOrDefault(t => NumberPrefix.Contains(t.Text, StringComparer.InvariantCultureIgnoreCase));
                if (numberToken == null) continue;

                // A unit ending with the prefix itself has nothing after it and is removed
                // outright.
                if (numberToken == electedUnit.TailToken)
                {
                    electedUnits.Remove(electedUnit);
                    continue;
                }

                var onlyNumberingAfterPrefix = true;
                // It stays true only if every token after the prefix, up to the tail, is a
                // numbering piece.
                while (numberToken != electedUnit.TailToken)
                {
                    numberToken = numberToken.Next;
                    if (numberToken.Text == "." || numberToken.Text.IsHyphen() ||
                        numberToken.HasCategory("Integer", "MixedLettersAndDigits", "MixedLettersAndDigitsHyphenated", "SingleLetter", "IncompleteItem")) continue;

                    onlyNumberingAfterPrefix = false;
                    break;
                }

                if (onlyNumberingAfterPrefix)
                    electedUnits.Remove(electedUnit);
            }
        }

        /// <summary>
        /// Appends the comma-rule message to units that contain "and" or "or" before their last
        /// token, when the token before the head is a comma and the token before that comma is
        /// capitalized, mixed case or uppercase. Each unit gets the message at most once.
        /// </summary>
        private static void ProcessCandidatesBasedOnOxfordRulesForCommas(List<SemanticUnit> electedUnits)
        {
            foreach (var electedUnit in electedUnits)
            {
                foreach (var pair in OxfordRulesPrepositions)
                {
                    var tokensCount = electedUnit.Tokens.Count;
                    // Units of fewer than three tokens are skipped for both words.
                    if (tokensCount < 3) break;

                    var found = false;
                    // The last token is excluded from the search, so a unit ending in "and" does
                    // not qualify.
                    for (var i = 0; i < tokensCount - 1; i++)
                    {
                        if (electedUnit.Tokens[i].Text.Equals(pair, StringComparison.OrdinalIgnoreCase))
                        {
                            found = true;
                            break;
                        }
                    }

                    if (found)
                    {
                        // The comma and the word before it must both share the head's sentence
                        // number, so a comma at the end of the previous sentence does not count.
                        var comma = electedUnit.HeadToken.Previous;
                        if (comma != null && comma.Text == "," && comma.SentenceNumber == electedUnit.HeadToken.SentenceNumber)
                        {
                            var nextToComma = comma.Previous;
                            if (nextToComma != null && nextToComma.SentenceNumber == electedUnit.HeadToken.SentenceNumber && nextToComma.HasCategory("Capitalized", "MixedCase", "Uppercase"))
                            {
                                electedUnit.Message += Resources.TermsUsedNotDefinedOxfordRuleForCommasMessage;
                                break;
                            }
                        }
                    }
                }
            }
        }

        private static void TrimCrossReferences(List<SemanticUnit> candidates)
        {
            foreach (var candidate in candidates)
            {
                candidate.TrimCrossReferences();
            }
        }

        /// <summary>
        /// Splits a candidate into its leading term instance and the rest. This happens when the
        /// leading TermInstance tokens, up to some length, end in a possessive word, match a
        /// recorded term instance (same head text index and same LexView), and are followed by a
        /// capitalized, mixed case or uppercase token. Longer leading runs are tried first, and
        /// only the first match is used.
        /// </summary>
        private static void SplitCandidateByLeadingWord(List<SemanticUnit> candidates, List<Tuple<Int32, String>> termInstancesIdentities)
        {
            var addedUnits = new HashSet<SemanticUnit>();
            for (var i = candidates.Count - 1; i >= 0; i--)
            {
                var candidate = candidates[i];
                var tokensCount = candidate.Tokens.Count;
                if (tokensCount < 2) continue;

                // Example: tokens [A, B's, C] with A and B's marked TermInstance. j = 1 tests "A
                // B's" first, then j = 0 tests "A". If "A B's" matches, the candidate becomes "A
                // B's" and "C".
                var termInstances = candidate.GetPossibleLeadingTermInstance();
                for (var j = termInstances.Count - 1; j >= 0; j--)
                {
                    var unitToCheck = new SemanticUnit(candidate.HeadToken, termInstances[j]);

                    // Tokens[j + 1] is the token after the tested prefix, because the
                    // term-instance tokens are the leading run of the candidate and so share its
                    // indexes.
                    if (j != tokensCount && j + 1 < tokensCount && candidate.Tokens[j + 1].HasCategory("Capitalized", "MixedCase", "Uppercase") &&
                        NaturalWordHelper.GetFormOfPossessive(unitToCheck.TailToken.Text) != FormOfPossessive.None &&
                        termInstancesIdentities.FindIndex(tii => tii.Item1 == unitToCheck.HeadToken.TextIndex && tii.Item2 == unitToCheck.LexView) != -1)
                    {
                        addedUnits.Add(unitToCheck);
                        addedUnits.Add(new SemanticUnit(unitToCheck.TailToken.Next, candidate.TailToken));

                        // Removing the current candidate does not disturb the backward walk. New
                        // parts go into a separate set and are appended only after the loop, so
                        // they are not visited again.
                        candidates.Remove(candidate);
                        break;
                    }
                }
            }

            candidates.AddRange(addedUnits);
        }

        /// <summary>
        /// Returns the unbroken run of TermInstance tokens at the start of the unit, or an empty
        /// list when the first token is not one.
        /// </summary>
        private static List<ISequentialToken> GetPossibleLeadingTermInstance(this SemanticUnit candidate)
        {
            var result = new List<ISequentialToken>();

            foreach (var token in candidate.Tokens)
            {
                if (!token.HasCategory("TermInstance")) break;
                result.Add(token);
            }

            return result;
        }

        /// <summary>
        /// A term instance is identified by its head token's text index together with its LexView.
        /// Null input gives an empty list.
        /// </summary>
        private static List<Tuple<Int32, String>> GetTermInstancesIdentities(List<TokenResult> termInstances)
        {
            var result = new List<Tuple<Int32, String>>();
            if (termInstances == null) return result;

            foreach (var termInstance in termInstances)
            {
                result.Add(new Tuple<Int32, String>(termInstance.HeadToken.TextIndex, termInstance.LexView));
            }

            return result;
        }

        /// <summary>
        /// Removes units with no Capitalized or MixedCase token (so an uppercase-only unit is
        /// removed too), units that fail base rules, and units for which the cache's IsShared is
        /// true. Elect passes the numbering instances here. The matches are collected with ToList
        /// before removal, so the list is not changed while it is being enumerated.
        /// </summary>
        private static void CleanFalsePositives(List<SemanticUnit> electedUnits, List<ISemanticUnit> banned)
        {
            var banCache = new AnyIntersectionCache(electedUnits, banned);
            electedUnits.Where(u => u.Tokens.All(t => !t.HasCategory("MixedCase", "Capitalized")) || !u.CheckBaseRules() || banCache.IsShared(u)).ToList().ForEach(u => electedUnits.Remove(u));
        }

        /// <summary>
        /// Removes units whose LexView is a pronoun or an exclusion. The first read here builds the
        /// exclusion set.
        /// </summary>
        private static void CleanExclusions(List<SemanticUnit> electedUnits)
        {
            var lexicalExclusions = TermsUndefinedExclusions;

            for (var i = electedUnits.Count - 1; i >= 0; i--)
            {
                var unit = electedUnits[i];
                if (Shared.Pronouns.Contains(unit.LexView) || lexicalExclusions.Contains(unit.LexView))
                    electedUnits.Remove(unit);
            }
        }

        /// <summary>
        /// headUnits, goodUnitUsings and headUnitUsings are the values Elect computed before
        /// cutting. electedCuttedUnits holds the head-trimmed units that were elected.
        /// </summary>
        private static void SplitTermsByPrepositions(List<SemanticUnit> electedUnits, List<ISemanticUnit> terms, List<ISemanticUnit> specifics, List<Tuple<Int32, String>> termInstancesIdentities, List<SemanticUnit> headUnits, Dictionary<SemanticUnit, int> goodUnitUsings, Dictionary<SemanticUnit, int> headUnitUsings, List<SemanticUnit> electedCuttedUnits)
        {
            var headUnitsInLocalScope = headUnits;

            // Returns the parts of split units; the split originals have already been removed from
            // electedUnits by then.
            var newUnitsBasedOnUsage = SplitCandidatesBasedOnUses(electedUnits, terms, specifics);
            if (newUnitsBasedOnUsage.Count > 0)
            {
                SplitCandidateByLeadingWord(newUnitsBasedOnUsage, termInstancesIdentities);
                var termsCache = new AnyIntersectionCache(newUnitsBasedOnUsage, terms);
                var specificsCache = new AnyIntersectionCache(newUnitsBasedOnUsage, specifics);

                var processingUnits = newUnitsBasedOnUsage.Where(u => u.CheckBaseRules() && u.IsGood(termsCache, specificsCache)).ToList();
                var splittedUnitsInHeadCountCache = new SortedDictionary<String, Int32>();
                // Counts how many head units share each part's base form. A part with no such head
                // leaves the head units untouched.
                var processingUnitsUsings = processingUnits.ToDictionary(u => u, u => headUnitsInLocalScope.Count(u.BaseLexView, splittedUnitsInHeadCountCache));

                foreach (var unit in processingUnits)
                {
                    if (processingUnitsUsings[unit] <= 0) continue;

                    // Every head here has the same BaseLexView, and both usage maps are keyed by
                    // base form, so all of them get the same two counts and the first check
                    // decides for the whole group.
                    foreach (var head in headUnitsInLocalScope.Where(h => h.BaseLexView == unit.BaseLexView))
                    {
                        int goodUsings, headUsings;
                        // A head whose base form is also used outside sentence heads was already
                        // elected by Elect, so nothing is restored.
                        if (!goodUnitUsings.TryGetValue(head, out goodUsings) || !headUnitUsings.TryGetValue(head, out headUsings)) break;
                        if (goodUsings - headUsings > 0) break;

                        // Otherwise the full head unit is restored, and any elected cut unit with
                        // the same tail (its first-word-trimmed version) is removed, so only the
                        // full version remains.
                        if (!electedUnits.Contains(head)) electedUnits.Add(head);

                        foreach (var candidate in electedCuttedUnits.Where(c => c.TailToken == head.TailToken))
                            electedUnits.Remove(candidate);
                    }
                }

                // The parts are added last, whether or not they restored a head.
                electedUnits.AddRange(processingUnits);
            }
        }

        /// <summary>
        /// Splits in two stages: first at special preposition sequences, then with
        /// SplitUsingComplexLogic on both the remaining elected units and the first-stage pieces.
        /// Usage counts for the second stage cover the pieces and the remaining units together.
        /// </summary>
        private static List<SemanticUnit> SplitCandidatesBasedOnUses(List<SemanticUnit> electedUnits, List<ISemanticUnit> terms, List<ISemanticUnit> specifics)
        {
            var retValue = new List<SemanticUnit>();

            var updatedElectedUnits0 = SplitOnlyBySpecialSequenceOfPrepositions(electedUnits);
            var electedUnitsForGetUsigns0 = new List<SemanticUnit>(updatedElectedUnits0);
            electedUnitsForGetUsigns0.AddRange(electedUnits);
            var electedUnitsCountCache = new SortedDictionary<String, Int32>();
            // Keyed by unit, so each unit must appear only once across the two lists.
            var electedUnitsUsings0 = electedUnitsForGetUsigns0.ToDictionary(u => u, u => electedUnitsForGetUsigns0.Count(u.BaseLexView, electedUnitsCountCache));

            // Each call removes the units it splits from the list it was given and appends their
            // parts to retValue.
            SplitUsingComplexLogic(electedUnits, terms, specifics, electedUnitsUsings0, retValue);
            SplitUsingComplexLogic(updatedElectedUnits0, terms, specifics, electedUnitsUsings0, retValue);
            // Pieces that were not split again in the second stage are kept as they are.
            retValue.AddRange(updatedElectedUnits0);

            return retValue;
        }

        /// <summary>
        /// Walks backwards because SplitUnitUsingComplexLogic may remove the current unit. Only
        /// units of three or more tokens with a connective preposition are divided, and containsOf
        /// records whether any part is flagged ContainsOnlyOfPreposition.
        /// </summary>
        private static void SplitUsingComplexLogic(List<SemanticUnit> electedUnits,
                                                   List<ISemanticUnit> terms,
                                                   List<ISemanticUnit> specifics,
                                                   Dictionary<SemanticUnit, int> electedUnitUsings,
                                                   List<SemanticUnit> retValue)
        {
            for (var i = electedUnits.Count - 1; i >= 0; i--)
            {
                var electedUnit = electedUnits[i];

                var tokensCount = electedUnit.Tokens.Count;
                if (tokensCount < 3) continue;

                if (!electedUnit.Tokens.Any(t => t.HasCategory("Preposition"))) continue;
                var connectivePrepositions = electedUnit.GetConnectivePrepositions();

                if (connectivePrepositions.Count == 0) continue;

                var dividedParts = electedUnit.DivideByUncategorizedPreposition(connectivePrepositions);

                bool containsOf = false;
                foreach (var part in dividedParts)
                {
                    if (part.ContainsOnlyOfPreposition)
                    {
                        containsOf = true;
                        break;
                    }
                }

                SplitUnitUsingComplexLogic(electedUnits, terms, specifics, electedUnitUsings, electedUnit, containsOf, dividedParts, tokensCount, retValue);
            }
        }

        /// <summary>
        /// Uses the same selection as SplitUsingComplexLogic, but splits a unit only when one of
        /// its parts is flagged ContainsSpecialSequenceOfPrepositions. The pieces are returned, and
        /// the split units are removed from electedUnits.
        /// </summary>
        private static List<SemanticUnit> SplitOnlyBySpecialSequenceOfPrepositions(List<SemanticUnit> electedUnits)
        {
            var retValue = new List<SemanticUnit>();

            for (var i = electedUnits.Count - 1; i >= 0; i--)
            {
                var electedUnit = electedUnits[i];

                if (electedUnit.Tokens.Count < 3) continue;

                if (!electedUnit.Tokens.Any(t => t.HasCategory("Preposition"))) continue;

                var connectivePrepositions = electedUnit.GetConnectivePrepositions();
                if (connectivePrepositions.Count == 0) continue;

                var dividedParts = electedUnit.DivideByUncategorizedPreposition(connectivePrepositions);

                bool isNeeded = false;
                foreach (var part in dividedParts)
                {
                    if (part.ContainsSpecialSequenceOfPrepositions)
                    {
                        isNeeded = true;
                        break;
                    }
                }

                if (isNeeded)
                {
                    SplitUnitOnlyBySpecialSequenceOfPrepositions(electedUnits, dividedParts, electedUnit, retValue);
                }
            }

            return retValue;
        }

        /// <summary>
        /// Joins each unflagged part with the part after it, and a flagged part closes the current
        /// piece. The cut therefore falls after each flagged part, dropping the preposition between
        /// it and the next part. Example: parts P0, P1 (flagged), P2 give "P0 ... P1" and "P2";
        /// parts P0, P1, P2 (flagged) give one piece spanning the whole unit.
        /// </summary>
        private static void SplitUnitOnlyBySpecialSequenceOfPrepositions(List<SemanticUnit> electedUnits,
                                                                         List<DividedPart> dividedParts,
                                                                         SemanticUnit electedUnit,
                                                                         List<SemanticUnit> retValue)
        {
            var localRetValue = new List<SemanticUnit>();

            var dividedPartsCount = dividedParts.Count;
            SemanticUnit currentUnit = null;
            for (var index = 0; index < dividedPartsCount; index++)
            {
                var part = dividedParts[index];
                if (!part.ContainsSpecialSequenceOfPrepositions)
                {
                    if (currentUnit == null)
                        currentUnit = part.Unit;

                    if (index + 1 < dividedPartsCount)
                    {
                        var nextPart = dividedParts[index + 1];
                        // The span runs from the piece's head to the next part's tail, so the
                        // connecting preposition is included.
                        currentUnit = new SemanticUnit(currentUnit.HeadToken, nextPart.Unit.TailToken);
                    }
                    else
                    {
                        currentUnit = new SemanticUnit(currentUnit.HeadToken, part.Unit.TailToken);
                        localRetValue.Add(currentUnit);
                        currentUnit = null;
                    }
                }
                else
                {
                    // currentUnit is null here when the flagged part comes first or follows
                    // another flagged part; in that case the flagged part stands alone.
                    localRetValue.Add(currentUnit ?? part.Unit);
                    currentUnit = null;
                }
            }

            // The original is always removed, even when the result is one piece covering the whole
            // unit.
            electedUnits.Remove(electedUnit);
            retValue.AddRange(localRetValue);
        }

        /// <summary>
        /// Leaves the unit unchanged when its base form is used more than once and no part is
        /// flagged "of", or when no token is a term instance, banned or specific. Otherwise, once a
        /// known term or specific part is found with no "of" part present, it and every later part
        /// become separate units. A part flagged "of" is joined with the next part unless both are
        /// known. The split replaces the unit only if something was cut.
        /// </summary>
        private static void SplitUnitUsingComplexLogic(List<SemanticUnit> electedUnits,
                                                       List<ISemanticUnit> terms,
                                                       List<ISemanticUnit> specifics,
                                                       Dictionary<SemanticUnit, int> electedUnitUsings,
                                                       SemanticUnit electedUnit,
                                                       bool containsOf,
                                                       List<DividedPart> dividedParts,
                                                       int electedUnitTokensCount,
                                                       List<SemanticUnit> retValue)
        {
            if (electedUnitUsings[electedUnit] > 1 && !containsOf) return;
            if (electedUnit.IsUndefined()) return;

            var cuttedUnits = new List<SemanticUnit>();
            var containsFullyInstanceOrSpecificOrCommonTermPart = false;

            var dividedPartsCount = dividedParts.Count;
            for (var j = 0; j < dividedPartsCount; j++)
            {
                var part = dividedParts[j];

                var nextUnit = part.Unit;
                var containsFull = IsFullyInstanceOrSpecificOrCommonTermPart(part, terms, specifics);

                if (containsFull)
                {
                    containsFullyInstanceOrSpecificOrCommonTermPart = true;
                    if (!containsOf)
                    {
                        // Example without "of": parts P0, P1 (known), P2 become three units, P0,
                        // P1 and P2, with the prepositions between them dropped.
                        for (; j < dividedPartsCount; j++)
                        {
                            cuttedUnits.Add(dividedParts[j].Unit);
                        }

                        break;
                    }
                }

                if (part.ContainsOnlyOfPreposition && j + 1 < dividedPartsCount)
                {
                    var nextPart = dividedParts[j + 1];

                    // Example: parts P0 (flagged "of") and P1, neither known, join into one unit
                    // covering all tokens, which the token-count check below turns into no change.
                    if (!containsFull)
                    {
                        j++;
                        nextUnit = new SemanticUnit(part.Unit.HeadToken, nextPart.Unit.TailToken);
                    }
                    else if (!IsFullyInstanceOrSpecificOrCommonTermPart(nextPart, terms, specifics))
                    {
                        j++;
                        nextUnit = new SemanticUnit(part.Unit.HeadToken, nextPart.Unit.TailToken);
                    }
                }

                cuttedUnits.Add(nextUnit);
            }

            if (containsFullyInstanceOrSpecificOrCommonTermPart || containsOf)
            {
                // One piece with the original token count means nothing was cut, so the original
                // stays.
                if (cuttedUnits.Count == 1 && cuttedUnits[0].Tokens.Count == electedUnitTokensCount)
                    return;

                electedUnits.Remove(electedUnit);
                retValue.AddRange(cuttedUnits);
            }
        }

        /// <summary>
        /// A part counts as known when it passes base rules and either its LexView equals,
        /// case-sensitively, the LexView of some term or specific unit, or all its tokens share one
        /// specific category.
        /// </summary>
        private static bool IsFullyInstanceOrSpecificOrCommonTermPart(DividedPart part,
                                                                      List<ISemanticUnit> terms,
                                                                      List<ISemanticUnit> specifics)
        {
            if (part.Unit.CheckBaseRules())
            {
                if (terms.FindIndex(t => t.LexView == part.Unit.LexView) != -1 ||
                    specifics.FindIndex(t => t.LexView == part.Unit.LexView) != -1 ||
                    part.Unit.IsFromOneSpecificCategory())
                    return true;
            }

            return false;
        }

        /// <summary>
        /// Prepositions that can divide a unit: not part of a term instance, without banned
        /// categories, outside every specific category, and passing IsNotSurroundedByHyphen.
        /// </summary>
        private static List<ISequentialToken> GetConnectivePrepositions(this ISemanticUnit unit)
        {
            return unit.Tokens.Where(t => t.HasCategory("Preposition") && !t.HasCategory("TermInstance") && !t.Categories.ContainsBannedTokens() && !t.HasCategory(SpecificAndCommonCategories) &&
                                                t.IsNotSurroundedByHyphen()).ToList();
        }

        /// <summary>
        /// True when no token is a term instance, banned or specific; also true for a unit with no
        /// tokens.
        /// </summary>
        private static bool IsUndefined(this ISemanticUnit unit)
        {
            return unit.Tokens.All(t => !t.HasCategory("TermInstance") && !t.Categories.ContainsBannedTokens() && !t.HasCategory(SpecificAndCommonCategories));
        }

        /// <summary>
        /// Cuts the unit at connective prepositions, and each part records the preposition after it
        /// (null for the last part). A preposition is kept as an ordinary word when it is uppercase
        /// and the pending tokens already contain a capitalized or mixed case token. Example: in
        /// "Notice to Landlord" with "to" connective, the parts are "Notice" (to) and "Landlord"
        /// (null).
        /// </summary>
        private static List<DividedPart> DivideByUncategorizedPreposition(this ISemanticUnit unit,
                                                                          List<ISequentialToken> connectivePrepositions)
        {
            var result = new List<DividedPart>();

            var tempList = new List<ISequentialToken>();

            foreach (var token in unit.Tokens)
            {
                if (connectivePrepositions.Contains(token))
                {
                    if (!tempList.Any(t => t.HasCategory("Capitalized", "MixedCase")) || !token.HasCategory("Uppercase"))
                    {
                        var count = tempList.Count;
                        // With no pending tokens, as for a preposition right after another one,
                        // the preposition is attached to the previous part. A leading preposition
                        // has no part to join and belongs to no part.
                        if (count == 0)
                        {
                            var resultCount = result.Count;
                            if (resultCount > 0)
                                result[resultCount - 1].AddPrepositionAfter(token);

                            continue;
                        }

                        var newUnit = new SemanticUnit(tempList[0], tempList[count - 1]);
                        result.Add(new DividedPart(newUnit, token));

                        tempList.Clear();

                        continue;
                    }
                }

                tempList.Add(token);
            }

            if (tempList.Count > 0)
            {
                var newUnit = new SemanticUnit(tempList[0], tempList[tempList.Count - 1]);
                result.Add(new DividedPart(newUnit, null));
            }

            return result;
        }

        /// <summary>
        /// True when one single specific category is on every token. A unit with no tokens passes
        /// on the first category.
        /// </summary>
        private static Boolean IsFromOneSpecificCategory(this SemanticUnit part)
        {
            var tokensCount = part.Tokens.Count;
            foreach (var specificCategory in SpecificAndCommonCategories)
            {
                if (part.Tokens.Count(t => t.HasCategory(specificCategory)) == tokensCount)
                    return true;
            }

            return false;
        }

        /// <summary>
        /// The head is cast with as, so a head that is not an ISequentialTokenPlus is passed on as
        /// null.
        /// </summary>
        internal static bool IsCandidateInGoodPlace(SemanticUnit u)
        {
            return Symenex.DocumentAnalysis.Core.Common.Shared.IsCandidateInGoodPlace(u.HeadToken as ISequentialTokenPlus);
        }

        /// <summary>
        /// Memoized count of units with the given base form. A stored value is returned without
        /// looking at units, so each collection needs its own cache.
        /// </summary>
        private static int Count(this IEnumerable<SemanticUnit> units, string baseLexView, IDictionary<string, int> cache)
        {
            if (cache.ContainsKey(baseLexView))
                return cache[baseLexView];

            var result = units.Count(u => u.BaseLexView == baseLexView);
            cache.Add(baseLexView, result);

            return result;
        }

        private static string ToSafe(this string text)
        {
            foreach (var unsafeStr in Common.Characters.TrademarkCopyRightEtcStrings)
                text = text.Replace(unsafeStr, "");
            return text.Trim();
        }

        /// <summary>
        /// Decides whether a unit may be a term from how its tokens overlap term matches and
        /// specific matches. The tests run in a fixed order: an all-preposition or all-banned unit
        /// fails unless it is on the must-be-term list; a non-preposition token matched by exactly
        /// one term and one specific passes; an exact term suppressor fails; the must-be-term list
        /// passes; an exact specific suppressor fails; then suppressor counts and preposition
        /// tokens decide.
        /// </summary>
        private static bool IsGood(this ISemanticUnit unit, AnyIntersectionCache termsCache, AnyIntersectionCache specificsCache)
        {
            var hasToBeTerm = Shared.TermsUndefinedHaveToBe.Contains(unit.LexView.ToSafe());
            // Null Categories are treated as empty.
            if (unit.Tokens.All(t => t.HasCategory("Preposition") || (t.Categories ?? new HashSet<string>()).ContainsBannedTokens()))
            {
                if (!hasToBeTerm) return false;
            }

            //specific and terms collective logic
            var terms = unit.Tokens.ToDictionary(t => t, termsCache.GetMatches);
            var specifics = unit.Tokens.ToDictionary(t => t, specificsCache.GetMatches);

            var termSuppressors = termsCache.GetSuppressors(unit);
            var specificSuppressors = specificsCache.GetSuppressors(unit);

            if (unit.Tokens.Where(t => !t.HasCategory("Preposition")).Any(t => specifics[t].Count == 1 && terms[t].Count == 1))
                return true;

            // This check comes before the must-be-term test, so a unit equal to a term suppressor
            // fails even when listed. The specific suppressor check comes after it, so a listed
            // unit overrides that one.
            if (termSuppressors.Any(t => t.LexView.ToSafe() == unit.LexView.ToSafe())) return false;

            if (hasToBeTerm) return true;

            if (specificSuppressors.Any(t => t.LexView.ToSafe() == unit.LexView.ToSafe())) return false;

            //complex logic for prepositions as terms

            var count = unit.Tokens.Count(t => t.HasCategory("Preposition") && t.Next != null && !t.Next.HasCategory("Preposition"));
            // count is the number of prepositions followed by a non-preposition token. Example: 4
            // suppressors, one contained in another, leave 3; with one such preposition, 3 - 1 = 2
            // > 1, so the unit passes.
            if (specificSuppressors.GetMatchesCount(termSuppressors) - count > 1) return true;

            // Otherwise, a preposition matched by exactly one term and one specific fails the
            // unit.
            return !unit.Tokens.Where(t => t.HasCategory("Preposition")).Any(t => specifics[t].Count == 1 && terms[t].Count == 1);
        }

        /// <summary>
        /// Counts the suppressors from both lists after repeatedly removing any unit whose tokens
        /// are contained in another unit's tokens. Example: "Landlord", "Landlord Notice" and
        /// "Tenant" leave 2.
        /// </summary>
        private static int GetMatchesCount(this List<ISemanticUnit> specificSuppressors, List<ISemanticUnit> termSuppressors)
        {
            var registredUnits = new List<ISemanticUnit>();
            registredUnits.AddRange(specificSuppressors);
            registredUnits.AddRange(termSuppressors);

            ISemanticUnit unit;
            // Each pass rescans all pairs from the start, so the cost grows quickly with the
            // number of suppressors.
            while ((unit = registredUnits.FirstUnitForRemove()) != null)
                registredUnits.Remove(unit);

            return registredUnits.Count;
        }

        private static ISemanticUnit FirstUnitForRemove(this List<ISemanticUnit> units)
        {
            foreach (var unit0 in units)
            {
                foreach (var unit1 in units)
                {
                    if (unit0 == unit1) continue;

                    // unit1 is removed when its tokens, in order, equal the tokens of unit0 that
                    // also occur in unit1; Intersect keeps unit0's order and drops repeats. Two
                    // units with the same tokens contain each other, so one of them is removed and
                    // the other kept.
                    if (unit1.Tokens.SequenceEqual(unit0.Tokens.Intersect(unit1.Tokens))) return unit1;
                }
            }

            return null;
        }
    }
}
