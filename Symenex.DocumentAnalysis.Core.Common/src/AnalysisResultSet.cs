/*
 * Data-contract enum of four analysis result set options: All, Dashboard, Limit and None.
 */
using System.Runtime.Serialization;

namespace Symenex.DocumentAnalysis.Core.Common
{
    [DataContract]
    public enum AnalysisResultSet
    {
        [EnumMember] All,
        [EnumMember] Dashboard,
        [EnumMember] Limit,
        [EnumMember] None
    }
}
