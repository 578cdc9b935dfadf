/*
 * Opens the search panel for an Office window by looking up the window's wrapper, marking it open,
 * handing a SearchRhp that carries the menu to the window's message UI, then showing the task
 * pane. Service and null-reference failures are shown to the user and logged, and other exceptions
 * propagate.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using Telbeno.Zalsatia.ExceptionHandler;
using Telbeno.Zalsatia.Logger;
using System.Xml.XPath;
using Telbeno.Zalsatia.Common;
using Font = System.Drawing.Font;
using Rectangle = System.Drawing.Rectangle;
using Telbeno.Zalsatia.Dialogs;
using Exception = System.Exception;

namespace Telbeno.Zalsatia.Ribbon.RibbonActions
{
    public class ShowSearchMenu
    {
        public  void Execute(object activeWindow, SearchMenu searchMenu,
            Client.OfficeWindowManager Manager)
        {
            // A null window means nothing is opened and nothing is reported.
            if (activeWindow == null)
            {
                return;
            }
            IOfficeWindow currentWind = null;
            try
            {
                currentWind = Manager.GetOfficeWindow(activeWindow, false);

                currentWind.IsClosed = false;
                SearchRhp sh = new SearchRhp {SearchMenu = searchMenu};
                // The pane's visibility is read here, before ShowCustomTaskPane runs, so the
                // message UI sees the state from before the pane is shown.
                currentWind.MessageManagerUI.OpenSearchRhp(currentWind.Pane.Visible, PreferenceCallerType.searchMenu, sh);

                currentWind.ShowCustomTaskPane();
            }
            catch (TelbenoServiceException exp)
            {
                // While a progress bar is up, the error goes into its text instead of a modal box.
                if (!ProgressBarStatus.IsShowing)
                {
                    MessageBox.Show(exp.Message, CommonFunctions.GetFromResource("ZalsaRenCaption"), MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
                else
                {
                    ProgressBarStatus.ProgressMessageText = exp.Message;
                }
                AddInTrace.WriteException(exp);
            }
            catch (NullReferenceException exp)
            {
                if (!ProgressBarStatus.IsShowing)
                {
                    // The box shows a generic resource text, while the progress text gets the raw
                    // exception message.
                    MessageBox.Show(CommonFunctions.GetFromResource("PrecedentError"), CommonFunctions.GetFromResource("ZalsaRenCaption"), MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
                else
                {
                    ProgressBarStatus.ProgressMessageText = exp.Message;
                }
                AddInTrace.WriteException(exp);
            }
            catch (TelbenoAuthenticationException)
            {
                // A fresh exception is thrown, so the caught one's message and stack trace are not
                // carried forward.
                throw new TelbenoAuthenticationException();
            }
            catch
            {
                throw;
            }
        }
    }

}
