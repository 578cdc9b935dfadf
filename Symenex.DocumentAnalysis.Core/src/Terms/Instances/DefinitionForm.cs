using System;
using System.Collections.Generic;
using System.Linq;
using Symenex.NaturalLanguageProcessor;

namespace Symenex.DocumentAnalysis.Core.Terms.Instances
{
    /// <summary>
    /// The written form of one defined term, without signs, together with the texts of all the
    /// document's defined terms, against which an <see cref="InstanceForm"/> is judged.
    /// </summary>
    internal class DefinitionForm
    {
        private readonly IEnumerable<string> _allDefinitionsText;
        private HashSet<string> _otherDefinitionsText;

        internal DefinitionForm(IEnumerable<string> allDefinitionsText, IEnumerable<IToken> definitionTokens, string definitionText, bool definitionHasNonWordCharacters)
        {
            _allDefinitionsText = allDefinitionsText ?? new string[0];
            Words = FormsHelper.WithoutSigns(definitionTokens).Select(token => token.Text).ToList();
            TextKey = definitionHasNonWordCharacters ? FormsHelper.RemoveSigns(definitionText) : definitionText;
        }

        /// <summary>
        /// Texts of the term's tokens, signs left out.
        /// </summary>
        internal List<string> Words { get; }

        /// <summary>
        /// The term's text without signs.
        /// </summary>
        internal string TextKey { get; }

        /// <summary>
        /// True when the text (without signs, any case) is another defined term of the document.
        /// </summary>
        internal bool IsOtherDefinition(string textKey)
        {
            if (_otherDefinitionsText == null)
            {
                _otherDefinitionsText = new HashSet<string>(_allDefinitionsText.Select(FormsHelper.RemoveSigns), StringComparer.OrdinalIgnoreCase);
                _otherDefinitionsText.Remove(TextKey);
            }

            return _otherDefinitionsText.Contains(textKey);
        }
    }
}
