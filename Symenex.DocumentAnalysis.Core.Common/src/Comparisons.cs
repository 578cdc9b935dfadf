/*
 * Static comparers for sorting tokens, results and phrases by position, length or count, each
 * exposed through a Get method that returns the private method as a Comparison delegate for
 * List.Sort and similar calls. Position comparers read the Id of the first token of a result,
 * phrase or token list. Their null rules differ: some place null items first and others last. The
 * TokenResult descending comparer keeps non-null items first like its ascending twin, while the
 * phrase descending comparer negates the whole ascending result. The children-aware comparer
 * builds on the ascending ITokenResult comparer and recurses into first children on ties.
 */
using Symenex.DocumentAnalysis.Core.Common.Plus;
using Symenex.NaturalLanguageProcessor;

namespace Symenex.DocumentAnalysis.Core.Common
{
    /// <summary>
    ///     Global comparers (Comparison<T>)
    /// </summary>
    public static class Comparisons
    {
        public static System.Comparison<ISequentialToken> GetCompareISequentialTokenPlusPosition()
        {
            return CompareISequentialTokenPlusPosition;
        }

        /// <summary>
        /// Orders by DocumentId, then by token Id, and a null token sorts before any non-null one.
        /// Example: (doc 1, id 9) precedes (doc 2, id 0).
        /// </summary>
        private static int CompareISequentialTokenPlusPosition(ISequentialToken a, ISequentialToken b)
        {
            if (a != null && b != null)
            {
                if (a.DocumentId < b.DocumentId)
                    return -1;
                if (a.DocumentId > b.DocumentId)
                    return 1;
                if (a.Id < b.Id)
                    return -1;
                if (a.Id > b.Id)
                    return 1;
                return 0;
            }
            if (a != null)
                return 1;
            if (b != null)
                return -1;
            return 0;
        }

        public static System.Comparison<TokenSequenceMatcherPlus> GetCompareTokenSequenceMatcherPlusComparerCount()
        {
            return CompareTokenSequenceMatcherPlusComparerCount;
        }

        /// <summary>
        /// Ascending by the number of Comparers; both arguments and their Comparers lists must be
        /// non-null.
        /// </summary>
        private static int CompareTokenSequenceMatcherPlusComparerCount(TokenSequenceMatcherPlus a,
            TokenSequenceMatcherPlus b)
        {
            if (a.Comparers.Count > b.Comparers.Count)
                return 1;
            if (a.Comparers.Count < b.Comparers.Count)
                return -1;
            return 0;
        }

        public static System.Comparison<MicroEngineResult> GetCompareMicroEngineResultTitleLengthDesc()
        {
            return CompareMicroEngineResultTitleLengthDesc;
        }

        /// <summary>
        /// Longer titles sort first, equal lengths compare equal, and null items sort last; titles
        /// must be non-null.
        /// </summary>
        private static int CompareMicroEngineResultTitleLengthDesc(MicroEngineResult a, MicroEngineResult b)
        {
            if (a != null && b != null)
            {
                if (a.Title.Length < b.Title.Length)
                    return 1;
                if (a.Title.Length > b.Title.Length)
                    return -1;
                return 0;
            }
            if (a != null)
                return -1;
            if (b != null)
                return 1;
            return 0;
        }

        public static System.Comparison<TokenResult> GetCompareTokenResultPositionDesc()
        {
            return CompareTokenResultPositionDesc;
        }

        /// <summary>
        /// Descending by the Id of the first token of the first text source, with null results
        /// last; those first list entries must exist, or indexing throws.
        /// </summary>
        private static int CompareTokenResultPositionDesc(TokenResult a, TokenResult b)
        {
            if (a != null && b != null)
            {
                if (a.TextSources[0].Tokens[0].Id < b.TextSources[0].Tokens[0].Id)
                    return 1;
                if (a.TextSources[0].Tokens[0].Id > b.TextSources[0].Tokens[0].Id)
                    return -1;
                return 0;
            }
            if (a != null)
                return -1;
            if (b != null)
                return 1;
            return 0;
        }

        public static System.Comparison<TokenResult> GetCompareTokenResultPositionAsc()
        {
            return CompareTokenResultPositionAsc;
        }

        /// <summary>
        /// Ascending twin of the comparer above; any exception while reading the first token, such
        /// as from an empty list, makes the pair compare equal instead of failing the sort.
        /// </summary>
        private static int CompareTokenResultPositionAsc(TokenResult a, TokenResult b)
        {
            try
            {
                if (a != null && b != null)
                {
                    if (a.TextSources[0].Tokens[0].Id < b.TextSources[0].Tokens[0].Id)
                        return -1;
                    if (a.TextSources[0].Tokens[0].Id > b.TextSources[0].Tokens[0].Id)
                        return 1;
                    return 0;
                }
            }
            catch
            {
                return 0;
            }
            if (a != null)
                return -1;
            if (b != null)
                return 1;
            return 0;
        }

        public static System.Comparison<ITokenResult> GetCompareITokenResultPositionAsc()
        {
            return CompareITokenResultPositionAsc;
        }

        /// <summary>
        /// Same rules as CompareTokenResultPositionAsc, applied to the interface type.
        /// </summary>
        private static int CompareITokenResultPositionAsc(ITokenResult a, ITokenResult b)
        {
            try
            {
                if (a != null && b != null)
                {
                    if (a.TextSources[0].Tokens[0].Id < b.TextSources[0].Tokens[0].Id)
                        return -1;
                    if (a.TextSources[0].Tokens[0].Id > b.TextSources[0].Tokens[0].Id)
                        return 1;
                    return 0;
                }
            }
            catch
            {
                return 0;
            }
            if (a != null)
                return -1;
            if (b != null)
                return 1;
            return 0;
        }

