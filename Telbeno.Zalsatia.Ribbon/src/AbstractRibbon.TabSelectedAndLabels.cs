/*
 * Handles the ribbon tab's first selection and supplies the text of its dynamic labels and
 * screentips. TabSelected works out whether this is the first selection in Word or Outlook,
 * creates a pane manager and Word's low-level hooks on that first selection, and logs one
 * instrumentation record. It also starts a background worker that waits for OfficeWindowManager to
 * finish initializing. The worker then runs InvokeTabSelectedEvent on the UI dispatcher to
 * register the window and set up document tools. The label callbacks read m_clientId or the office
 * window behind the ribbon context, and fall back to fixed text chosen by the adaptation.
 * VersionCheck limits config retrieval using counters and timestamps kept in CommonClientData.xml.
 */
#region Assemblies
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Runtime.Versioning;
using System.Security.Principal;
using System.Threading;
using System.Windows.Forms;
using System.Xml.Linq;

using Telbeno.Zalsatia.Client;
using Telbeno.Zalsatia.Common;
using Telbeno.Zalsatia.ContractCompanion;
using Telbeno.Zalsatia.Dialogs;
using Telbeno.Zalsatia.Diagnostics.Service;
using Telbeno.Zalsatia.Gadgets;
using Telbeno.Zalsatia.Helper;
using Telbeno.Zalsatia.Logger;

using Microsoft.Office.Core;
using Microsoft.Office.Interop.Word;

using Window = System.Windows.Window;
using Word = Microsoft.Office.Interop.Word;


#endregion

namespace Telbeno.Zalsatia.Ribbon
{
    /// <summary>
    /// Lets you customize the ribbon
    /// </summary>
    public abstract partial class AbstractRibbon : IDisposable
    {
        #region Enums, Constants

        #endregion

        #region Properties

        /// <summary>
        /// Word application object
        /// </summary>
        public static Microsoft.Office.Interop.Word.Application Application
        {
            // Backed by the static _application field, so every ribbon instance reads and writes
            // the same Word application object; TabSelected hands it to LowLevelHooks.
            get
            {
                return _application;
            }
            set
            {
                _application = value;
            }
        }


        #endregion

        #region Events

        #endregion

        #region Members

        #region Protected Members

        #endregion

        #region Public Members

        #endregion

        #region Private Members

        #endregion

        #region Private Static Member

        #endregion

        #endregion

        #region Event Handlers

        #region Protected Event Handlers

        #endregion

        #region Public Event Handlers

