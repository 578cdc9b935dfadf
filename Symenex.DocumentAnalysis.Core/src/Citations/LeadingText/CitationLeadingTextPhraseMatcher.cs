/*
 * Answers whether a token list begins with citation leading text. It does this by running the
 * inherited phrase Process over the list, with a CitationLeadingTextPhraseSequenceMatcher
 * supplying the sequence matchers.
 */
using System.Collections.Generic;
using Symenex.DocumentAnalysis.Core.Citations.Signals;
using Symenex.DocumentAnalysis.Core.Common.Plus;

namespace Symenex.DocumentAnalysis.Core.Citations.LeadingText
{
    public class CitationLeadingTextPhraseMatcher : PhraseMatcher
    {
        private CitationLeadingTextPhraseSequenceMatcher _matchers;

        protected override SequenceMatcherBase SequenceMatchers
        {
            get { return _matchers ?? (_matchers = new CitationLeadingTextPhraseSequenceMatcher()); }
        }

        public CitationLeadingTextPhraseMatcher()
            : base()
        {
            _matchers = new CitationLeadingTextPhraseSequenceMatcher();
        }

        public bool HasLeadingText(List<ISequentialTokenPlus> tokens)
        {
            // A null or empty list returns false without calling Process. Otherwise any non-empty
            // match result counts as leading text, whatever the matches contain.
            if (tokens != null && tokens.Count > 0)
            {
                var matchResult = Process(tokens);
                if (matchResult != null && matchResult.Count > 0)
                {
                    return true;
                }
            }
            return false;
        }
    }
}
