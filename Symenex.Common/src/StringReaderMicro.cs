/*
 * Scans a string forward with a single cursor, _index, that the Skip, Read and Peek members move
 * or inspect; reads past the end return EndOfStringCharacter or an empty string instead of
 * throwing. Skip members advance without returning text, while most Read members record a start
 * with StartReadIndexHere, call the matching Skip member and return the span passed over.
 * MarkIndex offers a separate caller-controlled start for Substring. Static helpers build on
 * ReadTabDelimited and the token readers to load tab-separated files into dictionaries or
 * collections, and to split text into tokens with line breaks marked by Environment.NewLine.
 */
using System;
using System.Collections.Generic;
using System.Globalization;

namespace Symenex.Common
{
    public class StringReaderMicro
    {
        /// <summary>
        /// Returned by Read, Peek and the Peek helpers when the position is outside the string; the
        /// default '\0' is neither a letter, a digit nor white space, so IsLetter, IsDigit and
        /// IsWhiteSpace are false at the end.
        /// </summary>
        public char EndOfStringCharacter = '\0';

        private readonly string _source;
        private readonly int _length;
        private int _index;
        /// <summary>
        /// Filled only by the Culture setter; the constructor stores its culture in the field
        /// directly, so these stay '\0' until Culture is assigned.
        /// </summary>
        public char NumberDecimalSeparator;
        public char NumberGroupSeparator;
        private CultureInfo _culture;
        public int MarkIndex;
        /// <summary>
        /// Start of the span returned by SubstringFromStartRead; each Read* helper overwrites it,
        /// so it holds only the latest start.
        /// </summary>
        private int _startReadIndex;

        public int Length
        {
            get { return _length; }
        }

        public int Index
        {
            get { return _index; }
            // Negative values become 0; values past the end are kept, and the bound checks then
            // treat the reader as at its end.
            set { _index = value <= 0 ? 0 : value; }
        }

        public CultureInfo Culture
        {
            get { return _culture; }
            set
            {
                // Null falls back to the invariant culture. Convert.ToChar(string) throws a
                // FormatException unless the separator string is exactly one character, so a
                // culture with a longer separator throws here.
                _culture = value ?? CultureInfo.InvariantCulture;
                NumberDecimalSeparator = Convert.ToChar(_culture.NumberFormat.NumberDecimalSeparator);
                NumberGroupSeparator = Convert.ToChar(_culture.NumberFormat.NumberGroupSeparator);
            }
        }

        public StringReaderMicro(string source, CultureInfo culture = null)
        {
            // A null source becomes empty, so the reader has length 0 and is at its end at once.
            _source = source ?? string.Empty;
            _length = _source.Length;
            _culture = culture;
        }

        public bool IsNotAtEnd
        {
            get { return _index < _length; }
        }

        public bool AtEnd
        {
            get { return _index >= _length; }
        }

        public void Skip()
        {
            if (_index < _length)
                _index++;
        }

        /// <summary>
        /// At the end it returns EndOfStringCharacter and the cursor does not move.
        /// </summary>
        public char Read()
        {
            return _index >= _length ? EndOfStringCharacter : _source[_index++];
        }

        public char Peek
        {
            get { return _index >= _length ? EndOfStringCharacter : _source[_index]; }
        }

        /// <summary>
        /// Offsets may be negative; positions before 0 or at or after the end give
        /// EndOfStringCharacter.
        /// </summary>
        public char PeekRelative(int relativeAmount)
        {
            return PeekAbsolute(_index + relativeAmount);
        }

        public char PeekAbsolute(int index)
        {
            return index < 0 || index >= _length ? EndOfStringCharacter : _source[index];
        }

        /// <summary>
        /// Looks one past the cursor, not at it: for "a b" with the cursor on 'a' it returns true.
        /// </summary>
        public bool IsNextWhiteSpace()
        {
            var index = _index + 1;

            return index >= 0 && index < _length && char.IsWhiteSpace(_source[index]);
        }

        public bool SkipIf(char character)
        {
            if (_index < _length && _source[_index] == character)
            {
                _index++;

                return true;
            }

            return false;
        }

        public bool SkipIf(string text, StringComparison comparer = StringComparison.Ordinal)
        {
            // The length check makes Read return exactly text.Length characters; on a mismatch the
            // cursor goes back, so only a match consumes input.
            if (!string.IsNullOrEmpty(text) && (_index + text.Length) <= _length)
            {
                var startIndex = _index;
                var sourceText = Read(text.Length);
                if (string.Compare(text, sourceText, comparer) == 0)
                    return true;

                _index = startIndex;
            }

            return false;
        }

