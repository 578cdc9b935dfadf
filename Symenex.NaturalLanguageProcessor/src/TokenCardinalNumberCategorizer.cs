/*
 * Reads an English written number, such as "three hundred twenty-five dollars and ten cents", from
 * a linked list of tokens, turns it into a decimal value and records problems it finds as
 * TokenResult entries. CouldBeTheEndOfAWrittenNumber and ReverseToStart walk backward to find
 * where a number ends and where it starts. TrySimpleConversion then walks forward from a start
 * token, first calling FindDecimalsSignal to find where a cents part begins. Values build up in
 * three layers of instance fields: a span of digit and scale words, a partial total of spans, and
 * the grand total; Accumulate and ClearSpanTotal fold these layers together. TrySimpleConversion
 * resets all these fields at the start of every call.
 */
using Symenex.Common;
using System;
using System.Collections.Generic;

namespace Symenex.NaturalLanguageProcessor
{
    // Natural Written Number Reader
    public class TokenCardinalNumberCategorizer
    {
        /// <summary>
        /// _spanTotal sums the digit words of the current span, with "hundred" folded in, before
        /// the span's scale is applied. _spanMultiplier is the product of the span's scale words
        /// and of 0.01 for each decimal word. _spanLargestMultiplier is the biggest scale word
        /// accepted in the span, used to catch a repeat such as "thousand thousand". The zero
        /// initializers are never used as they stand, because TrySimpleConversion calls
        /// ClearSpanTotal, which sets the multiplier to 1, before reading any token.
        /// </summary>
        private decimal _spanTotal = (decimal)0;
        private decimal _spanMultiplier = (decimal)0;
        private decimal _spanLargestMultiplier = (decimal)0;

        /// <summary>
        /// Tokens remembered for the current span, so that a second ones word, a second tens word,
        /// a word after zero or a repeated scale word can be reported against the earlier token.
        /// </summary>
        private ISequentialToken _zeroToken = null;
        private ISequentialToken _onesDigitToken = null;
        private ISequentialToken _tensDigitToken = null;
        private ISequentialToken _spanLargestMultiplierToken = null;

        /// <summary>
        /// _total holds completed groups. _partialTotal holds spans already multiplied by their
        /// scale but not yet added to _total. _partialMultiplier is the scale of the last span
        /// folded in, and Accumulate compares it with the scale of the next span.
        /// </summary>
        private decimal _total = (decimal)0;
        private decimal _partialTotal = (decimal)0;
        private decimal _partialMultiplier = (decimal)0;

        /// <summary>
        /// Every issue check sets _anyIssues except the plural/possessive and misspelling checks,
        /// so those two issues alone never fail a call made with failIfAnyIssues. _issues is the
        /// list passed to TrySimpleConversion.
        /// </summary>
        private bool _anyIssues = false;
        private List<TokenResult> _issues = null;

        /// <summary>
        /// Group label put on every TokenResult this class creates.
        /// </summary>
        public string Group = "EditingMistakesWrittenNumber";
        /// <summary>
        /// Each decimal word scales the span by 0.01, Ignore words are passed over, connectors may
        /// sit between number words, and Zero words stand for the value zero. All four sets compare
        /// case-insensitively.
        /// </summary>
        public HashSet<string> Decimals = new HashSet<string>(StringComparer.OrdinalIgnoreCase) { "cent", "cents", "pence", "penny", "hundredth", "hundredths" };
        public HashSet<string> Ignore = new HashSet<string>(StringComparer.OrdinalIgnoreCase) { "dollar", "dollars", "pound", "pounds" };
        public HashSet<string> Connector = new HashSet<string>(StringComparer.OrdinalIgnoreCase) { "-", "and" };
        public HashSet<string> Zero = new HashSet<string>(StringComparer.OrdinalIgnoreCase) { "zero", "no" };
        /// <summary>
        /// Holds the shared dictionary instance itself, so any change made through this field is
        /// seen wherever MicroDictionaries.Shared.CardinalNumbers is used. TrySimpleConversion
        /// treats a negative value in it as a misspelling whose correct value is the absolute
        /// value.
        /// </summary>
        public Dictionary<string, long> CardinalNumbers = MicroDictionaries.Shared.CardinalNumbers;
        public HashSet<string> Disallowed = new HashSet<string>(StringComparer.OrdinalIgnoreCase);

