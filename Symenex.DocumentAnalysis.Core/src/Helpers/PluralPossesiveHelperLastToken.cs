/*
 * Builds spelling variants of a multi-token phrase in which only the last token is varied. The
 * constructor keeps the last token and joins the text of all earlier tokens into a fixed prefix.
 * Each enumeration creates a new PluralPossessiveHelper for the last token's text and yields the
 * prefix followed by each form it produces.
 */
using System.Collections;
using System.Collections.Generic;
using System.Text;
using Symenex.DocumentAnalysis.Core.Common;
using Symenex.NaturalLanguageProcessor;

namespace Symenex.DocumentAnalysis.Core.Helpers
{
    public class PluralPossesiveHelperLastToken : IEnumerable<string>
    {
        private readonly string _tokensBaseText;
        private readonly IToken _lastToken;
        private readonly bool _isSingularPlural;
        private readonly bool _addSingularAndPlural;

        public PluralPossesiveHelperLastToken(List<IToken> tokens, bool isSingularPlural = false,
            bool addSingularAndPlural = false)
        {
            _isSingularPlural = isSingularPlural;
            _addSingularAndPlural = addSingularAndPlural;
            // With null or no tokens, _lastToken stays null, so enumeration yields a single empty
            // string.
            if (null == tokens || tokens.Count == 0)
                return;
            _lastToken = tokens[tokens.Count - 1];
            if (tokens.Count > 1)
            {
                List<IToken> baseTokens = new List<IToken>();
                for (int i = 0; i < tokens.Count - 1; i++)
                {
                    baseTokens.Add(tokens[i]);
                }
                _tokensBaseText = TokenHelper.GetCombinedText(baseTokens, " ");
                // The joined prefix has no trailing space, so one is added only when the last
                // token had whitespace before it. For example, "John" and "Smith" give "John " +
                // "Smith's", while a last token with no leading whitespace is appended directly.
                if (_lastToken.HasWhiteSpaceBefore)
                {
                    _tokensBaseText = new StringBuilder(_tokensBaseText).Append(Characters.Space).ToString();
                }
            }
        }

        public IEnumerator<string> GetEnumerator()
        {
            if (null == _lastToken)
                yield return string.Empty;
            else
            {
                // The arguments map to stripTextOfParenthesizedBracketedEss = _isSingularPlural,
                // singularizeText = true and returnSingularPlurals = _addSingularAndPlural.
                var possesives = new PluralPossessiveHelper(_lastToken.Text, _isSingularPlural, true, _addSingularAndPlural);
                foreach (var possesive in possesives)
                {
                    // For a single token, _tokensBaseText is never set, so each form is yielded
                    // without a prefix.
                    yield return (_tokensBaseText ?? string.Empty) + possesive;
                }
            }
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }
}
