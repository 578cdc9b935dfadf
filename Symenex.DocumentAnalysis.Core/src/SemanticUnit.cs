/*
 * Groups a run of linked tokens into one unit and keeps two text views of it. LexView is the token
 * texts joined by single spaces, and BaseLexView is derived from LexView by LexicalSugar. The
 * head-and-tail constructor fills the list and subscribes to its changes, so both views are
 * rebuilt whenever Tokens is modified.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Symenex.NaturalLanguageProcessor;

namespace Symenex.DocumentAnalysis.Core
{
    public class SemanticUnit: ISemanticUnit
    {
        private readonly ObservableCollection<ISequentialToken> _tokens = new ObservableCollection<ISequentialToken>();
        /// <summary>
        /// Leaves LexView and BaseLexView null and adds no change handler, so tokens added later
        /// through Tokens do not update them.
        /// </summary>
        public SemanticUnit()
        {
        }

        public SemanticUnit(ISequentialToken head, ISequentialToken tail)
        {
            // Follows Next from head and includes tail. If tail is never reached, the walk takes
            // every token to the end of the chain; a null head gives an empty unit with LexView
            // "".
            for (var curToken = head; curToken != null; curToken = curToken.Next)
            {
                _tokens.Add(curToken);
                if (curToken == tail) break;
            }
            // Each text gets a leading space and the result is trimmed, e.g. "the", "Buyer" gives
            // "the Buyer". Cast<Token> throws if any item is not a Token.
            LexView = _tokens.Cast<Token>().Aggregate("", (text, token) => text + " " + token.Text).Trim();
            BaseLexView = LexicalSugar.ToTypedLexView(LexView, LexViewType.Base);
            _tokens.CollectionChanged += (sender, args) =>
            {
                LexView = _tokens.Cast<Token>().Aggregate("", (text, token) => text + " " + token.Text).Trim();
                BaseLexView = LexicalSugar.ToTypedLexView(LexView, LexViewType.Base);
            };
        }
        public string BaseLexView { get; private set; }
        public string LexView { get; private set; }
        public IList<ISequentialToken> Tokens { get { return _tokens; } }
        public ISequentialToken HeadToken { get { return _tokens.FirstOrDefault(); } }
        public ISequentialToken TailToken { get { return _tokens.LastOrDefault(); } }
        public double ExpressionLevel { get; set; }
        public string Message { get; set; }
        public override String ToString()
        {
            return LexView;
        }
        
    }
}
