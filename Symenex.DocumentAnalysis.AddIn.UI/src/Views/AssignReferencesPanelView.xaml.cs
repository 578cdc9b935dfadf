/*
 * Code-behind for a panel whose combo box shows a references hierarchy in its drop-down and keeps
 * that drop-down open while the user clicks inside it. A preview mouse-down records whether the
 * click landed in the hierarchy view. When the drop-down closes, it is reopened if that flag is
 * set and this process owns the foreground window; otherwise a bubbling ComboClosed event is
 * raised. Opening raises ComboOpened, and the view model's ItemAssigned event clears the flag and
 * closes the drop-down.
 */
using System;
using System.Diagnostics;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Symenex.DocumentAnalysis.AddIn.UI.ViewModels;
using Symenex.DocumentAnalysis.AnalysisClient.Word.WindowsApi;
using Button = System.Windows.Controls.Button;
using UserControl = System.Windows.Controls.UserControl;

namespace Symenex.DocumentAnalysis.AddIn.UI.Views
{
    /// <summary>
    /// Interaction logic for AssignReferencesPanelView.xaml
    /// </summary>
    public partial class AssignReferencesPanelView
    {
        /// <summary>
        /// Constructor
        /// </summary>
        public AssignReferencesPanelView()
        {
            this.InitializeComponent();
            // The view model is read on Loaded because the inherited DataContext may not be set
            // yet in the constructor; the weak subscription means the view model's event does not
            // keep this view alive.
            this.Loaded += (sender, args) =>
            {
                var viewModel = this.DataContext as AssignReferencesPanelViewModel;
                if (viewModel != null)
                {
                    WeakEventManager<AssignReferencesPanelViewModel, EventArgs>.AddHandler(viewModel, "ItemAssigned", OnItemAssigned);
                }
            };
        }

        /// <summary>
        /// Set by each preview mouse-down inside the combo box and read when the drop-down closes
        /// to decide whether to reopen it.
        /// </summary>
        private bool _isClickedInsidePopup;
        /// <summary>
        /// Zero means the id has not been read yet, so the getter below fetches it on first use and
        /// then reuses it.
        /// </summary>
        private int _currentProcessId;

        private int CurrentProcessId
        {
            get
            {
                if (_currentProcessId == 0)
                {
                    _currentProcessId = Process.GetCurrentProcess().Id;
                }

                return _currentProcessId;
            }
        }

        /// <summary>
        /// Handles item assigned
        /// </summary>
        /// <param name="sender">a sender</param>
        /// <param name="eventArgs">the arguments</param>
        private void OnItemAssigned(object sender, EventArgs eventArgs)
        {
            // Dispatcher.Invoke runs this on the UI thread whatever thread raises ItemAssigned;
            // the flag is cleared before closing so the DropDownClosed handler does not reopen the
            // list.
            this.Dispatcher.Invoke(() =>
            {
                this._isClickedInsidePopup = false;
                this.MyComboBox.IsDropDownOpen = false;
            });
        }

        /// <summary>
        /// Handles toggle button clicks
        /// </summary>
        /// <param name="sender">a sender</param>
        /// <param name="e">the arguments</param>
        public void ToggleButton_OnClick(object sender, RoutedEventArgs e)
        {
            // The wait cursor is set only when opening, and the saved cursor is restored right
            // after IsDropDownOpen is set, so it shows only while the opening is processed.
            var orignalMouseCursor = Mouse.OverrideCursor;
            var isOpen = !this.MyComboBox.IsDropDownOpen;
            if (isOpen)
            {
                Mouse.OverrideCursor = Cursors.Wait;
            }
            this.MyComboBox.IsDropDownOpen = isOpen;
            Mouse.OverrideCursor = orignalMouseCursor;

        }

        // FYI: This is needed to receive SelectionChanged and PropertyChanged events from ComboBox.
        // Apparently the there is a keyboard input focus issue when ComboBox opens. See https://support.microsoft.com/en-us/kb/933085/en-au for a definition.
        private void Selector_OnSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Marking the selection change handled stops it from bubbling further up the tree.
            e.Handled = true;
        }

        private void Combobox_OnPreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Down || e.Key == Key.Right)
            {
                // Caret does not move when we use Down key to move to next item in tab control.
                e.Handled = true;
            }
        }

        private void ComboBox_OnPreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            // True only when the event source is the ReferencesHierarchyView; any other mouse-down
            // inside the combo box resets it to false.
            this._isClickedInsidePopup = e.Source is ReferencesHierarchyView;
        }

        private void ComboBox_OnDropDownClosedownClosed(object sender, EventArgs e)
        {
            var comboBox = sender as ComboBox;
            if (comboBox != null)
            {
                // Requiring the foreground window to belong to this process keeps a close that
                // happens while another application is in front from reopening the list.
                if (this._isClickedInsidePopup && this.ApplicationIsActivated())
                {
                    comboBox.IsDropDownOpen = true;
                }

                // Checked after the possible reopen, so ComboClosed is raised only when the
                // drop-down actually stays closed.
                if (!comboBox.IsDropDownOpen)
                {
                    this.RaiseComboClosedEvent();
                }
            }
        }

        private void ComboBox_OnDropDownOpened(object sender, EventArgs e)
        {
            this.RaiseComboOpenedEvent();
        }

        /// <summary>
        /// Compares the process that owns the foreground window with this process; returns false
        /// when no window is in the foreground or when any call throws.
        /// </summary>
        private bool ApplicationIsActivated()
        {
            try
            {
                // retrieves the foreground window handle
                var activeWindowHandle = WinApi.GetForegroundWindow();

                //no window is currently activated
                if (activeWindowHandle == 0)
                {
                    return false;
                }

                var processId = this.CurrentProcessId;

                int activeProcId;
                // Only the owning process id written to activeProcId is used; the call's return
                // value is ignored.
                WinApi.GetWindowThreadProcessId(new IntPtr(activeWindowHandle), out activeProcId);

                return activeProcId == processId;
            }
            catch (Exception)
            {
                return false;
            }
        }
        /// <summary>
        /// Bubbling routed event raised each time the drop-down opens, so ancestor elements can
        /// react to it.
        /// </summary>
        public static readonly RoutedEvent ComboOpenedEvent =
                                                               EventManager.RegisterRoutedEvent("ComboOpened",
                                                                                                RoutingStrategy.Bubble,
                                                                                                typeof (RoutedEventHandler),
                                                                                                typeof (AssignReferencesPanelView));

        public event RoutedEventHandler ComboOpened
        {
            add { AddHandler(ComboOpenedEvent, value); }
            remove { RemoveHandler(ComboOpenedEvent, value); }
        }

        private void RaiseComboOpenedEvent()
        {
            var newEventArgs = new RoutedEventArgs(ComboOpenedEvent);
            RaiseEvent(newEventArgs);
        }

        /// <summary>
        /// Bubbling counterpart raised only when the drop-down closes and is not reopened.
        /// </summary>
        public static readonly RoutedEvent ComboClosedEvent =
                                                               EventManager.RegisterRoutedEvent("ComboClosed",
                                                                                                RoutingStrategy.Bubble,
                                                                                                typeof (RoutedEventHandler),
                                                                                                typeof (AssignReferencesPanelView));

        public event RoutedEventHandler ComboClosed
        {
            add { AddHandler(ComboClosedEvent, value); }
            remove { RemoveHandler(ComboClosedEvent, value); }
        }

        private void RaiseComboClosedEvent()
        {
            var newEventArgs = new RoutedEventArgs(ComboClosedEvent);
            RaiseEvent(newEventArgs);
        }
    }
}
