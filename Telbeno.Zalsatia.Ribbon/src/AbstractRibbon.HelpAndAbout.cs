/*
 * Handles the Help and About ribbon buttons and offers a static helper that opens a PDF in an
 * external viewer. OnHelpClick shows one shared HelpForm as a modal dialog, creating and
 * initialising it on the first click and reusing it afterwards, and logs an instrumentation event
 * for each click. Outside Outlook it uses the office window's IsProcessing flag as a busy guard:
 * the flag is set before the dialog and cleared after it closes or in the null-argument and
 * null-reference handlers. OnAboutClick opens a configured URL only after the client facade's
 * check passes, and rewrites the URL for SAML sign-in when a SAML auth file is found.
 */
using System;
using System.Diagnostics;
using System.Runtime.CompilerServices;
using System.Windows.Forms;
using Word = Microsoft.Office.Interop.Word;
using Excel = Microsoft.Office.Interop.Excel;
using Outlook = Microsoft.Office.Interop.Outlook;
using PowerPoint = Microsoft.Office.Interop.PowerPoint;
using Office = Microsoft.Office.Core;
using Telbeno.Zalsatia.Common;
using Telbeno.Zalsatia.Logger;
using Telbeno.Zalsatia.Dialogs;
using Telbeno.Zalsatia.Diagnostics.Service;
using Telbeno.Zalsatia.Helper;
using System.Diagnostics.CodeAnalysis;
using Telbeno.Zalsatia.Client;

namespace Telbeno.Zalsatia.Ribbon
{
    public abstract partial class AbstractRibbon : IDisposable
    {
        [SuppressMessage("Microsoft.Interoperability", "CA1407:AvoidStaticMembersInComVisibleTypes")]
        public static void StartPDF(object objFileName)
        {
            try
            {
                if (objFileName == null)
                {
                    return;
                }
                string fname = objFileName.ToString();
                ProcessStartInfo psi = new ProcessStartInfo();
                // The path is built by plain concatenation, so InstallLocation must already end
                // with a path separator.
                psi.FileName = PDFManager.InstallLocation + "NPDFAssist.exe";
                // The quotes keep spaces in the file name intact; for C:\My Docs\a.pdf the
                // arguments become -o1 "C:\My Docs\a.pdf".
                psi.Arguments = "-o1 " + "\"" + fname + "\"";
                // The process handle is disposed at once; the viewer keeps running and this method
                // does not wait for it to exit.
                using (Process p = Process.Start(psi))
                {

                }
            }
            catch (Exception exc)
            {

                AddInTrace.WriteException(exc);
            }
        }

