/*
 * Looks up the QC properties for an abbreviation. It returns null when the abbreviation is null,
 * the map is null or the key is absent, so callers test one value instead of guarding each case.
 */
using System.Collections.Generic;
using Symenex.NaturalLanguageProcessor;
using Symenex.DocumentAnalysis.Core.Abbreviations.Instances;
using Symenex.DocumentAnalysis.Core.Properties;

namespace Symenex.DocumentAnalysis.Core.Abbreviations.QualityCheck
{
    public static class ExtensionMethods
    {
        internal static IAbbreviationQCProperties GetAbbreviationQCProperties(this IReadOnlyDictionary<IAbbreviation, IAbbreviationQCProperties> abbreviationQCProperties, IAbbreviation abbreviation)
        {
            IAbbreviationQCProperties value;
            if (abbreviation != null && abbreviationQCProperties != null)
            {
                if (abbreviationQCProperties.TryGetValue(abbreviation, out value))
                {
                    return value;
                }
            }

            return null;
        }
    }
}
