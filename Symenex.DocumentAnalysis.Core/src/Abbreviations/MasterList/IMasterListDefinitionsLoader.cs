using Symenex.DocumentAnalysis.Core.Common;
using Symenex.DocumentAnalysis.Core.Subjects.DocumentSection;
using Symenex.NaturalLanguageProcessor;
using System.Collections.Generic;

namespace Symenex.DocumentAnalysis.Core.Abbreviations.MasterList
{
    /// <summary>
    /// Contract for Providing definitions from external documents, such as a Table of Legal Abbreviations or Master List.
    /// </summary>
    internal interface IMasterListDefinitionsLoader
    {
        /// <summary>
        /// Appends load outcomes to runningResults instead of returning them.
        /// </summary>
        void LoadDefinitions(ICollection<MasterListValueSetting> definitions, ICollection<TokenResult> runningResults);
    }
}
