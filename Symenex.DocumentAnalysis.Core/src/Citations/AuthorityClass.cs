/*
 * Classes of cited authority: case, legislation or rule, or custom.
 */
namespace Symenex.DocumentAnalysis.Core.Citations
{
    internal enum AuthorityClass
    {
        Case,
        LegislationOrRule,
        Custom
    }
}
