using System.Collections.Generic;
using Symenex.NaturalLanguageProcessor;

namespace Symenex.DocumentAnalysis.Core.References.Auto
{
    /// <summary>
    /// Data structure holding the return value from the section references matcher
    /// </summary>
	public class SectionReferencesMatcherReturn
	{
        /// <summary>
        /// Gets the section references.
        /// </summary>
        /// <value>The section references.</value>
        public List<TokenResult> SectionReferences
		{
			// Only this class can replace the list; callers fill the list it already holds.
			get;
            private set;
		}

        /// <summary>
        /// Gets the section references not found.
        /// </summary>
        /// <value>The section references not found.</value>
		public List<TokenResult> SectionReferencesNotFound
		{
			get;
            private set;
		}

        /// <summary>
        /// Gets the section references out of date.
        /// </summary>
        /// <value>The section references out of date.</value>
		public List<TokenResult> SectionReferencesOutOfDate
		{
			get;
            private set;
		}

        /// <summary>
        /// Initializes a new instance of the <see cref="SectionReferencesMatcherReturn"/> class.
        /// </summary>
		public SectionReferencesMatcherReturn()
		{
			// The three lists start empty rather than null, so callers can add to or count any of
			// them without a null check.
			SectionReferences = new List<TokenResult>();
			SectionReferencesNotFound = new List<TokenResult>();
			SectionReferencesOutOfDate = new List<TokenResult>();
		}
	}
}
