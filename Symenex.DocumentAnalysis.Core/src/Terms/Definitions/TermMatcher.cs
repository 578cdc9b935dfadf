/*
 * Describes how a defined term can be recognised and holds the matcher data built from that
 * description. The first constructor makes a delimited matcher by splitting a format string around
 * the sample term into the tokens that open and close a term. The second makes a matcher from
 * preceding or following describing text alone. Both turn describing text into phrase trees
 * through Build and AddToTree, with preceding phrases stored last word first. Construction
 * problems are kept in Error rather than thrown, IsValid reports whether a matcher is usable, and
 * GetDefinition walks from a token past delimiters to collect same-line tokens of allowed
 * categories.
 */
namespace Symenex.DocumentAnalysis.Core.Terms.Definitions
{
    using System;
    using System.Collections.Generic;
    using Symenex.Common;
    using Symenex.DocumentAnalysis.Core.Common;
    using Symenex.DocumentAnalysis.Core.Common.Plus;
    using Symenex.NaturalLanguageProcessor;
    using Symenex.XmlParser;
    using EXmlParserCategory = Symenex.NaturalLanguageProcessor.TokenCategory;

    /// <summary>
    /// TermMatcher
    /// </summary>
    public class TermMatcher
    {
        /// <summary>
        /// TermStartsWith
        /// </summary>
        public TokenLinkedList TermStartsWith;

        /// <summary>
        /// TermEndsWith
        /// </summary>
        public TokenLinkedList TermEndsWith;

        /// <summary>
        /// PrecedingText
        /// </summary>
        public DictionaryStringTreeNode PrecedingText;

        /// <summary>
        /// FollowingText
        /// </summary>
        public DictionaryStringTreeNode FollowingText;

        /// <summary>
        /// Sets FontStyle
        /// </summary>
        public EFontStyle FontStyle { get; set; }

        /// <summary>
        /// Sets FontEffect
        /// </summary>
        public EFontEffect FontEffect { get; set; }

        /// <summary>
        /// Sets FontUnderlineStyle
        /// </summary>
        public EFontUnderlineStyle FontUnderlineStyle { get; set; }

        /// <summary>
        /// Comparison
        /// </summary>
        public StringComparison Comparison;

        /// <summary>
        /// Error
        /// </summary>
        public string Error;

        /// <summary>
        /// TermDefinitionCategories
        /// </summary>
        public readonly HashSet<string> TermDefinitionCategories = new HashSet<string>
                                                               {
                                                                   EXmlParserCategory.TermDefinition.ToString()
                                                               };

        /// <summary>
        /// UsageCategories
        /// </summary>
        public readonly HashSet<string> UsageCategories = new HashSet<string>
                                                      {
                                                          EXmlParserCategory.TermInstance.ToString()
                                                      };

        /// <summary>
        /// Type
        /// </summary>
        public DefinedTermCommon.TermMatcherType Type = DefinedTermCommon.TermMatcherType.Unknown;

        /// <summary>
        /// get IsValid
        /// </summary>
        public bool IsValid
        {
            // Validity depends on Type. A delimited matcher needs no error plus non-empty opening
            // and closing token lists. A preceding- or following-text matcher needs no error plus
            // at least one non-empty phrase tree, whichever one. Unknown or any other type is
            // never valid.
            get
            {
                switch (Type)
                {
                    case DefinedTermCommon.TermMatcherType.Delimited:
                        return string.IsNullOrEmpty(Error) && TermStartsWith != null && !TermStartsWith.IsEmpty && TermEndsWith != null && !TermEndsWith.IsEmpty;
                    case DefinedTermCommon.TermMatcherType.PrecedingText:
                    case DefinedTermCommon.TermMatcherType.FollowingText:
                        return string.IsNullOrEmpty(Error) && ((PrecedingText != null && PrecedingText.Count > 0) || (FollowingText != null && FollowingText.Count > 0));
                    default:
                        return false;
                }
            }
        }

