/*
 * Finds later occurrences of defined terms in a tokenized document and sorts them into term
 * instances and inconsistent-capitalization findings. ProcessTokens walks the sorted definitions
 * twice: first an exact, case-sensitive pass over multi-word definitions without signs, then a
 * case-insensitive pass over all of them. Each pass hands every definition to ProcessDefinition.
 * ProcessDefinition either reuses results cached under the definition's text key, or scans seed
 * tokens that start with a plural or possessive form of the definition's first word and matches
 * the remaining words token by token. Matched tokens are tagged with categories that keep them out
 * of later scans, so the order of definitions decides which definition claims a span.
 */
using System;
using Symenex.NaturalLanguageProcessor;
using System.Collections.Generic;
using System.Linq;
using Symenex.DocumentAnalysis.Core.Common;
using static Symenex.DocumentAnalysis.Core.Common.Characters;
using Symenex.DocumentAnalysis.Core.Common.Plus;
using Symenex.DocumentAnalysis.Core.Helpers;

namespace Symenex.DocumentAnalysis.Core.Terms.Instances
{
    internal static class TermsInstancesMatcher
    {
        /// <summary>
        /// Sorts allDefinitions in place, and as matches are found it adds to the definitions'
        /// Children and to the tokens' categories. seedDataSortByText maps a token text to the
        /// candidate tokens carrying that text; only the entries for first-word forms are read.
        /// Returns both collected lists wrapped in a TermInstanceMatcherResult.
        /// </summary>
        internal static TermInstanceMatcherResult ProcessTokens(Dictionary<string, List<ISequentialTokenPlus>> seedDataSortByText, List<TokenResult> allDefinitions)
        {
            // inconsistentCaps receives one group result per definition search that found
            // differently capitalized occurrences or hit the capitalization cache; termInstances
            // receives every allowed, correctly cased instance.
            var inconsistentCaps = new List<TokenResult>();
            var termInstances = new List<TokenResult>();
            // Caches shared by both passes and all definitions, keyed by the text key each
            // ProcessDefinition call uses. A later definition with the same key skips the scan and
            // re-filters the cached results instead. tRTokenCache holds correctly cased matches
            // and tRTokenICapCache the inconsistently capitalized ones.
            var tRTokenCache = new Dictionary<string, List<TokenResult>>();
            var tRTokenICapCache = new Dictionary<string, List<TokenResult>>();
            // The sort order matters because tokens tagged by an earlier definition are skipped as
            // candidates, and they also block continuation for later definitions.
            allDefinitions.Sort(Comparisons.GetCompareTokenResultTitleLengthDesc());

            Dictionary<TokenResult, string> allDefinitionsCombinedText = GetCombinedTextForDefinitions(allDefinitions);

            // Every definition's combined text, handed to each DefinitionForm alongside that
            // definition's own tokens.
            var allDefinitionsTextCollection = allDefinitionsCombinedText.Values.ToList();
            for (int i = 0; i < allDefinitions.Count; i++)
            {
                TokenResult termDefinition = allDefinitions[i];
                // Definitions whose first token is tagged TermDefinitionALike are not searched for
                // in either pass.
                if (termDefinition.TextSources[0].Tokens[0].HasCategory("TermDefinitionALike")) { continue; }

                var resultToCache = new List<TokenResult>();
                var resultToCacheICap = new List<TokenResult>();
                TokenResult tokensResultICap = null;

                var definitionTokensReal = new List<IToken>(termDefinition.TextSources[0].Tokens);
                // The exact pass handles only definitions of two or more tokens; single-token
                // definitions are left to the second pass.
                if (definitionTokensReal.Count < 2) { continue; }

                var definitionTextReal = allDefinitionsCombinedText[termDefinition];
                var definitionTextKeyReal = FormsHelper.RemoveSigns(definitionTextReal);
                // True when RemoveSigns shortened the text, meaning the definition contains at
                // least one character it strips; such definitions skip the exact pass entirely.
                var definitionHasNonWordCharacters = definitionTextReal.Length != definitionTextKeyReal.Length;

                // Cache key for this pass, built with RemovePluralAndPossessive rather than the
                // GetStandardizedTextKey used in the second pass.
                var definitionTextKey = NaturalWordHelper.RemovePluralAndPossessive(definitionTextReal);
                var definitionForm = new DefinitionForm(allDefinitionsTextCollection, definitionTokensReal, definitionTextReal, definitionHasNonWordCharacters);
                // Per-definition verdict cache for IsAllowed, keyed by instance text. It is
                // ordinal here, so instance texts that differ only in case are judged separately,
                // in line with the case-sensitive search.
                var localCacheResults = new Dictionary<string, bool>(StringComparer.Ordinal);

                if (!definitionHasNonWordCharacters)
                {
                    // exactMatch true makes ProcessDefinition compare token text ordinally, so
                    // only identically cased sequences are recorded in this pass. The same token
                    // list serves as both the searched tokens and the real tokens.
                    ProcessDefinition(termDefinition, definitionTextKey, definitionTextReal, definitionForm, 
                        localCacheResults, definitionTokensReal, definitionTokensReal, seedDataSortByText, tRTokenCache, tRTokenICapCache, 
                        ref tokensResultICap, inconsistentCaps, termInstances, resultToCache, resultToCacheICap, true);
                }
            }

                // Second pass over every definition with at least one token, matched
                // case-insensitively so that differently capitalized occurrences can be reported.
                // Spans tagged as instances in the first pass are no longer candidates.
                for (int i = 0; i < allDefinitions.Count; i++)
                {
                    TokenResult termDefinition = allDefinitions[i];
                    if (termDefinition.TextSources[0].Tokens[0].HasCategory("TermDefinitionALike")) { continue; }

                    var resultToCache = new List<TokenResult>();
                    var resultToCacheICap = new List<TokenResult>();
                    TokenResult tokensResultICap = null;

                    var definitionTokens = new List<IToken>(termDefinition.TextSources[0].Tokens);
                    // Unlike the first pass, single-token definitions are searched here.
                    if (definitionTokens.Count == 0) { continue; }  

                    var definitionTextReal = allDefinitionsCombinedText[termDefinition];
                    var definitionTextKeyReal = FormsHelper.RemoveSigns(definitionTextReal);
                    var definitionHasNonWordCharacters = definitionTextReal.Length != definitionTextKeyReal.Length;
                    // Standardized key built from the tokens; it is the cache key for the first
                    // ProcessDefinition call below.
                    var definitionTextKey = NaturalWordHelper.GetStandardizedTextKey(definitionTokens, null);
                
                    List<IToken> definitionTokensNoCharacters;
                    // Sign tokens listed in TrademarkCopyRightEtcStrings are dropped, so the
                    // definition can match text written without them.
                    if (definitionHasNonWordCharacters)
                    {
                        definitionTokensNoCharacters = new List<IToken>();
                        foreach (var token in definitionTokens) { if (!TrademarkCopyRightEtcStrings.Contains(token.Text)) { definitionTokensNoCharacters.Add(token); } }
                    }
                    else
                    {
                        definitionTokensNoCharacters = definitionTokens;
                    }

                    var definitionForm = new DefinitionForm(allDefinitionsTextCollection, definitionTokens, definitionTextReal, definitionHasNonWordCharacters);
                    // Case-insensitive here, so one verdict is reused for instances whose text
                    // differs only in capitalization.
                    var localCacheResults = new Dictionary<string, bool>(StringComparer.OrdinalIgnoreCase);

                    // Skipped when the definition consisted only of sign tokens.
                    if (definitionTokensNoCharacters.Count > 0)
                    {
                        ProcessDefinition(termDefinition, definitionTextKey, definitionTextReal, definitionForm,
                            localCacheResults, definitionTokensNoCharacters, definitionTokens, seedDataSortByText, tRTokenCache, tRTokenICapCache, ref tokensResultICap,
                            inconsistentCaps, termInstances, resultToCache, resultToCacheICap);
                    }

                    // A definition with signs is searched a second time with all its tokens, keyed
                    // by its full text, unless it ends in a sign token. That case is already
                    // covered, because ProcessDefinition appends a sign token that directly
                    // follows a matched span.
                    if (definitionHasNonWordCharacters)
                    {
                        var lastDefinitionToken = definitionTokens[definitionTokens.Count - 1];
                        if (!TrademarkCopyRightEtcStrings.Contains(lastDefinitionToken.Text))
                        {
                            // Reset so this search starts its own inconsistent-capitalization
                            // group instead of extending the one the previous call already put
                            // into inconsistentCaps.
                            tokensResultICap = null;
                            // resultToCache and resultToCacheICap are the same list objects the
                            // previous call used, so any cache entries either call writes refer to
                            // lists that hold the results of both calls.
                            ProcessDefinition(termDefinition, definitionTextReal, definitionTextReal, definitionForm,
                                localCacheResults, definitionTokens, definitionTokens, seedDataSortByText, tRTokenCache, tRTokenICapCache, ref tokensResultICap, 
                                inconsistentCaps, termInstances, resultToCache, resultToCacheICap);
                        }
                    }
                }

            return new TermInstanceMatcherResult(termInstances, inconsistentCaps);
        }

