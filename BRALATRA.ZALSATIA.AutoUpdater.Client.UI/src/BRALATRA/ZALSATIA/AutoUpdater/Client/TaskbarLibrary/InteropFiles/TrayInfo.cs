using System.Windows.Forms;

namespace BRALATRA.ZALSATIA.AutoUpdater.Client.TaskbarLibrary.InteropFiles
{
    /// <summary>
    /// A screen position in pixels.
    /// </summary>
    public struct Point
    {
        public int X;
        public int Y;
    }

    /// <summary>
    /// Where the notification area is: the bottom-right corner of the primary screen's work area,
    /// that is next to the tray for a bottom or right taskbar.
    /// </summary>
    public static class TrayInfo
    {
        public static Point GetTrayLocation()
        {
            System.Drawing.Rectangle workArea = Screen.PrimaryScreen.WorkingArea;
            return new Point { X = workArea.Right, Y = workArea.Bottom };
        }
    }
}
