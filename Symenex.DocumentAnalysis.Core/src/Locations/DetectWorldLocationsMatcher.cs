namespace Symenex.DocumentAnalysis.Core.Locations
{
    using System.Collections.Generic;

    using Symenex.DocumentAnalysis.Core.Common;
    using Symenex.DocumentAnalysis.Core.Terms.UsedButNotDefined;
    using Symenex.NaturalLanguageProcessor;
    using static Symenex.NaturalLanguageProcessor.MicroDictionaries;

    /// <summary>
    ///     The detect world locations matcher.
    /// </summary>
    internal class DetectWorldLocationsMatcher : PatternMatcherBase
    {
        #region Fields

        /// <summary>
        ///     The group sequence categories.
        /// </summary>
        private static readonly HashSet<string> GroupSequenceCategories = new HashSet<string> { "UsAddressCounty" };

        /// <summary>
        ///     The lock.
        /// </summary>
        private static readonly object Lock = new object();

        /// <summary>
        ///     The grp name.
        /// </summary>
        private static readonly string GrpName = MicroEngineGroupNames.GroupsByGroup[EGroupName.WorldLocation].GroupNameId;

        /// <summary>
        ///     The match categories.
        /// </summary>
        private static readonly HashSet<string> MatchCategories = new HashSet<string> { "WorldLocation" };

        /// <summary>
        ///     The text triggers.
        /// </summary>
        private TextTreeNode _textTriggers;

        /// <summary>
        /// The matchers.
        /// </summary>
        private static DetectWorldLocationSequenceMatchers _matchers;

        #endregion

        #region Properties

        /// <summary>
        /// Gets or sets the tokens.
        /// </summary>
        public TokenLinkedList Tokens { get; set; }

        /// <summary>
        /// Gets or sets the document match.
        /// </summary>
        public DocumentMatchSet DocumentMatch { get; set; }

        /// <summary>
        ///     Gets the apply group sequence categories.
        /// </summary>
        protected override HashSet<string> ApplyGroupSequenceCategories => GroupSequenceCategories;

        /// <summary>
        ///     Gets the locking object.
        /// </summary>
        protected override object LockingObject
        {
            // All instances share one static lock, because the triggers and the sequence matchers
            // they protect are static as well.
            get
            {
                return Lock;
            }
        }

        /// <summary>
        ///     Gets the text triggers.
        /// </summary>
        protected override TextTreeNode TextTriggers
        {
            get
            {
                return _textTriggers;
            }
            set
            {
                _textTriggers = value;
            }
        }

        /// <summary>
        ///     Builds the triggers.
        /// </summary>
        protected override void BuildTriggers()
        {
            // NOTE: Documents with hyphenated words need this switch turned on.
            var categories = new HashSet<string> { "WorldLocationDirection" };
            var locationsCategories = new HashSet<string> { "WorldLocationKeyword" };
            var locationPrefixCategories = new HashSet<string> { "WorldLocationPrefix" };
            var localityCategories = new HashSet<string> { "UsAddressCounty" };
            // The first three trigger lists go through the H-character processing variant with its
            // last flag set, while counties use the plain merge into Triggers rather than
            // TextTriggers; each list is keyed by its own name together with CacheVersion.
            MergeTriggersWithProcessingHCharacters(this.CacheVersion, "WorldLocationDirections", this.TextTriggers, MicroDictionaries.Shared.WorldLocationDirections, categories, true);
            MergeTriggersWithProcessingHCharacters(this.CacheVersion, "WorldLocationKeywords", this.TextTriggers, MicroDictionaries.Shared.WorldLocationKeywords, locationsCategories, true);
            MergeTriggersWithProcessingHCharacters(this.CacheVersion, "WorldLocationPrefix", this.TextTriggers, MicroDictionaries.Shared.WorldLocationsPrefixes, locationPrefixCategories, true);
            MergeTriggers(this.CacheVersion, nameof(MicroDictionaries.Shared.UsAddressCounties), this.Triggers, MicroDictionaries.Shared.UsAddressCounties, localityCategories);
        }

        /// <summary>
        ///     The sequence matchers.
        /// </summary>
        protected override SequenceMatcherBase SequenceMatchers
        {
            get
            {
                // The matcher set is created lazily once and then shared by every instance; the
                // assignment is not guarded by the lock.
                return _matchers ?? (_matchers = new DetectWorldLocationSequenceMatchers());
            }
        }

        /// <summary>
        ///     Gets the group name id.
        /// </summary>
        protected override string GroupNameId
        {
            get
            {
                return GrpName;
            }
        }

        /// <summary>
        /// The on pattern match.
        /// </summary>
        /// <param name="searchResults">
        /// The search results.
        /// </param>
        /// <param name="searchContext">
        /// The search context.
        /// </param>
        /// <returns>
        /// The <see cref="TokenResult"/>.
        /// </returns>
        protected override TokenResult OnPatternMatch(SearchResults searchResults, SearchContext searchContext)
        {
            var tokens = searchResults.Match;

            // A match made only of prefix tokens is replaced by the term that follows it, so the
            // prefix itself is never recorded as a location.
            if (IsTokensHaveCategory(tokens, "WorldLocationPrefix"))
            {
                var ancestorToken = tokens[tokens.Count - 1];
                // Walk forward from the last prefix token until NextRestrictive returns null; the
                // span from the prefix's last token to that final token is where candidate terms
                // are searched.
                for (var token = this.Tokens.NextRestrictive(tokens[tokens.Count - 1]); token != null; token = this.Tokens.NextRestrictive(token))
                {
                    ancestorToken = token;
                }

                var locationTokens = this.GetLocationTokens(this.Tokens.Range(tokens[tokens.Count - 1], ancestorToken));

                if (locationTokens != null && locationTokens.Count > 0)
                {
                    var firstElectedToken = locationTokens[0];
                    // Only the first elected term counts, and its first token must be the very
                    // token after the prefix (for example prefix "in" followed directly by the
                    // term); any gap rejects the whole match.
                    if (firstElectedToken != null && firstElectedToken.Count > 0
                        && ReferenceEquals(firstElectedToken[0], tokens[tokens.Count - 1].Next))
                    {
                        // Only add them if location tokens are contigious with location prefix
                        tokens = new List<ISequentialToken>(firstElectedToken);
                    }
                    else
                    {
                        return null;
                    }
                }
                else
                {
                    // A prefix that has no elected term after it yields no result.
                    return null;
                }
            }
            else
            {
                // don't add tokens that are purely subjects or directions
                if (!ContainsCapitalizedWord(searchResults.Match))
                {
                    return null;
                }
            }

            // The WorldLocation category is added to the tokens that are kept, which are the
            // elected term when a prefix matched.
            Token.AddCategory(tokens, this.MatcherCategories);

            return new TokenResult(new List<IToken>(tokens), this.GroupNameId);
        }

        /// <summary>
        /// Gets the search criteria.
        /// </summary>
        protected override SearchCriteria SearchCriteria
        {
            get
            {
                // Candidate sequences must begin with a capitalised token.
                return new SearchCriteria(null, true);
            }
        }

        /// <summary>
        /// Gets the matcher categories.
        /// </summary>
        protected override HashSet<string> MatcherCategories
        {
            get
            {
                return MatchCategories;
            }
        }

        /// <summary>
        /// The is tokens have category.
        /// </summary>
        /// <param name="list">
        /// The list.
        /// </param>
        /// <param name="category">
        /// The category.
        /// </param>
        /// <returns>
        /// The <see cref="bool"/>.
        /// </returns>
        private bool IsTokensHaveCategory(IList<ISequentialToken> list, string category)
        {
            // This returns true only when every token has the category, and it also returns true
            // for an empty list.
            foreach (var t in list)
            {
                if (!t.HasCategory(category))
                {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// The get location token.
        /// </summary>
        /// <param name="tokens">
        /// The tokens.
        /// </param>
        /// <returns>
        /// The <see cref="List{Token}"/>.
        /// </returns>
        private List<IList<ISequentialToken>> GetLocationTokens(TokenLinkedList tokens)
        {
            // Candidates come from the terms-used-but-not-defined matcher and are then elected
            // against the document's existing matches, so DocumentMatch must be set before
            // matching starts.
            var electedTerms =
                TermsUsedButNotDefinedGovernor.Elect(
                    TermsUsedButNotDefinedMatcher.MatchCandidates(tokens, true),
                    this.DocumentMatch);
            var result = new List<IList<ISequentialToken>>();
            foreach (var term in electedTerms)
            {
                result.Add(term.Tokens);
            }

            return result;
        }

        #endregion
    }
}