        /// <summary>
        /// Every branch shares m_helpForm, so the form and its InitHelpForm setup carry over from
        /// one click to the next.
        /// </summary>
        public void OnHelpClick(Office.IRibbonControl ctrl)
        {
            if (ctrl == null)
            {
                return;
            }
            IOfficeWindow officeWindow = null;
            try
            {                
                officeWindow = Manager.GetOfficeWindow(ctrl.Context);

                // Outlook clicks skip the IsProcessing guard and go straight to the form.
                if (CurAppType == OfficeAppType.OutlookApp)
                {
                    Telbeno.Zalsatia.Diagnostics.Service.Instrumentation.Current.InstrumentLog(Helper.InstrumentationHelper.PrepareInstrumentationData(Common.InstrumentationFunctionality.HelpIconClick.ToString(), null, CurAppType.ToString(), null, null, null, null));
                    if (m_helpForm != null)
                    {
                        // ShowDialog is modal, so the handler blocks here until the user closes
                        // the form. If the form is already visible, it is left as it is.
                        if (m_helpForm.Visible) return;
                        m_helpForm.ShowDialog();
                    }
                    else
                    {
                        // The form is created on the first click, and OfficeAppType is set before
                        // InitHelpForm runs.
                        m_helpForm = new HelpForm();
                        m_helpForm.OfficeAppType = CurAppType;
                        m_helpForm.InitHelpForm();
                        m_helpForm.ShowDialog();
                    }
                }
                else
                {
                    // A btnHelp click with no context still passes this check while officeWindow
                    // may be null. In that case IsProcessing is not touched.
                    if ((ctrl.Context == null && ctrl.Id == "btnHelp") || (officeWindow != null && !officeWindow.IsProcessing))
                    {
                        // Marks the window busy, so another Help click on the same window fails
                        // the check above while the dialog is open.
                        if (officeWindow != null)
                            officeWindow.IsProcessing = true;
                        AddInTrace.WriteInfo("Help is clicked");
                        Telbeno.Zalsatia.Diagnostics.Service.Instrumentation.Current.InstrumentLog(Helper.InstrumentationHelper.PrepareInstrumentationData(Common.InstrumentationFunctionality.HelpIconClick.ToString(), null, CurAppType.ToString(), null, null, null, null));
                        if (m_helpForm != null)
                        {
                            if (m_helpForm.Visible) return;
                            m_helpForm.ShowDialog();
                        }
                        else
                        {
                            m_helpForm = new HelpForm();
                            m_helpForm.OfficeAppType = CurAppType;
                            m_helpForm.InitHelpForm();
                            m_helpForm.ShowDialog();
                        }
                        // Cleared only after the modal dialog returns.
                        if (officeWindow != null)
                            officeWindow.IsProcessing = false;
                    }
                }
            }
            catch (ArgumentNullException anExc)
            {
                // The null-argument and null-reference handlers clear the busy flag so later
                // clicks are not blocked. They then show a localized error and log the message
                // together with the session id.
                if (officeWindow != null)
                    officeWindow.IsProcessing = false;
                MessageBox.Show(CommonFunctions.GetFromResource("ShowHelpError"), CommonFunctions.GetFromResource("ZalsaRenCaption"), MessageBoxButtons.OK, MessageBoxIcon.Error);
                AddInTrace.WriteException(anExc);
                Telbeno.Zalsatia.Diagnostics.Service.Instrumentation.Current.InstrumentLog(Helper.InstrumentationHelper.PrepareInstrumentationData(Common.InstrumentationFunctionality.HelpIconClick.ToString(), InstrumentationCategory.Error.ToString(), CurAppType.ToString(), null, null, null, null, "wa_ErrorMessage:" + anExc.Message.ToString() + "|" + Helper.Preferences.Current.LNSessionId.ToString() + "||"));
            }
            catch (NullReferenceException nrExc)
            {
                if (officeWindow != null)
                    officeWindow.IsProcessing = false;
                MessageBox.Show(CommonFunctions.GetFromResource("ShowHelpError"), CommonFunctions.GetFromResource("ZalsaRenCaption"), MessageBoxButtons.OK, MessageBoxIcon.Error);
                AddInTrace.WriteException(nrExc);
                Telbeno.Zalsatia.Diagnostics.Service.Instrumentation.Current.InstrumentLog(Helper.InstrumentationHelper.PrepareInstrumentationData(Common.InstrumentationFunctionality.HelpIconClick.ToString(), InstrumentationCategory.Error.ToString(), CurAppType.ToString(), null, null, null, null, "wa_ErrorMessage:" + nrExc.Message.ToString() + "|" + Helper.Preferences.Current.LNSessionId.ToString() + "||"));
            }
            catch (Exception exc)
            {
                // Any other exception is logged to instrumentation and the trace only, with no
                // message box.
                Telbeno.Zalsatia.Diagnostics.Service.Instrumentation.Current.InstrumentLog(Helper.InstrumentationHelper.PrepareInstrumentationData(Common.InstrumentationFunctionality.HelpIconClick.ToString(), InstrumentationCategory.Error.ToString(), CurAppType.ToString(), null, null, null, null, "wa_ErrorMessage:" + exc.Message.ToString() + "|" + Helper.Preferences.Current.LNSessionId.ToString() + "||"));
                AddInTrace.WriteException(exc);
            }
        }

        public void OnAboutClick(Office.IRibbonControl ctrl)
        {
            // Nothing opens unless the facade's check returns true.
            var blnReturn = Telbeno.Zalsatia.Client.Facade.ValidateAndOpenForms();

            if (!blnReturn) return;

            string strHelpAboutUrl = TelbenoConfiguration.TelbenoConfigurationInstance.GetSingleValue("HelpAboutUrl");
            if (CommonFunctions.IsSamlAuthFileFound)
            {
                // When a SAML auth file is present, the configured URL is replaced by a SAML-aware
                // one. new Uri throws if the setting is missing or is not an absolute URL.
                strHelpAboutUrl = CommonFunctions.GetSAMLTelbenoAdvanceUrl(new Uri(strHelpAboutUrl));
            }
            // Hands the URL to Process.Start; this method catches no exceptions from it.
            Process.Start(strHelpAboutUrl);
        }
    }
}
