/*
 * Exposes the stored master-list settings as a collection of MasterListSetting.
 */
using Symenex.DocumentAnalysis.Core.Common;
using System.Collections.Generic;

namespace Symenex.DocumentAnalysis.Core.Abbreviations.MasterList
{
    internal interface IMasterListDataStoreAgent
    {
        ICollection<MasterListSetting> MasterLists { get; }
    }
}
