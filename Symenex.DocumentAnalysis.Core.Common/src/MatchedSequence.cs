/*
 * Keeps one matched path as two lists, a comparer and the token it accepted, which a search grows
 * with Add and shrinks with RemoveLast as it moves forward and backtracks. Clone takes a snapshot
 * that later changes to this instance do not affect. Each method checks each list for null on its
 * own.
 */
using System.Collections.Generic;
using Symenex.DocumentAnalysis.Core.Common.Comparers;
using Symenex.DocumentAnalysis.Core.Common.Plus;

namespace Symenex.DocumentAnalysis.Core.Common
{
    public class MatchedSequence
    {
        public List<ITokenComparerPlus> Comparers { get; }
        public List<ISequentialTokenPlus> Tokens { get; }

        public MatchedSequence(List<ITokenComparerPlus> comparers, List<ISequentialTokenPlus> tokens)
        {
            Comparers = comparers;
            Tokens = tokens;
        }

        public void Add(ITokenComparerPlus comparer, ISequentialTokenPlus token)
        {
            if (Comparers != null)
            {
                Comparers.Add(comparer);
            }
            if (Tokens != null)
            {
                Tokens.Add(token);
            }
        }

        /// <summary>
        /// Drops the newest comparer and the newest token, undoing one Add. On an empty list this
        /// does nothing, so extra calls are harmless.
        /// </summary>
        public void RemoveLast()
        {
            if (Comparers != null && Comparers.Count > 0)
            {
                Comparers.RemoveAt(Comparers.Count - 1);
            }
            if (Tokens != null && Tokens.Count > 0)
            {
                Tokens.RemoveAt(Tokens.Count - 1);
            }
        }

        public void Clear()
        {
            if (Comparers != null)
            {
                Comparers.Clear();
            }
            if (Tokens != null)
            {
                Tokens.Clear();
            }
        }

        /// <summary>
        /// Builds a new token list, so later Add, RemoveLast or Clear on this instance leave the
        /// copy unchanged. Comparers are copied through TokenComparerPlus.CloneComparers.
        /// </summary>
        public MatchedSequence Clone()
        {
            return new MatchedSequence(TokenComparerPlus.CloneComparers(Comparers), new List<ISequentialTokenPlus>(Tokens));
        }       
    }
}
