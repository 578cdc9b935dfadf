/*
 * Pairs a word category index with an authority type; the constructor sets both, and both stay
 * settable afterwards.
 */
using Symenex.DocumentAnalysis.Core.Common;

namespace Symenex.DocumentAnalysis.AnalysisClient.Data.Analysis.Request
{
    public class WordCategoryInfo
    {
        public WordCategoryInfo(int wordCategoryIndex, EAuthorityType authorityType)
        {
            WordCategoryIndex = wordCategoryIndex;
            AuthorityType = authorityType;
        }

        public int WordCategoryIndex { get; set; }
        public EAuthorityType AuthorityType { get; set; }
    }
}
