using System.Collections.Generic;
using System.Xml.Serialization;

namespace Symenex.DocumentAnalysis.Core.Common
{
    /// <summary>
    ///     Container to hold the array
    ///     of DefinedTermSettingValue objects.
    /// </summary>
    public class DefinedTermSetting
    {
        /// <summary>
        /// Excluded from XML serialization, so a deserialized instance always has Id 0.
        /// </summary>
        [XmlIgnore] public int Id { get; set; }

        public List<DefinedTermSettingValue> Settings { get; set; }
    }
}
