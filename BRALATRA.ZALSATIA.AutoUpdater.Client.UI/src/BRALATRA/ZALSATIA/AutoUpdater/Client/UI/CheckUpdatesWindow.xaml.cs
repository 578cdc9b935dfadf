using BRALATRA.ZALSATIA.AutoUpdater.Client.UI.ViewModel;
using BRALATRA.ZALSATIA.AutoUpdater.Client.Utilities;
using ZalsaRen.Toolbar.Ui.Controls;
using BRALATRA.ZALSATIA.AutoUpdater.Client.TaskbarLibrary.InteropFiles;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;

namespace BRALATRA.ZALSATIA.AutoUpdater.Client.UI
{
    /// <summary>
    /// Telbeno® for Microsoft Software Update Tool - Option Window
    /// Application user can Pause and Enable Product updates and Apply the options
    /// </summary>
    public partial class CheckUpdatesWindow : Window
    {

        ProductViewModel _viewModel;
        private const string CLASSNAME = "CheckUpdatesWindow";

        public CheckUpdatesWindow()
        {
            try
            {
                InitializeComponent();
                _viewModel = new ProductViewModel();
                DataContext = _viewModel;

                // With no products there is nothing to apply, so Apply is disabled from the start.
                if (_viewModel.Products.Count == 0)
                {
                    btnApply.IsEnabled = false;
                }
            }
            catch (Exception ex)
            {
                Logger.LogException(CLASSNAME, System.Reflection.MethodBase.GetCurrentMethod().Name, ex);
            }
        }

        #region EventHandler
        /// <summary>
        /// To set the Window to Bottom Right Of Screen
        /// </summary>
        private void SetWindowToBottomRightOfScreen()
        {
            try
            {
                // The count comes from a freshly built view model, not _viewModel, so it reflects
                // the product list as of positioning time.
                var len = new ProductViewModel()._proddetails.Count;
                TaskbarLibrary.InteropFiles.Point ddTrayInfo = TrayInfo.GetTrayLocation();

                //x-axis of tray - width of toast - margin//y of tray - height of toast - margin - previous height(40)
                Left = ddTrayInfo.X - Width - 30;
                // Offsets by count: 60 for up to two, 27 each for three (81), 25 each beyond that,
                // so 4 gives 100.
                if (len <= 2)
                {
                    Top = ddTrayInfo.Y - Height - 60;
                }
                else if (len == 3)
                {
                   Top = ddTrayInfo.Y - Height - (len * 27);
                }
                else if (len > 3)
                {
                    Top = ddTrayInfo.Y - Height - (len * 25);
                }

                // A left-docked taskbar moves the window to a 10-unit inset from the work-area
                // left edge.
                if (System.Windows.SystemParameters.WorkArea.Left != 0)
                {
                    Left = System.Windows.SystemParameters.WorkArea.Left + 10;
                }

                // A top-docked taskbar moves the window to a 10-unit inset below the work-area top
                // edge.
                if (System.Windows.SystemParameters.WorkArea.Top != 0)
                {
                    Top = System.Windows.SystemParameters.WorkArea.Top + 10;
                }
            }
            catch (Exception Ex)
            {
                Logger.LogException(CLASSNAME, System.Reflection.MethodBase.GetCurrentMethod().Name, Ex);
            }
        }

        /// <summary>
        /// Providing the values to the product control list box on window load
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Window_Loaded(Object sender, RoutedEventArgs e)
        {
            try
            {
                //to refresh the toogle button content 
                var prCtrl = new ProductViewModel(); 
                ProductListBox.ItemsSource = prCtrl.Products;
                // Apply must store the list the check boxes edit.
                _viewModel = prCtrl;
                WinCheckUpdate.SetWindowToBottomRightOfScreen();
                WinCheckUpdate.Topmost = true;
            }
            catch (Exception ex)
            {
                Logger.LogException(CLASSNAME, System.Reflection.MethodBase.GetCurrentMethod().Name, ex);
            }
        }

        /// <summary>
        /// To get the paused toggle buttons and apply button click event
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnApply_Click(Object sender, RoutedEventArgs e)
        {
            try
            {
                _viewModel.ApplyOptions();
                // Hide rather than Close, so the window object and its view model remain after
                // applying.
                Hide();
            }
            catch (Exception ex)
            {
                Logger.LogException(CLASSNAME, System.Reflection.MethodBase.GetCurrentMethod().Name, ex);
            }
        }

        /// <summary>
        /// Event Handler for Hyperlink Ctlick; Return to Menu window
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void hlnReturnToMenu_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                ViewUpdatesWindow viewupdatewin = new ViewUpdatesWindow();
                // The menu window is bound to the same shared instance its constructor already
                // uses.
                viewupdatewin.DataContext = ViewUpdateViewModel.GetInstance;
                viewupdatewin.Show();
                this.Close();
            }
            catch (Exception ex)
            {
                Logger.LogException(CLASSNAME, System.Reflection.MethodBase.GetCurrentMethod().Name, ex);
            }
        }

        /// <summary>
        /// Event Handler for Deactivated; Make the Window disappear
        /// </summary>
        private void WinCheckUpdate_Deactivated(object sender, EventArgs e)
        {
            try
            {
                Hide();
                Close();
            }
            catch (Exception ex)
            {
                Logger.LogException(CLASSNAME, System.Reflection.MethodBase.GetCurrentMethod().Name, ex);
            }
        }

        /// <summary>
        /// Event Handler for LayoutUpdated; Bold and Highlight "for" in "Telbeno® for Microsoft Office®"
        /// </summary>
        private void ListBox_LayoutUpdated(object sender, EventArgs e)
        {
            foreach (var item in this.ProductListBox.Items)
            {
                // Containers exist only for realised items; unrealised ones return null and are
                // skipped.
                ListBoxItem myListBoxItem = this.ProductListBox.ItemContainerGenerator.ContainerFromItem(item) as ListBoxItem;
                if (myListBoxItem != null)
                {
                    ContentPresenter contentPresenter = HighlightText.FindVisualChild<ContentPresenter>(myListBoxItem);
                    // Assumes every item template contains a TextBlock named tblCheckBox;
                    // otherwise this throws and is not caught here.
                    TextBlock tblCheckBox = (TextBlock)(contentPresenter.ContentTemplate.FindName("tblCheckBox", contentPresenter));
                    // Only this exact product title has its "for" emphasised; every other entry is
                    // left as is.
                    if (tblCheckBox.Text.ToString() == "Telbeno® for Microsoft Office®")
                    {
                        HighlightText.BoldOrHighlightText(tblCheckBox, "for", false);
                    }
                }
            }
        }

        #endregion
    }
}
