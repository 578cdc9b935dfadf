using System.Windows.Forms;

namespace Telbeno.Zalsatia.Word
{
    /// <summary>The mouse state read when the selection changes: a link is followed only when the left button made the selection.</summary>
    internal static class WindowsHooks
    {
        public static bool IsLeftClicked
        {
            get { return (Control.MouseButtons & MouseButtons.Left) == MouseButtons.Left; }
        }
    }
}
