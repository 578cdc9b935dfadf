/*
 * Base class for the Word and Outlook ribbons, holding state and command handlers that both hosts
 * share. A derived ribbon is built with a version and an OfficeAppType. That type decides which
 * host object CurApp reads and writes. The derived class supplies the Invalidate overloads, which
 * the client ID and entitlement updates call so the ribbon queries its controls again. Ribbon
 * commands find the active window through the static Manager, ask that window's notifier to open a
 * task pane view, and then show the pane; service and null-reference errors are shown to the user
 * and traced, while authentication errors go to the caller.
 */
using System;
using System.Diagnostics;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using Minerex.ClientFunctionality;
using Telbeno.Zalsatia.ClientFacade;
using Telbeno.Zalsatia.Common;
using Telbeno.Zalsatia.Dialogs;
using Telbeno.Zalsatia.ExceptionHandler;
using Telbeno.Zalsatia.Helper;
using Telbeno.Zalsatia.Ribbon.Helpers;
using Telbeno.Zalsatia.Diagnostics.Service;
using BRALATRA.ZALSATIA.Shared.Contracts.Data;
using Telbeno.Zalsatia.Logger;
using Microsoft.Office.Core;
using Microsoft.Office.Interop.Outlook;
using Microsoft.Office.Interop.Word;
using System.Collections.Generic;
using System.Linq;
using Application = Microsoft.Office.Interop.Word.Application;
using Exception = System.Exception;


namespace Telbeno.Zalsatia.Ribbon
{
    [ComVisible(true)]
    public abstract partial class AbstractRibbon : IDisposable
    {
        #region Private Member Integers

        private Telbeno.Zalsatia.Dialogs.HelpForm m_helpForm;

        /// <summary>
        /// This variable is for tracking the client ID value and their toggle status
        /// </summary>
        private string m_clientId = string.Empty;
        private bool m_toggleClientId = false;

        /// <summary>
        /// Only one of these two host references is read at a time, chosen by CurAppType through
        /// the CurApp property.
        /// </summary>
        private Microsoft.Office.Interop.Word.Application m_WordApp;
        private Microsoft.Office.Interop.Outlook.Application m_OutlookApp;

        private bool m_disposed = false;

        protected bool _permanentLinkPressed = false;
        protected bool _permanentShepLinkPressed = false;

        #endregion
        public Dictionary<object, bool> tabSelectedHistory = new Dictionary<object, bool>();
        bool firstTimeWordTabSelect;
        bool firstTimeOutlookTabSelect;
        /// <summary>
        /// The versioned constructor hands this instance to the static Manager, so window-level
        /// calls use the same API object as the ribbon.
        /// </summary>
        protected IZalsatiaAPI _zalsatiaApi = ZalsatiaAPI.Instance;

        public static string m_myId;
        private OfficeAppType _appType;
        private Dictionary<Document, List<string>> OriginallDocMetadata = new Dictionary<Document, List<string>>();

        private LowLevelHooks _llh;
        private System.ComponentModel.BackgroundWorker _initTabWorker;

#region Properties

        public OfficeAppType CurAppType
        {
            get
            {
                return _appType;
            }
            set
            {
                _appType = value;
            }
        }
        public DateTime LastAccessedTime { get; set; }
        public object CurApp
        {
            get
            {
                // Returns null when CurAppType is neither Word nor Outlook.
                object o = null;
                if (CurAppType == OfficeAppType.Word)
                    o = m_WordApp;
                if (CurAppType == OfficeAppType.Outlook)
                    o = m_OutlookApp;
                return o;
            }
            set
            {
                // The setter casts to the host type named by CurAppType, so CurAppType must be set
                // first. A value of the other host type throws InvalidCastException, and for any
                // other app type the value is dropped.
                if (CurAppType == OfficeAppType.Word)
                    m_WordApp = (Microsoft.Office.Interop.Word.Application)value;
                if (CurAppType == OfficeAppType.Outlook)
                    m_OutlookApp = (Microsoft.Office.Interop.Outlook.Application)value;
            }
        }