        /// <summary>
        /// Maps each definition to its first text source's tokens joined by single spaces; for
        /// example, the tokens Service, Level, Agreement give "Service Level Agreement".
        /// Dictionary.Add throws if the same definition appears twice in the list.
        /// </summary>
        internal static Dictionary<TokenResult, string> GetCombinedTextForDefinitions(List<TokenResult> allDefinitions)
        {
            var stringCollection = new Dictionary<TokenResult, string>();
            foreach (var definition in allDefinitions) { stringCollection.Add(definition, definition.TextSources[0].Tokens.GetCombinedText(" ")); }
            return stringCollection;
        }

        /// <summary>
        /// Collects instances for one definition. definitionTokens are matched against the
        /// document, definitionTokensReal become the anchor of an inconsistent-capitalization
        /// group, and definitionTextKey is the cache key. tokensResultICap is created on the first
        /// inconsistent match and reused for the rest of the call.
        /// </summary>
        private static void ProcessDefinition(TokenResult termDefinition, string definitionTextKey, string definitionTextReal, DefinitionForm definitionForm, Dictionary<string, bool> localCacheResults,
            List<IToken> definitionTokens, List<IToken> definitionTokensReal, Dictionary<string, List<ISequentialTokenPlus>> seedDataSortByText,
            Dictionary<string, List<TokenResult>> tRTokenCache, Dictionary<string, List<TokenResult>> tRTokenICapCache, ref TokenResult tokensResultICap, List<TokenResult> inconsistentCaps, List<TokenResult> termInstances,
            List<TokenResult> resultToCache, List<TokenResult> resultToCacheICap, bool exactMatch = false)
        {
            var tokenCount = definitionTokens.Count;
            var foundResult = false;

            List<TokenResult> tRList;
            var foundMatch = tRTokenCache.TryGetValue(definitionTextKey, out tRList);
            List<TokenResult> tRICList;
            var foundMatchCap = tRTokenICapCache.TryGetValue(definitionTextKey, out tRICList);
            // A cache hit on either key skips the seed-data scan entirely. The cached results were
            // produced for an earlier definition with the same key, so each one is filtered again
            // against this definition's form.
            if (foundMatch || foundMatchCap)
            {
                if (foundMatch)
                {
                    if (termDefinition.Children == null) { termDefinition.Children = new List<ITokenResult>(); }
                    foreach (var tR in tRList)
                    {
                        // Cached matches are stored whether or not they were allowed for the
                        // definition that found them, so this check decides afresh for the current
                        // definition.
                        if (IsAllowedInstance(definitionForm, localCacheResults, tR.Tokens))
                        {
                            foreach (var token in tR.Tokens) { token.AddCategories(SpecializedTokenCategories.TermInstance); }
                            termDefinition.Children.Add(tR);
                            termInstances.Add(tR);
                        }
                    }
                }
                if (foundMatchCap)
                {
                    // A new group result per hit, anchored on the definition's own text sources;
                    // it is added to inconsistentCaps even when no cached entry survives the
                    // filters.
                    var tokensResultICapMatch = new TokenResult(new List<ITokenResultPhrase>(), MicroEngineGroupNames.GroupsByGroup[EGroupName.TermNameInconsistentCapitalization].GroupNameId, null, null)
                        { MessageTitle = termDefinition.MessageTitle, Message = termDefinition.Message, EngineName = MicroEngineGroupNames.GroupsByGroup[EGroupName.TermNameInconsistentCapitalization].EngineName, TextSources = termDefinition.TextSources, Children = new List<ITokenResult>(), Severity = TokenResultSeverity.Info };
                    foreach (var tR in tRICList)
                    {
                        var allowedInstance = IsAllowedInstance(definitionForm, localCacheResults, tR.Tokens);
                        // Lowercase occurrences that sit close to the definition itself, as judged
                        // by CheckIfCandidateLooksLikePartOfTermsDefinition, are dropped.
                        if (allowedInstance) { allowedInstance = !CheckIfCandidateLooksLikePartOfTermsDefinition(termDefinition, tR.Tokens.ToList()); }
                        if (allowedInstance) { tokensResultICapMatch.Children.Add(tR); }
                    }

                    tokensResultICap = tokensResultICapMatch;
                    inconsistentCaps.Add(tokensResultICapMatch);
                }
                foundResult = true;
            }
            if (!foundResult)
            {
                // Scan path: candidate starting tokens come from seed data under every plural and
                // possessive form of the definition's first word.
                if (tokenCount > 0)
                {
                    var formsOfFirstToken = new List<string>(new PluralPossessiveHelper(definitionTokens[0].Text, true, true, true, false));
                    foreach (var pluralPossessiveForm in formsOfFirstToken)
                    {
                        if (seedDataSortByText.ContainsKey(pluralPossessiveForm))
                        {
                            var tokenCandidates = seedDataSortByText[pluralPossessiveForm];
                            if (tokenCandidates != null && tokenCandidates.Count != 0)
                            {
                                foreach (var candidateToken in tokenCandidates)
                                {
                                    // Candidates already claimed as a definition, a definition
                                    // description or an instance (exact or alike), or excluded
                                    // from results, are never starting points.
                                    if (!candidateToken.HasCategory(SpecializedTokenCategories.TermDefinition, SpecializedTokenCategories.TermDefinitionALike,
                                        SpecializedTokenCategories.TermInstance, SpecializedTokenCategories.TermInstanceALike, SpecializedTokenCategories.TermDefinitionDescription) && !candidateToken.HasCategory(SpecializedTokenCategories.ExcludedFromResults))
                                    {
                                        // State for matching one candidate. termInstance and
                                        // termInstanceTokens collect the same matched tokens in
                                        // two list types, while upperCaseOK, hasUpperCase and the
                                        // analog flags track whether case differences come from a
                                        // run of uppercase tokens.
                                        var matchOK = true;
                                        var termInstance = new List<ISequentialToken>();
                                        var termInstanceTokens = new List<IToken>();
                                        ISequentialTokenPlus definitionToken = candidateToken;
                                        var upperCaseOK = true;
                                        var hasPreviousAnalog = false;
                                        var hasNextAnalog = false;
                                        var hasUpperCase = false;
                                        ISequentialTokenPlus instanceToken;
                                        for (int i = 0; i < tokenCount; i++) //Take first token candidate and try to match text sequentially to all tokens
                                        {
                                            var definitionTerm = definitionTokens[i];
                                            // Cheap rejection before forms are built: first
                                            // letters are compared ignoring case, so lessor
                                            // against Lessor passes here while Buyer against
                                            // Lessee fails.
                                            if (!string.IsNullOrEmpty(definitionToken.Text) && !string.IsNullOrEmpty(definitionTerm.Text) && char.ToUpperInvariant(definitionToken.Text[0]) != char.ToUpperInvariant(definitionTerm.Text[0]))
                                            {
                                                matchOK = false;
                                                break;
                                            }

                                            // Each definition word may appear in plural or
                                            // possessive form in the text, so every form is
                                            // compared with the candidate.
                                            var pluralPossessiveFormsDefinitionTerm = new List<string>(new PluralPossessiveHelper(definitionTerm.Text, true, true, true, false));

                                            var foundMatch1 = false;

                                            foreach (var pluralPossessiveFormDefinitionTerm in pluralPossessiveFormsDefinitionTerm)
                                            {
                                                // In the exact pass the comparison is ordinal, so a
                                                // match means identical text and the case-difference
                                                // branch below is never taken. In the second pass a
                                                // case-insensitive match is then checked for case
                                                // separately.
                                                if (definitionToken != null &&
                                                    string.Compare(pluralPossessiveFormDefinitionTerm, definitionToken.Text, exactMatch ? StringComparison.Ordinal : StringComparison.OrdinalIgnoreCase) == 0)
                                                {
                                                    foundMatch1 = true;

                                                    if (upperCaseOK)
                                                    {
                                                        // The text matches only when case is ignored. This
                                                        // is acceptable only if the candidate is tagged
                                                        // Uppercase and sits in an uppercase run: for the
                                                        // first word the previous token on the same line, or
                                                        // for the last word the next one, must also be
                                                        // Uppercase. For example, LICENSED SOFTWARE preceded
                                                        // on its line by an uppercase token keeps
                                                        // upperCaseOK, while "Licensed software" does not.
                                                        if (string.Compare(pluralPossessiveFormDefinitionTerm, definitionToken.Text, StringComparison.Ordinal) != 0)
                                                        {
                                                            if (definitionToken.HasCategory(SpecializedTokenCategories.Uppercase))
                                                            {
                                                                hasUpperCase = true;
                                                                if (i == 0 && definitionToken.Previous != null && definitionToken.Previous.LineNumber == definitionToken.LineNumber &&  
                                                                    definitionToken.Previous.HasCategory(SpecializedTokenCategories.Uppercase)) { hasPreviousAnalog = true; }
                                                                if (i == tokenCount - 1 && definitionToken.Next != null && definitionToken.Next.LineNumber == definitionToken.LineNumber && 
                                                                    definitionToken.Next.HasCategory(SpecializedTokenCategories.Uppercase)) { hasNextAnalog = true; }
                                                                if (hasPreviousAnalog || hasNextAnalog) { break; }
                                                                upperCaseOK = false;
                                                                break;
                                                            }
                                                            upperCaseOK = false;
                                                            break;
                                                        }
                                                        // Identical text is still rejected when an earlier
                                                        // word matched only through the Uppercase tag and
                                                        // this word is not uppercase. For example, in
                                                        // "LICENSED Software" the first word sets
                                                        // hasUpperCase and the second then clears
                                                        // upperCaseOK.
                                                        if (!(!definitionToken.HasCategory(SpecializedTokenCategories.Uppercase) && hasUpperCase)) { break; }
                                                        upperCaseOK = false;
                                                        break;
                                                    }
                                                }
                                            }

                                            // A matched word is appended and matching moves to the
                                            // token returned by SearchCriteria.SelectNextToken.
                                            // The match succeeds once all definition words are
                                            // consumed, even if no token follows the last one.
                                            if (foundMatch1)
                                            {
                                                termInstance.Add(definitionToken);
                                                termInstanceTokens.Add(definitionToken);
                                                definitionToken = SearchCriteria.SelectNextToken(definitionToken, true, false);
                                                if (definitionToken != null)
                                                {
                                                    if (i + 1 < tokenCount)
                                                    {
                                                        // The next word may not already belong to a
                                                        // definition or an instance, so spans never overlap
                                                        // existing ones.
                                                        if (definitionToken.HasCategory(SpecializedTokenCategories.TermDefinition, SpecializedTokenCategories.TermDefinitionALike, SpecializedTokenCategories.TermInstance))
                                                        {
                                                            matchOK = false;
                                                            break;
                                                        }
                                                        continue;
                                                    }
                                                    break;
                                                }
                                                if (i >= tokenCount - 1)
                                                {
                                                    break;
                                                }
                                                // The tokens ran out before all definition words
                                                // were matched.
                                                matchOK = false;
                                                break;
                                            }
                                            // No form of this definition word equals the candidate
                                            // token.
                                            matchOK = false;
                                            break;
                                        }

                                        if (matchOK)
                                        {
                                            if (upperCaseOK && hasUpperCase && !hasNextAnalog && !hasPreviousAnalog) { upperCaseOK = false; }
                                            // Case differences are forgiven when the whole
                                            // sentence is uppercase, or when every token before
                                            // the instance on its line is tagged NumberingTyped.
                                            if (!upperCaseOK && (Shared.SentenceIsUppercase(termInstance[0]) || OneOrMorePrecedingTokensAllWithCategory(termInstance, SpecializedTokenCategories.NumberingTyped))) { upperCaseOK = true; }
                                            // Proceed if the case is acceptable. Otherwise proceed
                                            // only if the match does not look like part of the
                                            // definition and escapes the exclusion test, which
                                            // rejects it when every token reports the two
                                            // exclusion categories and some non-preposition token
                                            // is a lowercase word.
                                            if (upperCaseOK ||
                                                (!CheckIfCandidateLooksLikePartOfTermsDefinition(termDefinition, termInstance) 
                                                && (!termInstanceTokens.HasCategories(SpecializedTokenCategories.TermInconsistentCapsCandidateExclusion, SpecializedTokenCategories.TermInconsistentCapsPhraseExclusion)
                                                || !termInstanceTokens.HasConditionalCategories(SpecializedTokenCategories.Preposition, new[] { SpecializedTokenCategories.Word, SpecializedTokenCategories.Lowercase }))))
                                            {
                                                // A sign token attached to the last matched word
                                                // with no whitespace between them is taken into the
                                                // instance.
                                                instanceToken = termInstanceTokens[termInstanceTokens.Count - 1] as ISequentialTokenPlus;
                                                if (instanceToken != null && !instanceToken.HasWhiteSpaceAfter && instanceToken.Next != null)
                                                {
                                                    var nextToken = instanceToken.Next;
                                                    if (nextToken != null && TrademarkCopyRightEtcStrings.Contains(nextToken.Text))
                                                    {
                                                        termInstanceTokens.Add(nextToken);
                                                        if (termInstance.Count > 0) { termInstance.Add(nextToken); }
                                                    }
                                                }

                                                // A correctly cased instance is cached even when
                                                // IsAllowedInstance rejects it for this definition,
                                                // because a later definition sharing the key filters
                                                // the cached list with its own form.
                                                if (upperCaseOK)
                                                {
                                                    if (termInstance.Count > 0)
                                                    {
                                                        var tokenResult = new TokenResult(termInstance.Cast<IToken>().ToList(), termDefinition.GroupNameId, null, null) { MessageTitle = termDefinition.MessageTitle, Message = termDefinition.Message, Text = definitionTextReal, EngineName = termDefinition.EngineName };
                                                        if (IsAllowedInstance(definitionForm, localCacheResults, termInstance))
                                                        {
                                                            // The TermInstance tag makes these tokens ineligible
                                                            // as candidates and as continuations for every later
                                                            // definition.
                                                            foreach (var token in termInstanceTokens) { token.AddCategories(SpecializedTokenCategories.TermInstance); }

                                                            if (termDefinition.Children == null) { termDefinition.Children = new List<ITokenResult>(); }
                                                            termDefinition.Children.Add(tokenResult);
                                                            termInstances.Add(tokenResult);
                                                        }
                                                        resultToCache.Add(tokenResult);
                                                    }
                                                }
                                                else if (!exactMatch)
                                                {
                                                    foreach (var token in termInstanceTokens) { token.AddCategories(SpecializedTokenCategories.TermInstanceALike); }
                                                    var tokensResultICapMatch = tokensResultICap;
                                                    // The group is created once per call, on the first
                                                    // inconsistent match, and every allowed occurrence
                                                    // is added under it as a child node.
                                                    if (tokensResultICapMatch == null)
                                                    {
                                                        tokensResultICapMatch = new TokenResult(new List<ITokenResultPhrase>(), MicroEngineGroupNames.GroupsByGroup[EGroupName.TermNameInconsistentCapitalization].GroupNameId, null, null)
                                                            { MessageTitle = termDefinition.MessageTitle, Message = termDefinition.Message, Text = definitionTextReal, EngineName = MicroEngineGroupNames.GroupsByGroup[EGroupName.TermNameInconsistentCapitalization].EngineName, Severity = TokenResultSeverity.Info};
                                                        // Anchor phrase holding the definition's full
                                                        // tokens, signs included, so the group points back
                                                        // at the definition.
                                                        var tokenSourcePhrase = new TokenResultPhrase { Tokens = definitionTokensReal, Anchor = true };
                                                        tokensResultICapMatch.TextSources.Add(tokenSourcePhrase);
                                                        tokensResultICap = tokensResultICapMatch;
                                                    }

                                                    var nodeToken = new TokenResult(new List<ITokenResultPhrase>(), MicroEngineGroupNames.GroupsByGroup[EGroupName.TermNameInconsistentCapitalization].GroupNameId, null, null)
                                                        { MessageTitle = termDefinition.MessageTitle, Message = termDefinition.Message, Text = definitionTextReal, EngineName = MicroEngineGroupNames.GroupsByGroup[EGroupName.TermNameInconsistentCapitalization].EngineName, Severity = TokenResultSeverity.Info};
                                                    // Non-anchor phrase holding the occurrence's tokens,
                                                    // including any attached sign token.
                                                    var sourcePhrase = new TokenResultPhrase { Tokens = termInstanceTokens, Anchor = false };
                                                    nodeToken.TextSources.Add(sourcePhrase);

                                                    if (IsAllowedInstance(definitionForm, localCacheResults, termInstanceTokens))
                                                    {
                                                        if (tokensResultICapMatch.Children == null) { tokensResultICapMatch.Children = new List<ITokenResult>(); }
                                                        tokensResultICapMatch.Children.Add(nodeToken);
                                                    }

                                                    // Cached whether or not it was allowed, just like
                                                    // correctly cased matches.
                                                    resultToCacheICap.Add(nodeToken);
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
                // The group is added only here, after all candidates have been tried, so one scan
                // yields at most one group.
                if (tokensResultICap != null) { inconsistentCaps.Add(tokensResultICap); }
            }

            // Nothing is stored when the scan found nothing, so a later definition with the same
            // key scans again.
            if (resultToCache.Count == 0 && resultToCacheICap.Count == 0) { return; }
            if (resultToCache.Count > 0) { tRTokenCache[definitionTextKey] = resultToCache; }
            if (resultToCacheICap.Count > 0) { tRTokenICapCache[definitionTextKey] = resultToCacheICap; }
        }

        // ReSharper disable once InconsistentNaming
        private static bool CheckIfCandidateLooksLikePartOfTermsDefinition(TokenResult termDefinition, List<ISequentialToken> listTokenIds)
        {
            // Only lowercase candidates can be dismissed as part of the definition, and the check
            // needs both first tokens to be sequential tokens from the same document.
            if (listTokenIds.IsLowercase())
            {
                var defTokenObject = termDefinition.TextSources.First().Tokens.FirstOrDefault() as ISequentialTokenPlus; 
                if (defTokenObject != null)
                {
                    var instTokenObject = listTokenIds.FirstOrDefault() as ISequentialTokenPlus;
                    if (instTokenObject == null) { return false; }
                    
                    if (defTokenObject.DocumentId != instTokenObject.DocumentId) { return false; }
                    // For the TermNamePossessive group, the candidate counts as part of the
                    // definition when it shares the definition's line and sentence.
                    if (termDefinition.GroupNameId == MicroEngineGroupNames.GroupsByGroup[EGroupName.TermNamePossessive].GroupNameId)
                    {
                        if (defTokenObject.LineNumber == instTokenObject.LineNumber && defTokenObject.SentenceNumber == instTokenObject.SentenceNumber)
                        {return true; }
                    } 
                    else
                    if (termDefinition.GroupNameId == MicroEngineGroupNames.GroupsByGroup[EGroupName.TermNameFormat].GroupNameId)
                    {
                        // For the TermNameFormat group, sharing the line is enough. Otherwise the
                        // first tokens of both lines are compared, and lying in the same row of
                        // the same table also counts, for example a term in one cell and its
                        // lowercase use in another cell of that row.
                        if (defTokenObject.LineNumber == instTokenObject.LineNumber) { return true; }
                        var firstLineDefinitionToken = Shared.FindFirstTokenInLine(defTokenObject);
                        var firstLineInstanceToken = Shared.FindFirstTokenInLine(instTokenObject);
                        if (firstLineDefinitionToken.TableCell != null && firstLineInstanceToken.TableCell != null && firstLineDefinitionToken.TableCell.TableId == firstLineInstanceToken.TableCell.TableId &&
                            firstLineDefinitionToken.TableCell.Row == firstLineInstanceToken.TableCell.Row) { return true; }
                    }
                }
            }
            // Any other group, a candidate that is not lowercase, or missing token data gives
            // false, so the candidate is kept.
            return false;
        }

        /// <summary>
        /// Both overloads wrap the tokens in an InstanceForm tied to the definition's form and
        /// defer to IsAllowed. This one takes plain tokens from cached or built results; the other
        /// takes the sequential tokens collected during the scan.
        /// </summary>
        private static bool IsAllowedInstance(DefinitionForm definitionForm, Dictionary<string, bool> localCacheResults, List<IToken> listSequentialTokens)
        {
            var instanceForm = new InstanceForm(listSequentialTokens, definitionForm);
            return IsAllowed(localCacheResults, instanceForm);
        }

        private static bool IsAllowedInstance(DefinitionForm definitionForm, Dictionary<string, bool> localCacheResults, IEnumerable<ISequentialToken> listTokenIds)
        {
            var instanceForm = new InstanceForm(listTokenIds, definitionForm);
            return IsAllowed(localCacheResults, instanceForm);
        }

        /// <summary>
        /// Memoizes InstanceForm.IsAllowedForm by InstanceText. The cache is created per definition
        /// in ProcessTokens, so a verdict is reused only for the same definition form, and its
        /// comparer decides whether texts that differ only in case share a verdict.
        /// </summary>
        private static bool IsAllowed(Dictionary<string, bool> localCacheResults, InstanceForm instanceForm)
        {
            bool results;
            if (!localCacheResults.TryGetValue(instanceForm.InstanceText, out results))
            {
                results = instanceForm.IsAllowedForm();
                localCacheResults.Add(instanceForm.InstanceText, results);
            }
            return results;
        }

        // ReSharper disable once InconsistentNaming
        private static bool OneOrMorePrecedingTokensAllWithCategory(IEnumerable<ISequentialToken> termInstance, string category)
        {
            // True only if the instance's first token has at least one earlier token on the same
            // line and every earlier token on that line carries the category. A previous token on
            // another line, or none at all, gives false.
            var oneOrMorePrecedingTokensAllHaveCategory = false;
            if (termInstance != null)
            {
                var firstTokenInstance = termInstance.FirstOrDefault();
                if (firstTokenInstance != null && firstTokenInstance.Previous != null && firstTokenInstance.Previous.LineNumber == firstTokenInstance.LineNumber)
                {
                    var token = firstTokenInstance.Previous;
                    // Walks backwards until the line changes or no token precedes, returning false
                    // at the first token without the category.
                    do
                    {
                        if (!token.HasCategory(category)) { return false; }
                        token = token.Previous;
                    } while (token != null && token.LineNumber == firstTokenInstance.LineNumber);
                    oneOrMorePrecedingTokensAllHaveCategory = true;
                }
            }
            return oneOrMorePrecedingTokensAllHaveCategory;
        }

        /// <summary>
        /// True when at least one token lacking ifNotCategory passes token.HasCategories for
        /// thenMustHaveCategories; null or empty lists give false. The caller uses it to ask
        /// whether any non-preposition token is a lowercase word.
        /// </summary>
        private static bool HasConditionalCategories(this List<IToken> tokens, string ifNotCategory, string[] thenMustHaveCategories)
        {
            if (tokens == null) { return false; }
            if (tokens.Count == 0) { return false; }
            var result = false;
            foreach (var token in tokens)
            {
                if (!token.HasCategory(ifNotCategory))
                {
                    if (token.HasCategories(thenMustHaveCategories))
                    {
                        result = true;
                        break;
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// True only when every token passes token.HasCategories for the given categories; null or
        /// empty lists give false.
        /// </summary>
        private static bool HasCategories(this List<IToken> tokens, params string[] categories)
        {
            if (tokens == null) { return false; }
            if (tokens.Count == 0) { return false; }
            var result = true;
            foreach (var token in tokens)
            {
                if (!token.HasCategories(categories))
                {
                    result = false;
                    break;
                }
            }

            return result;
        }

        /// <summary>
        /// Carries the two result lists plus sets of the Text values of their entries, built once
        /// at construction.
        /// </summary>
        public class TermInstanceMatcherResult
        {
            public List<TokenResult> TermInstances { get; private set; }
            public List<TokenResult> TermInconsistentCapitalization { get; private set; }
            /// <summary>
            /// Instance results are built with Text set to the matching definition's combined text,
            /// so this set holds definition texts rather than the texts of the occurrences.
            /// </summary>
            public HashSet<string> InstanceParentValidation { get; private set; }
            public HashSet<string> InstanceParentInconsistentCapitalizationValidation { get; private set; }

            public TermInstanceMatcherResult(List<TokenResult> termInstances, List<TokenResult> termInconsistentCapitalization)
            {
                // Null lists become empty ones for these properties.
                TermInstances = termInstances ?? new List<TokenResult>();
                TermInconsistentCapitalization = termInconsistentCapitalization ?? new List<TokenResult>();
                InstanceParentValidation = GetValidationHashset(termInstances);
                InstanceParentInconsistentCapitalizationValidation = GetValidationHashset(termInconsistentCapitalization);
            }

            private HashSet<string> GetValidationHashset(List<TokenResult> tokensResult)
            {
                var hashSetResults = new HashSet<string>();
                // Duplicate texts collapse into a single entry.
                foreach (var tR in tokensResult) { hashSetResults.Add(tR.Text); }
                return hashSetResults;
            }

            /// <summary>
            /// Adds further results' Text values to an existing set, such as one of this class's
            /// sets, ignoring texts already present.
            /// </summary>
            public static void AppendToValidationHashset(HashSet<string> validationHashset, List<TokenResult> tokensResult)
            {
                foreach (var tR in tokensResult) { validationHashset.Add(tR.Text); }
            }
        }
    }
}
