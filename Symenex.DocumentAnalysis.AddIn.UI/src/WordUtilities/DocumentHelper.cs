/*
 * Checks a Word document for protection and, when it is protected, shows a warning dialog about
 * editing restrictions before reporting the result.
 */
using Microsoft.Office.Interop.Word;
using Symenex.DocumentAnalysis.AnalysisClient.Word.Extensions;
using Symenex.DocumentAnalysis.AddIn.UI.Dialogs;
using Symenex.DocumentAnalysis.AddIn.UI.Properties;
using Symenex.DocumentAnalysis.AddIn.UI.ViewModels;

namespace Symenex.DocumentAnalysis.AddIn.UI.WordUtilities
{
    public class DocumentHelper
    {
        public static bool CheckForProtectedDocument(Document document)
        {
            var showErrorWindow = true;
            if (document.IsProtected())
            {
                var viewModel = new WarningDialogViewModel(Resources.WarningMessageAuthoritiesEditRestrictions);
                DialogService.Instance.ShowDialog(viewModel);
                showErrorWindow = false;
            }
            // True means the document is not protected and work can go on; false means the warning
            // was shown.
            return showErrorWindow;
        }
    }
}
