using System.Collections.Generic;
using Symenex.DocumentAnalysis.Core.Common.Plus;
using Symenex.NaturalLanguageProcessor;

namespace Symenex.DocumentAnalysis.Core.References.Raw
{
    /// <summary>
    /// Data structure containing the inputs for producing a reference instance manager
    /// needed for using the MicroEngine (which is different for other engines).
    /// </summary>
    class MicroEngineReferenceInputs
    {
        /// <summary>
        /// Gets or sets the ordered numbering instances.
        /// </summary>
        /// <value>The numbering instances.</value>
        public List<TokenResult> NumberingInstances
        {
            // ReferencesMatcher appends term definitions to this list and re-sorts it in place, so
            // the caller's list changes.
            get;
            set;
        }

        /// <summary>
        /// Gets or sets the term definitions.
        /// </summary>
        /// <value>The term definitions.</value>
        public List<TokenResult> TermDefinitions
        {
            // Also merged into the numbering instances before definition references and clauses
            // are matched.
            get;
            set;
        }

        /// <summary>
        /// Gets or sets the external references.
        /// </summary>
        /// <value>The external references.</value>
        public List<TokenResult> ExternalReferences
        {
            // Converted to token groups as they stand, without further matching.
            get;
            set;
        }
    }
}