        public bool SkipUntil(string source)
        {
            if (!string.IsNullOrEmpty(source))
            {
                // Each pass jumps to the next occurrence of the first character, tries the whole
                // text there and restores the cursor. On a match it returns with the cursor on the
                // match's first character, otherwise it steps one past and retries. For "abab c"
                // and "ab c", the try at 0 fails on the third character, the cursor moves to 1,
                // jumps to 2 and matches. With no match the cursor ends at the end.
                while (IsNotAtEnd)
                {
                    SkipUntil(source[0]);

                    var startIndex = _index;
                    var skipUntil = true;

                    foreach (var character in source)
                        if (character != Read())
                        {
                            skipUntil = false;
                            break;
                        }

                    _index = startIndex;

                    if (skipUntil)
                        return true;

                    Read();
                }
            }

            return false;
        }

        /// <summary>
        /// Advances one character and returns the one now under the cursor, or EndOfStringCharacter
        /// when that step reaches the end.
        /// </summary>
        public char SkipAndPeek()
        {
            if (_index < _length)
            {
                _index++;

                if (_index < _length)
                    return _source[_index];
            }

            return EndOfStringCharacter;
        }

        public void SkipUntilWhiteSpace()
        {
            while (_index < _length && !char.IsWhiteSpace(_source[_index]))
                _index++;
        }

        public void SkipWhiteSpace()
        {
            while (_index < _length && char.IsWhiteSpace(_source[_index]))
                _index++;
        }

        /// <summary>
        /// Consumes one line ending, either \r\n, a lone \r or a lone \n, and nothing otherwise;
        /// for "\n\n" only the first is consumed, so blank lines still count as lines.
        /// </summary>
        public void SkipIfEndOfLine()
        {
            if (_index < _length)
            {
                if (_index < _length && _source[_index] == '\r')
                {
                    _index++;
                    if (_index < _length && _source[_index] == '\n')
                    {
                        _index++;
                        return;
                    }
                }
                else if (_source[_index] == '\n')
                {
                    _index++;
                    return;
                }
            }
        }

        /// <summary>
        /// Leaves the cursor at the start of the next line, or at the end.
        /// </summary>
        public void SkipLine()
        {
            SkipUntil('\r', '\n');
            SkipIfEndOfLine();
        }

        /// <summary>
        /// The SkipUntil overloads stop on the sought character without consuming it; if none is
        /// found the cursor ends at the end.
        /// </summary>
        public void SkipUntil(char character)
        {
            while (_index < _length && _source[_index] != character)
                _index++;
        }

        public void SkipUntil(char character, char orThisCharacter)
        {
            while (_index < _length && _source[_index] != character && _source[_index] != orThisCharacter)
                _index++;
        }

        public void SkipUntil(char character, char orThisCharacter, char orEvenThisCharacter)
        {
            while (_index < _length
                   && _source[_index] != character
                   && _source[_index] != orThisCharacter
                   && _source[_index] != orEvenThisCharacter)
                _index++;
        }

        public void SkipUntil(HashSet<char> characters)
        {
            while (_index < _length && !characters.Contains(_source[_index]))
                _index++;
        }

        public void SkipWhile(char character)
        {
            while (_index < _length && _source[_index] == character)
                _index++;
        }

        public void SkipWhile(HashSet<char> characters)
        {
            while (_index < _length && characters.Contains(_source[_index]))
                _index++;
        }

        public void SkipWhileDigit()
        {
            while (_index < _length && char.IsDigit(_source[_index]))
                _index++;
        }

        public void SkipUntilAndThenSkipThatOneCharacterAsWell(char character)
        {
            SkipUntil(character);
            SkipIf(character);
        }

        public void SkipUntilDigit()
        {
            while (_index < _length && !char.IsDigit(_source[_index]))
                _index++;
        }

        public void SkipUntilDigit(char orThis)
        {
            while (_index < _length && !char.IsDigit(_source[_index]) && _source[_index] != orThis)
                _index++;
        }

        /// <summary>
        /// Same loop as SkipWhileDigit: stops on the first non-digit.
        /// </summary>
        public void SkipUntilNonDigit()
        {
            while (_index < _length && char.IsDigit(_source[_index]))
                _index++;
        }

        public void SkipWhileLetter()
        {
            while (_index < _length && char.IsLetter(_source[_index]))
                _index++;
        }