        public string DefaultText { get; set; }
        public int SelectedIndex { get; set; }
        /// <summary>
        /// Static, so every ribbon instance shares one window manager, and each constructor assigns
        /// it again from OfficeWindowManager.Current.
        /// </summary>
        public static Client.OfficeWindowManager Manager { get; set; }
        bool IsActiveMattersEnabled { get; set; }
        string Version { get; set; }

        public bool AuthenticationExceptionThrown { get; set; }
        public bool ExceptionThrown { get; set; }
        public bool JobExceptionThrown { get; set; }

#endregion

        #region Constructor Methods

        protected AbstractRibbon()
        {
            Manager = Client.OfficeWindowManager.Current;
        }
        /// <summary>
        /// Any exception during setup is traced and swallowed, so the instance can exist with
        /// Version or CurAppType still at their defaults. Manager is assigned before its
        /// ZalsatiaApi so the API lands on the current window manager.
        /// </summary>
        protected AbstractRibbon(string version, OfficeAppType offAppType)
        {
            try
            {
                Version = version;
                InstrumentationHelper.OfficeVersion = version;
                Manager = Client.OfficeWindowManager.Current;
                Manager.ZalsatiaApi = _zalsatiaApi;
                CurAppType = offAppType;
            }
            catch (Exception ex)
            {
                AddInTrace.WriteException(ex);
            }

        }

        #endregion

        #region Abstract Methods

        public abstract void OnBackgroundJobClick(IRibbonControl ctrl, bool isPressed);
        /// <summary>
        /// Each host ribbon implements these overloads; UpdateClientIdValue uses the per-control
        /// one and UpdateEntitlement the full one to make control callbacks run again.
        /// </summary>
        public abstract void Invalidate(String controlId);
        public abstract void Invalidate();

        #endregion

        #region Backnavigation

        /// <summary>
        /// Removes the document only when the shared DocumentHistory already holds it, so an
        /// untracked document is left alone.
        /// </summary>
        public static void RemoveDocumentFromDocList(Document doc)
        {
            if (DocumentHistory.Contains(doc))
                DocumentHistory.Remove(doc);
        }
        #endregion

        /// <summary>
        /// Reads the Outlook ID stored in the item's properties
        /// </summary>
        protected static string CheckForLNOutlookID(Microsoft.Office.Interop.Outlook.PropertyAccessor properties)
        {
            // PropertyAccessor.GetProperties takes an array of schema names.
            // removeGUIDfromUserProperties and GuidExists write this same named property.
            string[] myVal = new string[] { "http://schemas.microsoft.com/mapi/string/{FFF40745-D92F-4C11-9E14-92701F001EB3}/ZalsaRenOutlookID" };

            // Get the property value.
            dynamic id;
            if (properties == null)
                id = null;
            else
            {
                id = properties.GetProperties(myVal);
            }

            // GetProperties returns one value per requested name, so index 0 belongs to this
            // property; a null accessor yields an empty string.
            return (id != null) ? Convert.ToString(id[0]) : string.Empty;
        }
        

