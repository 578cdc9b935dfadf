/*
 * Parses a field instruction string into switch values in a single pass driven by three flags.
 * Outside a value, a backslash arms getNextParameter, the next character becomes the key, and
 * value reading starts. A value is either quoted, keeping spaces and backslashes until the closing
 * quote, or unquoted, ending at a space or backslash. Text outside any value that is neither a
 * backslash nor a quote, such as the field name, is ignored.
 */
using System.Collections.Generic;
using Symenex.Common;

namespace Symenex.DocumentAnalysis.Core.Common.Helpers
{
    /// <summary>
    /// class to assist with decoding field codes.  these are not localized.  since they are standard MS.
    /// </summary>
    public static class FieldCodeHelper
    {
        public const char UnnamedFieldCodeParameter = '\0';
        /// <summary>
        /// gets the field codes from the field text, key being the parameter character that follows a backslash.
        /// a quoted value that is not preceded by a parameter is stored under '\0'.
        /// </summary>
        /// <param name="fieldText"></param>
        /// <returns></returns>
        public static Dictionary<char, string> GetCodesFromFieldString(string fieldText)
        {
            const char fieldParameterDelimiter = '\\';
            const char spaceChar = ' ';

            // A repeated switch overwrites its earlier value, and keys are compared as exact
            // characters, so 'h' and 'H' are separate.
            Dictionary<char, string> result = new Dictionary<char, string>();

            // flags
            bool getValueFlag = false;
            bool getQuotedText = false;
            bool getNextParameter = false;

            // accumulation buffers
            string accumulatedvalue = string.Empty;
            char currentParameter = UnnamedFieldCodeParameter;

            // fieldText must not be null, since foreach over a null string throws. Example: \o
            // "1-3" \h yields o = "1-3" and h = "" because the last switch is still open when the
            // text ends.
            foreach (var c in fieldText)
            {
                if (getValueFlag)
                {
                    if (StringHelper.IsDoubleQuote(c))
                    {
                        // A quote met partway through an unquoted value switches to quoted mode
                        // without clearing the text already accumulated.
                        if (!getQuotedText)
                        {
                            getQuotedText = true;
                        }
                        else
                        {
                            getQuotedText = false;
                            getValueFlag = false;
                            result[currentParameter] = accumulatedvalue;
                            currentParameter = UnnamedFieldCodeParameter;
                            accumulatedvalue = string.Empty;
                        }
                    }
                    else
                    {
                        if (!getQuotedText)
                        {
                            switch (c)
                            {
                                // Spaces before any value text are skipped, since the check below
                                // stores on a space only once something has been accumulated.
                                case spaceChar:
                                case fieldParameterDelimiter:
                                    break;

                                default:
                                    {
                                        accumulatedvalue += c.ToString();
                                        continue;
                                    }
                            }
                        }
                        else
                        {
                            accumulatedvalue += c.ToString();
                            continue;
                        }

                        if (c == spaceChar && !string.IsNullOrEmpty(accumulatedvalue) || c ==
                            fieldParameterDelimiter)
                        {
                            // A backslash ends the value even when it is empty, so \a \b stores a
                            // = "" and then reads b as the next key.
                            getNextParameter = (c == fieldParameterDelimiter);
                            getValueFlag = false;
                            result[currentParameter] = accumulatedvalue;
                            currentParameter = UnnamedFieldCodeParameter;
                            accumulatedvalue = string.Empty;
                            continue;
                        }
                    }
                }
                else if (getNextParameter)
                {
                    currentParameter = c;
                    getNextParameter = false;
                    getValueFlag = true;
                }
                else
                {
                    if (c == fieldParameterDelimiter)
                    {
                        getNextParameter = true;
                    }
                    else
                    {
                        if (StringHelper.IsDoubleQuote(c))
                        {
                            currentParameter = UnnamedFieldCodeParameter;
                            getQuotedText = true;
                            getValueFlag = true;
                        }
                    }
                }
            }

            // A value still open when the text ends, quoted or not, is stored with whatever has
            // been accumulated.
            if (getValueFlag)
            {
                result[currentParameter] = accumulatedvalue;
            }

            return result;
        }
    }
}
