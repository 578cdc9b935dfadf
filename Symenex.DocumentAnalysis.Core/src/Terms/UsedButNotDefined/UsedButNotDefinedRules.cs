/*
 * Provides extension predicates and trimming steps for SemanticUnit candidates. The trim methods
 * remove tokens from the unit's Tokens in place and return the same unit so they can be chained.
 * Their loops advance only because HeadToken and TailToken move to the new ends after each
 * removal. The private token predicates return false on null, so the loops can call them after a
 * unit has been emptied.
 */
using Symenex.Common;
using Symenex.NaturalLanguageProcessor;
using static Symenex.NaturalLanguageProcessor.MicroDictionaries;
using System.Collections.Generic;

namespace Symenex.DocumentAnalysis.Core.Terms.UsedButNotDefined
{
    public static class UsedButNotDefinedRules
    {
        /// <summary>
        /// Rejects a unit made of a single preposition, even a long one such as "Under", and any
        /// unit whose LexView is two characters or fewer, such as "AB".
        /// </summary>
        public static bool CheckBaseRules(this SemanticUnit unit)
        {
            return (unit.Tokens.Count != 1 || !unit.Tokens[0].HasCategory("Preposition")) && unit.LexView.Length > 2;
        }

        /// <summary>
        /// True when the unit opens its sentence: before its first token there is nothing, or,
        /// past any punctuation of the same sentence, a token of an earlier sentence.
        /// </summary>
        public static bool IsSentenceHead(this SemanticUnit unit)
        {
            var previous = unit.HeadToken?.Previous;
            while (previous != null && previous.SentenceNumber == unit.HeadToken.SentenceNumber && previous.Text.IsPunctuation())
            {
                previous = previous.Previous;
            }

            // A null HeadToken gives false, even though previous is then null as well.
            return unit.HeadToken != null && (previous == null || previous.SentenceNumber < unit.HeadToken.SentenceNumber);
        }

        public static SemanticUnit TrimHead(this SemanticUnit unit)
        {
            // Strips leading prepositions, lowercase words, integers, decimals, dot numbers,
            // hyphens and ampersands until some other token heads the unit or the unit is empty.
            // For example, "of the Lessee" becomes "Lessee" when "the" is tagged Lowercase.
            while (unit.HeadToken != null && (unit.HeadToken.HasCategory("Preposition")
                || unit.HeadToken.HasCategory("Lowercase") || unit.HeadToken.HasCategory("Integer") || unit.HeadToken.HasCategory("Decimal")
                || unit.HeadToken.HasCategory("DotNumber") || unit.HeadToken.Text == "-" || unit.HeadToken.Text == "&"))
            {
                unit.Tokens.Remove(unit.HeadToken);
            }

            return unit;
        }

        public static SemanticUnit TrimTail(this SemanticUnit unit)
        {
            // Only trailing prepositions that are not bound to a hyphen are removed, so a
            // hyphenated ending stays intact while "Bill of" trims to "Bill".
            while (unit.TailToken != null && unit.TailToken.HasCategory("Preposition") && unit.TailToken.IsNotSurroundedByHyphen())
            {
                unit.Tokens.Remove(unit.TailToken);
            }

            return unit;
        }

        public static SemanticUnit TrimCrossReferences(this SemanticUnit unit)
        {
            // Trimming at each end starts only when that end token is itself a cross reference or
            // numbering keyword, so a unit that merely starts with a preposition is left alone.
            // Once trimming has started, unhyphenated prepositions between the references are
            // removed too.
            if (unit.HeadToken.IsCrossReference() || unit.HeadToken.IsLeadingNumberingKeyword())
            {
                while (unit.HeadToken != null && (unit.HeadToken.HasCategory("Preposition") && unit.HeadToken.IsNotSurroundedByHyphen()
                    || unit.HeadToken.IsCrossReference() || unit.HeadToken.IsLeadingNumberingKeyword()))
                {
                    unit.Tokens.Remove(unit.HeadToken);
                }
            }

            // The head loop may have emptied the unit; the predicates return false on a null
            // TailToken, so the tail step is then skipped.
            if (unit.TailToken.IsCrossReference() || unit.TailToken.IsTrailingNumberingKeyword())
            {
                while (unit.TailToken != null && (unit.TailToken.HasCategory("Preposition") && unit.TailToken.IsNotSurroundedByHyphen()
                    || unit.TailToken.IsCrossReference() || unit.TailToken.IsTrailingNumberingKeyword()))
                {
                    unit.Tokens.Remove(unit.TailToken);
                }
            }

            return unit;
        }

        /// <summary>
        /// Tokens in ReferenceTyped or ReferenceList qualify directly, while a numbering or
        /// reference keyword qualifies only when the next token is in ReferenceList.
        /// </summary>
        private static bool IsCrossReference(this ISequentialToken token)
        {
            if (token == null)
            {
                return false;
            }

            if (token.HasCategory("ReferenceTyped", "ReferenceList"))
            {
                return true;
            }

            if (token.HasCategory("NumberingKeyWord", "ReferenceKeyWord") && token.Next != null && token.Next.HasCategory("ReferenceList"))
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// A leading keyword is a NumberingKeyWord followed by a preposition;
        /// IsTrailingNumberingKeyword mirrors this with a preceding preposition.
        /// </summary>
        private static bool IsLeadingNumberingKeyword(this ISequentialToken token)
        {
            if (token == null)
            {
                return false;
            }

            if (token.HasCategory("NumberingKeyWord") && token.Next != null && token.Next.HasCategory("Preposition"))
            {
                return true;
            }

            return false;
        }

        private static bool IsTrailingNumberingKeyword(this ISequentialToken token)
        {
            if (token == null)
            {
                return false;
            }

            if (token.HasCategory("NumberingKeyWord") && token.Previous != null && token.Previous.HasCategory("Preposition"))
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Returns true as soon as any category in GovernorRules.UsedButNotDefinedBannedCategories
        /// is found in set; a null set gives false.
        /// </summary>
        public static bool ContainsBannedTokens(this ICollection <string> set)
        {
            if (set == null)
            {
                return false;
            }

            foreach (var item in MicroDictionaries.GovernorRules.UsedButNotDefinedBannedCategories)
            {
                if (set.Contains(item))
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// False when a hyphen touches the token on either side with no space or tab between them,
        /// judged by the token's own whitespace flags. For example, the "in" in "Mother-in-Law"
        /// gives false.
        /// </summary>
        internal static bool IsNotSurroundedByHyphen(this ISequentialToken token)
        {
            return (token.Previous == null || !token.Previous.Text.IsHyphen() || token.HasTabBefore || token.HasWhiteSpaceBefore)
                && (token.Next == null || (!token.Next.Text.IsHyphen() || token.HasTabAfter || token.HasWhiteSpaceAfter));
        }
    }
}
