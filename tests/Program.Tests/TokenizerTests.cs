using System.Collections.Generic;
using System.Linq;
using Symenex.NaturalLanguageProcessor;
using Xunit;

namespace Program.Tests
{
    /// <summary>
    /// The first split of text into tokens, through Tokenizer.StandardBaseline (the standard
    /// number, whitespace, letter and underscore-field matchers, then the trailing-apostrophe
    /// merge) without the punctuation dictionary.
    /// </summary>
    public class TokenizerTests
    {
        private static List<ISequentialToken> Split(string text) => Tokenizer.StandardBaseline(text, null).Cast<ISequentialToken>().ToList();

        [Fact]
        public void SentenceSplitsIntoPositionedCategorizedTokens()
        {
            var tokens = Split("The 3 dogs' bones\r\ncost $1,234.50 (xiv).");

            Assert.Equal(new[] { "The", "3", "dogs'", "bones", "cost", "$", "1,234.50", "(", "xiv", ")", "." }, tokens.Select(t => t.Text));
            Assert.Equal(new[] { 0, 4, 6, 12, 19, 24, 25, 34, 35, 38, 39 }, tokens.Select(t => t.TextIndex));
            Assert.Equal(new[] { 1, 1, 1, 1, 2, 2, 2, 2, 2, 2, 2 }, tokens.Select(t => t.LineNumber));
            Assert.True(tokens[0].HasCategories("Word", "Capitalized"));
            Assert.True(tokens[1].HasCategories("MathNumber", "Integer", "WholeNumber"));
            Assert.Equal(3m, tokens[1].NumericValue);
            Assert.True(tokens[2].HasCategories("Word", "Lowercase"));
            Assert.True(tokens[6].HasCategories("MathNumber", "Decimal", "DecimalWithCommas"));
            Assert.Equal(1234.50m, tokens[6].NumericValue);
            Assert.True(tokens[8].HasCategory("RomanNumeral"));
            Assert.Equal(14m, tokens[8].NumericValue);
            Assert.Equal(0, tokens[5].CategoriesCount);
            // No whitespace tokens: spacing is carried as flags on the neighbours.
            Assert.True(tokens[4].HasWhiteSpaceBefore && tokens[4].HasWhiteSpaceAfter);
            Assert.False(tokens[5].HasWhiteSpaceAfter || tokens[6].HasWhiteSpaceBefore);
        }

        [Theory]
        // Dotted numbers ("1.1" too: the engine reads section numbers as DotNumber) and phone numbers
        // stay in whole-number parts for CheckForDotNumbers; a decimal point follows thousands or a currency symbol.
        [InlineData("1.2.3", "1|.|2|.|3", "2", "WholeNumber")]
        [InlineData("555.123.4567", "555|.|123|.|4567", "4567", "Integer")]
        [InlineData("It is 1.1.", "It|is|1|.|1|.", "It", "Word")]
        [InlineData("It is $3.5.", "It|is|$|3.5|.", "3.5", "Decimal")]
        [InlineData("1,000,000", "1,000,000", "1,000,000", "IntegerWithCommas")]
        [InlineData("1,0000", "1|,|0000", "0000", "LeadingZero")]
        [InlineData("3M12Feb", "3M12Feb", "3M12Feb", "DigitFollowedByLettersAndDigits")]
        [InlineData("March3rd", "March3rd", "March3rd", "LetterFollowedByDigitsAndLetters")]
        // Apostrophes and underscores join a word only inside it.
        [InlineData("don't 'cats'", "don't|'|cats|'", "don't", "Lowercase")]
        [InlineData("foo_bar foo__", "foo_bar|foo|__", "__", "FieldUnderscore")]
        [InlineData("Name: ______", "Name|:|______", "______", "Field")]
        [InlineData("IIII aa", "IIII|aa", "aa", "DoubleLowercaseLetters")]
        public void SplitsAndCategorizes(string text, string expectedTokens, string tokenText, string category)
        {
            var tokens = Split(text);

            Assert.Equal(expectedTokens, string.Join("|", tokens.Select(t => t.Text)));
            Assert.True(tokens.Single(t => t.Text == tokenText).HasCategory(category));
        }

        [Theory]
        [InlineData("IIII", false)]
        [InlineData("mix", true)]
        [InlineData("Mix", false)]
        [InlineData("XCX", false)]
        public void RomanNumeralsMustBeWellFormed(string text, bool isRoman)
        {
            Assert.Equal(isRoman, Split(text).Single().HasCategory("RomanNumeral"));
        }

        [Fact]
        public void WhiteSpaceCountsLinesAndTabs()
        {
            var tokens = Split("a\tb\r\n\r\nc\u00A0d\n\re\n\nf");

            Assert.Equal(new[] { "a", "b", "c", "d", "e", "f" }, tokens.Select(t => t.Text));
            Assert.Equal(new[] { 1, 1, 3, 3, 4, 6 }, tokens.Select(t => t.LineNumber));
            Assert.True(tokens[0].HasTabAfter && tokens[1].HasTabBefore);
            Assert.False(tokens[1].HasTabAfter);
            Assert.True(tokens[1].HasWhiteSpaceAfter && tokens[2].HasWhiteSpaceBefore);
            Assert.True(tokens[2].HasCategory("HasNonBreakingSpaceAfter"));
            Assert.True(tokens[5].HasWhiteSpaceAfter);
        }

        // The token before whitespace stays the previous token: the next line's first token has a line break before it,
        // and a number after "$ " is read as an amount.
        [Fact]
        public void TokenAfterWhiteSpaceSeesTheTokenBeforeIt()
        {
            var tokens = Split("a\r\nb $ 3.50");

            Assert.Equal(new[] { "a", "b", "$", "3.50" }, tokens.Select(t => t.Text));
            Assert.Equal(new[] { false, true, false, false }, tokens.Select(t => t.LineBreakBefore));
        }
    }
}
