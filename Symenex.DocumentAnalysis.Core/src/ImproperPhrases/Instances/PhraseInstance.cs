/*
 * A matched occurrence of a phrase in a document: it carries the inconsistency flags recorded
 * against the match and reports table placement by asking its subject tokens.
 */
using System.Collections.Generic;
using Symenex.DocumentAnalysis.Core.Subjects;
using Symenex.DocumentAnalysis.Core.Subjects.Instances;
using Symenex.NaturalLanguageProcessor;

namespace Symenex.DocumentAnalysis.Core.ImproperPhrases.Instances
{
    internal class PhraseInstance : Phrase, IPhraseInstance
    {
        public InconsistencyKind Inconsistencies { get; set; }
        public bool IsInTable
        {
            get { return SubjectTokens.IsInTable; }
        }

        internal PhraseInstance(IEnumerable<IToken> tokens)
            : base(tokens, false)
        {

        }
    }
}