        /// <summary>
        /// Moves an ID held in the "ZalsaRenOutlookID" user property onto the MAPI named
        /// property that CheckForLNOutlookID reads, then removes the user property and saves the
        /// mail. Does nothing when the mail or the property is absent.
        /// </summary>
        public static void removeGUIDfromUserProperties(Microsoft.Office.Interop.Outlook.MailItem mail)
        {
            Microsoft.Office.Interop.Outlook.UserProperties mailItemProperties = null;
            Microsoft.Office.Interop.Outlook.UserProperty mailProperty= null;

            // Each step stops on null, so a null mail or a missing user property leaves the item
            // untouched and unsaved.
            if (mail != null)
                mailItemProperties = mail.UserProperties;

            if (mailItemProperties != null)
                mailProperty = mailItemProperties.Find("ZalsaRenOutlookID", Type.Missing);

            // This code checks if mail.UserProperties has the Outlook ID,
            // it then removes it and assigns it to mail.PropertyAccessor.

            if (mailProperty != null)
            {
                Microsoft.Office.Interop.Outlook.PropertyAccessor mailItemProp = null;
                if (mail != null)
                    mailItemProp = mail.PropertyAccessor;
                // The user property value is parsed as a Guid, so text in any other format throws
                // here before the named property is written or the user property deleted.
                // Re-formatting stores it in the standard hyphenated form.
                string myVal = new Guid(mailProperty.Value).ToString();

                mailItemProp.SetProperty(
                    "http://schemas.microsoft.com/mapi/string/{FFF40745-D92F-4C11-9E14-92701F001EB3}/ZalsaRenOutlookID",
                    myVal.ToString());

                // Deletes the ID user property found above.
                mailProperty.Delete();

                // A single Save persists both the new named property and the deleted user
                // property.
                if (mail != null)
                    mail.Save();
            }
        }

        /// <summary>
        /// Returns the ID stored on the mail in the active inspector, creating and saving a new one
        /// when none exists. Returns Guid.Empty when there is no inspector or its item is not a
        /// MailItem. Any user-property ID is moved first, so that value is found instead of a new
        /// one being created.
        /// </summary>
        private static Guid GuidExists(Microsoft.Office.Interop.Outlook._Application outlookApplication)
        {
            Microsoft.Office.Interop.Outlook.Inspector inspector = outlookApplication.ActiveInspector();
      
            MailItem mail = inspector == null ? null : inspector.CurrentItem as MailItem;

            if (mail != null)
            {
                removeGUIDfromUserProperties(mail);
                var properties = mail.PropertyAccessor;
                var myVal = CheckForLNOutlookID(properties);

                // An empty result and the value "-2147221233" both count as no stored ID and fall
                // through to creating one.
                if (!string.IsNullOrEmpty(myVal) && myVal != "-2147221233")
                {
                    
                    // Reads the property again as a string and parses it, which throws if the
                    // stored text is not a GUID.
                    return new Guid((string)properties.GetProperty(
                        "http://schemas.microsoft.com/mapi/string/{FFF40745-D92F-4C11-9E14-92701F001EB3}/ZalsaRenOutlookID"));
                }
                // Example: the first call on a mail without the property stores a fresh GUID and
                // saves the mail; later calls on that mail return the same GUID.
                var id = Guid.NewGuid();
                properties.SetProperty(
                    "http://schemas.microsoft.com/mapi/string/{FFF40745-D92F-4C11-9E14-92701F001EB3}/ZalsaRenOutlookID",
                    id.ToString());
                mail.Save();
                return id;
            }

            return Guid.Empty;
        }

