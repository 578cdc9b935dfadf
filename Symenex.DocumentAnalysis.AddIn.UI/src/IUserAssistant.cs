/*
 * Opens help pages, optionally at a given URL, and the account pages.
 */
namespace Symenex.DocumentAnalysis.AddIn.UI
{
    public interface IUserAssistant
    {
        void OpenHelp(string url = null);
        void OpenForgorPassword();
        void OpenCreateAccount();
    }
}
