using System.Collections.Generic;
using Symenex.Common;
using Symenex.NaturalLanguageProcessor;

namespace Symenex.DocumentAnalysis.Core.Citations
{
    /// <summary>
    /// Container class for holding metadata associated with a portion of a citation.
    /// If a portion of a citation, such as "Name" is missing from the citation this class will not be created.
    /// </summary>
    public class CitationComponent
    {
        #region Public

        /// <summary>
        /// The list is copied, so later changes to the caller's list do not reach this component.
        /// </summary>
        public CitationComponent(List<ISequentialToken> tokens) => Tokens = new List<ISequentialToken>(tokens);

        public List<ISequentialToken> Tokens { get; set; }

        public string Text
        {
            get
            {
                // The cache is tested for empty rather than null, so an empty combined text is
                // rebuilt on every read.
                if (string.IsNullOrEmpty(_text))
                {
                    // Added a space, odd but if we are only using the Text to insert then we don't care.
                    _text = Tokens.GetCombinedText(" ");
                }

                return _text;
            }
        }

        public string ConformedText
        {
            get
            {
                if (string.IsNullOrEmpty(_conformedText))
                {
                    // Built from Text, so it also holds the space-separated join.
                    _conformedText = Text.NormalizeCurly();
                }

                return _conformedText;
            }
        }

        public List<string> ConformedWords
        {
            get
            {
                // Built once and cached. Later changes to Tokens are not reflected here.
                if (_conformedWords == null)
                {
                    _conformedWords = new List<string>();

                    foreach (var token in Tokens)
                    {
                        _conformedWords.Add(token.Text.NormalizeCurly());
                    }
                }

                return _conformedWords;
            }
        }

        #endregion

        #region Private

        private string _text;
        private string _conformedText;
        private List<string> _conformedWords;

        #endregion
    }
}
