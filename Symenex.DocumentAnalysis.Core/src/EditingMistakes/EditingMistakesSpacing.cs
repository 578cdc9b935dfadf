/*
 * Finds spacing mistakes in a linked list of tokens: missing, extra or misplaced spaces around
 * punctuation, runs of spaces between words, and a mix of one and two spaces after sentence ends.
 * It also checks whether quote styles, bullet symbols and footnote placement next to punctuation
 * are consistent. GetResults makes one pass, keeping the last sequential token on the same line as
 * "previous", and adds TokenResults to the caller's list. It also groups sentence-ending marks by
 * the number of spaces after them, and AddInconsistentSentenceSpacingIssues compares those groups
 * once the pass is over. GetQuotesBulletAndFootnoteConsistencyResults is a separate pass that
 * sorts tokens into competing lists and flags the smaller list through AddInconsistencies. Apart
 * from the public limits and sets, the only instance state is a currency-code cache that is filled
 * lazily.
 */
using Symenex.DocumentAnalysis.Core.Common;
using Symenex.DocumentAnalysis.Core.Common.Plus;
using Symenex.DocumentAnalysis.Core.Properties;
using System;
using Symenex.Common;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Symenex.NaturalLanguageProcessor;
using FontEffect = Symenex.DocumentAnalysis.Core.Common.EFontEffect;

namespace Symenex.DocumentAnalysis.Core.EditingMistakes
{
    /// <summary>
    /// Callers may change the public limits and punctuation sets before calling GetResults, which
    /// reads them again for each token; results are only appended to the list passed in.
    /// </summary>
    public class EditingMistakesSpacing
    {
        /// <summary>
        /// Looked up once when the type loads; every spacing finding carries this group id, and the
        /// bullet, quote and footnote findings carry the one below.
        /// </summary>
        private static readonly string GroupNameId_IncorrectSpacing = MicroEngineGroupNames.GroupsByGroup[EGroupName.Spacing].GroupNameId;
        private static readonly string GroupNameId_InconsistentPunctuation = MicroEngineGroupNames.GroupsByGroup[EGroupName.ConsistentPunctuation].GroupNameId;

        /// <summary>
        /// Only tokens whose whole text is one of these marks take the punctuation branch of
        /// GetResults; every other token gets only the check for too many spaces between words.
        /// </summary>
        public HashSet<string> CheckSpacingAroundAllOfThesePunctuation = new HashSet<string> { ".", "!", "?", ";", ":", "," };
        public HashSet<string> DoNotCheckSpacingAfterNumberingListAroundAllOfThesePunctuation = new HashSet<string> { ".", ";", ":" };
        /// <summary>
        /// These marks use the EndOfSentence limits and are counted for the one-versus-two-space
        /// comparison; a space before them is flagged only under the extra conditions in
        /// GetResults.
        /// </summary>
        public HashSet<string> CheckSpacingAroundEndOfSentencePunctuation = new HashSet<string> { ".", "!", "?" };
        /// <summary>
        /// When the token before a colon is one of these words (any case), both spacing limits for
        /// that colon become 0, so "http" ":" followed directly by more text is accepted.
        /// </summary>
        public HashSet<string> NoSpacesAfterColon = new HashSet<string>(StringComparer.OrdinalIgnoreCase) { "www", "http", "https", "ftp" };

        /// <summary>
        /// Stays null until IsCurrencyCode first gets a non-empty code; it is then built once from
        /// MicroDictionaries.Shared.Currencies and reused.
        /// </summary>
        private HashSet<string> _currencyCodes;

        /// <summary>
        /// IsNotEndOfSentence looks up the previous token's text joined with the mark, for example
        /// "etc" plus "." gives "etc.", to keep a mark out of the sentence-spacing tally.
        /// </summary>
        public static HashSet<string> NotEndOfSentenceLexemes = MicroDictionaries.Shared.EditingMistakesNotEndOfSentenceLexemes;

        /// <summary>
        /// With the defaults 1..2 after ., ! or ?, one or two spaces pass and three are flagged as
        /// extra; zero spaces is flagged only when a capitalized word follows.
        /// </summary>
        public int EndOfSentenceMinimumSpaces = 1;
        public int EndOfSentenceMaximumSpaces = 2;

        /// <summary>
        /// These limits apply to , ; and :. GetResults raises a maximum of 1 to 2 for ";" and most
        /// colons, so with the defaults only a comma is flagged for two spaces.
        /// </summary>
        public int InSentenceMinimumSpacing = 1;
        public int InSentenceMaximumSpacing = 1;

        public bool CheckEndOfLine = true;

        /// <summary>
        /// IsPunctuation does not count these opening marks as punctuation after a footnote, so a
        /// footnote followed by "(" is not classed as sitting before punctuation.
        /// </summary>
        public readonly HashSet<string> DoesNotCountAsNextPunctuation = new HashSet<string> { "(", "{", "[", "“", "‘" };
        /// <summary>
        /// Likewise, these closing marks are not counted as punctuation when they come before a
        /// footnote.
        /// </summary>
        public readonly HashSet<string> DoesNotCountAsPreviousPunctuation = new HashSet<string> { ")", "}", "]", "”", "’" };
        /// <summary>
        /// These scores settle ties in footnote placement. When punctuation sits on both sides of a
        /// footnote with equal spacing, the footnote counts as after punctuation if the previous
        /// score is greater than or equal to the next score. Punctuation not in this table scores
        /// 1. For example, "," (50) before and "." (200) after gives 50 &lt; 200, so the footnote
        /// counts as before punctuation.
        /// </summary>
        public readonly Dictionary<string, int> PunctuationScore = new Dictionary<string, int>
        {
            { ":", 10 },
            { "-", 20 },
            { "(", 30 },
            { "[", 30 },
            { "{", 30 },
            { ")", 40 },
            { "]", 40 },
            { "}", 40 },
            { ",", 50 },
            { ";", 50 },
            { "<", 60 },
            { ">", 70 },
            { "`", 150 },
            { "\"", 150 },
            { "'", 150 },
            { "«", 160 },
            { "“", 160 },
            { "‹", 160 },
            { "‘", 160 },
            { "»", 170 },
            { "”", 170 },
            { "›", 170 },
            { "’", 170 },
            { ".", 200 },
            { "!", 210 },
            { "?", 220 },
        };

