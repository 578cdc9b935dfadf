/*
 * One defined-term setting, identified by Id, with its list of description and value pairs;
 * AddDefinedTermSettings posts a list of these as one JSON array.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace Symenex.DocumentAnalysis.AnalysisClient.Data.Settings
{
    [DataContract(Namespace = "http://schemas.datacontract.org/2004/07/Symenex.DocumentAnalysis.AnalysisClient.Data.Settings")]
    public class DefinedTermSetting : IDefinedTermSetting
    {
        [DataMember]
        public int Id { get; set; }

        [DataMember]
        public List<DefinedTermSettingValue> Settings { get; set; }
    }
}
