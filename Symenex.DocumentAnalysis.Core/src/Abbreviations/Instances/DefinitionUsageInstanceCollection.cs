namespace Symenex.DocumentAnalysis.Core.Abbreviations.Instances
{
    using DataLayer;
    using System.Collections;
    using System.Collections.Generic;
    using Subjects.Instances;

    /// <summary>
    /// A collection of definition usage instances of a specific
    /// AbbreviationDefinition.
    /// </summary>
    internal class DefinitionUsageInstanceCollection :
        BaseSubjectInstanceCollection<IAbbreviationDefinition, IDefinitionUsageInstance>, IDefinitionUsageInstanceCollection
    {
        /// <summary>
        /// Initializes a new instance of the
        /// DefinitionUsageInstanceCollection class with the given
        /// definition and the given initial capacity for its internal
        /// collection of instances.
        /// </summary>
        /// <param name="subject">
        /// The definition of the instances that will
        /// be held in this collection.
        /// </param>
        /// <param name="initialCapacity">
        /// The initial capacity.
        /// </param>
        internal DefinitionUsageInstanceCollection(
            IAbbreviationDefinition subject, int initialCapacity = 0)
            : base(subject, initialCapacity)
        {
            // The subject and the definition are always the same object here, so Definition is
            // never different from the subject.
            this.Definition = subject;
        }

        /// <summary>
        /// Initializes a new instance of the
        /// DefinitionUsageInstanceCollection class with the given
        /// definition and collection of instances.
        /// </summary>
        /// <param name="subject">
        /// The subject to be followed.
        /// </param>
        /// <param name="collection">
        /// A collection of instances already found.
        /// </param>
        internal DefinitionUsageInstanceCollection(
            IAbbreviationDefinition subject, IEnumerable<IDefinitionUsageInstance> collection)
            : base(subject, collection)
        {
            // As with the other constructor, Definition mirrors the subject.
            this.Definition = subject;
        }

        /// <summary>
        /// Gets the definition that these instances are related to.
        /// </summary>
        public IAbbreviationDefinition Definition { get; private set; }
    }
}