        public void SkipUntilLetter()
        {
            while (_index < _length && !char.IsLetter(_source[_index]))
                _index++;
        }

        public delegate bool IsCharacter(char character);

        /// <summary>
        /// Advances while at least one supplied test accepts the character; null tests are ignored,
        /// and with all three null the cursor does not move.
        /// </summary>
        public void SkipWhile(IsCharacter isCharacter, IsCharacter orIsCharacter = null, HashSet<char> orIsCharacterInSet = null)
        {
            while (IsNotAtEnd)
            {
                var character = Peek;

                if ((isCharacter == null || !isCharacter(character))
                    && (orIsCharacter == null || !orIsCharacter(character))
                    && (orIsCharacterInSet == null || !orIsCharacterInSet.Contains(character)))
                    break;

                _index++;
            }
        }

        public string Substring()
        {
            // Text from MarkIndex up to the cursor, so MarkIndexHere is called before the
            // skipping.
            return Substring(MarkIndex);
        }

        public void MarkIndexHere()
        {
            MarkIndex = Index;
        }

        public string Substring(int startIndex)
        {
            return StringHelper.SubstringSafe(_source, startIndex, _index - startIndex);
        }

        private void StartReadIndexHere()
        {
            _startReadIndex = Index;
        }

        private string SubstringFromStartRead()
        {
            return StringHelper.SubstringSafe(_source, _startReadIndex, _index - _startReadIndex);
        }

        /// <summary>
        /// Clamps the request to what is left: with 3 characters left, Read(5) returns those 3 and
        /// leaves the cursor at the end.
        /// </summary>
        public string Read(int length)
        {
            var remaining = _length - _index;

            if (remaining > 0)
            {
                if (length > remaining)
                    length = remaining;

                var text = StringHelper.SubstringSafe(_source, _index, length);
                _index += length;
    
                return text;
            }

            return string.Empty;
        }

        public string ReadUntilDigit()
        {
            StartReadIndexHere();
            SkipUntilDigit();

            return SubstringFromStartRead();
        }

        public string ReadUntilNonDigit()
        {
            StartReadIndexHere();
            SkipUntilNonDigit();

            return SubstringFromStartRead();
        }

        public string ReadUntil(char character, char orThisCharacter)
        {
            StartReadIndexHere();
            SkipUntil(character, orThisCharacter);

            return SubstringFromStartRead();
        }

        public string ReadUntil(char character)
        {
            StartReadIndexHere();
            SkipUntil(character);

            return SubstringFromStartRead();
        }

        public string ReadUntilOrEndOfLine(char character)
        {
            StartReadIndexHere();
            SkipUntil(character, '\r', '\n');

            return SubstringFromStartRead();
        }

        public string ReadUntil(HashSet<char> characters)
        {
            StartReadIndexHere();
            SkipUntil(characters);

            return SubstringFromStartRead();
        }

        public string ReadUntilWhiteSpace()
        {
            StartReadIndexHere();
            SkipUntilWhiteSpace();

            return SubstringFromStartRead();
        }

        public string ReadUntilLetter()
        {
            StartReadIndexHere();
            SkipUntilLetter();

            return SubstringFromStartRead();
        }

        public string ReadWhile(HashSet<char> characters)
        {
            StartReadIndexHere();
            SkipWhile(characters);

            return SubstringFromStartRead();
        }

        public string ReadWhileLetter()
        {
            StartReadIndexHere();
            SkipWhileLetter();

            return SubstringFromStartRead();
        }

        public string ReadWhileDigit()
        {
            StartReadIndexHere();
            SkipWhileDigit();

            return SubstringFromStartRead();
        }

        public string ReadWhiteSpace()
        {
            StartReadIndexHere();
            SkipWhiteSpace();

            return SubstringFromStartRead();
        }

        public string ReadThroughEnd()
        {
            var text = StringHelper.SubstringSafe(_source, _index, _length - _index);
            _index = _length;

            return text;
        }


        /// <summary>
        /// Only the character is consumed; when a line break stops the read, the cursor stays on
        /// it.
        /// </summary>
        public string ReadUntilThenSkipOrStopAtEndOfLine(char character)
        {
            var text = ReadUntilOrEndOfLine(character);
            SkipIf(character);

            return text;
        }

        public string ReadUntilThenSkip(char character)
        {
            var text = ReadUntil(character);
            SkipIf(character);

            return text;
        }

