/*
 * Finds case names such as "Smith v. Jones" in a token stream, then tags the party names inside
 * them, also wherever those names recur in the document. Process tries each token as a start,
 * grows a match forward and then backward through capitalized words, connectors and allowed
 * punctuation on the same line, and keeps it only if the tokens added on each side include a
 * capitalized word. It then trims the match, tags its tokens NameOfCase and records each party's
 * word texts in NameOfTheCasePartiesList. MarkPartyNames must run after Process: it expands those
 * parties into contiguous word sequences, finds them in the document tokens, and strips the
 * NameOfCaseParty tag from runs that blend into surrounding same-font text. Triggers, the lock and
 * the helper matchers are static, so all instances share them.
 */
using Symenex.DocumentAnalysis.Core.Citations.LeadingText;
using Symenex.DocumentAnalysis.Core.Citations.Signals;
using Symenex.DocumentAnalysis.Core.Common;
using Symenex.DocumentAnalysis.Core.Common.Plus;
using Symenex.DocumentAnalysis.Core.Extensions;
using Symenex.NaturalLanguageProcessor;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Symenex.DocumentAnalysis.Core.Citations.NameOfTheCase
{
    using static Symenex.NaturalLanguageProcessor.MicroDictionaries;
    /// <summary>
    /// DetectCitationNameOfTheCaseMatcher finds the cases' names in the document by looking for the versus keyword (v., v, versus...) followed and preceded by capitalized words.
    /// The longest sequence is kept as a name of the case.
    /// Any non capitalized word stops the match process.
    /// </summary>
    internal class DetectCitationNameOfTheCaseMatcher : MatcherBase
    {
        /// <summary>
        /// Text that ends the forward scan, compared case-insensitively, so a docket number such as
        /// "No. 12-345" after the second party is not absorbed into the name.
        /// </summary>
        private const string DocketNumberIndicator = "No.";

        /// <summary>
        /// Token texts accepted inside a name even though they carry no valid category, so "Smith
        /// &amp; Wesson" stays one party.
        /// </summary>
        private static readonly System.Collections.Generic.HashSet<string> CanBeSkipped = new System.Collections.Generic.HashSet<string> { "&" };

        /// <summary>
        /// Categories that IsPartOfNameIsCorrect requires, together with Word, before one side of a
        /// match counts as holding a real name.
        /// </summary>
        private static readonly string[] CapitalizedCategories = { "Capitalized", "MixedCase", "Uppercase" };
        /// <summary>
        /// Categories that let a token extend the match in either direction; VersusKeyword comes
        /// from the triggers that BuildTriggers registers.
        /// </summary>
        private static readonly string[] ValidCategories = { "VersusKeyword", "Capitalized", "MixedCase", "Uppercase", "Preposition", "CompanyName" };
        private static readonly string[] InvalidVersusCategories = { "CompanyName" };                       //A versus keyword that has these categories invalidates its entire match
        private static readonly string[] InvalidCaseNameCategories = { "UsCitationReporter", "UsCitationDbIdAndERN", "UsCitationDocketNbr", "UsCitationDocketNbrCandidate" };                    //A token (excluding a VersusKeyword) that has these categories invalidates the match immediately
        private static readonly string[] InvalidPartyNameCategories = { "UsCitationReporter" };    //A token that has these categories invalidates the name party sub-string, but not the the whole case name
        private static readonly System.Collections.Generic.HashSet<string> PartyNameRequiredCategories = new System.Collections.Generic.HashSet<string> { "Capitalized", "Uppercase", "MixedCase" };
        /// <summary>
        /// Versus keyword texts compared ignoring case, so "V." and "v." alike split an accepted
        /// match into parties when Process assigns categories.
        /// </summary>
        private static readonly System.Collections.Generic.HashSet<string> NamePartDelimiters = new System.Collections.Generic.HashSet<string>(Shared.VersusKeywords, System.StringComparer.OrdinalIgnoreCase);

        private System.Collections.Generic.HashSet<string> _prepositionsDictionary
        {
            // Fetches the localized preposition set on every access; CreateContinuousCombinations
            // uses it so party sub-sequences do not start or end on a word such as "of".
            get { return Symenex.NaturalLanguageProcessor.MicroDictionaries.Shared.GetLocalizedHashSet(Symenex.NaturalLanguageProcessor.MicroDictionaries.LocalizedDictionaryType.Prepositions, null, true); }
        }

        private static CitationLeadingTextPhraseMatcher _citationLeadingTextPhraseMatcher;

        /// <summary>
        /// Gets the citation leading text phrase matcher - a simple access to CitationLeadingTextPhraseMatcher
        /// </summary>
        /// <value>
        /// The citation leading text matcher.
        /// </value>
        protected static CitationLeadingTextPhraseMatcher CitationLeadingTextMatcher
        {
            // Created on first access and then shared by all instances through the static field;
            // TrimSignalsAndExtraText passes it to the signal matcher.
            get { return _citationLeadingTextPhraseMatcher ?? (_citationLeadingTextPhraseMatcher = new CitationLeadingTextPhraseMatcher()); }
        }

        private static CitationSignalPhraseMatcher _citationSignalPhraseMatcher;

        /// <summary>
        /// Gets the citation signal phrase matcher - a simple access to CitationSignalPhraseMatcher
        /// </summary>
        /// <value>
        /// The citation signal matcher.
        /// </value>
        protected static CitationSignalPhraseMatcher CitationSignalMatcher
        {
            // Created lazily in the same way; it removes citation signals from an accepted match
            // in TrimSignalsAndExtraText.
            get { return _citationSignalPhraseMatcher ?? (_citationSignalPhraseMatcher = new CitationSignalPhraseMatcher()); }
        }

        /// <summary>
        /// Static, so every instance guards the shared static trigger tree with the same object.
        /// </summary>
        private static readonly object Lock = new object();

        /// <summary>
        /// Gets the locking object used to lock triggers access.
        /// </summary>
        /// <value>
        /// The locking object.
        /// </value>
        protected override object LockingObject
        {
            get { return Lock; }
        }

        /// <summary>
        /// Static backing store for the trigger tree, so triggers built once serve all instances.
        /// </summary>
        private static Symenex.DocumentAnalysis.Core.Common.TextTreeNode _textTriggers;

        /// <summary>
        /// Gets or sets the triggers tree.
        /// </summary>
        /// <value>
        /// The triggers tree.
        /// </value>
        protected override Symenex.DocumentAnalysis.Core.Common.TextTreeNode TextTriggers
        {
            get { return _textTriggers; }
            set { _textTriggers = value; }
        }

        /// <summary>
        /// Populates the triggers.
        /// </summary>
        protected override void BuildTriggers()
        {
            // Tag given to each merged versus keyword; ValidCategories lists it, so versus
            // keywords never end either scan on category grounds.
            var versusKeyword = new System.Collections.Generic.HashSet<string> { "VersusKeyword" };

            //Versus Keywords
            // Merging adds to the existing tree and never replaces it.
            MergeTriggers(
                cacheVersion: CacheVersion, 
                cacheName: "VersusKeywords", 
                triggers: Triggers,
                dataToProcess: Symenex.NaturalLanguageProcessor.MicroDictionaries.Shared.VersusKeywords,
                tokenCategories: versusKeyword);
        }

        /// <summary>
        /// Does nothing in this particular matcher as we want
        /// to keep any potentially matched tokens
        /// </summary>
        /// <param name="tokens"></param>
        /// <param name="excludedFromAllResults"></param>
        protected override void PurgeDuplicateTokens(System.Collections.Generic.List<ISequentialTokenPlus> tokens, System.Collections.Generic.HashSet<string> excludedFromAllResults)
        {
        }
        /// <summary>
        /// The only category this matcher reports as output; Process adds it to every token of an
        /// accepted match.
        /// </summary>
        private static readonly System.Collections.Generic.HashSet<string> MatchCategories = new System.Collections.Generic.HashSet<string>
                                                                                             {
                                                                                                 "NameOfCase"
                                                                                             };

        /// <summary>
        /// Gets the matcher categories - a list of tags the matcher produces. 
        /// It must at least include all tags listed in Common.Characters.
        /// </summary>
        /// <returns></returns>
        protected override System.Collections.Generic.HashSet<string> MatcherCategories
        {
            get { return MatchCategories; }
        }



        /// <summary>
        /// Per-instance state rebuilt by each Process call and read by MarkPartyNames. Each inner
        /// list holds the token texts of one party, with delimiters excluded. The last list may be
        /// empty, because Process reserves an empty list before each attempt.
        /// </summary>
        private System.Collections.Generic.List<System.Collections.Generic.List<string>> NameOfTheCasePartiesList { get; set; }

        /// <summary>
        /// Processes the specified tokens.
        /// 
        /// Builds a longest string matches between a known SequareTrigger and any tokens that are NOT in SequareTriggers or excludedFromCaseName dictionaries.
        /// 
        /// </summary>
        /// <param name="tokens">The tokens.</param>
        /// <returns></returns>
        protected override System.Collections.Generic.List<TokenResult> Process(System.Collections.Generic.List<ISequentialTokenPlus> tokens)
        {
            var results = new System.Collections.Generic.List<TokenResult>();
            // Reset here so parties from an earlier Process call do not carry over into
            // MarkPartyNames for this one.
            NameOfTheCasePartiesList = new System.Collections.Generic.List<System.Collections.Generic.List<string>>();

            for (int i = 0; i < tokens.Count; i++)
            {

                ISequentialTokenPlus token = tokens[i];



                // Tokens tagged CompanyName never start a match, though they may still join one
                // that starts elsewhere, since ValidCategories accepts CompanyName.
                if (token.HasCategories(InvalidVersusCategories))
                {
                    continue;
                }


                var longestMatch = new System.Collections.Generic.List<ISequentialTokenPlus>();

                // Makes sure the last party list is empty before the attempt. A new list is
                // appended only if the previous accepted match filled the last one, so rejected
                // attempts leave no stray empty lists behind.
                if (NameOfTheCasePartiesList.Count > 0)
                {
                    if (NameOfTheCasePartiesList[NameOfTheCasePartiesList.Count - 1].Count > 0)
                    {
                        NameOfTheCasePartiesList.Add(new System.Collections.Generic.List<string>());
                    }
                }
                else
                {
                    NameOfTheCasePartiesList.Add(new System.Collections.Generic.List<string>());
                }

                // This attempt writes its party texts here until a delimiter opens the next list.
                var temporaryParties = NameOfTheCasePartiesList[NameOfTheCasePartiesList.Count - 1];
                longestMatch.Add(token);

                var nextToken = token.Next as ISequentialTokenPlus;

                bool partOfNameIsCorrect = false;

                // Operator precedence makes an Integer join only when it lacks
                // InvalidCaseNameCategories. The negated group stops the scan at "No.", at a
                // hyphen spaced on both sides, at a MixedLettersAndDigits/Uppercase token, at an
                // NzCourtAbbreviation, or at the first token on a different line from the start.
                // Example: starting at "v" in "Smith v Jones No. 5", the scan takes "Jones" and
                // stops at "No.".
                while (nextToken != null && (nextToken.HasCategory(ValidCategories)
                                             || Characters.PunctuationToSkeep.Contains(nextToken.Text)
                                                || CanBeSkipped.Contains(nextToken.Text) || IsAllowedOpenParenthesis(nextToken) || IsAllowedCloseParenthesis(nextToken)
                                                || Symenex.NaturalLanguageProcessor.MicroDictionaries.Shared.SurnamesPrefixes.Contains(nextToken.Text)
                                                || nextToken.HasCategory("Integer") && !nextToken.HasCategory(InvalidCaseNameCategories))
                                                && !(string.Equals(nextToken.Text,DocketNumberIndicator,StringComparison.InvariantCultureIgnoreCase) || (Symenex.Common.StringHelper.IsHyphen(nextToken.Text) && nextToken.HasWhiteSpaceAfter && nextToken.HasWhiteSpaceBefore) || nextToken.HasCategories("MixedLettersAndDigits","Uppercase") 
                                                || nextToken.HasCategory("NzCourtAbbreviation") || (longestMatch[0].LineNumber != nextToken.LineNumber)
                                                )) //We want to make sure that it does not cross the line as vs is often put in the middle (False positives due to Bluebook italicisation)
                {
                    // Latches true once any added token is a capitalized word, so a forward run
                    // made only of connectors, such as "v. of the", is discarded.
                    partOfNameIsCorrect = IsPartOfNameIsCorrect(partOfNameIsCorrect, nextToken);
                    longestMatch.Add(nextToken);

                    nextToken = nextToken.Next as ISequentialTokenPlus;
                }

                //Here we have the longest match that matches our criteria, but we still need to go backward and see if there are any number of other words we can add

                if (partOfNameIsCorrect)
                {
                    // Backward growth happens only when the forward side held a real name; tokens
                    // are inserted at the front, before the starting token.
                    var previousToken = token.Previous as ISequentialTokenPlus;

                    bool previousTokenPartOfNameIsCorrect = false;
                    // Unlike the forward scan, this one has no Integer exception and no docket or
                    // hyphen stops. Its line test compares with the current first token, which
                    // stays on the starting line because each inserted token has passed the same
                    // test.
                    while (previousToken != null && (previousToken.HasCategory(ValidCategories)
                                                     || Characters.PunctuationToSkeep.Contains(previousToken.Text)
                                                || CanBeSkipped.Contains(previousToken.Text) || IsAllowedOpenParenthesis(previousToken) || IsAllowedCloseParenthesis(previousToken)
                                                || Symenex.NaturalLanguageProcessor.MicroDictionaries.Shared.SurnamesPrefixes.Contains(previousToken.Text))
                                                && !previousToken.HasCategory("Integer") //We do not want any numbers allowed in the front like NYS 3d 31.
                                                && !(longestMatch[0].LineNumber != previousToken.LineNumber || Symenex.NaturalLanguageProcessor.MicroDictionaries.Shared.USCitationsNameSignals.Contains(previousToken.Text))
                    )
                        //We want to make sure that it stops before citation signal if on the same line returned from USCitationsNameSignals.

                    {
                        // The same latch for the preceding side; the match is reported only if
                        // both sides hold a capitalized word.
                        previousTokenPartOfNameIsCorrect = IsPartOfNameIsCorrect(previousTokenPartOfNameIsCorrect, previousToken);
                        longestMatch.Insert(0, previousToken);

                        previousToken = previousToken.Previous as ISequentialTokenPlus;
                    }

                    if (previousTokenPartOfNameIsCorrect)
                    {
                        // Order matters: the number is appended before Trim and signal trimming,
                        // and TrimPageNumber runs last, so a tab-preceded integer appended here is
                        // still dropped.
                        AddFollowingNumberIfNecessary(longestMatch);

                        Trim(longestMatch);

                        TrimSignalsAndExtraText(longestMatch);

                        TrimPageNumber(longestMatch);

                        // Reported as a diagnostic over the trimmed tokens, which are copied into
                        // a new list of IToken.
                        var result = new TokenResult(new System.Collections.Generic.List<IToken>(longestMatch), string.Empty, null, Core.Properties.Resources.CitationMessage, TokenResultSeverity.Diagnostic);
                        results.Add(result);

                        foreach (ISequentialTokenPlus sequentialToken in longestMatch)
                        {
                            sequentialToken.AddCategories("NameOfCase");
                            // A token is a delimiter if its text is a versus keyword, or if it is
                            // a single character glued to a preceding versus keyword and followed
                            // by a space. Example: "Smith v. Jones" tokenized as "Smith", "v",
                            // ".", "Jones" makes "v" and "." delimiters and yields the parties
                            // ["Smith"] and ["Jones"].
                            if (NamePartDelimiters.Contains(sequentialToken.Text) || (sequentialToken.Text.Length == 1 && !sequentialToken.HasWhiteSpaceBefore && sequentialToken.HasWhiteSpaceAfter && sequentialToken.Previous != null && NamePartDelimiters.Contains(sequentialToken.Previous.Text)))
                            {
                                sequentialToken.AddCategories("NameOfCasePartyDelimiter");

                                // A new party list opens only when the current one holds words, so
                                // the "." after "v" does not create an empty party.
                                if (NameOfTheCasePartiesList[NameOfTheCasePartiesList.Count - 1].Count > 0)
                                {
                                    NameOfTheCasePartiesList.Add(new System.Collections.Generic.List<string>());
                                    temporaryParties = NameOfTheCasePartiesList[NameOfTheCasePartiesList.Count - 1];
                                }
                            }
                            else
                            {
                                // Every non-delimiter token, including "&" or a parenthesis, is
                                // recorded as party text.
                                sequentialToken.AddCategories("NameOfCaseParty");
                                temporaryParties.Add(sequentialToken.Text);
                            }
                        }

                        // The loop continues from the index that SetIndexToTheNext returns, plus
                        // the loop increment; a rejected attempt leaves i unchanged, so the next
                        // token is tried.
                        i = SetIndexToTheNext(tokens, i, longestMatch);
                    }


                }

            }
            return results;
        }

        /// <summary>
        /// Extends the match by one following Integer token after a keyword listed in
        /// CitationCaseNameKeyWordsPrecedingPotentialNumber, either directly or after that
        /// keyword's split-off dot.
        /// </summary>
        private static void AddFollowingNumberIfNecessary(System.Collections.Generic.List<ISequentialTokenPlus> longestMatch)
        {
            if (longestMatch.Count > 0)
            {
                ISequentialTokenPlus lastToken = longestMatch[longestMatch.Count - 1];
                if (Symenex.NaturalLanguageProcessor.MicroDictionaries.Shared.CitationCaseNameKeyWordsPrecedingPotentialNumber.Contains(lastToken.Text)
                    //We are doing this due to reporters like Wash.3d that are followed by a number
                    && lastToken.Next != null
                    && lastToken.Next.Categories.Contains("Integer")
                    )
                {
                    longestMatch.Add(lastToken.Next as ISequentialTokenPlus);
                }
                else
                {
                    if (lastToken.Text.Length == 1 && lastToken.Text[0] == Core.Common.Characters.Dot   //we are doing it for a keyword like 'Va.' split from its dot and followed by a number
                        && lastToken.Previous != null
                        && Symenex.NaturalLanguageProcessor.MicroDictionaries.Shared.CitationCaseNameKeyWordsPrecedingPotentialNumber.Contains(lastToken.Previous.Text)
                        && lastToken.Next != null
                        && lastToken.Next.Categories.Contains("Integer")
                        )
                    {
                        longestMatch.Add(lastToken.Next as ISequentialTokenPlus);
                    }
                }


            }
        }

        private static bool IsAllowedOpenParenthesis(ISequentialTokenPlus token)
        {
            // Accepts "(" only when it opens a single capitalized or uppercase word that is closed
            // right after it, as in "(USA)"; longer parenthesized text stops the scan.
            return token.Text == "(" && token.Next != null && token.Next.HasCategory("Capitalized", "Uppercase") && token.Next.HasCategory("Word") && token.Next.Next != null && token.Next.Next.Text == ")";
        }

        private static bool IsAllowedCloseParenthesis(ISequentialTokenPlus token)
        {
            // Mirror of IsAllowedOpenParenthesis for ")", so both brackets of "(USA)" pass in
            // either scan direction.
            return token.Text == ")" && token.Previous != null && token.Previous.HasCategory("Capitalized", "Uppercase") && token.Previous.HasCategory("Word") && token.Previous.Previous != null && token.Previous.Previous.Text == "(";
        }

        /// <summary>
        /// Latch: returns true unchanged once set; otherwise returns true only for a Word token in
        /// one of CapitalizedCategories.
        /// </summary>
        private static bool IsPartOfNameIsCorrect(bool isPartCorrect, ISequentialTokenPlus token)
        {
            if (!isPartCorrect)
            {
                if (token.HasCategory("Word")
                    &&
                    token.HasCategory(CapitalizedCategories))
                {
                    isPartCorrect = true;
                }
            }
            return isPartCorrect;
        }

        /// <summary>
        /// Drops every leading skippable-punctuation or lowercase token, but at most one trailing
        /// comma or lowercase token. Example: for ", in Smith v. Jones," the leading "," and "in"
        /// go, and so does the trailing ",".
        /// </summary>
        private static void Trim(System.Collections.Generic.List<ISequentialTokenPlus> longestMatch)
        {
            while (longestMatch.Count > 0
                   &&
                   (Characters.PunctuationToSkeep.Contains(longestMatch[0].Text)
                    || longestMatch[0].HasCategory("Lowercase")))
            {
                longestMatch.RemoveAt(0);
            }

            if (longestMatch.Count > 0)
            {
                if (longestMatch[longestMatch.Count - 1].Text
                    == Characters.Coma.ToString(System.Globalization.CultureInfo.InvariantCulture)
                    || longestMatch[longestMatch.Count - 1].HasCategory("Lowercase"))
                {
                    longestMatch.RemoveAt(longestMatch.Count - 1);
                }
            }
        }
        /// <summary>
        /// Trims the page number at the end of the match that is established if there is a tab before the number.
        /// </summary>
        ///<param name="longestMatch">The longest match.</param>
        private void TrimPageNumber(System.Collections.Generic.List<ISequentialTokenPlus> longestMatch)
        {
            // Example: "Smith v. Jones<tab>12" loses "12", while an Integer with no tab before it
            // is kept.
            ISequentialTokenPlus last = longestMatch[longestMatch.Count - 1];
            if (last.HasTabBefore && last.HasCategory("Integer"))
            {
                longestMatch.RemoveAt(longestMatch.Count - 1);
            }
        }
        private void TrimSignalsAndExtraText(System.Collections.Generic.List<ISequentialTokenPlus> longestMatch)
        {
            // The leading lowercase and punctuation cleanup runs only when the signal trim reports
            // a positive count, because a removed signal can leave such a token at the front.
            if (CitationSignalMatcher.TrimMatchingCitationSignals(longestMatch, CitationLeadingTextMatcher, true, true) > 0)
            {
                CitationSignalMatcher.TrimLeadingLowercaseOrPunctuationTokens(longestMatch); //We want to address '* Criminal Case' - there is an asterisk in the court name
            }
        }


        /// <summary>
        /// Must run after Process on the same instance, since NameOfTheCasePartiesList is created
        /// only there. It tags occurrences of recorded party word runs in documentTokens as
        /// NameOfCaseParty. It then removes the tag from delimiters, from excluded or reporter
        /// tokens outside case names, and from runs that blend into same-font surrounding text.
        /// </summary>
        public void MarkPartyNames(System.Collections.Generic.List<ISequentialTokenPlus> documentTokens)
        {


            var combinations = CreateContinuousCombinations(NameOfTheCasePartiesList);

            // The lists returned by GetListsMoreThenOneElement are matched through MarkPartyNames,
            // and those from GetListsOneElement through MarkPartyNamesSingleTokens; both results
            // are gathered into one list.
            var result = MarkPartyNames(documentTokens, combinations.GetListsMoreThenOneElement());
            result.AddRange(MarkPartyNamesSingleTokens(documentTokens, combinations.GetListsOneElement()));

            #region Adds following parties to the NameOfCaseParty category
            // Tokens already tagged NameOfCaseParty that directly follow a found token are
            // collected as well. usedIndexes skips a found token already reached as a follower, so
            // each run is walked once. Duplicates can still enter result; the loops below filter
            // them by Id.
            var followingParties = new System.Collections.Generic.List<ISequentialTokenPlus>();
            var usedIndexes = new System.Collections.Generic.HashSet<int>();
            foreach (ISequentialTokenPlus item in result)
            {
                if (!usedIndexes.Contains(item.Id))
                {
                    var nextToken = item.Next as ISequentialTokenPlus;
                    while (nextToken != null && nextToken.HasCategories("NameOfCaseParty"))
                    {
                        usedIndexes.Add(nextToken.Id);
                        followingParties.Add(nextToken);

                        nextToken = nextToken.Next as ISequentialTokenPlus;
                    }
                }
            }

            // Cleared so the next loop can reuse the set to handle each Id once.
            usedIndexes.Clear();


            result.AddRange(followingParties);
            #endregion


            foreach (ISequentialTokenPlus item in result)
            {
                if (usedIndexes.Add(item.Id))
                {
                    // Groups as (not NameOfCase and (excluded or reporter)) or delimiter. So a
                    // delimiter loses the party tag even inside a case name, while reporter tokens
                    // inside a case name keep it.
                    if (!item.HasCategory("NameOfCase") && (item.HasCategory(SpecializedTokenCategories.ExcludedFromCaseNameResults) || item.HasCategory("UsCitationReporter"))
                        || item.HasCategory("NameOfCasePartyDelimiter"))
                    {
                        item.RemoveCategories("NameOfCaseParty");
                    }
                }


            }

            // Sorting by position lets the next loop find adjacent runs by comparing each token
            // with the one before it.
            result.Sort(Common.Comparisons.GetCompareISequentialTokenPlusPosition());

            var partyNames = new System.Collections.Generic.List<ISequentialTokenPlus>();
            usedIndexes = new System.Collections.Generic.HashSet<int>();

            // Builds runs of party tokens that are linked by Next and share a line. Each finished
            // run goes to TokenListCheckSurroundings, which empties the list, and the last run is
            // checked after the loop. Tokens that lost the tag above break runs.
            foreach (ISequentialTokenPlus item in result)
            {
                if (usedIndexes.Add(item.Id) && item.HasCategory("NameOfCaseParty"))
                {
                    if (partyNames.Count > 0)
                    {
                        if (partyNames[partyNames.Count - 1].Next != item || partyNames[partyNames.Count - 1].LineNumber != item.LineNumber)
                        {
                            TokenListCheckSurroundings(partyNames);
                        }
                    }

                    partyNames.Add(item);
                }
            }

            TokenListCheckSurroundings(partyNames);
        }

        /// <summary>
        /// Removes the party tag from a run found outside a case name when it reads as ordinary
        /// prose. That is the case when the preceding token is on the same line with the same font
        /// style, underline and effect and is not a citation signal, or when the following token
        /// matches the run the same way. Example: "Jones" in plain-text "the Jones house" is
        /// untagged, while an italic "Jones" between plain words keeps the tag. The list is left
        /// empty either way.
        /// </summary>
        private static void TokenListCheckSurroundings(System.Collections.Generic.List<ISequentialTokenPlus> partyName)
        {
            if (partyName.Count > 0)
            {
                ISequentialTokenPlus first = partyName[0];
                if (!first.HasCategory("NameOfCase")) //do not do it if we build a name based on car brand but not case name
                {
                    ISequentialTokenPlus latest = partyName[partyName.Count - 1];
                    var beforeFirst = first.Previous as ISequentialTokenPlus;
                    var afterLatest = latest.Next as ISequentialTokenPlus;
                    if (afterLatest != null && afterLatest.LineNumber == latest.LineNumber && afterLatest.Text != null && afterLatest.Text.Length == 1)
                    {
                        // One period or comma is stepped over, so in "Jones, said" the word "said"
                        // is what gets compared with "Jones".
                        if (afterLatest.Text == "." || afterLatest.Text == ",")
                        {
                            afterLatest = afterLatest.Next as ISequentialTokenPlus;
                        }
                    }

                    if (beforeFirst != null && beforeFirst.LineNumber == first.LineNumber && beforeFirst.HasTheSameFontStyle(first) && beforeFirst.HasTheSameFontUnderlineStyle(first) && beforeFirst.HasTheSameFontEffect(first) && !Symenex.NaturalLanguageProcessor.MicroDictionaries.Shared.USCitationsNameSignals.Contains(beforeFirst.Text) || afterLatest != null && afterLatest.LineNumber == latest.LineNumber && afterLatest.HasTheSameFontStyle(latest) && afterLatest.HasTheSameFontUnderlineStyle(latest) && afterLatest.HasTheSameFontEffect(latest))
                    {
                        foreach (ISequentialTokenPlus j in partyName)
                        {
                            j.RemoveCategories("NameOfCaseParty");
                        }
                    }
                }


                partyName.Clear();
            }
        }

        /// <summary>
        /// Looks up single-word party texts across documentTokens using a tree whose entries carry
        /// no category, then tags each found token NameOfCaseParty. When
        /// partyNameRequiredCategories is given, tokens lacking those categories are dropped
        /// instead. MarkPartyNames passes none, so every found token is tagged.
        /// </summary>
        private static System.Collections.Generic.List<ISequentialTokenPlus> MarkPartyNamesSingleTokens(System.Collections.Generic.List<ISequentialTokenPlus> documentTokens, System.Collections.Generic.List<System.Collections.Generic.List<string>> nameOfTheCasePartiesList, System.Collections.Generic.HashSet<string> partyNameRequiredCategories = null)
        {
            var tree = new Symenex.DocumentAnalysis.Core.Common.TextTreeNode();
            #region Build a tree

            foreach (var item in nameOfTheCasePartiesList)
            {

                MergeStringListIntoTriggers(tree, item, new System.Collections.Generic.HashSet<string>(),
                                            pluralPossessive: false,
                                            stripTextOfParenthesizedBracketedEss: false,
                                            singularizeText: false,
                                            returnSingularPlurals: false,
                                            checkCanBeMadePossesive: false);
            }
            #endregion

            var tokens = new System.Collections.Generic.List<ISequentialTokenPlus>();
            int matchedCount = 0;
            Symenex.DocumentAnalysis.Core.Common.Plus.TokenSequenceMatcherPlus.MarkTriggersAndPopulateTokens(documentTokens, tree, tokens, false, ref matchedCount);

            if (tokens != null)
            {
                // Walks backward so RemoveAt does not shift the tokens still to be visited.
                for (int i = tokens.Count - 1; i >= 0; i--)
                {
                    var token = tokens[i];
                    if (partyNameRequiredCategories != null)
                    {
                        if (token.HasCategory(partyNameRequiredCategories))
                        {
                            token.AddCategories("NameOfCaseParty");
                        }
                        else
                        {
                            tokens.RemoveAt(i);
                        }
                    }
                    else
                    {
                        token.AddCategories("NameOfCaseParty");
                    }
                }
            }

            return tokens;
        }

        /// <summary>
        /// Multi-word counterpart: here the category is attached to the tree entries rather than
        /// added to the found tokens afterwards. partyNameRequiredCategories is forwarded as
        /// addTokensWithTheseCategoriesOnly and is null from the shown caller.
        /// </summary>
        private static System.Collections.Generic.List<ISequentialTokenPlus> MarkPartyNames(System.Collections.Generic.List<ISequentialTokenPlus> documentTokens, System.Collections.Generic.List<System.Collections.Generic.List<string>> nameOfTheCasePartiesList, System.Collections.Generic.HashSet<string> partyNameRequiredCategories = null)
        {
            var tree = new Symenex.DocumentAnalysis.Core.Common.TextTreeNode();
            #region Build a tree

            foreach (var item in nameOfTheCasePartiesList)
            {

                MergeStringListIntoTriggers(tree, item, new System.Collections.Generic.HashSet<string> { "NameOfCaseParty" },
                                            pluralPossessive: false,
                                            stripTextOfParenthesizedBracketedEss: false,
                                            singularizeText: false,
                                            returnSingularPlurals: false,
                                            checkCanBeMadePossesive: false);
            }
            #endregion

            var tokens = new System.Collections.Generic.List<ISequentialTokenPlus>();
            int matchedCount = 0;
            Symenex.DocumentAnalysis.Core.Common.Plus.TokenSequenceMatcherPlus.MarkTriggersAndPopulateTokens(
                triggerTokens: documentTokens, 
                triggers: tree, 
                tokens: tokens, 
                ignorePunctuation: false, 
                categoryId: ref matchedCount, 
                addTokensWithTheseCategoriesOnly: partyNameRequiredCategories);

            return tokens;
        }
        /// <summary>
        /// Flattens the contiguous sub-sequences of every party into one list, grouped party by
        /// party.
        /// </summary>
        private System.Collections.Generic.List<System.Collections.Generic.List<string>> CreateContinuousCombinations(System.Collections.Generic.List<System.Collections.Generic.List<string>> nameOfTheCasePartiesList)
        {
            var nameOfTheCasePartiesListToReturn = new System.Collections.Generic.List<System.Collections.Generic.List<string>>();
            foreach (var item in nameOfTheCasePartiesList)
            {
                nameOfTheCasePartiesListToReturn.AddRange(CreateContinuousCombinations(item));
            }
            return nameOfTheCasePartiesListToReturn;
        }
        /// <summary>
        /// Produces each contiguous word run of a party, shortest first. It skips runs that start
        /// with a preposition, a citation signal, or a lone punctuation, separator, lowercase or
        /// hyphen character, and runs made of a single one-character token. It drops runs that end
        /// with a preposition or such a character. Example: ["Acme","of","Ohio"] yields [Acme],
        /// [Ohio] and [Acme, of, Ohio].
        /// </summary>
        private System.Collections.Generic.List<System.Collections.Generic.List<string>> CreateContinuousCombinations(System.Collections.Generic.List<string> nameOfCaseParty)
        {
            var partsListToReturn = new System.Collections.Generic.List<System.Collections.Generic.List<string>>();
            for (int combinationLength = 1;
                combinationLength <= nameOfCaseParty.Count;
                combinationLength++)
            {
                for (int startTokenIndex = 0;
                    startTokenIndex <= nameOfCaseParty.Count - combinationLength;
                    startTokenIndex++)
                {
                    // A list rejected at its first token is left empty and reused by the next
                    // start, so the result may end with an empty list.
                    if (partsListToReturn.Count == 0 || partsListToReturn[partsListToReturn.Count - 1].Count > 0)
                    {
                        partsListToReturn.Add(new System.Collections.Generic.List<string>());
                    }
                    for (int tokenIdex = startTokenIndex;
                        tokenIdex < startTokenIndex + combinationLength;
                        tokenIdex++)
                    {
                        string currentToken = nameOfCaseParty[tokenIdex];

                        if (tokenIdex == startTokenIndex && (combinationLength == 1 && currentToken.Length == 1 || _prepositionsDictionary.Contains(currentToken) || currentToken.Length == 1 && (char.IsPunctuation(currentToken[0]) || char.IsSeparator(currentToken[0]) || char.IsLower(currentToken[0]) || Common.Characters.HashsetHyphens.Contains(currentToken[0])) || Symenex.NaturalLanguageProcessor.MicroDictionaries.Shared.USCitationsNameSignals.Contains(currentToken)))
                        {
                            break;
                        }

                        if (tokenIdex == startTokenIndex + combinationLength - 1)
                        {
                            if (_prepositionsDictionary.Contains(currentToken) || currentToken.Length == 1 && (char.IsPunctuation(currentToken[0]) || char.IsSeparator(currentToken[0]) || char.IsLower(currentToken[0]) || Common.Characters.HashsetHyphens.Contains(currentToken[0])))
                            {
                                // A partly filled list is removed outright, unlike a first-token
                                // rejection, which leaves the list empty for reuse.
                                partsListToReturn.RemoveAt(partsListToReturn.Count - 1);
                                break;
                            }
                        }
                        partsListToReturn[partsListToReturn.Count - 1].Add(currentToken);
                    }
                }
            }

            return partsListToReturn;
        }

    }
}
