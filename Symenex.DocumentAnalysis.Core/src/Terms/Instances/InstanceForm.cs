using System;
using System.Collections.Generic;
using System.Linq;
using Symenex.NaturalLanguageProcessor;

namespace Symenex.DocumentAnalysis.Core.Terms.Instances
{
    /// <summary>
    /// The written form of a candidate instance of a defined term. The form is allowed when it is
    /// the term itself (any case, signs ignored) or the term with only its last word in another
    /// form (plural or possessive), unless that text is a defined term of its own.
    /// </summary>
    internal class InstanceForm
    {
        private readonly DefinitionForm _definitionForm;
        private readonly List<IToken> _tokensWithoutSigns;

        internal InstanceForm(IEnumerable<IToken> instanceTokens, DefinitionForm definitionForm)
        {
            var tokens = instanceTokens?.ToList() ?? new List<IToken>();
            _definitionForm = definitionForm;
            _tokensWithoutSigns = FormsHelper.WithoutSigns(tokens);
            InstanceText = TokenHelper.GetCombinedText(tokens, " ");
        }

        /// <summary>
        /// The instance's text as written, signs included.
        /// </summary>
        internal string InstanceText { get; }

        internal bool IsAllowedForm()
        {
            var definitionWords = _definitionForm.Words;
            if (_tokensWithoutSigns.Count == 0 || _tokensWithoutSigns.Count != definitionWords.Count)
            {
                return false;
            }

            var instanceTextKey = TokenHelper.GetCombinedText(_tokensWithoutSigns, " ");
            if (string.Equals(instanceTextKey, _definitionForm.TextKey, StringComparison.OrdinalIgnoreCase))
            {
                return true;
            }

            if (_definitionForm.IsOtherDefinition(instanceTextKey))
            {
                return false;
            }

            for (int i = 0; i < definitionWords.Count - 1; i++)
            {
                if (!string.Equals(_tokensWithoutSigns[i].Text, definitionWords[i], StringComparison.OrdinalIgnoreCase))
                {
                    return false;
                }
            }

            return true;
        }
    }
}
