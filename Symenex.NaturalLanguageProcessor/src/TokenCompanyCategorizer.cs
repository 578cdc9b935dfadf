/*
 * Finds company names in a tokenized text, marks each found span with NameStart, NameEnd,
 * CompanyName and a Technique category, and reports the marked spans. Categorize first matches the
 * text against the corporation dictionary tree, using TreeSequenceMatched and
 * TreeSequenceHelpMatchChild as callbacks. It then scans backward from words in the incorporated
 * dictionary to find where a name begins, and after each name it looks for a "doing business as",
 * "known as" or parenthetical alias. Each marked name may add its core words to the _multiPass
 * tree, and Categorize keeps re-searching the text with that tree while a pass adds anything, so
 * later bare mentions of a name found earlier are also marked. GetResults reads the categories
 * Categorize leaves on the tokens, builds TokenResult objects from them, and attaches typo
 * suggestions for names that closely resemble another marked name.
 */
using Symenex.Common;
using System;
using System.Collections.Generic;
using System.IO;

namespace Symenex.NaturalLanguageProcessor
{
    /// <summary>
    /// The dictionaries are taken from MicroDictionaries.Shared when the instance is created.
    /// _multiPass is the only instance field that changes after construction, and Categorize
    /// replaces it on every call.
    /// </summary>
    public class TokenCompanyCategorizer
    {
        /// <summary>
        /// Root of the tree of names collected during the current pass. Mark and
        /// MarkTreeSequenceMatched add to it through AddToAdditionalPass while it is non-null, and
        /// Categorize swaps in a fresh empty node before it searches the text with the filled one.
        /// </summary>
        private DictionaryCompanyTreeNode _multiPass;

        /// <summary>
        /// Maps incorporation words to IncorporatedFlag values. The code tests the
        /// MayBePrecededByComma and StrongIfPrecededByAmpersand bits and compares values against
        /// None; the static IsItPossibleThatThisIsTheEndOfACompanyName overload reads
        /// MicroDictionaries.Shared.Incorporated instead of this map.
        /// </summary>
        private readonly Dictionary<string, IncorporatedFlag> _incorporated = MicroDictionaries.Shared.IncorporatedWithAdditionalUppercaseVariations;
        /// <summary>
        /// Words that may not stand directly before an ending. The backward scans stop on them,
        /// both for the first word before the ending and for the first word after a comma, and so
        /// does the backward extension in TreeSequenceMatched.
        /// </summary>
        private readonly HashSet<string> _incorporatedEndingNotImmediatelyPrecededBy = MicroDictionaries.Shared.IncorporatedEndingNotImmediatelyPrecededBy;
        /// <summary>
        /// Stop-word set handed to IsCompanyStopWord wherever a name is grown backward; a stop word
        /// ends the scan.
        /// </summary>
        private readonly HashSet<string> _incorporatedCompanyNameDoesNotContain = MicroDictionaries.Shared.IncorporatedCompanyNameDoesNotContain;
        /// <summary>
        /// Equivalent texts for dictionary words, tried by TreeSequenceHelpMatchChild when a
        /// token's text has no direct child in the tree.
        /// </summary>
        private readonly Dictionary<string, string> _companyWordEquivalents = MicroDictionaries.Shared.CorporationWordEquivalents;
        private readonly HashSet<string> _worldLocations = MicroDictionaries.Shared.GetLocalizedHashSet(MicroDictionaries.LocalizedDictionaryType.WorldLocations, null, true);
        /// <summary>
        /// Read only by ContainsUnusualWord, where a last name counts as evidence that a
        /// capitalized run is a proper name.
        /// </summary>
        private readonly HashSet<string> _lastNamesDictionary = MicroDictionaries.Shared.LastNamesInclusive;
        private readonly HashSet<string> _prepositionsDictionary = MicroDictionaries.Shared.GetLocalizedHashSet(MicroDictionaries.LocalizedDictionaryType.Prepositions, null, true);
        /// <summary>
        /// Root of the main corporation tree. MarkTreeSequenceMatched compares the search root with
        /// it, so matches from this tree skip the lowercase-ratio test that multipass matches must
        /// pass.
        /// </summary>
        private readonly DictionaryCompanyTreeNode _companyTreeNode = MicroDictionaries.Shared.Corporations;
        /// <summary>
        /// Lowercase words that may stay inside a name when a period comes directly before them, as
        /// checked in ScanBackFromCompanyEnding.
        /// </summary>
        private readonly HashSet<string> _acceptableLowercaseNameWordsPrecededByPeriods = MicroDictionaries.Shared.WebDomains;

        /// <summary>
        /// Case-insensitive map of words that can open an alias. The value picks the rule in
        /// CheckForDoingBusinessAs: 1 means the word alone introduces the alias, 2 needs "business
        /// as" next, 3 needs "known as" next, 4 needs "as" next, and -1 marks "hereafter", which is
        /// handled before the switch.
        /// </summary>
        private readonly Dictionary<string, int> _dbaStartsWith = new Dictionary<string, int>(StringComparer.OrdinalIgnoreCase)
            {
                {"hereafter", -1},
                {"dba", 1},
                {"d.b.a", 1},
                {"d.b.a.", 1},
                {"d/b/a", 1},
                {"d/b/a/", 1},
                {"d\\b\\a", 1},
                {"d\\b\\a\\", 1},
                {"fka", 1},
                {"f.k.a", 1},
                {"f.k.a.", 1},
                {"f/k/a", 1},
                {"f/k/a/", 1},
                {"f\\k\\a", 1},
                {"f\\k\\a\\", 1},
                {"doing", 2},
                {"also", 3},
                {"commonly", 3},
                {"formerly", 3},
                {"otherwise", 3},
                {"known", 4}
            };

        /// <summary>
        /// Dictionary node texts that a token sequence may leave out when a tree entry is case
        /// sensitive but does not require punctuation.
        /// </summary>
        private readonly HashSet<string> _companyPunctuation = new HashSet<string> { ".", ",", "-" };
        /// <summary>
        /// Country designators. They may follow a name as an extension, directly or after "of", and
        /// before an ending they let CategorizeByEnding step back over "of" to the capitalized word
        /// in front.
        /// </summary>
        private readonly HashSet<string> _countryDesignator = MicroDictionaries.Shared.CorporationLocations;

        /// <summary>
        /// Texts that, when they come right after a ")" during the backward scan, make the name
        /// start after the parenthesis instead of taking in what is inside it.
        /// </summary>
        private readonly HashSet<string> _keepNameAfterParenthesisIfFollowedBy = new HashSet<string>(StringComparer.OrdinalIgnoreCase) { "and", ",", ":", ";", "-", "." };
        /// <summary>
        /// Counts Word tokens in a name found by its ending, the ending included; an eleventh word
        /// makes ScanBackFromCompanyEnding give up and return null.
        /// </summary>
        private const int CompanyNameByEndingWordLimit = 10;

        /// <summary>
        /// Joining words allowed inside a name. They never become the first word of a name, and in
        /// aggressive mode one just before an ending is enough to accept the ending.
        /// </summary>
        public static readonly HashSet<string> Connectors = new HashSet<string>(StringComparer.OrdinalIgnoreCase) { "&", "and", "du", "of", "de" };

        /// <summary>
        /// Words after which "of", "for" or "at" is part of a name rather than a stop word, so that
        /// a run such as "University of ..." keeps going. The comparison ignores case, and repeated
        /// entries collapse into one set member.
        /// </summary>
        private static readonly HashSet<string> MayPrecedeOf = new HashSet<string>(StringComparer.OrdinalIgnoreCase)
            {
                "Bank",
                "Bancorp",
                "Court",
                "States",
                "Airports",
                "Center",
                "Academy",
                "Association",
                "College",
                "Institute",
                "Society",
                "Corps",
                "University",
                "Department",
                "Deptartment",
                "Dept",
                "Dept.",
                "District",
                "School",
                "Hospital",
                "Office",
                "Board",
                "Centers",
                "Centre",
                "Center",
                "Ctrs",
                "City",
                "Clinic",
                "Office",
                "Offices",
                "Appeals",
                "House",
                "Institutes",
                "Financial",
                "Church",
                "Foundation",
                "Fndtn",
                "Bar",
                "State",
                "System",
                "Christ",
                "Housing",
                "Authority",
                "Ministry",
                "Seminary",
                "Lady",
                "Office",
                "Journal",
                "Council",
                "Clerk",
                "Institution",
                "Mutual",
                "Lloyd's",
                "Lloyds'",
                "Lloyds",
                "Library",
                "Knights"
            };

        /// <summary>
        /// Words ending in "ly" that IsCompanyStopWord does not treat as adverb stop words even
        /// when the spelling dictionary holds them.
        /// </summary>
        public static readonly HashSet<string> PermittedLy = new HashSet<string>(StringComparer.OrdinalIgnoreCase) { "Family", "Supply", "Muffly", "Beverly", "Gully", "Nunnally", "Blakely", "Kelly", "Reilly", "Speechly", "Sealy", "Sebaly", "Scully", "Sally", "Stakely", "Connolly", "Donnelly", "Kimberly", "Holly", "Lilly", "Daily", "Ally", "Poly", "Early", "Billy" };

        /// <summary>
        /// Spellings of "International". As an ending they are rejected before "Airport" or after a
        /// preposition, and as a first word they are exempt from the rule that rejects names
        /// starting with an incorporation word.
        /// </summary>
        private static readonly HashSet<string> International = new HashSet<string>(StringComparer.OrdinalIgnoreCase) { "International", "Intl", "Intl.", "Int", "Int." };

        /// <summary>
        /// Categories that block the aggressive scan when the ending, the token after it, or any
        /// word in the run already has one of them.
        /// </summary>
        private static readonly HashSet<string> DisallowedAggressiveCategories = new HashSet<string> { "CompanyName", "NameEnd", "NameStart", "Uppercase", "MixedCase" };

