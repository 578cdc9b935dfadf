using System.Windows.Forms;

namespace Telbeno.Zalsatia.Ribbon
{
    public static class DialogService
    {
        /// <summary>
        /// Extention to Messagebox show method to set Owner as ZALSATIA main window and avoids raising the 
        /// Word main window before Messagebox close event.
        /// </summary>
        /// <param name="errorMessage">error message</param>
        /// <param name="caption">title caption</param>
        /// <param name="button">message dialog buttons</param>
        /// <param name="icon">message box icon</param>
        public static DialogResult ShowDialog(string errorMessage, string caption, MessageBoxButtons button, MessageBoxIcon icon)
        {
            // Wraps the host process's main window handle so the message box is owned by that
            // window rather than appearing unowned.
            NativeWindow win = new NativeWindow();
            System.Diagnostics.Process currentProcess = System.Diagnostics.Process.GetCurrentProcess();
            win.AssignHandle(currentProcess.MainWindowHandle);
            DialogResult result = MessageBox.Show(win, errorMessage, caption, button, icon, MessageBoxDefaultButton.Button1, (MessageBoxOptions)0);
            // Detaches the wrapper without destroying the host window; the handle belongs to the
            // host, not to this class.
            win.ReleaseHandle();
            return result;
        }
    }
}
