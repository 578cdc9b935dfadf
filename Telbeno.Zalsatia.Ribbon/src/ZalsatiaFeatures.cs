using Telbeno.Zalsatia.Common;

namespace Telbeno.Zalsatia.Ribbon
{
    /// <summary>
    /// Add-in features that are logged under their own instrumentation name (each value is the
    /// matching InstrumentationFunctionality).
    /// </summary>
    public enum ZalsatiaFeatures
    {
        LPAForms = InstrumentationFunctionality.LPAForms
    }
}
