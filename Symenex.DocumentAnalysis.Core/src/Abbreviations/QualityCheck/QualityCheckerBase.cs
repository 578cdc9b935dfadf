namespace Symenex.DocumentAnalysis.Core.Abbreviations.QualityCheck
{
    using NaturalLanguageProcessor;
    using Subjects;

    using System.Collections.Generic;
    using System.Linq;

    /// <summary>
    /// Base class for quality checkers that validate a subject against a set
    /// of rules and create a token result when every rule is upheld.
    /// Subjects containing tokens of an ignored category are skipped.
    /// </summary>
    /// <typeparam name="TSubject">
    /// The subject of the rules.
    /// </typeparam>
    internal abstract class QualityCheckerBase<TSubject> : IQualityChecker<TSubject>
        where TSubject : ISubject
    {
        /// <summary>
        /// Gets or sets the IEnumerable of IQualityCheckerRule validation rules
        /// </summary>
        public IEnumerable<IQCRule<TSubject>> Rules { get; set; }

        /// <summary>
        /// Gets or sets the message to be returned with the
        /// token result.
        /// </summary>
        public string Message { get; set; }

        /// <summary>
        /// Gets the token categories for which subjects are not validated.
        /// </summary>
        protected virtual IEnumerable<string> IgnoredCategories { get; } =
            new[] { "Toc", "TocTyped" };

        /// <summary>
        /// Validates the definition against the rules
        /// under this Quality Checker and returns
        /// a TokenResult if any errors are found.
        /// </summary>
        /// <param name="subject">
        /// The subject to be validated.
        /// </param>
        /// <returns>
        /// A TokenResult containing one or more errors if any error is found;
        /// otherwise null.
        /// </returns>
        public ITokenResult Validate(TSubject subject)
        {
            // Any single token in an ignored category, such as a table-of-contents entry,
            // suppresses the whole subject. A null Rules also yields no result rather than an
            // empty, always-passing rule set.
            if (!subject.Tokens.Any(token => token.HasCategory(this.IgnoredCategories))
                && this.Rules != null)
            {
                // Rules are evaluated lazily in enumeration order, and the loop stops at the first
                // failure.
                foreach (var rule in this.Rules)
                {
                    if (!rule.Validate(subject))
                    {
                        // A failing rule means the subject does not qualify for this check, so no
                        // result is produced; a result signals that every rule held.
                        return null;
                    }
                }

                // This is reached only when every rule passed. An empty, non-null Rules sequence
                // therefore flags every subject that is not ignored.
                return this.CreateTokenResult(subject);
            }

            return null;
        }

        /// <summary>
        /// Validates the TokenResult given the abbreviation from the
        /// abbreviation that contains one or more errors.
        /// </summary>
        /// <param name="abbreviation">
        /// The subject to be placed in
        /// the TokenResult object.
        /// </param>
        /// <returns>
        /// A TokenResult containing an error.
        /// </returns>
        protected abstract ITokenResult CreateTokenResult(TSubject abbreviation);
    }
}