        /// <summary>
        /// Returns true when the token should end a name during a backward scan. Missing arguments
        /// also give true, so a scan stops rather than continues. A word in stopWords is normally a
        /// stop, but "of", "for" and "at" are let through after a non-lowercase MayPrecedeOf word,
        /// and "at" is let through before a non-lowercase "Law". A word outside stopWords is a stop
        /// only when it ends in "ly", is not in PermittedLy and appears in the spelling dictionary.
        /// </summary>
        public static bool IsCompanyStopWord(TokenLinkedList tokens, ISequentialToken token, HashSet<string> stopWords)
        {
            if (tokens != null && token != null && stopWords != null)
            {
                var text = token.Text;

                if (stopWords.Contains(text))
                {
                    if (text.Equals("of", StringComparison.OrdinalIgnoreCase)
                        || text.Equals("for", StringComparison.OrdinalIgnoreCase)
                        || text.Equals("at", StringComparison.OrdinalIgnoreCase))
                    {

                        // For "University of Utah" the token before "of" is "University", which is
                        // in MayPrecedeOf, so "of" is not a stop and the scan keeps going.
                        var previousToken = tokens.PreviousRestrictive(token);
                        if (previousToken != null && MayPrecedeOf.Contains(previousToken.Text) && !previousToken.HasCategory("Lowercase"))
                        {
                            return false;
                        }

                        if (text.Equals("at", StringComparison.OrdinalIgnoreCase))
                        {
                            var nextToken = tokens.NextRestrictive(token);
                            // Covers phrases such as "Attorneys at Law", where "at" sits inside a
                            // firm name.
                            if (nextToken != null && nextToken.Text.Equals("Law", StringComparison.OrdinalIgnoreCase) && !nextToken.HasCategory("Lowercase"))
                            {
                                return false;
                            }
                        }
                    }

                    return true;
                }

                // A spelled word ending in "ly", such as "quickly", reads as an adverb and closes
                // the name, while a surname like "Kelly" is kept by PermittedLy.
                if (text.EndsWith("ly", StringComparison.OrdinalIgnoreCase)
                    && !PermittedLy.Contains(text)
                    && MicroDictionaries.Shared.SpellingValid.ContainsKey(text))
                {
                    return true;
                }

                return false;
            }

            return true;
        }

        /// <summary>
        /// The order of steps matters. The dictionary search runs first, then the ending scan, so
        /// endings already claimed by dictionary matches are skipped. The multipass loop runs last
        /// because it needs the names that both earlier steps put into _multiPass.
        /// </summary>
        public void Categorize(TokenLinkedList tokens, bool aggressive = false)
        {
            // A fresh tree on every call means names from an earlier call on this instance never
            // feed this text.
            _multiPass = new DictionaryCompanyTreeNode(null, null, StringComparer.OrdinalIgnoreCase)
            {
                Text = "Multipass"
            };

            var finder = new DictionaryStringTreeNodeFind(
                tokens,
                _companyTreeNode,
                TreeSequenceMatched,
                TreeSequenceHelpMatchChild,
                true,
                true,
                true);

            finder.FindAll();
            CategorizeByEnding(tokens, aggressive);
            // The first collected tree is named "Multipass", so later trees are "Multipass2",
            // "Multipass3" and so on. Names found with the tree called "Multipass" get the
            // technique "TechniqueMultipass", since MarkTreeSequenceMatched derives the technique
            // from the root's text.
            var i = 2;
            // Each round searches with the tree filled by the previous round, while matches found
            // now fill the new tree. The loop stops as soon as a round adds no child.
            while (_multiPass != null && _multiPass.HasChildren)
            {
                var currentMultipass = _multiPass;
                _multiPass = new DictionaryCompanyTreeNode(null, null, StringComparer.OrdinalIgnoreCase)
                {
                    Text = string.Format("Multipass{0}", i)
                };
                i++;

                var finder2 = new DictionaryStringTreeNodeFind(
                    tokens,
                    currentMultipass,
                    TreeSequenceMatched,
                    TreeSequenceHelpMatchChild,
                    true,
                    true,
                    false);

                finder2.FindAll();
            }
        }

        /// <summary>
        /// Returns an empty list for a null token list. Each result covers one run that starts at a
        /// CompanyName token with NameStart and ends at the first later NameEnd token, with
        /// CompanyName on every token in between.
        /// </summary>
        public List<TokenResult> GetResults(TokenLinkedList tokens)
        {
            var results = new List<TokenResult>();
            if (tokens != null)
            {
                var similarPhrases = new SimilarPhrases(StringComparer.OrdinalIgnoreCase);

                var fastCompanyLookup = new Dictionary<IToken, TokenResult>();

                // After a run is taken, token points at its NameEnd token, so the loop resumes
                // right after the name.
                for (var token = tokens.First; token != null; token = tokens.Next(token))
                {
                    if (token.HasCategory("CompanyName") && token.HasCategory("NameStart"))
                    {
                        var startToken = token;
                        // A token that carries both NameStart and NameEnd ends this loop at once
                        // and becomes a one-token name.
                        while (token != null && token.HasCategory("CompanyName") && !token.HasCategory("NameEnd"))
                        {
                            token = tokens.Next(token);
                        }

                        // A run that loses CompanyName or reaches the end of the list before a
                        // NameEnd is dropped.
                        if (token != null && token.HasCategory("CompanyName") && token.HasCategory("NameEnd"))
                        {
                            var phrase = TokenLinkedList.ToITokenList(startToken, token);
                            similarPhrases.Add(phrase, true);

                            var result = new TokenResult(phrase, "CompanyName");
                            result.PopulateTechniqueFromPhrases();
                            results.Add(result);
                            // Keyed by the first token, because FindTypos looks results up by the
                            // first token of each similar phrase.
                            fastCompanyLookup[startToken] = result;
                        }
                        else
                        {
                            // Resetting to the start lets the outer loop step one token further
                            // instead of skipping the tokens of the broken run.
                            token = startToken;
                        }
                    }
                }

                // Any exception thrown during the typo search is discarded, so the results already
                // built are still returned, only without the suggestions that failed.
                try
                {
                    FindTypos(tokens, similarPhrases, fastCompanyLookup);
                }
                catch (Exception)
                {
                }
            }

            return results;
        }

