namespace Symenex.DocumentAnalysis.Core.Abbreviations.Instances
{
    using Common;
    using DataLayer;
    using NaturalLanguageProcessor;
    using Properties;
    using Subjects;
    using Subjects.Instances;

    /// <summary>
    /// A collection of instances of a specific
    /// AbbreviationDefinition: AbbreviationInstances,
    /// AbbreviationDescriptionInstances and
    /// DefinitionUsageInstances, with counters for each kind.
    /// </summary>
    internal class BaseAbbreviationsInstanceCollection
        : SubjectInstanceCollection<IAbbreviationDefinition>, IBaseAbbreviationsInstanceCollection
    {
        /// <summary>
        /// Initializes a new instance of the
        /// BaseAbbreviationsInstanceCollection class.
        /// </summary>
        /// <param name="definition">
        /// The definition.
        /// </param>
        internal BaseAbbreviationsInstanceCollection(IAbbreviationDefinition definition)
            : base(definition)
        {
        }

        /// <summary>
        /// Gets the first DefinitionUsage in this list.
        /// </summary>
        public IDefinitionUsageInstance FirstDefinitionUsage { get; private set; }

        /// <summary>
        /// Gets the count of AbbreviationInstances in this list.
        /// </summary>
        public int AbbreviationInstanceCount { get; private set; }

        /// <summary>
        /// Gets the count of DescriptionInstances in this list.
        /// </summary>
        public int DescriptionInstanceCount { get; private set; }

        /// <summary>
        /// Gets the count of DefinitionUsageInstances in this list.
        /// </summary>
        public int InlineDefinedInstanceCount { get; private set; }

        /// <summary>
        /// Adds instance to this collection and updates the
        /// various instance counters.
        /// </summary>
        /// <param name="instance">
        /// The instance.
        /// </param>
        public override void AddInstance(ISubjectInstance instance)
        {
            // A null instance is dropped silently, so neither the counters nor the list change.
            if (instance != null)
            {
                // This is an if/else, so an instance that implements both abbreviation and
                // description interfaces is counted only as an abbreviation.
                if (instance is IAbbreviationInstance)
                {
                    this.AbbreviationInstanceCount++;
                }
                else if (instance is IAbbreviationDescriptionInstance)
                {
                    this.DescriptionInstanceCount++;
                }

                // This check is independent of the one above, so a definition usage instance may
                // also have been counted as an abbreviation or a description.
                if (instance is IDefinitionUsageInstance)
                {
                    ++this.InlineDefinedInstanceCount;

                    // This keeps the earliest usage in token order regardless of the order of
                    // insertion. For example, adding usages at token ids 40, 12 and 25 leaves the
                    // one at 12.
                    if (this.FirstDefinitionUsage == null
                        || instance.LowestTokenId <
                        this.FirstDefinitionUsage.LowestTokenId)
                    {
                        this.FirstDefinitionUsage =
                            (DefinitionUsageInstance)instance;
                    }
                }

                // The instance is stored after the counters are updated, so every non-null
                // instance is both counted and kept.
                this.InternalInstances.Add(instance);
            }
        }
    }
}
