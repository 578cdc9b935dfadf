using System.Linq;
using System.Windows.Forms;
using Telbeno.Zalsatia.Helper;

namespace Telbeno.Zalsatia.Dialogs
{
    /// <summary>
    /// The progress screen's state for the ribbon: whether a progress screen is up, and the error
    /// message kept to show once the screen is closed.
    /// </summary>
    public static class ProgressBarStatus
    {
        public static string ProgressMessageText { get; set; }

        public static bool IsShowing
        {
            get { return Application.OpenForms.OfType<ProgressForm>().Any(form => form.Visible); }
        }
    }
}