        /// <summary>
        /// IsLikelyBeforeZipCode uses these category names: an uppercase or capitalized word, or a
        /// location, followed by a token in one of these categories is not flagged for extra
        /// spaces.
        /// </summary>
        private static readonly HashSet<string> ZipCodes = new HashSet<string>
        {
            "ZipCode",

            "UsZipCode",

            "AusAddressPostCode",

            "NzAddressPostCode",

            "CaAddressPostCode",

            "UkAddressPostCode"
        };

        /// <summary>
        /// A token in one of these location categories also suppresses the extra-space flag when it
        /// is followed by a number or a mixed letter-and-digit token of at least three characters.
        /// </summary>
        private static readonly HashSet<string> ZipLocations = new HashSet<string>
        {
            "UsAddressState",

            "WorldLocation",

            "AusAddressState",

            "CaAddressState",

            "AusAddressCity",

            "CaAddressCity",

            "UkAddressPostTown"
        };

        /// <summary>
        /// Compares the two tokens by reference after the cast. This returns true when both are the
        /// same object, or when neither is ISequentialTokenPlus because both casts are null. It
        /// returns false when only one is, and otherwise compares their StoryType values.
        /// </summary>
        public static bool IsMatchingStory(IToken firstToken, IToken secondToken)
        {
            var firstSequential = firstToken as ISequentialTokenPlus;
            var secondSequential = secondToken as ISequentialTokenPlus;
            if (firstSequential == secondSequential)
            {
                return true;
            }

            if (firstSequential == null || secondSequential == null)
            {
                return false;
            }

            return firstSequential.StoryType == secondSequential.StoryType;
        }

        /// <summary>
        /// Collects the tokens marked LineBreakBefore. A null list gives an empty set, and so does
        /// a list with no such tokens unless returnNullIfNone is set, in which case null is
        /// returned.
        /// </summary>
        public static HashSet<ISequentialToken> TokensWithSoftReturns(TokenLinkedList tokens, bool returnNullIfNone = false)
        {
            var results = new HashSet<ISequentialToken>();
            if (tokens != null)
            {
                foreach (var token in tokens)
                {
                    var plus = token as ISequentialTokenPlus;
                    if (plus != null && plus.LineBreakBefore)
                    {
                        results.Add(plus);
                    }
                }
            }

            if (results.Count == 0 && returnNullIfNone)
            {
                return null;
            }

            return results;
        }

        /// <summary>
        /// Formats the message with {0} as the previous text, {1} as the token's text and {2} as
        /// the next text, and records an IncorrectSpacing result on that one token. Nothing is
        /// added when results or the token is null.
        /// </summary>
        private static void AddResult(TokenLinkedList tokens, List<TokenResult> results, ISequentialTokenPlus tokenPlus, string messageTitle, string message, TokenResultSeverity severity = TokenResultSeverity.Info, bool alwaysAdd = false)
        {
            if (results != null && tokenPlus != null)
            {
                // A token that ends its line is not reported unless alwaysAdd is set.
                if (alwaysAdd || !tokens.IsEndOfLine(tokenPlus))
                {
                    var prev = tokens.PreviousText(tokenPlus);
                    var next = tokens.NextText(tokenPlus);

                    message = string.Format(message, prev, tokenPlus.Text, next);
                    var tr = new TokenResult(new List<IToken> { tokenPlus }, GroupNameId_IncorrectSpacing, messageTitle, message, severity);
                    results.Add(tr);
                }
            }
        }

        /// <summary>
        /// Reports the gap after first, formatting {0} as the text before first, {1} as first and
        /// {2} as second. The fix text is first's text followed by numSpaces spaces; for example,
        /// "," with numSpaces 1 becomes ", ". If second is null, nothing is reported.
        /// </summary>
        private static void AddResult(TokenLinkedList tokens, List<TokenResult> results, ISequentialTokenPlus first, ISequentialTokenPlus second, int numSpaces, string messageTitle, string message, TokenResultSeverity severity = TokenResultSeverity.Info, bool alwaysAdd = false)
        {
            if (results != null && first != null && second != null)
            {
                if (alwaysAdd || !tokens.IsEndOfLine(first))
                {
                    var prev = tokens.PreviousText(first);

                    message = string.Format(message, prev, first.Text, second.Text);
                    var tr = new TokenResult(new List<IToken> { first }, GroupNameId_IncorrectSpacing, messageTitle, message, severity);
                    tr.Text = first.Text;
                    // If the result has no text source, it is still added, just without a
                    // suggested fix.
                    var source = tr.TextSources.LastOrDefault();
                    if (source != null)
                    {
                        var temp = new StringBuilder();
                        temp.Append(first.Text);
                        temp.Append(' ', numSpaces);
                        if (source.FixMarkups == null)
                        {
                            source.FixMarkups = new Dictionary<int, string>();
                        }
                        // This uses Add, so the source must not already have an entry at key 0.
                        source.FixMarkups.Add(0, temp.ToString());
                    }
                    results.Add(tr);
                }
            }
        }

