using Symenex.DocumentAnalysis.Core.Common;
using Symenex.DocumentAnalysis.Core.Common.Comparers;
using Symenex.NaturalLanguageProcessor;
using System;
using System.Collections.Generic;
using TokenSequenceMatcherPlus = Symenex.DocumentAnalysis.Core.Common.Plus.TokenSequenceMatcherPlus;
using ISequentialTokenPlus = Symenex.DocumentAnalysis.Core.Common.Plus.ISequentialTokenPlus;

namespace Symenex.DocumentAnalysis.Core
{
    /// <summary>
    /// Base class for phrase matchers.
    /// </summary>
	public abstract class PhraseMatcher : PatternMatcherBase
	{
        /// <summary>
        /// Returns the <c>PhraseMatcher</c>'s default instance of <see cref="SearchCriteria"/>.
        /// </summary>
		protected override SearchCriteria SearchCriteria => new SearchCriteria(null, true, null, false, null);

        /// <summary>
        /// Gets and sets root <see cref="TextTreeNode"/> value.
        /// </summary>
        protected override TextTreeNode TextTriggers { get; set; }

        /// <summary>
        /// Adds the texts of the root matcher's child comparers as text triggers.
        /// </summary>
        protected override void BuildTriggers()
		{
			// Each direct child of the root matcher node contributes every text of its comparer,
			// so the triggers hold the first token of each configured phrase.
			foreach (var child in SequenceMatchers.RootMatcherTreeNode.Children)
			{
				// The cast assumes every child comparer implements ITokenComparer; any other
				// comparer type throws InvalidCastException here.
				foreach (var text in ((ITokenComparer)child.Comparer).Texts)
				{
					TextTriggers.AddChild(text);
				}
			}
		}
		protected override List<TokenResult> Process(List<ISequentialTokenPlus> tokens)
        {
	        var results = new List<TokenResult>();
            MatcherTreeNode matcherTreeNode = SequenceMatchers.RootMatcherTreeNode;

            // Null or empty tokens, or a root with no children, give an empty list rather than
            // null.
            if (tokens == null || tokens.Count == 0 || matcherTreeNode == null || matcherTreeNode.Children.Count == 0)
            {
                return results;
            }

            var context = new SearchContext();
            // Matching is started only from the first token, so a phrase found later in the list
            // is not reported by this call.
            var searchResults = MatcherTreeNode.FindMatch(matcherTreeNode, tokens[0], SearchCriteria, context, true);

            if (searchResults != null && searchResults.MatchFound)
            {
				// OnPatternMatch may reject the match by returning null, in which case the list
				// stays empty; at most one result is ever returned.
				var replacementResult = OnPatternMatch(searchResults, context);
				if(replacementResult != null)
				{
					results.Add(replacementResult);
				}
                
            }
	        return results;
        }

        /// <summary>
        /// The object used as a locking object.
        /// </summary>
        protected override object LockingObject { get; } = new object();

        /// <summary>
        /// Returns the matcher categories.
        /// </summary>
        protected override HashSet<string> MatcherCategories { get; } = new HashSet<string>();
    }

	/// <summary>
	/// Converts a serialized <see cref="PhraseMatcher"/> configuration 
	/// phrase into a  <see cref="TokenSequenceMatcherPlus"/> instance.
	/// </summary>
	public abstract class PhraseSequenceMatcher : SequenceMatcherBase
    {
        /// <summary>
        /// Gets the collection of serialized phrases.
        /// </summary>
        protected abstract override IEnumerable<string> Patterns { get; }

        /// <summary>
        /// Converts the serialized phrases into <see cref="TokenSequenceMatcherPlus"/> instances.
        /// </summary>
        /// <returns>A collection of <see cref="TokenSequenceMatcherPlus"/> instances.</returns>
        protected override List<TokenSequenceMatcherPlus> GetSequenceMatchers()
		{
			var sequenceMatchers = new List<TokenSequenceMatcherPlus>();

			if (Patterns != null)
			{
				foreach (var phrase in Patterns)
				{
					if (phrase != null)
					{
						// Each phrase is tokenized the same way as documents, so its tokens line
						// up with document tokens one to one.
						var phraseTokens = Tokenizer.StandardBaseline(phrase);
						if(phraseTokens != null)
						{
							var sequenceMatcher = new TokenSequenceMatcherPlus();

							foreach (ISequentialToken phraseToken in (SequentialTokenCollectionIterator)phraseTokens)
							{
								if (phraseToken != null)
								{
									// One comparer per token, ignoring case, so the phrase "Net
									// Income" matches the tokens "net" and "income" in order.
									var comparer = new TokenComparerPlus(StringComparison.OrdinalIgnoreCase, false, new[] { phraseToken.Text });
									sequenceMatcher.AddComparer(comparer);
								}
							}

							// A phrase whose tokens were all null still adds a matcher with no
							// comparers.
							sequenceMatchers.Add(sequenceMatcher);
						}
					}
				}

				// Duplicates are removed only after every phrase is converted, since two distinct
				// strings can tokenize to the same sequence.
				TokenSequenceMatcher.RemoveDuplicates(sequenceMatchers);
			}

			return sequenceMatchers;
		}
	}
}
