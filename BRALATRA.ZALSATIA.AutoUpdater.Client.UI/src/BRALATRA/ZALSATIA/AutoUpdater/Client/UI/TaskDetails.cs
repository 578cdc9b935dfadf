/*
 * Keeps a system tray icon that checks for updates in the background, at startup, on a repeating
 * timer and on demand from its context menu. Each check replaces any earlier BackgroundWorker,
 * whose DoWork asks the shared ViewUpdateViewModel singleton to look for updates. When the worker
 * completes, SetUpdateDetails runs on the UI thread and shows a balloon or swaps the icon
 * depending on whether the view model holds products. The isManualCheck flag is shared across
 * these steps: a menu-triggered check sets it, and the "no products" or error balloon is shown
 * only while it is set, which then clears it. Tooltip changes raised by the view model arrive
 * through UpdateTooltip, which also picks the icon.
 */
using BRALATRA.ZALSATIA.AutoUpdater.Client.TaskbarLibrary;
using BRALATRA.ZALSATIA.AutoUpdater.Client.UI.Properties;
using BRALATRA.ZALSATIA.AutoUpdater.Client.Utilities;
using BRALATRA.ZALSATIA.AutoUpdater.Instrumentation;
using BRALATRA.ZALSATIA.AutoUpdater.Instrumentation.Entities;
using System;
using System.ComponentModel;
using System.Reflection;
using System.ServiceModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using Timer = System.Timers.Timer;
using BRALATRA.ZALSATIA.AutoUpdater.Client.UI.ViewModel;
using System.Net;

namespace BRALATRA.ZALSATIA.AutoUpdater.Client.UI
{
	public class TaskDetails : Window
	{
		TaskbarIcon AutoUpdaterIcon;
		bool bIsFalse;
		/// <summary>
		/// Set by the "Check for new updates" menu item. Cleared only after a "no products" or
		/// error balloon has been shown, so scheduled checks stay silent about those outcomes.
		/// </summary>
		bool isManualCheck;
		/// <summary>
		/// Repeating timer that starts a scheduled update check on every tick.
		/// </summary>
		Timer UpdateCheckTimer;
		/// <summary>
		/// The only live worker. GetLNUpdates disposes it and replaces it on each check.
		/// </summary>
		BackgroundWorker backgroundWorker;

        /// <summary>
        /// Written as the class name in every exception entry this class logs.
        /// </summary>
        private const string CLASSNAME = "MainWindow";

		public TaskDetails()
		{
			try
			{
				// Interval in minutes: the config value takes precedence, then the stored single
				// value item, else 2880 minutes (two days). If a value is non-numeric,
				// double.Parse throws before the icon or timer is created, and the catch only logs
				// it.
				String setValue = CommonFunction.GetSingleValueItem("UpdaterFrequencyTime");
				string configValue = CommonFunction.GetConfigValue("UpdaterFrequencyTime");
				double val = !string.IsNullOrEmpty(configValue)
					? double.Parse(configValue) : !string.IsNullOrEmpty(setValue) ? double.Parse(setValue) : 2880;
				AutoUpdaterIcon = new TaskbarIcon();
				SetAutoUpdaterIcon();
				ViewUpdateViewModel viewModal = ViewUpdateViewModel.GetInstance;
				// The view model raises this event to change the tray tooltip and icon. The
				// handler may run on a non-UI thread.
				viewModal.UpdateTooltip += new ViewUpdateViewModel.TooltipUpdaterHandler(this.UpdateTooltip);
				// Minutes are converted to milliseconds, e.g. the default 2880 gives 172,800,000
				// ms.
				UpdateCheckTimer = new Timer(60000 * val);
				UpdateCheckTimer.Enabled = true;
				UpdateCheckTimer.AutoReset = true;
				// Runs one check at startup instead of waiting a full interval for the first tick.
				GetLNUpdates();
				// No SynchronizingObject is set, so Elapsed fires on a thread-pool thread. The
				// worker's completion can therefore arrive off the UI thread, which is why the
				// handlers check Dispatcher access.
				UpdateCheckTimer.Elapsed += new System.Timers.ElapsedEventHandler(scheduled_check);
				UpdateCheckTimer.Start();
			}
			catch (Exception e)
			{
				Logger.LogException(CLASSNAME, MethodBase.GetCurrentMethod().Name, e);
			}
		}