        public void ExecuteShowPrecedents(object activeWindow, PrecedentsMode precedentMode)
        {
            if (activeWindow == null)  return;

            IOfficeWindow officeWindow = null;

            try
            {
                officeWindow = Manager.GetOfficeWindow(activeWindow, false);
                officeWindow.IsClosed = false;
                string selectedText = officeWindow.SelectedText;

                // After trimming, a selection longer than 250 characters is cut to its first 249
                // characters; for example, a 300-character selection becomes 249. A selection of
                // 250 or fewer is passed on untrimmed.
                if (selectedText.Trim().Count() > 0 && selectedText.Trim().Count() > 250)
                {
                    selectedText = selectedText.Trim().Substring(0, 249);
                }

                // With no selection, the precedents pane opens in the requested mode without a
                // query. With selected text, a precedents search runs on that text. Both paths
                // then show the task pane.
                if(string.IsNullOrEmpty(selectedText))
                {
                    var precedentSearchCriteria = new PrecedentSearchCriteria { PrecedentMode = precedentMode };
                    officeWindow.Notifier.OpenPrecedentsModeRhp(officeWindow.Pane.Visible, PreferenceCallerType.ZalsatiaRibbon, precedentSearchCriteria);
                }

                if (!string.IsNullOrEmpty(selectedText))
                {
                    var precedentSearchCriteria = new PrecedentSearchCriteria { PrecedentMode = precedentMode };
                    officeWindow.Notifier.ShowPrecedents(selectedText, precedentSearchCriteria);
                }

                officeWindow.ShowCustomTaskPane();
            }
            catch (TelbenoServiceException telbenoException)
            {
                // While the progress screen is showing, the message goes to it instead of a modal
                // box.
                if (!ProgressBarStatus.IsShowing)
                {
                    MessageBox.Show(telbenoException.Message, CommonFunctions.GetFromResource("ZalsaRenCaption"),
                        MessageBoxButtons.OK, MessageBoxIcon.Error, MessageBoxDefaultButton.Button1, 0);
                }
                else
                {
                    ProgressBarStatus.ProgressMessageText = telbenoException.Message;
                }

                AddInTrace.WriteException(telbenoException);

                // Service failures are also sent to instrumentation as client-server failures,
                // tagged with the host type.
                Instrumentation.Current.InstrumentError(InstrumentationHelper.PrepareFunctionalityErrorData(ErrorCategory.ClientServerFailure.ToString(), telbenoException.Message, telbenoException.StackTrace, CurAppType.ToString()));       
            }
            catch (NullReferenceException nullReferenceException)
            {
                if (!ProgressBarStatus.IsShowing)
                {
                    MessageBox.Show(CommonFunctions.GetFromResource("PrecedentError"), CommonFunctions.GetFromResource("ZalsaRenCaption"),
                        MessageBoxButtons.OK, MessageBoxIcon.Error, MessageBoxDefaultButton.Button1, 0);
                }
                else
                {
                    ProgressBarStatus.ProgressMessageText = nullReferenceException.Message;
                }
                AddInTrace.WriteException(nullReferenceException);

                // Null-reference failures are instrumented under the same client-server category
                // as service failures.
                Instrumentation.Current.InstrumentError(InstrumentationHelper.PrepareFunctionalityErrorData(ErrorCategory.ClientServerFailure.ToString(), nullReferenceException.Message, nullReferenceException.StackTrace, CurAppType.ToString()));
            }
            catch (TelbenoAuthenticationException)
            {
                // Authentication failures reach the caller as a new
                // TelbenoAuthenticationException; any other exception not caught above is rethrown
                // unchanged.
                throw new TelbenoAuthenticationException();
            }
            catch
            {
                throw;
            }
        }
        /// <summary>
        /// Opens the search pane on the chosen menu and shows it. Errors are handled as in
        /// ExecuteShowPrecedents, except that nothing is sent to instrumentation.
        /// </summary>
        public void ExecuteShowSearchMenu(object activeWindow, SearchMenu searchMenu)
        {
            if (activeWindow == null)
                return;
            IOfficeWindow officeWindow = null;

            try
            {
                officeWindow = Manager.GetOfficeWindow(activeWindow, false);                
                officeWindow.IsClosed = false;

                var searchRhp = new SearchRhp { SearchMenu = searchMenu};
                officeWindow.Notifier.OpenSearchRhp(officeWindow.Pane.Visible, PreferenceCallerType.ZalsatiaRibbon, searchRhp);

                officeWindow.ShowCustomTaskPane();
            }
            catch (TelbenoServiceException telbenoException)
            {
                if (!ProgressBarStatus.IsShowing)
                {
                    MessageBox.Show(telbenoException.Message, CommonFunctions.GetFromResource("ZalsaRenCaption"),
                        MessageBoxButtons.OK, MessageBoxIcon.Error, MessageBoxDefaultButton.Button1, 0);
                }
                else
                {
                    ProgressBarStatus.ProgressMessageText = telbenoException.Message;
                }
                AddInTrace.WriteException(telbenoException);
            }
            catch (NullReferenceException nullReferenceException)
            {
                if (!ProgressBarStatus.IsShowing)
                {
                    MessageBox.Show(CommonFunctions.GetFromResource("PrecedentError"), CommonFunctions.GetFromResource("ZalsaRenCaption"),
                        MessageBoxButtons.OK, MessageBoxIcon.Error, MessageBoxDefaultButton.Button1, 0);
                }
                else
                {
                    ProgressBarStatus.ProgressMessageText = nullReferenceException.Message;
                }
                AddInTrace.WriteException(nullReferenceException);
            }
            catch (TelbenoAuthenticationException)
            {
                throw new TelbenoAuthenticationException();
            }
            catch
            {
                throw;
            }
        }

