/*
 * Wraps an ordered list of tokens with a cached space-joined text, a position-by-position equality
 * check and an optional parallel list of source indexes. Tokens and TokenIndexes are created
 * lazily, so Count and Text also work on an empty instance.
 */
using System;
using System.Linq;
using System.Diagnostics;
using System.Collections.Generic;
using Symenex.NaturalLanguageProcessor;

namespace Symenex.DocumentAnalysis.Core.Locations.AddressValidation
{
    [DebuggerDisplay("{Text}")]
    public class TokenSequence<TToken> where TToken : class, ISequentialToken
    {
        private List<TToken> _tokens = null;
        private List<int> _tokenIndexes = null;
        private string _text = null;

        public int Count
        {
            get
            {
                return Tokens.Count;
            }
        }
        public List<TToken> Tokens
        {
            get
            {
                return _tokens ?? (_tokens = new List<TToken>());
            }
            private set
            {
                _tokens = value;
                _text = null;
            }
        }
        public List<int> TokenIndexes
        {
            get
            {
                return _tokenIndexes ?? (_tokenIndexes = new List<int>());
            }
        }
        public string Text
        {
            get
            {
                // The text is cached. Replacing the list or adding tokens through Add resets it.
                return _text ?? (_text = TokenHelper.GetCombinedText(Tokens, " "));
            }
        }

        public TokenSequence()
        {
        }

        /// <summary>
        /// The list is kept by reference, and a null list is rejected rather than replaced by an
        /// empty one.
        /// </summary>
        public TokenSequence(List<TToken> tokens)
        {
            if (tokens == null)
            {
                throw new ArgumentNullException("tokens");
            }
            Tokens = tokens;
        }

        /// <summary>
        /// Equal only when both hold the same count and each pair at the same position is Equal.
        /// TokenIndexes play no part, and a null argument gives false.
        /// </summary>
        public bool HasSameSequence(TokenSequence<TToken> tokenSequencesToCompare)
        {
            bool toReturn = false;

            if (tokenSequencesToCompare != null && tokenSequencesToCompare.Count == Count)
            {
                toReturn = true;

                for (int i = 0; i < Count; i++)
                {
                    if (!Tokens[i].Equals(tokenSequencesToCompare.Tokens[i]))
                    {
                        toReturn = false;
                        break;
                    }
                }
            }
            return toReturn;
        }
        /// <summary>
        /// Null tokens are ignored and reported with false, leaving the cached text intact.
        /// </summary>
        public bool Add(TToken token)
        {
            if (token != null)
            {
                Tokens.Add(token);
                _text = null;
                return true;
            }
            return false;
        }
        /// <summary>
        /// The index is recorded only when the token was added, so TokenIndexes stays in step with
        /// Tokens as long as this overload is used; the plain Add appends no index.
        /// </summary>
        public bool Add(TToken token, int tokenIndex)
        {
            bool toReturn = Add(token);
            if (toReturn)
            {
                TokenIndexes.Add(tokenIndex);
            }
            return toReturn;
        }
        /// <summary>
        /// tokenIndex is a position in Tokens, not a value from TokenIndexes; a position out of
        /// range gives null.
        /// </summary>
        public TToken GetTokenAtIndex(int tokenIndex)
        {
            TToken toReturn = default(TToken);

            if (tokenIndex >= 0 && tokenIndex < Tokens.Count)
            {
                toReturn = Tokens[tokenIndex];
            }
            return toReturn;
        }

    }
}