		/// <summary>
		/// Releases the tray icon when this window is finalized.
		/// </summary>
		~TaskDetails()
		{
			AutoUpdaterIcon.Dispose();
		}

		private void SetAutoUpdaterIcon()
		{
			try
			{
				AutoUpdaterIcon.ToolTipText = Properties.Resources.DefaultTooltip;
				AutoUpdaterIcon.TrayBalloonTipClicked += new RoutedEventHandler(OnBalloonClickedEvent);
				AutoUpdaterIcon.TrayBalloonTipClosed += TrayBalloonTipClosedEvent;
				// Starts with the "updates" icon. SetUpdateDetails and UpdateTooltip switch it
				// later.
				System.IntPtr Hicon = Properties.Resources.UpdaterIcon.Handle;
				AutoUpdaterIcon.Icon = System.Drawing.Icon.FromHandle(Hicon);
				AutoUpdaterIcon.ContextMenu = GetContextMenu();
				// The menu is rebuilt every time it opens, so each opening gets fresh items with
				// their handlers attached.
				AutoUpdaterIcon.ContextMenuOpening += new ContextMenuEventHandler(icon_ContextMenuOpening);
			}
			catch (Exception e)
			{
				Logger.LogException(CLASSNAME, MethodBase.GetCurrentMethod().Name, e);
			}
		}

		private void icon_ContextMenuOpening(object sender, ContextMenuEventArgs e)
		{
			AutoUpdaterIcon.ContextMenu = GetContextMenu();
		}

		/// <summary>
		/// Builds four resource-labelled items, separated by separators, all routed to _menu_Click.
		/// </summary>
		private ContextMenu GetContextMenu()
		{
			ContextMenu taskbarContextMenu = new ContextMenu();
			try
			{
				taskbarContextMenu.Width = 200;
				taskbarContextMenu.Items.Add(setMenu(Properties.Resources.CheckUpdate));
				taskbarContextMenu.Items.Add(new Separator());
				taskbarContextMenu.Items.Add(setMenu(Properties.Resources.viewupdate));
				taskbarContextMenu.Items.Add(new Separator());
				taskbarContextMenu.Items.Add(setMenu(Properties.Resources.OptionsMenuItem));
				taskbarContextMenu.Items.Add(new Separator());
				taskbarContextMenu.Items.Add(setMenu(Properties.Resources.Exit));
			}
			catch (Exception e)
			{
				Logger.LogException(CLASSNAME, MethodBase.GetCurrentMethod().Name, e);
			}
			return taskbarContextMenu;
		}

		/// <summary>
		/// Creates one 23-pixel-high Segoe UI item that turns bold while hovered and dispatches its
		/// click on its header text.
		/// </summary>
		private MenuItem setMenu(string Header)
		{
			MenuItem _menu = new MenuItem();
			try
			{
				_menu.Header = Header;
				_menu.Height = 23;
				_menu.FontFamily = new FontFamily("Segoe UI");
				_menu.Click += new RoutedEventHandler(_menu_Click);
				_menu.MouseEnter += new System.Windows.Input.MouseEventHandler(menuEnter);
				_menu.MouseLeave += new System.Windows.Input.MouseEventHandler(menuLeave);
			}
			catch (Exception e)
			{
				Logger.LogException(CLASSNAME, MethodBase.GetCurrentMethod().Name, e);
			}
			return _menu;
		}

