/*
 * Turns the lines of a pattern source into token sequence matchers. Each line is tokenized and
 * sorted into one of three kinds: a clause header ("@ name :"), a line inside a clause body, or an
 * ordinary pattern. Clause body lines are stored in a shared dictionary. Ordinary patterns are
 * built into matchers by a PatternBuilder that is handed that dictionary and LoadComparer, with
 * start and end hooks called around each pattern and around the whole run.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Symenex.DocumentAnalysis.Core.Common;
using Symenex.DocumentAnalysis.Core.Common.Comparers;
using Symenex.DocumentAnalysis.Core.Common.Plus;
using Symenex.NaturalLanguageProcessor;
using Symenex.XmlParser;

namespace Symenex.DocumentAnalysis.Core
{
    /// <summary>
    /// Abstract base class for the types of parsers that need to handle pattern clauses.
    /// </summary>
    public abstract class ClauseSequenceMatcherBase : SequenceMatcherBase
    {
        /// <summary>
        /// Clause name to its body lines, one token array per line. Keys ignore case, so "Foo" and
        /// "FOO" share one entry. A repeated header appends to the existing list instead of
        /// replacing it. While a pattern is built, this holds only the clauses read before it.
        /// </summary>
        private readonly Dictionary<string, List<ISequentialTokenPlus[]>> _clauseDictionary =
            new Dictionary<string, List<ISequentialTokenPlus[]>>(StringComparer.OrdinalIgnoreCase);

        protected abstract string PatternSource { get; }

        /// <summary>
        /// Initializes the sequence match tokenization patterns.
        /// </summary>
        /// <remarks>The underlying pattern extraction functionality is contained within each micro-engine
        /// class that implements this interface. Normally implemented as a single line of code, as an override to this
        /// method: "return ExtractPatternsFromFile(@\"Patterns\"); where the specified pattern directory name is the
        /// same as the micro-engine class that implements this interface.</remarks>
        protected override List<TokenSequenceMatcherPlus> GetSequenceMatchers()
        {
            var sequenceMatchers = new List<TokenSequenceMatcherPlus>();

            // One-based counter of the current source line. It is advanced on every path,
            // including blank, brace and clause lines, so error messages point at the real line.
            var lineNo = 1;
            var inClause = false;
            var currentClause = String.Empty;

            OnStartOfPatternsParsing();

            foreach (var tabDelimitedPattern in Patterns)
            {
                var patternTokens = TokenizerPlus.GetSequentialTokens(new XmlParserData(0, tabDelimitedPattern), true);

                var headToken = patternTokens.FirstOrDefault<ISequentialToken>();
                // A line that yields no tokens is skipped. It still counts toward lineNo.
                if (headToken == null)
                {
                    ++lineNo;
                    continue;
                }

                if (headToken.Text.Equals("@"))
                {
                    // A lone "@" with nothing after it is rejected. An "@" followed by a name but
                    // no ":" is not a header, so it falls through and is handled like any other
                    // line.
                    var tokenAfterAt = headToken.Next;
                    if (tokenAfterAt == null)
                        throw new ArgumentException("Invalid clause in pattern TSV");

                    var clauseName = tokenAfterAt.Text;
                    var tokenAfterClauseName = tokenAfterAt.Next;
                    if (tokenAfterClauseName != null && tokenAfterClauseName.Text == ":")
                    {
                        // A header found while already inside a clause switches the current clause
                        // without needing a closing "}".
                        inClause = true;
                        currentClause = clauseName;
                        ++lineNo;
                        continue;
                    }
                }

                // Braces count as delimiters only inside a clause. Outside one, a line starting
                // with "{" or "}" is built as a pattern.
                if (inClause && headToken.Text.Equals("{"))
                {
                    ++lineNo;
                    continue;
                }
                if (inClause && headToken.Text.Equals("}"))
                {
                    inClause = false;
                    ++lineNo;
                    continue;
                }

                if (inClause)
                {
                    List<ISequentialTokenPlus[]> clause;
                    if (!_clauseDictionary.TryGetValue(currentClause, out clause))
                    {
                        clause = new List<ISequentialTokenPlus[]>();
                        _clauseDictionary[currentClause] = clause;
                    }
                    clause.Add(
                        patternTokens.ToList().Select(
                            token => (ISequentialTokenPlus) token).ToArray());
                }
                else
                {
                    // The hooks run in a fixed order: start, build, end. The end hook receives the
                    // built matchers together with the raw line text.
                    OnStartOfPatternParsing();

                    var patternMatchers = GetPatternMatchers(patternTokens, lineNo);

                    OnEndOfPatternParsing(patternMatchers, tabDelimitedPattern, lineNo);

                    sequenceMatchers.AddRange(patternMatchers);
                }

                ++lineNo;
            }

            OnEndOfPatternsParsing();

            // Duplicates are removed only once, after every line and the final hook.
            TokenSequenceMatcher.RemoveDuplicates(sequenceMatchers);

            return sequenceMatchers;
        }

        private List<TokenSequenceMatcherPlus> GetPatternMatchers(TokenLinkedList patternTokens, int lineNo)
        {
            // A new builder is made for each pattern, but every builder shares the live clause
            // dictionary.
            var patternBuilder = new PatternBuilder(LoadComparer, GetEnforcedTextComparer, OnComparerAdd, _clauseDictionary);

            String errorMessage;
            var patternMatchers = patternBuilder.Build(patternTokens, out errorMessage);
            // Build signals failure with null, not an exception. That null becomes an
            // ArgumentException naming PatternSource and the line, which stops the whole parse.
            if (patternMatchers == null)
            {
                throw new ArgumentException($"Error processing patterns in {PatternSource}, pattern# {lineNo}: {errorMessage}");
            }

            return patternMatchers;
        }

        /// <summary>
        /// A pattern token whose text matches a built-in class name, ignoring case, gets a fixed
        /// comparer. For example, "uppercase" returns the "Uppercase" comparer. Any other text is
        /// passed to GetComparer with comparerCount.
        /// </summary>
        protected ITokenComparerPlus LoadComparer(ISequentialToken patternToken, int comparerCount)
        {
            if (String.Compare(patternToken.Text, "Capitalized", StringComparison.OrdinalIgnoreCase) == 0)
                return GetCapitalizedComparer();
            if (String.Compare(patternToken.Text, "MixedCase", StringComparison.OrdinalIgnoreCase) == 0)
                return new TokenComparerPlus("MixedCase", false);
            if (String.Compare(patternToken.Text, "Uppercase", StringComparison.OrdinalIgnoreCase) == 0)
                return new TokenComparerPlus("Uppercase", false);
            if (String.Compare(patternToken.Text, "OrdinalNumber", StringComparison.OrdinalIgnoreCase) == 0)
                return new TokenComparerPlus("OrdinalNumber", false);
            if (String.Compare(patternToken.Text, "CardinalNumber", StringComparison.OrdinalIgnoreCase) == 0)
                return new TokenComparerPlus("CardinalNumber", false);
            if (String.Compare(patternToken.Text, "MathNumber", StringComparison.OrdinalIgnoreCase) == 0)
                return new TokenComparerPlus("MathNumber", false);
            // The keyword "DecimalNumber" maps to a comparer named "Decimal", not "DecimalNumber".
            if (String.Compare(patternToken.Text, "DecimalNumber", StringComparison.OrdinalIgnoreCase) == 0)
                return new TokenComparerPlus("Decimal", false);
            if (String.Compare(patternToken.Text, "Integer", StringComparison.OrdinalIgnoreCase) == 0)
                return new TokenComparerPlus("Integer", false);

            return GetComparer(patternToken, comparerCount);
        }
    }
}
