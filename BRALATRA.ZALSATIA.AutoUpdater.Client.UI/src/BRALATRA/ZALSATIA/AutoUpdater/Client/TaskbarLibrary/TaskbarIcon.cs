using System;
using System.Windows;
using System.Windows.Controls.Primitives;
using System.Windows.Forms;

namespace BRALATRA.ZALSATIA.AutoUpdater.Client.TaskbarLibrary
{
    /// <summary>
    /// The updater's notification-area icon: shows Icon and ToolTipText in the tray, opens
    /// ContextMenu on a right click and shows balloon tips, reporting their click and close.
    /// </summary>
    public class TaskbarIcon : FrameworkElement, IDisposable
    {
        private readonly NotifyIcon notifyIcon = new NotifyIcon();

        public event RoutedEventHandler TrayBalloonTipClicked;
        public event RoutedEventHandler TrayBalloonTipClosed;

        public TaskbarIcon()
        {
            notifyIcon.BalloonTipClicked += (s, e) => TrayBalloonTipClicked?.Invoke(this, new RoutedEventArgs());
            notifyIcon.BalloonTipClosed += (s, e) => TrayBalloonTipClosed?.Invoke(this, new RoutedEventArgs());
            notifyIcon.MouseUp += OnTrayMouseUp;
            notifyIcon.Visible = true;
        }

        public System.Drawing.Icon Icon
        {
            get { return notifyIcon.Icon; }
            set { notifyIcon.Icon = value; }
        }

        /// <summary>
        /// The tray keeps at most 63 characters of a tooltip.
        /// </summary>
        public string ToolTipText
        {
            get { return notifyIcon.Text; }
            set { notifyIcon.Text = value != null && value.Length > 63 ? value.Substring(0, 63) : value; }
        }

        /// <summary>
        /// Shows a balloon over the tray icon; the tray draws the icon itself, so the given icon
        /// only decides that an information balloon is shown.
        /// </summary>
        public void ShowBalloonTip(string title, string message, System.Drawing.Icon icon)
        {
            notifyIcon.ShowBalloonTip(10000, title, message, icon != null ? ToolTipIcon.Info : ToolTipIcon.None);
        }

        private void OnTrayMouseUp(object sender, MouseEventArgs e)
        {
            if (e.Button == MouseButtons.Right && ContextMenu != null)
            {
                ContextMenu.Placement = PlacementMode.MousePoint;
                ContextMenu.IsOpen = true;
            }
        }

        public void Dispose()
        {
            notifyIcon.Dispose();
        }
    }
}
