/*
 * Describes a table found in a document. It exposes a string id, heading and first-row tokens, a
 * footnote and the boundary tokens. It also defines the event-handler delegate, with sender and
 * args, used to announce a found table.
 */
using Symenex.DocumentAnalysis.Core.Common.Plus;
using Symenex.NaturalLanguageProcessor;
using System;
using System.Collections.Generic;

namespace Symenex.DocumentAnalysis.Core.Abbreviations.DocumentTable
{
    internal delegate void DocumentTableFoundEventHandler(Object sender, DocumentTableFoundEventArgs e);
    /// <summary>
    /// Contract for tables found in a document.
    /// </summary>
    internal interface IDocumentTable
    {
        String Id { get; }

        IEnumerable<IToken> HeadingTokens { get; }

        ITableFootnote Footnote { get; }

        IEnumerable<IToken> FirstRowTokens { get; }

        /// <summary>
        /// The three boundary tokens are ISequentialTokenPlus, while the footnote's boundaries use
        /// ISequentialToken.
        /// </summary>
        ISequentialTokenPlus FirstToken { get; }

        ISequentialTokenPlus LastToken { get; }

        ISequentialTokenPlus LastTableCellFirstToken { get; }

        void PopulateAllTableTokens();
    }
}
