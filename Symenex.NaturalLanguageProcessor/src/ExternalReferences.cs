/*
 * Finds references to outside documents in a token list and tags their tokens with
 * ReferenceExternal plus a technique name; GetResults later groups the tagged runs. Categorize
 * limits the work to the first stretch of non-header/footer tokens and runs four dictionary-tree
 * scans in order: connectors followed by a quote or form name, dictionary document names, document
 * words followed directly by an identifier, then later repeats of names already found. Each
 * callback widens its span backwards and forwards, rejects spans that hit internal references,
 * exclusions or earlier tags at either end, and marks the rest via MarkPhrasesWithCategory, which
 * also records the pieces the last scan searches for.
 */
using Symenex.Common;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Symenex.NaturalLanguageProcessor
{
    /// <summary>
    /// Categorize writes the ReferenceExternal categories and GetResults only reads them back, so
    /// GetResults finds nothing new on its own; the instance keeps state between the scans of one
    /// Categorize call.
    /// </summary>
    public class ExternalReferences
    {
        public const string Group = "External Reference";

        // Instance Fields (e.g., agreement sections that are specifically referenced by document to quickly lookup)
        private DictionaryStringTreeNodeFind _reverseFind;

        /// <summary>
        /// Replaced on every Categorize call; null means there are no exclusions, and an empty set
        /// passed by the caller is turned into null. The set's comparer is whatever the caller
        /// supplied.
        /// </summary>
        private HashSet<string> _excludeTheseDocuments;

        /// <summary>
        /// Words that may sit between a connector and a document name, or after an and/or inside a
        /// form name; the matchers walk over them, and a tagged one stops the search for a
        /// connector or rejects the match.
        /// </summary>
        private readonly HashSet<string> _connectorModifiers = MicroDictionaries.Shared.ReferencesExternalConnectorModifiers;
        /// <summary>
        /// A piece passes DocumentMustContain only if one of its tokens, as written or in
        /// singular/non-possessive form, is in this set; the connector scan applies it to quoted
        /// and form-name ends and to every piece it marks.
        /// </summary>
        private readonly HashSet<string> _documentsMustContain = MicroDictionaries.Shared.ReferencesExternalDocumentsMustContain;
        /// <summary>
        /// Filled by MarkPhrasesWithCategory in every scan and read by
        /// MapFoundExternalDocumentsToTreeNode; entries are only appended, so they stay for the
        /// lifetime of the instance.
        /// </summary>
        private readonly List<List<IToken>> _foundedExternalDocuments = new List<List<IToken>>();
        /// <summary>
        /// Copied into a case-insensitive set so TryReverseToCannedReferenceStart matches the
        /// dictionary's reference words in any case.
        /// </summary>
        private readonly HashSet<string> _references = new HashSet<string>(MicroDictionaries.Shared.References.Keys, StringComparer.OrdinalIgnoreCase);

        /// <summary>
        /// Case-insensitive; a name introduced by one of these words is only marked from the token
        /// after a ReferenceExternalDocumentsConnector run, and AppendPreviousCapitalizedText never
        /// walks back past them.
        /// </summary>
        private static readonly HashSet<string> ThisAndThese = new HashSet<string>(StringComparer.OrdinalIgnoreCase) { "this", "these" };

        /// <summary>
        /// Any token carrying one of these categories makes ContainsInternalCategory true, and
        /// every caller then rejects the candidate span.
        /// </summary>
        private static readonly HashSet<string> InternalReferenceCategories = new HashSet<string>
        {
            "NumberingList",
            "ReferenceList",
            "ListnumList",
            "ReferenceListManual",
            "ReferenceListnumManual",
            "ReferenceClause",
            "Legislation",
            "UsLegislation",
            "UkLegislation",
            "ReferenceAmbiguous",
            "ReferenceSectionManual"
        };

        /// <summary>
        /// In TryGetFormName one of these words may join two parts of a form name; a second one, or
        /// one straight after the first comma, ends the name.
        /// </summary>
        private static readonly HashSet<string> AndOr = new HashSet<string>(StringComparer.OrdinalIgnoreCase) { "&", "and", "or", "nor", "and/or" };

        /// <summary>
        /// When the token just before a candidate start is in this set, TryReverseToReferenceStart
        /// does not extend the start backwards at all.
        /// </summary>
        private static readonly HashSet<string> ReferenceStopWords = MicroDictionaries.Shared.ReferencesExternalSectionStopWords;

        /// <summary>
        /// Categories that make IsLikelyAFormNumber true on their own, except that a RomanNumeral
        /// token must also pass IsLikelyARomanNumeral.
        /// </summary>
        private static readonly HashSet<string> FormNumberingCategories = new HashSet<string>
        {
            "MixedLettersAndDigits",
            "MathNumber",
            "MixedLettersAndDigitsHyphenated",
            "Numbering",
            "RomanNumeral",
            "HyphenatedNumber"
        };

        /// <summary>
        /// Two-letter uppercase words refused as form identifiers by IsLikelyAFormNumber even
        /// though they meet its length rule; the set uses the default case-sensitive comparer.
        /// </summary>
        private static readonly HashSet<string> NotLikelyFormNames = new HashSet<string>{ "OF", "AN", "TO", "AS", "AT", "ID", "IS", "IT", "MY", "ON", "OR" };
        /// <summary>
        /// Punctuation allowed inside a name: comma, colon, semicolon, hyphen-minus, a soft hyphen
        /// and several dash characters. TryGetCapitalizedText lets a comma through only when
        /// reading an enclosed phrase.
        /// </summary>
        private static readonly HashSet<string> PunctuationWithinDocumentName = new HashSet<string> {",", ":", ";", "-", "\u00AD", "‐", "‑", "–", "—" };

        /// <summary>
        /// Runs the four scans in a fixed order over the same token range; later scans see the tags
        /// of earlier ones and reject spans starting or ending on a tagged token, so changing the
        /// order changes which technique a span gets. Null tokens does nothing, and debug is not
        /// read here.
        /// </summary>
        public void Categorize(TokenLinkedList tokens, bool debug = false, HashSet<string> excludeTheseDocuments = null)
        {
            if(tokens != null)
            {
                // Reset or apply instance fields
                if(excludeTheseDocuments != null && excludeTheseDocuments.Count == 0)
                {
                    // Normalising an empty set to null lets every exclusion check stop on a single
                    // null test.
                    excludeTheseDocuments = null;
                }
                _excludeTheseDocuments = excludeTheseDocuments;

                // Headers and Footers are excluded for matching
                var tokensWithoutHeaderFooter = GetTokenLinkedListWithoutHeaderFooter(tokens);
                // Built before the scans because DocumentNameTreeSequenceMatched uses it to look
                // backwards from a document name for a connector that ends just before it.
                _reverseFind = new DictionaryStringTreeNodeFind(tokensWithoutHeaderFooter, MicroDictionaries.Shared.ReferencesExternalConnectorsReverseOrder);

                // Match ReferencesExternalConnectors - shortest matching connector first
                var dsf1 = new DictionaryStringTreeNodeFind(tokensWithoutHeaderFooter, MicroDictionaries.Shared.ReferencesExternalConnectors, 
                    ConnectorTreeSequenceMatchedTemplateMethod(ConnectorTreeSequenceMatchedGetEnd, true));
                // This callback uses withLeadingWords true: the name is read after the connector
                // and every marked piece must pass DocumentMustContain.
                dsf1.FindAll();

                // Match ReferencesExternalDocuments with leading words (e.g., "this and those Marketing and Purchase Agreements") - longest matching document first
                var dsf2 = new DictionaryStringTreeNodeFind(tokensWithoutHeaderFooter, MicroDictionaries.Shared.ReferencesExternalDocuments,
                    DocumentNameTreeSequenceMatched, HelpMatchDocumentName);
                // HelpMatchDocumentName is handed over as a helper that, for a plural or
                // possessive token, offers the child node of its singular form.
                dsf2.FindAll();

                // Match ReferencesExternalDocumentsWithoutLeadingWord (e.g., addendums without form names) - longest matching document first
                var dsf3 = new DictionaryStringTreeNodeFind(tokensWithoutHeaderFooter, MicroDictionaries.Shared.ReferencesExternalDocumentsWithoutLeadingWord,
                    ConnectorTreeSequenceMatchedTemplateMethod(ConnectorNoLeadingWordSequenceMatchedGetEnd, false));
                // withLeadingWords false: the matched word itself starts the name, a short
                // identifier must follow it, and DocumentMustContain is not applied to the marked
                // pieces.
                dsf3.FindAll();

                // Match Found Document Names to subsequent undetected uses, e.g., 'Marketing and Purchase Agreement (as defined below).'

                DictionaryStringTreeNode root = MapFoundExternalDocumentsToTreeNode();
                // Null when no earlier scan recorded any piece, in which case the repeat search is
                // skipped.
                if(root != null)
                {
                    // The tree holds the exact texts of every piece recorded so far, so later
                    // untagged occurrences of the same names are found and tagged as well.
                    var dsf4 = new DictionaryStringTreeNodeFind(tokensWithoutHeaderFooter, root, FindAllInstancesOfFoundExternalDocumentsOnMatch);
                    dsf4.FindAll();
                }
            }
        }

        /// <summary>
        /// Keeps only the first stretch of body tokens: the start is the first token without
        /// HeaderFooter, the end is the token just before the next HeaderFooter token after it.
        /// Example: tokens H H a b H c give the range a..b, so c lies outside it. When no
        /// header/footer follows, endToken stays null and is passed to Range that way; when every
        /// token is header/footer, both are null.
        /// </summary>
        private static TokenLinkedList GetTokenLinkedListWithoutHeaderFooter(TokenLinkedList tokens)
        {
            ISequentialToken startToken = null;
            ISequentialToken endToken = null;
            foreach(ISequentialToken token in tokens)
            {
                if(startToken == null && !token.HasCategory("HeaderFooter"))
                {
                    startToken = token;
                    continue;
                }

                if(startToken != null && token.HasCategory("HeaderFooter"))
                {
                    endToken = token.Previous;
                    break;
                }
            }

            return tokens.Range(startToken, endToken);
        }

        /// <summary>
        /// Helper for the document-name tree: when removing plural and possessive endings changes
        /// the current token's text, the child node for the changed text is returned, otherwise
        /// null. currentToken is not moved here.
        /// </summary>
        private static DictionaryStringTreeNode HelpMatchDocumentName(TokenLinkedList tokens, ref ISequentialToken currentToken, DictionaryStringTreeNode node, string text)
        {
            if(currentToken != null && node != null)
            {
                var singularCurrentText = NaturalWordHelper.RemovePluralAndPossessive(currentToken.Text);
                if(singularCurrentText != currentToken.Text)
                {
                    return node.GetChild(singularCurrentText);
                }
            }
            return null;
        }

        /// <summary>
        /// Collects each run of consecutive ReferenceExternal tokens into one TokenResult. The run
        /// is followed with NextRestrictive, but the result list comes from ToITokenList over the
        /// whole start..end range, so tokens NextRestrictive steps over inside the run are
        /// included. Null tokens gives an empty list.
        /// </summary>
        public List<TokenResult> GetResults(TokenLinkedList tokens)
        {
            var list = new List<TokenResult>();
            if(tokens != null)
            {
                for(ISequentialToken token = tokens.First; token != null; token = tokens.Next(token))
                {
                    if(token.HasCategory("ReferenceExternal"))
                    {
                        var externalReferenceStartToken = token;
                        var externalReferenceEndToken = token;
                        // token is reused as the loop variable, so after this loop it sits on the
                        // first untagged token or on null.
                        for(token = token; token != null && token.HasCategory("ReferenceExternal"); token = tokens.NextRestrictive(token))
                        {
                            externalReferenceEndToken = token;
                        }

                        var result = new TokenResult(TokenLinkedList.ToITokenList(externalReferenceStartToken, externalReferenceEndToken), "ReferenceExternal");
                        result.PopulateTechniqueFromPhrases();
                        list.Add(result);

                        // Resetting token to the run's last tagged token keeps the outer Next call
                        // off a null token and stops it from skipping the token right after the
                        // run.
                        token = externalReferenceEndToken;
                    }
                }
            }

            return list;
        }

        /// <summary>
        /// True when some Word token, other than TitleLowercase words and this/these, lies before
        /// startToken or after endToken within the tokens PreviousRestrictive and NextRestrictive
        /// can reach. Tokens between start and end are not looked at, and null tokens gives false.
        /// </summary>
        private static bool ThereAreOtherWordsOnThisLine(TokenLinkedList tokens, ISequentialToken startToken, ISequentialToken endToken)
        {
            var keepWords = MicroDictionaries.Shared.TitleLowercase;
            if (tokens != null)
            {
                var token = startToken;
                while (token != null)
                {
                    token = tokens.PreviousRestrictive(token);
                    if (token != null && token.HasCategory("Word") && !keepWords.Contains(token.Text) && !ThisAndThese.Contains(token.Text))
                    {
                        return true;
                    }
                }

                token = endToken;
                while (token != null)
                {
                    token = tokens.NextRestrictive(token);
                    if (token != null && token.HasCategory("Word") && !keepWords.Contains(token.Text) && !ThisAndThese.Contains(token.Text))
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Joins the span's texts with single spaces and tests that string, then its
        /// singular/non-possessive form, against the caller's set. Example: a span Supply
        /// Agreements is tested as that string and then as whatever RemovePluralAndPossessive
        /// returns for it, if different. No set or a null argument gives false.
        /// </summary>
        private bool IsExcludedDocument(TokenLinkedList tokens, ISequentialToken startToken, ISequentialToken endToken)
        {
            if(_excludeTheseDocuments != null && tokens != null && startToken != null && endToken != null)
            {
                var documentName = TokenHelper.GetCombinedText(tokens.Range(startToken, endToken), " ");
                if (_excludeTheseDocuments.Contains(documentName))
                {
                    return true;
                }

                var singularDocumentName = NaturalWordHelper.RemovePluralAndPossessive(documentName);
                if (documentName != singularDocumentName && _excludeTheseDocuments.Contains(singularDocumentName))
                {
                    return true;
                }
            }
            return false;
        }
        
        /// <summary>
        /// Callback for the document-name scan. Returns null to reject and endToken otherwise,
        /// including when the name is deliberately left untagged: excluded names, names with no
        /// other words around them, and this/these names without a connector run. The span grows
        /// backwards over capitalized text and section references and forwards over a form name,
        /// and the technique string records which of these happened.
        /// </summary>
        private ISequentialToken DocumentNameTreeSequenceMatched(TokenLinkedList tokens, ISequentialToken startToken, ISequentialToken endToken, DictionaryStringTreeNode root, DictionaryStringTreeNode endingNode)
        {
            if (tokens != null && startToken != null && endToken != null)
            {
                // A span whose first or last token was tagged by an earlier match or scan is
                // rejected.
                if (startToken.HasCategory("ReferenceExternal") || endToken.HasCategory("ReferenceExternal"))
                {
                    return null;
                }

                // Widening happens before the exclusion and internal-category checks, so those
                // checks test the widened name.
                startToken = AppendPreviousCapitalizedText(tokens, startToken, endToken);

                // Include Form Since we have leading '"_Agreement Name_" Services Agreement "Form ES002A"' matching ReferencesExternalDocuments document name of 'Services Agreement'
                ISequentialToken formNameEndTokenForDocumentMatch;
                ISequentialToken lastSectionStart = null;
                var next = tokens.NextRestrictive(endToken);
                // isFormNameAlreadyStarted true lets and/or, commas and 'to' be accepted before
                // any form part, so a form name may be joined to the document name by such words.
                bool includesFormNumber = TryGetFormName(tokens, next, out formNameEndTokenForDocumentMatch, true);
                if(includesFormNumber && formNameEndTokenForDocumentMatch != null)
                {
                    endToken = formNameEndTokenForDocumentMatch;
                }

                // Excluded names return endToken without any tag.
                if (IsExcludedDocument(tokens, startToken, endToken))
                {
                    return endToken;
                }

                if (ContainsInternalCategory(tokens, startToken, endToken))
                {
                    // Overlap with an internal-reference category rejects the match rather than
                    // leaving it untagged.
                    return null;
                }

                // Document names begins with "this" or "these", which would by itself would be too liberal to match to
                // e.g., 'Licensee acknowledges these remedies are identified and described'
                // Most companies only have ~3 forms or agreements - which is the main structure to this approach - 
                //     Only pickup if these words are in a sentence with other words
                if (!ThereAreOtherWordsOnThisLine(tokens, startToken, endToken))
                {
                    return endToken;
                }

                // At this point a ReferencesExternalDocuments tree node data
                // should have been matched (document name).  Check to see if it follows
                // a ReferencesExternalConnectors connector, which is stored on 
                // ReferencesExternalDocumentsConnector.
                // This is needed since the type was not matched
                // in the ExternalReferencesConnectors node since basically any 
                // agreement type with a capital letter would have been matched

                var referenceExternal = tokens.PreviousRestrictive(startToken);

                // Walks back over connector modifiers; reaching a tagged modifier sets
                // referenceExternal to null, which skips every backward extension below.
                while (referenceExternal != null && _connectorModifiers.Contains(referenceExternal.Text))
                {
                    if(referenceExternal.HasCategory("ReferenceExternal"))
                    {
                        referenceExternal = null;
                    }
                    else
                    {
                        referenceExternal = tokens.PreviousRestrictive(referenceExternal);
                    }
                }

                if (referenceExternal != null)
                {
                    // Much of the below is already done on the ReferencesExternalConnectors match - however here the restriction was
                    // that previously a Connector must be followed by a leading word, i.e., ReferencesExternalDocuments node data
                    if (ThisAndThese.Contains(referenceExternal.Text)) 
                    {
                        // With this/these before the name, the start moves past the
                        // ReferenceExternalDocumentsConnector run inside the span; when the span
                        // has no such run, the name is left untagged.
                        var sectionStart = FindFirstTokenAfterCategory(startToken, endToken, "ReferenceExternalDocumentsConnector");
                        if (sectionStart != null)
                        {
                            startToken = sectionStart;
                        }
                        else
                        {
                            return endToken;
                        }
                    }
                    else if (!referenceExternal.HasCategory("ReferenceExternal"))
                    {
                        ISequentialToken referenceEndToken;
                        DictionaryStringTreeNode reverseEndingNode;
                        // The reverse connector tree is searched from the token before the name;
                        // referenceEndToken is the token the backward match stopped on, so its
                        // predecessor lies before the connector.
                        if (_reverseFind.FindPreviousRestrictive(referenceExternal, out referenceEndToken, out reverseEndingNode) && referenceEndToken != null)
                        {
                            // Move the reference start to before a beginning punctuation
                            var beforePunctuation = tokens.PreviousRestrictive(referenceEndToken);
                            // A comma or opening parenthesis right before the connector is stepped
                            // onto, so the section search starts in front of it.
                            if (beforePunctuation != null && (beforePunctuation.Text == "," || beforePunctuation.Text == "("))
                            {
                                referenceEndToken = beforePunctuation;
                            }

                            // Each round extends the start over one section reference; when
                            // TryReverseReferenceConnector finds a multiple-section connector
                            // before it, another round looks for a further reference.
                            // lastSectionStart records that some extension happened.
                            while (TryReverseToReferenceStart(tokens, ref referenceEndToken))
                            {
                                lastSectionStart = referenceEndToken;
                                startToken = referenceEndToken;
                                if (!TryReverseReferenceConnector(tokens, ref referenceEndToken))
                                {
                                    break;
                                }
                            }
                        }
                    }
                }

                // A span of a single token is never tagged.
                if (startToken == endToken)
                {
                    return null;
                }

                var validatedLookForwardTokens = TokenLinkedList.ToITokenList(startToken, endToken);

                string technique = null;
                // Only the file-name part of root.Text is kept. Example: a root text ending in
                // Docs.txt gives TechniqueDocs.txt, and TechniqueDocs.txtExtendedStartEnd when
                // both extensions apply. With an empty root.Text technique stays null, and the +=
                // below yields just Extended.
                if (!string.IsNullOrEmpty(root.Text))
                {
                    technique = "Technique" + System.IO.Path.GetFileName(root.Text);
                }

                if(formNameEndTokenForDocumentMatch != null || lastSectionStart != null)
                {
                    technique += "Extended";
                    if (lastSectionStart != null)
                    {
                        technique += "Start";
                    }
                    if (formNameEndTokenForDocumentMatch != null)
                    {
                        technique += "End";
                    }
                }
                else
                {
                    // This section is here as a manual check of the Connector Method, where initially too liberal of tokens were bleeding in, e.g.,
                    // "Ideally each of these are Renewal Insurance Policy and not"
                    if (TokenCompanyCategorizer.HasTooMuchLowercase(validatedLookForwardTokens, 0.5))
                    {
                        // Only spans with neither extension face the lowercase test at threshold
                        // 0.5; extended spans skip it.
                        return null;
                    }
                }

                // DocumentMustContain is not applied in this scan, and the span may still be cut
                // into several pieces at connector tokens.
                MarkPhrasesWithCategory(tokens, startToken, endToken, technique, false);
            }
            return endToken;
        }

        /// <summary>
        /// Splits the span at connector tokens, appends Splitted to the technique when more than
        /// one piece results, and for each piece that passes the optional must-contain test records
        /// it and adds ReferenceExternal plus the technique to its tokens. A failing piece is
        /// dropped alone; the others are still tagged. A span that yields no piece tags nothing.
        /// </summary>
        private void MarkPhrasesWithCategory(TokenLinkedList tokens, ISequentialToken startToken, ISequentialToken endToken, string technique, bool checkDocumentMustContain)
        {
            
            var documents = SplitDocuments(startToken, endToken);
            if(documents.Count > 1)
            {
                technique = technique + "Splitted";
            }

            foreach(var document in documents)
            {
                if(!checkDocumentMustContain || DocumentMustContain(tokens, (ISequentialToken)document[0], (ISequentialToken)document[document.Count - 1]))
                {
                    _foundedExternalDocuments.Add(document);
                    Token.AddCategoriesToTokens(document, null, null, "ReferenceExternal", technique);                    
                }
            }
        }

        /// <summary>
        /// Walks Next from the original start to the original end and cuts at every
        /// ReferenceExternalDocumentsConnector token; connector tokens belong to no piece. A comma
        /// right before a connector is trimmed from the piece before it. Example: A B , and C D
        /// with only 'and' tagged gives [A B] and [C D]. originalEndToken must be reachable through
        /// Next, since the loop stops only there.
        /// </summary>
        private List<List<IToken>> SplitDocuments(ISequentialToken originalStartToken, ISequentialToken originalEndToken)
        {
            var retValue = new List<List<IToken>>();
            ISequentialToken startToken = null;
            ISequentialToken endToken = null;

            ISequentialToken token = originalStartToken;
            while (true)
            {
                if (token.HasCategory("ReferenceExternalDocumentsConnector"))
                {
                    if (endToken != null && endToken.Text == ",") // Separate by "," "X, Y and Z"
                    {
                        endToken = endToken.Previous;
                    }
                    TryCreateTokenPhrase(startToken, endToken, retValue);
                    startToken = null;
                    endToken = null;
                }
                else if (startToken == null)
                {
                    startToken = token;
                    endToken = token;
                }
                else
                {
                    endToken = token;
                }

                if (token == originalEndToken)
                {
                    TryCreateTokenPhrase(startToken, endToken, retValue);
                    break;
                }

                token = token.Next;
            }
            return retValue;
        }


        /// <summary>
        /// A piece needs a start and at least two tokens; the start is null when two connectors are
        /// adjacent or the span ends on a connector, and a piece like 'X ,' trimmed to X is
        /// dropped.
        /// </summary>
        private static void TryCreateTokenPhrase(ISequentialToken startToken, ISequentialToken endToken, List<List<IToken>> retValue)
        {
            if (startToken != null && startToken != endToken)
            {
                var sectionPhrase = TokenLinkedList.ToITokenList(startToken, endToken);
                retValue.Add(sectionPhrase);
            }
        }

        /// <summary>
        /// Returns the first token after the first run of tokens carrying the category, searching
        /// start..end through Next. Null when the category never appears or when the result would
        /// be startToken itself. If the run reaches endToken the loop stops there and endToken is
        /// returned. Example: in a four-token span with the category on tokens 1 and 2, token 3 is
        /// returned.
        /// </summary>
        private static ISequentialToken FindFirstTokenAfterCategory(ISequentialToken startToken, ISequentialToken endToken, string afterThisCategory)
        {
            if (startToken == null || endToken == null)
            {
                return null;
            }

            bool hasFoundCategory = false;

            var retValue = startToken;
            while (true)
            {
                if (retValue.HasCategory(afterThisCategory))
                {
                    hasFoundCategory = true;
                }
                else if (hasFoundCategory)
                {
                    break; // Found start token after category
                }
                
                if(retValue == endToken)
                {
                    break;
                }

                retValue = retValue.Next;
            }

            return (retValue == startToken || hasFoundCategory == false) ? null : retValue;
        }

        /// <summary>
        /// True if any token from start to end, followed with Next, has one of
        /// InternalReferenceCategories; each caller rejects such a span. Null arguments give false.
        /// </summary>
        private static bool ContainsInternalCategory(TokenLinkedList tokens, ISequentialToken startToken, ISequentialToken endToken)
        {
            if(tokens != null && startToken != null && endToken != null)
            {
                for(var token = startToken; token != null; token = tokens.Next(token))
                {
                    if(token.HasCategory(InternalReferenceCategories))
                    {
                        return true;
                    }

                    if(token == endToken)
                    {
                        break;
                    }
                }
                return false;
            }
            return false;
        }

        /// <summary>
        /// True when any token in start..end, as written or in singular/non-possessive form, is in
        /// the must-contain set. The loop follows Next, so tokens NextRestrictive would skip are
        /// tested too.
        /// </summary>
        private bool DocumentMustContain(TokenLinkedList tokens, ISequentialToken startToken, ISequentialToken endToken)
        {
            if(tokens != null && startToken != null && endToken != null)
            {
                for (var token = startToken; token != null; token = tokens.Next(token))
                {
                    if(_documentsMustContain.Contains(token.Text))
                    {
                        return true;
                    }

                    // Try singular
                    var singularToken = NaturalWordHelper.RemovePluralAndPossessive(token.Text);
                    if(_documentsMustContain.Contains(singularToken))
                    {
                        return true;
                    }

                    if (token == endToken)
                    {
                        break;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Turns each recorded piece into one line of space-joined token texts and builds a tree
        /// named ExternalDocuments from all lines, skipping none. Null when nothing has been
        /// recorded.
        /// </summary>
        private DictionaryStringTreeNode MapFoundExternalDocumentsToTreeNode()
        {
            DictionaryStringTreeNode root = null;
            if (_foundedExternalDocuments != null && _foundedExternalDocuments.Count > 0)
            {
                var documents = new List<string>();
                for (int i = 0; i < _foundedExternalDocuments.Count; i++)
                {
                    var sentenceWords = new List<string>();                    
                    foreach (var token in _foundedExternalDocuments[i])
                    {
                        sentenceWords.Add(token.Text);
                    }
                    documents.Add(string.Join(" ", sentenceWords));
                }
                root = DictionaryStringTreeNode.Build(string.Join("\r\n", documents), "ExternalDocuments", false, skipThisManyInitialLines: 0);
            }
            return root;
        }

        /// <summary>
        /// Moves endToken forward from next; formNameEndToken reports where a form name ended (null
        /// when a quote was used), and false rejects the match.
        /// </summary>
        private delegate bool TryGetEndToken(TokenLinkedList tokens, ref ISequentialToken endToken, ISequentialToken next, out ISequentialToken formNameEndToken);
      
        /// <summary>
        /// Builds the callback shared by the connector scan and the no-leading-word scan; only the
        /// end-finding step and withLeadingWords differ. withLeadingWords also switches
        /// DocumentMustContain on for the marked pieces. The callback returns null to reject and
        /// endToken after marking.
        /// </summary>
        private DictionaryStringTreeSequenceFound ConnectorTreeSequenceMatchedTemplateMethod(TryGetEndToken tryGetEndToken, bool withLeadingWords)
        {
            return new DictionaryStringTreeSequenceFound((tokens, startToken, endToken, root, endingNode) => 
            {
                if (tokens != null && startToken != null && endToken != null)
                {
                    if (startToken.HasCategory("ReferenceExternal") || endToken.HasCategory("ReferenceExternal"))
                    {
                        return null;
                    }

                    // With leading words the name is read after the connector; without them the
                    // matched word itself begins the name.
                    var next = withLeadingWords ? tokens.NextRestrictive(endToken) : startToken;

                    // Connector modifiers between connector and name are skipped; a tagged one
                    // means an earlier match covers this area, so the match is rejected.
                    while (next != null && _connectorModifiers.Contains(next.Text))
                    {
                        if(next.HasCategory("ReferenceExternal"))
                        {
                            return null;
                        }
                        next = tokens.NextRestrictive(next);
                    }

                    if(next == null || next.HasCategory("ReferenceExternal"))
                    {
                        return null;
                    }

                    // Optional - Could have multiple of same type of documents
                    // e.g., "this and these Service Agreements"
                    // Resetting startToken to next restricive token however 
                    // would not have "this and these" as ReferencesExternalDocumentsConnector
                    // but that should be inconsequential
                    bool isThisAndThese = false;
                    if (ThisAndThese.Contains(next.Text))  
                    {
                        next = tokens.NextRestrictive(next);
                        isThisAndThese = true;
                    }
                                        
                    // Kept before tryGetEndToken runs so it can become the span start when no
                    // section reference precedes the connector.
                    var formNameStartToken = next;

                    ISequentialToken formNameEndToken;
                    // tryGetEndToken may move endToken forward to a closing quote or to the end of
                    // a form name.
                    if(!tryGetEndToken(tokens, ref endToken, next, out formNameEndToken))
                    {
                        return null;
                    }

                    ISequentialToken sectionStart = null;
                    // After this/these no backward search is made and the span starts at the name.
                    if (!isThisAndThese)
                    {
                        var previous = startToken;
                        var beforePunctuation = tokens.PreviousRestrictive(previous);
                        // A comma or '(' before the connector is stepped onto before looking for a
                        // section reference.
                        if (beforePunctuation != null && (beforePunctuation.Text == "," || beforePunctuation.Text == "("))
                        {
                            previous = beforePunctuation;
                        }

                        // Repeatedly extends the start over section references joined by
                        // multiple-section connectors; sectionStart shows that the start came from
                        // this search.
                        while (TryReverseToReferenceStart(tokens, ref previous))
                        {
                            sectionStart = previous;
                            startToken = previous;
                            if (!TryReverseReferenceConnector(tokens, ref previous))
                            {
                                break;
                            }
                        }
                    }

                    if (sectionStart == null)
                    {
                        // Without a section reference the span begins at the name, which in the
                        // connector scan leaves the connector words untagged.
                        startToken = formNameStartToken;
                    }

                    // This and These and These followed by this start token ('this one', 'these criteria')
                    if (startToken.Previous != null && ThisAndThese.Contains(startToken.Previous.Text))
                    {
                        // Checked with Previous, not PreviousRestrictive: when this/these directly
                        // precedes the start, the span must contain a connector run and starts
                        // after it, otherwise the match is rejected.
                        var sectionStartAfterThisAndThese = FindFirstTokenAfterCategory(startToken, endToken, "ReferenceExternalDocumentsConnector");
                        if(sectionStartAfterThisAndThese != null)
                        {
                            startToken = sectionStartAfterThisAndThese;
                        }
                        else
                        {
                            return null;
                        }                        
                    }

                    if (startToken == endToken)
                    {
                        // Single-token spans are rejected.
                        return null;
                    }

                    string technique;
                    // Spans with no extension are rejected here when they hold too much lowercase.
                    if (!TryGetTechnique(startToken, endToken, root, formNameEndToken, sectionStart, out technique))
                    {
                        return null;
                    }
                    // withLeadingWords doubles as the must-contain switch: on for the connector
                    // scan, off for the no-leading-word scan.
                    MarkPhrasesWithCategory(tokens, startToken, endToken, technique, withLeadingWords);
                }
                return endToken;
            });
        }

        /// <summary>
        /// Builds Technique plus the file name of root.Text, then Extended followed by Start
        /// (section reference found) and/or End (form name found). When neither extension applies,
        /// the span must pass the lowercase test at 0.5 or the result is false. Example:
        /// sectionStart set and formNameEndToken null gives a name ending in ExtendedStart.
        /// </summary>
        private static bool TryGetTechnique(ISequentialToken startToken, ISequentialToken endToken, DictionaryStringTreeNode root, ISequentialToken formNameEndToken, ISequentialToken sectionStart, out string technique)
        {
            var validatedLookForwardTokens = TokenLinkedList.ToITokenList(startToken, endToken);

            technique = null;
            if (!string.IsNullOrEmpty(root.Text))
            {
                technique = "Technique" + System.IO.Path.GetFileName(root.Text);
            }

            if (formNameEndToken != null || sectionStart != null)
            {
                technique += "Extended";
                if (sectionStart != null)
                {
                    technique += "Start";
                }
                if (formNameEndToken != null)
                {
                    technique += "End";
                }
            }
            else
            {
                // This section is here as a manual check of the Connector Method, where initially too liberal of tokens were bleeding in, e.g.,
                // "Ideally each of these are Renewal Insurance Policy and not"
                if (TokenCompanyCategorizer.HasTooMuchLowercase(validatedLookForwardTokens, 0.5))
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Accepts a quoted phrase or a form name starting at next. Either way the span from next
        /// to its end must hold a must-contain word and no internal category, and the name must not
        /// be excluded. A quote leaves formNameEndToken null, so a quoted match's technique has no
        /// End suffix. Neither shape gives false.
        /// </summary>
        private bool ConnectorTreeSequenceMatchedGetEnd(TokenLinkedList tokens, ref ISequentialToken endToken, ISequentialToken next, out ISequentialToken formNameEndToken)
        {
            formNameEndToken = null;
            // Quotes
            ISequentialToken quotedTokens;                   
            if(TryGetQuotedTokens(tokens, next, out quotedTokens) && quotedTokens != null)
            {
                if(DocumentMustContain(tokens, next, quotedTokens) && !ContainsInternalCategory(tokens, next, quotedTokens))
                {
                    if(next != quotedTokens)
                    {
                        // The exclusion test uses only the text between the quotes and is skipped
                        // for an empty pair, where the opening quote is followed directly by the
                        // closing one.
                        var startOfQuotedTokens = next.Next;
                        if(startOfQuotedTokens != quotedTokens)
                        {
                            var endOfQuotedTokens = quotedTokens.Previous;                            
                            if(IsExcludedDocument(tokens, startOfQuotedTokens, endOfQuotedTokens))
                            {
                                return false;
                            }
                        }
                    }
                    // The closing quote becomes the span end, so both quote tokens are tagged with
                    // the name.
                    endToken = quotedTokens;
                }
                else
                {
                    return false;
                }
            }
            // Form Name
            else if (TryGetFormName(tokens, next, out formNameEndToken) && formNameEndToken != null)
            {
                if(DocumentMustContain(tokens,  next, formNameEndToken) && !ContainsInternalCategory(tokens, next, formNameEndToken))
                {
                    if(IsExcludedDocument(tokens, next, formNameEndToken))
                    {
                        return false;
                    }
                    
                    endToken = formNameEndToken;
                }
                else
                {
                    return false;
                }
            }
            else
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// For document words taking no leading word: a form name must start at next, the matched
        /// word, and the tokens after next up to the form-name end must be a short identifier.
        /// Accepted shapes are one uppercase single letter, one WholeNumber, a tight
        /// number-hyphen-letter or letter-hyphen-number triple, or one MixedLettersAndDigits token
        /// with a capital at one end and a number in the rest.
        /// </summary>
        private bool ConnectorNoLeadingWordSequenceMatchedGetEnd(TokenLinkedList tokens, ref ISequentialToken endToken, ISequentialToken next, out ISequentialToken formNameEndToken)
        {
            // Form Name
            if (!TryGetFormName(tokens, next, out formNameEndToken) || formNameEndToken == null)
            {
                return false;
            }
            if (ContainsInternalCategory(tokens, next, formNameEndToken) || IsExcludedDocument(tokens, next, formNameEndToken))
            {
                return false;
            }

            // next itself stays out of the list, so only the tokens after the document word are
            // judged as the identifier; they are gathered with NextRestrictive.
            var nextRestrictive = tokens.NextRestrictive(next);
            var whiteListedForms = new List<ISequentialToken>();
            while (nextRestrictive != null && nextRestrictive != formNameEndToken)
            {
                whiteListedForms.Add(nextRestrictive);
                nextRestrictive = tokens.NextRestrictive(nextRestrictive);
            }
            whiteListedForms.Add(formNameEndToken);

            if (IsSingleCapitalizedLetter(whiteListedForms) || IsSingleNumber(whiteListedForms) || IsHyphenatedCapitalizedLetterAndNumber(whiteListedForms) || IsMixedLettersAndDigits(whiteListedForms))
            {
                endToken = formNameEndToken;
                return true;
            }
            return false;
        }

        private bool IsSingleCapitalizedLetter(List<ISequentialToken> formName)
        {
            return formName != null && formName.Count == 1 && IsSingleCapitalizedLetter(formName[0]);
        }

        private bool IsSingleCapitalizedLetter(ISequentialToken token)
        {
            // Both the Uppercase and the SingleLetter categories are required.
            return token.HasCategories("Uppercase", "SingleLetter");
        }

        private bool IsSingleNumber(List<ISequentialToken> formName)
        {
            return formName != null && formName.Count == 1 && IsSingleNumber(formName[0]);
        }

        private bool IsSingleNumber(ISequentialToken token)
        {
            // Only the WholeNumber category counts as a single number.
            return token.HasCategory("WholeNumber");
        }

        private bool IsHyphenatedCapitalizedLetterAndNumber(List<ISequentialToken> formName)
        {
            // Exactly three tokens: a '-' touching both neighbours (no whitespace on either side),
            // with a WholeNumber on one side and an uppercase single letter on the other, as in
            // 2-B or B-2. Other dash characters do not qualify.
            return formName != null && formName.Count == 3 && formName[1].Text == "-" && !formName[1].HasWhiteSpaceBefore && !formName[1].HasWhiteSpaceAfter && ((IsSingleNumber(formName[0]) && IsSingleCapitalizedLetter(formName[2])) || (IsSingleNumber(formName[2]) && IsSingleCapitalizedLetter(formName[0])));
        }

        /// <summary>
        /// Accepts one MixedLettersAndDigits token whose first character is uppercase and the rest
        /// parses as a long, or whose last character is uppercase and the part before it parses.
        /// Example: A12 passes the first test, 12B the second; AB12 fails both because B12 does not
        /// parse and 2 is not uppercase.
        /// </summary>
        private bool IsMixedLettersAndDigits(List<ISequentialToken> formName)
        {
            if (formName == null || formName.Count != 1)
            {
                return false;
            }

            if (formName[0].HasCategory("MixedLettersAndDigits"))
            {
                long discard;
                if (char.IsUpper(formName[0].Text[0]) && long.TryParse(formName[0].Text.Substring(1), out discard))
                {
                    return true;
                }
                var lastIndex = formName[0].Text.Length - 1;
                if (char.IsUpper(formName[0].Text[lastIndex]) && long.TryParse(formName[0].Text.Substring(0, lastIndex), out discard))
                {
                    return true;
                }
            }
            return false;
        }
        
        /// <summary>
        /// Callback for the repeat scan: tags a later occurrence of an already found name unless
        /// its first or last token is tagged. No form or section extension is passed, so each
        /// repeat must pass the lowercase test, and the must-contain test is not applied.
        /// </summary>
        private ISequentialToken FindAllInstancesOfFoundExternalDocumentsOnMatch(TokenLinkedList tokens, 
            ISequentialToken startToken, ISequentialToken endToken, DictionaryStringTreeNode root, DictionaryStringTreeNode endingNode)
        {
            if (tokens != null && startToken != null && endToken != null)
            {
                if (startToken.HasCategory("ReferenceExternal") || endToken.HasCategory("ReferenceExternal"))
                {
                    return null;
                }

                string technique;
                if (!TryGetTechnique(startToken, endToken, root, null, null, out technique))
                {
                    return null;
                }
                MarkPhrasesWithCategory(tokens, startToken, endToken, technique, false);
            }
            return endToken;
        }
        
        /// <summary>
        /// When the token before startToken is a multiple-section connector, startToken moves onto
        /// it and the result is true; the caller then looks for another section reference before
        /// it.
        /// </summary>
        private static bool TryReverseReferenceConnector(TokenLinkedList tokens, ref ISequentialToken startToken)
        {
            if (tokens != null && startToken != null)
            {
                var next = tokens.PreviousRestrictive(startToken);
                if (next != null && MicroDictionaries.Shared.ReferencesExternalMultipleSectionConnectors.Contains(next.Text))
                {
                    startToken = next;
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Reads a form name forward by chaining parts (quoted text, hyphenated identifiers, short
        /// parenthesised parts, capitalized text) joined by one and/or, commas, 'to' or connector
        /// modifiers. endToken is the end of the last accepted part, and false means none was
        /// accepted. The walk stops before stopHere. A lone token Agreement in any case is refused
        /// unless stopHere is given, though endToken stays set.
        /// </summary>
        private bool TryGetFormName(TokenLinkedList tokens, ISequentialToken startToken, out ISequentialToken endToken, bool isFormNameAlreadyStarted = false, ISequentialToken stopHere = null)
        {
            endToken = null;
            if (tokens != null && startToken != null)
            {
                bool commaPreviousWasEvaluated = false;
                int ignoreAndOrCount = 0;
                int ignoreCommaCount = 0;
                // Every step uses NextRestrictive, and when a part is accepted next jumps to that
                // part's end.
                for (var next = startToken; next != null; next = tokens.NextRestrictive(next))
                {
                    if (next == stopHere)
                    {
                        break;
                    }

                    bool isThisInstanceUsable = false;
                    ISequentialToken phraseEndToken;

                    // Order matters: quotes first, then identifiers, then parentheses, then
                    // capitalized text; the first that matches sets the part's end.
                    if (TryGetQuotedTokens(tokens, next, out phraseEndToken))
                    {
                        isThisInstanceUsable = true;
                    }
                    else if (TryGetSingleOrHyphenatedReferenceIdentifier(tokens, next, out phraseEndToken))
                    {
                        isThisInstanceUsable = true;
                    }
                    else if (TryGetParenthesesTokens(tokens, next, out phraseEndToken))
                    {
                        isThisInstanceUsable = true;
                    }

                    else if (TryGetCapitalizedText(tokens, next, out phraseEndToken))
                    {
                        isThisInstanceUsable = true;
                    }

                    if (isThisInstanceUsable)
                    {
                        next = phraseEndToken;

                        // Only being highly liberal when this is the last part of the document name
                        // e.g., I don't want to match - "& the Procurement Agreement (as defined below)"
                        //    Would be bad to match "<Document Name> and the Procurement Agreement (as defined below)"
                        if(ignoreCommaCount == 0 || ignoreAndOrCount > 0 || next.Text == ")")
                        {
                            // Trace for P1 , P2 and P3: P1 is accepted with no comma yet; the
                            // comma is counted; P2 follows a single comma with no and/or, so it
                            // counts only if punctuation follows it; 'and' raises
                            // ignoreAndOrCount, so P3 is accepted and the name ends at P3,
                            // covering P2. A part ending on ')' is always accepted.
                            endToken = phraseEndToken;
                        }
                        else if (commaPreviousWasEvaluated)
                        {
                            // After a single comma a part counts only when the next token is
                            // punctuation.
                            var afterCapitalizedText = tokens.NextRestrictive(phraseEndToken);
                            if (afterCapitalizedText != null && Symenex.Common.StringHelper.IsPunctuation(afterCapitalizedText.Text))
                            {
                                endToken = phraseEndToken;
                            }
                        }

                        commaPreviousWasEvaluated = false;
                    }
                    else if (endToken != null || isFormNameAlreadyStarted)
                    {
                        // Joiners are looked at only once a part was accepted or the caller says
                        // the name already started.
                        if (AndOr.Contains(next.Text))
                        {
                            // A second and/or, or and/or straight after the first comma, ends the
                            // name; for P1 , and P2 the name ends at P1.
                            if (ignoreAndOrCount > 0 || (commaPreviousWasEvaluated && ignoreCommaCount == 1))
                            {
                                break;
                            }
                            
                            var and = tokens.NextRestrictive(next);
                            if(and != null)
                            {
                                // Pairs written as and/or, and-or or 'and or' count as one joiner:
                                // a separator and a second such word are stepped over.
                                if(IsHyphenOrSlash(and))
                                {
                                    and = tokens.NextRestrictive(and);
                                }

                                if (and != null && AndOr.Contains(and.Text))
                                {
                                    next = and;
                                }
                            }

                            var afterNext = tokens.NextRestrictive(next);
                            // Connector modifiers after the joiner are consumed as well.
                            while (afterNext != null && _connectorModifiers.Contains(afterNext.Text))
                            {
                                next = afterNext;
                                afterNext = tokens.NextRestrictive(next);
                            }

                            ignoreAndOrCount++;
                            isThisInstanceUsable = true;
                        }
                        else if (next.Text == ",")
                        {
                            // Two commas in a row, or a comma after an and/or, end the name.
                            if(commaPreviousWasEvaluated || ignoreAndOrCount > 0)
                            {
                                break;
                            }
                            ignoreCommaCount++;
                            commaPreviousWasEvaluated = true;
                            isThisInstanceUsable = true;
                        }
                        else if(next.Text == "to")
                        {
                            // Lowercase 'to' is passed over without counting, so two parts joined
                            // by it form one name.
                            isThisInstanceUsable = true;
                        }
                    }

                    // Any other token ends the walk unless it is a connector modifier, which is
                    // passed over.
                    if (!isThisInstanceUsable && !_connectorModifiers.Contains(next.Text))
                    {
                        break;
                    }
                }
            }

            if (startToken == endToken && startToken != null && stopHere == null)
            {
                if (startToken.Text.Equals("Agreement", StringComparison.OrdinalIgnoreCase))
                {
                    return false;
                }
            }
            return endToken != null;
        }

        /// <summary>
        /// Returns the nearest earlier token, through PreviousRestrictive, whose text is in the
        /// set, with no limit on distance; null if there is none.
        /// </summary>
        private static ISequentialToken FindPreviousRestrictive(TokenLinkedList tokens, ISequentialToken currentToken, HashSet<string> find)
        {
            if (tokens != null && currentToken != null && find != null)
            {                
                while(currentToken != null)
                {
                    currentToken = tokens.PreviousRestrictive(currentToken);
                    if (currentToken != null && find.Contains(currentToken.Text))
                    {
                        return currentToken;
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// True when the token just before startToken is a reference stop word.
        /// </summary>
        private static bool IsReverseReferenceStopWord(TokenLinkedList tokens, ISequentialToken startToken)
        {
            if(tokens != null && startToken != null)
            {
                var stopWordCheck = tokens.PreviousRestrictive(startToken);
                if(stopWordCheck != null && ReferenceStopWords.Contains(stopWordCheck.Text))
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Tries the backward extensions in a fixed order and stops at the first that reports
        /// success. TryReverseToQuotedReferenceStart always reports false but may already have
        /// moved startToken to an opening quote, so the later strategies then start from that
        /// quote.
        /// </summary>
        private bool TryReverseToReferenceStart(TokenLinkedList tokens, ref ISequentialToken startToken)
        {
            if (IsReverseReferenceStopWord(tokens, startToken))
            {
                return false;
            }

            return (TryReverseToQuotedReferenceStart(tokens, ref startToken) ||
                TryReverseToCannedReferenceStart(tokens, ref startToken) ||
                TryReverseToUppercaseReferenceStart(tokens, ref startToken) ||
                TryReverseToCapitalizedReferenceStart(tokens, ref startToken));
        }

        /// <summary>
        /// When the token before startToken is a quote, searches back for its partner and moves
        /// startToken onto it; the return value is false in every case.
        /// </summary>
        private static bool TryReverseToQuotedReferenceStart(TokenLinkedList tokens, ref ISequentialToken startToken)
        {
            if (tokens != null && startToken != null)
            {
                ISequentialToken previous = tokens.PreviousRestrictive(startToken);
                ISequentialToken quotedTokens;
                if (TryGetQuotedTokensBackwards(tokens, previous, out quotedTokens))
                {
                    startToken = quotedTokens;
                }
            }
            return false;
        }

        /// <summary>
        /// A hyphen or slash with no whitespace on either side; the backward capitalized and
        /// uppercase walks may cross such a token.
        /// </summary>
        private static bool IsTightHyphenOrSlash(ISequentialToken token)
        {
            return token != null && !token.HasWhiteSpaceAfter && !token.HasWhiteSpaceBefore && IsHyphenOrSlash(token);
        }
        
        /// <summary>
        /// Walks back over Capitalized tokens, crossing tight hyphens or slashes, and leaves
        /// startToken on the earliest Capitalized token reached; a separator is crossed but never
        /// becomes the start. True only if startToken moved.
        /// </summary>
        private static bool TryReverseToCapitalizedReferenceStart(TokenLinkedList tokens, ref ISequentialToken startToken)
        {
            var nextToken = startToken;
            if (tokens != null && startToken != null)
            {
                for (var previous = tokens.PreviousRestrictive(startToken); previous != null; previous = tokens.PreviousRestrictive(previous))
                {
                    if (previous.HasCategory("Capitalized"))
                    {
                        startToken = previous;
                    }
                    else if(!IsTightHyphenOrSlash(previous))
                    {
                        break;
                    }
                }
            }
            return startToken != nextToken;
        }

        /// <summary>
        /// Same walk for Uppercase tokens, skipped entirely when startToken is already Uppercase.
        /// </summary>
        private static bool TryReverseToUppercaseReferenceStart(TokenLinkedList tokens, ref ISequentialToken startToken)
        {
            var nextToken = startToken;
            if (tokens != null && startToken != null && !startToken.HasCategory("Uppercase"))
            {
                for (var previous = tokens.PreviousRestrictive(startToken); previous != null; previous = tokens.PreviousRestrictive(previous))
                {
                    if (previous.HasCategory("Uppercase"))
                    {
                        startToken = previous;
                    }
                    else if (!IsTightHyphenOrSlash(previous))
                    {
                        break;
                    }
                }
            }
            return startToken != nextToken;
        }

        /// <summary>
        /// Finds the nearest earlier reference word and accepts it only when it leads straight to
        /// startToken, either directly or through a form name ending before startToken. On success
        /// the start moves to the reference word, then one step further onto a relative-section
        /// word, or further over a run of ordinal words and '-' tokens. A reference word that is
        /// this/these gives false.
        /// </summary>
        private bool TryReverseToCannedReferenceStart(TokenLinkedList tokens, ref ISequentialToken startToken)
        {
            var cannedStartToken = startToken;
            if (tokens != null && startToken != null)
            {
                var referenceExternal = FindPreviousRestrictive(tokens, startToken, _references);
                if (referenceExternal != null && referenceExternal != cannedStartToken)
                {
                    if (ThisAndThese.Contains(referenceExternal.Text))
                    {
                        return false;
                    }

                    var next = tokens.NextRestrictive(referenceExternal);
                    if(next != null)
                    {
                        ISequentialToken formEndToken;
                        // Passing cannedStartToken as stopHere keeps the form name from running
                        // into or past the original start.
                        if(TryGetFormName(tokens, next, out formEndToken, false, cannedStartToken) && formEndToken != null)
                        {
                            next = tokens.NextRestrictive(formEndToken);
                        }

                        // Anything else between the reference word and the start means the two are
                        // not attached, so nothing moves.
                        if(next == cannedStartToken)
                        {
                            // "Section", "Sections", etc.
                            startToken = referenceExternal;

                            // "9.1.6 ", "Subsection 9.1.6", "Subsection 9.1.6.", etc.
                            var possibleSectionNumbering = tokens.PreviousRestrictive(referenceExternal);
                            if(possibleSectionNumbering != null)
                            {
                                if(MicroDictionaries.Shared.ReferencesExternalRelativeSection.Contains(possibleSectionNumbering.Text))
                                {
                                    startToken = possibleSectionNumbering;
                                    return true;
                                }

                                // for "Sixth Amendment"
                                if (MicroDictionaries.Shared.OrdinalNumbers.ContainsKey(possibleSectionNumbering.Text))
                                {
                                    // The ordinal found is always taken, then earlier ordinals and
                                    // '-' tokens keep extending; the start lands on a '-' token
                                    // when no ordinal precedes it.
                                    do
                                    {
                                        startToken = possibleSectionNumbering;
                                        possibleSectionNumbering = tokens.PreviousRestrictive(possibleSectionNumbering);
                                    }
                                    while (possibleSectionNumbering != null && (MicroDictionaries.Shared.OrdinalNumbers.ContainsKey(possibleSectionNumbering.Text) || possibleSectionNumbering.Text == "-"));

                                    return true;
                                }
                            }

                            return true;
                        }
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// True for '/', '\' or any text StringHelper.IsHyphen accepts.
        /// </summary>
        private static bool IsHyphenOrSlash(ISequentialToken token)
        {
            if (token != null)
            {
                if (token.Text == "/" || token.Text == "\\" || Symenex.Common.StringHelper.IsHyphen(token.Text))
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Reads identifier parts separated by single hyphens or slashes; each part must be a
        /// likely form number, or a Word with no space before it right after a separator. endToken
        /// is the last accepted part, so a trailing separator is never included. Two separators in
        /// a row or any other token stop the walk. Example: part, '-', part, '/', '/' ends at the
        /// second part.
        /// </summary>
        private static bool TryGetSingleOrHyphenatedReferenceIdentifier(TokenLinkedList tokens, ISequentialToken startToken, out ISequentialToken endToken)
        {
            endToken = null;
            if (tokens != null && startToken != null)
            {
                var currentToken = startToken;
                bool previousWasHyphenOrSlash = false;

                while (currentToken != null)
                {                    
                    if (currentToken != startToken && IsHyphenOrSlash(currentToken))
                    {
                        if (previousWasHyphenOrSlash)
                        {
                            break;
                        }
                        
                        previousWasHyphenOrSlash = true;
                    }
                    else
                    {
                        if (IsLikelyAFormNumber(currentToken))
                        {
                            endToken = currentToken;
                        }
                        else if (previousWasHyphenOrSlash && !currentToken.HasWhiteSpaceBefore && currentToken.HasCategory("Word"))
                        {
                            endToken = currentToken;
                        }
                        else
                        {
                            break;
                        }

                        previousWasHyphenOrSlash = false;
                    }

                    currentToken = tokens.NextRestrictive(currentToken);
                }
            }
            return endToken != null;
        }

        /// <summary>
        /// Likely form number: a token with a numbering category (Roman numerals only when
        /// IsLikelyARomanNumeral agrees), or an Uppercase token of at most two characters not in
        /// NotLikelyFormNames. Example: OF fails the second test, an uppercase B passes it.
        /// </summary>
        private static bool IsLikelyAFormNumber(ISequentialToken token)
        {
            if(token != null)
            {
                if(token.HasCategory(FormNumberingCategories) && 
                    (!token.HasCategory("RomanNumeral") || TokenCompanyCategorizer.IsLikelyARomanNumeral(token)))
                {
                    return true;
                }

                if(token.HasCategory("Uppercase") && token.Text.Length <= 2 && !NotLikelyFormNames.Contains(token.Text))
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Matches '(' plus one short token plus ')', where the inner token is a likely form number
        /// or a Lowercase token of up to two characters, as in (a). Otherwise falls back to
        /// capitalized text that must close on ')', and endToken is then that ')' token.
        /// </summary>
        private static bool TryGetParenthesesTokens(TokenLinkedList tokens, ISequentialToken startToken, out ISequentialToken endToken)
        {
            endToken = null;
            if (tokens != null && startToken != null && startToken.Text == "(")
            {
                var afterLeftParenthesis = tokens.NextRestrictive(startToken);
                if (afterLeftParenthesis != null)
                {
                    if (IsLikelyAFormNumber(afterLeftParenthesis) || (afterLeftParenthesis.HasCategory("Lowercase") && afterLeftParenthesis.Text.Length <= 2))
                    {
                        var rightParenthesis = tokens.NextRestrictive(afterLeftParenthesis);
                        if (rightParenthesis != null && rightParenthesis.Text == ")")
                        {
                            endToken = rightParenthesis;
                            return true;
                        }
                    }
                    return TryGetCapitalizedText(tokens, afterLeftParenthesis, out endToken, ")");
                }
            }
            return false;
        }

        /// <summary>
        /// Moves the start of a matched name back over the capitalized words before it, but only
        /// when some token from startToken up to, not including, endToken is Capitalized. The walk
        /// begins at startToken itself and stops at this/these, at a tagged token, at a word that
        /// company names do not contain, or at a lowercase word outside TitleLowercase.
        /// </summary>
        private static ISequentialToken AppendPreviousCapitalizedText(TokenLinkedList tokens, ISequentialToken startToken, ISequentialToken endToken)
        {
            var retValue = startToken;
            if (tokens != null && startToken != null && endToken != null)
            {
                var temp = startToken;
                bool hasCapitaltextBefore = false;
                do
                {
                    if (temp.HasCategory("Capitalized"))
                    {
                        hasCapitaltextBefore = true;
                        break;
                    }

                    temp = tokens.Next(temp);
                }
                while (temp != null && temp != endToken);

                if (hasCapitaltextBefore)
                {
                    // The counter drops before the test, so Capitalized tokens extend the start
                    // only within the first nine steps, startToken included; && binds tighter than
                    // ||, so Uppercase tokens keep extending after that.
                    int maxWordsToLookBackwards = 10;
                    temp = startToken;
                    var lastTokenWithCategory = startToken;
                    bool previousWasComma = false;
                    while (temp != null && !temp.HasCategory("ReferenceExternal"))
                    {
                        maxWordsToLookBackwards--;

                        if (ThisAndThese.Contains(temp.Text))
                        {
                            break;
                        }

                        // Punctuation inside names is walked over; previousWasComma carries
                        // whether it was a comma to the next word.
                        if (PunctuationWithinDocumentName.Contains(temp.Text))
                        {
                            previousWasComma = temp.Text == ",";
                        }
                        else
                        {
                            if (maxWordsToLookBackwards > 0 && temp.HasCategory("Capitalized") || temp.HasCategory("Uppercase"))
                            {
                                // A word listed as not occurring in company names ends the walk
                                // unless it is also a title-lowercase word.
                                if (MicroDictionaries.Shared.IncorporatedCompanyNameDoesNotContain.Contains(temp.Text) && !MicroDictionaries.Shared.TitleLowercase.Contains(temp.Text))
                                {
                                    break;
                                }

                                // retValue tracks the farthest reach; lastTokenWithCategory moves
                                // only for non-prepositions, and after a comma only for permitted
                                // -ly words or words that are not ordinal or cardinal numbers.
                                retValue = temp;
                                if(!MicroDictionaries.Shared.GetLocalizedHashSet(MicroDictionaries.LocalizedDictionaryType.Prepositions, null, true).Contains(temp.Text))
                                {
                                    if(previousWasComma)
                                    {
                                        if (temp.Text.EndsWith("ly", StringComparison.OrdinalIgnoreCase))
                                        {
                                            if(TokenCompanyCategorizer.PermittedLy.Contains(temp.Text))
                                            {
                                                lastTokenWithCategory = temp;
                                            }
                                        }
                                        else if(!MicroDictionaries.Shared.OrdinalNumbers.ContainsKey(temp.Text) 
                                            && !MicroDictionaries.Shared.CardinalNumbers.ContainsKey(temp.Text))
                                        {
                                            lastTokenWithCategory = temp;
                                        }
                                    }
                                    else
                                    {
                                        lastTokenWithCategory = temp;
                                    }
                                }
                            }
                            else if(MicroDictionaries.Shared.TitleLowercase.Contains(temp.Text))
                            {
                                // Move PreviousRestrictive
                            }
                            else
                            {
                                break;
                            }
                            previousWasComma = false;
                        }

                        temp = tokens.PreviousRestrictive(temp);
                    }

                    // When the reach ends at the start of the list or right after '.', '!' or '?',
                    // the start falls back to lastTokenWithCategory, so a sentence-initial
                    // preposition is dropped. The retValue != temp test fails only when the walk
                    // stopped on startToken itself, such as a this/these or tagged startToken.
                    if (retValue != temp)
                    {
                        var punctuationCheck = tokens.PreviousRestrictive(retValue);
                        if(punctuationCheck == null || punctuationCheck.Text == "." || punctuationCheck.Text == "!" || punctuationCheck.Text == "?")
                        {
                            retValue = lastTokenWithCategory;
                        }
                    }
                }
            }
            return retValue;
        }

        /// <summary>
        /// Reads a title-style phrase from a start token that passes HasCategory("Capitalized",
        /// "Uppercase"). Capitalized tokens set the end and meet the requirement; likely form
        /// numbers and Uppercase tokens only set the end; TitleLowercase words and inner
        /// punctuation are crossed without becoming the end. At least one Capitalized token is
        /// needed, so a run of only Uppercase tokens fails.
        /// </summary>
        private static bool TryGetCapitalizedText(TokenLinkedList tokens, ISequentialToken startToken, out ISequentialToken endToken, string mustEndWith = null)
        {
            endToken = null;
            if (tokens != null && startToken != null && startToken.HasCategory("Capitalized", "Uppercase"))
            {
                var metCapitalizedRequirement = false;

                var next = startToken;
                bool previousWasPunctuation = false;
                while (next != null)
                {
                    // mustEndWith is compared case-insensitively and stops the walk;
                    // TryGetParenthesesTokens passes ')' here.
                    if (mustEndWith != null && next.Text.Equals(mustEndWith, StringComparison.OrdinalIgnoreCase))
                    {
                        break;
                    }

                    // A Numbering token directly after punctuation followed by whitespace ends the
                    // phrase.
                    if (previousWasPunctuation)
                    {
                        if (next.HasCategory("Numbering"))
                        {
                            break;
                        }
                        else
                        {
                            previousWasPunctuation = false;
                        }
                    }

                    if (next.HasCategory("Capitalized"))
                    {
                        metCapitalizedRequirement = true;
                        endToken = next;
                    }
                    else if(IsLikelyAFormNumber(next) || next.HasCategory("Uppercase"))
                    {
                        endToken = next;
                    }
                    else if (MicroDictionaries.Shared.TitleLowercase.Contains(next.Text))
                    {
                        // Simply move beyond this token and keep evaluating as if this part of the 
                        // document name...Good for hyphenated words or phrases...
                        // e.g., 'On time Delivery Requirement', "Pricing and Compliant with the ..."
                    }
                    else if(mustEndWith != null && next.HasCategory("Lowercase", "MixedCase"))
                    {
                        // Lowercase words are kept within the enclosed phrase
                    }
                    else if(PunctuationWithinDocumentName.Contains(next.Text) && (next.Text != "," || mustEndWith != null))
                    {
                        // Only punctuation followed by whitespace arms the Numbering check; commas
                        // reach this branch only when mustEndWith is set, and lowercase or
                        // mixed-case words are crossed only then too.
                        if(next.HasWhiteSpaceAfter)
                        {
                            previousWasPunctuation = true;
                        }
                        // Could pick this dash up - "Offer Letter ‐ the first"
                    }
                    else
                    {
                        break;
                    }

                    next = tokens.NextRestrictive(next);
                }

                if (endToken != null && metCapitalizedRequirement)
                {
                    // With mustEndWith set the walk must have stopped on that text, which becomes
                    // endToken; running out of tokens or stopping on anything else gives false.
                    if(mustEndWith != null)
                    {
                        if(next == null || !next.Text.Equals(mustEndWith, StringComparison.OrdinalIgnoreCase))
                        {
                            endToken = null;
                            return false;
                        }

                        endToken = next;
                    }
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// When TryGetMatchingQuote maps startToken to a partner quote in its backwards mode, scans
        /// back with no distance limit for the first token with the partner text.
        /// </summary>
        private static bool TryGetQuotedTokensBackwards(TokenLinkedList tokens, ISequentialToken startToken, out ISequentialToken endToken)
        {
            endToken = null;
            string matchingQuote;
            if (tokens != null && startToken != null && Symenex.Common.StringHelper.TryGetMatchingQuote(startToken.Text, out matchingQuote, false, true, false))
            {
                var next = tokens.PreviousRestrictive(startToken);
                while (next != null)
                {
                    if (next.Text == matchingQuote)
                    {
                        endToken = next;
                        break;
                    }
                    next = tokens.PreviousRestrictive(next);
                }
            }
            return endToken != null;
        }

        /// <summary>
        /// startToken counts as an opening quote only if whitespace precedes it, it is a left curly
        /// single or double quote, or it starts the list or follows '(', '[' or '{'; a straight
        /// quote glued to the previous word is not taken. The matching quote is then searched
        /// forward with no distance limit.
        /// </summary>
        private static bool TryGetQuotedTokens(TokenLinkedList tokens, ISequentialToken startToken, out ISequentialToken endToken)
        {
            endToken = null;
            string matchingQuote;
            if (tokens != null && startToken != null && Symenex.Common.StringHelper.TryGetMatchingQuote(startToken.Text, out matchingQuote, true, false, false))
            {
                bool previousHasWhiteSpace = startToken.HasWhiteSpaceBefore;
                
                if (!previousHasWhiteSpace)
                {              
                    if (startToken.Text == "‘" || startToken.Text == "“")
                    {
                        previousHasWhiteSpace = true;
                    }
                    else
                    {
                        var previousToken = tokens.PreviousRestrictive(startToken);
                        if(previousToken == null || previousToken.Text == "(" || previousToken.Text == "[" || previousToken.Text == "{")
                        {
                            previousHasWhiteSpace = true;
                        }
                    }
                }

                if (previousHasWhiteSpace)
                {
                    var next = tokens.NextRestrictive(startToken);
                    while (next != null)
                    {
                        if (next.Text == matchingQuote)
                        {
                            endToken = next;
                            break;
                        }
                        next = tokens.NextRestrictive(next);
                    }
                }
            }
            return endToken != null;
        }
    }
}
