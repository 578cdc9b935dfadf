using System.Collections.Generic;
using Symenex.DocumentAnalysis.Core.Common.Plus;
using Symenex.NaturalLanguageProcessor;
using Symenex.DocumentAnalysis.Core.Citations.LeadingText;

namespace Symenex.DocumentAnalysis.Core.Citations.Signals
{
    // This phrase matcher exists for the following reasons:
    // 1) To remove leading signals such as "See" in cases similar to "See Id."  However, this should only happen only
    //    when these leading signals are in an actual bluebook citation.  So bluebook lead-in phrases comparers should
    //    be matched first and then those comparers require citation signals to occur before the bluebook matching 
    //    pattern.  This means that if this match finds a bluebook lead-in phrase, it will not remove the citation 
    //    signals.  It the signal is preceeding is not ultimately followed by a phrase, the signal will be removed.
    // 2) Remove punctuation signals as these leading characters can also add noise to the match results.
    public class CitationSignalPhraseMatcher : PhraseMatcher
    {
        /// <summary>
        /// The sequence matcher is created eagerly in the constructor, and the getter also creates
        /// one lazily if it is still null.
        /// </summary>
        private CitationSignalPhraseSequenceMatcher _matchers;

        protected override SequenceMatcherBase SequenceMatchers
        {
            get { return _matchers ?? (_matchers = new CitationSignalPhraseSequenceMatcher()); }
        }

        public CitationSignalPhraseMatcher()
            : base()
        {
            _matchers = new CitationSignalPhraseSequenceMatcher();
        }

        /// <summary>
        /// Removes citation signals from the front of the list in place and returns how many tokens
        /// were removed. An empty or null list returns 0. No trimming happens once leading text is
        /// found.
        /// </summary>
        public int TrimMatchingCitationSignals(List<ISequentialTokenPlus> tokens, CitationLeadingTextPhraseMatcher citationLeadingTextPhraseMatcher, bool runMultiplePasses, bool trimPunctuationTrailingSignal)
        {
            var totalTrimmedSlots = 0;
            if (tokens != null && tokens.Count > 0)
            {
                int thisResultTrimmedSlots;
                do
                {
                    // Leading text is checked on each pass, so a signal that comes before a
                    // lead-in phrase is kept.
                    if (citationLeadingTextPhraseMatcher.HasLeadingText(tokens))
                    {
                        break;
                    }
                    // check for multiple citation signal markers in case user reentered the function by passing true for runMultiplePasses
                    var resultSet = Process(tokens);
                    thisResultTrimmedSlots = 0;
                    if (resultSet != null && resultSet.Count > 0)
                    {
                        // Only the first result is used, because it is the one at the head of the
                        // list.
                        thisResultTrimmedSlots = TokenResult.GetResultTokenCount(resultSet[0]);
                        // A signal that covers the whole list is not removed, so trimming never
                        // leaves the list empty.
                        if (thisResultTrimmedSlots > 0 && thisResultTrimmedSlots < tokens.Count)
                        {
                            tokens.RemoveRange(0, thisResultTrimmedSlots);
                            if (trimPunctuationTrailingSignal == true)
                            {
                                // Punctuation left after the signal, such as a comma, is counted
                                // in this pass's trim count.
                                thisResultTrimmedSlots = thisResultTrimmedSlots + TrimLeadingPunctuationTokens(tokens);
                            }
                            totalTrimmedSlots += thisResultTrimmedSlots;
                        }
                        else
                        {
                            thisResultTrimmedSlots = 0;
                        }
                    }
                } while (runMultiplePasses == true && thisResultTrimmedSlots > 0 && tokens.Count > 0);
            }
            return totalTrimmedSlots;
        }

        /// <summary>
        /// Removes leading tokens while the criterion holds and returns how many were removed.
        /// </summary>
        private int TrimLeadingTokensWhileCriteriaMet(List<ISequentialTokenPlus> tokens,
                                                      Common.Shared.MeetsCriteria tokenCriteria)
        {
            int totalTrimmedSlots = 0;
            if (tokens == null || tokens.Count <= 0 || tokenCriteria == null)
            {
                return totalTrimmedSlots;
            }

            foreach (var token in tokens)
            {
                // A null token is skipped without being counted. Because RemoveRange uses the
                // count, a null in the run can leave a matching token at the front.
                if (token == null)
                {
                    continue;
                }

                if (!tokenCriteria(token))
                {
                    break;
                }

                ++totalTrimmedSlots;
            }

            if (totalTrimmedSlots > 0)
            {
                tokens.RemoveRange(0, totalTrimmedSlots);
            }

            return totalTrimmedSlots;
        }

        private static bool HasLowercaseCategory(ISequentialToken token)
        {
            return token != null && token.HasCategory("Lowercase");
        }

        private static bool IsPunctuation(ISequentialToken token)
        {
            return token != null && Common.SemanticAides.IsPunctuationOrNull(token);
        }

        private static bool IsLowercaseOrPunctuation(ISequentialToken token)
        {
            return token != null && (HasLowercaseCategory(token) || Common.SemanticAides.IsPunctuationOrNull(token));
        }

        private int TrimLeadingPunctuationTokens(List<ISequentialTokenPlus> tokens)
        {
            return TrimLeadingTokensWhileCriteriaMet(tokens, IsPunctuation);
        }

        public int TrimLeadingLowercaseOrPunctuationTokens(List<ISequentialTokenPlus> tokens)
        {
            return TrimLeadingTokensWhileCriteriaMet(tokens, IsLowercaseOrPunctuation);
        }
    }
}
