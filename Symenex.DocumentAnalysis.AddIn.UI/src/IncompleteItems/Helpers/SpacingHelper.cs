/*
 * Decides, from the characters around the Word cursor when it is built, which spaces should
 * surround inserted text. The values are fixed at construction, so it must be created before the
 * document changes; Insertion reads it after its edits to pad the new text.
 */
using Microsoft.Office.Interop.Word;
using Symenex.DocumentAnalysis.AddIn.UI.WordUtilities;
using Symenex.DocumentAnalysis.Core.Common;
using Characters = Symenex.DocumentAnalysis.Core.Common.Characters;

namespace Symenex.DocumentAnalysis.AddIn.UI.IncompleteItems.Helpers
{
    public class SpacingHelper
    {
        private static readonly string Space;

        static SpacingHelper()
        {
            char value = Characters.Space;
            Space = value.ToString();
        }

        public SpacingHelper(Application application)
        {
            WordCursor cursor = new WordCursor(application);
            string leftSpace = string.Empty;
            string rigthSpace = string.Empty;
            // A left space is wanted only away from a paragraph start, and only when the previous
            // character is neither a space nor an opening parenthesis, so "(x" stays tight.
            if (!cursor.AtBeginningOfaParagraph())
            {
                char? currentChar = cursor.PreviousCharacter();
                if (currentChar != null && (int?)currentChar != Characters.Space && (int?)currentChar != Characters.OpenParenthesis)
                {
                    leftSpace = Space;
                }
            }

            char? nextChar;
            // A right space is wanted before anything but a space, tab or punctuation.
            // IsNextCharSpace lets the caller step over an existing space instead. With no next
            // character, both stay empty or false.
            if ((nextChar = cursor.NextCharacter()) != null)
            {
                IsNextCharSpace = (int?)nextChar == Characters.Space;
                if ((int?)nextChar != Characters.Space && (int?)nextChar != Characters.Tab && !char.IsPunctuation(nextChar.Value))
                {
                    rigthSpace = Space;
                }
            }

            LeftSpace = leftSpace;
            RightSpace = rigthSpace;
        }

        public string LeftSpace { get; }

        public string RightSpace { get; }

        public bool IsNextCharSpace { get; }
    }
}