        /// <summary>
        /// Reads one tab-separated field. Characters from space upward are passed over; \r, \n or
        /// the end stop the scan without being consumed. Any other control character is consumed: a
        /// tab ends the field and is left out through end = 1, while others stay in the field and
        /// scanning goes on. For "ab\tcd\r\n" from 0 the first call returns "ab" with the cursor at
        /// 3, and the second returns "cd" with the cursor on \r, so callers skip the line ending
        /// themselves.
        /// </summary>
        public string ReadTabDelimited()
        {
            var i = _index;
            var start = i;
            var end = 0;

            while ( i < _length )
            {
                while (i < _length && _source[i] >= ' ')
                    i++;

                if (i >= _length)
                    break;

                var character = _source[i];
                if (character == '\r' || character == '\n')
                    break;

                i++;

                if (character == '\t')
                {
                    end = 1;
                    break;
                }
            }

            _index = i;

            var text = StringHelper.InternString(StringHelper.SubstringSafe(_source, start, (i - start) - end));

            return text;
        }

        public string ReadLine()
        {
            // An empty line gives an empty string, and the cursor still moves past its ending.
            var text = ReadUntil('\r', '\n');
            SkipIfEndOfLine();

            return text;
        }

        public static string ReadFirstNonWhiteSpaceLine(string source)
        {
            return string.IsNullOrEmpty(source) ? string.Empty : new StringReaderMicro(source).ReadFirstNonWhiteSpaceLine();
        }

        /// <summary>
        /// Skips lines that are empty or hold only white space; the cursor ends just after the
        /// returned line, or at the end when it returns an empty string.
        /// </summary>
        public string ReadFirstNonWhiteSpaceLine()
        {
            while (IsNotAtEnd)
            {
                var line = ReadLine();

                if (!string.IsNullOrWhiteSpace(line))
                    return line;
            }

            return string.Empty;
        }

        public bool IsLetter
        {
            get { return char.IsLetter(Peek); }
        }

        public bool IsDigit
        {
            get { return char.IsDigit(Peek); }
        }

        public bool IsWhiteSpace
        {
            get { return char.IsWhiteSpace(Peek); }
        }

        /// <summary>
        /// A line is a comment when it begins with //, after leading white space is removed unless
        /// trimmed says that was already done.
        /// </summary>
        private static bool IsCommentLine(string text, bool trimmed)
        {
            if (!trimmed)
                text = StringHelper.TrimStartSafe(text);

            return text.StartsWith("//");
        }

        public static bool IsNotComment(bool ignoreComments, string line, bool trimmed)
        {
            return !ignoreComments || !IsCommentLine(line, trimmed);
        }

        /// <summary>
        /// Skips the first skipThisManyLinesAtBeginning lines as headers, then reads each line as a
        /// key field followed by value fields up to the line break. Each kept line adds one list of
        /// its values to its key's entry, so a repeated key collects one inner list per line.
        /// Nothing is added when the read text is null or empty.
        /// </summary>
        public static void ReadTabDelimitedFile(Dictionary<string, List<List<string>>> dictionary, 
            string pathAndFileName,
            bool ignoreComments = true,
            int skipThisManyLinesAtBeginning = 1,
            bool skipEmptyKey = true,
            bool skipEmptyValue = true,
            bool trim = true)
        {
            if (dictionary != null)
            {
                var source = PathAndFileHelper.ReadAllText(pathAndFileName);

                if (!string.IsNullOrEmpty(source))
                {
                    var reader = new StringReaderMicro(source);

                    // Each header counts up to its line ending; a count larger than the file
                    // leaves the reader at its end and nothing is added.
                    while (reader.IsNotAtEnd && skipThisManyLinesAtBeginning > 0)
                    {
                        skipThisManyLinesAtBeginning--;
                        reader.SkipLine();
                    }

                    while (reader.IsNotAtEnd)
                    {
                        var key = reader.ReadTabDelimited();
                        if (trim)
                            key = StringHelper.TrimSafe(key);

                        // With trim on the key is already trimmed, so IsCommentLine is told not to
                        // trim again.
                        if (IsNotComment(ignoreComments, key, trim))
                        {
                            if (!skipEmptyKey || !string.IsNullOrEmpty(key))
                            {
                                List<List<string>> values;

                                // The entry is created as soon as the key is accepted, so a key
                                // whose lines hold no kept values still maps to an empty outer
                                // list. Lookup uses the key as read and storage the interned copy;
                                // both compare equal.
                                if (!dictionary.TryGetValue(key, out values) || values == null)
                                {
                                    values = new List<List<string>>();

                                    dictionary[StringHelper.InternString(key)] = values;
                                }

                                var list = new List<string>();

                                // ReadTabDelimited stops on \r or \n without consuming them, so
                                // Peek shows when the line's fields are used up.
                                while (reader.IsNotAtEnd && reader.Peek != '\r' && reader.Peek != '\n')
                                {
                                    var value = reader.ReadTabDelimited();
                                    if (trim)
                                        value = StringHelper.TrimSafe(value);

                                    if (!skipEmptyValue || !string.IsNullOrEmpty(value))
                                        list.Add(StringHelper.InternString(value));
                                }

                                if (list.Count > 0)
                                    values.Add(list);
                            }
                        }

                        // Runs for every line, including comment lines and lines with a skipped
                        // key, so the rest of the line is dropped and the cursor reaches the next
                        // line.
                        reader.SkipLine();
                    }
                }
            }
        }

