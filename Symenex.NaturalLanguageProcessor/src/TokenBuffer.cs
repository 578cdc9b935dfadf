/*
 * Pool of reusable tokens. Add stores tokens, and ReuseOrCreateToken returns the most recently
 * added one after clearing it, or a new token when the pool is empty.
 */
using System.Collections.Generic;

namespace Symenex.NaturalLanguageProcessor
{
    public class TokenBuffer<T> where T : Token, new()
    {
        #region "Variables"

        private readonly Stack<T> _tokens = new Stack<T>();

        #endregion

        #region "Routines"

        public T ReuseOrCreateToken()
        {
            if( _tokens.Count > 0)
            {
                T token = _tokens.Pop();
                token.Clear();
                return token;
            }

            return new T();
        }

        public void Add( IEnumerable<T> tokens)
        {
            foreach( T token in tokens)
            {
                _tokens.Push(token);
            }
        }
        #endregion
    }
}
