/*
 * Kinds of abbreviation result. Abbreviation, Description and Definition are aliases that share
 * values with AbbreviationInstance, AbbreviationDescriptionInstance and UsageInstance.
 */
using System.Diagnostics.CodeAnalysis;

namespace Symenex.DocumentAnalysis.Core.Common
{
    public enum AbbreviationResultType
    {
        Unknown = 0,
        AbbreviationInstance,
        AbbreviationDescriptionInstance,
        AbbreviationInlineDefinedInstance,
        Abbreviation = AbbreviationInstance,
        Description = AbbreviationDescriptionInstance,
        AbbreviationDefinition = 4,
        UsageInstance = 5,
        Definition = UsageInstance
    }

}
