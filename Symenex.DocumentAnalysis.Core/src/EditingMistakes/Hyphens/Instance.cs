/*
 * Enums for hyphenation checks: the outcome of a comparison, the kind of hyphenated token, and
 * whether an instance uses a space, a hyphen or a compound form.
 */
namespace Symenex.DocumentAnalysis.Core.EditingMistakes.Hyphens
{
    public enum CompareResult
    {
        FullMatch,

        Inconsistent,

        NoMatch
    }
    
    public enum HyphenatedTokenCategory
    {
        DocumentHyphenation,
        Prefix,
        Fraction,
        Number,
        Direction,
        None
    }

    internal enum InstanceCategory
    {
        Space,
        Hyphen,
        Compound
    }
}
