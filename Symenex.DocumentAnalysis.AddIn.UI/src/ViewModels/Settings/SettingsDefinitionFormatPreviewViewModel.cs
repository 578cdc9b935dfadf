/*
 * Computes the text fragments that a view places around a defined term to preview the format of
 * one edit row. Every property reads the current values of Format on each access, and the edit row
 * replaces its preview instance whenever quotes, brackets or the text lists change so bindings
 * fetch the new strings. Values not handled by a switch give an empty string, so None shows
 * nothing.
 */
using System.Linq;

namespace Symenex.DocumentAnalysis.AddIn.UI.ViewModels.Settings
{
    public class SettingsDefinitionFormatPreviewViewModel : BaseViewModel
    {
        public SettingsDefinitionFormatPreviewViewModel(SettingsDefinitionFormatEditViewModel format)
        {
            Format = format;
        }

        public string Preceding
        {
            get
            {
                // Joins entries with single spaces and adds one trailing space only when there are
                // entries, so ["see", "the"] gives "see the " and an empty list gives an empty
                // string.
                string precedingString = string.Join(" ", Format.Preceding);
                if (Format.Preceding.Any())
                {
                    precedingString = string.Format("{0} ", precedingString);
                }
                return precedingString;
            }
        }

        public string Following
        {
            get
            {
                // Mirror of Preceding with the space in front: ["below"] gives " below".
                string followingString = string.Join(" ", Format.Following);
                if (Format.Following.Any())
                {
                    followingString = string.Format(" {0}", followingString);
                }
                return followingString;
            }
        }

        public string OpeningQuote
        {
            get
            {
                string quote = string.Empty;
                // The same character closes as opens, so ClosingQuote repeats this switch.
                switch (Format.Quotes)
                {
                    case DefinitionFormatQuotes.Double:
                        quote = "\"";
                        break;
                    case DefinitionFormatQuotes.Singular:
                        quote = "'";
                        break;
                }
                return quote;
            }
        }

        public string ClosingQuote
        {
            get
            {
                string quote = string.Empty;
                switch (Format.Quotes)
                {
                    case DefinitionFormatQuotes.Double:
                        quote = "\"";
                        break;
                    case DefinitionFormatQuotes.Singular:
                        quote = "'";
                        break;
                }
                return quote;
            }
        }

        public string OpeningBracket
        {
            get
            {
                string bracket = string.Empty;
                // Opening brackets carry a space after them and closing ones a space before, so
                // Parenthesis around a term reads "( term )".
                switch (Format.Brackets)
                {
                    case DefinitionFormatBrackets.Curly:
                        bracket = "{ ";
                        break;
                    case DefinitionFormatBrackets.Square:
                        bracket = "[ ";
                        break;
                    case DefinitionFormatBrackets.Parenthesis:
                        bracket = "( ";
                        break;
                    case DefinitionFormatBrackets.Chevrons:
                        bracket = "« ";
                        break;
                }
                return bracket;
            }
        }

        public string ClosingBracket
        {
            get
            {
                string bracket = string.Empty;
                switch (Format.Brackets)
                {
                    case DefinitionFormatBrackets.Curly:
                        bracket = " }";
                        break;
                    case DefinitionFormatBrackets.Square:
                        bracket = " ]";
                        break;
                    case DefinitionFormatBrackets.Parenthesis:
                        bracket = " )";
                        break;
                    case DefinitionFormatBrackets.Chevrons:
                        bracket = " »";
                        break;
                }
                return bracket;
            }
        }

        public SettingsDefinitionFormatEditViewModel Format { get; private set; }
    }
}