        /// <summary>
        /// CreateExamples
        /// </summary>
        public static List<TermMatcher> CreateExamples()
        {
            // Builds four delimited examples: straight and curly quotes inside parentheses with
            // short preceding phrases, and bare straight and curly quotes with longer
            // "hereinafter" phrases. Phrases end at each newline or comma, so "collectively, the"
            // adds "collectively" and "the" as two separate phrases rather than one.
            return new List<TermMatcher>
            {
                new TermMatcher(
                    @"(""Sample Term"")", "a,\nan,\nthe,\ncollectively,\ncollectively, the,\nhereinafter", null),
                new TermMatcher(
                    "(“Sample Term”)", "a,\nan,\nthe,\ncollectively,\ncollectively, the,\nhereinafter", null),
                new TermMatcher(
                    @"""Sample Term""", "hereinafter as,\nhereinafter referred to as,\nhereinafter referred to as a,\n" +
                        "hereinafter referred to as an,\nhereinafter known as the", null),
                new TermMatcher(
                    "“Sample Term”", "hereinafter as,\nhereinafter referred to as,\nhereinafter referred to as a,\n" +
                        "hereinafter referred to as an,\nhereinafter known as the", null)
            };
        }

        /// <param name="format">format</param>
        /// <param name="precedingText">precedingText</param>
        /// <param name="followingText">followingText</param>
        /// <param name="sampleTerm">sampleTerm</param>
        /// <param name="ignoreThisEndingTokenText">ignoreThisEndingTokenText</param>
        /// <param name="fontStyle">fontStyle</param>
        /// <param name="fontEffect">fontEffect</param>
        /// <param name="fontUnderlineStyle">fontUnderlineStyle</param>
        public TermMatcher(string format, string precedingText = null, string followingText = null, string sampleTerm = "Sample Term", string ignoreThisEndingTokenText = ",", EFontStyle fontStyle = EFontStyle.Regular, EFontEffect fontEffect = EFontEffect.None, EFontUnderlineStyle fontUnderlineStyle = EFontUnderlineStyle.None)
        {
            // Type is set first, so a matcher whose format fails a check is still Delimited, and
            // IsValid returns false through Error. The phrase trees are built only when every
            // check passes.
            Type = DefinedTermCommon.TermMatcherType.Delimited;
            FontStyle = fontStyle;
            FontEffect = fontEffect;
            FontUnderlineStyle = fontUnderlineStyle;
            if (string.IsNullOrEmpty(format))
            {
                Error = "Defined Term Format is empty";
            }
            else if (string.IsNullOrEmpty(sampleTerm))
            {
                Error = "Sample Term is empty";
            }
            else
            {
                // Only the first case-sensitive occurrence of the sample term splits the format;
                // for the format ("Sample Term") the text before is (" and the text after is ").
                var indexTerm = format.IndexOf(sampleTerm, StringComparison.InvariantCulture);
                if (indexTerm < 0)
                {
                    Error = string.Format("{0} is missing", sampleTerm);
                }
                else
                {
                    var term = StringHelper.SubstringSafe(format, 0, indexTerm);
                    var indexStart = indexTerm + sampleTerm.Length;
                    var term2 = StringHelper.SubstringSafe(format, indexStart, format.Length - indexStart);

                    // Whitespace-only text on either side counts as missing, so a format that is
                    // just the sample term, or one delimited on only one side, is rejected.
                    if (string.IsNullOrWhiteSpace(term))
                    {
                        Error = string.Format("Defined Term Format must start with something before {0}", sampleTerm);
                    }
                    else if (string.IsNullOrWhiteSpace(term2))
                    {
                        Error = string.Format("Defined Term Format must end with something after {0}", sampleTerm);
                    }
                    else
                    {
                        var xmlParserData1 = new XmlParserData(0, term);

                        TermStartsWith = TokenizerPlus.GetSequentialTokens(xmlParserData1, false);
                        var xmlParserData2 = new XmlParserData(0, term2);
                        TermEndsWith = TokenizerPlus.GetSequentialTokens(xmlParserData2, false);
                        // Preceding phrases are stored in reverse token order and following
                        // phrases in reading order; null or whitespace text leaves that tree null.
                        PrecedingText = Build(precedingText, true, ignoreThisEndingTokenText);
                        FollowingText = Build(followingText, false, ignoreThisEndingTokenText);
                    }
                }
            }
        }

        /// <param name="describingText">describingText</param>
        /// <param name="type">type</param>
        /// <param name="fontStyle">fontStyle</param>
        /// <param name="fontEffect">fontEffect</param>
        /// <param name="fontUnderlineStyle">fontUnderlineStyle</param>
        public TermMatcher(string describingText, DefinedTermCommon.TermMatcherType type, EFontStyle fontStyle = EFontStyle.Regular, EFontEffect fontEffect = EFontEffect.None, EFontUnderlineStyle fontUnderlineStyle = EFontUnderlineStyle.None)
        {
            // Type is taken as given, and any type other than PrecedingText builds FollowingText.
            // An empty describing text sets Error but still reaches Build, which returns null.
            // Whitespace-only text sets no Error yet also leaves the tree null, so IsValid is
            // false either way. The comma is always the phrase separator here.
            FontStyle = fontStyle;
            FontEffect = fontEffect;
            FontUnderlineStyle = fontUnderlineStyle;
            Type = type;

            if (string.IsNullOrEmpty(describingText))
            {
                Error = "Describing text can not be empty.";
            }

            if (Type == DefinedTermCommon.TermMatcherType.PrecedingText)
            {
                PrecedingText = Build(describingText, true, ",");
            }
            else
            {
                FollowingText = Build(describingText, false, ",");
            }
        }

