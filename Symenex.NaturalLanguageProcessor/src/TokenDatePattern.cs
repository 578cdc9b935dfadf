/*
 * Pairs a list of token texts with the subcategory name that goes with them, and only stores those
 * two values.
 */
using System.Collections.Generic;

namespace Symenex.NaturalLanguageProcessor
{
    public class TokenDatePattern
    {
        #region "Variables"

        public List<string> TokenTexts;
        public string Subcategory;

        #endregion

        #region "Initialization"

        public TokenDatePattern( List<string> tokenTexts, string subcategory)
        {
            TokenTexts = tokenTexts;
            Subcategory = subcategory;
        }

        #endregion
    }
}
