using System;

namespace Symenex.DocumentAnalysis.AddIn.UI.Properties
{
    /// <summary>Specify what is considered to be used implicitly when marked with <see cref="T:Symenex.DocumentAnalysis.AddIn.UI.Properties.MeansImplicitUseAttribute" /> or <see cref="T:Symenex.DocumentAnalysis.AddIn.UI.Properties.UsedImplicitlyAttribute" />.</summary>
    [Flags]
    public enum ImplicitUseTargetFlags
    {
        /// <summary>
        /// Default equals Itself (1).
        /// </summary>
        Default = Itself, // 0x00000001
        Itself = 1,
        Members = 2,
        /// <summary>
        /// WithMembers is Members | Itself, that is 2 | 1 = 3.
        /// </summary>
        WithMembers = Members | Itself, // 0x00000003
    }
}
