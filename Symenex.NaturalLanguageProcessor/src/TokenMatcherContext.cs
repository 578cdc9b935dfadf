/*
 * Holds the previously emitted token for matchers to consult; Clear resets it to null.
 */
namespace Symenex.NaturalLanguageProcessor
{
    public class TokenMatcherContext
    {
        public IToken PreviousToken { get; set; }
        public void Clear()
        {
            PreviousToken = null;
        }
    }
}
