/*
 * Finds the phrase that abbreviation markups are written to by following the last child down the
 * result tree.
 */
namespace Symenex.DocumentAnalysis.Core.Abbreviations
{
    using Symenex.NaturalLanguageProcessor;
    using System.Linq;

    internal static class TokenResultExtensions
    {
        /// <summary>
        /// With children, it recurses into the last child and returns that answer even if it is
        /// null. Only a result with no children, or whose last child entry is null, falls back to
        /// its last text source, giving null if that source is not an ITokenResultPhrase.
        /// </summary>
        internal static ITokenResultPhrase GetLastTokenResultPhrase(this ITokenResult result)
        {
            if (result != null)
            {
                if (result.Children != null && result.Children.Count > 0)
                {
                    var child = result.Children.LastOrDefault();
                    if (child != null)
                    {
                        return child.GetLastTokenResultPhrase();
                    }
                }
                if (result.TextSources != null && result.TextSources.Count > 0)
                {
                    return result.TextSources.LastOrDefault() as ITokenResultPhrase;
                }
            }
            return null;
        }
    }
}
