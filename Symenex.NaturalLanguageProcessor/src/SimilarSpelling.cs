/*
 * Finds likely misspellings in a tokenized document by comparing each rarely used token text
 * against more frequent texts in the same document that differ from it by one character, then runs
 * each candidate through a long series of context rules that can reject it. The constructor
 * indexes the tokens by text and by text length, and marks tokens inside self-reinforcing phrases.
 * SuggestReplacements takes the groups chosen by Filter and passes each group's representative
 * token through the rejection chain. Surviving groups go to the private CheckAgainst at length
 * offsets -1, 0 and +1, with dictionary lookups as a fallback. The instance fields carry state
 * between these steps: the sentence context fields are reset for each group and built lazily
 * inside CheckAgainst, and _wordPhrases3 is loaded at the start of SuggestReplacements before any
 * phrase check reads it. The static overloads at the end apply the same one-character comparison
 * to plain string collections without a token list.
 */
namespace Symenex.NaturalLanguageProcessor
{
    using System;
    using System.Collections.Generic;
    using System.Diagnostics;
    using System.Diagnostics.CodeAnalysis;
    using System.Linq;
    using System.Collections;

    /// <summary>
    /// Holds one document's token index together with tuning fields. The stopwatch, timing and
    /// sentence-context fields are overwritten on every SuggestReplacements call, so a single
    /// instance keeps results only from its most recent run.
    /// </summary>
    public class SimilarSpelling
    {
        /// <summary>
        /// A score from CheckAgainstTypoReplacementScore below this value rejects the candidate
        /// with #1620; for example, a score of 0.05 is rejected and a score of 0.1 is kept.
        /// </summary>
        internal double WorseThreshold = 0.1;
        /// <summary>
        /// The document's tokens. Every neighbour lookup, sentence boundary and phrase walk goes
        /// through this list, and the categories added here are written onto its tokens.
        /// </summary>
        private readonly TokenLinkedList _tokens;
        /// <summary>
        /// When true, a group for which no in-document candidate was found is looked up in the
        /// spelling dictionaries, which can flag it as wrong or add the misspelling marker.
        /// </summary>
        public bool ShouldCheckAgainstCorrectlySpelled = true;
        /// <summary>
        /// Optional scoring callback, called with the original sentence, the sentence with the
        /// candidate substituted, the suspect text and the candidate text. When it is null, no
        /// sentence is built and no #1620 check runs.
        /// </summary>
        public TypoReplacementScore CheckAgainstTypoReplacementScore;

        /// <summary>
        /// Set once at the end of the constructor and covers both indexing and reinforced-phrase
        /// marking.
        /// </summary>
        private readonly long _constructorMilliseconds;
        /// <summary>
        /// Time spent loading the three-word phrase set at the start of the last
        /// SuggestReplacements call.
        /// </summary>
        private long _dictionaryMilliseconds;
        /// <summary>
        /// Time spent in the last SuggestReplacements call after the phrase set was loaded.
        /// </summary>
        private long _processingMilliseconds;
        /// <summary>
        /// Number of groups passed to the last SuggestReplacements call, whether or not they
        /// produced results.
        /// </summary>
        private int _allTheSingleWords;
        /// <summary>
        /// One stopwatch reused for every phase; each phase restarts it so each timing field holds
        /// only its own phase.
        /// </summary>
        private readonly Stopwatch _stopwatch = new Stopwatch();

        // Increase for speed, decrease for accuracy.
        public int SuggestTextEqualOrMoreFrequentThanThisManyOccurrences = 3;
        /// <summary>
        /// Copied from _allOccurrences.Count when the constructor runs. Because it is a public
        /// field, it can drift from UniqueCount, which always reads the live dictionary.
        /// </summary>
        public int UniqueTokenTextCount;

        /// <summary>
        ///     Word phrases should not be broken by a replacement word
        /// </summary>
        private HashSet<string> _wordPhrases3;

        /// <summary>
        /// Text of the sentence before the current token, including the whitespace just before it.
        /// A null value means the context has not yet been built for the current group, so
        /// CheckAgainst builds it on first need.
        /// </summary>
        private string _replacementSentenceStart;
        /// <summary>
        /// Text of the sentence after the current token, starting with the whitespace just after
        /// it. It is reset to null for each group together with the start field.
        /// </summary>
        private string _replacementSentenceEnd;
        /// <summary>
        /// The sentence rebuilt as start plus token text plus end. It is passed as the original to
        /// the scoring callback.
        /// </summary>
        private string _originalSentence;

        /// <summary>
        /// Reports the timings and group count from the constructor and from the most recent
        /// SuggestReplacements call; the processing values stay 0 until a run has happened.
        /// </summary>
        public string DebugInfo()
        {
            return $"Constructor: {_constructorMilliseconds} ms, Dictionary: {_dictionaryMilliseconds} ms, Processing: {_processingMilliseconds} ms, Count {_allTheSingleWords}";
        }

        /// <summary>
        /// Number of distinct token texts that passed NeedsToBeProcessed.
        /// </summary>
        public int UniqueCount { get { return _allOccurrences.Count; } }

        /// <summary>
        /// Token groups keyed by text under StringComparer.CurrentCultureIgnoreCase. Filter and
        /// CheckAgainst treat each list's Count as how often that text occurs, so "Colour" and
        /// "colour" count together.
        /// </summary>
        private readonly Dictionary<string, List<ISequentialToken>> _allOccurrences;
        /// <summary>
        /// The same groups arranged by text length. CheckAgainst looks up suspect length plus an
        /// offset here, so only groups one character shorter, equal or longer are ever compared.
        /// </summary>
        private readonly Dictionary<int, List<List<ISequentialToken>>> _allOccurrencesByTextLength;

        /// <summary>
        /// Added as the only suggestion when a lowercase word appears in no spelling dictionary. It
        /// is public so callers can replace the marker text.
        /// </summary>
        public string WordToMarkMisspelling = Properties.Resources.WordToMarkMisspelling;

        /// <summary>
        /// Construction order matters: the text index must exist before the length index is built
        /// from it, and reinforced phrases must be marked before SuggestReplacements reads the
        /// "Reinforced" category. Those categories are added to the caller's tokens themselves.
        /// </summary>
        public SimilarSpelling(TokenLinkedList tokens)
        {
            _stopwatch.Start();

            _tokens = tokens;
            // Only tokens accepted by NeedsToBeProcessed are indexed, so punctuation, numbers and
            // other non-word tokens never become suspects or candidates.
            _allOccurrences = tokens.GetAllTokensOrganizedByText(StringComparer.CurrentCultureIgnoreCase, (t) => NeedsToBeProcessed(t));
            UniqueTokenTextCount = _allOccurrences.Count;
            _allOccurrencesByTextLength = TokenLinkedList.GetAllTokensOrganizedByTextLength(_allOccurrences);

            // Walks every token against both phrase trees. This is part of the constructor time
            // reported by DebugInfo.
            MarkReinforcedPhrases();

            _stopwatch.Stop();
            _constructorMilliseconds = _stopwatch.ElapsedMilliseconds;
        }