        /// <summary>
        /// Keeps only the second field of each line; a later line with the same key overwrites the
        /// earlier value, and fields after the second are dropped by SkipLine. With skipEmptyValue
        /// false, its default, empty values are stored too.
        /// </summary>
        public static void ReadTabDelimitedFile(Dictionary<string, string> dictionary,
            string pathAndFileName,
            bool ignoreComments = true,
            int skipThisManyLinesAtBeginning = 1,
            bool skipEmptyKey = true,
            bool skipEmptyValue = false,
            bool trim = true)
        {
            if (dictionary != null)
            {
                var source = PathAndFileHelper.ReadAllText(pathAndFileName);

                if (!string.IsNullOrEmpty(source))
                {
                    var reader = new StringReaderMicro(source);

                    while (reader.IsNotAtEnd && skipThisManyLinesAtBeginning > 0)
                    {
                        skipThisManyLinesAtBeginning--;
                        reader.SkipLine();
                    }

                    while (reader.IsNotAtEnd)
                    {
                        var key = reader.ReadTabDelimited();
                        if (trim)
                            key = StringHelper.TrimSafe(key);

                        if (IsNotComment(ignoreComments, key, trim))
                        {
                            if (!skipEmptyKey || !string.IsNullOrEmpty(key))
                            {
                                var value = reader.ReadTabDelimited();
                                if (trim)
                                    value = StringHelper.TrimSafe(value);

                                if (!skipEmptyValue || !string.IsNullOrEmpty(value))
                                    dictionary[StringHelper.InternString(key)] = StringHelper.InternString(value);
                            }
                        }

                        reader.SkipLine();
                    }
                }
            }
        }

        public static void ReadTabDelimitedFile(Dictionary<string, long> dictionary,
            string pathAndFileName,
            bool ignoreComments = true,
            int skipThisManyLinesAtBeginning = 1,
            bool skipEmptyKey = true,
            bool skipEmptyValue = false,
            bool trim = true)
        {
            if (dictionary != null)
            {
                var source = PathAndFileHelper.ReadAllText(pathAndFileName);

                if (!string.IsNullOrEmpty(source))
                {
                    var reader = new StringReaderMicro(source);

                    while (reader.IsNotAtEnd && skipThisManyLinesAtBeginning > 0)
                    {
                        skipThisManyLinesAtBeginning--;
                        reader.SkipLine();
                    }

                    while (reader.IsNotAtEnd)
                    {
                        var key = reader.ReadTabDelimited();
                        if (trim)
                            key = StringHelper.TrimSafe(key);

                        if (IsNotComment(ignoreComments, key, trim))
                        {
                            if (!skipEmptyKey || !string.IsNullOrEmpty(key))
                            {
                                var value = reader.ReadTabDelimited();
                                if (trim)
                                    value = StringHelper.TrimSafe(value);

                                // With skipEmptyValue false, the default, the value is stored even
                                // when it does not parse, as the 0 TryParse leaves in result, so
                                // "count\tabc" maps count to 0. With skipEmptyValue true only
                                // values that parse are stored.
                                long result;
                                if (!skipEmptyValue || !string.IsNullOrEmpty(value))
                                    if (long.TryParse(value, out result) || !skipEmptyValue)
                                        dictionary[StringHelper.InternString(key)] = result;
                            }
                        }

                        reader.SkipLine();
                    }
                }
            }
        }

