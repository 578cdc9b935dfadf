/*
 * HandleFoundTable matches the DocumentTableFoundEventHandler signature, so it can subscribe
 * directly.
 */
using System;

namespace Symenex.DocumentAnalysis.Core.Abbreviations.DocumentTable
{
    internal interface IDocumentTableFoundHandler
    {
        void HandleFoundTable(Object sender, DocumentTableFoundEventArgs e);
    }
}