        public TokenCardinalNumberCategorizer()
        {
            // This class cannot read ordinal words, fraction words or "point". Meeting one of them
            // during a walk makes the backward searches return null and makes TrySimpleConversion
            // return false.
            Disallowed.AddAllNotNullOrEmpty(MicroDictionaries.Shared.OrdinalNumbers.Keys);
            Disallowed.AddAllNotNullOrEmpty(MicroDictionaries.Shared.CardinalFractions.Keys);
            Disallowed.Add("point");
        }

        /// <summary>
        /// Walks backward from token to find the token where a written number ends, passing over up
        /// to canIgnoreHowManyWordsAtTheEnd trailing tokens. At each token it calls ReverseToStart
        /// with stopOnFirstValid set; if a cardinal word can be reached through filler words, it
        /// returns the current token, so the end includes trailing Ignore, Connector, Decimals or
        /// Zero words. Example: in "five dollars", starting from "dollars", ReverseToStart passes
        /// "dollars" and finds "five", so "dollars" is returned. In "five apples", "apples" uses
        /// one skip and "five" is returned.
        /// </summary>
        public ISequentialToken CouldBeTheEndOfAWrittenNumber(TokenLinkedList tokens, ISequentialToken token, int canIgnoreHowManyWordsAtTheEnd = 3)
        {
            if (tokens == null)
            {
                return null;
            }

            for (; token != null; token = tokens.PreviousRestrictive(token))
            {
                if (Disallowed.Contains(token.Text) == true)
                {
                    return null;
                }
                else if (ReverseToStart(tokens, token, true) != null)
                {
                    return token;
                }
                else if (canIgnoreHowManyWordsAtTheEnd > 0)
                {
                    canIgnoreHowManyWordsAtTheEnd--;

                    // A skipped token must be "%" or carry the Word category, so punctuation
                    // before any number word ends the search with null. Once no skips remain, the
                    // next token that fails also ends it.
                    if ((token.Text != "%") && (token.HasCategory("Word") == false))
                    {
                        return null;
                    }
                }
                else
                {
                    return null;
                }
            }

            return null;
        }

        /// <summary>
        /// With stopOnFirstValid false, walks backward over cardinal words (also in plural or
        /// possessive form) and over Decimals, Ignore, Connector and Zero words. It returns the
        /// earliest cardinal token reached, which is where the number starts; filler words before
        /// that token are not included. Example: from "dollars" in "paid five hundred dollars",
        /// "hundred" and then "five" become validToken, and "paid" stops the walk, so "five" is
        /// returned. With stopOnFirstValid true, it returns the first cardinal found. It returns
        /// null if no cardinal is reached, or if a disallowed word is met before the walk stops.
        /// </summary>
        public ISequentialToken ReverseToStart(TokenLinkedList tokens, ISequentialToken token, bool stopOnFirstValid = false)
        {
            ISequentialToken validToken = null;
            if (tokens == null)
            {
                return null;
            }

            for (; token != null; token = tokens.PreviousRestrictive(token))
            {
                if (Disallowed.Contains(token.Text) == true)
                {
                    return null;
                }
                else if (CardinalNumbers.ContainsKey(token.Text) == true)
                {
                    validToken = token;
                }
                else
                {
                    string tokenText = NaturalWordHelper.RemovePluralAndPossessive(token.Text);
                    if (CardinalNumbers.ContainsKey(tokenText) == true)
                    {
                        validToken = token;
                    }
                    else if ((Decimals.Contains(token.Text) == false) &&
                        (Ignore.Contains(token.Text) == false) &&
                        (Connector.Contains(token.Text) == false) &&
                        (Zero.Contains(token.Text) == false))
                    {
                        break;
                    }
                }

                if ((stopOnFirstValid == true) && (validToken != null))
                {
                    break;
                }
            }
            return validToken;
        }

