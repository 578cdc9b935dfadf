namespace Symenex.NaturalLanguageProcessor
{
    ////////////////////////////////////////////////////////////////
    // Namespace: Symenex.NaturalLanguageProcessor
    //
    // Class: StringMetaTokenizer
    //
    /// <summary>
    /// The Symenex.NaturalLanguageProcessor namespace 
    /// contains classes for Natural Language Processing.
    /// </summary>
    /// <remarks>
    /// Shared namespace per framework
    /// Library: Symenex.NaturalLanguageProcessor
    /// </remarks>
    ////////////////////////////////////////////////////////////////

    using Common;

    /// <summary>
    /// Splits a string into sequential tokens. It keeps the current character index and a 1-based
    /// line number.
    /// </summary>
    public class StringMetaTokenizer : IMetaTokenize
    {
        private readonly string _source;
        private readonly int _sourceLength;
        private int _index;
        private int _lineNumber = 1;

        public StringMetaTokenizer(string source)
        {
            // A null source is treated as an empty string, so Peek returns '\0' right away.
            _source = source ?? string.Empty;
            _sourceLength = _source.Length;
        }

        /// <summary>
        /// Performs any set up needed prior to tokenizing.
        /// Using this interface, the tokenizer can permanently leave the source in proper state
        /// for the next call to TokenizeMeta(), or alternatively, can leave the source as it found it.
        /// Either way, property tokenizing can ensue for as long as the Peek method recognizes the characters being evaluated.
        /// </summary>
        /// <param name="collection">Where to add the token(if there is one) that is the result of setup.</param>
        public void Begin(ISequentialTokenCollection collection)
        {
        }
        
        
        /// <summary>
        /// Performs any necessary tear-down after tokenizing has completed.
        /// </summary>
        /// <param name="collection">Where to add the token(if there is one) that is the result of tear-down.</param>
        public void End(ISequentialTokenCollection collection)
        {
            Tokenizer.MarkWhiteSpaceBeforeAndAfter(collection);
        }
        
        /// <summary>
        /// Looks ahead at upcoming characters to satisfy a request, or decline to do so.
        /// </summary>
        /// <param name="relativeOffset">Indicates position of characters to peek.
        /// Zero indicates immediate successor of previously tokenized characters.
        /// A positive value indicates successor + 1, etc.
        /// A negative value indicates 1 character before successor, etc. 
        /// </param>
        /// <returns>character</returns>
        public char Peek(int relativeOffset = 0)
        {
            int twoPeek = _index + relativeOffset;

            // Outside the source in either direction, Peek returns '\0' rather than throwing.
            if (twoPeek < 0 || twoPeek >= _sourceLength)
            {
                return '\0';
            }

            return _source[twoPeek];
        }
        
        /// <summary>
        /// Makes a Token with the specified length.
        /// </summary>
        /// <param name="length">Zero indicates an implementation-defined default length.</param>
        /// <returns>Resultant Token</returns>
        /// <remarks>Clients can call this method only when Peek() recognizes the characters being evaluated.</remarks>
        public ISequentialToken Create(int length)
        {
            string text = StringHelper.SubstringSafe(_source, _index, length);
            SequentialToken token = new SequentialToken
            {
                TextIndex = _index,
                Id = _index + 1,
                Text = text,
                LineNumber = _lineNumber
            };
            // Advances the line counter by the line breaks counted in this token's text, so the
            // next token gets the right line number.
            _lineNumber += StringHelper.CountLines(text);

            // A length of 0 or less leaves the index where it is. A longer length is capped at the
            // end of the source.
            if (length > 0)
            {
                _index += length;
                if (_index > _source.Length)
                {
                    _index = _source.Length;
                }
            }
            return token;
        }

        public void Add(ISequentialTokenCollection collection, ISequentialToken token, bool isDiscardRecommended)
        {
            if (collection != null && token != null)
            {
                if (!isDiscardRecommended)
                {
                    collection.Add(token);
                }
                else if (token.HasCategory("WhiteSpace"))
                {
                    // whitespace are excluded but we need to add the appropriate flag to existing token
                    // whitespace before or after this token
                    ISequentialToken prevToken = collection.Last;
                    if (prevToken != null)
                    {
                        prevToken.HasWhiteSpaceAfter = true;
                        prevToken.HasTabAfter = token.HasCategory("Tab");
                    }
                    // else would be a leading whitespace
                }
            }
        }
    }
}
