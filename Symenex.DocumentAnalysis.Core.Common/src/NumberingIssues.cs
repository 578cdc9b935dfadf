/*
 * Kinds of numbering issue. None is zero, so it is the default value.
 */
namespace Symenex.DocumentAnalysis.Core.Common
{
    public enum NumberingIssues
    {
        None,

        CrossLinked
    }
}
