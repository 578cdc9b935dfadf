/*
 * Phrase section for appendix list text; it reports its results under the References group name.
 */
using Symenex.DocumentAnalysis.Core.Common;

namespace Symenex.DocumentAnalysis.Core.ImproperPhrases.DocumentSection
{
    class PhrasesDocumentSectionAppendixList : BasePhrasesDocumentSection
    {
        protected override EGroupName ResultGroupNameKind
        {
            get
            {
                return EGroupName.References;
            }
        }
    }
}