        /// <summary>
        /// Adds the kept values of every line with a key into one set; an existing set is extended,
        /// and a new one is made with comparer, which therefore applies only to sets created here.
        /// </summary>
        public static void ReadTabDelimitedFile(Dictionary<string, HashSet<string>> dictionary, StringComparer comparer,
            string pathAndFileName,
            bool ignoreComments = true,
            int skipThisManyLinesAtBeginning = 1,
            bool skipEmptyKey = true,
            bool skipEmptyValue = true,
            bool trim = true)
        {
            if (dictionary != null)
            {
                var source = PathAndFileHelper.ReadAllText(pathAndFileName);

                if (!string.IsNullOrEmpty(source))
                {
                    var reader = new StringReaderMicro(source);

                    while (reader.IsNotAtEnd && skipThisManyLinesAtBeginning > 0)
                    {
                        skipThisManyLinesAtBeginning--;

                        reader.SkipLine();
                    }

                    while (reader.IsNotAtEnd)
                    {
                        var key = reader.ReadTabDelimited();
                        if (trim)
                            key = StringHelper.TrimSafe(key);

                        if (IsNotComment(ignoreComments, key, trim))
                        {
                            if (!skipEmptyKey || !string.IsNullOrEmpty(key))
                            {
                                HashSet<string> values;

                                if (!dictionary.TryGetValue(key, out values) || values == null)
                                    values = new HashSet<string>(comparer);

                                while (reader.IsNotAtEnd && reader.Peek != '\r' && reader.Peek != '\n')
                                {
                                    var value = reader.ReadTabDelimited();
                                    if (trim)
                                        value = StringHelper.TrimSafe(value);

                                    if (!skipEmptyValue || !string.IsNullOrEmpty(value))
                                        values.Add(StringHelper.InternString(value));
                                }

                                // A set left empty is stored only when skipEmptyValue is false.
                                if (values.Count > 0 || !skipEmptyValue)
                                    dictionary[StringHelper.InternString(key)] = values;
                            }
                        }

                        reader.SkipLine();
                    }
                }
            }
        }


        /// <summary>
        /// Appends the values of all lines with a key to one flat list in file order; a new list
        /// that receives no values is not stored.
        /// </summary>
        public static void ReadTabDelimitedFile(Dictionary<string, List<string>> dictionary,
            string pathAndFileName,
            bool ignoreComments = true,
            int skipThisManyLinesAtBeginning = 1,
            bool skipEmptyKey = true,
            bool skipEmptyValue = true,
            bool trim = true)
        {
            if (dictionary != null)
            {
                var source = PathAndFileHelper.ReadAllText(pathAndFileName);

                if (!string.IsNullOrEmpty(source))
                {
                    var reader = new StringReaderMicro(source);

                    while (reader.IsNotAtEnd && skipThisManyLinesAtBeginning > 0)
                    {
                        skipThisManyLinesAtBeginning--;

                        reader.SkipLine();
                    }

                    while (reader.IsNotAtEnd)
                    {
                        var key = reader.ReadTabDelimited();
                        if (trim)
                            key = StringHelper.TrimSafe(key);

                        if (IsNotComment(ignoreComments, key, trim))
                        {
                            if (!skipEmptyKey || !string.IsNullOrEmpty(key))
                            {
                                List<string> values;

                                if (!dictionary.TryGetValue(key, out values) || values == null)
                                    values = new List<string>();

                                while (reader.IsNotAtEnd && reader.Peek != '\r' && reader.Peek != '\n')
                                {
                                    var value = reader.ReadTabDelimited();
                                    if (trim)
                                        value = StringHelper.TrimSafe(value);

                                    if (!skipEmptyValue || !string.IsNullOrEmpty(value))
                                        values.Add(StringHelper.InternString(value));
                                }

                                if (values.Count > 0)
                                    dictionary[StringHelper.InternString(key)] = values;
                            }
                        }

                        reader.SkipLine();
                    }
                }
            }
        }

