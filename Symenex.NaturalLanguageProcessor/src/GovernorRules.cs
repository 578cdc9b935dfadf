/*
 * Holds one governor rule set as a data contract: a threshold expression level and lists of
 * suppression rules, message rules, suppression token rules and category names, each a separately
 * serialized member.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;
using System.Xml.Serialization;

namespace Symenex.NaturalLanguageProcessor
{
    [DataContractAttribute]
    public class GovernorRules
    {
        [DataMemberAttribute] public double ThresholdExpressionLevel { get; set; }
        [DataMemberAttribute] public List<SuppressionRule> SuppressionRules { get; set; }
        [DataMemberAttribute] public List<MessageRule> MessageRules { get; set; }
        [DataMemberAttribute] public List<SuppressionTokenRule> SuppressionTokenRules { get; set; }
        [DataMemberAttribute] public List<string> UsedButNotDefinedBannedCategories { get; set; }
    }
}
