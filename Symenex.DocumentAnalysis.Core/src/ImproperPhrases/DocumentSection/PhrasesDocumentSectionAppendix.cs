/*
 * Phrase section for appendix text; it reports its results under the Body group name.
 */
using Symenex.DocumentAnalysis.Core.Common;

namespace Symenex.DocumentAnalysis.Core.ImproperPhrases.DocumentSection
{
    class PhrasesDocumentSectionAppendix : BasePhrasesDocumentSection
    {
        protected override EGroupName ResultGroupNameKind
        {
            get
            {
                return EGroupName.Body;
            }
        }
    }
}
