/*
 * Code-behind for a sign-in settings view that hosts a shared web browser control. When the data
 * context changes, it may reset the browser settings, then it places
 * WebBrowerSettings.Instance.BrowserControl into the wbHost host. Exceptions are traced instead of
 * escaping.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Forms.Integration;
using Telbeno.Zalsatia.Dialogs;
using Telbeno.Zalsatia.Logger;
using Telbeno.Zalsatia.Preferences.ViewModel;
using WF = System.Windows.Forms;

namespace Telbeno.Zalsatia.Preferences.UserControls
{
    /// <summary>
    /// Interaction logic for SignInSettings.xaml
    /// </summary>
    public partial class SignInSettings
    {
        /// <summary>
        /// Initializes a new instance of SignInSettings.
        /// </summary>
        public SignInSettings()
        {
            try
            {
                InitializeComponent();
            }
            catch (Exception ex)
            {
                AddInTrace.WriteException(ex);
            }
        }

        /// <summary>
        /// Change browser on data context change.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void SignInSettings_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            try
            {
                // The cast throws if the data context is not a SignInSettingsViewModel, and the
                // catch below traces that. The reset comes before the host assignment, so the
                // control is read from Instance only afterwards.
                if (DataContext != null && ((SignInSettingsViewModel)DataContext).ResetBrowser)
                {
                    WebBrowerSettings.Reset();
                }

                wbHost.Child = WebBrowerSettings.Instance.BrowserControl;
            }
            catch (Exception ex)
            {
                AddInTrace.WriteException(ex);
            }
        }
    }
}
