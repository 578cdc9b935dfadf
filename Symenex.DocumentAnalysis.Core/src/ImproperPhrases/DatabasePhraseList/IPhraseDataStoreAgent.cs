/*
 * Exposes the stored phrase group list settings as a collection of PhraseGroupListSetting.
 */
using Symenex.DocumentAnalysis.Core.Common;
using System.Collections.Generic;

namespace Symenex.DocumentAnalysis.Core.ImproperPhrases.DatabasePhraseList
{
    internal interface IPhraseDataStoreAgent
    {
        ICollection<PhraseGroupListSetting> PhraseGroupLists { get; }
    }
}
