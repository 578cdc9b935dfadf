/*
 * Phrase section for executive summary text; its results are reported under the ExecutiveSummary
 * group name.
 */
using Symenex.DocumentAnalysis.Core.Common;

namespace Symenex.DocumentAnalysis.Core.ImproperPhrases.DocumentSection
{
    class PhrasesDocumentSectionExecutiveSummary : BasePhrasesDocumentSection
    {
        protected override EGroupName ResultGroupNameKind
        {
            get
            {
                return EGroupName.ExecutiveSummary;
            }
        }
    }
}
