using System.Collections.Generic;
using Symenex.NaturalLanguageProcessor;
using Symenex.DocumentAnalysis.Core.Common.Plus;

namespace Symenex.DocumentAnalysis.Core.References.Raw
{
    /// <summary>
    /// Data structure containing the inputs for producing a reference instance manager
    /// </summary>
	public class ReferenceInputs
	{
        /// <summary>
        /// Gets or sets the ordered numbering tokens.
        /// </summary>
        /// <value>The numbering tokens.</value>
		public List<List<ISequentialTokenPlus> > NumberingTokens
		{
			// Each inner list holds the tokens of one numbered item; ReferencesMatcher fills it
			// from numbering instances merged with term definitions and sorted by position.
			get;
			set;
		}

        /// <summary>
        /// Gets or sets the ordered reference clusters.
        /// </summary>
        /// <value>The reference clusters.</value>
		public List<List<ISequentialTokenPlus> > ReferenceClusters
		{
			// Each inner list is the token group of one matched cluster, kept in the order the
			// matcher returned them.
			get;
			set;
		}
		
        /// <summary>
        /// Gets or sets the term definitions.
        /// </summary>
        /// <value>The term definitions.</value>
		public List<TokenResult> TermDefinitions
		{
			// Unlike the other inputs these stay as whole token results, not converted token
			// groups.
			get;
			set;
		}
		
        /// <summary>
        /// Gets or sets the ordered definition references.
        /// </summary>
        /// <value>The definition references.</value>
		public List<List<ISequentialTokenPlus> > DefinitionReferences
		{
			get;
			set;
		}

        /// <summary>
        /// Gets or sets the ordered reference clauses.
        /// </summary>
        /// <value>The reference clauses.</value>
		public List<List<ISequentialTokenPlus> > ReferenceClauses
		{
			// Filled by matching clauses against the merged, position-sorted numbering instances.
			get;
			set;
		}

        /// <summary>
        /// Gets or sets the ordered broken references.
        /// </summary>
        /// <value>The broken references.</value>
		public List<List<ISequentialTokenPlus> > BrokenReferences
		{
			// Filled from sorted tokens alone, without any numbering instances.
			get;
			set;
		}

        /// <summary>
        /// Gets or sets the ordered external references.
        /// </summary>
        /// <value>The external references.</value>
		public List<List<ISequentialTokenPlus> > ExternalReferences
		{
			get;
			set;
		}
	}
}