        /// <summary>
        /// Accepts tokens in the "Word" category, plus tokens where letters run into digits and the
        /// letters form a listed prefix. A null token, or any other token, is excluded from the
        /// index.
        /// </summary>
        private static bool NeedsToBeProcessed(IToken token)
        {
            if (token != null)
            {
                if (token.HasCategory("Word"))
                {
                    return true;
                }
                if (SpaceNeedsToBeInserted(token) >= 0)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Returns the position at which a space should split letters from the digits that follow,
        /// or -1. If "Fig" were on the insert-space list, "Fig2" would give 3; a token outside the
        /// "LetterFollowedByDigitsAndLetters" category, or one with an unlisted prefix, gives -1.
        /// </summary>
        private static int SpaceNeedsToBeInserted(IToken token)
        {
            if (token != null && token.HasCategory("LetterFollowedByDigitsAndLetters"))
            {
                // The index of a digit in the text, found by StringHelper.IndexOf with
                // Char.IsDigit.
                int indexOfSpace = Symenex.Common.StringHelper.IndexOf(token.Text, Char.IsDigit);
                // Requiring a value above zero excludes both the not-found case and a digit in the
                // first position, where there are no letters to split off.
                if (indexOfSpace > 0)
                {
                    string prefix = token.Text.Substring(0, indexOfSpace);
                    if (MicroDictionaries.Shared.SimilarSpellingInsertSpaceBeforeNumber.Contains(prefix))
                    {
                        return indexOfSpace;
                    }
                }
            }
            return -1;
        }

        /// <summary>
        /// Returns the groups that occur at most the given number of times, plus every group
        /// needing an inserted space regardless of frequency. With a threshold of 1, a text seen
        /// once is returned and a text seen twice is not, unless it needs a space. The returned
        /// lists are the same instances as the input, not copies.
        /// </summary>
        public List<List<ISequentialToken>> Filter(int checkTextEqualOrLessFrequentThanThisManyOccurrences, List<List<ISequentialToken>> tokenOccurences = null)
        {
            List<List<ISequentialToken>> suspectTokenOccurrences = new List<List<ISequentialToken>>();

            if (tokenOccurences == null)
            {
                // A null argument means all indexed groups are considered.
                tokenOccurences = _allOccurrences.Values.ToList();
            }

            foreach (var occurrence in tokenOccurences)
            {
                if (occurrence != null && occurrence.Count > 0)
                {
                    // All tokens in a group share the same text apart from case, so testing the
                    // first token for an inserted space stands for the whole group.
                    if (occurrence.Count <= checkTextEqualOrLessFrequentThanThisManyOccurrences || SpaceNeedsToBeInserted(occurrence[0]) >= 0)
                    {
                        suspectTokenOccurrences.Add(occurrence);
                    }
                }
            }

            return suspectTokenOccurrences;
        }

        /// <summary>
        /// Produces one TypoVariation per checked group that got suggestions, or per group with a
        /// non-null example token when includeRejections is true. Groups rejected by a context rule
        /// add no suggestions, so they appear only with includeRejections. includeCount adds each
        /// candidate's occurrence count to its text.
        /// </summary>
        public List<TypoVariation> SuggestReplacements(List<List<ISequentialToken>> tokensToCheck = null, int minimumLength=3, bool includeRejections = false, bool includeCount = false)
        {
            // Loading the three-word phrase set is timed separately. It has to happen before
            // CheckAgainst reaches DoesThisBreakACommonPhrase, which returns false while the set
            // is null.
            _stopwatch.Restart();
            _wordPhrases3 = MicroDictionaries.Shared.WordPhrases3;
            _stopwatch.Stop();
            _dictionaryMilliseconds = _stopwatch.ElapsedMilliseconds;
            _stopwatch.Restart();

            var result = new List<TypoVariation>();
            if (tokensToCheck == null)
            {
                // By default only texts that occur exactly once in the document are checked.
                tokensToCheck = Filter(1); 
            }
            if (tokensToCheck != null && tokensToCheck.Count > 0)
            {
                bool doAcronymDefinitionAgain = false;
                // With includeCount, a candidate "colour" seen 5 times is written as "colour (5)".
                string validResultFormat = includeCount ? "{0} ({1})" : "{0}";
                // A null rejection format tells CheckAgainst not to record rejected candidates at
                // all. With counts the result looks like "colour (5) #1590 too few".
                string invalidResultFormat = !includeRejections ? null : (includeCount ? "{0} ({1}) {2}" : "{0} {2}");
                // One TypoVariation is reused through Initialize for each group until it is added
                // to the result. After being added it is set to null, so a stored result is never
                // re-initialized by a later group.
                TypoVariation typoVariation = null;
                MicroDictionaries dictionaries = MicroDictionaries.Shared;
                // Records how many groups this run checks, for DebugInfo.
                _allTheSingleWords = tokensToCheck.Count;
                foreach (var occurrence in tokensToCheck)
                {
                    if (typoVariation == null)
                    {
                        typoVariation = new TypoVariation(occurrence);
                    }
                    else
                    {
                        typoVariation.Initialize(occurrence);
                    }
                    // All rules below look only at the context of this single representative
                    // token. If it is null, the group is skipped and never added, even when
                    // includeRejections is true.
                    ISequentialToken token = typoVariation.ExamplePrimaryToken;
                    if (token != null)
                    {
                        string text = typoVariation.Text;
                        // The group's dominant case, compared below against the literal
                        // "Capitalized" and passed to CheckAgainst as the suspect's case.
                        string mostCommonCase = Token.MostCommonCase(occurrence);

                        // The following if/else chain stops at the first rule that matches. A
                        // matching rule only records a diagnostic when rejections are requested,
                        // and it adds no suggestions.
                        if (token.HasCategory("Reinforced"))
                        {
                            if (includeRejections)
                            {
                                typoVariation.DiagnosticMessageWhenNotAValidResult = "#1000 On the reinforced phrase list";
                            }
                        }
                        else if (text.Length < minimumLength)
                        {
                            // For example, with the default minimum of 3, a two-letter text is
                            // rejected with "Length of 2 is shorter than the minimum of 3."
                            if (includeRejections)
                            {
                                typoVariation.DiagnosticMessageWhenNotAValidResult = string.Format("#1010 Length of {0} is shorter than the minimum of {1}.", text.Length, minimumLength);
                            }
                        }
                        else if (dictionaries.Months.ContainsKey(text) && _tokens.IsYearNearby(token))
                        {
                            // Reached when the text is a key in the month table and the token list
                            // reports a likely year nearby.
                            if (includeRejections)
                            {
                                typoVariation.DiagnosticMessageWhenNotAValidResult = "#1020 Likely a month because it is adjacent to a likely year";
                            }
                        }
                        else if (dictionaries.BetweenPunctuation.Contains(text) && _tokens.IsBetweenPunctuation(token))
                        {
                            // Reached when the text is on the between-punctuation list and the
                            // token actually sits between punctuation.
                            if (includeRejections)
                            {
                                typoVariation.DiagnosticMessageWhenNotAValidResult = "#1030 Between punctuation";
                            }
                        }
                        else if (IsBetweenPeriods(token))
                        {
                            // See IsBetweenPeriods: either the text itself is wrapped in periods
                            // or its neighbours are periods.
                            if (includeRejections)
                            {
                                typoVariation.DiagnosticMessageWhenNotAValidResult = "#1035 Between periods";
                            }
                        }
                        else if (TokenCompanyCategorizer.IsItPossibleThatThisIsTheEndOfACompanyName(_tokens, token, text, false))
                        {
                            // The company categorizer judged that the token could end a company
                            // name.
                            if (includeRejections)
                            {
                                typoVariation.DiagnosticMessageWhenNotAValidResult = "#1040 Incorporated";
                            }
                        }
                        else if (mostCommonCase == "Capitalized" && _tokens.IsNextText(token, "et", "al"))
                        {
                            // A capitalized text followed by "et" and "al" is taken as an author
                            // name in a citation.
                            if (includeRejections)
                            {
                                typoVariation.DiagnosticMessageWhenNotAValidResult = "#1050 Likely a cited name because it is capitalized followed by \"et al\"";
                            }
                        }
                        else if (mostCommonCase == "Capitalized" && dictionaries.Months.ContainsKey(_tokens.PreviousText(token, 2)) && _tokens.IsPreviousNumericValueLikelyAYear(token))
                        {
                            // The token two places back must be a month and the previous number
                            // must look like a year, with the suspect capitalized.
                            if (includeRejections)
                            {
                                typoVariation.DiagnosticMessageWhenNotAValidResult = "#1060 Likely a cited name because it is capitalized and preceded by a month and year";
                            }
                        }
                        else if (dictionaries.ForeignPatentAbbreviations.Contains(text) && _tokens.IsPreviousNumericValueLikelyAYear(token, true) && _tokens.Next(token, true) == null)
                        {
                            // A listed foreign patent abbreviation preceded by a likely year,
                            // where Next(token, true) returns null.
                            if (includeRejections)
                            {
                                typoVariation.DiagnosticMessageWhenNotAValidResult = "#1065 Likely a foreign patent abbreviation because it is preceded by year";
                            }
                        }
                        else if (dictionaries.NameHyphenatedSuffixes.Contains(text) && (_tokens.IsPreviousCategory(token, 1, "Capitalized") || (_tokens.IsImmediatelyPrecededBy(token, "-") && _tokens.IsPreviousCategory(token, 2, "Capitalized"))))
                        {
                            // A listed suffix directly after a capitalized token, or after a
                            // hyphen that itself follows a capitalized token.
                            if (includeRejections)
                            {
                                typoVariation.DiagnosticMessageWhenNotAValidResult = "#1070 Province or name";
                            }
                        }
                        else if (IsAName(token))
                        {
                            // IsAName can add name categories to the token as a side effect of
                            // this test.
                            if (includeRejections)
                            {
                                typoVariation.DiagnosticMessageWhenNotAValidResult = "#1080 On the name list";
                            }
                        }
                        else if (!token.HasWhiteSpaceAfter && dictionaries.Prefix.Contains(text) && _tokens.IsImmediatelyFollowedBy(token, "-"))
                        {
                            // A listed prefix written directly against a following hyphen, with no
                            // whitespace after the prefix.
                            if (includeRejections)
                            {
                                typoVariation.DiagnosticMessageWhenNotAValidResult = "#1090 prefix- word";
                            }
                        }
                        else if (MicroDictionaries.IsUnit(text, _tokens.NextText(token)) > MeasurementTypes.NotFound && _tokens.IsPreviousCategory(token, "MathNumber"))
                        {
                            // IsUnit also receives the next token's text. The rule applies only
                            // when a MathNumber token comes before the suspect.
                            if (includeRejections)
                            {
                                typoVariation.DiagnosticMessageWhenNotAValidResult = "#1100 Measurement unit";
                            }
                        }
                        else if (IsNextToAnotherCardinalNumber(token))
                        {
                            // See IsNextToAnotherCardinalNumber: both this word and a neighbour
                            // are listed cardinal numbers.
                            if (includeRejections)
                            {
                                typoVariation.DiagnosticMessageWhenNotAValidResult = "#1105 Cardinal number";
                            }
                        }
                        else if (dictionaries.OrdinalNumberEndings.Contains(text) && _tokens.IsPreviousText(token, ".sup."))
                        {
                            // A listed ordinal ending preceded by the literal text ".sup.".
                            if (includeRejections)
                            {
                                typoVariation.DiagnosticMessageWhenNotAValidResult = "#1107 Oridinal number";
                            }
                        }
                        else if (_tokens.IsStandaloneQuoted(token, true))
                        {
                            // A token that the token list reports as quoted on its own.
                            if (includeRejections)
                            {
                                typoVariation.DiagnosticMessageWhenNotAValidResult = "#1110 Standalone quoted";
                            }
                        }
                        else if (token.HasCategory("AcronymDefinition"))
                        {
                            // This category can be added during this same loop at the point where
                            // acronym definitions are found, so groups processed before that point
                            // are rechecked after the loop.
                            if (includeRejections)
                            {
                                typoVariation.DiagnosticMessageWhenNotAValidResult = "#1120 A word that is defining an acronym";
                            }
                        }
                        else if (_tokens.IsPseudoAbbreviationDefinition(token))
                        {
                            // The token list's pseudo abbreviation test matched this token.
                            if (includeRejections)
                            {
                                typoVariation.DiagnosticMessageWhenNotAValidResult = "#1130 Defined abbreviation";
                            }
                        }
                        else if (dictionaries.Page.Contains(text) && _tokens.IsNextCategory(token, "MathNumber", "RomanNumeral", "HyphenatedNumber"))
                        {
                            // A listed page word followed by a numeric, Roman numeral or
                            // hyphenated number token.
                            if (includeRejections)
                            {
                                typoVariation.DiagnosticMessageWhenNotAValidResult = "#1135 Page";
                            }
                        }
                        else
                        {
                            // A non-null result is the list of tokens that define an acronym.
                            // Those tokens, not the suspect group, are the ones marked below.
                            List<ISequentialToken> acronym = _tokens.IsAcronymDefinition(token);
                            if (acronym != null)
                            {
                                if (includeRejections)
                                {
                                    typoVariation.DiagnosticMessageWhenNotAValidResult = "#1140 Is an acronym or initialism definition";
                                    // The suspect group's tokens receive the "Acronym" category
                                    // only in this branch, when includeRejections is true.
                                    Token.AddCategory(occurrence, "Acronym");
                                }

                                // Marking the defining tokens can affect groups already added to
                                // the result, which is why the flag below triggers a second pass.
                                Token.AddCategory(acronym, "AcronymDefinition");
                                doAcronymDefinitionAgain = true;
                            }
                            else if (token.HasCategory("Capitalized") && _tokens.IsImmediatelyFollowedBy(token, "-") && IsANameOnSameLine(_tokens.Next(token, 2), token))
                            {
                                // A capitalized word joined by a hyphen to a following word that
                                // is a known name on the same line.
                                if (includeRejections)
                                {
                                    typoVariation.DiagnosticMessageWhenNotAValidResult = "#1150 Hyphenated name";
                                }
                            }
                            else if (token.HasCategory("Capitalized") && _tokens.IsImmediatelyPrecededBy(token, "-") && IsANameOnSameLine(_tokens.Previous(token, 2), token))
                            {
                                // The mirror case: a known name on the same line, then a hyphen,
                                // then this capitalized word.
                                if (includeRejections)
                                {
                                    typoVariation.DiagnosticMessageWhenNotAValidResult = "#1160 Name hyphenated";
                                }
                            }
                            else if (dictionaries.NamePrefixes.Contains(text) && IsNextLikelyName(token))
                            {
                                // A listed name prefix whose following word, after an attached "."
                                // and/or ",", is a name on the same line.
                                if (includeRejections)
                                {
                                    typoVariation.DiagnosticMessageWhenNotAValidResult = "#1170 Name prefix";
                                }
                            }
                            else if (dictionaries.NameSuffixes.Contains(text) && IsPreviousLikelyName(token))
                            {
                                // A listed name suffix whose previous word, after an optional ",",
                                // is a name on the same line.
                                if (includeRejections)
                                {
                                    typoVariation.DiagnosticMessageWhenNotAValidResult = "#1180 Name suffix";
                                }
                            }
                            else if (token.HasCategory("RomanNumeral") && token.NumericValue < 100)
                            {
                                // Roman numerals with a value under 100 are left alone; larger
                                // values continue to the spelling checks.
                                if (includeRejections)
                                {
                                    typoVariation.DiagnosticMessageWhenNotAValidResult = "#1190 Roman numeral";
                                }
                            }
                            else
                            {
                                // A missing entry leaves exceptions null, meaning no restriction.
                                // An empty set exempts the text from every replacement (#1200). A
                                // non-empty set lists candidate texts that CheckAgainst rejects
                                // one by one with #1505.
                                dictionaries.SimilarSpellingExceptions.TryGetValue(text, out HashSet<string> exceptions);

                                if (exceptions != null && exceptions.Count == 0)
                                {
                                    if (includeRejections)
                                    {
                                        typoVariation.DiagnosticMessageWhenNotAValidResult = "#1200 Special exception";
                                    }
                                }
                                else
                                {
                                    // Clearing the context makes CheckAgainst rebuild the sentence
                                    // for this group's token. Without this, it would score
                                    // candidates against the previous group's sentence.
                                    _replacementSentenceStart = null;
                                    _replacementSentenceEnd = null;

                                    // Empty strings stand in at document edges, so the neighbour
                                    // comparisons in CheckAgainst never receive null.
                                    ISequentialToken previousSkipPunctuation = _tokens.PreviousSkipPunctuation(token, 1, false);
                                    string previousSkipPunctuationText = (previousSkipPunctuation != null) ? previousSkipPunctuation.Text : string.Empty;

                                    ISequentialToken nextSkipPunctuation = _tokens.NextSkipPunctuation(token, 1, false);
                                    string nextSkipPunctuationText = (nextSkipPunctuation != null) ? nextSkipPunctuation.Text : string.Empty;
                                    // The shorter-length lookup runs only when the result would
                                    // still reach minimumLength. With a minimum of 3, "abcd" also
                                    // checks length-3 groups, but "abc" does not check length 2.
                                    if (text.Length > minimumLength)
                                    {
                                        // See if suspected result might include two words white space being typed where one goes
                                        CheckAgainst(_allOccurrencesByTextLength, exceptions, text, mostCommonCase, token, previousSkipPunctuationText, nextSkipPunctuationText, typoVariation, -1, validResultFormat, invalidResultFormat);
                                    }
                                    // Same length covers one substituted character; one longer
                                    // covers one missing character.
                                    CheckAgainst(_allOccurrencesByTextLength, exceptions, text, mostCommonCase, token, previousSkipPunctuationText, nextSkipPunctuationText, typoVariation, 0, validResultFormat, invalidResultFormat);
                                    CheckAgainst(_allOccurrencesByTextLength, exceptions, text, mostCommonCase, token, previousSkipPunctuationText, nextSkipPunctuationText, typoVariation, 1, validResultFormat, invalidResultFormat);

                                    // The inserted-space suggestion is added alongside any
                                    // in-document candidates, not instead of them.
                                    int indexOfSpaceNeeded = SpaceNeedsToBeInserted(token);
                                    if (indexOfSpaceNeeded >= 0)
                                    {
                                        // Under the earlier example, "Fig2" with index 3 becomes
                                        // "Fig 2".
                                        string textWithSpace = Symenex.Common.StringHelper.Insert(text, indexOfSpaceNeeded, ' ');
                                        typoVariation.AddSuggestedReplacement(textWithSpace, false);
                                    }

                                    // see if we have at least one suggested case change based on the correct spelling of the word.
                                    if (typoVariation.SuggestedReplacements.Count == 0)
                                    {
                                        // The dictionary fallback runs only for text that is not
                                        // already a valid, scientific or punctuated entry.
                                        if (ShouldCheckAgainstCorrectlySpelled && !dictionaries.SpellingValid.ContainsKey(text) && !dictionaries.SpellingValidScientific.ContainsKey(text) && !dictionaries.PunctuatedAsHashSet.Contains(text))
                                        {
                                            var skip = false;
                                            // A two-part hyphenated word counts as correct when
                                            // its first part is a prefix or a valid word and its
                                            // second part is valid. For example, "re-check" passes
                                            // if "re" is a listed prefix and "check" is valid.
                                            if (token.HasCategory("Hyphenated"))
                                            {
                                                // Splitting on '-' must produce exactly two parts;
                                                // three-part words skip this exemption.
                                                var words = Symenex.Common.StringHelper.FromDelimited(text, '-', false, false);
                                                if (words.Count == 2)
                                                {
                                                    if (dictionaries.Prefix.Contains(words[0]) || dictionaries.SpellingValid.ContainsKey(words[0]))
                                                    {
                                                        if (dictionaries.SpellingValid.ContainsKey(words[1]))
                                                        {
                                                            skip = true;
                                                            if (includeRejections)
                                                            {
                                                                typoVariation.DiagnosticMessageWhenNotAValidResult = "#1210 Correctly spelled with hyphenated prefix";
                                                            }
                                                        }
                                                    }
                                                }
                                            }
                                            // The EndsWith test here is case-sensitive, while the
                                            // removal below ignores case.
                                            if (!skip && text.EndsWith("like"))
                                            {
                                                string withoutLike = null;
                                                // Tries "-like" before "like", so "cat-like" leaves
                                                // "cat" and "catlike" also leaves "cat". An empty
                                                // remainder, as for the bare word "like", is
                                                // ignored.
                                                if (Symenex.Common.StringHelper.RemoveEnding(text, StringComparison.InvariantCultureIgnoreCase, out withoutLike, "-like", "like") >= 0 && !string.IsNullOrEmpty(withoutLike))
                                                {
                                                    if (dictionaries.SpellingValid.ContainsKey(withoutLike) || dictionaries.SpellingValidScientific.ContainsKey(withoutLike))
                                                    {
                                                        skip = true;
                                                        typoVariation.DiagnosticMessageWhenNotAValidResult = "#1215 Correctly spelled with 'like' prefix";
                                                    }
                                                }
                                            }
                                            if (!skip)
                                            {
                                                // Known misspellings map to their corrections. Every
                                                // listed correction is added and the text is flagged
                                                // as wrong.
                                                if (dictionaries.SpellingInvalid.TryGetValue(text, out List<string> expectedSpelling))
                                                {
                                                    typoVariation.TextIsWrong = true;
                                                    foreach (string replacement in expectedSpelling)
                                                    {
                                                        typoVariation.AddSuggestedReplacement(replacement, false);
                                                    }
                                                }
                                                else if (!dictionaries.SpellingValid.ContainsKey(NaturalWordHelper.RemovePluralAndPossessive(text)))
                                                {
                                                    // Only lowercase tokens that stay unknown after
                                                    // removing plural and possessive endings get the
                                                    // marker. Capitalized or uppercase unknown words are
                                                    // left without a suggestion.
                                                    if (token.HasCategory("Lowercase"))
                                                    {
                                                        typoVariation.TextIsWrong = true;
                                                        typoVariation.AddSuggestedReplacement(WordToMarkMisspelling, false);
                                                    }
                                                }
                                            }
                                        }

                                        // Reached when neither the same-document comparison nor
                                        // the dictionaries produced anything.
                                        if (typoVariation.SuggestedReplacements.Count == 0)
                                        {
                                            if (includeRejections)
                                            {
                                                typoVariation.DiagnosticMessageWhenNotAValidResult = "#1220 Couldn't find any suggested replacements";
                                            }
                                        }
                                    }
                                }
                            }
                        }
                        // A group is kept when rejections are requested or when it has at least
                        // one suggestion.
                        if (includeRejections || typoVariation.SuggestedReplacements.Count > 0)
                        {
                            result.Add(typoVariation);
                            // Nulling the variable forces a fresh TypoVariation for the next
                            // group, so the stored one is not reused through Initialize.
                            typoVariation = null;
                        }
                    }
                }
                // Runs only if some acronym definition was found during the loop. Groups processed
                // before the defining tokens were marked escaped rule #1120 and are caught here.
                if (doAcronymDefinitionAgain)
                {
                    // Walking backwards means RemoveAt never shifts an item that has not been
                    // visited yet.
                    for (int index = result.Count - 1;  index >= 0; index--)
                    {
                        var item = result[index];
                        // Only items without a diagnostic are affected, so earlier rejection
                        // reasons are kept rather than overwritten.
                        if (item != null &&
                            string.IsNullOrEmpty(item.DiagnosticMessageWhenNotAValidResult) &&
                            item.ExamplePrimaryToken != null &&
                            item.ExamplePrimaryToken.HasCategory("AcronymDefinition"))
                        {
                            if (includeRejections)
                            {
                                item.DiagnosticMessageWhenNotAValidResult = "#1230 A word that is defining an acronym";
                            }
                            else
                            {
                                result.RemoveAt(index);
                            }
                        }
                    }
                }
            }
            _stopwatch.Stop();
            _processingMilliseconds = _stopwatch.ElapsedMilliseconds;
            return result;
        }

        /// <summary>
        /// The text must be longer than two characters. It is then between periods if it starts and
        /// ends with '.', as ".sup." does, or if the token list finds "." on both sides. Because
        /// &amp;&amp; binds tighter than ||, this reads as (starts with '.' and ends with '.') or
        /// IsBetween.
        /// </summary>
        private bool IsBetweenPeriods(ISequentialToken suspectToken)
        {
            if (suspectToken != null)
            {
                string text = suspectToken.Text;
                if (text != null && text.Length > 2)
                {
                    if (text[0] == '.' && text[text.Length - 1] == '.' || _tokens.IsBetween(suspectToken, ".", ".", true, StringComparison.InvariantCultureIgnoreCase))
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// True only when the token itself is a listed cardinal number and so is a neighbour,
        /// skipping a hyphen either way. If both "twenty" and "one" were listed, "twenty-one" would
        /// match.
        /// </summary>
        private bool IsNextToAnotherCardinalNumber(ISequentialToken suspectToken)
        {
            if (suspectToken != null && MicroDictionaries.Shared.CardinalNumberContains(suspectToken.Text))
            {
                if (MicroDictionaries.Shared.CardinalNumberContains(_tokens.PreviousTextSkipHyphen(suspectToken)) ||
                    MicroDictionaries.Shared.CardinalNumberContains(_tokens.NextTextSkipHyphen(suspectToken, true)))
                {
                    return true;
                }
            }
            return false;
        }


        /// <summary>
        /// Looks past an attached "." and then an attached ",", both written without a space before
        /// them, to the word after. That word must be a name on the same line as the suspect, as in
        /// a listed prefix followed by "." and then a name.
        /// </summary>
        private bool IsNextLikelyName(ISequentialToken suspectToken)
        {
            ISequentialToken next = _tokens.Next(suspectToken);
            if (next != null)
            {
                // A period with whitespace before it is not skipped, so the name test then runs on
                // the period token and fails.
                if (next.Text == "." && !next.HasWhiteSpaceBefore)
                {
                    next = _tokens.Next(next);
                }
                if (next != null && next.Text == "," && !next.HasWhiteSpaceBefore)
                {
                    next = _tokens.Next(next);
                }
                if (next != null)
                {
                    return IsANameOnSameLine(next, suspectToken);
                }
            }
            return false;
        }

        /// <summary>
        /// Unlike IsNextLikelyName, a comma is skipped whether or not whitespace precedes it, and
        /// periods are not skipped.
        /// </summary>
        private bool IsPreviousLikelyName(ISequentialToken suspectToken)
        {
            ISequentialToken previous = _tokens.Previous(suspectToken);
            if (previous != null)
            {
                if (previous.Text == ",")
                {
                    previous = _tokens.Previous(previous);
                }
                if (previous != null)
                {
                    return IsANameOnSameLine(previous, suspectToken);
                }
            }
            return false;
        }

        /// <summary>
        /// Both tokens must exist and report the same LineNumber before the name test runs. A name
        /// on another line does not count.
        /// </summary>
        private static bool IsANameOnSameLine(ISequentialToken suspectToken, ISequentialToken lineToken)
        {
            return lineToken != null && suspectToken != null && lineToken.LineNumber == suspectToken.LineNumber && IsAName(suspectToken);
        }

        /// <summary>
        /// Existing name categories win first. A dictionary hit adds "PersonsName" plus "GivenName"
        /// or "Surname", so later checks on the same token are answered by HasCategory.
        /// </summary>
        private static bool IsAName(ISequentialToken suspectToken)
        {
            if (suspectToken != null)
            {
                if (suspectToken.HasCategory("PersonsName", "Surname", "GivenName"))
                {
                    return true;
                }
                // Given names are checked before surnames, so a text on both lists is tagged only
                // as GivenName.
                if (MicroDictionaries.Shared.GivenNames.Contains(suspectToken.Text))
                {
                    suspectToken.AddCategories("PersonsName", "GivenName");
                    return true;
                }
                if (MicroDictionaries.Shared.Surnames.Contains(suspectToken.Text))
                {
                    suspectToken.AddCategories("PersonsName", "Surname");
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// A capitalized, uppercase or mixed-case token with WordNumber above 1 whose neighbours,
        /// skipping one punctuation token on each side, are not such words. The following side also
        /// passes at the end of the document or at a sentence change. The preceding word, however,
        /// must exist in the same sentence.
        /// </summary>
        private bool IsStandaloneTerm(ISequentialToken token)
        {
            // Tokens with WordNumber 0 or 1 are never standalone.
            if (token != null && token.WordNumber > 1 && token.HasCategory("MixedCase", "Uppercase", "Capitalized"))
            {
                bool isStandalone = false;
                // A missing next token counts as standalone, since nothing follows it.
                ISequentialToken next = _tokens.Next(token);
                if (next == null)
                {
                    isStandalone = true;
                }
                else 
                {
                    // Only one punctuation token is skipped; two in a row leave the second as the
                    // neighbour tested.
                    if (Symenex.Common.StringHelper.IsPunctuation(next.Text))
                    {
                        next = _tokens.Next(next);
                    }
                    if (next == null ||
                        (next.SentenceNumber != token.SentenceNumber) ||
                        (!next.HasCategory("MixedCase", "Uppercase", "Capitalized")))
                    {
                        isStandalone = true;
                    }
                }

                // The preceding side is stricter: if there is no previous word, or it lies in
                // another sentence, the result is false.
                if (isStandalone)
                {
                    ISequentialToken previous = _tokens.Previous(token);
                    if (previous != null)
                    {
                        // As on the following side, one punctuation token is skipped before
                        // testing the previous word.
                        if (Symenex.Common.StringHelper.IsPunctuation(previous.Text))
                        {
                            previous = _tokens.Previous(previous);
                        }
                        if (previous != null &&
                            (previous.SentenceNumber == token.SentenceNumber) &&
                            (!previous.HasCategory("MixedCase", "Uppercase", "Capitalized")))
                        {
                            return true;
                        }
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Every token is tried as the start of a phrase in both trees, so a token can be marked by
        /// either tree or by both.
        /// </summary>
        private void MarkReinforcedPhrases()
        {
            if (_tokens != null)
            {
                MicroDictionaries dictionaries = MicroDictionaries.Shared;
                // The walk starting from each token can run as long as the tree keeps matching, so
                // the cost grows with phrase depth.
                foreach (ISequentialToken token in _tokens)
                {
                    MarkReinforcedPhrases(token, dictionaries.SelfReinforcingPhrasesCaseInsensitive);
                    MarkReinforcedPhrases(token, dictionaries.SelfReinforcingPhrasesCaseSensitive);
                }
            }
        }

        /// <summary>
        /// Walks the phrase tree along successive token texts and remembers the last token whose
        /// node ends a valid phrase, which gives the longest match. Then it marks every token from
        /// the start through that token as "Reinforced". If the tree has leaves for "a b" and "a b
        /// c", the input "a b c d" marks three tokens; a path that never reaches a leaf marks
        /// nothing.
        /// </summary>
        private void MarkReinforcedPhrases(ISequentialToken startingToken, DictionaryStringTreeNode selfReinforcingPhrases)
        {
            if (selfReinforcingPhrases != null)
            {
                var next = startingToken;
                var nextNode = selfReinforcingPhrases;
                ISequentialToken endingToken = null;
                while (next != null)
                {
                    // The walk stops at the first token without a matching child. Whether matching
                    // ignores case depends on the tree passed in.
                    if (!nextNode.TryGetChild(next.Text, out DictionaryStringTreeNode childNode) || childNode == null)
                    {
                        break;
                    }
                    // A leaf can sit partway along a longer branch, so the walk continues past it
                    // to look for a longer phrase.
                    if (childNode.IsValidAsLeaf)
                    {
                        endingToken = next;
                    }
                    nextNode = childNode;
                    next = _tokens.Next(next);
                }

                // encountered a complete reinfocing phrase
                if (endingToken != null)
                {
                    // endingToken was reached by following Next from startingToken, so this loop
                    // is sure to arrive at it.
                    next = startingToken;
                    while (next != endingToken)
                    {
                        next.AddCategories("Reinforced");
                        next = _tokens.Next(next);
                    }
                    endingToken.AddCategories("Reinforced");
                }
            }
        }

        /// <summary>
        /// Splits the token's sentence into the text before and after the token, keeping the
        /// original whitespace, so any candidate can be dropped between them. For a sentence "The
        /// colr is red." and the token "colr", the start would end with the space before "colr" and
        /// the end would begin with the space after it.
        /// </summary>
        private void BuildReplacementSentenceFormat(ISequentialToken token)
        {
            // *token* is the token to be replaced and surrounded by its current context here
            _replacementSentenceStart = string.Empty;
            _replacementSentenceEnd = string.Empty;
            _originalSentence = string.Empty;

            // The fields are first set to empty strings rather than null, so a null token still
            // counts as built and the scoring callback then gets just the candidate as its
            // replacement sentence.
            if (token != null)
            {
                ISequentialToken sentenceStart = _tokens.StartOfSentence(token);
                string start;
                if (sentenceStart == token)
                {
                    start = string.Empty;
                }
                else
                {
                    // A token that begins its sentence gets an empty start; otherwise the start
                    // runs from the sentence start to the token before this one, plus the
                    // whitespace before this token.
                    start = _tokens.ToString(sentenceStart, _tokens.Previous(token)) + _tokens.WhiteSpaceBeforeToString(token);
                }

                ISequentialToken sentenceEnd = _tokens.EndOfSentence(token);
                string end;
                if (sentenceEnd == token)
                {
                    end = string.Empty;
                }
                else
                {
                    // A token that ends its sentence gets an empty end; otherwise the end is the
                    // whitespace after this token, followed by the text from the next token to the
                    // sentence end.
                    end = _tokens.WhiteSpaceAfterToString(token) + _tokens.ToString(_tokens.Next(token), sentenceEnd);
                }
                _replacementSentenceStart = start;
                _replacementSentenceEnd = end;
                // The original sentence is rebuilt from the same pieces, so it differs from a
                // replacement sentence only at the token.
                _originalSentence = start + token.Text + end;
            }
        }

        /// <summary>
        /// Compares the suspect with every group whose text length equals the suspect length plus
        /// lengthAdjustment and differs from it by one character. Each candidate runs through the
        /// rejection rules in order. An accepted candidate is added as a formatted suggestion
        /// together with its occurrences; a rejected one is recorded only when
        /// rejectionMessageFormat is non-empty.
        /// </summary>
        private void CheckAgainst(Dictionary<int, List<List<ISequentialToken>>> allOccurrencesByTextLength, HashSet<string> exceptions, string suspectText, string suspectTextCase, ISequentialToken suspectToken, string previousText, string nextText, TypoVariation typoVariation, int lengthAdjustment, string replacementMessageFormat, string rejectionMessageFormat)
        {
            // An empty suspect or a null result holder leaves the variation unchanged.
            if (string.IsNullOrEmpty(suspectText) || typoVariation == null)
            {
                return;
            }
            // A missing length bucket means there are no candidates at this offset.
            if (allOccurrencesByTextLength.TryGetValue(suspectText.Length + lengthAdjustment, out List<List<ISequentialToken>> occurrencesByLength))
            {
                if (occurrencesByLength != null)
                {
                    MicroDictionaries dictionaries = MicroDictionaries.Shared;
                    // The article implied by the previous word, compared at #1600 with the article
                    // the candidate expects.
                    string indefiniteArticle = DictionarySpelling.ConvertToIndefiniteAricle(previousText);
                    dictionaries.SpellingValid.TryGetValue(suspectText, out DictionarySpelling suspectDictionary);
                    // The suspect's dictionary count defaults to 1 when it is absent or zero,
                    // which keeps the rarity ratio below from dividing by zero.
                    double suspectTextScientificCount = 1;
                    if (suspectDictionary != null && suspectDictionary.Count > 0)
                    {
                        suspectTextScientificCount = suspectDictionary.Count;
                    }
                    // Computed once per call, since it depends only on the suspect token.
                    bool isStandaloneTerm = IsStandaloneTerm(suspectToken);
                    foreach (List<ISequentialToken> occurrence in occurrencesByLength)
                    {
                        if (occurrence != null && occurrence.Count > 0)
                        {
                            ISequentialToken firstToken = occurrence[0];
                            if (firstToken != null)
                            {
                                string text = firstToken.Text;
                                // The cheap ShouldTry test runs first, so the full one-character
                                // comparison is skipped for most groups.
                                if (NaturalWordHelper.ShouldTryTextDiffersByOne(suspectText, text, true) && NaturalWordHelper.TextDiffersByOne(suspectText, text, true) && !string.IsNullOrEmpty(text))
                                {
                                    string userMessageRejected = string.Empty;
                                    int numberOfTextOccurrances = occurrence.Count;
                                    string mostCommonCase = Token.MostCommonCase(occurrence);
                                    // The candidate is put into its group's dominant case before
                                    // the exception, follow and precede lookups, so those tables
                                    // are consulted with that spelling.
                                    text = NaturalWordHelper.ToCase(text, mostCommonCase);
                                    // If the candidate is only a tense, plural or possessive form
                                    // of the suspect, as judged by NaturalWordHelper, it is
                                    // rejected later rather than offered as a correction.
                                    NaturalWordVariation variation = NaturalWordHelper.IsEndingANaturalWordVariation(suspectText, text);
                                    bool isUnit = dictionaries.Units.ContainsKey(suspectText);
                                    // A non-empty exception set names candidate texts that this
                                    // suspect must never be replaced by.
                                    if (exceptions != null && exceptions.Contains(text))
                                    {
                                        userMessageRejected = "#1505 special exception";
                                    }
                                    else
                                    {
                                        HashSet<string> requiredNextText;
                                        // If the candidate requires certain following words, the
                                        // actual next word must be one of them.
                                        if (dictionaries.MustBeFollowedBy.TryGetValue(text, out requiredNextText))
                                        {
                                            if (requiredNextText != null && !requiredNextText.Contains(nextText))
                                            {
                                                userMessageRejected = "#1500 must be followed by";
                                            }
                                        }
                                        // This check is not gated on earlier results, so a
                                        // must-not-be-followed-by hit replaces a #1500 message.
                                        if (dictionaries.MustNotBeFollowedBy.TryGetValue(text, out requiredNextText))
                                        {
                                            if (requiredNextText != null && requiredNextText.Contains(nextText))
                                            {
                                                userMessageRejected = "#1510 must not be followed by";
                                            }
                                        }
                                        // The preceding-word rule runs only when neither
                                        // following-word rule has already rejected the candidate.
                                        if (string.IsNullOrEmpty(userMessageRejected) && dictionaries.MustBePrecededBy.TryGetValue(text, out requiredNextText))
                                        {
                                            if (requiredNextText != null && !requiredNextText.Contains(previousText))
                                            {
                                                userMessageRejected = "#1520 must be preceded by";
                                            }
                                        }
                                    }
                                    // If the suspect stands alone, the candidate must stand alone
                                    // in at least one of its own occurrences. The loop stops at
                                    // the first such occurrence.
                                    if (isStandaloneTerm && string.IsNullOrEmpty(userMessageRejected))
                                    {
                                        bool isStandalone = false;
                                        foreach (ISequentialToken t in occurrence)
                                        {
                                            if (IsStandaloneTerm(t))
                                            {
                                                isStandalone = true;
                                                break;
                                            }
                                        }
                                        if (!isStandalone)
                                        {
                                            userMessageRejected = "#1530 can't replace a standalone term";
                                        }
                                    }

                                    if (string.IsNullOrEmpty(userMessageRejected))
                                    {
                                        // A candidate that is merely an inflection of the suspect
                                        // is not treated as a spelling fix.
                                        if (variation == NaturalWordVariation.Tense)
                                        {
                                            userMessageRejected = "#1540 tense";
                                        }
                                        else if (variation == NaturalWordVariation.Plural)
                                        {
                                            userMessageRejected = "#1550 plural";
                                        }
                                        else if (variation == NaturalWordVariation.Possessive)
                                        {
                                            userMessageRejected = "#1560 possessive";
                                        }
                                        else if (isUnit && dictionaries.Units.ContainsKey(text))
                                        {
                                            userMessageRejected = "#1565 measurement unit";
                                        }
                                        else if (text.Equals(previousText, StringComparison.InvariantCultureIgnoreCase) || text.Equals(nextText, StringComparison.InvariantCultureIgnoreCase))
                                        {
                                            // If a candidate equals a neighbouring word, accepting
                                            // it would create a doubled word; for example, "the"
                                            // after a previous "the".
                                            userMessageRejected = "#1570 repeated word";
                                        }
                                        else
                                        {
                                            // An article next to another article would also double
                                            // up, and an article before punctuation (#1577) ends a
                                            // clause with nothing to modify.
                                            if (NaturalWordHelper.IsAnArticle(text, StringComparison.InvariantCultureIgnoreCase) &&
                                                (NaturalWordHelper.IsAnArticle(previousText, StringComparison.InvariantCultureIgnoreCase) || NaturalWordHelper.IsAnArticle(nextText, StringComparison.InvariantCultureIgnoreCase)))
                                            {
                                                userMessageRejected = "#1575 repeated article";
                                            }
                                            else if (NaturalWordHelper.IsAnArticle(text, StringComparison.InvariantCultureIgnoreCase) && Symenex.Common.StringHelper.IsPunctuation(nextText))
                                            {
                                                userMessageRejected = "#1577 article before punctuation";
                                            }
                                            else if (!NaturalWordHelper.IsSameCaseAllowFirstCapitializedToMatchLower(suspectTextCase, mostCommonCase))
                                            {
                                                // Case must agree, with a capitalized suspect
                                                // allowed to match a lowercase candidate according
                                                // to NaturalWordHelper's rule.
                                                userMessageRejected = "#1580 case";
                                            }
                                            else if (occurrence.Count < SuggestTextEqualOrMoreFrequentThanThisManyOccurrences)
                                            {
                                                // With the default of 3, a candidate seen only twice
                                                // in the document is too weak to suggest.
                                                userMessageRejected = "#1590 too few";
                                            }
                                            else if (firstToken.HasCategory("LetterFollowedByDigitsAndLetters"))
                                            {
                                                // Candidates made of letters running into digits are
                                                // never suggested.
                                                userMessageRejected = "#1595 contains digit";
                                            }
                                            else
                                            { 
                                                DictionarySpelling textDictionary;
                                                dictionaries.SpellingValid.TryGetValue(text, out textDictionary);
                                                // For example, if the previous word implies "an" but
                                                // the candidate's dictionary entry expects "a", the
                                                // candidate is rejected.
                                                if (textDictionary != null && textDictionary.IsMismatchWithIndefiniteArticle(indefiniteArticle))
                                                {
                                                    userMessageRejected = string.Format("#1600 article must be \"{0}\", not \"{1}\"", indefiniteArticle, textDictionary.IndefiniteArticle);
                                                }
                                                else if (DoesThisBreakACommonPhraseInRange(suspectToken, text))
                                                {
                                                    // Checks the three-word windows centred on the
                                                    // suspect and on each neighbour, skipping
                                                    // punctuation.
                                                    userMessageRejected = "#1610 breaks common phrase";
                                                }
                                                else
                                                {
                                                    // The accepted candidate takes the suspect's case,
                                                    // so a capitalized suspect gets a capitalized
                                                    // suggestion.
                                                    text = NaturalWordHelper.ToCase(text, suspectTextCase);

                                                    if (CheckAgainstTypoReplacementScore != null)
                                                    {
                                                        // The sentence is built at most once per group, the
                                                        // first time a candidate reaches scoring.
                                                        if (_replacementSentenceStart == null)
                                                        {
                                                            BuildReplacementSentenceFormat(typoVariation.ExamplePrimaryToken);
                                                        }
                                                        if (_replacementSentenceStart != null)
                                                        {
                                                            string replacementSentence = _replacementSentenceStart + text + _replacementSentenceEnd;
                                                            // A low score means the replacement sentence was
                                                            // judged worse than the original.
                                                            double howGoodIsThis = CheckAgainstTypoReplacementScore(_originalSentence, replacementSentence, suspectText, text);
                                                            // The score is formatted to two decimals in the
                                                            // rejection message, for example "#1620 made worse
                                                            // 0.05".
                                                            if (howGoodIsThis < WorseThreshold)
                                                            {
                                                                userMessageRejected = string.Format("#1620 made worse {0:0.00}", howGoodIsThis);
                                                            }
                                                        }
                                                    }

                                                    if (string.IsNullOrEmpty(userMessageRejected))
                                                    {
                                                        // The candidate's dictionary count also defaults to
                                                        // 1 when it is absent or zero.
                                                        double replacementTextScientificCount = 1;
                                                        if (textDictionary != null && textDictionary.Count > 0)
                                                        {
                                                            replacementTextScientificCount = textDictionary.Count;
                                                        }
                                                        // The rarity test applies only when either word has
                                                        // a count above 100, so two rare words are never
                                                        // compared. For example, counts of 50 and 30 skip
                                                        // the test.
                                                        if (suspectTextScientificCount > 100 || replacementTextScientificCount > 100)
                                                        {
                                                            // For a suspect count of 1000 and a candidate count
                                                            // of 300, the ratio 0.3 is under 0.4, so the
                                                            // candidate is rejected as much rarer.
                                                            if (Convert.ToDouble(replacementTextScientificCount)/ suspectTextScientificCount < 0.4)
                                                            {
                                                                userMessageRejected = string.Format("#1630 much rarer");
                                                            }
                                                        }
                                                    }
                                                }
                                            }
                                        }
                                    }
                                    // The text recorded is the candidate as it stood at the rule
                                    // that rejected it; candidates rejected before recasing keep
                                    // the group's case.
                                    if (!string.IsNullOrEmpty(userMessageRejected))
                                    {
                                        // A null or empty format comes from includeRejections
                                        // being false, so rejections are then dropped silently.
                                        if (!string.IsNullOrEmpty(rejectionMessageFormat))
                                        {
                                            string message = string.Format(rejectionMessageFormat, text, numberOfTextOccurrances, userMessageRejected);
                                            typoVariation.AddRejectedReplacement(message, false);
                                        }
                                    }
                                    else
                                    {
                                        // The suggestion keeps the candidate's occurrence count
                                        // and is stored together with its token group.
                                        string message = string.Format(replacementMessageFormat, text, numberOfTextOccurrances);
                                        typoVariation.AddSuggestedReplacement(message, occurrence);
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Returns true if any of the three windows is broken. Each call substitutes
        /// replacementText for the centre token of its own window, so the two neighbour windows
        /// test replacing the neighbour rather than the suspect.
        /// </summary>
        private bool DoesThisBreakACommonPhraseInRange(ISequentialToken token, string replacementText)
        {
            if (DoesThisBreakACommonPhrase(token, replacementText) ||
                DoesThisBreakACommonPhrase(_tokens.PreviousSkipPunctuation(token, 1, true), replacementText) ||
                DoesThisBreakACommonPhrase(_tokens.NextSkipPunctuation(token, 1, true), replacementText)) {
                return true;
            }
            return false;
        }

        /// <summary>
        /// True only when "previous token next" is a known three-word phrase and the same window
        /// with the replacement text is not. If the set held "in order to", replacing "order" with
        /// "older" would return true. A token at either edge of the document returns false.
        /// </summary>
        private bool DoesThisBreakACommonPhrase(ISequentialToken token, string replacementText)
        {
            if (token != null)
            {
                ISequentialToken previous = _tokens.PreviousSkipPunctuation(token, 1, true);
                if (previous != null)
                {
                    ISequentialToken next = _tokens.NextSkipPunctuation(token, 1, true);
                    if (next != null)
                    {
                        // Words are joined with single spaces, so the phrase set must hold entries
                        // in that form and with matching case for the lookup to hit.
                        string source = $"{previous.Text} {token.Text} {next.Text}";
                        // Before SuggestReplacements has loaded the set, this is always false.
                        if (_wordPhrases3 != null && _wordPhrases3.Contains(source))
                        {
                            string replace = $"{previous.Text} {replacementText} {next.Text}";
                            if (!_wordPhrases3.Contains(replace))
                            {
                                return true;
                            }
                        }
                    }
                }
            }
            return false;
        }

        /// <summary>
        ///     This is intended to be somewhat of an public list front-end to
        ///     the rest of the features of this class.
        /// </summary>
        [SuppressMessage("Microsoft.Globalization", "CA1308:NormalizeStringsToUppercase", Justification = "Tokens are canonically case insensitive")]
        public static Dictionary<string, List<string>> SuggestReplacements(IEnumerable<string> suspects, IEnumerable<string> replacements, StringComparer comparer = null)
        {
            // The same comparer decides both which suspects count as duplicates and how the
            // replacements are grouped by length.
            comparer = comparer ?? StringComparer.OrdinalIgnoreCase;
            Dictionary<string, List<string>> result = new Dictionary<string, List<string>>(comparer);
            if (suspects != null && replacements != null)
            {
                // Grouping by length lets each suspect scan only the buckets at its own length and
                // one character either side.
                Dictionary<int, HashSet<string>> replacementsOrganizedByLength = NaturalWordHelper.OrganizeByLength(replacements, (comparer) ?? StringComparer.OrdinalIgnoreCase);
                if (replacementsOrganizedByLength.Count > 0)
                {
                    foreach (string suspect in suspects)
                    {
                        // A null suspect becomes the empty key, and duplicate suspects are
                        // computed only once. The empty key always gets an empty list, because
                        // CheckAgainst ignores empty suspects.
                        string key = suspect ?? string.Empty;
                        if (!result.ContainsKey(key))
                        {
                            result.Add(key, SuggestReplacements(key, replacementsOrganizedByLength));
                        }
                    }
                }
            }
            return result;
        }

        /// <summary>
        ///     Generate a list of replacement candidates based on removing or adding one letter
        ///     that would match what is given.
        /// </summary>
        [SuppressMessage("Microsoft.Globalization", "CA1308:NormalizeStringsToUppercase", Justification = "Tokens are canonically case insensitive")]
        public static List<string> SuggestReplacements<TL>(string suspect, Dictionary<int, TL> replacementsOrganizedByLength, int minimumLength=0) where TL : class, ICollection<string> 
        {
            // Returns the collected candidates from the three lengths in the order found, without
            // filtering for frequency or context.
            List<string> suggestedReplacements = new List<string>();
            if (replacementsOrganizedByLength != null && replacementsOrganizedByLength.Count > 0)
            {
                // Offsets -1, 0 and +1 cover one letter removed, changed or added.
                string suspectText = suspect ?? string.Empty;
                CheckAgainst(suggestedReplacements, suspectText, replacementsOrganizedByLength, -1, minimumLength);
                CheckAgainst(suggestedReplacements, suspectText, replacementsOrganizedByLength, 0, minimumLength);
                CheckAgainst(suggestedReplacements, suspectText, replacementsOrganizedByLength, 1, minimumLength);
            }
            return suggestedReplacements;
        }

        /// <summary>
        ///     Added to make it easy to reuse the TokenLinkedList implementation using any IEnumerable<string> collection 
        /// </summary>
        [SuppressMessage("Microsoft.Globalization", "CA1308:NormalizeStringsToUppercase", Justification = "Tokens are canonically case insensitive")]
        public static void CheckAgainst<TL>(ICollection<string> suggestedReplacements, string suspect, Dictionary<int, TL> replacementsOrganizedByLength, int lengthOffset, int minimumLength = 0) where TL : class, IEnumerable<string>
        {
            // minimumLength is compared with the target length, not the suspect length. For the
            // suspect "cat" at offset -1 with a minimum of 3, the target length 2 is skipped.
            if (suggestedReplacements != null && !string.IsNullOrEmpty(suspect) && replacementsOrganizedByLength != null && suspect.Length + lengthOffset >= minimumLength)
            {
                // The suspect's case is computed once and reused for every candidate in the
                // bucket.
                string suspectCase = NaturalWordHelper.Case(suspect, true);
                TL itemsWithProperLength;
                if (replacementsOrganizedByLength.TryGetValue(suspect.Length + lengthOffset, out itemsWithProperLength))
                {
                    if (itemsWithProperLength != null)
                    {
                        foreach (string text in itemsWithProperLength)
                        {
                            // Empty entries are skipped, and only candidates that differ by
                            // exactly one character, as judged by NaturalWordHelper, go on.
                            if (!string.IsNullOrEmpty(text) && NaturalWordHelper.TextDiffersByOne(suspect, text, true))
                            {
                                var variation = NaturalWordHelper.IsEndingANaturalWordVariation(suspect, text);
                                // Plural, tense and possessive forms of the suspect are excluded,
                                // as in the token-based overload.
                                if (variation == NaturalWordVariation.None)
                                {
                                    var textCase = NaturalWordHelper.Case(text, true);
                                    if (NaturalWordHelper.IsSameCaseAllowCapitializedToMatchLower(suspectCase, textCase))
                                    {
                                        // Adds are made under a lock on the result collection
                                        // itself, so parallel calls sharing one list add their
                                        // results one at a time.
                                        lock (suggestedReplacements)
                                        {
                                            suggestedReplacements.Add(text);
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }
    }
}
