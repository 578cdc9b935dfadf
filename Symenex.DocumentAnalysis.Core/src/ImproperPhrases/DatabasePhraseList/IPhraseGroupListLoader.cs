/*
 * Loads phrase groups from PhraseGroupSetting values. It returns nothing, so the outcomes go into
 * the caller's running TokenResult collection.
 */
using Symenex.DocumentAnalysis.Core.Common;
using Symenex.NaturalLanguageProcessor;
using System.Collections.Generic;
namespace Symenex.DocumentAnalysis.Core.ImproperPhrases.DatabasePhraseList
{
    internal interface IPhraseGroupListLoader
    {
        void LoadPhraseGroups(ICollection<PhraseGroupSetting> phraseGroupLists, ICollection<TokenResult> runningResults);
    }
}
