/*
 * Holds one numeric pattern as an ordered list of NumericTokenComparer pieces, one piece per
 * token, and loads all patterns from a tab-separated dictionary file.
 * BuildNumericTokenSequencePatterns splits each pattern text into pieces and drops patterns whose
 * comparer signature was already seen. It files the rest in the caller's dictionary under their
 * StartingKey. IsMatch then checks the pieces against consecutive tokens, and Length gives the
 * number of tokens a match covers.
 */
using System;
using System.Collections.Generic;
using System.Text;
using Symenex.Common;

namespace Symenex.NaturalLanguageProcessor
{
    public class NumericTokenSequence
    {
        #region "Variables"

        public readonly string Comment;
        public readonly string Source;
        public readonly HashSet<string> AdditionalCategories;

        private readonly List<NumericTokenComparer> _comparers = new List<NumericTokenComparer>();

        #endregion

        #region "Initialization"

        public NumericTokenSequence( string source, ICollection<string> additionalCategories, string comment )
        {
            Source = source ?? string.Empty;
            if( additionalCategories != null && additionalCategories.Count > 0 )
            {
                AdditionalCategories = new HashSet<string>();
                AdditionalCategories.AddAllNotNullOrWhitespace(additionalCategories);
            }
            else
            {
                AdditionalCategories = null;
            }
            Comment = comment ?? string.Empty;
        }

        #endregion 

        #region "Routines"

        // 555-555–5555  hyphen - or ndash – or mdash — 
        public static string BuildNumericTokenSequencePatterns(string fileName, Dictionary<string, List<NumericTokenSequence>> allSequences)
        {
            string errorMessage = string.Empty;
            // Duplicates are removed by signature across the whole file. A later row whose pieces
            // have the same kinds and lengths as an earlier one is dropped, even if its digits,
            // comment or categories differ.
            Dictionary<string, NumericTokenSequence> allNumericTokenSequences = new Dictionary<string, NumericTokenSequence>(); // Key is the Signature, and the Value is the NumericTokenSequence
            StringBuilder textAsBuilder = new StringBuilder();

            StringReaderMicro reader = new StringReaderMicro(MicroDictionaries.ReadDictionaryFile(fileName));
            while (reader.IsNotAtEnd)
            {
                reader.SkipLine(); // Skip over the header

                // Columns are the pattern text, then an optional column starting with ':', then an
                // optional column starting with '@', then the comment. The ':' column holds a
                // prefix the first suitable piece must start with. The '@' column holds
                // comma-separated extra categories. The ':' column is only recognised before the
                // '@' column.
                string text = reader.ReadUntilOrEndOfLine('\t');
                text = StringHelper.TrimSafe(text);
                if (!string.IsNullOrWhiteSpace(text))
                {
                    string startsWith = string.Empty;
                    List<string> additionalCategories = null;

                    reader.SkipWhile ('\t');
                    string comment = reader.ReadUntilOrEndOfLine('\t');
                    comment = comment.Trim();
                    if( comment.StartsWith(":"))
                    {
                        startsWith = comment.SubstringSafe(1);
                        reader.SkipWhile ('\t');
                        comment = reader.ReadUntilOrEndOfLine('\t');
                        comment = comment.Trim(); 
                    }
                    if( comment.StartsWith("@"))
                    {
                        string additionalCategoriesAsText = comment.SubstringSafe(1);
                        if( !string.IsNullOrWhiteSpace( additionalCategoriesAsText ) )
                        {
                            additionalCategories = StringHelper.FromDelimited(additionalCategoriesAsText, ',', true, true);
                        }
                        reader.SkipWhile ('\t');
                        comment = reader.ReadUntilOrEndOfLine('\t');
                        comment = comment.Trim();    
                    }
                    NumericTokenSequence pattern = new NumericTokenSequence(text, additionalCategories, comment);
                    textAsBuilder.Clear();
                    char previousCharacter = '\0';
                    // Letters and digits gather into one piece, and each other character ends it.
                    // Spaces are dropped, and other characters become one-character pieces. '(555)
                    // 555-5555' gives '(', '555', ')', '555', '-', '5555', which is six comparers.
                    foreach( char currentCharacter in text)
                    {
                        if( char.IsLetterOrDigit(currentCharacter) )
                        {
                            textAsBuilder.Append(currentCharacter);
                        }
                        else
                        {
                            pattern.Add(textAsBuilder, ref startsWith );// Add what we had before we reached a 
                            if( currentCharacter != ' ')
                            {
                                textAsBuilder.Append(currentCharacter); // Add the current non-alpha character

                                // If we had a digit, then followered by a closed paren, and then the hyphen, then do not add that character!
                                if(previousCharacter != ')' || currentCharacter != '-')
                                {
                                    // For '(555)-5555' the '-' stays in the builder and joins the
                                    // next digits, giving '(', '555', ')', '-5555'. The last piece
                                    // has digits and a leading '-', so it needs a negative integer
                                    // token.
                                    pattern.Add(textAsBuilder, ref startsWith);
                                }
                            }
                        }
                        previousCharacter = currentCharacter;
                    }

                    pattern.Add(textAsBuilder, ref startsWith); // Add the remainder / tail of the string..

                    // Rows that produce no pieces are dropped.
                    if( pattern.IsValid)
                    {
                        var signature = pattern.GetComparerSignature();
                        NumericTokenSequence existing;
                        if( !allNumericTokenSequences.TryGetValue( signature, out existing) )
                        {
                            allNumericTokenSequences[signature] = pattern;
                            var startingKey = pattern.StartingKey;
                            List<NumericTokenSequence> existingList;
                            if(!allSequences.TryGetValue( startingKey, out existingList) || existingList == null)
                            {
                                existingList = new List<NumericTokenSequence>();
                                allSequences[startingKey] = existingList;
                            }

                            existingList.Add(pattern);
                        }
                    }
                }
            }
            return errorMessage;
        }

