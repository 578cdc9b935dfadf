/*
 * Carries the signed-in user name to subscribers of the LoggedIn event.
 */
namespace Symenex.DocumentAnalysis.AddIn.UI.ViewModels
{
    using System;

    public class LoggedInEventArgs : EventArgs
    {
        public LoggedInEventArgs(string userName)
        {
            UserName = userName;
        }

        public string UserName { get; private set; }
    }
}
