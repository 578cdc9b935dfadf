/*
 * Collects candidate hyphenated token sequences into a caller-supplied collection, skipping
 * ignored ones and exact repeats. Accepted and ignored hyphenations are both bucketed by the
 * lower-cased text of their first token, so each lookup only compares against sequences that start
 * with the same word. Hyphenation.CompareTo does the matching, and only a FullMatch counts as a
 * repeat or as ignored. Each accepted sequence also has its tokens tagged with the "Hyphenated"
 * category.
 */
using Symenex.NaturalLanguageProcessor;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Symenex.DocumentAnalysis.Core.EditingMistakes.Hyphens
{
    /// <summary>
    /// Hyphenation Aggregator
    /// </summary>
    internal class HyphenationAggregator
    {
        /// <summary>
        /// The hyphenations
        /// </summary>
        public readonly ICollection<Hyphenation> Hyphenations;

        /// <summary>
        /// The hyphenations to ignore
        /// </summary>
        public readonly ICollection<Hyphenation> HyphenationsToIgnore;

        /// <summary>
        /// The hyphenation seeds
        /// </summary>
        private Dictionary<string, HashSet<Hyphenation>> HyphenationSeeds = new Dictionary<string, HashSet<Hyphenation>>();

        /// <summary>
        /// The ignored hyphenation seeds
        /// </summary>
        private Dictionary<string, HashSet<Hyphenation>> IgnoredHyphenationSeeds = new Dictionary<string, HashSet<Hyphenation>>();

        /// <summary>
        /// Initializes a new instance of the <see cref="HyphenationAggregator" /> class.
        /// </summary>
        /// <param name="destinationHyphenations">The destination hyphenations.</param>
        /// <param name="hyphenationsToIgnore">The hyphenations to ignore.</param>
        public HyphenationAggregator(ICollection<Hyphenation> destinationHyphenations, ICollection<Hyphenation> hyphenationsToIgnore = null)
        {
            // A null destination is replaced by a private set, so additions still happen but are
            // visible only through this field.
            Hyphenations = destinationHyphenations ?? new HashSet<Hyphenation>();
            HyphenationsToIgnore = hyphenationsToIgnore ?? new HashSet<Hyphenation>();

            // The ignore list is indexed only here, so later changes to the passed collection do
            // not reach IgnoredHyphenationSeeds.
            foreach (var item in HyphenationsToIgnore)
            {
                string seed = item.Tokens.First().Text.ToLower();
                HashSet<Hyphenation> values;
                if (IgnoredHyphenationSeeds.TryGetValue(seed, out values))
                {
                    // An ignored entry that fully matches one already in its bucket is dropped, so
                    // each bucket keeps one entry per form.
                    if (!values.Any(x => x.CompareTo(item) == CompareResult.FullMatch))
                        values.Add(item);
                }
                else
                    IgnoredHyphenationSeeds.Add(seed, new HashSet<Hyphenation> { item });
            }
        }

        /// <summary>
        /// Tries to add hyphenation.
        /// </summary>
        /// <param name="hyphenationTokens">The hyphenation tokens.</param>
        /// <param name="category">The category.</param>
        /// <returns>the hyphenation if the tokens were accepted, or null otherwise</returns>
        public Hyphenation TryAddHyphenation(IEnumerable<IToken> hyphenationTokens, HyphenatedTokenCategory category = HyphenatedTokenCategory.None)
        {
            if (hyphenationTokens != null && hyphenationTokens.Any() && Hyphenations != null)
            {
                var hyphenation = new Hyphenation(hyphenationTokens, false) { Category = category };

                // get first token, start to finish
                string seed = hyphenationTokens.First().Text.ToLower();

                // Sequences shorter than three tokens are rejected. Factory-made hyphenations have
                // exactly three tokens: left word, hyphen, right word.
                if (hyphenationTokens.Count() < 3)
                    return null;

                HashSet<Hyphenation> ignoredAnswers;
                if (IgnoredHyphenationSeeds.TryGetValue(seed, out ignoredAnswers))
                {
                    // CompareTo walks the stored tokens and stops when either side runs out. A
                    // stored "north - east" therefore fully matches a new "north - east - ern",
                    // and that match vetoes the new sequence.
                    if (ignoredAnswers.Any(x => x.CompareTo(hyphenation) == CompareResult.FullMatch))
                        return null;
                }

                HashSet<Hyphenation> values;
                if (HyphenationSeeds.TryGetValue(seed, out values))
                {
                    // If a stored hyphenation fully matches, nothing is added or tagged, but the
                    // new object is still returned below. A non-null result therefore does not
                    // mean it was stored.
                    if (values.All(x => x.CompareTo(hyphenation) != CompareResult.FullMatch))
                    {
                        values.Add(hyphenation);
                        Hyphenations.Add(hyphenation);
                        foreach (var token in hyphenationTokens)
                            token.AddCategories("Hyphenated");
                    }
                }
                else
                {
                    // The first sequence for this seed opens a new bucket and is added at once.
                    HyphenationSeeds.Add(seed, new HashSet<Hyphenation> { hyphenation });
                    Hyphenations.Add(hyphenation);
                    foreach (var token in hyphenationTokens)
                        token.AddCategories("Hyphenated");
                }

                return hyphenation;
            }

            return null;
        }
    }
}
