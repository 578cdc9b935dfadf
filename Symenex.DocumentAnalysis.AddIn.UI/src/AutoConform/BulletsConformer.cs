using System;
using System.Runtime.InteropServices;
using Microsoft.Office.Interop.Word;
using Symenex.DocumentAnalysis.AddIn.UI.Properties;

namespace Symenex.DocumentAnalysis.AddIn.UI.AutoConform
{
    /// <summary>
    /// Contains the logic for auto conforming bullets.
    /// </summary>
    public class BulletsConformer : IConformer
    {
        /// <summary>
        /// Set as the far east font so the bullet does not show the Wingdings name there.
        /// </summary>
        private const string DefaultFarEastFontValue = "+Body";
        private readonly BulletSize _size;

        public BulletsConformer(BulletSize size)
        {
            _size = size;
        }

        /// <summary>
        /// Initializes the conform class with the range object that should be conformed 
        /// </summary>
        /// <param name="range">Derived from the original range property. The original range property value shouldn't be modified</param>
        public void Init(Range range)
        {
        }

        /// <summary>
        /// Processes single character that are included in formatted bullets range
        /// </summary>
        /// <param name="range">Represents single character from the formatted bullets range</param> 
        public void ProcessSingleChar(Range range)
        {
            // Characters that already match the bullet are left as they are, so their font is not
            // touched either.
            char bullet = GetBulletBySize(_size);
            if (range.Text[0] != bullet)
            {
                string bulletFont = GetBulletFontBySize(_size);
                // "Wingdings" (="Special font symbols") is defined also to far east as default font but it is missing from the font menu. bullet 
                // need to be replace with the known (to the menu) "+Body" as it defined to affect all.
                range.Font.NameFarEast = DefaultFarEastFontValue;
                // Font name is defined to different "scripts", affect also on them if exist. 
                range.Font.Name = bulletFont;
                range.Font.NameAscii = bulletFont;
                range.Font.NameBi = bulletFont;
                range.Font.NameOther = bulletFont;
                // The text is set after the fonts, which keeps the new character in the bullet
                // font.
                range.Text = bullet.ToString();
            }
        }


        /// <summary>
        /// Processes a string of characters that are included in formatted bullets range
        /// </summary>
        /// <param name="range">Represents the whole bullets string that we have to do auto conforming</param>
        public void ProcessString(Range range)
        {
            // Only the first character of a longer range is treated as the bullet, and the rest is
            // left unchanged.
            Range rOneChar = range.Duplicate;
            rOneChar.End = rOneChar.Start + 1;
            ProcessSingleChar(rOneChar);
            Marshal.ReleaseComObject(rOneChar);
        }

        /// <summary>
        /// Gets the Undo label - a name of the Undo operation, for a single atomic undo action that a processed range will gone through.
        /// </summary>
        public string GetUndoLabel()
        {
            return Resources.AutoConformBulletsUndoLabel;
        }        

        /// <summary>
        /// These code points must pair with the fonts chosen in GetBulletFontBySize; an unknown
        /// size throws.
        /// </summary>
        private static char GetBulletBySize(BulletSize size)
        {
            switch (size)
            {
                case BulletSize.Small:
                    return '\uF095';
                case BulletSize.Medium:
                    return '\uF096';
                case BulletSize.Large:
                    return '\uF097';
                case BulletSize.ExtraLarge:
                    return '\uF06C';
                default:
                    throw new ArgumentOutOfRangeException(nameof(size), size, null);
            }
        }

        /// <summary>
        /// ExtraLarge uses a different font from the other sizes, so the two switches must be
        /// changed together.
        /// </summary>
        private static string GetBulletFontBySize(BulletSize size)
        {
            switch (size)
            {
                case BulletSize.Small:
                case BulletSize.Medium:
                case BulletSize.Large:
                    return "Wingdings 2";
                case BulletSize.ExtraLarge:
                    return "Wingdings";
                default:
                    throw new ArgumentOutOfRangeException(nameof(size), size, null);
            }
        }
    }
}
