/*
 * Holds fixed English titles and messages for results reporting inconsistent bullets and
 * inconsistent use of straight versus curly quotes in a document.
 */
namespace Symenex.NaturalLanguageProcessor
{
    public static class ResourcesHelper
    {
        /// <summary>
        /// As const fields, these strings are copied into each assembly that uses them, so any
        /// change here needs those callers rebuilt to take effect.
        /// </summary>
        public const string InconsistentBulletsMessageTitle = @"Inconsistent Bullets";
        public const string InconsistentBulletsMessage = @"A variety of bullets are used in the document.";
        public const string InconsistentCurlyQuotesMessageTitle = @"Curly quote";
        public const string InconsistentStraightQuotesMessageTitle = @"Straight quote";
        public const string InconsistentCurlyQuotesMessage = @"Straight quote is used more often than curly quote.";
        public const string InconsistentStraightQuotesMessage = @"Curly quote is used more often than straight quote.";
    }
}
