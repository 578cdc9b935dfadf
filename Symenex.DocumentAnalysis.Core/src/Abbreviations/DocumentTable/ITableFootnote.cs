/*
 * A table footnote points back to its table, spans a first and last token, and holds an
 * ICollection of abbreviation definitions. The second interface gives the token layout of one
 * definition: first and last tokens, a separator token, and read-only abbreviation and description
 * token collections.
 */
using Symenex.NaturalLanguageProcessor;
using System.Collections.Generic;

namespace Symenex.DocumentAnalysis.Core.Abbreviations.DocumentTable
{
    /// <summary>
    /// Contract for a table footnote.
    /// </summary>
    internal interface ITableFootnote
    {
        IDocumentTable Table { get; }

        ISequentialToken FirstToken { get; }

        ISequentialToken LastToken { get; }

        IEnumerable<IToken> Tokens { get; }

        ICollection<IAbbreviationDefinition> AbbreviationDefinitions { get; }
    }

    /// <summary>
    /// This interface is public, while ITableFootnote is internal.
    /// </summary>
    public interface ITableFootnoteAbbreviationDefinitionTokens
    {
        ISequentialToken FirstToken { get; }

        ISequentialToken Separator { get; }

        ISequentialToken LastToken { get; }

        IReadOnlyCollection<ISequentialToken> AbbreviationTokens { get; }

        IReadOnlyCollection<ISequentialToken> DescriptionTokens { get; }
    }
}
