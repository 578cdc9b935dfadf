/*
 * Handles a cite-format ribbon choice in Word. It validates credentials, finds the window for the
 * control and turns the control's Tag into a CitationFormat. If that format equals the window's
 * previous one, it stops. Otherwise it opens SetCiteFormatDialog modally under the window's
 * IsProcessing guard. Business exceptions from the dialog show a message box, while any other
 * exception is only traced and instrumented.
 */
using System;
using Telbeno.Zalsatia.Client;
using Telbeno.Zalsatia.Common;
using Telbeno.Zalsatia.Diagnostics.Service;
using Telbeno.Zalsatia.ExceptionHandler;
using Telbeno.Zalsatia.Logger;
using Microsoft.Office.Core;
using Microsoft.Office.Interop.Word;
using System.Windows.Forms;
using Telbeno.Zalsatia.Helper;

namespace Telbeno.Zalsatia.Ribbon.RibbonActions
{
    public class SetCiteFormatAction
    {
        #region Variables

        private IRibbonUI m_ribbon;
        private Microsoft.Office.Interop.Word.Application _application;
        private OfficeWindowManager Manager { get; set; }
        #endregion
        #region constructors

        public SetCiteFormatAction(IRibbonUI ribbon, Microsoft.Office.Interop.Word.Application Application)
        {
            m_ribbon = ribbon;
            Manager = OfficeWindowManager.Current;
            _application = Application;
        }

        #endregion

        /// <summary>
        /// CurAppType is passed on to the dialog, but every instrumentation record here still
        /// reports Word.
        /// </summary>
        public void OnSetCiteFormatClick(IRibbonControl ctrl, OfficeAppType CurAppType)
        {
            IOfficeWindow officeWindow = null;
            try
            {
                // A null control throws straight into the outer catch, where it is logged and not
                // passed on to the caller.
                if (ctrl == null)
                {
                    throw new ArgumentNullException(@"ctrl");
                }

                // When validation fails, the method does nothing and logs nothing.
                if (Facade.ValidateAndOpenForms())
                {
                    officeWindow = Manager.GetOfficeWindow(ctrl.Context);

                    if (officeWindow == null)
                    {
                        AddInTrace.WriteError("WordRibbon::" + "OnSetCiteFormatClick" + " - " + "Office window is null.");
                        return;
                    }

                    // The control's Tag identifies the requested format. A null result or one
                    // without a value ends the click after an info trace.
                    CitationFormat curCitationFormat = CitationFormat.GetCitationFormat(ctrl.Tag);
                    if (curCitationFormat == null || curCitationFormat.HasValue == false)
                    {
                        AddInTrace.WriteInfo("WordRibbon::" + "OnSetCiteFormatClick" + " - " + "Current citation format is null or has no value.");
                        return;
                    }

                    // A CompareTo result of zero means the new format matches the window's
                    // previous one, so no dialog opens. A null previous format always lets the
                    // dialog open.
                    CitationFormat prevCitationFormat = CitationFormat.GetCitationFormat(officeWindow.PreviousCitationFormat);
                    if (prevCitationFormat != null && prevCitationFormat.CompareTo(curCitationFormat) == 0)
                    {
                        AddInTrace.WriteInfo("WordRibbon::" + "OnSetCiteFormatClick" + " - " + "Previous citation format and Current citation format are the same. No changes.");
                        return;
                    }

                    try
                    {
                        if (officeWindow.IsProcessing == false)
                        {
                            officeWindow.IsProcessing = true;
                            // The functionality name gets ":" plus the tag, giving
                            // "ZalsaRen_Cite_Format:<tag>". The error records use the plain name.
                            Instrumentation.Current.InstrumentLog(InstrumentationHelper.PrepareInstrumentationData(InstrumentationFunctionality.ZalsaRen_Cite_Format.ToString() + ":" + ctrl.Tag.ToString(), null, OfficeAppType.Word.ToString()));
                            SetCiteFormatDialog setCiteFormat = new SetCiteFormatDialog(_application, curCitationFormat);
                            setCiteFormat.OfficeAppType = CurAppType;
                            // ShowDialog blocks until the dialog closes. IsProcessing stays true
                            // for that time, so repeat clicks on this window are skipped by the
                            // guard.
                            setCiteFormat.ShowDialog();
                            officeWindow.IsProcessing = false;
                        }
                    }
                    catch (TelbenoBusinessException exception)
                    {
                        if (officeWindow != null)
                        {
                            // Resetting the flag keeps later clicks on this window from being
                            // skipped for good.
                            officeWindow.IsProcessing = false;
                        }

                        AddInTrace.WriteException(exception);
                        // The message text and caption come from resources. Only this business
                        // exception type produces a visible message.
                        MessageBox.Show(CommonFunctions.GetFromResource("SetCiteFormatErrorMsg"), CommonFunctions.GetFromResource("ZalsaRenCaption"),
                            MessageBoxButtons.OK, MessageBoxIcon.Error, MessageBoxDefaultButton.Button1, (MessageBoxOptions)0);
                        Instrumentation.Current.InstrumentLog(InstrumentationHelper.PrepareInstrumentationData(InstrumentationFunctionality.ZalsaRen_Cite_Format.ToString(),
                            InstrumentationCategory.Error.ToString(), OfficeAppType.Word.ToString(), null, null, null, null,
                            "wa_ErrorMessage:" + exception.Message.ToString() + "|" + Preferences.Current.LNSessionId.ToString() + "|" + "|"));
                    }
                }
            }
            catch (Exception ex)
            {
                // Every other failure lands here, including the null-control case and non-business
                // exceptions from the dialog. The user sees no message for these.
                if (officeWindow != null)
                {
                    officeWindow.IsProcessing = false;
                }

                // Records the error with the plain functionality name, in the same
                // "wa_ErrorMessage:<message>|<session id>||" form as the business-exception
                // record.
                Instrumentation.Current.InstrumentLog(InstrumentationHelper.PrepareInstrumentationData(InstrumentationFunctionality.ZalsaRen_Cite_Format.ToString(),
                    InstrumentationCategory.Error.ToString(), OfficeAppType.Word.ToString(), null, null, null, null,
                    "wa_ErrorMessage:" + ex.Message.ToString() + "|" + Preferences.Current.LNSessionId.ToString() + "|" + "|"));

                AddInTrace.WriteException(ex);
            }
        }

    }
}
