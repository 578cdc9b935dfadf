/*
 * Handles a click on the ribbon's Preferences control. After an optional SAML check, it logs a
 * modal-dialog instrumentation event and opens the preference form with a caller type that depends
 * on the host Office application. Outside Outlook it looks up the Office window for the control's
 * context and sets that window's IsProcessing flag while the form is open. It clears the flag when
 * the form returns and in the service and null-reference handlers. Failures are traced and sent to
 * instrumentation together with the current session id.
 */
using System;
using System.Windows.Forms;
using Microsoft.Office.Core;

using Telbeno.Zalsatia.Client;
using Telbeno.Zalsatia.Common;
using Telbeno.Zalsatia.Diagnostics.Service;
using Telbeno.Zalsatia.Helper;
using Telbeno.Zalsatia.Logger;
using Telbeno.Zalsatia.ExceptionHandler;

namespace Telbeno.Zalsatia.Ribbon
{  
    public abstract partial class AbstractRibbon :IDisposable
    {
        public void OnPreferencesClick(IRibbonControl ctrl)
        {
            AddInTrace.WriteInfo("Preferences is clicked");
            // A null control shows a resource-based error and returns before any window state or
            // instrumentation is touched.
            if (ctrl == null)
            {
                MessageBox.Show(CommonFunctions.GetFromResource("PreferenceControlNullMsg"), CommonFunctions.GetFromResource("ZalsaRenCaption"), MessageBoxButtons.OK,
                    MessageBoxIcon.Error, MessageBoxDefaultButton.Button1, (MessageBoxOptions)0);
                return;
            }
            // This is declared outside the try so that the catch blocks can clear the IsProcessing
            // flag on the same window.
            IOfficeWindow officeWindow = null;
            try
            {
                bool isSamlAuthFileFound = CommonFunctions.IsSamlAuthFileFound;

                // SAML validation runs only when the auth file is present; a failed validation
                // returns silently, with no dialog and no flag change.
                if (isSamlAuthFileFound && Facade.ValidateSAMLAuthentication() == false)
                {
                    return;
                }
                // The Outlook path never looks up an Office window, so officeWindow stays null and
                // the catch blocks have no flag to reset.
                if (CurAppType == OfficeAppType.OutLook)
                {
                    Instrumentation.Current.InstrumentLog(InstrumentationHelper.PrepareInstrumentationData(InstrumentationFunctionality.ModalDialog.ToString(),
                           InstrumentationCategory.ModalDialog.ToString(), CurAppType.ToString(), null, null, null, null));
                    Telbeno.Zalsatia.Client.Facade.ShowPreferenceForm(PreferenceCallerType.OutlookPreferences);
                    this.Invalidate();
                }

                else
                {
                    officeWindow = Manager.GetOfficeWindow(ctrl.Context);
                    // Because && binds tighter than ||, this reads as (null context and Id
                    // "btnPreferences") or SAML file found or window not busy. If only the last
                    // term is checked and officeWindow is null, reading IsProcessing throws, and
                    // the NullReferenceException handler shows the PreferencesError message. If
                    // the window is busy and neither other term holds, the click does nothing.
                    if (ctrl.Context == null && ctrl.Id == "btnPreferences" || isSamlAuthFileFound || officeWindow.IsProcessing == false)
                    {
                        // The flag is set before the modal form opens, so while the form is
                        // showing a further click on this window fails the busy check above.
                        if (officeWindow != null)
                            officeWindow.IsProcessing = true;
                        Instrumentation.Current.InstrumentLog(InstrumentationHelper.PrepareInstrumentationData(InstrumentationFunctionality.ModalDialog.ToString(),
                            InstrumentationCategory.ModalDialog.ToString(), CurAppType.ToString(), null, null, null, null));
                        switch (CurAppType)
                        {
                            case OfficeAppType.PowerPoint:
                                Facade.ShowPreferenceForm(PreferenceCallerType.PreferencesPPT);
                                break;
                            case OfficeAppType.OutLook:
                                Facade.ShowPreferenceForm(PreferenceCallerType.OutlookPreferences);
                                break;
                            default:
                                Facade.ShowPreferenceForm(PreferenceCallerType.Preferences);
                                break;
                        }

                        
                        // This runs after the modal form returns; the flag is cleared only after
                        // it, so the window stays marked as processing until then.
                        this.Invalidate();
                        if (officeWindow != null)
                            officeWindow.IsProcessing = false;
                    }
                }
            }
            catch (TelbenoServiceException ex)
            {
                // The flag is reset here so that a service failure does not leave the window
                // marked as processing and block later clicks.
                if (officeWindow != null)
                    officeWindow.IsProcessing = false;
                Instrumentation.Current.InstrumentError(InstrumentationHelper.PrepareFunctionalityErrorData(InstrumentationFunctionality.DisplayErrorMessage.ToString(), 
                    ex.Message, ex.StackTrace, CurAppType.ToString()));
                MessageBox.Show(ex.Message, CommonFunctions.GetFromResource("ZalsaRenCaption"), MessageBoxButtons.OK,
                                                     MessageBoxIcon.Error, MessageBoxDefaultButton.Button1, (MessageBoxOptions)0);
               
                AddInTrace.WriteException(ex);
                Instrumentation.Current.InstrumentError(InstrumentationHelper.PrepareFunctionalityErrorData(ErrorCategory.ServiceException.ToString(), 
                    ex.Message, ex.StackTrace,CurAppType.ToString()));
                // The extra field follows the pattern "wa_ErrorMessage:<message>|<session id>||",
                // the same one used in the other two handlers.
                Instrumentation.Current.InstrumentLog(InstrumentationHelper.PrepareInstrumentationData(InstrumentationFunctionality.ModalDialog.ToString(),
                    InstrumentationCategory.Error.ToString(), CurAppType.ToString(),
                     null, null, null, null, "wa_ErrorMessage:" + ex.Message.ToString() + "|" + Preferences.Current.LNSessionId.ToString() + "||"));
            }
            catch (NullReferenceException nullEx)
            {
                if (officeWindow != null)
                    officeWindow.IsProcessing = false;
                MessageBox.Show(CommonFunctions.GetFromResource("PreferencesError"), CommonFunctions.GetFromResource("ZalsaRenCaption"), MessageBoxButtons.OK,
                    MessageBoxIcon.Error, MessageBoxDefaultButton.Button1, (MessageBoxOptions)0);
                AddInTrace.WriteException(nullEx);
                Instrumentation.Current.InstrumentError(InstrumentationHelper.PrepareFunctionalityErrorData(ErrorCategory.ServiceException.ToString(),
                    nullEx.Message, nullEx.StackTrace, CurAppType.ToString()));
                Instrumentation.Current.InstrumentLog(InstrumentationHelper.PrepareInstrumentationData(InstrumentationFunctionality.ModalDialog.ToString(), 
                    InstrumentationCategory.Error.ToString(), CurAppType.ToString(),
                   null, null, null, null, "wa_ErrorMessage:" + nullEx.Message.ToString() + "|" + Preferences.Current.LNSessionId.ToString() + "||"));
            }
            catch (Exception ex)
            {
                // Unlike the two handlers above, this one only logs and traces: it shows no
                // message box and does not reset IsProcessing.
                Instrumentation.Current.InstrumentLog(InstrumentationHelper.PrepareInstrumentationData(InstrumentationFunctionality.ModalDialog.ToString(), 
                    InstrumentationCategory.Error.ToString(), CurAppType.ToString(),
                    null, null, null, null, "wa_ErrorMessage:" + ex.Message.ToString() + "|" + Preferences.Current.LNSessionId.ToString() + "||"));
                AddInTrace.WriteException(ex);
            }
        }
    }
}