        protected List<DTCitations> FindDTCitations(Document document, TelbenoDocument telbenoDocument, DocumentOperation operation, dynamic progressScreen = null, Range selectedRange = null)
        {
            // A new FindDTCitations handler is created for each call. progressScreen and
            // selectedRange are passed through as given and default to null, which is also what
            // the handler receives when they are left out.
            var docHandler = new FindDTCitations();
            return docHandler.Execute(document, telbenoDocument, operation, progressScreen, selectedRange);
        }

        public void UpdateClientIdValue(string updatedValue)
        {
            try
            {
                // Stores the value, then invalidates the button and its group so their ribbon
                // callbacks run again and read m_clientId. Failures are traced and swallowed.
                m_clientId = updatedValue;
                Invalidate("btnClientId");
                Invalidate("grpClient");
            }
            catch (Exception ex)
            {
                AddInTrace.WriteException(ex);
            }
        }

        public void UpdateEntitlement(UserEntitlement updatedValue)
        {
            try
            {
                // Invalidates every control so all ribbon callbacks re-evaluate against the
                // current entitlements; exceptions are traced and swallowed.
                Invalidate();
            }
            catch (Exception ex)
            {
                AddInTrace.WriteException(ex);
            }
        }

        public void UpdatePreferences(UserPreferenceDataResponse prefResponse)
        {
            // A null response is ignored; otherwise it is saved through Preferences.Current.
            if (prefResponse != null)
            {
                Preferences.Current.SavePreferences(prefResponse, false, false);
            }
        }

        public bool GetClientIdToggle(IRibbonControl ribbonUI)
        {
            try
            {
                // Returns false when the control or its Context is null, otherwise the stored
                // toggle state. Any failure is traced and also yields false.
                return ribbonUI == null || ribbonUI.Context == null ? false : m_toggleClientId;
            }
            catch (Exception ex)
            {
                AddInTrace.WriteException(ex);
                return false;
            }
        }

        public bool GetClientIdEnabled(IRibbonControl ctrl)
        {
            try
            {
                // The control is disabled while WordRibbon.IsLastDocumentCloseEvent is set or when
                // no control is passed, and enabled otherwise.
                return (WordRibbon.IsLastDocumentCloseEvent || ctrl == null) ? false : true;
            }
            catch (Exception ex)
            {
                AddInTrace.WriteException(ex);
                return false;
            }
        }

        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Interoperability", "CA1407:AvoidStaticMembersInComVisibleTypes")]
        public static void InvokeAutoUpdaterForPdfInstall()
        {
            try
            {
                // The folder path is joined to the executable name by plain concatenation, so it
                // must end with a path separator. The using block disposes the Process handle at
                // once without waiting for the updater to exit, and a failed launch is traced and
                // swallowed.
                using (Process.Start(TelbenoConfiguration.TelbenoConfigurationInstance.TelbenoFolderPath + "OfficeZalsatiaAutoUpdaterService.exe", "/i PdfInstaller"))
                {
                }
            }
            catch (Exception ex)
            {
                AddInTrace.WriteException(ex);
            }
        }
    }
}
