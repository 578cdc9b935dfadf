/*
 * Switches the installer view between its normal panel and a busy indicator, driven by a static
 * status event from InstallerViewModel. A true in-progress flag swaps installerSP out of
 * installerGrid for a new WaitControl. A false flag puts installerSP back and releases the
 * WaitControl through Cleanup. The m_waitControl field carries the indicator from the add to the
 * matching remove. Hyperlink clicks are handed to Process.Start.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Navigation;
using Telbeno.Zalsatia.Logger;
using Telbeno.Zalsatia.Preferences.ViewModel;
using System.Diagnostics.CodeAnalysis;
namespace Telbeno.Zalsatia.Preferences.UserControls
{
    /// <summary>
    /// Interaction logic for InstallerWindow.xaml
    /// </summary>
    public partial class InstallerWindow : UserControl
    {
        #region Members
        /// <summary>
        /// Non-null only between an add of the busy indicator and the remove that follows it.
        /// </summary>
        WaitControl m_waitControl;
        #endregion

        #region Constructor

        /// <summary>
        /// Subscribes to a static event while the control is in the visual tree; the subscription
        /// is dropped on unload and restored on load.
        /// </summary>
        public InstallerWindow()
        {
            try
            {
                InitializeComponent();
                InstallerViewModel.OnStatusUpdated += InstallerViewModel_OnStatusUpdated;
                Loaded += (s, a) =>
                {
                    // The constructor has already subscribed before the first Loaded, so removing
                    // before adding keeps a single subscription.
                    InstallerViewModel.OnStatusUpdated -= InstallerViewModel_OnStatusUpdated;
                    InstallerViewModel.OnStatusUpdated += InstallerViewModel_OnStatusUpdated;
                };
                Unloaded += (s, a) => InstallerViewModel.OnStatusUpdated -= InstallerViewModel_OnStatusUpdated;
            }
            catch (Exception e)
            {
                AddInTrace.WriteException(e);
            }
        }
        #endregion

        #region Events

        void InstallerViewModel_OnStatusUpdated(bool isInProgress, bool isSignInSucceeded)
        {
            try
            { 
                if (isInProgress)
                {
                    AddProgressControl();                     
                }
                else
                {
                    RemoveProgressControl();
                }
            }
            catch (Exception e)
            {
                AddInTrace.WriteException(e);
            }
        }

        private void Hyperlink_RequestNavigate(object sender, RequestNavigateEventArgs e)
        {
            try
            {
                // Handled is set only if starting the process does not throw.
                Process.Start(new ProcessStartInfo(e.Uri.AbsoluteUri));
                e.Handled = true;
            }
            catch (Exception ex) {
                AddInTrace.WriteException(ex);
            }
        }


        private void AddProgressControl()
        {
            try
            {
                // Swaps only while installerSP is still in the grid, so repeated in-progress
                // notices do not stack wait controls.
                if (installerGrid.Children.Contains(installerSP))
                {
                    m_waitControl = new WaitControl();
                    m_waitControl.InitializeControl();
                    installerGrid.Children.Remove(installerSP);
                    installerGrid.Children.Add(m_waitControl);
                }
            }
            catch (Exception e)
            {
                AddInTrace.WriteException(e);
            }
        }

        private void RemoveProgressControl()
        {
            try
            {
                // Acts only on the control created by AddProgressControl, restoring installerSP in
                // its place before releasing it.
                if (installerGrid.Children.Contains(m_waitControl))
                {
                    installerGrid.Children.Remove(m_waitControl);
                    installerGrid.Children.Add(installerSP);
                    m_waitControl.Cleanup();
                    m_waitControl = null;
                }
                // Runs even when no swap happened, so the panel is visible after any finished
                // status.
                installerSP.Visibility = System.Windows.Visibility.Visible;
            }
            catch (Exception e)
            {
                AddInTrace.WriteException(e);
            }
        }
        #endregion

    }
}
