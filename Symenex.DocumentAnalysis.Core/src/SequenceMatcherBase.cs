/*
 * Turns a subclass's pattern lines into a tree of token sequence matchers that is built the first
 * time RootMatcherTreeNode is read. Each line is tokenized: bracket, slash and angle tokens switch
 * the instance mode fields, keyword tokens become category comparers, Space and Tab mark
 * whitespace rules, and any other token becomes a comparer built from its own categories. Each
 * comparer is appended through GenerateCopySequenceMatchers to the matchers built so far for that
 * line. Virtual hooks run around the whole parse, each line, each token and each added comparer,
 * so subclasses can adjust comparers and the matchers' metadata.
 */
using System;
using System.Collections.Generic;
using Symenex.DocumentAnalysis.Core.Common;
using Symenex.DocumentAnalysis.Core.Common.Comparers;
using Symenex.DocumentAnalysis.Core.Common.Plus;
using Symenex.DocumentAnalysis.Core.Helpers;
using Symenex.XmlParser;
using Symenex.NaturalLanguageProcessor;
using ECategory = Symenex.NaturalLanguageProcessor.TokenCategory;

namespace Symenex.DocumentAnalysis.Core
{
    public abstract class SequenceMatcherBase
    {
        /// <summary>
        /// Default categories for the Capitalized keyword; subclasses change them by overriding
        /// CapitalizedComparerCategories, not by editing this set.
        /// </summary>
        protected static readonly HashSet<string> CapitalizedCategories = new HashSet<string>
        {
            ECategory.Capitalized,
            ECategory.Uppercase,
            ECategory.MixedCase
        };

        /// <summary>
        /// Set by "[" and cleared by "]"; every comparer built while it is set is marked optional.
        /// </summary>
        protected bool Optional;

        /// <summary>
        /// Set by "&lt;" and cleared by "&gt;"; while set, GetEnforcedTextComparer is used and "[",
        /// "]", "\\" and "/" count as ordinary tokens.
        /// </summary>
        protected bool EnforceText;

        /// <summary>
        /// Toggled by "\\" and copied to CareAboutTabBefore on each new comparer.
        /// </summary>
        protected bool NoTabBefore;

        /// <summary>
        /// Toggled by "/" and copied to CareAboutTabAfter on each new comparer.
        /// </summary>
        protected bool NoTabAfter;

        /// <summary>
        /// Filled lazily by RootMatcherTreeNode; nothing in this class sets it back to null.
        /// </summary>
        private MatcherTreeNode _rootMatcherTreeNode;

        /// <summary>
        /// One entry per pattern line; its position, starting at 1, becomes each of its matchers'
        /// Confidence.
        /// </summary>
        protected abstract IEnumerable<string> Patterns { get; }

        private EFontStyle _patternFontStyle;

        private EFontUnderlineStyle _patternUnderlineStyle;

        // ReSharper disable once UnusedMember.Local
        internal MatcherTreeNode RootMatcherTreeNode
        {
            get
            {
                // The tree is built only once per instance, so Patterns is read only on the first
                // access and later changes to it have no effect.
                if (_rootMatcherTreeNode == null)
                {
                    List<TokenSequenceMatcherPlus> sequenceMatchers = GetSequenceMatchers();
                    // Sorting with the comparer-count comparison and then reversing hands the tree
                    // the matchers in the opposite of that comparison's order.
                    sequenceMatchers.Sort(Comparisons.GetCompareTokenSequenceMatcherPlusComparerCount());
                    sequenceMatchers.Reverse();
                    _rootMatcherTreeNode = new MatcherTreeNode(sequenceMatchers); ;
                }
                return _rootMatcherTreeNode;
            }
        }

        
        /// <summary>
        /// Keeps every pattern and adds a copy with Characters.Quote replaced by Characters.QuoteH,
        /// so both quote forms match.
        /// </summary>
        protected static HashSet<string> ReplaceQuotes(HashSet<string> patterns)
        {
            HashSet<string> newPatterns = new HashSet<string>();
            foreach (var pattern in patterns)
            {
                // For example, the set {a, b} where only a contains Characters.Quote gives three
                // entries: a, a with QuoteH, and b; a replaced copy equal to an existing pattern
                // collapses into one entry.
                if (Symenex.Common.StringHelper.Contains(pattern, Characters.Quote))
                    newPatterns.Add(pattern.Replace(Characters.Quote, Characters.QuoteH));
                newPatterns.Add(pattern);

            }

            return newPatterns;


        }