		private void _menu_Click(object sender, RoutedEventArgs e)
		{
			try
			{
				// The header text is the only key used to decide which action runs.
				string Header = ((System.Windows.Controls.MenuItem)sender).Header.ToString();

				InstrumentationData instrumentationData = new InstrumentationData();
				// Logs a usage event named "AutoUpdater:" plus the header before acting on it.
				instrumentationData = InstrumentationHelper.PrepareInstrumentationData("AutoUpdater:" + Header.ToString(), null, null, null, null, null, null, null);
				if (instrumentationData != null) Instrumentation.Instrumentation.Current.InstrumentLog(instrumentationData);

				// The cases are English literals. A resource header that differs from them falls
				// to default and does nothing.
				switch (Header)
				{
					case "Review available updates":
						ViewUpdateViewModel viewModal = ViewUpdateViewModel.GetInstance;
						ViewUpdatesWindow ViewUpdateWindow = new ViewUpdatesWindow();
						ViewUpdateWindow.DataContext = viewModal;
						ViewUpdateWindow.Show();
						break;
					case "Check for new updates":
						// Set before starting the worker so its result or error is reported in a
						// balloon.
						isManualCheck = true;
						GetLNUpdates();
						break;
					case "Options":
						CheckUpdatesWindow chkWindow = new CheckUpdatesWindow();
						chkWindow.Show();
						break;
					case "Exit":
						Application.Current.Shutdown();
						break;
					default:
						break;
				}
			}
			catch (Exception ex)
			{
				ex.ToString();
				Logger.LogException(CLASSNAME, MethodBase.GetCurrentMethod().Name, ex);
				// Unlike the other handlers, this one rethrows after logging, so the exception
				// propagates out of the click handler.
				throw;
			}
		}

		private void menuEnter(object sender, System.Windows.Input.MouseEventArgs e)
		{
			try
			{
				((System.Windows.Controls.MenuItem)sender).FontWeight = FontWeights.Bold;
			}
			catch (Exception er)
			{
				Logger.LogException(CLASSNAME, MethodBase.GetCurrentMethod().Name, er);
			}
		}

		private void menuLeave(object sender, System.Windows.Input.MouseEventArgs e)
		{
			try
			{
				((System.Windows.Controls.MenuItem)sender).FontWeight = FontWeights.Normal;
			}
			catch (Exception er)
			{
				Logger.LogException(CLASSNAME, MethodBase.GetCurrentMethod().Name, er);
			}
		}

		private void TrayBalloonTipClosedEvent(object sender, RoutedEventArgs e)
		{
			bIsFalse = false;
		}

		/// <summary>
		/// Each balloon click opens a new window bound to the same singleton view model, as the
		/// "Review available updates" item does.
		/// </summary>
		private void OnBalloonClickedEvent(object sender, RoutedEventArgs e)
		{
			ViewUpdateViewModel viewModal = ViewUpdateViewModel.GetInstance;
			ViewUpdatesWindow ViewUpdateWindow = new ViewUpdatesWindow();
			ViewUpdateWindow.DataContext = viewModal;
			ViewUpdateWindow.Show();
		}

		/// <summary>
		/// Timer tick on a pool thread: starts a background check and keeps the timer running.
		/// </summary>
		void scheduled_check(object sender, System.Timers.ElapsedEventArgs e)
		{
			try
			{
				GetLNUpdates();
				UpdateCheckTimer.Start();
			}
			catch (Exception te)
			{
				Logger.LogException(CLASSNAME, MethodBase.GetCurrentMethod().Name, te);
			}
		}

        /// <summary>
        /// Requests cancellation of the previous worker if it supports it, then disposes it and
        /// drops the reference so a new worker can replace it.
        /// </summary>
        private void ClearBackgroundWorker()
        {
            try
            {
                if (backgroundWorker != null)
                {
                    if (backgroundWorker.WorkerSupportsCancellation)
                    {
                        backgroundWorker.CancelAsync();
                    }
                    backgroundWorker.Dispose();
                    backgroundWorker = null;
                }
            }
            catch (Exception ex)
            {
                Logger.LogException(CLASSNAME, MethodBase.GetCurrentMethod().Name, ex);
            }
        }