        /// <summary>
        /// Looks forward for the cents part of an amount. It returns the last non-hyphen Connector
        /// or Ignore word seen before the first Decimals word, so that TrySimpleConversion can
        /// close the whole-number part there. Example: in "five dollars and twenty cents" it
        /// returns "and". In "twenty-five cents" no such word comes before "cents", so it returns
        /// null and the whole number is read as cents. It also returns null when a word that is not
        /// a number, zero, filler or decimal word comes before any Decimals word.
        /// </summary>
        private ISequentialToken FindDecimalsSignal(TokenLinkedList tokens, ISequentialToken token)
        {
            ISequentialToken priorToDecimalToken = null;

            if (tokens == null)
            {
                return null;
            }

            for (; token != null; token = tokens.NextRestrictive(token))
            {
                if (Decimals.Contains(token.Text) == true)
                {
                    return priorToDecimalToken;
                }
                else if ((Ignore.Contains(token.Text) == true) || (Connector.Contains(token.Text) == true))
                {
                    // Hyphens are skipped so that "twenty-five cents" is not split between twenty
                    // and five.
                    if (token.Text.IsHyphen() == false)
                    {
                        priorToDecimalToken = token;
                    }
                }
                else if (CardinalNumbers.ContainsKey(token.Text) == false)
                {
                    string tokenText = NaturalWordHelper.RemovePluralAndPossessive(token.Text);
                    if (CardinalNumbers.ContainsKey(tokenText) == false)
                    {
                        if (Zero.Contains(token.Text) == false)
                        {
                            break;
                        }
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Starts a new span. The multiplier resets to 1, not 0, because Accumulate and the scale
        /// branch multiply by it.
        /// </summary>
        private void ClearSpanTotal()
        {
            _spanTotal = 0;
            _spanMultiplier = 1;
            _spanLargestMultiplier = 0;

            _zeroToken = null;
            _onesDigitToken = null;
            _tensDigitToken = null;
            _spanLargestMultiplierToken = null;
        }

        /// <summary>
        /// Folds the current span into the partial total. If the span's scale is larger than the
        /// scale of the spans already folded in, the earlier partial is scaled up together with it;
        /// otherwise the span is added after its own scaling. Example, "two thousand three": at
        /// "three" a partial fold gives (0 + 2) × 1000 = 2000, with _partialMultiplier 1000; the
        /// final fold has scale 1, giving 2000 + 3 × 1 = 2003. With isPartialTotal false, the
        /// partial moves into _total and its multiplier resets to 1, which closes a group such as
        /// the dollars before the cents.
        /// </summary>
        private void Accumulate(bool isPartialTotal = false)
        {
            if (_partialMultiplier < _spanMultiplier)
            {
                _partialTotal = (_partialTotal + _spanTotal) * _spanMultiplier;
            }
            else
            {
                _partialTotal += _spanTotal * _spanMultiplier;
            }

            _partialMultiplier = _spanMultiplier;

            if (isPartialTotal == false)
            {
                _total += _partialTotal;
                _partialTotal = 0;
                _partialMultiplier = 1;
            }

            ClearSpanTotal();
        }

        /// <summary>
        /// Looks up the exact token text, without removing plural or possessive endings. It returns
        /// invalidValue for a null token or unknown text, and returns a stored negative value
        /// unchanged.
        /// </summary>
        public long GetCardinalTokenValue(ISequentialToken token, long invalidValue)
        {
            long returnValue;
            if (token == null)
            {
                return invalidValue;
            }
            return (CardinalNumbers.TryGetValue(token.Text, out returnValue) == true) ? returnValue : invalidValue;
        }
        //
        //	Processes tokens until it reaches stopAtToken or an invalid text.
        //  If tokens don't reach stopAtToken, returns false unless failIfUnableToReachStopAtToken==false
        //  The total is returned in the out parameter
        //
        public bool TrySimpleConversion(TokenLinkedList tokens,
            ISequentialToken startingToken,
            out decimal total,
            out ISequentialToken endingToken,
            ISequentialToken stopAtToken = null,
            List<TokenResult> issues = null,
            bool failIfUnableToReachStopAtToken = false,
            bool failIfAnyIssues = false,
            bool alertOnDuplicateConnectorsOfSameWord = false
            )
        {
            // Returns true, with the value in total, only when at least one cardinal word was
            // read, when stopAtToken was reached if failIfUnableToReachStopAtToken is set, and
            // when no flagged issue occurred if failIfAnyIssues is set; otherwise total stays 0.
            // endingToken ends up as the last number or Zero word read, or as the first decimal
            // word if that came later.
            _anyIssues = false;
            _issues = issues;

            total = 0;
            _total = 0;
            _partialTotal = 0;
            _partialMultiplier = 1;
            ClearSpanTotal();
            endingToken = null;
            ISequentialToken token = startingToken;

            bool gotCardinal = false;

            if ((tokens != null) && (startingToken != null))
            {
                ClearSpanTotal();

                ISequentialToken lastConnectorToken = null;
                ISequentialToken firstDecimalToken = null;
                // Found before the loop, so that the loop can close the whole-number part with
                // Accumulate when it reaches this token, before the token itself is examined.
                ISequentialToken tokenBeforeDecimal = FindDecimalsSignal(tokens, token);


                for (; token != null; token = tokens.NextRestrictive(token))
                {
                    if (token == tokenBeforeDecimal)
                    {
                        Accumulate();
                    }

                    if (Disallowed.Contains(token.Text) == true)
                    {
                        // Returns at once, without the final Accumulate, so total stays 0.
                        return false;
                    }
                    // Currency words are passed over and leave lastConnectorToken unchanged.
                    if (Ignore.Contains(token.Text) == true)
                    {
                    }
                    else if (Connector.Contains(token.Text) == true)
                    {
                        // Two connectors with no number, zero or decimal word between them are
                        // flagged when they differ, such as "- and". A repeat of the same word,
                        // such as "and and", is flagged only when
                        // alertOnDuplicateConnectorsOfSameWord is set.
                        if (lastConnectorToken != null)
                        {
                            if ((alertOnDuplicateConnectorsOfSameWord == true) ||
                                (lastConnectorToken.Text.Equals(token.Text, StringComparison.OrdinalIgnoreCase) == false))
                            {
                                _anyIssues = true;
                                DidNotExpectThis(issues, token, lastConnectorToken);
                            }
                        }
                        lastConnectorToken = token;
                    }
                    else if (Decimals.Contains(token.Text) == true)
                    {
                        // Each decimal word scales the span by 0.01, so "twenty cents" gives 20 ×
                        // 0.01 = 0.2.
                        _spanMultiplier *= (decimal).01;
                        if (firstDecimalToken != null)
                        {
                            AddMultipleDecimalIssue(token, firstDecimalToken);
                        }
                        else
                        {
                            firstDecimalToken = token;

                            endingToken = token;
                            // A decimal word with no digit or zero word before it in the span,
                            // such as a bare "cents", is flagged.
                            if ((_spanTotal == (decimal)0) && (_zeroToken == null))
                            {
                                AddMissingDigitsIssue(token);
                            }
                        }
                        lastConnectorToken = null;
                        // Clearing _zeroToken here means that in "no cents" the final
                        // abrupt-ending check does not report "no".
                        _zeroToken = null;
                    }
                    else
                    {
                        if (Zero.Contains(token.Text) == true)
                        {
                            lastConnectorToken = null;

                            if (_zeroToken != null)
                            {
                                _anyIssues = true;
                                DidNotExpectThis(issues, token, _zeroToken);
                            }
                            _zeroToken = token;
                        }

                        long tokenValue;
                        // A Zero word that is not in CardinalNumbers still goes on with tokenValue
                        // 0, the default TryGetValue leaves, but it does not set gotCardinal. Any
                        // other unknown word ends the number.
                        if (CardinalNumbers.TryGetValue(token.Text, out tokenValue) == false)
                        {
                            string tokenText = NaturalWordHelper.RemovePluralAndPossessive(token.Text);
                            if (CardinalNumbers.TryGetValue(tokenText, out tokenValue) == true)
                            {
                                lastConnectorToken = null;
                                gotCardinal = true;
                                // A plural or possessive form counts with the singular's value,
                                // but it is flagged with the singular as its replacement.
                                AddPluralOrPossessiveIssue(token, tokenText);
                            }
                            else if (_zeroToken != token)
                            {
                                break;
                            }
                        }
                        else
                        {
                            lastConnectorToken = null;
                            gotCardinal = true;
                        }

                        // A number word after the decimal word is flagged, but it is still counted
                        // in the value.
                        if (firstDecimalToken != null)
                        {
                            AddDigitsAfterDecimalIssues(token, firstDecimalToken);
                        }

                        endingToken = token;

                        // A negative dictionary value marks a known misspelling. Its absolute
                        // value is used, and the issue suggests the text ToCardinal gives for that
                        // value.
                        if (tokenValue < 0)
                        {
                            tokenValue *= -1;
                            AddMisspellingIssue(token, tokenValue);
                        }

                        // Scale words. One that is not larger than the biggest scale already in
                        // the span, as in "thousand thousand", is flagged and not recorded. A
                        // scale word with no digit or zero before it is flagged as missing digits.
                        if (tokenValue >= 100)
                        {
                            if (tokenValue <= _spanLargestMultiplier)
                            {
                                _anyIssues = true;
                                DidNotExpectThis(issues, token, _spanLargestMultiplierToken);
                            }
                            else if ((_spanTotal == (decimal)0) && (_zeroToken == null))
                            {
                                AddMissingDigitsIssue(token);
                            }
                            else
                            {
                                _spanLargestMultiplier = tokenValue;
                                _spanLargestMultiplierToken = token;

                            }

                            // "hundred", while _spanMultiplier is still 1, multiplies the digits
                            // directly: "three hundred twenty" gives 3 × 100 = 300 and then 320.
                            // It also clears the digit trackers so that "twenty" and "five" may
                            // follow. Any other scale word, or "hundred" after a larger scale
                            // word, multiplies _spanMultiplier instead, so "two hundred thousand"
                            // keeps _spanTotal 200 with multiplier 1000.
                            if ((tokenValue == 100) && (_spanMultiplier == 1))
                            {
                                _spanTotal *= tokenValue;

                                _zeroToken = null;
                                _onesDigitToken = null;
                                _tensDigitToken = null;
                            }
                            else
                            {
                                _spanMultiplier *= tokenValue;
                            }
                        }
                        else
                        {
                            // A digit word after a scale word starts a new span, so the finished
                            // span is folded in as a partial total. ClearSpanTotal inside
                            // Accumulate clears _zeroToken, so _zeroToken is set again when the
                            // current token is itself the zero word.
                            if (_spanMultiplier > 1)
                            {
                                if (token != _zeroToken)
                                {
                                    Accumulate(true);
                                }
                                else
                                {
                                    Accumulate(true);
                                    _zeroToken = token;
                                }
                            }
                            else if ((token != _zeroToken) &&
                                    (_zeroToken != null))
                            {
                                // A digit word that follows a zero word in the same span, as in
                                // "zero five", is flagged, and the zero is cleared.
                                _anyIssues = true;
                                DidNotExpectThis(issues, token, _zeroToken);
                                _zeroToken = null;
                            }

                            _spanTotal += tokenValue;
                            // Each span may hold one ones word (1 to 9) and one tens word (10, or
                            // 20 and up), and a teen (11 to 19) takes both slots. So "twenty five"
                            // is accepted, but "five six", "twenty thirty", "twenty twelve" and
                            // "twelve three" are flagged. A zero value takes no slot.
                            if (tokenValue != 0)
                            {
                                if (tokenValue < 10)
                                {
                                    if (_onesDigitToken != null)
                                    {
                                        _anyIssues = true;
                                        DidNotExpectThis(issues, token, _onesDigitToken);
                                    }
                                    _onesDigitToken = token;
                                }
                                else if ((tokenValue == 10) || (tokenValue >= 20))
                                {
                                    if (_tensDigitToken != null)
                                    {
                                        _anyIssues = true;
                                        DidNotExpectThis(issues, token, _tensDigitToken);
                                    }
                                    _tensDigitToken = token;
                                }
                                else if (tokenValue < 20)
                                {
                                    if (_onesDigitToken != null)
                                    {
                                        _anyIssues = true;
                                        DidNotExpectThis(issues, token, _onesDigitToken);
                                    }
                                    else if (_tensDigitToken != null)
                                    {
                                        _anyIssues = true;
                                        DidNotExpectThis(issues, token, _tensDigitToken);
                                    }

                                    _onesDigitToken = token;
                                    _tensDigitToken = token;
                                }
                            }
                        }
                    }

                    // The stop token is processed before the loop ends, so it counts toward the
                    // value.
                    if (token == stopAtToken)
                    {
                        break;
                    }
                }

                // The final fold moves the last span and any partial total into _total.
                Accumulate();

                // A trailing connector, as in "twenty and", is reported, apart from the hyphen
                // case handled inside AddEndsWithConnectorIssue.
                if (lastConnectorToken != null)
                {
                    AddEndsWithConnectorIssue(tokens, startingToken, lastConnectorToken);
                }

                // A Zero word that is not a CardinalNumbers key and is still the span's pending
                // zero at the end is reported as an abrupt ending.
                if ((_zeroToken != null) &&
                    (CardinalNumbers.ContainsKey(_zeroToken.Text) == false))
                {
                    AddEndsAbruptlyIssue(_zeroToken);
                }
            }

            // If the loop broke on an unknown word, token is that word. So with
            // failIfUnableToReachStopAtToken set, a null stopAtToken is met only by running off
            // the list. Input with no cardinal word, including null tokens or a null start, gives
            // false.
            if (((failIfUnableToReachStopAtToken == true) && (token != stopAtToken)) ||
                (((failIfAnyIssues == true) && (_anyIssues == true)) || (gotCardinal == false)))
            {
                return false;
            }

            total = _total;

            return true;
        }

        /// <summary>
        /// Sets _anyIssues even when no list was given; the entry itself is recorded only when an
        /// issue list exists. The helpers below follow the same pattern.
        /// </summary>
        private void AddMultipleDecimalIssue(ISequentialToken token, ISequentialToken decimalsToken)
        {
            _anyIssues = true;

            if ((_issues != null) && (token != null) && (decimalsToken != null))
            {
                string unexpectedLabel = string.Format("\"{0}\" is extraneous", token.Text);
                string explanation = string.Format("\"{0}\" and \"{1}\" should not both appear in the same written number.", 
                    token.Text,
                    decimalsToken.Text);
                TokenResult added = new TokenResult(
                    new List<IToken>() { token },
                    Group, 
                    unexpectedLabel,
                    explanation, 
                    TokenResultSeverity.Error);
                _issues.Add(added);
            }
        }

        /// <summary>
        /// Flags a scale word or decimal word that has no digit words before it in its span.
        /// </summary>
        private void AddMissingDigitsIssue(ISequentialToken token)
        {
            _anyIssues = true;

            if ((_issues != null) && (token != null))
            {
                string unexpectedLabel = string.Format("\"{0}\" missing digits", token.Text);
                string explanation = string.Format("The written number should have digits (such one, two, ten) before \"{0}\".", token.Text);
                TokenResult added = new TokenResult(
                    new List<IToken>() { token },
                    Group,
                    unexpectedLabel,
                    explanation,
                    TokenResultSeverity.Error);
                _issues.Add(added);
            }
        }

        /// <summary>
        /// Flags a number word that comes after the first decimal word.
        /// </summary>
        private void AddDigitsAfterDecimalIssues(ISequentialToken token, ISequentialToken decimalsToken)
        {
            _anyIssues = true;

            if ((_issues != null) && (token != null) && (decimalsToken != null))
            {
                string unexpectedLabel = string.Format("\"{0}\" has numbers after", token.Text);
                string explanation = string.Format("\"{0}\" should not appear after \"{1}\". Check the validity of the written number.", token.Text, decimalsToken.Text);
                TokenResult added = new TokenResult(
                    new List<IToken>() { token },
                    Group,
                    unexpectedLabel,
                    explanation,
                    TokenResultSeverity.Error);
                _issues.Add(added);
            }
        }

        /// <summary>
        /// Offers the singular text as the replacement and leaves _anyIssues unchanged.
        /// </summary>
        private void AddPluralOrPossessiveIssue(ISequentialToken token, string singular)
        {
            if ((_issues != null) && (token != null) && (string.IsNullOrEmpty(singular) == false))
            {
                string unexpectedLabel = string.Format("\"{0}\" should be singular", token.Text);
                string explanation = string.Format("\"{0}\" should be replaced with \"{1}\".", token.Text, singular);
                TokenResult added = new TokenResult(
                    new List<IToken>() { token },
                    Group,
                    unexpectedLabel,
                    explanation,
                    TokenResultSeverity.Error);
                added.AddReplacement(singular);
                _issues.Add(added);
            }
        }

        /// <summary>
        /// Sets _anyIssues first. It then skips recording only when the connector is a hyphen
        /// directly after the starting token and is followed by a Word token, as with the tokens
        /// five, -, year, where the hyphen joins the number to a word. In that case only the flag
        /// stays set.
        /// </summary>
        private void AddEndsWithConnectorIssue(TokenLinkedList tokens, ISequentialToken startingToken, ISequentialToken token)
        {
            _anyIssues = true;

            if ((_issues != null) && (token != null))
            {
                if ((token.Text.IsHyphen() == true) && (tokens != null))
                {
                    ISequentialToken nextToken = tokens.NextRestrictive(token);
                    ISequentialToken previousToken = tokens.PreviousRestrictive(token);
                    if ((previousToken != null) && (previousToken == startingToken) &&
                        (nextToken != null) && (nextToken.HasCategory("Word")))
                    {
                        return;
                    }
                }
                string unexpectedLabel = string.Format("\"{0}\" shouldn't end written number", token.Text);
                string explanation = string.Format("The written number seems to end abruptly with \"{0}\". Is something missing from the end?", token.Text);
                TokenResult added = new TokenResult(
                    new List<IToken>() { token },
                    Group,
                    unexpectedLabel,
                    explanation,
                    TokenResultSeverity.Error);
                _issues.Add(added);
            }
        }

        /// <summary>
        /// Reports _zeroToken, the span's pending zero word; the token argument is used only in the
        /// null check.
        /// </summary>
        private void AddEndsAbruptlyIssue(ISequentialToken token)
        {
            _anyIssues = true;

            if ((_issues != null) && (token != null))
            {
                string unexpectedLabel = string.Format("\"{0}\" shouldn't end written number", _zeroToken.Text);
                string explanation = string.Format("The written number seems to end abruptly with \"{0}\". Is something missing from the end?", _zeroToken.Text);
                TokenResult added = new TokenResult(
                    new List<IToken>() { _zeroToken },
                    Group,
                    unexpectedLabel,
                    explanation,
                    TokenResultSeverity.Error);
                _issues.Add(added);
            }
        }

        /// <summary>
        /// Builds the suggestion from MicroDictionaries.Shared.ToCardinal, with the value cast to
        /// int, and matches its case to the original token. When no text comes back, the label
        /// doubles as the explanation and no replacement is added. _anyIssues is left unchanged.
        /// </summary>
        private void AddMisspellingIssue(ISequentialToken token, long tokenValue)
        {
            if ((_issues != null) && (token != null))
            {
                string writtenNumber = MicroDictionaries.Shared.ToCardinal((int)tokenValue);
                string unexpectedLabel = string.Format("\"{0}\" is misspelled", token.Text);
                string explanation;
                if (string.IsNullOrEmpty(writtenNumber) == false)
                {
                    writtenNumber = NaturalWordHelper.MatchCase(writtenNumber, token.Text);
                    explanation = string.Format("\"{0}\" is misspelled. Replace with \"{1}\"", token.Text, writtenNumber);
                }
                else
                {
                    explanation = unexpectedLabel;
                }
                TokenResult added = new TokenResult(
                    new List<IToken>() { token },
                    Group,
                    unexpectedLabel,
                    explanation,
                    TokenResultSeverity.Error);
                if (string.IsNullOrEmpty(writtenNumber) == false)
                {
                    added.AddReplacement(writtenNumber);
                }
                _issues.Add(added);
            }
        }

        /// <summary>
        /// Records a token that should not follow afterSeeingThisToken and highlights the earlier
        /// token. It writes to the list passed in, and its callers set _anyIssues themselves.
        /// </summary>
        private void DidNotExpectThis(List<TokenResult> issues, ISequentialToken unexpectedToken, ISequentialToken afterSeeingThisToken)
        {
            if ((issues != null)  && (unexpectedToken != null))
            {
                string unexpectedLabel = string.Format("\"{0}\" is unexpected", unexpectedToken.Text);
                string explanation;
                if (afterSeeingThisToken == null)
                {
                    explanation = string.Format("\"{0}\" seems out of place. Check the validity of the written number.", unexpectedToken.Text);
                }
                else
                {
                    explanation = string.Format("\"{0}\" should not follow \"{1}\". Check the validity of the written number.", unexpectedToken.Text, afterSeeingThisToken.Text);
                }
                TokenResult added = new TokenResult(
                    new List<IToken>() { unexpectedToken },
                    Group,
                    unexpectedLabel,
                    explanation,
                    TokenResultSeverity.Error);
                added.AddToHighlights(afterSeeingThisToken);
                issues.Add(added);
            }
        }
    }
}