        /// <summary>
        /// With addFirstFromEachLineOnly only the first field of each line is added; otherwise
        /// every field is, each tested for comments and emptiness on its own.
        /// </summary>
        public static void ReadTabDelimitedFile(ICollection<string> collection,
            string pathAndFileName,
            bool ignoreComments = true,
            bool addFirstFromEachLineOnly = true,
            int skipThisManyLinesAtBeginning = 1,
            bool skipEmptyStrings = true,
            bool trim = true)
        {
            if (collection != null)
            {
                var source = PathAndFileHelper.ReadAllText(pathAndFileName);

                if (!string.IsNullOrEmpty(source))
                {
                    var reader = new StringReaderMicro(source);

                    while (reader.IsNotAtEnd && skipThisManyLinesAtBeginning > 0)
                    {
                        skipThisManyLinesAtBeginning--;

                        reader.SkipLine();
                    }

                    while (reader.IsNotAtEnd)
                    {
                        var key = reader.ReadTabDelimited();
                        if (trim)
                            key = StringHelper.TrimSafe(key);

                        if (IsNotComment(ignoreComments, key, trim))
                        {
                            if (!skipEmptyStrings || !string.IsNullOrEmpty(key))
                                collection.Add(StringHelper.InternString(key));
                        }

                        // When every field is wanted, the line is skipped only once the cursor
                        // sits on a line break; after a tab it stays put so the next pass reads
                        // the next field.
                        if (addFirstFromEachLineOnly || reader.Peek == '\r' || reader.Peek == '\n')
                        {
                            reader.SkipLine();
                        }
                    }
                }
            }
        }

        /// <summary>
        /// This file version defaults allowLettersAfterDigits to false, while ReadTokenString
        /// defaults the matching flag to true.
        /// </summary>
        public static void ReadTokenFile(ICollection<string> collection,
            string pathAndFileName,
            int skipThisManyLinesAtBeginning = 1,
            bool skipWhiteSpace = true,
            bool separateLinesWhenSkippingWhiteSpace = true,
            bool allowLettersAfterDigits = false,
            bool allowApostrophe = false)
        {
            if (collection != null)
            {
                var source = PathAndFileHelper.ReadAllText(pathAndFileName);

                ReadTokenString(collection, source, skipThisManyLinesAtBeginning, skipWhiteSpace, separateLinesWhenSkippingWhiteSpace, allowLettersAfterDigits, allowApostrophe);
            }
        }

        /// <summary>
        /// Splits text into tokens: a run of letters, a run of digits optionally followed by a run
        /// of letters, any other single non-white-space character, or a run of white space. With
        /// skipWhiteSpace, white-space runs are dropped, and one holding a line break puts a single
        /// Environment.NewLine before the next token, so several blank lines give one marker and
        /// trailing breaks give none. For "Hi, 42nd\r\n\r\nx" with no header lines and the defaults
        /// the tokens are "Hi", ",", "42nd", NewLine, "x".
        /// </summary>
        public static void ReadTokenString(ICollection<string> collection,
            string source,
            int skipThisManyLinesAtBeginning = 1,
            bool skipWhiteSpace = true,
            bool separateLinesWhenSkippingWhiteSpace = true,
            bool allowLettersImmediatelyAfterDigits = true,
            bool allowApostrophe = false)
        {
            if (collection != null && !string.IsNullOrEmpty(source))
            {
                var reader = new StringReaderMicro(source);

                while (reader.IsNotAtEnd && skipThisManyLinesAtBeginning > 0)
                {
                    skipThisManyLinesAtBeginning--;

                    reader.SkipLine();
                }
                
                // Set when a dropped white-space run held a line break; cleared once its marker is
                // added.
                var skippedWhiteSpaceWhichHadLineBreak = false;

                while (reader.IsNotAtEnd)
                {
                    string key;

                    if (reader.IsLetter)
                    {
                        reader.StartReadIndexHere();
                        reader.SkipWhileLetter();

                        if (allowApostrophe)
                        {
                            // One apostrophe, straight or curly, may join two letter runs; with no
                            // letters after it the apostrophe stays on the token, so "dogs'" is
                            // one token.
                            if (reader.Peek == '\'' || reader.Peek == '’')
                            {
                                reader.Skip();
                                reader.SkipWhileLetter();
                            }
                        }

                        key = reader.SubstringFromStartRead();
                    }
                    else if (reader.IsDigit)
                    {
                        key = reader.ReadWhileDigit();

                        if (allowLettersImmediatelyAfterDigits && reader.IsLetter)
                            key += reader.ReadWhileLetter();
                    }
                    else if (!reader.IsWhiteSpace)
                    {
                        key = reader.Read().ToString();
                    }
                    else
                    {
                        key = reader.ReadWhiteSpace();

                        // Without skipWhiteSpace the run, line breaks included, is added as an
                        // ordinary token and no marker is set.
                        if (skipWhiteSpace)
                        {
                            // A single space or tab cannot hold a line break, so the Contains
                            // checks are skipped for them.
                            if (separateLinesWhenSkippingWhiteSpace && key != " " && key != "\t")
                            {
                                if (StringHelper.Contains(key, '\r') || StringHelper.Contains(key, '\n'))
                                    skippedWhiteSpaceWhichHadLineBreak = true;
                            }

                            key = null;
                        }
                    }

                    if (!string.IsNullOrEmpty(key))
                    {
                        if (skippedWhiteSpaceWhichHadLineBreak)
                        {
                            skippedWhiteSpaceWhichHadLineBreak = false;
                            collection.Add(Environment.NewLine);
                        }

                        collection.Add(key);
                    }
                }
            }
        }



