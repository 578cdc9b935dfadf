/*
 * Handles two ribbon clicks: uploading the active Word document to work folders, and opening the
 * work folders view. Both first pass Facade.ValidateAndOpenForms and then
 * SwitchPanesBetweenOldAndNew, forwarding the caller's ref flags, and act only if both succeed.
 * The upload strips four custom properties, sends their old values with the document XML, writes
 * back the values from the response and saves. If anything throws first, it restores the old
 * values. Authentication errors sign the user out and other errors are logged; neither reaches the
 * caller.
 */
using Telbeno.Zalsatia.Manager;
using Telbeno.Zalsatia.Client;
using Telbeno.Zalsatia.Common;
using Telbeno.Zalsatia.ExceptionHandler;
using Telbeno.Zalsatia.Helper;
using Telbeno.Zalsatia.Logger;
using Telbeno.Zalsatia.Ribbon.Helpers;
using Microsoft.CSharp.RuntimeBinder;
using Microsoft.Office.Core;
using Microsoft.Office.Interop.Word;
using System;

namespace Telbeno.Zalsatia.Ribbon.RibbonActions
{
    /// <summary>
    /// This entity  contains logic for workfolder like upload, show workfolder etc.
    /// </summary>
    public class WorkfolderAction
    {
        /// <summary>
        /// The ribbon handed to SwitchPanes and UndoAnalysis; it is set once by the public
        /// constructor.
        /// </summary>
        IRibbonUI m_ribbon;

        /// <summary>
        /// Taken from OfficeWindowManager.Current at construction and used only to find the active
        /// window's view when opening work folders.
        /// </summary>
        private OfficeWindowManager Manager { get; set; }
        /// <summary>
        /// May be null if the constructor received null. OnUploadClick then fills it from the
        /// ribbon control's context, while OnOpenWorkFoldersClick passes it to SwitchPanes as it
        /// is.
        /// </summary>
        private Application _application;

        private bool AuthenticationExceptionThrown { get; set; }
        private bool ExceptionThrown { get; set; }
        private bool JobExceptionThrown { get; set; }


        private WorkfolderAction()
        { }
        /// <summary>
        /// Initializes the workfolder action.
        /// </summary>
        /// <param name="ribbon"> m_ribbon object</param>
        public WorkfolderAction(IRibbonUI ribbon, Application Application)
        {
            m_ribbon = ribbon;
            Manager = OfficeWindowManager.Current;
            _application = Application;
            AuthenticationExceptionThrown = false;
        }

