/*
 * Chooses which forms of a term are excluded; All has the value 3, which is OnlyPlural plus
 * OnlyPossessive (1 + 2).
 */
namespace Symenex.DocumentAnalysis.Core.Terms.UsedButNotDefined
{
    public enum ExclusionFormsType : long
    {
        AsIs = 0,
        OnlyPlural = 1,
        OnlyPossessive = 2,
        All = 3
    }
}
