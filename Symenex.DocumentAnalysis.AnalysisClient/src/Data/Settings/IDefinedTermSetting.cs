/*
 * Contract for a defined-term setting: an id and its list of values.
 */
using System.Collections.Generic;

namespace Symenex.DocumentAnalysis.AnalysisClient.Data.Settings
{
    public interface IDefinedTermSetting
    {
        int Id { get; set; }
        List<DefinedTermSettingValue> Settings { get; set; }
    }
}