        // Very similar to the one above, but takes child states, if any, into account.
        // If both passed states have children then recursion is called on the first children.
        public static System.Comparison<ITokenResult> GetCompareITokenResultAndChildrenPositionAsc()
        {
            return CompareITokenResultAndChildrenPositionAsc;
        }

        /// <summary>
        /// Ties on first-token position are broken by children: a result with a Children list sorts
        /// before one whose Children is null. When both lists are non-empty, the first children are
        /// compared the same way, recursively, and if either list is empty the tie stands. Example:
        /// equal first ids, a with children and b with null Children gives -1.
        /// </summary>
        private static int CompareITokenResultAndChildrenPositionAsc(ITokenResult a, ITokenResult b)
        {
            int compare = CompareITokenResultPositionAsc(a, b);
            if (compare == 0)
            {
                if (a.Children != null)
                {
                    if (b.Children == null)
                    {
                        compare = -1;
                    }
                    else
                    {
                        if ((a.Children.Count > 0) && (b.Children.Count > 0))
                        {
                            compare = CompareITokenResultAndChildrenPositionAsc(a.Children[0], b.Children[0]);
                        }
                    }
                }
                else
                {
                    if (b.Children != null)
                    {
                        compare = 1;
                    }
                }
            }
            return compare;
        }

        public static System.Comparison<ITokenResultPhrase> GetCompareTokenResultPhrasePositionAsc()
        {
            return CompareTokenResultPhrasePositionAsc;
        }

        /// <summary>
        /// Phrases with at least one token sort by the first token's Id and come before null or
        /// empty phrases, which compare equal to each other.
        /// </summary>
        private static int CompareTokenResultPhrasePositionAsc(ITokenResultPhrase a, ITokenResultPhrase b)
        {
            if (a != null && a.Tokens != null && a.Tokens.Count > 0 && b != null && b.Tokens != null && b.Tokens.Count > 0)
            {
                if (a.Tokens[0].Id < b.Tokens[0].Id)
                    return -1;
                if (a.Tokens[0].Id > b.Tokens[0].Id)
                    return 1;
                return 0;
            }
            if (a != null && a.Tokens != null && a.Tokens.Count > 0)
                return -1;
            if (b != null && b.Tokens != null && b.Tokens.Count > 0)
                return 1;
            return 0;
        }

        public static System.Comparison<ITokenResultPhrase> GetCompareTokenResultPhrasePositionDesc()
        {
            return CompareTokenResultPhrasePositionDesc;
        }

        private static int CompareTokenResultPhrasePositionDesc(ITokenResultPhrase a, ITokenResultPhrase b)
        {
            // Negates the whole ascending result, so here null or empty phrases come first: a
            // phrase with tokens against an empty one gives 1 instead of -1.
            return -1 * CompareTokenResultPhrasePositionAsc(a, b);
        }

        public static System.Comparison<MicroEnginePhrase> GetCompareMicroenginePhrasePositionAsc()
        {
            return CompareMicroenginePhrasePositionAsc;
        }

        /// <summary>
        /// Same rules as the phrase comparer, but on the Id of the first entry in TokenIds.
        /// </summary>
        private static int CompareMicroenginePhrasePositionAsc(MicroEnginePhrase a, MicroEnginePhrase b)
        {
            if (a != null && a.TokenIds != null && a.TokenIds.Count > 0 && b != null && b.TokenIds != null && b.TokenIds.Count > 0)
            {
                if (a.TokenIds[0].Id < b.TokenIds[0].Id)
                    return -1;
                if (a.TokenIds[0].Id > b.TokenIds[0].Id)
                    return 1;
                return 0;
            }
            if (a != null && a.TokenIds != null && a.TokenIds.Count > 0)
                return -1;
            if (b != null && b.TokenIds != null && b.TokenIds.Count > 0)
                return 1;
            return 0;
        }

        public static System.Comparison<IToken> GetCompareITokenPosition()
        {
            return CompareITokenPosition;
        }

        /// <summary>
        /// Ascending by Id with null tokens first, as in the sequential token comparer.
        /// </summary>
        private static int CompareITokenPosition(IToken a, IToken b)
        {
            if (a != null && b != null)
            {
                if (a.Id < b.Id)
                    return -1;
                if (a.Id > b.Id)
                    return 1;
                return 0;
            }
            if (a != null)
                return 1;
            if (b != null)
                return -1;
            return 0;
        }

        public static System.Comparison<ITokenResult> GetCompareTokenResultTitleLengthDesc()
        {
            return CompareTokenResultTitleLengthDesc;
        }

        /// <summary>
        /// Longer Text sorts first; equal lengths fall back to more tokens first when both are
        /// ISemanticUnit with non-null Tokens, otherwise equal. Null items sort last. Example: two
        /// texts of length 5 with 3 and 2 tokens put the 3-token one first.
        /// </summary>
        private static int CompareTokenResultTitleLengthDesc(ITokenResult a, ITokenResult b)
        {
            if (a != null && b != null)
            {
                if (a.Text.Length < b.Text.Length)
                    return 1;
                if (a.Text.Length > b.Text.Length)
                    return -1;
                ISemanticUnit semA = a as ISemanticUnit;
                ISemanticUnit semB = b as ISemanticUnit;
                if (semA != null && semB != null && semA.Tokens != null && semB.Tokens != null)
                {
                    if (semA.Tokens.Count < semB.Tokens.Count)
                        return 1;
                    if (semA.Tokens.Count > semB.Tokens.Count)
                        return -1;
                }
                return 0;
            }
            if (a != null)
                return -1;
            if (b != null)
                return 1;
            return 0;
        }
    }
}