        /// <summary>
        /// Maps every opening delimiter to its closing one and every closing one back to its
        /// opener, with the straight double quote mapping to itself. SkeepDelimiters records the
        /// counterpart of each delimiter it passes.
        /// </summary>
        private static readonly Dictionary<String, String>
            _allowedDelimitersAll = new Dictionary<String, String> {
                {"[", "]"},{"(", ")"},{@"""", @""""},{"“", "”"},{"{", "}"},
                {"]", "["},{")", "("},{"”", "“"},{"}", "{"}
            };


        /// <param name="source">source</param>
        /// <param name="inReverseOrder">inReverseOrder</param>
        /// <param name="ignoreThisEndingTokenText">ignoreThisEndingTokenText</param>
        public static DictionaryStringTreeNode Build(String source, bool inReverseOrder, String ignoreThisEndingTokenText)
        {
            // Returns null for a null or whitespace source, and an empty root when tokenizing
            // yields no tokens. Otherwise the tokens are split into phrases at line changes and at
            // tokens equal to ignoreThisEndingTokenText, and each phrase becomes one path from a
            // case-insensitive root.
            if (string.IsNullOrWhiteSpace(source))
            {
                return null;
            }

            var root = new DictionaryStringTreeNode(String.Empty, null, StringComparer.InvariantCultureIgnoreCase);

            var tokens = TokenizerPlus.GetSequentialTokens(new XmlParserData(0, source), true);

            if (tokens.IsEmpty) return root;

            ISequentialToken startingToken = null;
            ISequentialToken endingToken = null;

            // Example with "a,\nan" and ",": "a" opens a phrase, "," flushes it and clears the
            // start, and "an" opens a new phrase on the next line. The flush after the loop then
            // adds it, giving two one-token paths.
            for (ISequentialToken currentToken = tokens.First; currentToken != null; currentToken = currentToken.Next as SequentialTokenPlus)
            {
                if (startingToken == null)
                {
                    startingToken = endingToken = currentToken;
                }
                else if (currentToken.LineNumber != startingToken.LineNumber)
                {
                    // On a new line the pending phrase is flushed, and the next phrase starts at
                    // this token.
                    AddToTree(root, tokens, startingToken, endingToken, inReverseOrder, ignoreThisEndingTokenText, StringComparison.InvariantCultureIgnoreCase);

                    startingToken = currentToken;
                    endingToken = currentToken;
                }
                else if (currentToken.Text == ignoreThisEndingTokenText)
                {
                    // The separator is left out of the flushed phrase because endingToken still
                    // points at the token before it. Clearing the start lets the next token open a
                    // fresh phrase.
                    AddToTree(root, tokens, startingToken, endingToken, inReverseOrder, ignoreThisEndingTokenText, StringComparison.InvariantCultureIgnoreCase);

                    startingToken = endingToken = null;
                }
                else
                {
                    endingToken = currentToken;
                }
            }

            // Flushes the last pending phrase; when the source ends with the separator the start
            // is already null and this adds nothing.
            AddToTree(root, tokens, startingToken, endingToken, inReverseOrder, ignoreThisEndingTokenText, StringComparison.InvariantCultureIgnoreCase);

            return root;
        }

        /// <param name="root">root</param>
        /// <param name="tokens">tokens</param>
        /// <param name="startingToken">startingToken</param>
        /// <param name="endingToken">endingToken</param>
        /// <param name="inReverseOrder">inReverseOrder</param>
        /// <param name="comparison">comparison</param>
        /// <param name="ignoreThisEndingTokenText">ignoreThisEndingTokenText</param>
        public static void AddToTree(DictionaryStringTreeNode root, TokenLinkedList tokens, ISequentialToken startingToken, ISequentialToken endingToken, bool inReverseOrder, String ignoreThisEndingTokenText, StringComparison comparison)
        {
            if (root == null || tokens == null || startingToken == null || endingToken == null) return;

            // When using DefinitionFilters, it may be necessary to ignore specific tokens that appear at the end, such as ",".
            if (!String.IsNullOrEmpty(ignoreThisEndingTokenText) && endingToken.Text.Equals(ignoreThisEndingTokenText, comparison))
            {
                // A phrase made only of the ignored token becomes empty and adds nothing.
                endingToken = endingToken == startingToken ? null : tokens.Previous(endingToken);
            }

            if (endingToken == null) return;

            // The walk stays inside this range so it stops at the phrase ends. In reverse order it
            // starts at the last token, so "referred to as" is stored as as, to, referred.
            var tokensByLine = tokens.Range(startingToken, endingToken);
            var currentNode = root;

            for (var currentToken = inReverseOrder ? endingToken : startingToken; currentToken != null;
                 currentToken = inReverseOrder ? tokensByLine.Previous(currentToken) : tokensByLine.Next(currentToken))
            {
                // Phrases sharing leading tokens in walk order share their path; a null return
                // leaves the walk at the current node.
                var node = currentNode.GetOrAdd(currentToken.Text);
                if (node != null)
                {
                    currentNode = node;
                }
            }

            if (currentNode != root)
            {   // to avoid adding an empty node for this matcher
                // Only the last node is flagged, so a node reached only as part of a longer phrase
                // does not count as a complete match unless that shorter phrase is added too.
                currentNode.IsValidAsLeaf = true;
            }
        }

        /// <summary>Find the presence of a group of tokens on the same line.</summary>
        /// <param name="startingToken">a starting token.</param>
        /// <param name="initialCategory">list of categories, if not empty will evaluate to true before condition.</param>
        /// <param name="allowedCategory">categories to follow.</param>
        /// <param name="inReverseOrder">the direction of the iteration.</param>
        /// <returns>The tokens found on the same line.</returns>
        public static List<ISequentialToken> GetDefinition(ISequentialToken startingToken, List<string> initialCategory, List<string> allowedCategory, bool inReverseOrder)
        {
            // startingToken itself is never included and must not be null, since the first step
            // reads its neighbour.
            var results = new List<ISequentialToken>();
            var delimitersResult = new HashSet<string>();

            var tokenToProcess = GetTokenToProcess(startingToken, inReverseOrder);

            // A run of brackets, braces or quotes right after the start is skipped; for a start
            // followed by ("Alpha Beta") the walk reaches Alpha.
            tokenToProcess = SkeepDelimiters(tokenToProcess, inReverseOrder, _allowedDelimitersAll, delimitersResult);

            if (tokenToProcess == null)
            {
                return results;
            }

            // A non-empty initialCategory checks only the first token after the delimiters; later
            // tokens are tested against allowedCategory alone.
            if (initialCategory != null && initialCategory.Count > 0 && !tokenToProcess.HasCategory(initialCategory) && !tokenToProcess.HasCategory(initialCategory))
            {
                return results;
            }

            // Collection stops at the first token on another line, at a token without an allowed
            // category, or at the end of the list. In reverse order the results run from nearest
            // to farthest, the opposite of reading order.
            var lineNumber = tokenToProcess.LineNumber;
            while (tokenToProcess != null && (tokenToProcess.LineNumber == lineNumber && tokenToProcess.HasCategory(allowedCategory)))
            {
                results.Add(tokenToProcess);
                tokenToProcess = GetTokenToProcess(tokenToProcess, inReverseOrder);
            }

            return results;
        }

        private static ISequentialToken GetTokenToProcess(ISequentialToken tokenToProcess, bool inReverseOrder)
        {
            // There is no null check, so a null token here throws; callers pass only non-null
            // tokens.
            return !inReverseOrder ? tokenToProcess.Next : tokenToProcess.Previous;
        }

        private static ISequentialToken SkeepDelimiters(ISequentialToken tokenToProcess, bool inReverseOrder, IReadOnlyDictionary<string, string> allowedDelimiters, ISet<string> allowedDelimitersResult)
        {
            // Returns the first token that is not a delimiter, or null when the list ends inside a
            // run of delimiters.
            while (tokenToProcess != null && allowedDelimiters.ContainsKey(tokenToProcess.Text))
            {
                allowedDelimitersResult.Add(allowedDelimiters[tokenToProcess.Text]);
                tokenToProcess = GetTokenToProcess(tokenToProcess, inReverseOrder);
            }

            return tokenToProcess;
        }
    }
}
