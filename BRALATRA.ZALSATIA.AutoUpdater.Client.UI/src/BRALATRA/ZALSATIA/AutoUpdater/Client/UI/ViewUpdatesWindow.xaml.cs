using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using BRALATRA.ZALSATIA.AutoUpdater.Client.UI.ViewModel;
using BRALATRA.ZALSATIA.AutoUpdater.Client.Utilities;
using BRALATRA.ZALSATIA.AutoUpdater.Client.TaskbarLibrary.InteropFiles;

namespace BRALATRA.ZALSATIA.AutoUpdater.Client.UI
{
    /// <summary>
    /// Telbeno® for Microsoft Software Update Tool - Today's Updates Window
    /// </summary>
    public partial class ViewUpdatesWindow : Window
    {
        /// <summary>
        /// Identifies this window as the source in every Logger.LogException entry, so it must
        /// match the class name for the logs to be traced.
        /// </summary>
        private const string CLASSNAME = "ViewUpdatesWindow";

        public ViewUpdateViewModel _viewModel;
        private string downloadPath = string.Empty;

        public int myint = 0;

        public ViewUpdatesWindow()
        {
            InitializeComponent();

            var viewModel = ViewUpdateViewModel.GetInstance;
            DataContext = viewModel;
            viewModel.UpdateTaskbarIcon();
        }

        #region Event Handlers

        /// <summary>
        /// Set the window location at the bottom-right corner of screen
        /// </summary>
        private void SetWindowToBottomRightOfScreen()
        {
            try
            {
                // Re-read on every positioning so the product count below reflects the current
                // shared view model instance.
                _viewModel = ViewUpdateViewModel.GetInstance;
                TaskbarLibrary.InteropFiles.Point ddTrayInfo = TrayInfo.GetTrayLocation();

                //x-axis of tray - width of toast - margin//y-axis of tray - height of toast - margin
                Left = ddTrayInfo.X - Width - 30;
                // Up to four products use a fixed 88-unit offset; beyond that the offset grows 23
                // per product, so 6 products give 138.
                if (_viewModel._prods.Count <= 4)
                {
                    Top = ddTrayInfo.Y - Height - 88;
                }
                else
                {
                    Top = ddTrayInfo.Y - Height - (_viewModel._prods.Count * 23);
                }

                // A non-zero work-area left edge means the taskbar is docked on the left, so the
                // tray-based position is dropped for a 10-unit inset.
                if (SystemParameters.WorkArea.Left != 0)
                {
                    Left = SystemParameters.WorkArea.Left + 10;
                }

                // Likewise a non-zero top edge means a top taskbar, and the window is pinned 10
                // units below it instead of above the tray.
                if (SystemParameters.WorkArea.Top != 0)
                {
                    Top = SystemParameters.WorkArea.Top + 10;
                }
            }
            catch (Exception ex)
            {
                Logger.LogException(CLASSNAME, System.Reflection.MethodBase.GetCurrentMethod().Name, ex);
            }
        }

        /// <summary>
        /// Event Handler for Window_Loaded; Set the window location on Load
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            try
            { 
                // Positioning runs on Loaded rather than in the constructor because Width and
                // Height from XAML are used in the math.
                WinViewUpdate.SetWindowToBottomRightOfScreen();
                WinViewUpdate.Topmost = true;
            }
            catch (Exception ex)
            {
                Logger.LogException(CLASSNAME, System.Reflection.MethodBase.GetCurrentMethod().Name, ex);
            }
        }

        /// <summary>
        /// Event Handler for Hyperlink Click; Works for both Update to an Available Update and Full Download; Close the window after Clicking the link to avoid multiple clicks
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void callInstallLatestProductVersion(Object sender, RoutedEventArgs e)
        {
            try
            { 
                //Opens the latest .exe on click
                var hl = (Hyperlink)sender;
                // The hyperlink's Tag carries the installer path; a null Tag throws here and is
                // only logged.
                downloadPath = hl.Tag.ToString();
                if (downloadPath != String.Empty)
                {
                    // The installer is started only if the file still exists; the window closes
                    // either way, so a missing file gives no visible feedback.
                    if (downloadPath != String.Empty && System.IO.File.Exists(downloadPath))
                    {
                        // Close releases this process's handle to the installer without waiting
                        // for or stopping it.
                        System.Diagnostics.Process.Start(downloadPath).Close();
                    }

                    Close();
                }

                Close();
            }
            catch (Exception ex)
            {
                Logger.LogException(CLASSNAME, System.Reflection.MethodBase.GetCurrentMethod().Name, ex);
            }
        }

        /// <summary>
        /// Event Handler for Clicking on Options; Navigate to Options Window and close the prvious window to avoid the focus issue and auto closure of the window
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void hlnOptions_Click(object sender, RoutedEventArgs e)
        {
            try
            { 
                // The options window is created before this one closes so that closing does not
                // leave the app with no window at that moment.
                CheckUpdatesWindow checkupdatewin = new CheckUpdatesWindow();
                this.Close();
                checkupdatewin.Show();
            }
            catch (Exception ex)
            {
                Logger.LogException(CLASSNAME, System.Reflection.MethodBase.GetCurrentMethod().Name, ex);
            }
        }

        /// <summary>
        /// Event handler to make the window disappear on deactivated
        /// </summary>
        private void WinViewUpdate_Deactivated(object sender, EventArgs e)
        {
            try
            { 
                // Any loss of focus dismisses the window, which is what makes it behave like a
                // tray pop-up.
                Hide();
                Close();
            }
            catch (Exception ex)
            {
                Logger.LogException(CLASSNAME, System.Reflection.MethodBase.GetCurrentMethod().Name, ex);
            }
        }

        #endregion
    }
}
