/*
 * Splits one abbreviation definition from a table footnote, given by its first, separator and last
 * tokens in a linked token sequence, into abbreviation tokens and description tokens. The
 * constructor rejects null tokens, stores the three ends, then fills both lists once through
 * PopulateAbbreviationDescriptionTokens. That method picks the abbreviation side by comparing text
 * lengths, and AggregateTokensIntoCollection walks the Next links to collect each side.
 */
using System;
using System.Collections.Generic;
using Symenex.DocumentAnalysis.Core.Subjects;
using Symenex.NaturalLanguageProcessor;

namespace Symenex.DocumentAnalysis.Core.Abbreviations.DocumentTable
{
    internal struct TableFootnoteAbbreviationDefinitionTokens : ITableFootnoteAbbreviationDefinitionTokens
    {
        /// <summary>
        /// Class CTOR.
        /// </summary>
        /// <param name="firstToken">Required. Must not be null;</param>
        /// <param name="separatorToken">Required. Must not be null;</param>
        /// <param name="lastToken">Required. Must not be null;</param>
        internal TableFootnoteAbbreviationDefinitionTokens(ISequentialToken firstToken, ISequentialToken separatorToken, ISequentialToken lastToken)
        {
            if (firstToken == null)
            {
                throw new ArgumentNullException(nameof(firstToken));
            }

            if (separatorToken == null)
            {
                throw new ArgumentNullException(nameof(separatorToken));
            }

            if (lastToken == null)
            {
                throw new ArgumentNullException(nameof(lastToken));
            }

            FirstToken = firstToken;
            Separator = separatorToken;
            LastToken = lastToken;

            // Filled here as mutable lists, then exposed only through the read-only collection
            // properties.
            var abbreviationTokens = new List<ISequentialToken>();
            var descriptionTokens = new List<ISequentialToken>();
            PopulateAbbreviationDescriptionTokens(firstToken, separatorToken, lastToken, abbreviationTokens, descriptionTokens);

            AbbreviationTokens = abbreviationTokens;
            DescriptionTokens = descriptionTokens;
        }

        /// <inheritdoc />
        public ISequentialToken FirstToken { get; }

        /// <inheritdoc />
        public ISequentialToken Separator { get; }

        /// <inheritdoc />
        public ISequentialToken LastToken { get; }

        /// <inheritdoc />
        public IReadOnlyCollection<ISequentialToken> AbbreviationTokens { get; }

        /// <inheritdoc />
        public IReadOnlyCollection<ISequentialToken> DescriptionTokens { get; }

        private static void PopulateAbbreviationDescriptionTokens(
            ISequentialToken firstToken, ISequentialToken separator, ISequentialToken lastToken,
            ICollection<ISequentialToken> abbreviationTokens, ICollection<ISequentialToken> descriptionTokens)
        {
            if (firstToken == null || lastToken == null || separator == null)
            {
                return;
            }

            var lengthBeforeSeparator = SubjectHelpers.GetTextLengthFromTo(firstToken, separator.Previous);
            var lengthAfterSeparator = SubjectHelpers.GetTextLengthFromTo(separator.Next, lastToken);

            // The shorter side of the separator is taken as the abbreviation, whichever order it
            // appears in. For "CT – computed tomography", the text before the separator is
            // shorter, so "CT" becomes the abbreviation. For "computed tomography – CT", the text
            // after wins instead. Equal lengths keep the text before the separator as the
            // abbreviation.
            if (lengthBeforeSeparator <= lengthAfterSeparator)
            {
                AggregateTokensIntoCollection(firstToken, separator.Previous, abbreviationTokens);
                AggregateTokensIntoCollection(separator.Next, lastToken, descriptionTokens);
            }
            else
            {
                AggregateTokensIntoCollection(separator.Next, lastToken, abbreviationTokens);
                AggregateTokensIntoCollection(firstToken, separator.Previous, descriptionTokens);
            }
        }

        private static void AggregateTokensIntoCollection(ISequentialToken start, ISequentialToken end, ICollection<ISequentialToken> tokenCollection)
        {
            // A null end, such as separator.Previous when the separator starts the sequence,
            // leaves the collection empty rather than throwing.
            if (tokenCollection == null || start == null || end == null)
            {
                return;
            }

            // The walk relies on Ids rising along Next. If start's Id is already past end's Id,
            // nothing is added. Reaching a null Next stops the walk early.
            for (ISequentialToken current = start; current != null && current.Id <= end.Id; current = current.Next)
            {
                tokenCollection.Add(current);
            }
        }
    }
}