        /// <summary>
        /// Event handler for Tab Selection
        /// </summary>
        /// <param name="ctrl"></param>
        /// <returns></returns>
        public virtual bool TabSelected(IRibbonControl ctrl)
        {
            try
            {
                // startTime is kept for the total in the final trace, while boundaryTime is reset
                // after each trace so that each trace line times only its own stage.
                DateTime startTime = DateTime.Now;
                DateTime boundaryTime = startTime;

                if (CurAppType == OfficeAppType.WORD)
                {
                    // tabselected is set to true further down, so only the first call sees true
                    // here. Only the current application's flag is reassigned on each call.
                    firstTimeWordTabSelect = CurAppType == OfficeAppType.WORD && !tabselected;
                }
                else
                {
                    firstTimeOutlookTabSelect = CurAppType == OfficeAppType.OUTLOOK && !tabselected;
                }

                AddInTrace.WriteInfo("EventName: AbstractRibbon- TabSelected_Begin; StartTime: " + boundaryTime + "; EndTime: " + DateTime.Now + "; ResponseTime: " + (DateTime.Now - boundaryTime).TotalSeconds, TraceLevel.Verbose);
                boundaryTime = DateTime.Now;

                // Set before the null check, so a null ctrl still uses up the first selection: the
                // exception goes to the outer catch, the pane manager, worker and hooks are
                // skipped, and later calls see both flags as false.
                tabselected = true;
                if (ctrl == null)
                {
                    throw new ArgumentNullException("ctrl");
                }

                if (firstTimeWordTabSelect || firstTimeOutlookTabSelect)
                {
                    // A fresh PaneManager replaces whatever the window manager held, but only on
                    // the first selection for the current application.
                    OfficeWindowManager.Current.PaneMgr = new PaneManager();
                }

                // While _initTabWorker is set, further selections start no second worker; the
                // completion handler passes the field to ClearBackgroundWorker.
                if (this._initTabWorker == null)
                {
                    AsyncUtilities.CreateNewBackgroundWorker(ref this._initTabWorker);
                    this._initTabWorker.DoWork += this.IntiTabBackgroundWorker_DoWork;
                    this._initTabWorker.RunWorkerCompleted +=
                    this.IntiTabBackgroundWorker_RunWorkerCompleted;

                    // ctrl travels to IntiTabBackgroundWorker_DoWork as e.Argument.
                    this._initTabWorker.RunWorkerAsync(ctrl);
                }

                AddInTrace.WriteInfo("EventName: AbstractRibbon- TabSelected_DispatcherBeginInvoke; StartTime: " + boundaryTime + "; EndTime: " + DateTime.Now + "; ResponseTime: " + (DateTime.Now - boundaryTime).TotalSeconds, TraceLevel.Verbose);
                boundaryTime = DateTime.Now;

                if (CurAppType == OfficeAppType.WORD && firstTimeWordTabSelect)
                {
                    // Hooks are installed only on the first Word selection and are built on the
                    // shared static application object.
                    this._llh = new LowLevelHooks(_application);
                    this._llh.SetHook();
                }
                AddInTrace.WriteInfo("EventName: AbstractRibbon- TabSelected_SetHook; StartTime: " + boundaryTime + "; EndTime: " + DateTime.Now + "; ResponseTime: " + (DateTime.Now - boundaryTime).TotalSeconds, TraceLevel.Verbose);
                boundaryTime = DateTime.Now;
                if (string.IsNullOrEmpty(m_myId))
                {
                    // Generated lazily and only once, so m_myId keeps one GUID string for the life
                    // of the instance.
                    m_myId = Guid.NewGuid().ToString();
                }

                if (InstrumentationHelper.transId == Guid.Empty)
                {
                    // The transaction id is taken from m_myId only while it is still empty, so the
                    // first ribbon to get here sets it for all later callers.
                    InstrumentationHelper.transId = Guid.Parse(m_myId);
                }

                // Only FileNotFoundException is handled here. Any other exception from
                // instrumentation goes to the outer catch and skips the remaining trace lines.
                try
                {
                    if (firstTimeWordTabSelect || firstTimeOutlookTabSelect)
                    {
                        // Start and end are stamped with the same moment because no service call
                        // is timed here.
                        PerformanceTimer.ServiceStart = DateTime.Now;
                        PerformanceTimer.ServiceEnd = DateTime.Now;
                        #region Instrumentation
                        Instrumentation.Current.InstrumentLog(
                            InstrumentationHelper.PrepareInstrumentationData(
                                InstrumentationFunctionality.Process.ToString(), null, CurAppType.ToString(), null, null,
                                null, null, null));
                        #endregion
                    }
                }
                catch (FileNotFoundException ffnex)
                {
                    AddInTrace.WriteException(ffnex);
                }
                // Runs on every selection, not only the first, unlike the instrumentation log
                // above.
                InstrumentationHelper.ShowPerformanceMessage(InstrumentationFunctionality.Process.ToString());

                AddInTrace.WriteInfo("EventName: AbstractRibbon- TabSelected_Process.Start; StartTime: " + boundaryTime + "; EndTime: " + DateTime.Now + "; ResponseTime: " + (DateTime.Now - boundaryTime).TotalSeconds, TraceLevel.Verbose);
                boundaryTime = DateTime.Now;

                AddInTrace.WriteInfo("EventName: AbstractRibbon- TabSelected_AopHelper.Attach; StartTime: " + boundaryTime + "; EndTime: " + DateTime.Now + "; ResponseTime: " + (DateTime.Now - boundaryTime).TotalSeconds, TraceLevel.Verbose);

                AddInTrace.WriteInfo("EventName: AbstractRibbon- TabSelected_Complete; StartTime: " + startTime + "; EndTime: " + DateTime.Now + "; ResponseTime: " + (DateTime.Now - startTime).TotalSeconds, TraceLevel.Verbose);

                // Both this path and the catch return false, so the callback reports false
                // whatever happened.
                return false;
            }
            catch (Exception ex)
            {
                AddInTrace.WriteException(ex);
                return false;
            }
        }

