/*
 * Carries the newly built table from DocumentTableFinder to its TableFoundHandler subscribers.
 */
using System;

namespace Symenex.DocumentAnalysis.Core.Abbreviations.DocumentTable
{
    internal class DocumentTableFoundEventArgs : EventArgs
    {
        public IDocumentTable DocumentTable;
    }
}
