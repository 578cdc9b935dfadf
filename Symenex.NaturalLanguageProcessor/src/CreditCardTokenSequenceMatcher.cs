/*
 * Recognises credit card numbers in a token stream, along with an expiry date that may follow
 * them. The constructor loads the card patterns once into a static dictionary that every instance
 * shares. It hands that dictionary to the NumericSequenceMatcher base class, which does the
 * pattern matching. The base class calls back into FinalApproval, which runs the Luhn check for
 * patterns marked for it, and into AdditionalExtensionsButThatShouldNotBeMerged, which looks for
 * an expiry through CheckForExtension. The matcher registers the CreditCard replacement category
 * and tags expiry tokens with CreditCardExtension. GetResults later gathers these tokens into
 * TokenResult entries and takes the issuer name from the card's categories through
 * GetCreditCardIssuerName.
 */
using System;
using System.Collections.Generic;
using Symenex.Common;

namespace Symenex.NaturalLanguageProcessor
{
    public class CreditCardTokenSequenceMatcher : NumericSequenceMatcher
    {
        #region "Variables"

        /// <summary>
        /// Pattern rows whose comment column equals this text, ignoring case, must also pass the
        /// Luhn checksum in FinalApproval. All other rows are accepted without it.
        /// </summary>
        private static readonly string _validateSequencesHavingComment = "Valid checksum";

        /// <summary>
        /// Shared by every instance and keyed by a pattern's starting key. The key is the literal
        /// text of an unambiguous first piece such as a punctuation mark, or the empty string for
        /// patterns that start with digits or letters.
        /// </summary>
        public static readonly Dictionary<string, List<NumericTokenSequence>> AllCreditCardSequences = new Dictionary<string, List<NumericTokenSequence>>();

        #endregion 

        #region "Routines"

        public CreditCardTokenSequenceMatcher()
        {
            // The lock makes the one-time load happen only once, even when several matchers are
            // built at the same time. Later constructions see a non-empty dictionary and reuse it.
            lock (AllCreditCardSequences)
            {
                if (AllCreditCardSequences.Count == 0)
                {
                    NumericTokenSequence.BuildNumericTokenSequencePatterns("Credit cards.tsv", AllCreditCardSequences);
                }
            }
            AllSequences = AllCreditCardSequences;
            // The indexer throws if the pattern file yields no pattern with an empty starting key.
            // The file must therefore hold at least one pattern that starts with digits or
            // letters.
            DefaultSequences = AllSequences[string.Empty];
            base.AddReplacementCategories(new[] { "CreditCard" });   
            // Merge in the base class tags the expiry tokens counted by
            // AdditionalExtensionsButThatShouldNotBeMerged with this category, and GetResults
            // looks for it.
            ExtensionCategory = "CreditCardExtension";
        }

        /// <summary>
        /// Returns how many tokens after endingToken belong to an expiry found by
        /// CheckForExtension, counting separators and labels too. This lets the base class claim
        /// those tokens without merging them into the card. For a card followed by ',', 'exp',
        /// '12', '/', '25', the walk steps over all five and returns 5. With no expiry it returns
        /// 0.
        /// </summary>
        protected override int AdditionalExtensionsButThatShouldNotBeMerged(ISequentialTokenCollection tokens, ISequentialToken startingToken, ISequentialToken endingToken, 
                                                                                            NumericTokenSequence sequence)
        {
            int addExtensionLength = 0;
            if (tokens != null && startingToken != null && endingToken != null && sequence != null) // If this methods grows too much think about making a context variable for all of these...
            {
                ISequentialToken nextEndToken = CheckForExtension(tokens, endingToken);
                if (nextEndToken != null && endingToken != nextEndToken)
                {
                    ISequentialToken check = endingToken;
                    // CheckForExtension only ever moves forward with tokens.Next from endingToken,
                    // so this walk reaches nextEndToken. The null check stops it at the end of the
                    // list.
                    while (check != null && check != nextEndToken)
                    {
                        check = tokens.Next(check);
                        addExtensionLength++;
                    }
                }
                
            }
            return addExtensionLength;                            
        }

        protected override bool FinalApproval(ISequentialTokenCollection tokens, ISequentialToken token, ISequentialToken endToken, NumericTokenSequence sequence)
        {
            // Only patterns marked with the checksum comment are tested. The card tokens from
            // token to endToken are joined with spaces, which IsValidLuhnChecksum skips.
            if( !string.Equals(sequence.Comment, _validateSequencesHavingComment, StringComparison.OrdinalIgnoreCase ) )
            {
                return true;
            }
            return IsValidLuhnChecksum( TokenHelper.GetCombinedText(new SequentialTokenCollectionIterator{First = token, Last = endToken}, " ", null, null));
        }

