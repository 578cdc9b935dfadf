/*
 * Contract for one description and value pair of a defined-term setting.
 */
namespace Symenex.DocumentAnalysis.AnalysisClient.Data.Settings
{
    public interface IDefinedTermSettingValue
    {
        string Description { get; set; }
        string Value { get; set; }
    }
}
