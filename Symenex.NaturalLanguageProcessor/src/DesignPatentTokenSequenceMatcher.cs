using Symenex.Common;

namespace Symenex.NaturalLanguageProcessor
{
    /// <summary>
    /// Matches design patent numbers such as "D656,630": a letter-led token, a tight comma, then an
    /// integer.
    /// </summary>
    public class DesignPatentTokenSequenceMatcher : TokenSequenceMatcher
    {

        /// <summary>
        /// Create a new design patent pattern matcher.
        /// </summary>
        public DesignPatentTokenSequenceMatcher()
        {

            // D656,630
            AddCategoryComparer("LetterFollowedByDigitsAndLetters").MustNotHaveWhiteSpaceAfter();
            AddTextComparerFixedLength(",").MustNotHaveWhiteSpaceAfter();
            AddCategoryComparer("Integer");

            AddReplacementCategories("PatentNumber", "DesignPatent");

        } // End of constructor

        public override int HowManyMatched(ISequentialTokenCollection tokens, ISequentialToken initialToken, int howManyMatched)
        {
            // Requires "D" plus exactly three characters, and exactly three characters two tokens
            // later after the comma. Otherwise it returns 0 and rejects the match.
            if (initialToken.Text.Length == 4 && initialToken.Text[0] == 'D')
            {
                // Verify we have exactly three digits after the comma.
                ISequentialToken nextToken = tokens.Next(initialToken, 2);
                if (nextToken != null && nextToken.Text.Length == 3)
                {
                    return howManyMatched;
                }
            }
            return 0;
        } // End of HowManyMatched method

    } // End of DesignPatentTokenSequenceMatcher class
} // End of namespace