        /// <summary>
        /// Same as the set overload, but the order is kept, each replaced copy is placed just
        /// before its original, and duplicates stay.
        /// </summary>
        protected static List<string> ReplaceQuotes(List<string> patterns)
        {
           
            List<string> newPatterns = new List<string>();

            foreach (var pattern in patterns)
            {
                if(Symenex.Common.StringHelper.Contains( pattern, Characters.Quote))
                    newPatterns.Add(pattern.Replace(Characters.Quote, Characters.QuoteH));
                newPatterns.Add(pattern);

            }

            return newPatterns;
        }

        protected virtual ITokenComparerPlus GetEnforcedTextComparer(ISequentialToken token)
        {
            // Literal comparer built from the pattern token's exact text.
            return new TokenComparerPlus(true, token.Text);
        }

        protected virtual ITokenComparerPlus GetCapitalizedComparer()
        {
            // Reads the overridable property, so a subclass's categories decide what the
            // Capitalized keyword matches.
            return new TokenComparerPlus(CapitalizedComparerCategories);
        }

        protected virtual HashSet<string> CapitalizedComparerCategories
        {
            get { return CapitalizedCategories; }
        }

        /// <summary>
        /// Integer beats any other category on the pattern token; a token with no categories yields
        /// null, and null makes the caller skip it.
        /// </summary>
        protected virtual ITokenComparerPlus GetComparer(ISequentialToken patternToken, int comparerCount)
        {
            ITokenComparerPlus comparer=null;
            // The categories come from the tokenizer run on the pattern text, so a plain word in a
            // pattern matches by its categories, not by its spelling.
            if (patternToken.CategoriesCount > 0)
            {
                if (patternToken.HasCategory(ECategory.Integer))
                    comparer = new TokenComparerPlus(ECategory.Integer);
                else
                    comparer = new TokenComparerPlus(patternToken.Categories);
            }
            return comparer;
        }