        /// <summary>
        /// Looks right after the card's last token for an expiry and returns the expiry's last
        /// token, or null. It allows an optional comma, then an optional label, then an optional
        /// 'date'. The label can be 'exp' with an optional '.', 'expires', 'expiration', 'exp.',
        /// 'valid' with an optional 'thru', 'through' or 'until', or one of those three words
        /// alone. Any label sets sameLine, which lets the expiry sit on a later line. Without a
        /// label the expiry must be on the card's line.
        /// </summary>
        private static ISequentialToken CheckForExtension(ISequentialTokenCollection tokens, ISequentialToken token)
        {
            if (tokens != null && token != null)
            {
                ISequentialToken next = tokens.Next(token);
                if (next != null)
                {
                    if (string.Equals(next.Text, ",", StringComparison.OrdinalIgnoreCase))
                    {
                        next = tokens.Next(next);
                    }
                    if (next != null)
                    {
                        bool sameLine = false;
                        if (string.Equals(next.Text, "exp", StringComparison.OrdinalIgnoreCase))
                        {
                            sameLine = true;
                            next = tokens.Next(next);
                            if (next != null && next.Text == ".") 
                            {
                                next = tokens.Next(next);
                            }
                        }
                        else if (string.Equals(next.Text, "expires", StringComparison.OrdinalIgnoreCase) || string.Equals(next.Text, "expiration", StringComparison.OrdinalIgnoreCase) || string.Equals(next.Text, "exp.", StringComparison.OrdinalIgnoreCase))
                        {
                            sameLine = true;
                            next = tokens.Next(next);
                        }
                        else if (string.Equals(next.Text, "valid", StringComparison.OrdinalIgnoreCase))
                        {
                            sameLine = true;
                            next = tokens.Next(next);
                            if (next != null && (string.Equals(next.Text, "thru", StringComparison.OrdinalIgnoreCase) || string.Equals(next.Text, "through", StringComparison.OrdinalIgnoreCase) || string.Equals(next.Text, "until", StringComparison.OrdinalIgnoreCase)))
                            {
                                next = tokens.Next(next);
                            }
                        }
                        else if (string.Equals(next.Text, "thru", StringComparison.OrdinalIgnoreCase) || string.Equals(next.Text, "through", StringComparison.OrdinalIgnoreCase) || string.Equals(next.Text, "until", StringComparison.OrdinalIgnoreCase))
                        {
                            sameLine = true;
                            next = tokens.Next(next);
                        }
                        if (next != null && string.Equals(next.Text, "date", StringComparison.OrdinalIgnoreCase))
                        {
                            sameLine = true;
                            next = tokens.Next(next);
                        }
                        // A date run starting with DateStart is scanned for a DateEnd token that
                        // satisfies the line rule. If the Date-tagged tokens run out first, null
                        // is returned and the numeric forms below are not tried.
                        if (next != null &&  (next).HasCategory("DateStart"))
                        {
                            while (next != null && (next).HasCategory("Date"))
                            {
                                if ((next).HasCategory("DateEnd"))
                                {
                                    if (sameLine || (next).LineNumber == (token).LineNumber)
                                    {
                                        return next;
                                    }
                                }
                                next = tokens.Next(next);
                            }
                            return null;
                        }
                        // A single HyphenatedNumber token counts as the whole expiry.
                        if (next != null && (next).HasCategory("HyphenatedNumber"))
                        {
                            if (sameLine || (next).LineNumber == (token).LineNumber)
                            {
                                return next;
                            }
                        }
                        // The last form is two whole numbers of at most four characters joined by
                        // '-', '/' or '\', such as '12', '/', '2025'. The line rule is checked on
                        // the second number.
                        if (next != null && (next).HasCategory("WholeNumber") && (next).Text.Length <= 4)
                        {
                            next = tokens.Next(next);
                            if (next != null && (next.Text == "-" || next.Text == "/" || next.Text == @"\")) 
                            {
                                next = tokens.Next(next);
                                if (next != null && (next).HasCategory("WholeNumber") && (next).Text.Length <= 4) 
                                {
                                    if (sameLine || (next).LineNumber == (token).LineNumber)
                                    {
                                        return next;
                                    }        
                                }
                            }
                        }
                    }
                }
            }
            return null; 
        }

        /// <summary>
        /// Performs a Luhn Checksum (mod 10) on the input string.
        /// If the result is zero, the number is deemed valid.
        /// 1) All non-digit characters are omitted.
        /// 2) Every second digit, starting from the right, is doubled.
        /// 3) If doubling a number results in a two-digit number, the two numbers are added together. E.g. 8 x 2 = 16, 1 + 6 = 7.
        /// 4) All remaining digits are added to the result of step 3) above.
        /// 5) Modulo 10 is performed.
        /// 6) If the result is 0 then the number is valid.
        /// 
        /// Although it doesn't guarantee that the card is fulfillable, the Luhn Checksum (AKA: mod 10 algorithm) essentially guarantees that the digits chosen are properly generated.
        /// https://www.paypal.com/cgi-bin/webscr?cmd=p/sell/mc/mc_virtualterminal-outside
        /// 4111111111111111
        /// 4111111111111111
        /// 1132 123 123123
        /// </summary>
        /// <param name="cardNumber">The card number to verify.</param>
        /// <returns>True if the card number passes the Luhn Checksum test.</returns>
        public static bool IsValidLuhnChecksum(string cardNumber)
        {
            if (!string.IsNullOrEmpty(cardNumber))
            {
                int sum = 0;
                bool alternate = false;

                for (int i = cardNumber.Length - 1; i >= 0; --i)
                {
                    char digitChar = cardNumber[i];

                    // Spaces and hyphens are skipped without changing which digits get doubled, so
                    // '5 9' checks the same as '59'.
                    if (digitChar == ' ' || digitChar == '-')
                    {
                        continue;
                    }

                    // Any other non-digit makes the whole string invalid; it is not ignored.
                    if (digitChar < '0' || digitChar > '9')
                    {
                        return false;
                    }

                    int digitCode = digitChar - '0';

                    // For '59': 9 is added as it is, then 5 doubles to 10 and becomes 1. The sum
                    // is 10, so the check passes. Subtracting 9 from a doubled value above 9
                    // equals adding its two digits, so 7 doubles to 14 and becomes 5.
                    if (alternate)
                    {
                        alternate = false;

                        digitCode *= 2;

                        if (digitCode > 9)
                        {
                            digitCode -= 9;
                        }
                    }
                    else
                    {
                        alternate = true;
                    }

                    sum += digitCode;
                }

                return (sum % 10 == 0);
            }

            // A null or empty string fails.
            return false;
        }

        /// <summary>
        /// Walks the list and builds one TokenResult for each token carrying the CreditCard
        /// category. Each result holds that token plus the run of CreditCardExtension tokens right
        /// after it, the issuer's short name as the value, its long name, and Error severity.
        /// </summary>
        public static List<TokenResult> GetResults(TokenLinkedList tokens)
        {
            List<TokenResult> tokenResults = new List<TokenResult>();
            if( tokens != null )
            {
                for( ISequentialToken sequentialToken = tokens.First; sequentialToken != null; sequentialToken = tokens.Next(sequentialToken) )
                {
                    if( sequentialToken.HasCategory( "CreditCard" ) )
                    {
                        List<IToken> result = new List<IToken>{sequentialToken};
                        string value = null;
                        string name = null;
                        // Stops at the first category that maps to an issuer. The out parameters
                        // are reset on every call, so if no category maps, value and name end up
                        // empty.
                        foreach( string category in sequentialToken.GetCategoriesAsHashSet() )
                        {
                            GetCreditCardIssuerName( category, out value, out name );
                            if( !string.IsNullOrEmpty( name ))
                            {
                                break;
                            } 
                        }
                        ISequentialToken nextToken = tokens.Next(sequentialToken); 
                        
                        while( nextToken != null && nextToken.HasCategory( "CreditCardExtension" ) )
                        {
                            // Moving the loop variable onto the last extension token makes the
                            // outer loop resume after the expiry, so the extension tokens are not
                            // visited again.
                            sequentialToken = nextToken;
                            result.Add(sequentialToken);
                            nextToken = tokens.Next(sequentialToken); 
                        }

                        var tokenResult = new TokenResult( result, "CreditCard", 
                                                        value, name, TokenResultSeverity.Error );   
                        tokenResults.Add( tokenResult );
                    }
                }
            }
            return tokenResults;
        }

        /// <summary>
        /// Maps a card category to the issuer's short and long names. Categories without a separate
        /// long name get the short name in both. Null, empty or unknown categories give empty
        /// strings for both.
        /// </summary>
        public static void GetCreditCardIssuerName(string category, out string abbreviatedName, out string name)
        {
            abbreviatedName = string.Empty;
            name = string.Empty;
            if( !string.IsNullOrEmpty( category ))
            {
                switch( category )
                {
                    case "CreditCardMasterCard":
                        abbreviatedName = "MasterCard";// http://en.wikipedia.org/wiki/Mastercard
                        break;
                    case "CreditCardVisa":
                        abbreviatedName = "Visa";// http://en.wikipedia.org/wiki/Visa_(card_payment)
                        break;
                    case "CreditCardAmex":
                        abbreviatedName = "Amex";// http://en.wikipedia.org/wiki/American_Express_Credit_Card
                        name = "American Express";
                        break;
                    case "CreditCardDinersClub":
                        abbreviatedName = "Diners Club";// http://en.wikipedia.org/wiki/Diners_Club_International
                        break;
                    case "CreditCardDiscover":
                        abbreviatedName = "Discover";// http://en.wikipedia.org/wiki/The_Discover_Card
                        break;
                    case "CreditCardEnRoute":
                        abbreviatedName = "EnRoute";// http://en.wikipedia.org/wiki/EnRoute
                        break;
                    case "CreditCardJCB":
                        abbreviatedName = "JCB";// http://en.wikipedia.org/wiki/JCB_Co_Ltd
                        name = "JCB International";
                        break;
                    case "CreditCardMaestro":
                        abbreviatedName = "Maestro";// http://en.wikipedia.org/wiki/Maestro_(debit_card)
                        break;
                    case "CreditCardUATP":// http://en.wikipedia.org/wiki/UATP
                        abbreviatedName = "UATP";  
                        name = "Universal Air Travel Plan";
                        break;
                }
            }
            if( string.IsNullOrEmpty( name ) )
            {
                name = abbreviatedName;
            }
        }

        #endregion
    }
}
