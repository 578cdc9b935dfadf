/*
 * Loads definitions from a TokenLoaTable and returns a sequence of TokenResult values.
 */
using Symenex.NaturalLanguageProcessor;
using System.Collections.Generic;

namespace Symenex.DocumentAnalysis.Core.Abbreviations.LOA
{
    internal interface ILoaDefinitionsLoader
    {
        IEnumerable<TokenResult> LoadDefinitions(TokenLoaTable loa);
    }
}
