/*
 * Holds the description and value strings of one entry in a DefinedTermSetting's Settings list.
 */
namespace Symenex.DocumentAnalysis.AnalysisClient.Data.Settings
{
    public class DefinedTermSettingValue : IDefinedTermSettingValue
    {
        public string Description { get; set; }
        public string Value { get; set; }
    }
}
