/*
 * A tree node of definition tokens and nested subgroups; both lists stay null until a caller
 * assigns them.
 */
using System.Collections.Generic;
using Symenex.NaturalLanguageProcessor;

namespace Symenex.DocumentAnalysis.Core.Common
{
    public class DefinitionGroup
    {
        public List<TokenResult> TermDefinitions { get; set; }
        public List<DefinitionGroup> Subgroups { get; set; }
    }
}
