/*
 * Groups two public enums for defined terms: combinable error flags for definition problems, and a
 * plain matcher kind.
 */
namespace Symenex.DocumentAnalysis.Core.Terms.Definitions
{
    using System;

    public static class DefinedTermCommon
    {
        /// <summary>
        /// Bits combine, so a term defined twice and never used gives 1 | 4 = 5.
        /// </summary>
        [Flags]
        public enum DefinedTermErrorFlags
        {
            None = 0,
            DefinedMoreThanOnce = 1 << 0,
            UsedBeforeDefined = 1 << 1,
            DefinedButNotUsed = 1 << 2
        }

        public enum TermMatcherType
        {
            Delimited,
            PrecedingText,
            FollowingText,
            Unknown,
        }
    }
}
