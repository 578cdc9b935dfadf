namespace Symenex.DocumentAnalysis.Core.Abbreviations.Instances
{
    using DataLayer;
    using System.Collections;
    using System.Collections.Generic;
    using Subjects.Instances;

    /// <summary>
    /// A collection of instances of a specific AbbreviationInstance, associated
    /// with the AbbreviationDefinition.
    /// </summary>
    internal class AbbreviationInstanceCollection
        : BaseSubjectInstanceCollection<IAbbreviation,IAbbreviationInstance>, IAbbreviationInstanceCollection
    {
        /// <summary>
        /// Initializes a new instance of the
        /// AbbreviationInstanceCollection class with the given
        /// definition the given initial capacity for its internal collection of
        /// instances.
        /// </summary>
        /// <param name="abbreviation">
        /// The abbreviation to which these instances belong.
        /// </param>
        /// <param name="definition">
        /// The abbreviation definition.
        /// </param>
        /// <param name="initialCapacity">
        /// The initialization capacity of the collection of
        /// instances in this instance.
        /// </param>
        internal AbbreviationInstanceCollection(
            IAbbreviation abbreviation,
            IAbbreviationDefinition definition,
            int initialCapacity = 0)
            : base(abbreviation, initialCapacity)
        {
            // Definition may be null; nothing here requires one.
            this.Definition = definition;
        }

        /// <summary>
        /// Initializes a new instance of the AbbreviationInstanceCollection
        /// class with the given definition and collection of instances.
        /// </summary>
        /// <param name="abbreviation">
        /// The abbreviation to which these instances belong.
        /// </param>
        /// <param name="collection">
        /// A collection of instances already found.
        /// </param>
        /// <param name="definition">
        /// The abbreviation definition.
        /// </param>
        internal AbbreviationInstanceCollection(
            IAbbreviation abbreviation,
            IEnumerable<IAbbreviationInstance> collection,
            IAbbreviationDefinition definition = null)
            : base(abbreviation, collection)
        {
            // Definition defaults to null, so collections built from already-found instances can
            // exist without any definition attached.
            this.Definition = definition;
        }

        /// <summary>
        /// Gets the definition that these instances are related to.
        /// </summary>
        public IAbbreviationDefinition Definition { get; private set; }
    }
}
