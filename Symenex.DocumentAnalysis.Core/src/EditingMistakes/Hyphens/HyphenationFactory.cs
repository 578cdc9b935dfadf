/*
 * Builds fixed reference hyphenations of the form word, hyphen, word: spelled-out compound
 * numbers, fractions and the four intercardinal compass directions. Each getter returns a new set.
 * Every entry is made by MakeHyphenation, so all share the three-token shape that the aggregator's
 * minimum length accepts.
 */
using Symenex.NaturalLanguageProcessor;
using System.Collections.Generic;

namespace Symenex.DocumentAnalysis.Core.EditingMistakes.Hyphens
{
    /// <summary>
    /// Creates standard hyphenations for detection.
    /// </summary>
    internal class HyphenationFactory
    {
        /// <summary>
        /// One hyphen token instance is the middle token of every hyphenation made here. Tokens use
        /// zero offsets because they stand for words, not positions in a document.
        /// </summary>
        private static Token _hyphen = new Token("-", 0, 0);

        public HashSet<Hyphenation> GetCompoundNumbers()
        {
            var result = new HashSet<Hyphenation>();

            // 21-99
            for (int tens = 20; tens <= 90; tens += 10)
            {
                // Eight tens values (20 to 90) times nine units values give 72 pairs, e.g. the
                // spelled-out forms of 20 and 1.
                var tensToken = new Token(MicroDictionaries.Shared.ToCardinal(tens), 0, 0);
                for (int units = 1; units <= 9; units++)
                {
                    var unitsToken = new Token(MicroDictionaries.Shared.ToCardinal(units), 0, 0);
                    // Hyphenation does not override Equals, so the set compares by reference and
                    // keeps every new pair.
                    result.Add(MakeHyphenation(tensToken,unitsToken, HyphenatedTokenCategory.Fraction));
                }
            }
            return result;
        }


        public HashSet<Hyphenation> GetFractions()
        {
            var result = new HashSet<Hyphenation>();
            // The bound is exclusive, so digits run from 1 to 8. Each digit is paired with every
            // fraction entry whose value is not negative.
            for (int digit = 1; digit < 9; digit++)
            {
                var digitToken = new Token(MicroDictionaries.Shared.ToCardinal(digit), 0, 0);
                foreach (var fractionPair in MicroDictionaries.Shared.CardinalFractions)
                {
                    if (fractionPair.Value >= 0)
                    {
                        var fractionToken = new Token(fractionPair.Key, 0, 0);
                        result.Add(MakeHyphenation(digitToken, fractionToken, HyphenatedTokenCategory.Fraction));
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Gets the directions.
        /// </summary>
        public HashSet<Hyphenation> GetDirections()
        {
            var result = new HashSet<Hyphenation>();

            var north = new Token("north", 0, 0);
            var south = new Token("south", 0, 0);
            var east = new Token("east", 0, 0);
            var west = new Token("west", 0, 0);

            // Compound holds the one-word spelling beside the hyphenated tokens.
            result.Add(MakeHyphenation(north, east, HyphenatedTokenCategory.Direction, "northeast"));
            result.Add(MakeHyphenation(north, west, HyphenatedTokenCategory.Direction, "northwest"));
            result.Add(MakeHyphenation(south, east, HyphenatedTokenCategory.Direction, "southeast"));
            result.Add(MakeHyphenation(south, west, HyphenatedTokenCategory.Direction, "southwest"));

            return result;
        }

        /// <summary>
        /// Makes the hyphenation.
        /// </summary>
        /// <param name="left">The left.</param>
        /// <param name="right">The right.</param>
        /// <param name="category">The category.</param>
        /// <param name="compound">The compound.</param>
        /// <returns></returns>
        public static Hyphenation MakeHyphenation(Token left, Token right, HyphenatedTokenCategory category = HyphenatedTokenCategory.None, string compound = "")
        {
            // IsPrefix stays false, and the shared hyphen token sits between the two given tokens.
            return new Hyphenation(new List<IToken> { left, _hyphen, right }, false) { Compound = compound, Category = category };
        }
    }
}
