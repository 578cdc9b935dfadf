using System;

namespace Symenex.DocumentAnalysis.AddIn.UI.Properties
{
    /// <summary>Specify the details of implicitly used symbol when it is marked as <see cref="T:Symenex.DocumentAnalysis.AddIn.UI.Properties.ImplicitUseTargetFlags.WithMembers" /> or <see cref="F:Symenex.DocumentAnalysis.AddIn.UI.Properties.ImplicitUseTargetFlags.Default" />.</summary>
    [Flags]
    public enum ImplicitUseKindFlags
    {
        /// <summary>
        /// Default is Access | Assign | InstantiatedWithFixedConstructorSignature, that is 1 | 2 |
        /// 4 = 7. InstantiatedNoFixedConstructorSignature (8) is not part of it.
        /// </summary>
        Default = Access | Assign | InstantiatedWithFixedConstructorSignature, // 0x00000007
        Access = 1,
        Assign = 2,
        InstantiatedWithFixedConstructorSignature = 4,
        /// <summary>
        /// Must stay a distinct power of two so that it can be combined with the other flags.
        /// </summary>
        InstantiatedNoFixedConstructorSignature = 8,
    }
}
