using System.Collections.Generic;

namespace Symenex.DocumentAnalysis.Core.Abbreviations
{
    /// <summary>
    /// Keys abbreviation maps by the abbreviation's own equality and hash, so "(ABC)" and "ABC"
    /// meet in one entry while a <see cref="VariantAbbreviation"/> keeps its own hash and entry.
    /// </summary>
    internal class AbbreviationEqualityComparer : IEqualityComparer<IAbbreviation>
    {
        public bool Equals(IAbbreviation x, IAbbreviation y)
        {
            if (ReferenceEquals(x, y))
            {
                return true;
            }

            return x != null && y != null && x.Equals(y);
        }

        public int GetHashCode(IAbbreviation obj)
        {
            return obj?.GetHashCode() ?? 0;
        }
    }
}
