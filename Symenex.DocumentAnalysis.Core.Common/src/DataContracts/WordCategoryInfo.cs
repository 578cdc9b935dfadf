/*
 * Serializable pairing of a word category index with its authority type. It has only the
 * two-argument constructor, and AnalysisRequest turns a list of these into an index-to-type
 * dictionary.
 */
using System.Runtime.Serialization;

namespace Symenex.DocumentAnalysis.Core.Common.DataContracts
{
    [DataContract]
    public class WordCategoryInfo
    {
        public WordCategoryInfo(int wordCategoryIndex, EAuthorityType authorityType)
        {
            WordCategoryIndex = wordCategoryIndex;
            AuthorityType = authorityType;
        }

        [DataMember]
        public int WordCategoryIndex { get; set; }

        [DataMember]
        public EAuthorityType AuthorityType { get; set; }
    }
}
