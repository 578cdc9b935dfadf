using System;
using System.Windows.Forms;
using Telbeno.Zalsatia.Common;
using Telbeno.Zalsatia.Logger;

namespace Telbeno.Zalsatia.Dialogs
{
    /// <summary>The help screen: the configured help page of the Office application in a browser.</summary>
    public class HelpForm : Form
    {
        private readonly WebBrowser browser = new WebBrowser { Dock = DockStyle.Fill };

        public OfficeAppType OfficeAppType { get; set; }

        public HelpForm()
        {
            Text = "Help";
            Width = 800;
            Height = 600;
            StartPosition = FormStartPosition.CenterScreen;
            Controls.Add(browser);
        }

        /// <summary>Points the browser at the help page set for this application ("HelpUrl" + app type, else "HelpUrl").</summary>
        public void InitHelpForm()
        {
            try
            {
                string url = TelbenoConfiguration.TelbenoConfigurationInstance.GetSingleValue("HelpUrl" + OfficeAppType);
                if (string.IsNullOrEmpty(url))
                {
                    url = TelbenoConfiguration.TelbenoConfigurationInstance.GetSingleValue("HelpUrl");
                }
                if (!string.IsNullOrEmpty(url))
                {
                    browser.Navigate(url);
                }
            }
            catch (Exception ex)
            {
                AddInTrace.WriteException(ex);
            }
        }
    }
}
