using System;
using System.Windows.Forms;

namespace Telbeno.Zalsatia.Dialogs
{
    /// <summary>The client ID page in a modal browser window; the page stores the client ID it is given.</summary>
    public class ClientIdBrowser : Form
    {
        private readonly WebBrowser browser = new WebBrowser { Dock = DockStyle.Fill };

        public ClientIdBrowser()
        {
            Text = "Client ID";
            Width = 640;
            Height = 480;
            StartPosition = FormStartPosition.CenterScreen;
            Controls.Add(browser);
        }

        public void ShowClientIdBrowser(string url)
        {
            browser.Navigate(url);
            ShowDialog();
        }
    }
}
