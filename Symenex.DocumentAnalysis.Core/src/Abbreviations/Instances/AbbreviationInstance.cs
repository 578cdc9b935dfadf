namespace Symenex.DocumentAnalysis.Core.Abbreviations.Instances
{
    using DataLayer;
    using NaturalLanguageProcessor;
    using Subjects;
    using System.Collections.Generic;

    /// <summary>
    /// Stores information about occurrences of AbbreviationDefinition in the
    /// document.
    /// </summary>
    internal class AbbreviationInstance : Abbreviation, IAbbreviationInstance
    {
        /// <summary>
        /// Initializes a new instance of the
        /// <see cref="AbbreviationInstance"/> class.
        /// </summary>
        internal AbbreviationInstance(
            IEnumerable<IToken> abbreviationTokens)
            : base(abbreviationTokens, "Abbreviation")
        {
        }

        /// <summary>
        /// Gets or sets the kind of inconsistencies this
        /// instance has relative to its subject.
        /// </summary>
        public InconsistencyKind Inconsistencies { get; set; }

        /// <summary>
        /// Gets a value indicating whether this subject instance's
        /// tokens are in a Table.
        /// </summary>
        public bool IsInTable => this.SubjectTokens.IsInTable;
    }
}