        /// <summary>
        /// Starts a fresh worker whose DoWork queries for updates and whose completion updates the
        /// tray.
        /// </summary>
        private void GetLNUpdates()
		{
			try
			{
                ClearBackgroundWorker();

                backgroundWorker = new BackgroundWorker();
				backgroundWorker.WorkerSupportsCancellation = true;
				backgroundWorker.DoWork += new DoWorkEventHandler(t_GetUpdate);
				backgroundWorker.RunWorkerCompleted += new RunWorkerCompletedEventHandler(t_GetUpdateCompleted);
				backgroundWorker.RunWorkerAsync();
			}
			catch (Exception error)
			{
				Logger.LogException(CLASSNAME, MethodBase.GetCurrentMethod().Name, error);
			}
		}

        #region BackgroundWorker methods

        /// <summary>
        /// Runs on the worker thread. Timeout, communication and web errors are turned into a
        /// balloon through ShowErrorMessage, and anything else is only logged. Because every
        /// exception is caught here, the completion handler sees no Error and still calls
        /// SetUpdateDetails.
        /// </summary>
        private void t_GetUpdate(object sender, DoWorkEventArgs e)
		{
			try
			{
				ViewUpdateViewModel.GetInstance.CheckForUpdateAvailable();
			}
			catch (TimeoutException ex)
			{
				ex.ToString();
				ShowErrorMessage(Properties.Resources.TimeoutError);
			}
			catch (CommunicationException ex)
			{
				ex.ToString();
				ShowErrorMessage(Properties.Resources.CommunicationError);
			}
			catch (WebException ex)
			{
				ex.ToString();
				ShowErrorMessage(Properties.Resources.CommunicationError);
			}
			catch (Exception er)
			{
				Logger.LogException(CLASSNAME, MethodBase.GetCurrentMethod().Name, er);
			}
		}

		/// <summary>
		/// Logs a worker error if one escaped DoWork. Otherwise it hands off to SetUpdateDetails on
		/// the UI thread.
		/// </summary>
		private void t_GetUpdateCompleted(object sender, RunWorkerCompletedEventArgs e)
		{
			try
			{
				if (e.Error != null)
				{
					Logger.LogException(CLASSNAME, MethodBase.GetCurrentMethod().Name, e.Error);
				}
				else
				{
					// Completion raised from a timer-started worker is not on the UI thread, so
					// the call is marshalled through the Dispatcher.
					if (!Dispatcher.CheckAccess())
					{
						Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal,
						   new Action(() =>
						   {
							   SetUpdateDetails();
						   }));
					}
					else
					{
						SetUpdateDetails();
					}
				}
			}
			catch (Exception ex)
			{
				Logger.LogException(CLASSNAME, MethodBase.GetCurrentMethod().Name, ex);
			}
		}

		/// <summary>
		/// Must run on the UI thread. It reads the view model's product list filled by the last
		/// check.
		/// </summary>
		private void SetUpdateDetails()
		{
			try
			{
				ViewUpdateViewModel viewModal = ViewUpdateViewModel.GetInstance;
				// When products are found, the balloon is shown whether or not the check was
				// manual. isManualCheck is left unchanged in this branch.
				if (viewModal.Products != null && viewModal.Products.Count > 0)
				{
					bIsFalse = false;
					AutoUpdaterIcon.ShowBalloonTip(Properties.Resources.ToolTipTitle,
						Properties.Resources.ToolTipMsgProd, AutoUpdaterIcon.Icon);
				}
				else
				{
					// With no products, the icon changes to the plain update manager icon.
					System.IntPtr Hicon = Properties.Resources.Icon_UpdateManager_16.Handle;
					AutoUpdaterIcon.Icon = System.Drawing.Icon.FromHandle(Hicon);
					// After an error balloon, ShowErrorMessage has already cleared the flag, so no
					// second "no products" balloon follows.
					if (isManualCheck)
					{
						bIsFalse = false;
						AutoUpdaterIcon.ShowBalloonTip(Properties.Resources.ToolTipTitle, Properties.Resources.ToolTipMsgNoProd, AutoUpdaterIcon.Icon);
						isManualCheck = false;
					}
				}
			}
			catch (Exception e)
			{
				Logger.LogException(CLASSNAME, MethodBase.GetCurrentMethod().Name, e);
			}
		}
        #endregion

