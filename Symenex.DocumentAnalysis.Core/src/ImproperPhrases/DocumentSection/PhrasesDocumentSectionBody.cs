/*
 * Phrase section for body text, and also the factory's fallback; its results use the Body group
 * name.
 */
using Symenex.DocumentAnalysis.Core.Common;

namespace Symenex.DocumentAnalysis.Core.ImproperPhrases.DocumentSection
{
    class PhrasesDocumentSectionBody : BasePhrasesDocumentSection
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