        /// <summary>
        /// Lacunchs Upload Documents
        /// </summary>
        /// <param name="ctrl">Ribbon Button</param>
        public  void OnUploadClick(IRibbonControl ctrl, bool WordCtrlClickHyperlinkToOpen, ref bool _permanentLinkPressed, ref bool _permanentShepLinkPressed, ref bool _isWordCtrlClickHyperlinkToOpenChanged)
        {

            // Errors anywhere in the upload end here. An authentication error signs the user out
            // and any other error is logged; in both cases instrumentation records the message and
            // session ID.
            try
            {
                Microsoft.Office.Interop.Word.Document _document = null;
                // With a null control the context stays a plain object, so if _application is also
                // null the dynamic Application lookup throws and the outer catch logs it.
                object context = new object();
                if (ctrl != null)
                    context = ctrl.Context;

                if (_application == null)
                {
                    _application = (Microsoft.Office.Interop.Word.Application)((dynamic)context).Application;
                }

                _document = _application.ActiveDocument;

                // If validation fails, the click ends before any pane switch or document change.
                if (!Facade.ValidateAndOpenForms())
                    return;



                var realTimePattern  = new SwitchPanes(m_ribbon, _application);
                // The ref flags are forwarded so SwitchPanes can update the caller's state; the
                // upload runs only when it returns true.
                if (realTimePattern.SwitchPanesBetweenOldAndNew(ctrl, WordCtrlClickHyperlinkToOpen, ref _permanentLinkPressed, ref _permanentShepLinkPressed, ref _isWordCtrlClickHyperlinkToOpenChanged))
                {
                    // Runs before the document XML is read below, so the uploaded content is the
                    // document as this step leaves it.
                    UndoAnalysis.Execute(_document, m_ribbon, false, false, false);
                    Telbeno.Zalsatia.Diagnostics.Service.Instrumentation.Current.InstrumentLog(
                       InstrumentationHelper.PrepareInstrumentationData(InstrumentationFunctionality.UploadDocument.ToString(), null, OfficeAppType.Word.ToString()));


                    // ReadDocumentProperty overwrites each value and gives null for a missing
                    // property; nulls are later sent as empty strings and skipped on restore.
                    string docId = string.Empty; string docETag = string.Empty; string docParentFolderId = string.Empty; string docname = string.Empty;
                    // Stays true until the new properties are written; after that, a failure such
                    // as during Save no longer puts old values back.
                    bool restoreProps = true;
                    try
                    {
                    // Need to delete the Document Properties on the Uploaded document so that when the doc is saved it has the new props from the upload
                    docId = ReadDocumentProperty(_document, "LN Folder Item ID"); DeleteDocumentProperty(_document, "LN Folder Item ID");
                    // Each value is read before its property is deleted, so it survives for the
                    // request and a restore. These helpers log their own errors and do not throw,
                    // so a failed read or delete never reaches the catch below.
                    docETag = ReadDocumentProperty(_document, "ETag"); DeleteDocumentProperty(_document, "ETag");
                    docParentFolderId = ReadDocumentProperty(_document, "LN Parent Folder ID"); DeleteDocumentProperty(_document, "LN Parent Folder ID");
                    docname = ReadDocumentProperty(_document, "LN Folder Item Title"); DeleteDocumentProperty(_document, "LN Folder Item Title");

                    // Missing values go into the request as empty strings; the document path comes
                    // from FullName.
                    WorkFoldersUpload upload = new WorkFoldersUpload() { DocFullName = _document.FullName };
                    upload.FileID = docId == null ? "" : docId;
                    upload.ETag = docETag == null ? "" : docETag;
                    upload.FolderId = docParentFolderId == null ? "" : docParentFolderId;
                    upload.FileTitle = docname == null ? "" : docname;
                    // WordOpenXML gives the document's current content as a Flat OPC XML string,
                    // including edits not yet saved to disk.
                    upload.DocContent = _document.WordOpenXML;

                    // turn off screen updating to prevent the flashing screen when things are being deteleted and added to documents
                    _application.ScreenUpdating = false;
                    // The service reply is deserialized into a WorkFoldersUploadResponse; screen
                    // updating, turned off just above, comes back on in the finally block whatever
                    // happens.
                    var resp = (WorkFoldersUploadResponse)Telbeno.Zalsatia.Common.CommonFunctions.DataContractDeserializeObject(Facade.OpenWorkFolder(upload), typeof(WorkFoldersUploadResponse));
                    // New properties are written when the upload succeeded or the document already
                    // had an item ID. Example: a null response with docId "A1" re-adds "A1" and
                    // the other old values.
                    if ((resp != null && resp.IsSuccess.ToBool()) || !string.IsNullOrEmpty(docId))// response should never return false. But if for some reason, we still put the DocumentProperties back for it to be recreated on the doc.
                    {
                        // Update with the new returned values
                        AddDocumentProperty(_document, "LN Folder Item ID", MsoDocProperties.msoPropertyTypeString, resp != null && !string.IsNullOrEmpty(resp.FileID) ? resp.FileID : docId);
                        // Each property takes the response field when it is non-empty and
                        // otherwise the old value; for example, an empty resp.ETag keeps docETag.
                        AddDocumentProperty(_document, "ETag", MsoDocProperties.msoPropertyTypeString, resp != null && !string.IsNullOrEmpty(resp.ETag) ? resp.ETag : docETag);
                        AddDocumentProperty(_document, "LN Parent Folder ID", MsoDocProperties.msoPropertyTypeString, resp != null && !string.IsNullOrEmpty(resp.FolderId) ? resp.FolderId : docParentFolderId);
                        AddDocumentProperty(_document, "LN Folder Item Title", MsoDocProperties.msoPropertyTypeString, resp != null && !string.IsNullOrEmpty(resp.DocumentName) ? resp.DocumentName : docname);
                        restoreProps = false;

                        // only save the document if it has a path(i.e. it has been saved once before). Otherwise it was a new doc that needs to be saved as
                        if (!string.IsNullOrEmpty(_document.Path))
                        {
                            // Saved is cleared before Save and set after it, so Word regards the
                            // document as unchanged once the new properties are written.
                            _document.Saved = false; _document.Save(); _document.Saved = true;
                        }
                    }
                    }
                    catch
                    {
                        // Put the old values back when the upload did not complete.
                        if (restoreProps)
                        {
                            // Only values that were read are put back; RestoreDocumentProperty
                            // skips a null value, so a property the document never had stays
                            // absent.
                            RestoreDocumentProperty(_document, "LN Folder Item ID", docId);
                            RestoreDocumentProperty(_document, "ETag", docETag);
                            RestoreDocumentProperty(_document, "LN Parent Folder ID", docParentFolderId);
                            RestoreDocumentProperty(_document, "LN Folder Item Title", docname);
                        }
                        // Rethrows the original exception so the outer handlers log it or sign the
                        // user out.
                        throw;
                    }
                    finally
                    {
                        // Screen updating is turned back on whether or not the upload completed.
                        _application.ScreenUpdating = true;
                    }
                }
            }
            catch (TelbenoAuthenticationException ex)
            {
                // An authentication error is recorded with the message and session ID, and then
                // the user is signed out.
                Telbeno.Zalsatia.Diagnostics.Service.Instrumentation.Current.InstrumentLog(
                    InstrumentationHelper.PrepareInstrumentationData(
                    InstrumentationFunctionality.InitializeFlow.ToString(), InstrumentationCategory.Interact.ToString(), OfficeAppType.Word.ToString(),
                    null, null, null, null, "wa_ErrorMessage:" + ex.Message.ToString() + "|" + Preferences.Current.LNSessionId.ToString() + "||"));
                Telbeno.Zalsatia.Client.Facade.SignOutFromZalsatia();
            }
            catch (Exception ex)
            {
                Telbeno.Zalsatia.Diagnostics.Service.Instrumentation.Current.InstrumentLog(
                    InstrumentationHelper.PrepareInstrumentationData(
                    InstrumentationFunctionality.InitializeFlow.ToString(), InstrumentationCategory.Interact.ToString(), OfficeAppType.Word.ToString(),
                    null, null, null, null, "wa_ErrorMessage:" + ex.Message.ToString() + "|" + Preferences.Current.LNSessionId.ToString() + "||"));
                // Other errors get the same instrumentation record and are also written to the
                // trace; the click then ends without a message.
                AddInTrace.WriteException(ex);
            }
        }