        public int Length
        {
            get
            {
                return _comparers.Count;
            }
        }

        /// <summary>
        /// Turns the gathered text into a comparer and empties the builder. The prefix goes to the
        /// first piece that starts with it and is then cleared through ref, so it applies only once
        /// per pattern. An empty builder adds nothing.
        /// </summary>
        public NumericTokenComparer Add(StringBuilder builder, ref string startsWith)
        {
            if( builder != null && builder.Length > 0 )
            {
                string sw = null;
                string text = builder.ToString();
                if(!string.IsNullOrEmpty(startsWith) && !string.IsNullOrEmpty(text) && text.StartsWith(startsWith) )
                {
                    sw = startsWith;
                    startsWith = null;
                }
                NumericTokenComparer comparer = Add( text, sw);
                builder.Clear();
                return comparer;
            }

            return null;
        }

        public NumericTokenComparer Add(string source, string startsWith )
        {
            if( !string.IsNullOrEmpty(source))
            {
                NumericTokenComparer comparer = new NumericTokenComparer(source, startsWith);
                _comparers.Add(comparer);
                return comparer;
            }

            return null;
        }

        public bool IsValid
        {
            get
            {
                return _comparers.Count > 0;
            }
        }

        /// <summary>
        /// Gives the first comparer's fixed text when that text starts with a non-alphanumeric
        /// character, and the empty string otherwise. Patterns under the empty key form the default
        /// list tried for any whole-number start.
        /// </summary>
        public string StartingKey
        {
            get
            {
                if( _comparers.Count > 0 )
                {
                    var text = _comparers[0].Text;
                    if( _comparers[0].IsUnambiguous() )
                    {
                        return text ?? string.Empty;
                    }
                }
                return string.Empty;
            }
        }

        /// <summary>
        /// Joins the comparer keys with '|'. Two patterns clash only if every piece has the same
        /// kind, length and fixed text in the same order.
        /// </summary>
        public string GetComparerSignature()
        {
            string signature = string.Empty;
            foreach( NumericTokenComparer comparer in _comparers )
            {
                if( comparer != null )
                {
                    if( !string.IsNullOrEmpty( signature) )
                    {
                        signature += "|";
                    }
                    signature += comparer.GetComparerSequenceKey();
                }
            }
            return signature;
        }
        
        /// <summary>
        /// Matches each comparer against the next token in turn, and running out of tokens fails
        /// the match. endToken ends on the last token checked and only has meaning when true is
        /// returned.
        /// </summary>
        public bool IsMatch(ISequentialTokenCollection tokens, ISequentialToken startingToken, bool canOverrideClaimed, out ISequentialToken endToken)
        {
            endToken = null;

            if( tokens != null && IsValid )
            {
                ISequentialToken currentToken = startingToken;
                foreach( NumericTokenComparer comparer in _comparers )
                {
                    if( currentToken == null || comparer == null || !comparer.IsMatch(currentToken) )
                    {
                        return false;
                    }
                    // A claimed token blocks the match unless overriding is allowed. The exception
                    // is a four-character token that passes the HasCategories test for Year,
                    // DateStart and DateEnd.
                    if( (currentToken).IsClaimed && ! canOverrideClaimed )
                    {
                        if( (currentToken).Text.Length != 4 || !(currentToken).HasCategories("Year", "DateStart", "DateEnd") )
                        {
                            return false;
                        }

                    }
                    endToken = currentToken;
                    currentToken = tokens.Next(currentToken);
                }

                return true;
            }

            return false;
        }

        #endregion
    }
}
