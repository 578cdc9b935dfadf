/*
 * Feeds the shared citation-signal phrase list to the phrase sequence matcher, which
 * CitationSignalPhraseMatcher then uses to find signals to trim.
 */
using System.Collections.Generic;
using static Symenex.NaturalLanguageProcessor.MicroDictionaries;

namespace Symenex.DocumentAnalysis.Core.Citations.Signals
{
    public class CitationSignalPhraseSequenceMatcher : PhraseSequenceMatcher
    {
        protected override IEnumerable<string> Patterns { get { return Shared.CitationSignals; } }
    }
}
