/*
 * Serialised as a data contract with explicit values, so renaming or renumbering members changes
 * what is exchanged.
 */
using System.Runtime.Serialization;

namespace Symenex.DocumentAnalysis.AddIn.UI.ViewModels
{
    [DataContract(Namespace = "http://www.symenex.example/2015/shared")]
    public enum EResultType
    {
        [EnumMember]
        Total = 0,
        
        [EnumMember]
        FalsePositive = 1,
        
        [EnumMember]
        Miss = 2,
        
        [EnumMember]
        NotScored = 3
    }
}