        /// <summary>
        /// The reminder appears only when the user has not suppressed it and the alert has not been
        /// acknowledged.
        /// </summary>
        private void ShowReminderToRemoveMetadata()
        {
            if (!Preferences.Current.GetSuppressRemoveMetadataReminder && !TelbenoConfiguration.TelbenoConfigurationInstance.IsCcfAlertAcknowledged)
            {
                //If Preference not set, proceeding with showing the CUstom Message
                string remindermessage = CommonFunctions.GetFromResource("RemoveMetaDataReminderMessage");
                string reminderItalicMessage = CommonFunctions.GetFromResource("RemoveMetaDataReminderItalicsMessage");
                string remindermessage2 = CommonFunctions.GetFromResource("RemoveMetaDataReminderMessagePart2");
                CustomMessage dialog = new CustomMessage(new string[] { remindermessage, reminderItalicMessage, remindermessage2 }, "suppressRemoveMetadataReminder");
                dialog.ShowDialog();
                // Marked as acknowledged whatever the user chose in the dialog, so the reminder
                // appears at most once while the flag stays set.
                TelbenoConfiguration.TelbenoConfigurationInstance.IsCcfAlertAcknowledged = true;
                // The preferences are saved to the database only when they now hold a
                // suppressRemoveMetadataReminder element, the key passed to the dialog.
                if (Preferences.Current.UserPreferencesElement != null && Preferences.Current.UserPreferencesElement.Elements("suppressRemoveMetadataReminder").Any())
                {
                    Facade.SaveUserPreferenceToDb(Preferences.Current.UserPreferencesElement.ToString());
                }
            }
        }

        /// <summary>
        /// To initialize the documenttools
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void IntiTabBackgroundWorker_DoWork(object sender, DoWorkEventArgs e)
        {
            // TabSelected throws on a null ctrl before starting the worker, so the argument is
            // non-null on that path.
            IRibbonControl ctrl = e.Argument as IRibbonControl;
            // Polls with no timeout. If the window manager never becomes initialized, the worker
            // never completes and no new worker can start.
            while (!OfficeWindowManager.Current.IsInitialized)
            {
                // Thread.Yield returns false when no other thread is ready to run; the 10 ms sleep
                // then keeps the loop from spinning the CPU.
                if (!Thread.Yield())
                {
                    Thread.Sleep(10);
                }
            }
            // Invoke is synchronous, so the worker waits until InvokeTabSelectedEvent has run on
            // the UI thread. An exception there reaches the worker and ends up in the completion
            // event's Error.
            UIThreadSynchronization.Dispatcher.Invoke(
                delegate
                {
                    this.InvokeTabSelectedEvent(ctrl);
                });
        }

        /// <summary>
        /// After the backgroundworker completion clear the background worker.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void IntiTabBackgroundWorker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            AsyncUtilities.ClearBackgroundWorker(ref this._initTabWorker);
        }

        /// <summary>
        /// The tab manager's part of a tab selection: the window the tab was selected in is
        /// tracked from then on, with its task pane.
        /// </summary>
        private void TabManagerTabSelected(object sender, EventArgs e)
        {
            // Anything that is not a ribbon control, or has no context, is ignored.
            IRibbonControl ctrl = sender as IRibbonControl;
            if (ctrl != null && ctrl.Context != null)
            {
                // Called with true; InvokeTabSelectedEvent later looks up the same context with
                // false.
                Manager.GetOfficeWindow(ctrl.Context, true);
            }
        }

        /// <summary>
        /// Trigger the doctool and taskpane server
        /// </summary>
        /// <param name="ctrl"></param>
        private void InvokeTabSelectedEvent(IRibbonControl ctrl)
        {
            // The window is registered first so that the following lookup for document tools can
            // find it.
            this.TabManagerTabSelected(ctrl, null);
            if (TelbenoConfiguration.TelbenoConfigurationInstance.Adaptation == TelbenoAdaptation.LEX16)
            {
                if (this.CurAppType.Equals(OfficeAppType.WORD))
                {
                    // The as cast gives null if the returned object is not an IOfficeWindow.
                    DTHelpers.ValidateAndInitializeDocumentTools(Manager.GetOfficeWindow(ctrl.Context, false) as IOfficeWindow);
                }
            }
        }

