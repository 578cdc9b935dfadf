using System.Collections.Generic;

using Symenex.NaturalLanguageProcessor;

namespace Symenex.DocumentAnalysis.Core.Terms.Definitions
{
    /// <summary>
    /// <para>Describes an abstract term: The definition (term tokens) and all usages (use cases)</para>
    /// </summary>
    public class DefinedTerm
    {
        #region fields

        /// <summary>
        /// Kept in step with the definition by the Definition setter; never null.
        /// </summary>
        private string _exactText = string.Empty;

        private TokenLinkedList _definition;

        public readonly List<DefinedTermUsage> Usages = new List<DefinedTermUsage>();

        public TermMatcher WhatFoundIt;

        public DefinedTermCommon.DefinedTermErrorFlags Errors;

        #endregion

        #region properties

        /// <summary>
        /// <para>The definition of the term</para>
        /// </summary>
        public TokenLinkedList Definition
        {
            get
            {
                return _definition;
            }

            // Setting the definition also refreshes ExactText; a null or empty list resets it to
            // an empty string.
            set
            {
                _definition = value;

                if (_definition == null || _definition.IsEmpty)
                {
                    ExactText = string.Empty;
                }

                else
                {
                    ExactText = _definition.ToString(_definition.First, null);
                }
            }
        }

        /// <summary>
        /// <para>The string representation of the definintion</para>
        /// </summary>
        public string ExactText
        {
            get
            {
                return _exactText;
            }

            set
            {
                // A null value is stored as an empty string, so callers can use ExactText without
                // a null check.
                _exactText = value ?? string.Empty;
            }
        }

        #endregion

        #region comparisons

        /// <summary>
        /// <para>Comparison method for LINQ sorting.</para>
        /// <para>Longest definitions first.</para>
        /// </summary>
        public static int DefinitionLongestToShortestLengthComparison(DefinedTerm first, DefinedTerm second)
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
            if (first._definition == second._definition)
            {
                return 0;
            }

            // first < second
            if (first._definition == null)
            {
                return -1;
            }

            // first > second
            if (second._definition == null)
            {
                return 1;
            }

            // longest first
            return first._definition.Count.CompareTo(second._definition.Count) * -1;
        }

        #endregion
    }
}
