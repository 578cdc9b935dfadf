/*
 * Finds existing Oxford-comma constructions. Each match becomes an informational result under the
 * Oxford comma group id, but with the OxfordCommaHit display name. The matched tokens are tagged
 * "OCH", and in each multi-token phrase the mark is placed on the last token that lacks "OCT". The
 * sequence matchers are created on first access and kept in a static field shared by all
 * instances. ApplySecondaryLogic passes results through untouched.
 */
using System.Collections.Generic;
using Symenex.DocumentAnalysis.Core.Common;
using Symenex.DocumentAnalysis.Core.Properties;
using Symenex.NaturalLanguageProcessor;

namespace Symenex.DocumentAnalysis.Core.OxfordComma
{
    internal class OxfordCommaMatcherHits : OxfordCommaMatcherBase
    {
        private static readonly object Lock = new object();
        private static OxfordCommaSequenceMatchersHits _matchers = null;
        protected override object LockingObject
        {
            get { return Lock; }
        }

        protected override SequenceMatcherBase SequenceMatchers
        {
            // Created on first read and reused afterwards by every instance.
            get { return _matchers ?? (_matchers = new OxfordCommaSequenceMatchersHits()); }
        }

        protected override TokenResult OnPatternMatch(SearchResults searchResults, SearchContext searchContext)
        {
            List<ISequentialToken> matches = new List<ISequentialToken>(searchResults.Match);
            TokenResult result = new TokenResult(new List<IToken>(matches), GroupNameId, null, Resources.OxfordCommaHitMessage, TokenResultSeverity.Info) { GroupName = MicroEngineGroupNames.GroupsByGroup[EGroupName.OxfordCommaHit].GroupName };

            // Tagging the matched tokens with "OCH" lets comparers that exclude "OCH" skip these
            // tokens later.
            Token.AddCategory(matches, MatcherCategories);

            // With no text sources the result returns early, without a mark and without
            // Resources.OxfordCommaText set.
            if (result.TextSources == null)
                return result;
            
            foreach (ITokenResultPhrase phrase in result.TextSources)
            {
                if (phrase.Tokens != null && phrase.Tokens.Count > 1)
                {
                    // Scans from the end. For example, in tokens [apples, pears, and] where only
                    // "and" carries "OCT", the mark lands on "pears". Single-token phrases, and
                    // phrases whose tokens all carry "OCT", get no mark.
                    for (int i = phrase.Tokens.Count - 1; i >= 0; i--)
                    {
                        if (!phrase.Tokens[i].HasCategory("OCT"))
                        {
                            phrase.Mark = phrase.Tokens[i];
                            break;
                        }
                    }
                }
            }
            
            result.Text = Resources.OxfordCommaText;
            return result;
        }

        protected override HashSet<string> MatcherCategories
        {
            get
            {
                return MatchCategories;
            }
        }

        private static readonly HashSet<string> MatchCategories = new HashSet<string> { "OCH" };

        public override List<TokenResult> ApplySecondaryLogic(List<TokenResult> results)
        {
            return results;
        }

        /// <summary>
        /// Sequences containing any category in ExcludedFromOxfordCommaTriggers are rejected.
        /// </summary>
        protected override HashSet<string> CanNotContainsCategories
        {
            get { return SpecializedTokenCategories.ExcludedFromOxfordCommaTriggers; }
        }
    }
}