        /// <summary>
        /// Re-reads the ToolTip binding on the sender so the tooltip shows the current source
        /// value. Senders that are not DependencyObjects are ignored.
        /// </summary>
        private void _ToolTipOprning(object sender, ToolTipEventArgs e)
		{

			DependencyObject source = sender as DependencyObject;
			if (source == null)
				return;

			System.Windows.Data.BindingExpression exp = System.Windows.Data.BindingOperations.GetBindingExpression(source, ToolTipProperty);

			if (exp != null) exp.UpdateTarget();

		}

		/// <summary>
		/// Copies the view model's tooltip to the tray icon, on the UI thread if the caller isn't
		/// on it.
		/// </summary>
		public void UpdateTooltip(ViewUpdateViewModel obj, EventArgs e)
		{
			try
			{
				if (!Dispatcher.CheckAccess())
				{
					Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal,
						   new Action(() =>
						   {
							   AutoUpdaterIcon.ToolTipText = obj.Tooltip;
							   // Any tooltip other than the default text selects the updater icon.
							   // The default text selects the plain update manager icon.
							   if (obj.Tooltip != Properties.Resources.DefaultTooltip)
							   {
								   System.IntPtr Hicon = Properties.Resources.UpdaterIcon.Handle;
								   AutoUpdaterIcon.Icon = System.Drawing.Icon.FromHandle(Hicon);
							   }
							   else
							   {
								   System.IntPtr Hicon = Properties.Resources.Icon_UpdateManager_16.Handle;
								   AutoUpdaterIcon.Icon = System.Drawing.Icon.FromHandle(Hicon);
							   }
						   }));
				}
				else
				{
					AutoUpdaterIcon.ToolTipText = obj.Tooltip;
					if (obj.Tooltip != Properties.Resources.DefaultTooltip)
					{
						System.IntPtr Hicon = Properties.Resources.UpdaterIcon.Handle;
						AutoUpdaterIcon.Icon = System.Drawing.Icon.FromHandle(Hicon);
					}
					else
					{
						System.IntPtr Hicon = Properties.Resources.Icon_UpdateManager_16.Handle;
						AutoUpdaterIcon.Icon = System.Drawing.Icon.FromHandle(Hicon);
					}
				}
			}
			catch (Exception er)
			{
				Logger.LogException(CLASSNAME, MethodBase.GetCurrentMethod().Name, er);
			}
		}

		/// <summary>
		/// Called from the worker thread, so it marshals to the UI thread. It shows the message
		/// only for a manual check and then clears the flag.
		/// </summary>
		public void ShowErrorMessage(string _tooltip)
		{
			try
			{
				if (!Dispatcher.CheckAccess())
				{
					Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal,
						   new Action(() =>
						   {
							   if (isManualCheck)
							   {
								   bIsFalse = false;
								   AutoUpdaterIcon.ShowBalloonTip(Properties.Resources.ToolTipTitle, _tooltip, AutoUpdaterIcon.Icon);
								   isManualCheck = false;
							   }
						   }));
				}
				else
				{
					if (isManualCheck)
					{
						bIsFalse = false;
						AutoUpdaterIcon.ShowBalloonTip(Properties.Resources.ToolTipTitle, _tooltip, AutoUpdaterIcon.Icon);
						isManualCheck = false;
					}
				}
			}
			catch (Exception er)
			{
				Logger.LogException(CLASSNAME, MethodBase.GetCurrentMethod().Name, er);
			}
		}
	}
}