        /// <summary>
        /// Opens the workfolders when the WorkFolder Button on the Ribbon is clicked
        /// </summary>
        /// <param name="ctrl">Ribbon control</param>
        public  void OnOpenWorkFoldersClick(IRibbonControl ctrl, bool WordCtrlClickHyperlinkToOpen, ref bool _permanentLinkPressed, ref bool _permanentShepLinkPressed, ref bool _isWordCtrlClickHyperlinkToOpenChanged)
        {
            // Uses the same gate as the upload: validation and then the pane switch must both pass
            // before work folders are opened through the active window's view notifier.
            try
            {
                if (!Facade.ValidateAndOpenForms())
                    return;
               
                var realTimePattern = new SwitchPanes(m_ribbon, _application);
                if (realTimePattern.SwitchPanesBetweenOldAndNew(ctrl, WordCtrlClickHyperlinkToOpen, ref _permanentLinkPressed, ref _permanentShepLinkPressed, ref _isWordCtrlClickHyperlinkToOpenChanged))
                {
                    // The active office window is cast to IView before its Notifier is used; a
                    // failed cast or a null window ends in the outer catch.
                    Telbeno.Zalsatia.Diagnostics.Service.Instrumentation.Current.InstrumentLog(
                       InstrumentationHelper.PrepareInstrumentationData(InstrumentationFunctionality.InitializeFlow.ToString(), null, OfficeAppType.Word.ToString()));

                    ((IView)Manager.GetOfficeWindow(Manager.ActiveWindow, false)).Notifier.OpenWorkFolders();
                }
              
            }
            catch (TelbenoAuthenticationException ex)
            {
                Telbeno.Zalsatia.Diagnostics.Service.Instrumentation.Current.InstrumentLog(
                    InstrumentationHelper.PrepareInstrumentationData(
                    InstrumentationFunctionality.InitializeFlow.ToString(), InstrumentationCategory.Interact.ToString(), OfficeAppType.Word.ToString(),
                    null, null, null, null, "wa_ErrorMessage:" + ex.Message.ToString() + "|" + Preferences.Current.LNSessionId.ToString() + "||"));
                Telbeno.Zalsatia.Client.Facade.SignOutFromZalsatia();
            }
            catch (Exception ex)
            {
                Telbeno.Zalsatia.Diagnostics.Service.Instrumentation.Current.InstrumentLog(
                    InstrumentationHelper.PrepareInstrumentationData(
                    InstrumentationFunctionality.InitializeFlow.ToString(), InstrumentationCategory.Interact.ToString(), OfficeAppType.Word.ToString(),
                    null, null, null, null, "wa_ErrorMessage:" + ex.Message.ToString() + "|" + Preferences.Current.LNSessionId.ToString() + "||"));
                AddInTrace.WriteException(ex);
            }
        }

