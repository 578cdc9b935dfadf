/*
 * Data-contract enum classifying legal authorities, such as case citations, legislation, rules,
 * constitution, regulation and user exception entries. Shorter alias names at the end reuse
 * existing values.
 */
using System.Diagnostics.CodeAnalysis;
using System.Runtime.Serialization;

namespace Symenex.DocumentAnalysis.Core.Common
{
    [DataContract(Namespace = "http://schemas.docanalysis.example/2015/shared")]
    public enum EAuthorityType
    {
        [EnumMember] UsFederalCaseCitation = 0,
        [EnumMember] UsStateCaseCitation,
        [EnumMember] GenericCaseCitation,
        [EnumMember] GenericLegislation,   // deprecate in favor of UsFederalLegislation and UsStateLegislation
        [EnumMember] Uncategorized,

        [EnumMember] UsFederalLegislation,
        [EnumMember] UsStateLegislation,

        [EnumMember] GenericRule,          // deprecate in favor of UsFederalRule and UsStateRule
        [EnumMember] UsFederalRule,
        [EnumMember] UsStateRule,
        /// <summary>
        /// The implicit members run 0 through 9, so the explicit values from 10 onward continue
        /// without a gap. A new implicit member added before None would take 10 and collide with
        /// it.
        /// </summary>
        [EnumMember] None = 10,
        [EnumMember] Constitution = 11,
        [EnumMember] Custom = 12,
        [EnumMember] Resource = 13,
        [EnumMember] Journal = 14,
        [EnumMember] Regulation = 15,
        [EnumMember] Authority = 16,
        [EnumMember] Dictionary = 17,
        [EnumMember] UserExceptionAdd = 18,
        [EnumMember] UserExceptionRemove = 19,
        /// <summary>
        /// These aliases have no EnumMember, so only the original names are part of the data
        /// contract; each alias equals the value of the member it names.
        /// </summary>
        Cases = GenericCaseCitation,
        FedCases = UsFederalCaseCitation,
        StateCases = UsStateCaseCitation,
        Statutes = GenericLegislation,
        FedStatutes = UsFederalLegislation,
        StateStatutes = UsStateLegislation,
        GenericRules = GenericRule,
        FedRules = UsFederalRule,
        StateRules = UsStateRule,
        Generic = Uncategorized
    }
}
