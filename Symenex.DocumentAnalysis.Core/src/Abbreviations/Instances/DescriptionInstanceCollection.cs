namespace Symenex.DocumentAnalysis.Core.Abbreviations.Instances
{
    using DataLayer;
    using System.Collections;
    using System.Collections.Generic;
    using Subjects.Instances;

    /// <summary>
    /// A collection of instances of a specific AbbreviationDescriptionInstance,
    /// associated with the AbbreviationDefinition.
    /// </summary>
    internal class DescriptionInstanceCollection :
        BaseSubjectInstanceCollection
            <IAbbreviationDescription, IAbbreviationDescriptionInstance>, IDescriptionInstanceCollection
    {
        /// <summary>
        /// Initializes a new instance of the
        /// DescriptionInstanceCollection class with the given
        /// definition the given initial capacity for its internal collection of
        /// instances.
        /// </summary>
        /// <param name="description">
        /// The description of the instances to follow and be added with
        /// AddInstance.
        /// </param>
        /// <param name="definition">
        /// Definition of the description instances that will be added to this
        /// collection.
        /// </param>
        /// <param name="initialCapacity">
        /// The initialization capacity of the collection of
        /// instances in this instance.
        /// </param>
        internal DescriptionInstanceCollection(
            IAbbreviationDescription description,
            IAbbreviationDefinition definition,
            int initialCapacity = 0)
            : base(description, initialCapacity)
        {
            // Definition is stored separately from the description, so several descriptions can
            // point back to one definition.
            this.Definition = definition;
        }

        /// <summary>
        /// Initializes a new instance of the
        /// DescriptionInstanceCollection class with the given
        /// definition and collection.
        /// </summary>
        /// <param name="description">
        /// Description of the description instances that will be added to this
        /// collection.
        /// </param>
        /// <param name="definition">
        /// Definition of the description instances that will be added to this
        /// collection.
        /// </param>
        /// <param name="collection">
        /// A collection of instances already found.
        /// </param>
        internal DescriptionInstanceCollection(
            IAbbreviationDescription description,
            IAbbreviationDefinition definition,
            IEnumerable<IAbbreviationDescriptionInstance> collection)
            : base(description, collection)
        {
            // The collection passed in is handed to the base without being checked here.
            this.Definition = definition;
        }

        /// <summary>
        /// Gets the definition that these instances are related to.
        /// </summary>
        public IAbbreviationDefinition Definition { get; private set; }
    }
}