        /// <summary>
        /// Returns true as soon as a second '.' is found: "e.g." gives true, "etc." gives false,
        /// and null or empty text gives false.
        /// </summary>
        public static bool HasMoreThanOnePeriod(string text)
        {
            if (!string.IsNullOrEmpty(text))
            {
                var periods = 0;
                foreach (var c in text)
                {
                    if (c == '.')
                    {
                        if (periods > 0)
                        {
                            return true;
                        }

                        periods++;
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// Checks for an exact, case-sensitive match with the default comparer; a null or empty
        /// code returns false without building the cache.
        /// </summary>
        private bool IsCurrencyCode(string code)
        {
            if (!string.IsNullOrEmpty(code))
            {
                if (_currencyCodes == null)
                {
                    var temp = new HashSet<string>();
                    foreach (var currency in MicroDictionaries.Shared.Currencies)
                    {
                        if (currency != null && !string.IsNullOrEmpty(currency.Code))
                        {
                            temp.Add(currency.Code);
                        }
                    }
                    _currencyCodes = temp;
                }

                return _currencyCodes.Contains(code);
            }

            return false;
        }

        /// <summary>
        /// Each ISequentialTokenPlus token is checked against the previous one and the next one.
        /// Punctuation is checked for a space before it and for too few or too many spaces after
        /// it, and sentence ends are tallied by their spacing. Other words are checked for runs of
        /// spaces. Nothing is reported unless the list's first token is ISequentialTokenPlus.
        /// </summary>
        public void GetResults(TokenLinkedList tokens, List<TokenResult> results)
        {
            if (results == null || tokens == null || !(tokens.First is ISequentialTokenPlus))
            {
                return;
            }

            ISequentialTokenPlus previous = null;
            // Maps the number of spaces after a sentence-ending mark to the marks with that count.
            // Only the counts 1 and 2 are compared at the end, so marks with 0 or 3 or more spaces
            // are collected but never reported from here.
            var endOfSentenceSpacing = new Dictionary<int, List<ISequentialTokenPlus>>();
            foreach (var next in tokens)
            {
                var nextPlus = next as ISequentialTokenPlus;
                if (nextPlus == null)
                {
                    continue;
                }

                // Auto-numbering tokens are not checked, but they still become previous, so the
                // next token can see them, for example in the NumberingList test.
                if (Shared.ShouldBePartOfAutoNumbering(nextPlus))
                {
                    previous = nextPlus;
                    continue;
                }

                // Tokens that carry field codes are skipped the same way and also become previous.
                if ((nextPlus.FieldCodes != null) && (nextPlus.FieldCodes.Count > 0))
                {
                    previous = nextPlus;
                    continue;
                }

                // Resetting previous when the line changes means the first token on a line is
                // never compared with the end of the line before it.
                if (previous != null && previous.LineNumber != nextPlus.LineNumber)
                {
                    previous = null;
                }

                if (previous != null && previous.ParagraphCharacterOffset == -1 && CheckSpacingAroundAllOfThesePunctuation.Contains(nextPlus.Text) && previous.HasCategory("NumberingList"))
                {
                    previous = nextPlus;
                    // previous is in a numbering list - don't flag the period after to avoid a false positive before "Lorem Ipsum ..."
                    continue;
                }

                if (CheckSpacingAroundAllOfThesePunctuation.Contains(nextPlus.Text))
                {
                    // Punctuation tagged as part of numbering or a typed reference is not checked
                    // at all.
                    if (nextPlus.HasCategory("Numbering", "ReferenceTyped"))
                    {
                        previous = nextPlus;
                        continue;
                    }

                    // A count of 0 together with HasWhiteSpaceAfter is treated as one space;
                    // otherwise the mark would fall below the minimum and be flagged as missing a
                    // space.
                    var whiteSpace = nextPlus.WhiteSpaceAfterCount;
                    if (whiteSpace == 0 && nextPlus.HasWhiteSpaceAfter)
                    {
                        whiteSpace = 1;
                    }

                    var whiteSpaceBefore = 0;
                    if (previous != null)
                    {
                        whiteSpaceBefore = previous.WhiteSpaceAfterCount;
                        if (whiteSpaceBefore == 0 && previous.HasWhiteSpaceAfter)
                        {
                            whiteSpaceBefore = 1;
                        }
                    }

                    var nextIsCapital = false;
                    var singles = false;

                    // Skip the white space so we don't add doubles when there are more than length 1 tokens
                    var following = tokens.NextRestrictive(nextPlus) as ISequentialTokenPlus;
                    if (following != null)
                    {
                        // A capitalized word after the mark points to a new sentence. The
                        // exception is when a "." is followed by a capital and then another ".",
                        // as in "A.B.": there the capital does not count, so the missing space is
                        // not reported.
                        if (following.HasCategory("Capitalized", "Uppercase", "MixedCase"))
                        {
                            nextIsCapital = true;
                            if (nextPlus.Text == ".")
                            {
                                var otherNext = tokens.NextRestrictive(following) as ISequentialTokenPlus;
                                if (otherNext != null && otherNext.Text == ".")
                                {
                                    nextIsCapital = false;
                                }
                            }
                        }

                        // Single-character tokens on both sides with no spaces at all, as in
                        // "x,y", set singles, and that blocks the missing-space report below.
                        if (previous != null && previous.Text.Length == 1 && following.Text.Length == 1 && whiteSpaceBefore == 0 && whiteSpace == 0)
                        {
                            singles = true;
                        }
                    }

                    var endOfSentencePunctuation = CheckSpacingAroundEndOfSentencePunctuation.Contains(nextPlus.Text);

                    var lexeme = false;
                    if (endOfSentencePunctuation)
                    {
                        // A sentence mark with the same mark directly before or after it, as in
                        // "..." or "!!", is a run. A run skips the space-before check and the
                        // sentence tally.
                        if ((following != null && following.Text == nextPlus.Text) || (previous != null && previous.Text == nextPlus.Text))
                        {
                            lexeme = true;
                        }
                    }

                    // whiteSpaceBefore is only non-zero when previous exists. The space before the
                    // mark is reported unless a tab follows previous, the run has more than three
                    // spaces, or the mark is a lexeme. It is also not reported when a sentence
                    // mark has no space after it and the next token is neither capitalized nor
                    // punctuation. So "file .txt" is left alone, while "word ." followed by a
                    // space is flagged.
                    if (whiteSpaceBefore > 0)
                    {
                        if (previous == null || !previous.HasTabAfter)
                        {
                            if ((!endOfSentencePunctuation || following == null || whiteSpace > 0) || nextIsCapital || following.Text.IsPunctuation())
                            {
                                if (!lexeme && whiteSpaceBefore <= 3)
                                {
                                    string spaceRemovalTitle;
                                    string spaceRemovalMessage;
                                    if (whiteSpaceBefore <= 1)
                                    {
                                        spaceRemovalTitle = "Remove space";
                                        spaceRemovalMessage = "Remove a space before the punctuation in \"{1} {2}\"";
                                    }
                                    else
                                    {
                                        spaceRemovalTitle = "Remove spaces";
                                        spaceRemovalMessage = "Remove the spaces before the punctuation in \"{1} {2}\"";
                                    }

                                    // previous is passed as the first token with numSpaces 0, so
                                    // the fix replaces previous and its trailing spaces with
                                    // previous alone. alwaysAdd makes this report even when
                                    // previous ends the line.
                                    AddResult(tokens, results, previous, nextPlus, 0, spaceRemovalTitle, spaceRemovalMessage, TokenResultSeverity.Info, true);
                                }
                            }
                        }
                    }

                    // With the defaults, the limits work out as follows: "." "!" "?" get 1..2, ","
                    // gets 1..1, ";" gets 1..2, ":" gets 1..2 (or 0..2 before a MathNumber), and
                    // ":" after "www" or "http" gets 0..0.
                    var minSpacing = EndOfSentenceMinimumSpaces;
                    var maxSpacing = EndOfSentenceMaximumSpaces;

                    if (!endOfSentencePunctuation)
                    {
                        minSpacing = InSentenceMinimumSpacing;
                        maxSpacing = InSentenceMaximumSpacing;
                        if (nextPlus.Text == ":")
                        {
                            if (previous != null && NoSpacesAfterColon.Contains(previous.Text))
                            {
                                // Allow zero spaces if the previous is one of these, like www:
                                minSpacing = 0;
                                maxSpacing = 0;
                            }
                            else
                            {
                                // Only a configured maximum of exactly 1 is widened to 2; a larger
                                // maximum set by the caller is kept.
                                if (maxSpacing == 1)
                                {
                                    maxSpacing = 2;
                                }
                                if (following != null && following.HasCategory("MathNumber"))
                                {
                                    // Allow zero spaces between a colon and a following number
                                    minSpacing = 0;
                                }
                            }
                        }
                        else if (nextPlus.Text == ";" && maxSpacing == 1)
                        {
                            maxSpacing = 2;
                        }
                    }

                    // Spaces followed by a tab are never flagged. The fix shrinks the gap to
                    // maxSpacing: for example, "," with three spaces and a maximum of 1 gives 3 -
                    // 1 = 2, so the title is "Remove spaces" and the fix is "," plus one space.
                    if (whiteSpace > maxSpacing)
                    {
                        if (!nextPlus.HasTabAfter)
                        {
                            string title;
                            string message;
                            if (whiteSpace - maxSpacing == 1)
                            {
                                title = "Remove space";
                                message = "Remove one space between \"{1}\" and \"{2}.\"";
                            }
                            else
                            {
                                title = "Remove spaces";
                                message = "Remove extra spaces between \"{1}\" and \"{2}.\"";
                            }

                            // When nothing follows, following is null and AddResult adds no
                            // result.
                            AddResult(tokens, results, nextPlus, following, maxSpacing, title, message);
                        }
                    }
                    else if (whiteSpace < minSpacing)
                    {
                        // only complain when the next token exists, but it may not be in the same text, then ugh
                        if (following != null && !IsPunctuationFootNote(tokens, following) && !singles && !IsWebDomain(nextPlus, following) && !IsNumbersWithPunctuationInBetween(tokens, nextPlus) && !IsPartOfFormula(nextPlus) && (!endOfSentencePunctuation || nextIsCapital))
                        {
                            string title;
                            string message;
                            // For example, a minimum of 2 with 1 space gives "Add another space";
                            // a minimum of 1 with 0 spaces gives "Add a space"; a minimum of 2
                            // with 0 spaces gives "Missing spaces".
                            if (minSpacing - whiteSpace == 1)
                            {
                                title = "Missing space";
                                if (minSpacing > 1)
                                {
                                    message = "Add another space between \"{1}\" and \"{2}.\"";
                                }
                                else
                                {
                                    message = "Add a space between \"{1}\" and \"{2}.\"";
                                }
                            }
                            else
                            {
                                title = "Missing spaces";
                                message = "Add spaces between \"{1}\" and \"{2}.\"";
                            }

                            // This handles a time such as ":30a" followed by "." and "m". The
                            // missing space is reported between the digit part and the letter part
                            // of the token after the colon, rather than after the colon itself.
                            // nextPlus then moves to the "m" token, which also makes it previous
                            // for the next iteration.
                            if (nextPlus.Text == ":" && following.HasCategory("DigitFollowedByLettersAndDigits"))
                            {
                                string digits;
                                string letters;
                                StringHelper.SplitOnFinal(following.Text, out digits, out letters, char.IsLetter);
                                if (letters.Equals("a", StringComparison.OrdinalIgnoreCase) || letters.Equals("p", StringComparison.OrdinalIgnoreCase))
                                {
                                    var period = tokens.NextRestrictive(following);
                                    if (period != null && StringHelper.EndsWith(period.Text, '.'))
                                    {
                                        var followUp = tokens.NextRestrictive(period);
                                        if (followUp != null && StringHelper.EndsWith(followUp.Text, new[] { 'm', 'M' }))
                                        {
                                            message = string.Format(message, string.Empty, digits, letters);
                                            var tr = new TokenResult(new List<IToken> { following }, GroupNameId_IncorrectSpacing, title, message);
                                            results.Add(tr);
                                            nextPlus = followUp as ISequentialTokenPlus;
                                            // Clearing the message stops the general report on the
                                            // colon further down.
                                            message = string.Empty;
                                        }
                                    }
                                }
                            }
                            else if (previous != null && previous.HasCategory("LetterFollowedByDigitsAndLetters") && previous.Text.Length > 3 && char.IsDigit(previous.Text[3]))
                            {
                                // A.U.D.42 incorrectly flags A.U.D. as DateLongPattern and complains
                                var code = previous.Text.SubstringSafe(0, 3);
                                if (code.ContainsOnly(char.IsUpper) && IsCurrencyCode(code))
                                {
                                    message = string.Format(message, string.Empty, code, previous.Text[3]);
                                    var tr = new TokenResult(new List<IToken> { previous }, GroupNameId_IncorrectSpacing, title, message);
                                    results.Add(tr);
                                    message = string.Empty;
                                }
                            }

                            // An empty message means one of the more specific results above
                            // replaced the general report.
                            if (!string.IsNullOrEmpty(message))
                            {
                                AddResult(tokens, results, nextPlus, following, minSpacing, title, message);
                            }
                        }
                    }

                    if (endOfSentencePunctuation)
                    {
                        // Marks are counted only when a next token exists on the same line without
                        // a line break before it, and only when the mark is not part of a run.
                        if (following != null && !lexeme && !following.LineBreakBefore)
                        {
                            // When the mark has no space after it, the loop steps over footnote
                            // tokens, such as a superscript number, and uses the space count after
                            // the last of them. This way a sentence end followed by a footnote is
                            // counted by the gap after the footnote.
                            if (whiteSpace == 0)
                            {
                                // Hmm...but we may have a footnote now
                                while (following != null && IsFootNote(tokens, following))
                                {
                                    whiteSpace = following.WhiteSpaceAfterCount;
                                    if (whiteSpace == 0 && nextPlus.HasWhiteSpaceAfter)
                                    {
                                        whiteSpace = 1;
                                    }

                                    following = tokens.NextRestrictive(following) as ISequentialTokenPlus;
                                }
                            }

                            // Likely abbreviations and listed non-sentence-end lexemes are kept
                            // out of the tally by clearing following. An example is "Dr" followed
                            // by "." and fewer than two spaces.
                            if (IsLikelyAbbreviation(whiteSpace, nextPlus, previous) || IsNotEndOfSentence(nextPlus, previous))
                            {
                                following = null;
                            }

                            // Marks that belong to a broken cross reference are also left out of
                            // the tally.
                            if (following != null && !following.LineBreakBefore && !Symenex.NaturalLanguageProcessor.EditingMistakes.IsPartOfBrokenCrossReference(nextPlus))
                            {
                                List<ISequentialTokenPlus> spaces;
                                if (!endOfSentenceSpacing.TryGetValue(whiteSpace, out spaces) || spaces == null)
                                {
                                    spaces = new List<ISequentialTokenPlus>();
                                    endOfSentenceSpacing[whiteSpace] = spaces;
                                }

                                spaces.Add(nextPlus);
                            }
                        }
                    }
                }
                else
                {
                    // For words and numbers: the token must have more than one space after it, no
                    // tab, and letters or digits on both sides, with the next token on the same
                    // line.
                    if (!nextPlus.HasTabAfter && nextPlus.WhiteSpaceAfterCount > 1 && StringHelper.ContainsAny(nextPlus.Text, char.IsLetterOrDigit))
                    {
                        var following = tokens.NextRestrictive(nextPlus) as ISequentialTokenPlus;
                        if (following != null && !following.LineBreakBefore && StringHelper.ContainsAny(following.Text, char.IsLetterOrDigit))
                        {
                            var report = true;
                            // A footnote right after a sentence mark may be followed by two
                            // spaces.
                            if (!nextPlus.LineBreakBefore && IsFootNote(tokens, nextPlus) && previous != null && CheckSpacingAroundEndOfSentencePunctuation.Contains(previous.Text) && nextPlus.WhiteSpaceAfterCount <= 2)
                            {
                                // A footnote right after the end of a sentence may be followed by up to two spaces
                                report = false;
                            }

                            // Exactly two spaces after text with two or more periods, such as
                            // "e.g.", are allowed, and three or more are always considered. The
                            // space before a ZIP code is skipped, as is the space after a token
                            // that starts with a sentence mark and has at most two spaces before a
                            // word that is not lowercase.
                            if (report && (nextPlus.WhiteSpaceAfterCount > 2 || !HasMoreThanOnePeriod(nextPlus.Text)) && !IsLikelyBeforeZipCode(nextPlus, following) && !IsPunctuatedEndOfSentence(nextPlus, following))
                            {
                                string title;
                                string message;
                                // Exactly two spaces means one extra space. The fix in every case
                                // leaves a single space.
                                if (nextPlus.WhiteSpaceAfterCount == 2)
                                {
                                    title = "Remove space";
                                    message = "Remove one space between \"{1}\" and \"{2}.\"";
                                }
                                else
                                {
                                    title = "Remove spaces";
                                    message = "Remove extra spaces between \"{1}\" and \"{2}\".";
                                }

                                AddResult(tokens, results, nextPlus, following, 1, title, message);
                            }
                        }
                    }
                }

                // Every sequential token that reaches this point becomes previous, whether or not
                // it was punctuation.
                previous = nextPlus;
            }

            // The one-versus-two-space comparison needs the complete tally, so it runs only after
            // the whole pass.
            AddInconsistentSentenceSpacingIssues(tokens, results, endOfSentenceSpacing);
        }

        private static bool IsLikelyAbbreviation(int whiteSpaceAfterCount, ISequentialTokenPlus tokenPlus, ISequentialTokenPlus previousTokenPlus)
        {
            // Because && binds tighter than ||, this is true for a "." after fewer than two spaces
            // when previous is either a capitalized word of at most four characters, such as "Dr",
            // or a Legislation token.
            return whiteSpaceAfterCount < 2 && tokenPlus != null && tokenPlus.Text == "." && previousTokenPlus != null && (previousTokenPlus.Text.Length <= 4 && previousTokenPlus.HasCategory("Capitalized") || previousTokenPlus.HasCategory("Legislation"));
        }

        private static bool IsNotEndOfSentence(ISequentialTokenPlus tokenPlus, ISequentialTokenPlus previousTokenPlus)
        {
            return tokenPlus != null && previousTokenPlus != null && NotEndOfSentenceLexemes.Contains($"{previousTokenPlus.Text}{tokenPlus.Text}");
        }

        private static bool IsWebDomain(ISequentialTokenPlus tokenPlus, ISequentialTokenPlus next)
        {
            // True for a "." with no whitespace after it when the next text is in the WebDomains
            // dictionary, as in "example" "." "com" if "com" is listed.
            return tokenPlus != null && tokenPlus.Text == "." && !tokenPlus.HasWhiteSpaceAfter && next != null && MicroDictionaries.Shared.WebDomains.Contains(next.Text);
        }

        /// <summary>
        /// Looks only at the first character of the token, so any token starting with ".", "!" or
        /// "?" qualifies when at most two spaces follow and the next token is present and not
        /// lowercase.
        /// </summary>
        private bool IsPunctuatedEndOfSentence(ISequentialTokenPlus tokenPlus, ISequentialTokenPlus next)
        {
            // Only if there are no more than 2 spaces after the token
            if (tokenPlus != null && tokenPlus.WhiteSpaceAfterCount <= 2 && !string.IsNullOrEmpty(tokenPlus.Text))
            {
                var potentialPunctuation = tokenPlus.Text[0].ToString();
                if (CheckSpacingAroundEndOfSentencePunctuation.Contains(potentialPunctuation) && next != null && !next.HasCategory("Lowercase"))
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Returns true when the token is uppercase, capitalized or a location, and the next token
        /// is a ZIP code category. It also returns true when the token is a location and the next
        /// token is a number or mixed letter-and-digit token of three or more characters.
        /// </summary>
        private static bool IsLikelyBeforeZipCode(ISequentialTokenPlus tokenPlus, ISequentialTokenPlus next)
        {
            if (tokenPlus != null && next != null)
            {
                if (tokenPlus.HasCategory("Uppercase", "Capitalized") || tokenPlus.HasCategory(ZipLocations))
                {
                    if (next.HasCategory(ZipCodes))
                    {
                        return true;
                    }

                    if (tokenPlus.HasCategory(ZipLocations) && next.HasCategory("MathNumber", "MixedLettersAndDigits", "MixedLettersAndDigits") && next.Text.Length >= 3)
                    {
                        return true;
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// Only the groups with one and two spaces are compared, and nothing is reported unless
        /// both are non-empty. The smaller group is flagged, and on a tie the two-space group is
        /// flagged. For example, with 5 single and 2 double, the two double-space marks get a
        /// one-space fix, and since 2 &lt;= 3 the message is SpacingECOneSpaceWithFormatMessage.
        /// </summary>
        private static void AddInconsistentSentenceSpacingIssues(TokenLinkedList tokens, List<TokenResult> results, Dictionary<int, List<ISequentialTokenPlus>> endOfSentenceSpacing)
        {
            if (tokens != null && endOfSentenceSpacing != null && results != null)
            {
                List<ISequentialTokenPlus> singleSpaces;
                if (!endOfSentenceSpacing.TryGetValue(1, out singleSpaces) || singleSpaces == null)
                {
                    singleSpaces = new List<ISequentialTokenPlus>();
                }

                List<ISequentialTokenPlus> doubleSpaces;
                if (!endOfSentenceSpacing.TryGetValue(2, out doubleSpaces) || doubleSpaces == null)
                {
                    doubleSpaces = new List<ISequentialTokenPlus>();
                }

                if (singleSpaces.Count != 0 && doubleSpaces.Count != 0)
                {
                    // We have inconsistent use, see which is less common and complain about it
                    string message;
                    List<ISequentialTokenPlus> moreCommon;
                    string title;
                    int numSpacesReplacement;

                    if (singleSpaces.Count < doubleSpaces.Count)
                    {
                        title = Resources.SpacingECMissingSpaceMessageTitle;
                        moreCommon = singleSpaces;
                        numSpacesReplacement = 2;
                        // Up to three flagged marks get a message that takes the format arguments;
                        // more get the generic message.
                        if (singleSpaces.Count <= 3)
                        {
                            message = Resources.SpacingECTwoSpaceWithFormatMessage;
                        }
                        else
                        {
                            message = Resources.SpacingECTwoSpaceGenericMessage;
                        }
                    }
                    else
                    {
                        title = Resources.SpacingECRemoveSpaceMessageTitle;
                        moreCommon = doubleSpaces;
                        numSpacesReplacement = 1;

                        if (doubleSpaces.Count <= 3)
                        {
                            message = Resources.SpacingECOneSpaceWithFormatMessage;
                        }
                        else
                        {
                            message = Resources.SpacingECOneSpaceGenericMessage;
                        }
                    }

                    foreach (var tokenPlus in moreCommon)
                    {
                        // This uses the token's own Next link rather than NextRestrictive. If that
                        // token is not ISequentialTokenPlus, or the mark ends its line, AddResult
                        // adds nothing.
                        AddResult(tokens, results, tokenPlus, tokenPlus.Next as ISequentialTokenPlus, numSpacesReplacement, title, message);
                    }
                }
            }
        }

        /// <summary>
        /// True for ".", ",", ":" or ";" between two numbers, as in "3.5", "1,000" or "2:1". It is
        /// also true for ";" after a month name followed by a number, and for ":" after a number
        /// followed by an am or pm time part, as in "10:30pm".
        /// </summary>
        public static bool IsNumbersWithPunctuationInBetween(TokenLinkedList tokens, ISequentialTokenPlus token)
        {
            if (tokens != null && token != null)
            {
                if (token.Text == "." || token.Text == "," || token.Text == ":" || token.Text == ";")
                {
                    var prev = tokens.PreviousRestrictive(token);
                    if (prev != null)
                    {
                        if (prev.HasCategory("MathNumber") || (token.Text == ";" && MicroDictionaries.Shared.Months.ContainsKey(prev.Text)))
                        {
                            var next = tokens.NextRestrictive(token);
                            if (next != null)
                            {
                                if (next.HasCategory("MathNumber"))
                                {
                                    return true;
                                }

                                if (token.Text == ":" && next.HasCategory("DigitFollowedByLettersAndDigits"))
                                {
                                    string digits;
                                    string letters;
                                    StringHelper.SplitOnFinal(next.Text, out digits, out letters, char.IsLetter);
                                    if (letters != null && (letters.Equals("am", StringComparison.OrdinalIgnoreCase) || letters.Equals("pm", StringComparison.OrdinalIgnoreCase)))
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

        /// <summary>
        /// Uses the raw Previous and Next links. It is true only when both neighbours exist and
        /// each is a MathNumber or MixedLettersAndDigits token.
        /// </summary>
        public static bool IsPartOfFormula(ISequentialTokenPlus token)
        {
            if (token != null)
            {
                var previous = token.Previous;
                var following = token.Next;
                if (previous != null && following != null)
                {
                    var categories = new List<string> { "MathNumber", "MixedLettersAndDigits" };
                    return previous.HasCategory(categories) && following.HasCategory(categories);
                }
            }

            return false;
        }

        /// <summary>
        /// Any punctuation counts here as well, so the missing-space check is not raised before a
        /// following mark such as ")".
        /// </summary>
        public static bool IsPunctuationFootNote(TokenLinkedList tokens, ISequentialTokenPlus token)
        {
            if (token != null)
            {
                if (token.Text.IsPunctuation())
                {
                    return true;
                }

                return IsFootNote(tokens, token);
            }

            return false;
        }

        /// <summary>
        /// A token counts as a strong footnote if it has an Anchor or the FootnoteEndnote category,
        /// with no further context needed.
        /// </summary>
        public static bool IsStrongFootNote(ISequentialTokenPlus token)
        {
            if (token != null)
            {
                if (token.Anchor != null || token.HasCategory("FootnoteEndnote"))
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// A superscript Roman numeral counts as a footnote. A superscript number counts only if it
        /// does not follow measurement units or "^". It must also either have whitespace before it
        /// or follow something other than a math symbol, number or single letter, so "x²" is
        /// treated as an exponent. A superscript number with no previous token is not a footnote,
        /// but with a null list every superscript number counts.
        /// </summary>
        public static bool IsFootNote(TokenLinkedList tokens, ISequentialTokenPlus token)
        {
            if (token != null)
            {
                if (IsStrongFootNote(token))
                {
                    return true;
                }

                if ((token.FontEffect & FontEffect.Superscript) != FontEffect.None)
                {
                    if (token.HasCategory("RomanNumeral"))
                    {
                        return true;
                    }

                    if (token.HasCategory("MathNumber"))
                    {
                        if (tokens == null)
                        {
                            return true;
                        }

                        if (TokenDatePatterns.IsImmediatelyPrecededByMeasurementUnits(tokens, token))
                        {
                            return false;
                        }

                        var previous = tokens.PreviousRestrictive(token);

                        if (previous != null && previous.Text != "^")
                        {
                            if (token.HasWhiteSpaceBefore)
                            {
                                return true;
                            }

                            if (!TokenDatePatterns.IsMathSymbol(previous) && !previous.HasCategory("MathNumber", "SingleLetter"))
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
        /// Walks forward while tokens are FootnoteEndnote and returns the last one, or the token
        /// itself if the next one is not. It returns null when either argument is null. The cast to
        /// SequentialTokenPlus ends the walk at tokens of any other type.
        /// </summary>
        public static ISequentialTokenPlus GetEndOfFootNote(TokenLinkedList tokens, ISequentialTokenPlus token)
        {
            if (tokens != null && token != null)
            {
                var enumerator = tokens.NextRestrictive(token) as SequentialTokenPlus;
                while (enumerator != null && enumerator.HasCategory("FootnoteEndnote"))
                {
                    token = enumerator;
                    enumerator = tokens.NextRestrictive(token) as SequentialTokenPlus;
                }

                return token;
            }

            return null;
        }

        /// <summary>
        /// Returns 0 for anything IsPunctuation rejects, the table score for known marks, and 1 for
        /// other punctuation.
        /// </summary>
        private int GetPunctuationScore(IToken token, bool isTokenPrevious)
        {
            var score = 0;
            if (token != null)
            {
                if (IsPunctuation(token, isTokenPrevious))
                {
                    if (!PunctuationScore.TryGetValue(token.Text, out score))
                    {
                        score = 1;
                    }
                }
            }

            return score;
        }

        /// <summary>
        /// The same mark can count on one side but not the other: ")" counts after a footnote but
        /// not before one.
        /// </summary>
        private bool IsPunctuation(IToken token, bool isTokenPrevious)
        {
            if (token != null)
            {
                if (token.Text.IsPunctuation())
                {

                    if (isTokenPrevious)
                    {
                        if (DoesNotCountAsPreviousPunctuation.Contains(token.Text))
                        {
                            return false;
                        }
                    }
                    else if (DoesNotCountAsNextPunctuation.Contains(token.Text))
                    {
                        return false;
                    }

                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Makes one pass that collects tokens by quote style, single-character bullets, and strong
        /// footnotes classed as before or after punctuation, and then reports each kind of
        /// inconsistency. After a footnote is handled, the loop jumps to the end of that footnote
        /// so its parts are not classed again.
        /// </summary>
        public void GetQuotesBulletAndFootnoteConsistencyResults(TokenLinkedList tokens, List<TokenResult> results)
        {
            if (results == null || tokens == null)
            {
                return;
            }

            var straightAround = new List<ISequentialToken>();
            var curlyAround = new List<ISequentialToken>();
            var footnoteAfter = new List<ISequentialToken>();
            var footnoteBefore = new List<ISequentialToken>();
            var bulletsTokensPlus = new List<ISequentialTokenPlus>();

            for (var token = tokens.First; token != null; token = tokens.Next(token))
            {
                // Track consistent quotes usage
                if (token.Text?.Length > 0)
                {
                    // The last character decides: a token ending in a curly quote counts as curly.
                    // A contraction that ends in a letter is classed by any quote inside it.
                    var tokenQuote = token.Text[token.Text.Length - 1].ToString();
                    if (StringHelper.StraightQuotesStrings.Contains(tokenQuote))
                    {
                        straightAround.Add(token);
                    }
                    else if (StringHelper.CurlyQuotesStrings.Contains(tokenQuote))
                    {
                        curlyAround.Add(token);
                    }
                    else if (token.HasCategory("Contraction"))
                    {
                        // Then check to see if there are any embedded quotes
                        if (StringHelper.ContainsAny(token.Text, (character) => StringHelper.StraightQuotesStrings.Contains(character.ToString())))
                        {
                            straightAround.Add(token);
                        }
                        else if (StringHelper.ContainsAny(token.Text, (character) => StringHelper.CurlyQuotesStrings.Contains(character.ToString())))
                        {
                            curlyAround.Add(token);
                        }
                    }
                }

                // Track consistent bullets usage
                if (token.Text?.Length == 1)
                {
                    var tokenPlus = token as ISequentialTokenPlus;
                    if (IncompleteItems.IncompleteItems.ShouldBeIncompleteBullet(tokens, tokenPlus))
                    {
                        bulletsTokensPlus.Add(tokenPlus);
                    }
                }

                // Track consistent placement of footnotes relative to punctuation
                if (IsStrongFootNote(token as ISequentialTokenPlus))
                {
                    var ignore = false;
                    var previous = tokens.PreviousRestrictive(token) as ISequentialTokenPlus;
                    if (previous != null)
                    {
                        if (previous.Text == "(")
                        {
                            if (tokens.PreviousRestrictive(previous) == null)
                            {
                                ignore = true;
                            }
                        }
                        else if (IsFootNote(tokens, previous))
                        {
                            ignore = true;
                        }
                        else if (previous.Text == "," || previous.Text == ";")
                        {
                            if ((previous.FontEffect & FontEffect.Superscript) != FontEffect.None)
                            {
                                ignore = true;
                            }
                            else
                            {
                                var show = tokens.PreviousRestrictive(previous) as ISequentialTokenPlus;
                                if (IsFootNote(tokens, show))
                                {
                                    ignore = true;
                                }
                            }
                        }
                    }

                    // Advance to the end of the footnote
                    var endFootNote = GetEndOfFootNote(tokens, token as ISequentialTokenPlus);
                    if (!ignore)
                    {
                        var next = tokens.NextRestrictive(endFootNote);
                        var previousPunctuationScore = GetPunctuationScore(previous, true);
                        // At the end of the list, the footnote counts as after punctuation only if
                        // punctuation comes before it.
                        if (next == null)
                        {
                            if (previous != null && previousPunctuationScore != 0)
                            {
                                footnoteAfter.Add(token);
                            }
                        }
                        else if (previous != null)
                        {
                            var nextPunctuationScore = GetPunctuationScore(next, false);
                            if (previousPunctuationScore != 0 && nextPunctuationScore != 0)
                            {
                                // Tabs do not count as whitespace here. If only one side has a
                                // space, the footnote belongs to the other side: a space after the
                                // previous mark puts the footnote before the next mark.
                                var previousHasWhiteSpace = previous.HasWhiteSpaceAfter && !previous.HasTabAfter;
                                var nextHasWhiteSpace = next.HasWhiteSpaceBefore && !next.HasTabBefore;

                                if (previousHasWhiteSpace == nextHasWhiteSpace)
                                {
                                    // Tiebreaker time
                                    if (previousPunctuationScore >= nextPunctuationScore)
                                    {
                                        footnoteAfter.Add(token);
                                    }
                                    else
                                    {
                                        footnoteBefore.Add(token);
                                    }
                                }
                                else if (previousHasWhiteSpace)
                                {
                                    footnoteBefore.Add(token);
                                }
                                else
                                {
                                    footnoteAfter.Add(token);
                                }
                            }
                            else if (previousPunctuationScore != 0)
                            {
                                // Footnote appears to be after punctuation
                                footnoteAfter.Add(token);
                            }
                            else if (nextPunctuationScore != 0)
                            {
                                // Footnote appears to be before punctuation
                                footnoteBefore.Add(token);
                            }
                        }
                    }

                    // Then advance to the end of the note
                    token = endFootNote;
                }
            }

            AddBulletsInconsistencies(results, bulletsTokensPlus);
            AddInconsistencies(tokens, results, false, straightAround, curlyAround, "Curly quote", "Straight quote is used more often than curly quote.", "Straight quote", "Curly quote is used more often than straight quote.");

            // Footnote placement is compared only when at least one footnote was classed;
            // AddInconsistencies also needs both lists to be non-empty.
            if (footnoteAfter.Count > 0 || footnoteBefore.Count > 0)
            {
                AddInconsistencies(tokens, results, true, footnoteBefore, footnoteAfter, "Footnote after punctuation", "In this document, footnotes appear before punctuation most often. Consider moving the footnote before the punctuation.", "Footnote before punctuation", "In this document, footnotes appear after punctuation most often. Consider moving the footnote after the punctuation.");
            }
        }

        /// <summary>
        /// If all the bullets use the same symbol, or the list is empty, nothing is added.
        /// Otherwise every bullet is flagged as a warning, not just the less common ones.
        /// </summary>
        private static void AddBulletsInconsistencies(List<TokenResult> results, List<ISequentialTokenPlus> bulletsTokensPLus)
        {
            if (results == null || bulletsTokensPLus == null || IsAllTokensHaveSameValue(bulletsTokensPLus))
            {
                return;
            }

            foreach (var token in bulletsTokensPLus)
            {
                var tr = new TokenResult(new List<IToken> { token }, GroupNameId_InconsistentPunctuation, "Inconsistent Bullets", "A variety of bullets are used in the document.", TokenResultSeverity.Warning);
                results.Add(tr);
            }
        }

        /// <summary>
        /// Compares each SymbolUnicodeValue with the first one seen; an empty list counts as
        /// uniform and returns true.
        /// </summary>
        private static bool IsAllTokensHaveSameValue(List<ISequentialTokenPlus> tokens)
        {
            string prevValue = null;
            foreach (var sequentialTokenPlus in tokens)
            {
                var curValue = sequentialTokenPlus.SymbolUnicodeValue;
                if (prevValue == null)
                {
                    prevValue = curValue;
                }
                else if (prevValue != curValue)
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Both sets must be non-empty. The smaller set is flagged with the title and message that
        /// name the other set as more common, and on a tie the first set is flagged. For quotes, 3
        /// straight against 10 curly flags the 3 straight quotes with "Curly quote is used more
        /// often than straight quote."
        /// </summary>
        private static void AddInconsistencies(TokenLinkedList tokens, List<TokenResult> results, bool checkForEndOfFootnote, List<ISequentialToken> firstSet, List<ISequentialToken> secondSet, string firstSetMoreCommonTitle, string firstSetMoreCommon, string secondSetMoreCommonTitle, string secondSetMoreCommon)
        {
            if (results != null && firstSet != null && secondSet != null && firstSet.Count > 0 && secondSet.Count > 0)
            {
                var messageTitle = firstSetMoreCommonTitle;
                var message = firstSetMoreCommon;
                var moreCommonSet = secondSet;

                if (firstSet.Count <= secondSet.Count)
                {
                    messageTitle = secondSetMoreCommonTitle;
                    message = secondSetMoreCommon;
                    moreCommonSet = firstSet;
                }

                // Have some content
                if (!string.IsNullOrEmpty(message))
                {
                    foreach (var token in moreCommonSet)
                    {
                        var tokenList = new List<IToken> { token };
                        // Count end of footnote
                        if (checkForEndOfFootnote && tokens != null)
                        {
                            // For footnotes, the result covers every token from the footnote's
                            // start to its end, so a multi-token footnote is marked as a whole.
                            var endOfFootnote = GetEndOfFootNote(tokens, token as ISequentialTokenPlus);
                            if (endOfFootnote != null && endOfFootnote != token)
                            {
                                tokenList = TokenLinkedList.ToITokenList(token, endOfFootnote);
                            }
                        }

                        var tr = new TokenResult(tokenList, GroupNameId_InconsistentPunctuation, messageTitle, message, TokenResultSeverity.Warning);
                        results.Add(tr);
                    }
                }
            }
        }
    }
}
