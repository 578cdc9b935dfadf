/*
 * Plain pair of a description string and a value string, with no logic.
 */
namespace Symenex.DocumentAnalysis.Core.Common
{
    public class DefinedTermSettingValue
    {
        public string Description { get; set; }
        public string Value { get; set; }
    }
}