        public static void ReadTabDelimitedTokenFileSplitOnWhitespaceAndPunctuation(ICollection<string> collection,
            string pathAndFileName,
            int skipThisManyLinesAtBeginning = 1,
            bool allowApostrophe = true)
        {
            if (collection != null)
            {
                var source = PathAndFileHelper.ReadAllText(pathAndFileName);

                // Passes allowTabs as true, so a white-space run that is exactly one tab is kept
                // as a token.
                ReadTokenStringSplitOnWhitespaceAndPunctuation(collection, source, skipThisManyLinesAtBeginning, allowApostrophe, true);
            }
        }

        public static void ReadTokenFileSplitOnWhitespaceAndPunctuation(ICollection<string> collection,
            string pathAndFileName,
            int skipThisManyLinesAtBeginning = 1,
            bool allowApostrophe = true)
        {
            if (collection != null)
            {
                var source = PathAndFileHelper.ReadAllText(pathAndFileName);

                ReadTokenStringSplitOnWhitespaceAndPunctuation(collection, source, skipThisManyLinesAtBeginning, allowApostrophe);
            }
        }

        /// <summary>
        /// Tokens here are runs that mix letters and digits, single other non-white-space
        /// characters, and white-space runs other than those dropped below.
        /// </summary>
        public static void ReadTokenStringSplitOnWhitespaceAndPunctuation(ICollection<string> collection,
            string source,
            int skipThisManyLinesAtBeginning = 1,
            bool allowApostrophe = true,
            bool allowTabs = false)
        {
            if (collection != null && !string.IsNullOrEmpty(source))
            {
                var reader = new StringReaderMicro(source);

                while (reader.IsNotAtEnd && skipThisManyLinesAtBeginning > 0)
                {
                    skipThisManyLinesAtBeginning--;

                    reader.SkipLine();
                }

                var skippedWhiteSpaceWhichHadLineBreak = false;

                while (reader.IsNotAtEnd)
                {
                    string key;

                    if (reader.IsLetter || reader.IsDigit)
                    {
                        reader.StartReadIndexHere();

                        // Letter and digit runs alternate into one token until something else
                        // appears; a straight apostrophe after letters takes the letters that
                        // follow and then ends the token. For "ab12cd'ef12" this gives "ab12cd'ef"
                        // and then "12".
                        while (reader.IsLetter || reader.IsDigit)
                        {
                            if (reader.IsLetter)
                            {
                                reader.SkipWhileLetter();

                                if (allowApostrophe)
                                {
                                    if (reader.Peek == '\'')
                                    {
                                        reader.Skip();
                                        reader.SkipWhileLetter();
                                        break;
                                    }
                                }
                            }

                            reader.SkipWhileDigit();
                        }

                        key = reader.SubstringFromStartRead();
                    }
                    else if (!reader.IsWhiteSpace)
                    {
                        key = reader.Read().ToString();
                    }
                    else
                    {
                        key = reader.ReadWhiteSpace();

                        // A run of exactly one space is dropped, as is exactly one tab without
                        // allowTabs. Any run with a line break is dropped and sets the marker,
                        // which is checked before the tab case. Other runs, such as two spaces,
                        // are added as tokens.
                        if (key == " ")
                        {
                            key = null;
                        }
                        else if (StringHelper.Contains(key, '\r') || StringHelper.Contains(key, '\n'))
                        {
                            skippedWhiteSpaceWhichHadLineBreak = true;
                            key = null;
                        }
                        else if (key == "\t")
                        {
                            if (!allowTabs)
                                key = null;
                        }
                    }

                    if (!string.IsNullOrEmpty(key))
                    {
                        if (skippedWhiteSpaceWhichHadLineBreak)
                        {
                            skippedWhiteSpaceWhichHadLineBreak = false;
                            collection.Add(Environment.NewLine);
                        }

                        collection.Add(key);
                    }
                }
            }
        }
    }
}
