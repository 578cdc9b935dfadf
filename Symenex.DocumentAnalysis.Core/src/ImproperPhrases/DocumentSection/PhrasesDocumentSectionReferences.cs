/*
 * Phrase section for references text; its results are reported under the References group name.
 */
using Symenex.DocumentAnalysis.Core.Common;

namespace Symenex.DocumentAnalysis.Core.ImproperPhrases.DocumentSection
{
    class PhrasesDocumentSectionReferences : BasePhrasesDocumentSection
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
