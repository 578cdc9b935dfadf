/*
 * Implements IEqualityComparer<WordText>, but both Equals and GetHashCode throw
 * NotSupportedException, so any collection or query given this comparer throws when it compares or
 * hashes.
 */
using Symenex.DocumentAnalysis.AddIn.UI.WordUtilities;
using System.Collections.Generic;
namespace Symenex.DocumentAnalysis.AddIn.UI.Abbreviations
{
    public class WordTextEquivalenceComparer : IEqualityComparer<WordText>
    {
        #region IEqualityComparer<WordText> Members

        public bool Equals(WordText x, WordText y)
        {
            throw new System.NotSupportedException();
        }

        public int GetHashCode(WordText obj)
        {
            throw new System.NotSupportedException();
        }
        #endregion
    }
}