        /// <summary>
        /// Each pattern line is tokenized and turned into one or more matchers; optional parts fork
        /// copies, so one line can give several matchers. The line number, starting at 1, becomes
        /// the matcher's Confidence.
        /// </summary>
        protected virtual List<TokenSequenceMatcherPlus> GetSequenceMatchers()
        {
            List<TokenSequenceMatcherPlus> matchers = new List<TokenSequenceMatcherPlus>();
            // Starts at 1 and is incremented after each line, including lines that produce no
            // matchers.
            int patternLineNumber = 1;
            OnStartOfPatternsParsing();
            foreach (var pattern in Patterns)
            {
                
                List<TokenSequenceMatcherPlus> patternMatchers = new List<TokenSequenceMatcherPlus>();
              
                // Each pattern line is tokenized as its own text, with the same tokenizer used for
                // document text.
                TokenLinkedList tokenLinkedList = TokenizerPlus.GetSequentialTokens(new XmlParserData(0, pattern));
     
                // Zero-based count of comparers added on this line, passed to GetComparer and
                // OnComparerAdd.
                int comparerCount = 0;
                // Set by Space or Tab and consumed by the next comparer built on this line; if
                // none follows, the flag is dropped at the end of the line.
                bool spaceAfter = false;
                bool tabAfter = false;
                OnStartOfPatternParsing();
                foreach (ISequentialToken patternToken in (SequentialTokenCollectionIterator)tokenLinkedList)
                {
                    OnStartOfPatternTokenParsing(patternToken);
                    if (!IsSpecialToken(patternToken))
                    {
                        ITokenComparerPlus comparer = null;
                        // Each new comparer is appended to copies of all matchers built so far for
                        // this line.
                        List<TokenSequenceMatcherPlus> previousComparers = patternMatchers;
                        // Starts empty for each token; it is refilled with the extended copies, or
                        // replaced by previousComparers when no comparer is built.
                        patternMatchers = new List<TokenSequenceMatcherPlus>();
                        // Between "<" and ">" every token is matched literally by its text, even
                        // keywords like Space or Integer.
                        if (EnforceText)
                        {
                            comparer = GetEnforcedTextComparer(patternToken);
                        }
                        else if (string.Compare(patternToken.Text, ECategory.Capitalized, StringComparison.OrdinalIgnoreCase) == 0)
                        {
                            comparer = GetCapitalizedComparer();
                        }
                        else if (string.Compare(patternToken.Text, ECategory.MixedCase, StringComparison.OrdinalIgnoreCase) == 0)
                        {
                            comparer = new TokenComparerPlus(ECategory.MixedCase);
                        }
                        else if (string.Compare(patternToken.Text, ECategory.Uppercase, StringComparison.OrdinalIgnoreCase) == 0)
                        {
                            comparer = new TokenComparerPlus(ECategory.Uppercase);
                        }
                        else if (string.Compare(patternToken.Text, ECategory.OrdinalNumber, StringComparison.OrdinalIgnoreCase) == 0)
                        {
                            comparer = new TokenComparerPlus(ECategory.OrdinalNumber);
                        }
                        else if (string.Compare(patternToken.Text, ECategory.CardinalNumber, StringComparison.OrdinalIgnoreCase) == 0)
                        {
                            comparer = new TokenComparerPlus(ECategory.CardinalNumber);
                        }
                        else if (string.Compare(patternToken.Text, ECategory.MathNumber, StringComparison.OrdinalIgnoreCase) == 0)
                        {
                            comparer = new TokenComparerPlus(ECategory.MathNumber);
                        }
                        else if (string.Compare(patternToken.Text, "DecimalNumber", StringComparison.OrdinalIgnoreCase) == 0)
                        {
                            // The keyword "DecimalNumber" maps to the category "Decimal", not to a
                            // name of the same spelling.
                            comparer = new TokenComparerPlus("Decimal");
                        }
                        else if (string.Compare(patternToken.Text, ECategory.Integer, StringComparison.OrdinalIgnoreCase) == 0)
                        {
                            comparer = new TokenComparerPlus(ECategory.Integer);
                        }
                        else if (string.Compare(patternToken.Text, ECategory.Space, StringComparison.OrdinalIgnoreCase) == 0)
                        {
                            // Space and Tab produce no comparer: they require whitespace after the
                            // previous comparer and before the next one.
                            spaceAfter = true;
                            EnforceWhitespaceAfter(previousComparers, true);
                        }
                        else if (string.Compare(patternToken.Text, ECategory.Tab, StringComparison.OrdinalIgnoreCase) == 0)
                        {
                            tabAfter = true;
                            EnforceWhitespaceAfter(previousComparers, false);
                        }
                        else
                        {
                            comparer = GetComparer(patternToken, comparerCount);
                        }
                        if (comparer != null)
                        {
                            // The mode flags are read when the comparer is built, so a "[" or "\\"
                            // later on the line affects only later comparers.
                            comparer.Optional = Optional;
                            comparer.CareAboutTabBefore = NoTabBefore;
                            comparer.CareAboutTabAfter = NoTabAfter;

                            if (spaceAfter)
                            {
                                comparer.MustHaveWhiteSpaceBefore();
                                // Repeated Space tokens raise the count only by one on the next
                                // comparer, because the flag is cleared after its first use.
                                comparer.WhiteSpaceBeforeCount++;
                                spaceAfter = false;
                            }
                            if (tabAfter)
                            {
                                // A tab before works the same as a space before but counts into
                                // TabBeforeCount.
                                comparer.MustHaveWhiteSpaceBefore();
                                comparer.TabBeforeCount++;
                                tabAfter = false;
                            }

                            // Runs before the comparer is appended to the matchers, so changes a
                            // subclass makes here are carried into every copy.
                            OnComparerAdd(comparer, comparerCount);
                            patternMatchers.AddRange(TokenSequenceMatcherPlus.GenerateCopySequenceMatchers(previousComparers, comparer));
                            comparerCount++;
                        }
                        else
                        {
                            // A token that yields no comparer leaves the matchers as they were.
                            patternMatchers = previousComparers;
                        }
                    }
                }
                // Receives every matcher made from this line, after all its tokens are parsed.
                OnEndOfPatternParsing(patternMatchers, pattern, patternLineNumber);
                matchers.AddRange(patternMatchers);
                patternLineNumber++;

            }
            OnEndOfPatternsParsing();

            // Different lines or optional branches can yield identical matchers.
            TokenSequenceMatcher.RemoveDuplicates(matchers);
            return matchers;
        }