        private void VersionCheck()
        {
            // Version Retrieve config added here to support Word ribbon startup
            try
            {

                Telbeno.ZALSATIA.Manager.Client.VCMManager oVCMManager = new Telbeno.ZALSATIA.Manager.Client.VCMManager();
                string maxRetrieveAllowed = TelbenoConfiguration.TelbenoConfigurationInstance.GetSingleValue("ConfigVersionRetrievalLimit");
                // With no configured limit, one retrieval per day is allowed. A non-numeric value
                // makes Convert.ToInt32 throw FormatException, which the handler below does not
                // catch.
                int iMaxRetrieveAllowed = 1;
                if (!string.IsNullOrEmpty(maxRetrieveAllowed))
                {
                    iMaxRetrieveAllowed = Convert.ToInt32(maxRetrieveAllowed);
                }

                // The folder path is joined by plain concatenation, so it must end with a
                // directory separator.
                string fileName = TelbenoConfiguration.TelbenoConfigurationInstance.TelbenoUserFolderPath + "CommonClientData.xml";
                XDocument clientDataDocument = XDocument.Load(fileName);
                // All three elements and their Value attributes must exist. A missing one throws
                // NullReferenceException, which escapes this method.
                XElement retrieveCount = clientDataDocument.Root.Element("ConfigVersionRetrievedCount");
                int iTotalRetrievedCount = 0;

                if (!string.IsNullOrEmpty(retrieveCount.Attribute("Value").Value))
                {
                    iTotalRetrievedCount = Convert.ToInt32(retrieveCount.Attribute("Value").Value);
                }
                XElement CurrentDateElement = clientDataDocument.Root.Element("ConfigVersionRetrievedStartDateTime");
                XElement LastRetrievedDateElement = clientDataDocument.Root.Element("LastConfigVersionRetrievedTime");

                DateTime configVersionAllowedDate;
                DateTime lastConfigVersionDateTime = DateTime.Now;
                DateTime nextAllowedRetrieveConfig;
                // Divides a day evenly among the allowed refreshes, e.g. a limit of 3 gives 24 / 3
                // = 8 hours between refreshes. Integer division drops the remainder, so a limit of
                // 5 gives 4 hours. A limit of zero throws DivideByZeroException, which the
                // TelbenoServiceException handler below does not catch.
                int hoursDiff = 24 / iMaxRetrieveAllowed;

                if (!string.IsNullOrEmpty(CurrentDateElement.Attribute("Value").Value))
                {
                    configVersionAllowedDate = Convert.ToDateTime(CurrentDateElement.Attribute("Value").Value);
                }
                else
                {
                    // An empty start date opens the daily window now.
                    configVersionAllowedDate = DateTime.Now;
                }
                if (!string.IsNullOrEmpty(LastRetrievedDateElement.Attribute("Value").Value))
                {
                    lastConfigVersionDateTime = Convert.ToDateTime(LastRetrievedDateElement.Attribute("Value").Value);
                    // For example, last retrieved at 09:00 with a limit of 3 gives 8 hours, so the
                    // next retrieval is allowed from 17:00.
                    nextAllowedRetrieveConfig = lastConfigVersionDateTime.AddHours(hoursDiff);
                }
                else
                {
                    // With no recorded retrieval, one is allowed immediately.
                    nextAllowedRetrieveConfig = DateTime.Now;
                }

                DateTime nextDay = configVersionAllowedDate.AddDays(1);
                // Once a full day has passed since the window start, the count resets and the
                // window moves forward by exactly one day, not to today. For example, a Monday
                // 08:00 start checked on Wednesday 10:00 becomes Tuesday 08:00.
                if (DateTime.Now > nextDay)
                {
                    iTotalRetrievedCount = 0;
                    configVersionAllowedDate = nextDay;
                    nextDay = nextDay.AddDays(1);
                }

                // Retrieval needs all of the following: the count is under the limit, the spacing
                // interval has elapsed, and the window start is before its end. With a limit of 3
                // and 3 retrievals already made, nothing runs until the count resets.
                if (iMaxRetrieveAllowed > iTotalRetrievedCount && DateTime.Now >= nextAllowedRetrieveConfig && configVersionAllowedDate < nextDay)
                {
                    oVCMManager.RetrieveConfig();
                    iTotalRetrievedCount += 1;
                    // The count, the window start and the retrieval time are written back before
                    // saving. The dates use DateTime.ToString, which Convert.ToDateTime reads back
                    // above under the same culture.
                    retrieveCount.Attribute("Value").Value = iTotalRetrievedCount.ToString();
                    CurrentDateElement.Attribute("Value").Value = configVersionAllowedDate.ToString();
                    LastRetrievedDateElement.Attribute("Value").Value = DateTime.Now.ToString();
                    clientDataDocument.Save(fileName);
                }

            }
            catch (Telbeno.Zalsatia.ExceptionHandler.TelbenoServiceException lex)
            {
                // Only service exceptions are logged here; anything else propagates to the caller.
                AddInTrace.WriteException(lex);
            }
            // Version Retrieve config restartup code ends here.
        }

        #endregion

        #region Private Event Handlers

        #endregion

        #endregion

        #region Methods

        #region Protected Methods
        #endregion

        #region Public Methods

