/*
 * Kinds of installation that the configuration reports through InstallType.
 */
namespace Symenex.DocumentAnalysis.AddIn.UI
{
    public enum InstallationType
    {
        Cloud,
        Offline,
        OnPremise
    }
}