        /// <summary>
        /// Marks the last comparer of each matcher as needing whitespace after it and counts one
        /// space or tab; empty matchers are left alone.
        /// </summary>
        protected static void EnforceWhitespaceAfter(List<TokenSequenceMatcherPlus> matchers, Boolean space){
            // When Space or Tab is the first token, there are no matchers yet, so nothing is
            // marked here and only the flag on the next comparer applies.
            if (matchers.Count > 0)
            {
                foreach (TokenSequenceMatcherPlus matcher in matchers)
                {
                    if (matcher.Comparers != null && matcher.Comparers.Count > 0)
                    {
                        // A last comparer that is not an ITokenComparerPlus is skipped without
                        // marking.
                        ITokenComparerPlus previousComparer = matcher.Comparers[matcher.Comparers.Count - 1] as ITokenComparerPlus;
                        if (previousComparer != null)
                        {
                            previousComparer.MustHaveWhiteSpaceAfter();
                            if (space)
                                previousComparer.WhiteSpaceAfterCount++;
                            else previousComparer.TabAfterCount++;
                        }
                    }
                }
            }
        }

        protected virtual void OnComparerAdd(ITokenComparerPlus comparer, int comparersCount)
        {

        }

        /// <summary>
        /// Font and underline styles reset to None for each line; a subclass can set them while
        /// tokens are parsed, and OnEndOfPatternParsing copies them onto the line's matchers.
        /// </summary>
        protected virtual void OnStartOfPatternParsing()
        {
            // Optional and literal mode reset for every pattern line, but NoTabBefore and
            // NoTabAfter are not reset and carry over to the next line.
            Optional = false;
            EnforceText = false;
            PatternFontStyle = EFontStyle.None;
            PatternUnderlineStyle = EFontUnderlineStyle.None;
        }

        protected virtual void OnEndOfPatternParsing(List<TokenSequenceMatcherPlus> patternMatchers, string pattern, int patternLineNumber)
        {
            // All matchers from one line share the same pattern text, confidence and styles,
            // including copies made for optional parts.
            foreach (TokenSequenceMatcherPlus matcher in patternMatchers)
            {
                matcher.Pattern = pattern;
                matcher.Confidence = patternLineNumber;
                matcher.FontStyle = PatternFontStyle;
                matcher.FontUnderlineStyle = PatternUnderlineStyle;
            }
        }

        protected virtual void OnStartOfPatternsParsing()
        {

        }

        protected virtual void OnEndOfPatternsParsing()
        {

        }

        /// <summary>
        /// "[" and "]" turn optional on and off, "\\" and "/" toggle the tab checks, and "&lt;" and
        /// "&gt;" turn literal text mode on and off. Inside literal mode only "&gt;" stays special,
        /// so brackets and slashes there are matched as text.
        /// </summary>
        protected virtual bool IsSpecialToken(ISequentialToken patternToken)
        {
            switch (patternToken.Text)
            {
                case "[":
                    if (!EnforceText)
                    {
                        Optional = true;
                        return true;
                    }
                    break;
                case "]":
                    if (!EnforceText)
                    {
                        Optional = false;
                        return true;
                    }
                    break;
                case "\\":
                    if (!EnforceText)
                    {
                        NoTabBefore = !NoTabBefore;
                        return true;
                    }
                    break;
                case "/":
                    if (!EnforceText)
                    {
                        NoTabAfter = !NoTabAfter;
                        return true;
                    }
                    break;
                // "<" and ">" are consumed in any mode, so neither can itself be matched as
                // literal text.
                case "<":
                    EnforceText = true;
                    return true;
                case ">":
                    EnforceText = false;
                    return true;

            }
            return false;
        }

        protected virtual void OnStartOfPatternTokenParsing(ISequentialToken patternToken)
        {

        }

        /// <summary>
        /// Virtual so a subclass can keep the style elsewhere; the base class only stores the value
        /// set during the current line.
        /// </summary>
        protected virtual EFontStyle PatternFontStyle
        {
            get
            {
                return _patternFontStyle;
            }
            set
            {
                _patternFontStyle = value;
            }
        }

        protected virtual EFontUnderlineStyle PatternUnderlineStyle
        {
            get
            {
                return _patternUnderlineStyle;
            }
            set
            {
                _patternUnderlineStyle = value;
            }
        }
    }
}
