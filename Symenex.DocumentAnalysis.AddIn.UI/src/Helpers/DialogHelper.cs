/*
 * Chooses the About dialog view model: the abbreviation variant when the configured product is
 * Abbreviations, and the general one for every other product.
 */
using Symenex.DocumentAnalysis.AddIn.UI.ViewModels;

namespace Symenex.DocumentAnalysis.AddIn.UI.Helpers
{
    public static class DialogHelper
    {
        public static WindowViewModel GetAboutDialogViewModel(IConfiguration config)
        {
            if (config.Product == Licensing.SymenexProduct.Abbreviations)
            {
                return new AbbreviationAboutDialogViewModel();
            }

            return new AboutDialogViewModel();
        }
    }
}
