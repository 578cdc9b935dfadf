/*
 * Extends the standard merge for dictionary-backed matchers: after base.Merge, a non-null token is
 * re-categorized with RecatagorizeAfterMerge when that is set, and then gains the categories of
 * DictionaryEntry when a subclass has set one.
 */
using Symenex.Common;

namespace Symenex.NaturalLanguageProcessor
{
    public abstract class DictionaryTokenSequenceMatcher : TokenSequenceMatcher
    {
        /// <summary>
        /// Null unless a subclass assigns it; while it is null, Merge skips the category step.
        /// </summary>
        protected MicroDictionaryEntry DictionaryEntry = null;

        public TokenMatcher RecatagorizeAfterMerge;

        public override void Merge(ISequentialTokenCollection tokens, ISequentialToken token)
        {
            base.Merge(tokens, token);
            if (token != null)
            {
                if (RecatagorizeAfterMerge != null)
                {
                    Tokenizer.Recategorize(token, RecatagorizeAfterMerge, true);
                }

                if (DictionaryEntry != null)
                {
                    token.AddCategories(DictionaryEntry.Categories);
                }
            }
        } // End of Merge method

    } // End of DictionaryTokenSequenceMatcher class
} // End of namespace