        /// <summary>
        /// Reads the given custom document property from the active document.
        /// </summary>
        /// <param name="activeDocument">Microsoft.Office.Interop.Word.Document</param>
        /// <param name="propertyName">Custom Propert name</param>
        /// <returns></returns>
        public  string ReadDocumentProperty(Document activeDocument, string propertyName)
        {
            return ManageDocumentProperties.ReadDocumentProperty(activeDocument, propertyName);
        }

        /// <summary>
        /// Deletes the given custom document property.
        /// </summary>
        /// <param name="activeDocument">Microsoft.Office.Interop.Word.Document</param>
        /// <param name="propertyName">Custom Propert name</param>
        public  void DeleteDocumentProperty(Document activeDocument, string propertyName)
        {
            ManageDocumentProperties.DeleteDocumentProperty(activeDocument, propertyName);
        }

        /// <summary>
        /// Adds the given custom document property.
        /// </summary>
        /// <param name="activeDocument">Microsoft.Office.Interop.Word.Document</param>
        /// <param name="propertyName">Custom Propert name</param>
        /// <param name="propType">Custom Propert type</param>
        /// <param name="propValue">Custom Propert value</param>
        public  void AddDocumentProperty(Document activeDocument, string propertyName, MsoDocProperties propType, object propValue)
        {
            ManageDocumentProperties.AddDocumentProperty(activeDocument, propertyName, propType, propValue);
        }

        /// <summary>
        /// Puts a previously read value back under its name. The delete first clears any property
        /// of that name, so the add works whether or not the upload's own delete had already run.
        /// </summary>
        private void RestoreDocumentProperty(Document activeDocument, string propertyName, string propValue)
        {
            // A null value, which ReadDocumentProperty returns for a missing property or a failed
            // read, re-creates nothing.
            if (propValue == null)
                return;
            DeleteDocumentProperty(activeDocument, propertyName);
            AddDocumentProperty(activeDocument, propertyName, MsoDocProperties.msoPropertyTypeString, propValue);
        }
    }

}
