/*
 * Pairs a term-definition token with a formatting-only flag and a document id; the constructor
 * sets all three, and the private setters keep them fixed from outside afterwards.
 */
using Symenex.NaturalLanguageProcessor;

namespace Symenex.DocumentAnalysis.Core.Common
{
    public class DefinitionExtended
    {
        public DefinitionExtended(TokenResult termDefinition, bool isSolelyBasedOnFormat, int docId)
        {
            TermDefinition = termDefinition;
            IsSolelyBasedOnFormat = isSolelyBasedOnFormat;
            DocId = docId;
        }

        public TokenResult TermDefinition { get; private set; }

        public bool IsSolelyBasedOnFormat { get; private set; }

        public int DocId { get; private set; }
    }
}
