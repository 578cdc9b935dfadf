using Symenex.NaturalLanguageProcessor;

namespace Symenex.DocumentAnalysis.Core.Terms.Definitions
{
    /// <summary>
    /// <para>Describes a usage of a defined term</para>
    /// </summary>
    public class DefinedTermUsage
    {
        #region fields
        /// <summary>
        /// Set when this usage appears before the definition it refers to.
        /// </summary>
        public DefinedTermCommon.DefinedTermErrorFlags Errors;
        public TokenLinkedList Definition;
        public TokenLinkedList Usage;
        #endregion

        #region comparisons

        /// <summary>
        /// <para>Compares the usage by first text index</para>
        /// </summary>
        public static int TextIndexComparison(DefinedTermUsage first, DefinedTermUsage second)
        {
            // same (including null)
            if (first == second)
            {
                return 0;
            }

            // first < second
            if (first == null)
            {
                return -1;
            }

            // first > second
            if (second == null)
            {
                return 1;
            }

            // same (including null)
            if (first.Usage == second.Usage)
            {
                return 0;
            }

            // first < second
            if (first.Usage == null)
            {
                return -1;
            }

            // first > second
            if (second.Usage == null)
            {
                return 1;
            }

            return Token.TextIndexComparison(first.Usage.First, second.Usage.First);
        }

        #endregion
    }
}
