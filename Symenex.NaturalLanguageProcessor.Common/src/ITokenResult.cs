using System.Collections.Generic;
using System.Runtime.Serialization;

namespace Symenex.NaturalLanguageProcessor
{
    /// <summary>
    ///     Represents a container class for holding information about how well
    ///     a document fared when matching its tokens against an engine.
    /// </summary>
    public interface ITokenResult
    {
        /// <summary>
        /// Gets or sets if this instance is to be ignored if diagnostics which when enabled (they're disabled by default).
        /// </summary>
        /// <value><c>true</c> if [only show if diagnostics enabled]; otherwise, <c>false</c>.</value>
        bool OnlyShowIfDiagnosticsEnabled { get; set; }

        /// <summary>
        ///     Gets or sets the native engine's unique internal grouping identifier.
        /// </summary>
        /// <value>The group name id.</value>
        string GroupNameId { get; set; }

        /// <summary>
        ///     Gets or sets the native engine's grouping name (if any).
        /// </summary>
        /// <value>The name of the group.</value>
        string GroupName { get; set; }

        /// <summary>
        ///     Gets or sets a <see cref="ITokenResultPhrase" /> holding the tokens that cause this particular result.
        /// </summary>
        /// <value>The text source.</value>
        List<ITokenResultPhrase> TextSources { get; set; }

        /// <summary>
        /// Gets or sets the text.
        /// </summary>
        string Text { get; set; }

        /// <summary>
        ///     Gets or sets the severity <see cref="TokenResultSeverity.Problem" />, <see cref="TokenResultSeverity.Optional" />, or <see cref="TokenResultSeverity.Success" />.
        /// </summary>
        /// <value>The severity.</value>
        TokenResultSeverity Severity { get; set; }

        /// <summary>
        ///     Gets or sets the message title for this result.
        /// </summary>
        /// <value>The message title.</value>
        string MessageTitle { get; set; }

        /// <summary>
        ///     Gets or sets the message for this result.
        /// </summary>
        /// <value>The message.</value>
        string Message { get; set; }

        /// <summary>
        /// Gets or sets a custom sort order that takes priority over <see cref="ExpressionLevel"/>.
        /// </summary>
        /// <value>The custom sort order.</value>
        long CustomSortOrder { get; set; }

        /// <summary>
        ///     Gets or sets a URL to display additional help online for this result.
        /// </summary>
        /// <value>The help URL.</value>
        string HelpUrl { get; set; }

        /// <summary>
        ///     Gets or sets a List of <see cref="ITokenResultPhrase" /> to mark in a context, such as underlines in a document.
        /// </summary>
        /// <value>The highlights.</value>
        List<ITokenResultPhrase> Highlights { get; set; }

        /// <summary>
        ///     Gets or sets a List of <see cref="ITokenResultPhrase" /> that occurred in context with the current <see cref="Highlights" />.
        /// </summary>
        /// <value>The related.</value>
        List<ITokenResultPhrase> Related { get; set; }

        /// <summary>
        ///     Get or sets a List of strings as possible solutions to a problemed selection.
        /// </summary>
        /// <value>The replacements.</value>
        List<string> Replacements { get; set; }

        /// <summary>
        ///     Gets a List of possible other choices to consider.
        /// </summary>
        /// <value>The see also.</value>
        List<string> SeeAlso { get; set; }
        /// <summary>
        /// Name of the engine that produced this result, kept alongside that engine's GroupNameId
        /// and GroupName.
        /// </summary>
        string EngineName { get; set; }

        /// <summary>
        ///     Gets or sets a diagnostic message for debugging.  Only shown when
        ///     in debug mode and enabled.
        /// </summary>
        /// <value>The diagnostic message.</value>
        string DiagnosticMessage { get; set; }

        /// <summary>
        ///     Gets or sets a list of child results.
        /// </summary>
        /// <value>The children.</value>
        [DataMember(EmitDefaultValue = false)]
        List<ITokenResult> Children { get; set; }

        /// <summary>
        ///     Gets or sets the expression level.
        /// </summary>
        /// <value>The expression level.</value>
        [DataMember(EmitDefaultValue = false)]
        double ExpressionLevel { get; set; }

        /// <summary>
        ///     Convenence method that adds the given tokens to the <see cref="TextSources" /> correctly.
        /// </summary>
        /// <param name="phraseTokens">The phrase tokens.</param>
        void AddToTextSources(List<IToken> phraseTokens);


        /// <summary>
        ///     Gets or sets a reference showing the path to this item in a TOC or OutlineLabel hierarchy.
        /// </summary>
        /// <value>The container path.</value>
        [DataMember(EmitDefaultValue = false)]
        string ReferenceContainingPath { get; set; }

        /// <summary>
        /// Gets or sets the components of <see cref="ReferenceContainingPath" /> split on dash-> '-'.
        /// </summary>
        [DataMember(EmitDefaultValue = false)]
        List<string> ReferenceContainingPathAsComponents { get; set; }

        /// <summary>
        ///     Gets or sets a category for the result to be thrown in based on the type.
        /// </summary>
        /// <value>The type.</value>
        [DataMember(EmitDefaultValue = false)]
        int Type { get; set; }

        /// <summary>
        ///     Gets or sets if the text contains <c>Word 2004</c> WordML for directing reporters.
        /// </summary>
        /// <value><c>true</c> if [text is word ml]; otherwise, <c>false</c>.</value>
        [DataMember(EmitDefaultValue = false)]
        bool TextIsWordML { get; set; }

        /// <summary>
        ///     Gets or sets a list of <see cref="CitationLookup" /> instances.
        /// </summary>
        /// <value>The citation lookups.</value>
        [DataMember(EmitDefaultValue = false)]
        List<CitationLookup> CitationLookups { get; set; }

        /// <summary>
        ///     Gets or sets the table of authorities category.
        /// </summary>
        /// <value>The table of authorities category.</value>
        [DataMember(EmitDefaultValue = false)]
        int TableOfAuthoritiesCategory { get; set; }

        /// <summary>
        ///     Gets or sets the type of the citation.
        /// </summary>
        /// <value>The type of the citation.</value>
        [DataMember(EmitDefaultValue = false)]
        CitationForm CitationForm { get; set; }

        /// <summary>
        ///     Gets or sets the court code of the citation.
        /// </summary>
        /// <value>The ta code.</value>
        [DataMember(EmitDefaultValue = false)]
        string TaCodeShortForm { get; set; }

        /// <summary>
        /// Unlike the neighbouring members, this member carries no DataMember attribute.
        /// </summary>
        string Pattern { get; set; }
        /// <summary>
        /// Like Pattern, this member has no DataMember attribute, unlike the members declared above
        /// it.
        /// </summary>
        string PatternHitPath { get; set; }
    }
}
