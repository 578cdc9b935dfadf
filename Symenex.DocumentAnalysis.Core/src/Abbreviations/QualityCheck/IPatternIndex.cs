/*
 * Quality-check settings for an abbreviation: how its instances should appear and whether it goes
 * into the LOA. Both are settable. Each enum's first member is 0, so Variable and
 * InstanceCountDependent are the default values.
 */
using Symenex.DocumentAnalysis.Core.Citations;

namespace Symenex.DocumentAnalysis.Core.Abbreviations.QualityCheck
{
    internal enum AbbreviationInstanceForm
    {
        Variable,
        AlwaysAbbreviate,
        AlwaysExpand
    }

    internal enum AbbreviationLoaInclusion
    { 
        InstanceCountDependent,
        AlwaysExclude,
        AlwaysInclude
    }

    internal interface IAbbreviationQCProperties
    {
        AbbreviationInstanceForm InstanceForm { get; set; }

        AbbreviationLoaInclusion LoaInclusion { get; set; }
    }
}
