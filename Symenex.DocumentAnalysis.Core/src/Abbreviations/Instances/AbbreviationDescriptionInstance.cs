namespace Symenex.DocumentAnalysis.Core.Abbreviations.Instances
{
    using DataLayer;
    using NaturalLanguageProcessor;
    using Subjects;
    using System;
    using System.Collections.Generic;
    using Subjects.Instances;

    /// <summary>
    /// Identifies an instance of an abbreviation description in a document.
    /// </summary>
    internal class AbbreviationDescriptionInstance 
        : AbbreviationDescription, IAbbreviationDescriptionInstance
    {
        /// <summary>
        /// Initializes a new instance of the
        /// <see cref="AbbreviationDescriptionInstance"/> class.
        /// </summary>
        public AbbreviationDescriptionInstance(
            IEnumerable<IToken> descriptionTokens, 
            InstanceFormKind instanceForm = InstanceFormKind.Unknown,
            string categoryToApply = "AbbreviationDescriptionInstance")
            : base(descriptionTokens, categoryToApply)
        {
            // InstanceForm defaults to Unknown and cannot change after construction.
            this.InstanceForm = instanceForm;
        }
        
        /// <summary>
        /// Gets or sets the kind of inconsistencies this
        /// instance has relative to its subject.
        /// </summary>
        public InconsistencyKind Inconsistencies { get; set; }

        /// <summary>
        /// Gets the form of the instance.
        /// </summary>
        public InstanceFormKind InstanceForm { get; }

        /// <summary>
        /// Gets a value indicating whether this subject instance's
        /// tokens are in a Table.
        /// </summary>
        public bool IsInTable => this.SubjectTokens.IsInTable;

        /// <summary>
        /// Gets a hash code for this set of tokens.
        /// </summary>
        /// <returns>
        /// A hash code for this instance.
        /// </returns>
        public override int GetHashCode()
        {
            // The hash code is delegated to the tokens, so two instances covering the same tokens
            // hash alike. This keeps it consistent with Equals.
            return this.SubjectTokens.GetHashCode();
        }

        /// <summary>
        /// Determines if this description instance shares the same text
        /// as the given description instance.
        /// </summary>
        /// <param name="other">
        /// The other description instance.
        /// </param>
        /// <returns>
        /// true if the given description instance has the same
        /// text as this description instance.
        /// </returns>
        public bool Equals(IAbbreviationDescriptionInstance other)
        {
            // Equality is decided by the tokens alone. The instance form and inconsistencies are
            // ignored, so instances that differ only in those compare equal.
            return this.SubjectTokens.Equals((ISubject)other);
        }
    }
}