        /// <summary>
        /// Control event handler for client control
        /// </summary>
        /// <param name="ctrl">Ribbon control</param>
        /// <returns>returns client id</returns>
        public string GetLabel(IRibbonControl ctrl)
        {
            try
            {
                if (ctrl == null)
                {
                    // A null control gets an empty label rather than the default text.
                    return string.Empty;
                }
                // IsNullOrWhiteSpace alone already covers the null and empty cases.
                if (string.IsNullOrEmpty(m_clientId) || string.IsNullOrWhiteSpace(m_clientId))
                {
                    if (TelbenoConfiguration.TelbenoConfigurationInstance.Adaptation == TelbenoAdaptation.LxLITIN || TelbenoConfiguration.TelbenoConfigurationInstance.Adaptation == TelbenoAdaptation.LEX01)
                    {
                        // With no client id set, the LxLITIN and LEX01 adaptations show "Matter"
                        // and all others show "Client ID".
                        return "Matter";
                    }
                    else
                    {
                        return "Client ID";
                    }
                }

                string inputString = m_clientId.Trim();
                // Trimmed ids longer than 10 characters are cut. For example, "ABCDEFGHIJKL"
                // becomes "ABCDEFGHIJ... " with a trailing space.
                if (inputString.Length > 10)
                {
                    inputString = inputString.Substring(0, 10) + "... ";
                }

                return inputString;
            }
            catch (Exception exception)
            {
                AddInTrace.WriteException(exception);
                // On an exception the label callback returns null, not the default text.
                return null;
            }
        }

        /// <summary>
        /// Gets Screentip
        /// </summary>
        /// <param name="ctrl">ribbon</param>
        /// <returns>string value</returns>
        public string GetClientScreentip(IRibbonControl ctrl)
        {
            try
            {
                if (ctrl == null)
                {
                    return string.Empty;
                }

                if (!string.IsNullOrEmpty(m_clientId))
                {
                    // The screentip shows the whole trimmed id, without the 10-character cut that
                    // GetLabel applies.
                    return m_clientId.Trim();
                }
                else
                {
                    // Reached only when m_clientId is null or empty, and returns it unchanged.
                    return m_clientId;
                }
            }
            catch (Exception exception)
            {
                AddInTrace.WriteException(exception);
                return null;
            }
        }

        /// <summary>
        /// DT Button label
        /// </summary>
        /// <param name="ctrl">Ribbon Control</param>
        /// <returns>Button Label</returns>
        public string GetAnalyzeLabel(IRibbonControl ctrl)
        {
            try
            {
                string label = string.Empty;
                if (ctrl == null || ctrl.Context == null)
                {
                    return label;
                }
                // With no window for the context, label stays empty and the adaptation default
                // below applies.
                IOfficeWindow ownr = Manager.HaveOfficeWindow(ctrl.Context);

                if (ownr != null)
                {
                    // The LxLITIN, LEX01 and DIT01 adaptations read AnalyzeButtonLabel; every
                    // other adaptation reads AnalyzeLabel.
                    if (TelbenoConfiguration.TelbenoConfigurationInstance.Adaptation == TelbenoAdaptation.LxLITIN || TelbenoConfiguration.TelbenoConfigurationInstance.Adaptation == TelbenoAdaptation.LEX01 || TelbenoConfiguration.TelbenoConfigurationInstance.Adaptation == TelbenoAdaptation.DIT01)
                    {
                        label = ownr.AnalyzeButtonLabel;
                    }
                    else
                    {
                        label = ownr.AnalyzeLabel;
                    }
                }

                if (string.IsNullOrWhiteSpace(label))
                {
                    // The LEX16 adaptation falls back to "Find All"; all others fall back to
                    // "Analyse".
                    label = TelbenoConfiguration.TelbenoConfigurationInstance.Adaptation == TelbenoAdaptation.LEX16 ? "Find All" : "Analyse";
                }
                
                return label;
            }
            catch (Exception exception)
            {
                AddInTrace.WriteException(exception);
                return null;
            }
        }

        public string GetCasesandLegislationLabel(IRibbonControl ctrl)
        {
            try
            {
                string label = string.Empty;
                if (ctrl == null || ctrl.Context == null)
                {
                    return label;
                }
                IOfficeWindow ownr = Manager.HaveOfficeWindow(ctrl.Context);

                if (ownr != null)
                {
                    // Only a non-empty window label is copied. A whitespace-only label is copied
                    // but then replaced by the default below.
                    if (!string.IsNullOrEmpty(ownr.CasesandLegislationButtonLabel))
                    {
                        label = ownr.CasesandLegislationButtonLabel;
                    }
                }

                if (string.IsNullOrWhiteSpace(label))
                {
                    label = "Cases and Legislation";
                }

                return label;
            }
            catch (Exception exception)
            {
                // As with the other label callbacks, failures are logged and null is returned.
                AddInTrace.WriteException(exception);
                return null;
            }
        }

        #endregion

        #region Private Methods

        #endregion

        #region Private Static Methods

        #endregion

        #endregion

        #region IDisposable Members

        #endregion
    }
}