        /// <summary>
        /// For each group of similar phrases, a phrase that starts a known result gets the texts of
        /// its similar phrases as Replacements, converted to the phrase's own letter cases. The
        /// result then gets a "Company Typo" title and a Warning severity, raised to Error when a
        /// single suggestion differs in a major way. The message is also stored in the Tag of a
        /// token of the phrase.
        /// </summary>
        private static void FindTypos(TokenLinkedList tokens, SimilarPhrases similarPhrases, Dictionary<IToken, TokenResult> fastCompanyLookup)
        {
            foreach (var collection in similarPhrases.Find())
            {
                if (collection != null && collection.Phrases != null)
                {
                    foreach (var phrases in collection.Phrases)
                    {
                        if (phrases != null && phrases.Count > 0)
                        {
                            TokenResult result;
                            if (fastCompanyLookup.TryGetValue(phrases[0], out result))
                            {
                                if (result != null)
                                {
                                    if (collection.Similar != null && collection.Similar.Count > 0)
                                    {
                                        // The source's case pattern, combined text and apostrophe
                                        // count are computed once and reused for every candidate
                                        // replacement.
                                        var cases = NaturalWordHelper.GetCases(phrases);
                                        var source = TokenHelper.GetCombinedText(phrases);
                                        var sourceCountPossibleApostrophes = NaturalWordHelper.CountPossibleApostrophes(source);
                                        List<IToken> sampleTokens = null;
                                        foreach (var similarPhrase in collection.Similar)
                                        {
                                            if (similarPhrase != null && similarPhrase.Phrases != null && similarPhrase.Phrases.Count > 0)
                                            {
                                                if (result.Replacements == null)
                                                {
                                                    result.Replacements = new List<string>();
                                                }

                                                // The sample is the first similar phrase with
                                                // content, taken whether or not its text passes the
                                                // filters below. It is used only to locate the first
                                                // differing token.
                                                if (sampleTokens == null)
                                                {
                                                    sampleTokens = similarPhrase.Phrases[0];
                                                }

                                                // Rewrites the similar phrase's text in the source's
                                                // cases, so a suggestion does not differ from the
                                                // source only in capitalization.
                                                var replacement = TokenHelper.GetCombinedText(similarPhrase.Phrases[0], convertToCases: cases);
                                                // A group with exactly one phrase is skipped when
                                                // that phrase sits right next to the source or when
                                                // the two texts seem to differ only in a Roman
                                                // numeral. A group with several phrases is always
                                                // considered.
                                                if (similarPhrase.Phrases.Count != 1 || (!tokens.FirstOrLastAdjacent(phrases, similarPhrase.Phrases[0])
                                                    && !NaturalWordHelper.LikelyADifferenceInRomanNumerals(source, replacement, true, true)))
                                                {
                                                    var replacementCountPossibleApostrophes = NaturalWordHelper.CountPossibleApostrophes(replacement);
                                                    // A difference of exactly one possible apostrophe,
                                                    // such as "Smiths" against "Smith's", does not
                                                    // produce a suggestion.
                                                    if (Math.Abs(sourceCountPossibleApostrophes - replacementCountPossibleApostrophes) != 1)
                                                    {
                                                        result.Replacements.Add(replacement);
                                                    }
                                                }
                                            }
                                        }

                                        if (result.Replacements != null && result.Replacements.Count > 0)
                                        {
                                            result.MessageTitle = "Company Typo";
                                            result.Severity = TokenResultSeverity.Warning;
                                            
                                            if (result.Replacements.Count == 1)
                                            {
                                                bool isMajor;
                                                // The text in parentheses comes from TextDiffersHow,
                                                // which also reports through isMajor whether the
                                                // difference is large enough to raise the severity.
                                                result.Message = string.Format("Do you mean “{0}”? ({1})", result.Replacements[0], NaturalWordHelper.TextDiffersHow(source, result.Replacements[0], false, out isMajor));
                                                if (isMajor)
                                                {
                                                    result.Severity = TokenResultSeverity.Error;
                                                }

                                                // The Tag goes on the first token whose text differs
                                                // from the sample phrase at the same position. For
                                                // "Acme Widgest" against a sample "Acme Widgets",
                                                // that is the second token. If no position differs,
                                                // the first token is used.
                                                IToken firstToken = phrases[0];
                                                if (sampleTokens != null)
                                                {
                                                    for (var i = 0; i < phrases.Count; i++)
                                                    {
                                                        if (i < sampleTokens.Count)
                                                        {
                                                            if (phrases[i].Text != sampleTokens[i].Text)
                                                            {
                                                                firstToken = phrases[i];
                                                                break;
                                                            }
                                                        }
                                                    }
                                                }
                                                
                                                if (firstToken != null)
                                                {
                                                    firstToken.Tag = result.Message;
                                                }
                                            }
                                            else
                                            {
                                                // With several replacements the message lists each
                                                // one in double quotes, separated by commas, with
                                                // "or" before the last, for example three
                                                // replacements give "Do you mean: "A", "B", or "C"".
                                                result.Message = "Do you mean: ";
                                                for (var i = 0; i < result.Replacements.Count; i++)
                                                {
                                                    if (i != 0)
                                                    {
                                                        result.Message = result.Message.Append(", ", " ");
                                                        if (i == result.Replacements.Count - 1)
                                                        {
                                                            result.Message = result.Message.Append("or ", " ");
                                                        }
                                                    }
                                                    result.Message = result.Message.Append(string.Format("\"{0}\"", result.Replacements[i]), " ");
                                                }

                                                phrases[0].Tag = result.Message;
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

        /// <summary>
        /// Called by the tree finder when a token's text has no direct child under the node. It
        /// returns the child to follow, or null, and may move currentToken forward. A comma is
        /// skipped when the word after it, read as is or with its periods removed, ends a
        /// dictionary entry and may follow a comma, so "Acme, Inc." can match an entry without the
        /// comma. Otherwise the text's equivalent word from _companyWordEquivalents is tried.
        /// </summary>
        public DictionaryStringTreeNode TreeSequenceHelpMatchChild(TokenLinkedList tokens, ref ISequentialToken currentToken, DictionaryStringTreeNode node, string text)
        {
            DictionaryStringTreeNode child = null;
            if (tokens != null && currentToken != null && node != null)
            {
                const string commaString = ",";

                if (text == commaString)
                {
                    var nextToken = tokens.Next(currentToken, true);
                    if (nextToken != null)
                    {
                        var nextTokenText = nextToken.Text;
                        child = node.GetChild(nextTokenText);
                        if (child == null)
                        {
                            // The dotted form is tried second, so "Inc." can find a child stored
                            // as "Inc". The period-free text is then the one checked for the comma
                            // flag.
                            nextTokenText = nextTokenText.RemoveCharacter('.');
                            child = node.GetChild(nextTokenText);
                        }

                        // Moving currentToken past the comma tells the finder that two tokens were
                        // consumed.
                        if (child != null && child.IsValidAsLeaf && IncorporatedMayBePrecededByComma(nextTokenText))
                        {
                            currentToken = nextToken;
                            return child;
                        }
                        
                        // Clearing the child makes the equivalent-word lookup below start from
                        // nothing when the comma shortcut fails.
                        child = null;
                    }
                }

                string replacement;
                if (_companyWordEquivalents.TryGetValue(text, out replacement))
                {
                    child = node.GetChild(replacement);
                }
            }

            return child;
        }

        /// <summary>
        /// Called when the finder has matched startToken..endToken to endingNode. It grows the span
        /// to include a following incorporation word and capitalized words before it, drops a
        /// sentence-ending period, then marks the span and any alias after it. Returns the last
        /// token consumed, or null when the match is refused.
        /// </summary>
        private ISequentialToken TreeSequenceMatched(TokenLinkedList tokens, ISequentialToken startToken, ISequentialToken endToken, DictionaryStringTreeNode root, DictionaryStringTreeNode endingNode)
        {
            if (tokens != null && startToken != null && endToken != null)
            {
                // An ending such as "Widgets" followed on the same line by "Inc" absorbs it, and
                // so does ", Inc". After a comma the word's flags must be above None.
                if (!_incorporated.ContainsKey(endToken.Text))
                {
                    var nextToken = tokens.Next(endToken);
                    if (nextToken != null && !nextToken.IsClaimed && nextToken.LineNumber == endToken.LineNumber)
                    {
                        var isComma = nextToken.Text == ",";
                        if (isComma)
                        {
                            nextToken = tokens.Next(nextToken);
                        }

                        IncorporatedFlag incorporatedFlag;
                        if (nextToken != null && !nextToken.IsClaimed && nextToken.LineNumber == endToken.LineNumber && _incorporated.TryGetValue(nextToken.Text, out incorporatedFlag))
                        {
                            if (!isComma || incorporatedFlag > IncorporatedFlag.None)
                            {
                                endToken = nextToken;
                            }
                        }
                    }
                }

                // A period at the end of the span is dropped when it ends the sentence, so the
                // period does not become part of the name.
                endToken = DoNotIncludeEndOfSentencePeriod(tokens, startToken, endToken);

                var caseSensitive = false;
                var punctuationRequired = false;
                var companyNode = endingNode as DictionaryCompanyTreeNode;
                if (companyNode != null)
                {
                    caseSensitive = companyNode.CaseSensitive;
                    punctuationRequired = companyNode.PunctuationRequired;
                }

                // A single-token match whose text differs from the node's text, with neither being
                // possessive, came in through a variant or an equivalent word. Such a match is
                // refused outright if capitalized words stand before it, rather than being
                // extended.
                var disallowDot = false;
                if (startToken == endToken && endingNode != null && !string.Equals(endToken.Text, endingNode.Text, StringComparison.OrdinalIgnoreCase)
                    && NaturalWordHelper.GetFormOfPossessive(endToken.Text) == FormOfPossessive.None && NaturalWordHelper.GetFormOfPossessive(endingNode.Text) == FormOfPossessive.None)
                {
                    disallowDot = true;
                }

                var reallyIncludesExtendedStart = false;
                if (startToken.HasCategory("Capitalized", "MixedCase"))
                {
                    // Walks back over unclaimed capitalized or mixed-case tokens in the same
                    // sentence. The walk stops at a stop word or at a word that may not stand
                    // directly before an ending.
                    var earlierToken = startToken;
                    do
                    {
                        earlierToken = tokens.PreviousRestrictive(earlierToken);
                        if (earlierToken != null)
                        {
                            if (earlierToken.IsClaimed
                                || earlierToken.SentenceNumber != startToken.SentenceNumber
                                || !earlierToken.HasCategory("Capitalized", "MixedCase")
                                || IsCompanyStopWord(tokens, earlierToken, _incorporatedCompanyNameDoesNotContain)
                                || _incorporatedEndingNotImmediatelyPrecededBy.Contains(earlierToken.Text))
                            {
                                break;
                            }

                            if (disallowDot)
                            {
                                return null;
                            }
                            startToken = earlierToken;
                            reallyIncludesExtendedStart = true;
                        }

                    } while (earlierToken != null);
                }

                // When marking fails, endToken becomes null, which is returned to the finder as a
                // refused match.
                if (!MarkTreeSequenceMatched(tokens, startToken, endToken, caseSensitive, punctuationRequired, root, endingNode))
                {
                    endToken = null;
                }
                else
                {
                    if (reallyIncludesExtendedStart)
                    {
                        // Only the new first token gets CompanyNameExtended, recording that the
                        // span reaches further back than the dictionary entry.
                        startToken.AddCategories("CompanyNameExtended");
                    }

                    // The alias check starts at the token after the name and gets the name's
                    // tokens, so quoted aliases can be tested against the words of the name.
                    var followOnToken = MatchDoingBusinessAs(tokens, tokens.Next(endToken), TokenLinkedList.ToITokenList(startToken, endToken));
                    if (followOnToken != null)
                    {
                        endToken = followOnToken;
                    }
                }
            }

            return endToken;
        }

        /// <summary>
        /// True only when the word is in _incorporated and its flags include MayBePrecededByComma.
        /// A word absent from the map gives false.
        /// </summary>
        public bool IncorporatedMayBePrecededByComma(string text)
        {
            IncorporatedFlag flag;
            if (_incorporated.TryGetValue(text, out flag) && (flag & IncorporatedFlag.MayBePrecededByComma) != 0)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Convenience form that looks the text up in the shared Incorporated dictionary and
        /// discards the aggressive indicator. Unknown words give false.
        /// </summary>
        public static bool IsItPossibleThatThisIsTheEndOfACompanyName(TokenLinkedList tokens, ISequentialToken currentToken, string text, bool beAggressive)
        {
            IncorporatedFlag flag;
            bool wasAggressive;
            return MicroDictionaries.Shared.Incorporated.TryGetValue(text, out flag) && IsItPossibleThatThisIsTheEndOfACompanyName(tokens, currentToken, flag, beAggressive, out wasAggressive);
        }

        /// <summary>
        /// Decides from the token before the ending whether an incorporation word really closes a
        /// name. In normal mode only endings with MayBePrecededByComma pass, or endings after an
        /// "&amp;" when they have StrongIfPrecededByAmpersand. Aggressive mode also accepts a
        /// location in parentheses, a connector, or a capitalized or uppercase word before the
        /// ending, and sets wasAggressive. Missing tokens, or no token before the ending, give
        /// false.
        /// </summary>
        public static bool IsItPossibleThatThisIsTheEndOfACompanyName(TokenLinkedList tokens, ISequentialToken currentToken,
            IncorporatedFlag flags, bool beAggressive, out bool wasAggressive)
        {
            wasAggressive = false;
            if (tokens != null && currentToken != null)
            {
                // "Limited" directly followed by a capitalized, mixed-case or uppercase word is
                // read as part of a longer name, not as its ending.
                if (currentToken.Text.Equals("limited", StringComparison.OrdinalIgnoreCase))
                {
                    var nextRestrictive = tokens.NextRestrictive(currentToken);
                    if (nextRestrictive != null && nextRestrictive.HasCategory("Capitalized", "MixedCase", "Uppercase"))
                    {
                        return false;
                    }
                }

                var mayBePrecededByComma = (flags & IncorporatedFlag.MayBePrecededByComma) != 0;
                var previousNonGrouping = tokens.Previous(currentToken, true);
                ISequentialToken parentheticalCountryReference = null;
                if (previousNonGrouping != null)
                {
                    // Only one-character texts are tested here; a longer word before the ending
                    // goes straight to the flag checks below.
                    if (previousNonGrouping.Text.Length == 1)
                    {
                        if (previousNonGrouping.Text == ",")
                        {
                            if ((flags & IncorporatedFlag.MayBePrecededByComma) != 0)
                            {
                                previousNonGrouping = tokens.Previous(currentToken, true);
                            }
                            else
                            {
                                // A comma before the ending is accepted only for words flagged
                                // MayBePrecededByComma; all other endings after a comma are
                                // refused.
                                return false; // don't want...LLP, but want ...LLP.
                            }
                        }
                        else if (previousNonGrouping.Text == "&")
                        {
                            // "&" followed by an ending is accepted only when the ending has
                            // StrongIfPrecededByAmpersand, and it then counts as acceptance in
                            // normal mode too.
                            if ((flags & IncorporatedFlag.StrongIfPrecededByAmpersand) != 0)
                            {
                                previousNonGrouping = tokens.Previous(currentToken, true);
                                if ((flags & IncorporatedFlag.StrongIfPrecededByAmpersand) != 0)
                                {
                                    mayBePrecededByComma = true;
                                }
                            }
                            else
                            {
                                return false;
                            }
                        }
                        else if (previousNonGrouping.Text == ")")
                        {
                            // A ")" before the ending is accepted only when the parentheses
                            // enclose a known location. The found "(" is kept to allow an
                            // aggressive match.
                            parentheticalCountryReference = IncludeLocationInParentheses(tokens, previousNonGrouping);
                            if (parentheticalCountryReference == null)
                            {
                                return false;
                            }
                        }
                        else if (previousNonGrouping.Text.IsPunctuation())
                        {
                            // Any other single punctuation mark before the ending refuses it.
                            return false;
                        }
                    }

                    if (previousNonGrouping != null)
                    {
                        if (mayBePrecededByComma)
                        {
                            return true;
                        }

                        if (beAggressive)
                        {
                            if (parentheticalCountryReference != null || Connectors.Contains(previousNonGrouping.Text) || previousNonGrouping.HasCategory("Capitalized", "Uppercase"))
                            {
                                wasAggressive = true;
                                return true;
                            }

                            return false;
                        }
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// Visits every unclaimed token once. For an incorporation word that passes the ending
        /// test, it scans backward for the start of the name, marks the name with its extended
        /// ending, and jumps the loop past the name and any alias. A token that is not such an
        /// ending but opens an alias is checked for a standalone alias.
        /// </summary>
        private void CategorizeByEnding(TokenLinkedList tokens, bool aggressive = false)
        {
            for (var currentToken = tokens.First; currentToken != null; currentToken = tokens.Next(currentToken))
            {
                if (!currentToken.IsClaimed)
                {
                    IncorporatedFlag flags;
                    bool aggressiveThisround;
                    if (_incorporated.TryGetValue(currentToken.Text, out flags) && IsItPossibleThatThisIsTheEndOfACompanyName(tokens, currentToken, flags, aggressive, out aggressiveThisround))
                    {
                        // The scan starts at the token before the ending; a null start means no
                        // name is attempted for this ending.
                        var startToken = tokens.PreviousRestrictive(currentToken);
                        if (!currentToken.HasWhiteSpaceAfter)
                        {
                            // add special case for "Co" followed by delimiters like Co -THE Amendment" and Co."THE" (but not Co. -THE STock")
                            // This special case fails when there is white space between the tokens. 
                            // Normally, creation of new tokens will take care of that because periods also act as
                            // token separators.
                            var nextToken = tokens.NextRestrictive(currentToken);
                            // "Co" glued to a following "-" on the same line is treated as not
                            // ending a name.
                            if (nextToken != null && !nextToken.LineBreakBefore && currentToken.Text == "Co" && nextToken.Text == "-")
                            {
                                startToken = null;
                            }
                        }

                        ISequentialToken firstProperBeginning = null;
                        if (startToken != null)
                        {
                            // For an ending such as "Bank of Canada Ltd", the word before "Ltd" is
                            // a location preceded by "of", so the start moves back to "Bank" when
                            // it is capitalized and in the same sentence.
                            if (_worldLocations.Contains(startToken.Text) || _countryDesignator.Contains(startToken.Text))
                            {
                                var previousRestrictive = tokens.PreviousRestrictive(startToken);
                                if (previousRestrictive != null
                                    && previousRestrictive.Text.Equals("of", StringComparison.OrdinalIgnoreCase))
                                {
                                    previousRestrictive = tokens.PreviousRestrictive(previousRestrictive);
                                    if (previousRestrictive != null && previousRestrictive.SentenceNumber == startToken.SentenceNumber && previousRestrictive.HasCategory("Uppercase", "Capitalized", "MixedCase"))
                                    {
                                        startToken = previousRestrictive;
                                    }
                                }
                            }

                            // The aggressive scan is chosen only when the ending was accepted
                            // through the aggressive rules. Otherwise the bounded scan with the
                            // ending's flags is used.
                            if (aggressiveThisround)
                            {
                                firstProperBeginning = ScanBackFromAggressiveCompanyEnding(tokens, startToken, currentToken);
                            }
                            else
                            {
                                firstProperBeginning = ScanBackFromCompanyEnding(tokens, startToken, currentToken, flags, CompanyNameByEndingWordLimit);
                            }
                        }

                        if (firstProperBeginning != null && !RejectCompanyNameFoundByEnding(tokens, firstProperBeginning, currentToken))
                        {
                            // The ending can grow past the incorporation word, for example over a
                            // Roman numeral or a country designator; see ExtendEndingByOne.
                            var extendedEndingToken = ExtendEndingIfPossible(tokens, currentToken);
                            var technique = "TechniqueByEnding";
                            if (aggressiveThisround)
                            {
                                technique += "Aggressive";
                            }
                            // Mark gets the plain ending for _multiPass and the extended ending
                            // for the categories, with single-word caution on because these names
                            // come from heuristics.
                            var phrase = Mark(tokens, firstProperBeginning, currentToken, extendedEndingToken, false, false, technique, true);
                            if (phrase != null)
                            {
                                // Moving currentToken to the last consumed token keeps the loop
                                // from rescanning tokens already inside the name or its alias.
                                currentToken = extendedEndingToken;
                                var followOnToken = MatchDoingBusinessAs(tokens, tokens.Next(currentToken), phrase);
                                if (followOnToken != null)
                                {
                                    currentToken = followOnToken;
                                }
                            }
                        }
                    }
                    else if (_dbaStartsWith.ContainsKey(currentToken.Text))
                    {
                        // With no name before it, the alias rules for "hereafter" and "known as"
                        // do not apply, and only a quote check is skipped.
                        MatchDoingBusinessAs(tokens, currentToken);
                    }
                }
            }
        }

        /// <summary>
        /// Returns true to refuse a span found by its ending, and also for missing arguments. A
        /// name is refused when an "International" ending comes before "Airport" or after a
        /// preposition, or when its first word is itself a comma-style incorporation word. It is
        /// also refused when "a" or "an" followed by a US state name appears between the token
        /// before the start and the ending.
        /// </summary>
        private bool RejectCompanyNameFoundByEnding(TokenLinkedList tokens, ISequentialToken startingToken, ISequentialToken endingToken)
        {
            if (tokens != null && startingToken != null && endingToken != null)
            {
                var followingToken = tokens.NextRestrictive(endingToken);
                if (followingToken != null)
                {
                    if (International.Contains(endingToken.Text))
                    {
                        if (followingToken.Text.Equals("Airport", StringComparison.OrdinalIgnoreCase))
                        {
                            // "The International Airport Authority" doesn't want to come up as "International Airport"
                            return true;
                        }

                        // "in International" style phrases, where a preposition comes just before
                        // the ending, are taken as ordinary text.
                        var previousToken = tokens.PreviousRestrictive(endingToken);
                        if (previousToken != null && _prepositionsDictionary.Contains(previousToken.Text))
                        {
                            return true;
                        }
                    }
                }

                IncorporatedFlag flag;
                if (_incorporated.TryGetValue(startingToken.Text, out flag)
                    && ((flag & IncorporatedFlag.MayBePrecededByComma) != 0)
                    && !International.Contains(startingToken.Text)
                    && startingToken.Text != "University")
                {
                    // "Real Estate LLP" - we don't want to pick this up as a name, it is a category of law firm.
                    // the exception is for capitalization of names commonly preceded by a comma ("Real Estate, LLC", etc.)
                    return true;
                }

                // The walk starts one token before the name, so a leading "a" or "an" outside the
                // span is checked too.
                var currentToken = tokens.PreviousRestrictive(startingToken) ?? startingToken;
                
                do
                {
                    if (string.Equals(currentToken.Text, "a", StringComparison.OrdinalIgnoreCase) || string.Equals(currentToken.Text, "an", StringComparison.OrdinalIgnoreCase))
                    {
                        var nextToken = tokens.NextRestrictive(currentToken);
                        if (nextToken != null)
                        {
                            HashSet<string> postStates;
                            // The state table is keyed by a state's first word. An empty string in
                            // the set means the first word alone names a state, and any other
                            // entry is a word that may follow it.
                            if (MicroDictionaries.Shared.UsAddressStatesStartsWith.TryGetValue(nextToken.Text, out postStates) && postStates != null)
                            {
                                // "a Georgia limited liability company"
                                if (postStates.Contains(string.Empty))
                                {
                                    return true;
                                }

                                nextToken = tokens.NextRestrictive(nextToken);
                                if (nextToken != null)
                                {
                                    // "an Iowa corporation"
                                    if (postStates.Contains(nextToken.Text))
                                    {
                                        return true;
                                    }
                                }
                            }
                        }
                    }

                    // The ending token itself is never examined, and the walk also stops at the
                    // end of the list.
                    currentToken = tokens.NextRestrictive(currentToken);
                } while (currentToken != null && currentToken != endingToken);

                return false;
            }

            return true;
        }

        /// <summary>
        /// This function doesn't back off until there is a lowercase word that is not a stop token.
        /// </summary>
        private ISequentialToken ScanBackFromAggressiveCompanyEnding(TokenLinkedList tokens, ISequentialToken currentToken, ISequentialToken endingToken)
        {
            // currentToken is the token just before the ending. Besides the null checks, the scan
            // is refused when that token may not precede an ending, or when the ending is
            // lowercase or already has a blocked category.
            if (tokens == null || endingToken == null || currentToken == null
                || _incorporatedEndingNotImmediatelyPrecededBy.Contains(currentToken.Text)
                || endingToken.HasCategory(DisallowedAggressiveCategories)
                || endingToken.HasCategory("Lowercase"))
            {
                return null;
            }

            // A capitalized word right after the ending suggests the ending is inside a longer
            // name, so the aggressive scan is refused.
            var nextToken = tokens.NextRestrictive(endingToken);
            if (nextToken != null)
            {
                if (nextToken.HasCategory(DisallowedAggressiveCategories)
                    || nextToken.HasCategory("Capitalized"))
                {
                    return null;
                }
            }

            ISequentialToken bestCandidate = null;
            // The walk stays on the ending's line, and bestCandidate always holds the earliest
            // capitalized token reached so far.
            while (currentToken != null && currentToken.LineNumber == endingToken.LineNumber && !currentToken.LineBreakBefore)
            {
                // A blocked category anywhere in the run drops the candidate entirely instead of
                // just ending the run.
                if (currentToken.HasCategory(DisallowedAggressiveCategories))
                {
                    bestCandidate = null;
                    break;
                }

                if (currentToken.IsClaimed || !currentToken.HasCategory("Capitalized") || IsCompanyStopWord(tokens, currentToken, _incorporatedCompanyNameDoesNotContain))
                {
                    break;
                }

                bestCandidate = currentToken;
                currentToken = tokens.PreviousRestrictive(currentToken);
            }

            // A run made only of ordinary dictionary words, such as "General Services", is
            // refused. At least one word must be unknown to the spelling dictionary, a last name
            // or a location.
            if (bestCandidate != null && !ContainsUnusualWord(tokens, bestCandidate, endingToken))
            {
                bestCandidate = null;
            }

            return bestCandidate;
        }

        /// <summary>
        /// Checks start through end inclusive by following Next. It returns true on the first word
        /// that is not spelled-valid, is a last name or is a world location, and false for missing
        /// arguments or when the list ends first.
        /// </summary>
        private bool ContainsUnusualWord(TokenLinkedList tokens, ISequentialToken start, ISequentialToken end)
        {
            if (tokens != null && start != null && end != null)
            {
                do
                {
                    string text = start.Text;
                    
                    if (!MicroDictionaries.Shared.SpellingValid.ContainsKey(text)
                        || _lastNamesDictionary.Contains(text)
                        || _worldLocations.Contains(text))
                    {
                        return true;
                    }

                    if (start == end)
                    {
                        break;
                    }

                    start = tokens.Next(start);
                } while (start != null);
            }
            return false;
        }

        /// <summary>
        /// Walks backward from currentToken, the token before the ending, on the ending's line, and
        /// returns the earliest token that can start the name, or null. Punctuation, stop words,
        /// lowercase words and a second ending in a list end the walk with the current candidate.
        /// Going past nameWordLimit words returns null.
        /// </summary>
        private ISequentialToken ScanBackFromCompanyEnding(TokenLinkedList tokens, ISequentialToken currentToken, ISequentialToken endingToken, IncorporatedFlag flags, int nameWordLimit = CompanyNameByEndingWordLimit)
        {
            if (endingToken == null)
            {
                return null;
            }

            ISequentialToken bestCandidate = null;
            // Starts at 1 because the ending counts as a word. With the default limit of 10, the
            // eleventh word found makes the scan fail.
            var wordsSinceEnding = 1;
            // True makes the next real word be checked against
            // _incorporatedEndingNotImmediatelyPrecededBy. It begins true for the word just before
            // the ending and is set again after each comma.
            var mayBePrecededByComma = true;
            var hitLineBreak = endingToken.LineBreakBefore;
            // Once a comma is passed with a candidate in hand, a claimed CompanyName token no
            // longer lets the walk continue through it.
            var exitAfterOne = false;
            string previousText = string.Empty;
            while (currentToken != null && currentToken.LineNumber == endingToken.LineNumber && !hitLineBreak)
            {
                // Claimed tokens stop the walk, except tokens already marked CompanyName, which
                // may be walked through until exitAfterOne is set.
                if (currentToken.IsClaimed && (!currentToken.HasCategory("CompanyName") || exitAfterOne))
                {
                    break;
                }

                switch (currentToken.Text)
                {
                    case "-":
                        // previousText is the text of the token after this one in the document. A
                        // hyphen between a candidate and a word, as in "Hewlett-Packard", is kept;
                        // a hyphen with punctuation after it, or with no candidate yet, ends the
                        // name.
                        if (bestCandidate != null && !previousText.IsPunctuation())
                        {
                            // its not a - "THE
                            break;
                        }
                        else
                        {
                            return bestCandidate;
                        }

                    case ",":
                        // Two punctuation marks in a row, such as ".," , mark a boundary.
                        if (previousText.IsPunctuation()) // "AI,"
                        {
                            return bestCandidate;
                        }

                        mayBePrecededByComma = true; // if there is enough whitespace in there it will recover on its own.
                        if (bestCandidate != null)
                        {
                            exitAfterOne = true;
                        }
                        break;

                    case "&":
                        // An ampersand directly before an ending flagged
                        // StrongIfPrecededByAmpersand is skipped. Anywhere else it goes through
                        // the word rules.
                        if (bestCandidate == null && (flags & IncorporatedFlag.StrongIfPrecededByAmpersand) != 0)
                        {
                            break;
                        }

                        goto default;
                        
                    case ".":
                        // A period is kept only when a candidate exists, the text after it is not
                        // punctuation, and it touches words on both sides, as in "Acme.com". All
                        // other periods end the name.
                        if (bestCandidate != null && !previousText.IsPunctuation() && !currentToken.HasWhiteSpaceBefore)
                        {
                            // not a . "THE
                            if (!currentToken.HasWhiteSpaceAfter)
                            {
                                break;
                            }

                            return bestCandidate;
                        }

                        return bestCandidate;

                    case ")":
                        // For "Acme (UK), Ltd" seen backward, a comma after ")" ends the name
                        // before the parenthesis. Otherwise the walk jumps to "(" when the
                        // parentheses hold a location, or stops if they do not.
                        if (_keepNameAfterParenthesisIfFollowedBy.Contains(previousText))
                        {
                            return bestCandidate;
                        }

                        currentToken = IncludeLocationInParentheses(tokens, currentToken);
                        if (currentToken != null)
                        {
                            break;
                        }
                        return bestCandidate;

                    default:
                        {
                            if (mayBePrecededByComma)
                            {
                                if (_incorporatedEndingNotImmediatelyPrecededBy.Contains(currentToken.Text))
                                {
                                    return bestCandidate;
                                }

                                mayBePrecededByComma = false;
                            }

                            if (IsCompanyStopWord(tokens, currentToken, _incorporatedCompanyNameDoesNotContain))
                            {
                                return bestCandidate;
                            }

                            // Only tokens with the Word category count toward the limit;
                            // punctuation and numbers do not.
                            if (currentToken.HasCategory("Word"))
                            {
                                wordsSinceEnding++;
                                if (wordsSinceEnding > nameWordLimit)
                                {
                                    return null;
                                }
                            }

                            if (!Connectors.Contains(currentToken.Text))
                            {
                                // A lowercase word ends the name unless it is joined to a
                                // following word by a hyphen or period, or it comes right after a
                                // period, is in the web-domain set and has the Lowercase category.
                                if (!IsPartOfAConnectedSequence(tokens, currentToken)
                                    && !currentToken.HasCategory("Capitalized", "MixedCase", "Uppercase")
                                    && (!tokens.IsImmediatelyPrecededBy(currentToken, ".")
                                        || !_acceptableLowercaseNameWordsPrecededByPeriods.Contains(currentToken.Text) || !currentToken.HasCategory("Lowercase")))
                                {
                                    // There was a lower case word in there. That is strong evidence that we have the border of a name.
                                    // There is one exception, if a word is preceded by a period and it is in the _acceptableLowercaseNameWordsPrecededByPeriods list
                                    // or is not "lowercase".
                                    return bestCandidate;
                                }

                                // Tests whether this word could itself end a company name, which
                                // happens when the walk reaches the previous name in a list.
                                var aggressiveIncorpCheck = IsItPossibleThatThisIsTheEndOfACompanyName(tokens, currentToken, currentToken.Text, true);
                                if (bestCandidate != null)
                                {
                                    // In "Alpha Inc, Beta Corp" the walk from "Corp" reaches "Inc"
                                    // with "," after it, so the name starting at "Beta" is
                                    // returned without taking in "Alpha Inc".
                                    if ((aggressiveIncorpCheck || currentToken.HasCategory("NameEnd"))
                                        && (previousText == "," || previousText == "or" || previousText == "nor" || previousText == "and/or" || tokens.IsFollowedBy(currentToken, "and", StringComparison.OrdinalIgnoreCase)))
                                    {
                                        return bestCandidate;
                                    }
                                    
                                    bestCandidate = currentToken;
                                }
                                else
                                {
                                    // A word that could itself be an ending never becomes the
                                    // first candidate, so no name begins with a bare incorporation
                                    // word.
                                    if (!aggressiveIncorpCheck)
                                    {
                                        bestCandidate = currentToken;
                                    }
                                }
                            }
                        }
                        break;
                }

                // A token that starts an already marked name bounds the scan; it may still have
                // become the candidate above.
                if (currentToken.HasCategory("NameStart"))
                {
                    break;
                }

                hitLineBreak = currentToken.LineBreakBefore;
                previousText = currentToken.Text;
                currentToken = tokens.PreviousRestrictive(currentToken);
            }

            return bestCandidate;
        }

        /// <summary>
        /// True when the token is glued to a following "-" or "." which is glued to a Word, mixed
        /// letters-and-digits or number token, as in "e-Business".
        /// </summary>
        private static bool IsPartOfAConnectedSequence(TokenLinkedList tokens, ISequentialToken currentToken)
        {
            if (tokens != null && currentToken != null && !currentToken.HasWhiteSpaceAfter)
            {
                var linkedToken = tokens.NextRestrictive(currentToken);

                if (linkedToken != null)
                {
                    if (linkedToken.Text == "-" || linkedToken.Text == ".")
                    {
                        if (!linkedToken.HasWhiteSpaceAfter)
                        {
                            linkedToken = tokens.NextRestrictive(linkedToken);
                            if (linkedToken != null && linkedToken.HasCategory("Word", "MixedLettersAndDigits", "MathNumber"))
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
        /// Returns endToken, or the token before it when endToken is a period with whitespace after
        /// that ends a sentence. That is the case when the next token is capitalized or uppercase,
        /// or when nothing follows and the start has a previous token on its own line. A one-token
        /// span is never trimmed.
        /// </summary>
        private static ISequentialToken DoNotIncludeEndOfSentencePeriod(TokenLinkedList tokens, ISequentialToken startToken, ISequentialToken endToken)
        {
            if (tokens != null && startToken != null && endToken != null && startToken != endToken && endToken.Text == "." && endToken.HasWhiteSpaceAfter)
            {
                var follower = tokens.Next(endToken, true);
                if (follower != null)
                {
                    if (follower.HasCategory("Capitalized", "Uppercase"))
                    {
                        endToken = tokens.PreviousRestrictive(endToken);
                    }
                }
                else
                {
                    var nextToken = tokens.PreviousRestrictive(startToken);
                    if (nextToken != null && nextToken.LineNumber == startToken.LineNumber)
                    {
                        endToken = tokens.PreviousRestrictive(endToken);
                    }
                }
            }
            return endToken;
        }

        /// <summary>
        /// Given either parenthesis, returns the other one when the enclosed text is a corporation
        /// location or a world location, and null otherwise. The world location set is fetched from
        /// MicroDictionaries on each call, since this method is static and cannot use the instance
        /// field.
        /// </summary>
        private static ISequentialToken IncludeLocationInParentheses(TokenLinkedList tokens, ISequentialToken token)
        {
            ISequentialToken startParenthesis;
            ISequentialToken endParenthesis;
            var parenflags = GetTextInParentheses(tokens, token, out startParenthesis, out endParenthesis);
            if (MicroDictionaries.Shared.CorporationLocations.Contains(parenflags) || MicroDictionaries.Shared.GetLocalizedHashSet(MicroDictionaries.LocalizedDictionaryType.WorldLocations, null, true).Contains(parenflags))
            {
                if (token.Text == ")")
                {
                    return startParenthesis;
                }
                return endParenthesis;
            }

            return null;
        }

        /// <summary>
        /// Returns the text strictly between a parenthesis and the nearest opposite parenthesis
        /// found by walking from it, and sets both parentheses through the out parameters. The text
        /// is empty when the token is not a parenthesis, when no partner is found, or when the
        /// parentheses are adjacent.
        /// </summary>
        private static string GetTextInParentheses(TokenLinkedList tokens, ISequentialToken token, out ISequentialToken startParenthesis, out ISequentialToken endParenthesis)
        {
            startParenthesis = null;
            endParenthesis = null;
            var parenText = string.Empty;
            if (tokens != null && token != null)
            {
                if (token.Text == ")")
                {
                    endParenthesis = token;
                    do
                    {
                        // Walking back from ")" takes the first "(" found, so nested parentheses
                        // pair with the innermost opening one.
                        startParenthesis = tokens.PreviousRestrictive(startParenthesis ?? token);
                        if (startParenthesis == null)
                        {
                            break;
                        }
                    }
                    while (startParenthesis.Text != "(");
                }
                else if (token.Text == "(")
                {
                    startParenthesis = token;
                    do
                    {
                        endParenthesis = tokens.NextRestrictive(endParenthesis ?? token);
                    }
                    while (endParenthesis != null && endParenthesis.Text != ")");
                }

                if (startParenthesis != null && endParenthesis != null)
                {
                    var start = tokens.NextRestrictive(startParenthesis);
                    if (start != null && start != endParenthesis)
                    {
                        var end = tokens.PreviousRestrictive(endParenthesis);
                        if (end != null)
                        {
                            parenText = tokens.ToString(start, end);
                        }
                    }
                }
            }

            return parenText;
        }

        /// <summary>
        /// Marks startToken..extendedEndingToken as a company name and returns its tokens, or null
        /// when it refuses. A leading lowercase "the" is dropped, and a span that is only "the" is
        /// refused. Old Technique categories on the span are removed first. _multiPass gets the
        /// span up to endToken, not the extended ending.
        /// </summary>
        private List<IToken> Mark(TokenLinkedList tokens, ISequentialToken startToken, ISequentialToken endToken, ISequentialToken extendedEndingToken, bool checkForLowercase, bool fromATreeSearch, string technique = null, bool useCautionWithSingleWordCompanyNames = false)
        {
            if (tokens != null && startToken != null && endToken != null)
            {
                if (startToken.Text == "the")
                {
                    if (startToken == endToken)
                    {
                        return null;
                    }
                    startToken = tokens.Next(startToken);
                }

                var phraseTokens = TokenLinkedList.ToITokenList(startToken, endToken);
                // The lowercase test runs on the span without its extension, and only when the
                // caller asks for it, as the alias path does.
                if (checkForLowercase && HasTooMuchLowercase(phraseTokens))
                {
                    return null;
                }

                // With an extension the technique gains "ExtendedEnding", for example
                // "TechniqueByEndingExtendedEnding".
                if (endToken != extendedEndingToken && extendedEndingToken != null)
                {
                    phraseTokens = TokenLinkedList.ToITokenList(startToken, extendedEndingToken);
                    technique += "ExtendedEnding";
                }

                // Removing existing Technique categories first means the span keeps only the
                // technique of this latest marking.
                Token.RemoveCategoriesThatStartWith(phraseTokens, "Technique");

                Token.AddCategoriesToTokens(phraseTokens, "NameStart", "NameEnd", "CompanyName", technique);

                if (_multiPass != null)
                {
                    AddToAdditionalPass(tokens, startToken, endToken, fromATreeSearch, useCautionWithSingleWordCompanyNames);
                }

                return phraseTokens;
            }

            return null;
        }

        /// <summary>
        /// Validates and marks a dictionary match and returns false to refuse it. Unlike Mark, it
        /// leaves existing Technique categories in place and builds the technique from the search
        /// root's text. For case-sensitive or punctuation-required entries it compares the tokens
        /// with the matched node chain, walking from the last token up through Parent nodes.
        /// </summary>
        private bool MarkTreeSequenceMatched(TokenLinkedList tokens, ISequentialToken startToken, ISequentialToken endToken, bool caseSensitive, bool punctuationRequired, DictionaryStringTreeNode root, DictionaryStringTreeNode endingNode)
        {
            if (tokens != null && startToken != null && endToken != null)
            {
                if (startToken.Text == "the")
                {
                    if (startToken == endToken)
                    {
                        return false;
                    }
                    startToken = tokens.Next(startToken);
                }

                DictionarySpelling newSpelling;
                // A single token reached through a variant is refused when the spelling
                // dictionary's form of it is not capitalized, which suggests a common word.
                if (startToken == endToken && startToken.Text != endingNode.Text && MicroDictionaries.Shared.SpellingValid.TryGetValue(startToken.Text, out newSpelling) && newSpelling != null && !NaturalWordHelper.StartsWithCapitalLetter(newSpelling.Text))
                {
                    return false;
                }

                var fromATreeSearch = true;
                var phraseTokens = TokenLinkedList.ToITokenList(startToken, endToken);
                if (caseSensitive || punctuationRequired)
                {
                    var tokenNode = endingNode;
                    for (var i = phraseTokens.Count - 1; i >= 0; i--)
                    {
                        if (tokenNode == null)
                        {
                            return false;
                        }
                        var token = phraseTokens[i];
                        if (token != null)
                        {
                            // Example: entry "Acme" "," "Inc" matched by tokens "Acme Inc" with
                            // punctuation optional. "Inc" matches. Then "Acme" meets the "," node,
                            // so i++ cancels the loop's decrement and "Acme" is compared again
                            // with the node above ",", where it matches.
                            if (token.Text != tokenNode.Text)
                            {
                                // A mismatch on a non-punctuation node fails only for
                                // case-sensitive entries; in that mode texts must match exactly,
                                // case included.
                                if (!_companyPunctuation.Contains(tokenNode.Text))
                                {
                                    if (caseSensitive)
                                    {
                                        return false;
                                    }
                                }
                                else
                                {
                                    if (punctuationRequired)
                                    {
                                        return false;
                                    }

                                    // commas are optional. So mark it off, and then try and match the rest from the beginning again.
                                    i++; 
                                }
                            }
                            tokenNode = tokenNode.Parent;
                        }
                    }

                    // Long case-sensitive entries are treated as not coming from a tree search, so
                    // the whole span, not just its core, is added to the next pass.
                    if (caseSensitive && phraseTokens.Count > 2)
                    {
                        fromATreeSearch = false;
                    }
                }
                else
                {
                    // Matches from multipass trees must not be mostly lowercase; matches from the
                    // main corporation tree are exempt.
                    if (root != _companyTreeNode)
                    {
                        // we just don't believe phrases in all lowercase take special merit in tree searches - unless we know it is
                        // an official term.
                        if (HasTooMuchLowercase(phraseTokens))
                        {
                            return false;
                        }
                    }
                }

                string technique = null;
                // Path.GetFileName keeps the part after the last directory separator. A root named
                // "Multipass2" gives "TechniqueMultipass2", and a null or empty root text leaves
                // the technique null.
                if (!string.IsNullOrEmpty(root.Text))
                {
                    technique = "Technique" + Path.GetFileName(root.Text);
                }

                var extendedEndingToken = ExtendEndingIfPossible(tokens, endToken);
                if (endToken != extendedEndingToken)
                {
                    technique += "ExtendedEnding";
                    phraseTokens = TokenLinkedList.ToITokenList(startToken, extendedEndingToken);
                }

                Token.AddCategoriesToTokens(phraseTokens, "NameStart", "NameEnd", "CompanyName", technique);

                if (_multiPass != null)
                {
                    AddToAdditionalPass(tokens, startToken, endToken, fromATreeSearch);
                }

                return true;
            }

            return false;
        }

        /// <summary>
        /// True when more than the given share of counted words is lowercase, or when the phrase
        /// has no counted words at all. A single token containing a digit is never too lowercase.
        /// Lowercase tokens count as words whether or not they carry Word. Example: "the big Acme"
        /// gives 2 of 3, about 0.67, so true, while "big Acme" gives 1 of 2, exactly 0.50, so
        /// false.
        /// </summary>
        public static bool HasTooMuchLowercase(List<IToken> tokenPhrase, double failIfMoreLowercaseThanThisRatio = 0.50)
        {
            var countedWords = 0;
            var countedInappropriateLowercase = 0;
            foreach (var token in tokenPhrase)
            {
                if (token != null)
                {
                    if (token.HasCategory("Lowercase"))
                    {
                        countedInappropriateLowercase++;
                        countedWords++;
                    }
                    else if (token.HasCategory("Word"))
                    {
                        countedWords++;
                    }
                }
            }
            if (countedWords == 0 || ((double)countedInappropriateLowercase/(double)countedWords) > failIfMoreLowercaseThanThisRatio)
            {
                // Do allow one word phrases that include a number.
                if (tokenPhrase.Count != 1 || tokenPhrase[0] == null || !tokenPhrase[0].Text.ContainsAnyDigits())
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Feeds the next multipass tree. Spans not from a tree search are added whole. Then, when
        /// the span ends in an incorporation word with flags above None, the words before it,
        /// without a trailing period, comma or "&amp;", are added as well. So "Acme Widgets, Inc."
        /// also teaches the bare "Acme Widgets".
        /// </summary>
        private void AddToAdditionalPass(TokenLinkedList tokens, ISequentialToken startToken, ISequentialToken endToken, bool fromATreeSearch, bool useCautionWithSingleWordCompanyNames = false)
        {
            if (_multiPass != null)
            {
                if (!fromATreeSearch)
                {
                    _multiPass.Add(tokens, startToken, endToken, true);
                }

                // Working inside a range of just this span keeps the backward steps from leaving
                // the name.
                var tokensMini = tokens.Range(startToken, endToken);
                if (endToken.Text == ".")
                {
                    endToken = tokensMini.PreviousRestrictive(endToken);
                }

                if (endToken != null)
                {
                    IncorporatedFlag incorporatedFlag;
                    var endingText = endToken.Text;
                    if (_incorporated.TryGetValue(endingText, out incorporatedFlag) && incorporatedFlag > IncorporatedFlag.None)
                    {
                        endToken = tokensMini.PreviousRestrictive(endToken);
                        if (endToken != null)
                        {
                            if (endToken.Text == "," || endToken.Text == "&")
                            {
                                endToken = tokensMini.PreviousRestrictive(endToken);
                            }
                        }
                        if (endToken != null)
                        {
                            var addToMultiPass = true;
                            // A single remaining word is not added when caution is on and it has
                            // no capitalization category, when it is a world location, or when it
                            // is itself a comma-style incorporation word. A bare common word,
                            // place name or suffix would otherwise match all over the text.
                            if (startToken == endToken)
                            {
                                if (useCautionWithSingleWordCompanyNames && !startToken.HasCategory("Uppercase", "MixedCase", "Capitalized"))
                                {
                                    addToMultiPass = false;
                                }
                                else if (_worldLocations.Contains(startToken.Text))
                                {
                                    addToMultiPass = false;
                                }
                                else
                                {
                                    IncorporatedFlag startTextFlags;
                                    if (_incorporated.TryGetValue(startToken.Text, out startTextFlags) && (startTextFlags & IncorporatedFlag.MayBePrecededByComma) != 0)
                                    {
                                        addToMultiPass = false;
                                    }
                                }
                            }

                            if (addToMultiPass)
                            {
                                _multiPass.Add(tokens, startToken, endToken, true);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Applies ExtendEndingByOne until it returns the same token. Every successful step sets
        /// one ExtendedEndingFlags bit that was clear before, so there are at most seven
        /// extensions.
        /// </summary>
        private ISequentialToken ExtendEndingIfPossible(TokenLinkedList tokens, ISequentialToken endToken)
        {
            if (tokens != null && endToken != null)
            {
                ISequentialToken previousToken;
                ExtendedEndingFlags extensionsFoundSoFar = ExtendedEndingFlags.None;
                do
                {
                    previousToken = endToken;
                    endToken = ExtendEndingByOne(tokens, endToken, ref extensionsFoundSoFar);
                } while (previousToken != endToken);
            }

            return endToken;
        }

        /// <summary>
        /// The value bounds keep Roman-looking words in the middle range out. A token valued 3 or
        /// 2000 qualifies, one valued 100 does not.
        /// </summary>
        public static bool IsLikelyARomanNumeral(IToken token)
        {
            return token != null && token.HasCategory("RomanNumeral") && (token.NumericValue <= 40 || token.NumericValue > 1500);
        }

        /// <summary>
        /// Bits recording which kinds of extension have already been added to an ending, so each
        /// kind is added at most once.
        /// </summary>
        [Flags]
        private enum ExtendedEndingFlags
        {
            None = 0x0,
            Roman = 0x01,
            Country = 0x02,
            Trust = 0x04,
            Portfolio = 0x08,
            Association = 0x10,
            Incorporated = 0x20,
            Casualty = 0x40,
        }

        /// <summary>
        /// Tries to add one token or a short sequence after endToken and returns the new last
        /// token, or endToken unchanged. A comma may be skipped only for a Roman numeral, a country
        /// designator, a "National Association" sequence, a "Casualty and Surety" sequence, or an
        /// incorporation word flagged MayBePrecededByComma. When nothing matches after a comma, the
        /// comma is not consumed.
        /// </summary>
        private ISequentialToken ExtendEndingByOne(TokenLinkedList tokens, ISequentialToken endToken, ref ExtendedEndingFlags extensionsFoundSoFar)
        {
            bool wasComma = false;
            var nextToken = NextNotTaken(tokens, endToken);

            if (nextToken != null && nextToken.Text == ",")
            {
                wasComma = true;
                nextToken = NextNotTaken(tokens, nextToken);
            }

            if (nextToken != null)
            {
                // "Acme III" takes the numeral, but in "Acme v. Beta" the "v" is read as "versus"
                // and left out.
                if ((extensionsFoundSoFar & ExtendedEndingFlags.Roman) == 0 && IsLikelyARomanNumeral(nextToken) && !VForVersus(tokens, nextToken))
                {
                    extensionsFoundSoFar = extensionsFoundSoFar | ExtendedEndingFlags.Roman;
                    return nextToken;
                }
                
                if ((extensionsFoundSoFar & ExtendedEndingFlags.Country) == 0 && _countryDesignator.Contains(nextToken.Text))
                {
                    extensionsFoundSoFar = extensionsFoundSoFar | ExtendedEndingFlags.Country;
                    return nextToken;
                }

                ISequentialToken nextNextToken;
                // Covers "Widgets Ltd of Canada" style endings, where "of" and a designator both
                // become part of the name.
                if ((extensionsFoundSoFar & ExtendedEndingFlags.Country) == 0 && !wasComma && string.Equals(nextToken.Text, "of"))
                {
                    nextNextToken = NextNotTaken(tokens, nextToken);
                    if (nextNextToken != null && _countryDesignator.Contains(nextNextToken.Text))
                    {
                        extensionsFoundSoFar = extensionsFoundSoFar | ExtendedEndingFlags.Country;
                        return nextNextToken;
                    }
                }

                if ((extensionsFoundSoFar & ExtendedEndingFlags.Country) == 0 && !wasComma && string.Equals(nextToken.Text, "("))
                {
                    nextNextToken = IncludeLocationInParentheses(tokens, nextToken);
                    if (nextNextToken != null && nextNextToken.Text == ")")
                    {
                        extensionsFoundSoFar = extensionsFoundSoFar | ExtendedEndingFlags.Country;
                        return nextNextToken;
                    }
                }

                // "Trust" and "Portfolio" are taken in any case except all lowercase, so "Trust"
                // and "TRUST" extend the name and "trust" does not.
                if ((extensionsFoundSoFar & ExtendedEndingFlags.Trust) == 0 && !wasComma && string.Equals(nextToken.Text, "Trust", StringComparison.OrdinalIgnoreCase) && nextToken.Text != "trust")
                {
                    extensionsFoundSoFar = extensionsFoundSoFar | ExtendedEndingFlags.Trust;
                    return nextToken;
                }

                if ((extensionsFoundSoFar & ExtendedEndingFlags.Portfolio) == 0 && !wasComma && string.Equals(nextToken.Text, "Portfolio", StringComparison.OrdinalIgnoreCase) && nextToken.Text != "portfolio")
                {
                    extensionsFoundSoFar = extensionsFoundSoFar | ExtendedEndingFlags.Portfolio;
                    return nextToken;
                }

                nextNextToken = null;
                if ((extensionsFoundSoFar & ExtendedEndingFlags.Association) == 0 && tokens.IsNextTextSequence(nextToken, ref nextNextToken, true, StringComparison.OrdinalIgnoreCase, "National", "Association") && nextNextToken != null && nextNextToken.Text != "association")
                {
                    extensionsFoundSoFar = extensionsFoundSoFar | ExtendedEndingFlags.Association;
                    return nextNextToken;
                }

                nextNextToken = null;
                if ((extensionsFoundSoFar & ExtendedEndingFlags.Casualty) == 0 
                        && (tokens.IsNextTextSequence(nextToken, ref nextNextToken, true, StringComparison.OrdinalIgnoreCase, "Casualty", "And", "Surety")
                                    ||  tokens.IsNextTextSequence(nextToken, ref nextNextToken, true, StringComparison.OrdinalIgnoreCase, "Casualty", "&", "Surety"))
                    && nextNextToken != null && nextNextToken.Text != "surety")
                {
                    extensionsFoundSoFar = extensionsFoundSoFar | ExtendedEndingFlags.Casualty;
                    return nextNextToken;
                }

                // Handles an ending that already stops at "National" with "Association" next; a
                // comma in between blocks this.
                if ((extensionsFoundSoFar & ExtendedEndingFlags.Association) == 0)
                {
                    var lastTime = tokens.PreviousRestrictive(nextToken);
                    if (lastTime != null && lastTime.Text.Equals("National", StringComparison.OrdinalIgnoreCase) && string.Equals(nextToken.Text, "Association", StringComparison.OrdinalIgnoreCase) && nextToken.Text != "association")
                    {
                        extensionsFoundSoFar = extensionsFoundSoFar | ExtendedEndingFlags.Association;
                        return nextToken;
                    }
                }

                IncorporatedFlag flags;
                // A second incorporation word, as in "Acme Holdings Inc. Ltd", can be taken once
                // per ending.
                if ((extensionsFoundSoFar & ExtendedEndingFlags.Incorporated) == 0 && _incorporated.TryGetValue(nextToken.Text, out flags))
                {
                    if (!wasComma || (flags & IncorporatedFlag.MayBePrecededByComma) != 0)
                    {
                        extensionsFoundSoFar = extensionsFoundSoFar | ExtendedEndingFlags.Incorporated;
                        return nextToken;
                    }
                }
            }

            return endToken;
        }

        /// <summary>
        /// True when "v" or "v." is followed, past an optional separate period, by a capitalized or
        /// uppercase token, as in a case caption.
        /// </summary>
        private static bool VForVersus(TokenLinkedList tokens, ISequentialToken token)
        {
            if (token != null)
            {
                if (string.Equals(token.Text, "v", StringComparison.OrdinalIgnoreCase) || string.Equals(token.Text, "v.", StringComparison.OrdinalIgnoreCase))
                {
                    if (tokens != null)
                    {
                        var nextToken = tokens.NextRestrictive(token);
                        if (nextToken != null)
                        {
                            if (nextToken.Text == ".")
                            {
                                nextToken = tokens.NextRestrictive(nextToken);
                            }
                            if (nextToken != null && nextToken.HasCategory("Capitalized", "Uppercase"))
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
        /// Returns the next token only when it is on the same line, has no tab before it and is
        /// unclaimed; otherwise null, which ends extension.
        /// </summary>
        private static ISequentialToken NextNotTaken(TokenLinkedList tokens, ISequentialToken endToken)
        {
            var returnMe = tokens.Next(endToken, true);
            if (returnMe != null && !returnMe.LineBreakBefore && !returnMe.HasTabBefore && !returnMe.IsClaimed)
            {
                return returnMe;
            }
            return null;
        }

        /// <summary>
        /// Returns the token after an incorporation word, optionally preceded by a comma, or null
        /// when startToken is not one.
        /// </summary>
        private static ISequentialToken SkipIncorporated(TokenLinkedList tokens, ISequentialToken startToken)
        {
            ISequentialToken returnMe = null;
            if (tokens != null && startToken != null)
            {
                if (startToken.Text == ",")
                {
                    startToken = tokens.NextRestrictive(startToken);
                }

                if (startToken != null && MicroDictionaries.Shared.Incorporated.ContainsKey(startToken.Text))
                {
                    returnMe = tokens.NextRestrictive(startToken);
                }

            }
            return returnMe;
        }

        /// <summary>
        /// For ", a Nevada corporation, dba ..." this skips the comma, finds "a", sees "Nevada" and
        /// then "corporation" within the four-token window, and returns the comma after
        /// "corporation". Null is returned when the phrase is absent.
        /// </summary>
        private static ISequentialToken SkipACorporation(TokenLinkedList tokens, ISequentialToken startToken)
        {
            ISequentialToken returnMe = null;
            if (tokens != null && startToken != null)
            {
                if (startToken.Text == ",")
                {
                    startToken = tokens.NextRestrictive(startToken);
                }

                if (startToken != null && startToken.Text.Equals("a", StringComparison.OrdinalIgnoreCase))
                {
                    startToken = tokens.NextRestrictive(startToken);
                    const int legalWords = 4;

                    for (var countSkip = legalWords; startToken != null && countSkip > 0; startToken = tokens.NextRestrictive(startToken), countSkip--)
                    {
                        if (startToken.Text.Equals("corporation", StringComparison.OrdinalIgnoreCase))
                        {
                            returnMe = tokens.NextRestrictive(startToken);
                            break;
                        }
                    }

                }

            }
            return returnMe;
        }

        /// <summary>
        /// Looks for an alias directly after endToken, or after "a ... corporation" or an
        /// incorporation word following it, and marks the alias as a company name. Returns the
        /// alias's last token, or null when there is none or it is refused. fullName is null when
        /// called without a name before the alias.
        /// </summary>
        private ISequentialToken MatchDoingBusinessAs(TokenLinkedList tokens, ISequentialToken endToken, List<IToken> fullName = null)
        {
            bool quoted;
            var dbastart = CheckForDoingBusinessAsAndParentheses(tokens, endToken, fullName != null, out quoted);
            ISequentialToken extendedFullName = null;
            if (dbastart == null)
            {
                var temp = SkipACorporation(tokens, endToken);
                if (temp == null)
                {
                    temp = SkipIncorporated(tokens, endToken);
                }

                if (temp != null)
                {
                    dbastart = CheckForDoingBusinessAsAndParentheses(tokens, temp, fullName != null, out quoted);
                    if (dbastart != null)
                    {
                        // Recording the skipped part makes the acronym check below aware of the
                        // longer full name.
                        extendedFullName = endToken;
                    }
                }
            }

            if (dbastart != null)
            {
                ISequentialToken dbaend;
                if (GrabDoingBusinessAs(tokens, ref dbastart, out dbaend))
                {
                    var technique = "TechniqueByDbaOrParentheses";
                    dbaend = DoNotIncludeEndOfSentencePeriod(tokens, dbastart, dbaend);
                    // A quoted alias after a known name is kept only when one of its words appears
                    // in the name or when the alias reads as an acronym of it. The technique notes
                    // which rule applied.
                    if (quoted)
                    {
                        if (fullName != null)
                        {
                            var containFullName = false;
                            var dbatokens = TokenLinkedList.ToITokenList(dbastart, dbaend);
                            foreach (var dbatoken in dbatokens)
                            {
                                if (dbatoken != null && dbatoken.HasCategory("Word") && Token.Contains(fullName, dbatoken.Text, StringComparison.OrdinalIgnoreCase) != null)
                                {
                                    containFullName = true;
                                }
                            }

                            if (containFullName)
                            {
                                technique += "(contains)";
                            }
                            else
                            {
                                // The acronym test runs twice, with the third argument false and
                                // then true, and the alias is refused only if both give null.
                                var acronymsNotAccepted = tokens.IsAcronymDefinition(dbastart, true, false, extendedFullName, extendedFullName == null);
                                if (acronymsNotAccepted == null)
                                {
                                    acronymsNotAccepted = tokens.IsAcronymDefinition(dbastart, true, true, extendedFullName, extendedFullName == null);
                                }

                                if (acronymsNotAccepted == null)
                                {
                                    return null;
                                }

                                technique += "(acronym)";
                            }
                        }
                    }

                    // Lowercase checking and single-word caution are on, since an alias is only
                    // loosely bounded.
                    if (Mark(tokens, dbastart, dbaend, null, true, false, technique, true) != null)
                    {
                        return dbaend;
                    }
                }

            }
            return null;
        }

        /// <summary>
        /// Same as CheckForDoingBusinessAsAndParenthesesNoComma, with one retry. When that fails at
        /// a comma followed on the same line by "(" or "[", the check runs again from the bracket.
        /// </summary>
        private ISequentialToken CheckForDoingBusinessAsAndParentheses(TokenLinkedList tokens, ISequentialToken start, bool foundNameBeforeIt, out bool detectedByQuote)
        {
            var dba = CheckForDoingBusinessAsAndParenthesesNoComma(tokens, start, foundNameBeforeIt, out detectedByQuote);
            if (dba == null && tokens != null && start != null && start.Text == ",")
            {
                var nextToken = tokens.Next(start, true);
                if (nextToken != null && !nextToken.LineBreakBefore)
                {
                    if (nextToken.Text == "(" || nextToken.Text == "[")
                    {
                        dba = CheckForDoingBusinessAsAndParenthesesNoComma(tokens, nextToken, foundNameBeforeIt, out detectedByQuote);
                    }
                }
            }
            return dba;
        }

        /// <summary>
        /// Returns where an alias starts, or null, and reports whether it was found by a quote. The
        /// next token must be on the same line. After "(" or "[", a quote, or "the" followed by a
        /// quote, makes the bracket itself the start; otherwise the alias keywords are checked
        /// after the bracket. Without a bracket, the keywords are checked at start.
        /// </summary>
        private ISequentialToken CheckForDoingBusinessAsAndParenthesesNoComma(TokenLinkedList tokens, ISequentialToken start, bool foundNameBeforeIt, out bool detectedByQuote)
        {
            detectedByQuote = false;

            if (tokens != null && start != null)
            {
                var nextToken = tokens.Next(start, true);
                if (nextToken != null && !nextToken.LineBreakBefore)
                {
                    if (start.Text == "(" || start.Text == "[")
                    {
                        if (nextToken.Text.Equals("the"))
                        {
                            var afterThat = tokens.Next(nextToken);
                            if (afterThat != null && !afterThat.LineBreakBefore && afterThat.Text.IsQuote())
                            {
                                detectedByQuote = true;
                                return start;
                            }
                        }

                        if (nextToken.Text.IsQuote())
                        {
                            detectedByQuote = true;
                            return start;
                        }

                        return CheckForDoingBusinessAs(tokens, nextToken, foundNameBeforeIt);
                    }
                    else
                    {
                        return CheckForDoingBusinessAs(tokens, start, foundNameBeforeIt);
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Returns the first token of the alias after its keywords, or null. "hereafter", "also
        /// known as" and "known as" count only when a name was found before them. "hereafter" with
        /// neither "referred to" nor "known as" after it still returns the token right after it.
        /// </summary>
        private ISequentialToken CheckForDoingBusinessAs(TokenLinkedList tokens, ISequentialToken start, bool foundNameBeforeIt)
        {
            if (tokens != null && start != null)
            {
                if (start.Text == ",")
                {
                    start = tokens.Next(start, true);
                }

                if (start != null)
                {
                    var nextToken = tokens.Next(start, true);
                    if (nextToken != null)
                    {
                        // "hereafter referred to as" skips an optional "as"; "hereafter known as"
                        // starts the alias after "as".
                        if (start.Text.Equals("hereafter", StringComparison.InvariantCultureIgnoreCase))
                        {
                            if (!foundNameBeforeIt)
                            {
                                return null;
                            }

                            var proof = tokens.IsNextTextSequence(nextToken, StringComparison.InvariantCultureIgnoreCase, "referred", "to");
                            if (proof != null)
                            {
                                nextToken = tokens.NextRestrictive(proof);
                                if (nextToken != null && nextToken.Text.Equals("as", StringComparison.InvariantCultureIgnoreCase))
                                {
                                    nextToken = tokens.NextRestrictive(nextToken);
                                }
                            }
                            else
                            {
                                proof = tokens.IsNextTextSequence(nextToken, StringComparison.InvariantCultureIgnoreCase, "known", "as");
                                if (proof != null)
                                {
                                    nextToken = tokens.NextRestrictive(proof);
                                }
                            }

                            return nextToken;
                        }

                        int switchValue;
                        // Looking up "hereafter" yields -1, which the > 0 test excludes; it is
                        // handled above.
                        if (_dbaStartsWith.TryGetValue(start.Text, out switchValue) && switchValue > 0)
                        {
                            switch (switchValue)
                            {
                                case 1:
                                    return nextToken;

                                case 2:
                                    var proof = tokens.IsNextTextSequence(nextToken, StringComparison.InvariantCultureIgnoreCase, "business", "as");
                                    if (proof != null)
                                    {
                                        nextToken = tokens.Next(proof);
                                        return nextToken;
                                    }

                                    break;

                                case 3:
                                    if (foundNameBeforeIt)
                                    {
                                        proof = tokens.IsNextTextSequence(nextToken, StringComparison.InvariantCultureIgnoreCase, "known", "as");
                                        if (proof != null)
                                        {
                                            nextToken = tokens.Next(proof);
                                            return nextToken;
                                        }
                                    }

                                    break;

                                case 4:
                                    if (foundNameBeforeIt)
                                    {
                                        if (nextToken.Text.Equals("as", StringComparison.OrdinalIgnoreCase))
                                        {
                                            nextToken = tokens.Next(nextToken);
                                            return nextToken;
                                        }
                                    }

                                    break;
                            }
                        }
                    }
                }
            }

            return null;
        }

        /// <summary>
        /// Finds where the alias text ends and moves start past a leading comma, bracket, "the" and
        /// opening quote. A bracket or quote turns on quoted mode, where every token up to the stop
        /// becomes part of the alias. Otherwise the alias ends at its last capitalized, uppercase
        /// or mixed-case token. Returns false when no end is found.
        /// </summary>
        private static bool GrabDoingBusinessAs(TokenLinkedList tokens, ref ISequentialToken start, out ISequentialToken end)
        {
            end = null;
            if (tokens != null && start != null)
            {
                var quoted = false;

                if (start.Text == ",")
                {
                    start = tokens.Next(start);
                    if (start == null)
                    {
                        return false;
                    }
                }

                if (start.Text == "(" || start.Text == "[")
                {
                    quoted = true;
                    start = tokens.Next(start);
                    if (start == null)
                    {
                        return false;
                    }
                }

                if (start.Text.Equals("the"))
                {
                    var tempstart = tokens.Next(start);
                    if (tempstart != null)
                    {
                        start = tempstart;
                    }
                }

                if (start.Text.IsQuote())
                {
                    quoted = true;
                    start = tokens.Next(start);
                    if (start == null)
                    {
                        return false;
                    }
                }

                // The alias must stay in the sentence and on the line where it starts.
                var sentence = start.SentenceNumber;
                var line = start.LineNumber;

                // The walk stops at a quote, ")" or "[", a line break, a change of sentence or
                // line, or a claimed token that is not already a company name.
                for (var aliasToken = start; aliasToken != null
                    && (!aliasToken.IsClaimed || aliasToken.HasCategory("CompanyName"))
                    && (aliasToken.SentenceNumber == sentence && !aliasToken.LineBreakBefore && aliasToken.LineNumber == line
                        && !aliasToken.Text.IsQuote() && aliasToken.Text != ")" && aliasToken.Text != "["); )
                {
                    if (quoted)
                    {
                        end = aliasToken;
                    }
                    else
                    {
                        // Unquoted: "dba Blue Sky and Sea Shop for" keeps "and" because "Sea" is
                        // capitalized and stops at "for", so the alias ends at "Shop". A number
                        // above 9 also stops it.
                        if ((aliasToken.HasCategory("MathNumber") && aliasToken.NumericValue > 9)
                            || (aliasToken.HasCategory("Lowercase") && !IsPermittedAnd(tokens, aliasToken)))
                        {
                            break;
                        }

                        if (aliasToken.HasCategory("Uppercase", "Capitalized", "MixedCase"))
                        {
                            end = aliasToken;
                        }
                    }

                    // Clearing the token on a line break ends the loop even when the next token
                    // reports a different line number.
                    aliasToken = tokens.NextRestrictive(aliasToken);
                    if (aliasToken != null && aliasToken.LineBreakBefore)
                    {
                        aliasToken = null;
                    }
                }
            }

            return end != null;
        }

        /// <summary>
        /// True for "and" or "&amp;" followed by a capitalized, uppercase or mixed-case token,
        /// which lets an unquoted alias continue through the joining word.
        /// </summary>
        private static bool IsPermittedAnd(TokenLinkedList tokens, ISequentialToken token)
        {
            if (tokens != null && token != null)
            {
                if (token.Text.Equals("and", StringComparison.OrdinalIgnoreCase) || token.Text == "&")
                {
                    var nextToken = tokens.NextRestrictive(token);
                    if (nextToken != null && nextToken.HasCategory("Uppercase", "MixedCase", "Capitalized"))
                    {
                        return true;
                    }
                }
            }

            return false;
        }
    }
}
