/*
 * Uploads the selected text of the active Word document to a clause bank folder and keeps the
 * document's link to that folder in four custom document properties. The click handler finds the
 * Word application and document, captures the selection, and lets SwitchPanes decide whether to go
 * on. It then reads and removes each link property and sends them with the selection through
 * Facade. Afterwards it writes back either the returned values or the earlier ones. The private
 * helpers pass straight through to ManageDocumentProperties.
 */
using Telbeno.Zalsatia.Manager;
using Telbeno.Zalsatia.Client;
using Telbeno.Zalsatia.Common;
using Telbeno.Zalsatia.Diagnostics.Service;
using Telbeno.Zalsatia.ExceptionHandler;
using Telbeno.Zalsatia.Helper;
using Telbeno.Zalsatia.Logger;
using Telbeno.Zalsatia.Ribbon.Helpers;
using Microsoft.Office.Core;
using Microsoft.Office.Interop.Word;
using System;
using System.IO;

namespace Telbeno.Zalsatia.Ribbon.RibbonActions
{
    public class AddToClauseBankAction
    {
        /// <summary>
        /// Passed on to SwitchPanes and UndoAnalysis on every click.
        /// </summary>
        private IRibbonUI m_ribbon;
        /// <summary>
        /// Can be null after construction; the first click then takes it from the control's
        /// context, and later clicks reuse that value.
        /// </summary>
        private Microsoft.Office.Interop.Word.Application _application;

        /// <summary>
        /// Taken from OfficeWindowManager.Current once, at construction, and used to find the
        /// office window for the click context.
        /// </summary>
        private OfficeWindowManager Manager { get; set; }
        private bool AuthenticationExceptionThrown { get; set; }
        private bool ExceptionThrown { get; set; }
        private bool JobExceptionThrown { get; set; }

        public AddToClauseBankAction(IRibbonUI ribbon, Microsoft.Office.Interop.Word.Application Application)
        {
            this.m_ribbon = ribbon;
            this.Manager = OfficeWindowManager.Current;
            this._application = Application;
            this.AuthenticationExceptionThrown = false;
        }

        public void OnMenuAddToClauseBankClick(IRibbonControl ctrl,
            bool WordCtrlClickHyperlinkToOpen,
            ref bool _permanentLinkPressed,
            ref bool _permanentShepLinkPressed,
            ref bool _isWordCtrlClickHyperlinkToOpenChanged)
        {
            try
            {
                Microsoft.Office.Interop.Word.Document activeDoc = null;
                // Stays a plain object when ctrl is null; if _application is also null, the
                // dynamic Application lookup below throws at run time and the general catch logs
                // it.
                object context = new object();
                if (ctrl != null)
                    context = ctrl.Context;
                if (_application == null)
                    _application = ((dynamic)context).Application;
                activeDoc = _application.ActiveDocument;

                // A false result ends the click before any document property is read or removed.
                if (!Facade.ValidateAndOpenForms())
                    return;

                var officeWindow = this.Manager.GetOfficeWindow(context, false);
                officeWindow.IsClosed = false;

                // Captured before SwitchPanes and UndoAnalysis run; this is the text sent as
                // DocContent.
                string editedContent = officeWindow.SelectedText;
                SwitchPanes switchpanes = new SwitchPanes(this.m_ribbon, this._application);
                // When this returns false, nothing else happens: no undo analysis, no
                // instrumentation and no upload.
                if (switchpanes.SwitchPanesBetweenOldAndNew(ctrl, WordCtrlClickHyperlinkToOpen, ref _permanentLinkPressed,
                                                    ref _permanentShepLinkPressed, ref _isWordCtrlClickHyperlinkToOpenChanged))
                {
                    UndoAnalysis.Execute(activeDoc, m_ribbon, true, true, true);

                    Instrumentation.Current.InstrumentLog(InstrumentationHelper.PrepareInstrumentationData
                        (InstrumentationFunctionality.AddToClauseBank_Clicked.ToString(),
                        null,
                        OfficeAppType.Word.ToString(), null,
                        null, null, null, null));

                    // Each link property is read and then deleted at once. If the success branch
                    // below is not taken, or an exception is thrown before they are re-added, the
                    // values read here are written back.
                    string fileId = ReadDocumentProperty(activeDoc, "LN Folder Item ID");
                    this.DeleteDocumentProperty(activeDoc, "LN Folder Item ID");
                    string eTag = ReadDocumentProperty(activeDoc, "ETag");
                    this.DeleteDocumentProperty(activeDoc, "ETag");
                    string parentFolderId = ReadDocumentProperty(activeDoc, "LN Parent Folder ID");
                    this.DeleteDocumentProperty(activeDoc, "LN Parent Folder ID");
                    string title = ReadDocumentProperty(activeDoc, "LN Folder Item Title");
                    this.DeleteDocumentProperty(activeDoc, "LN Folder Item Title");

                    bool propertiesWritten = false;
                    try
                    {
                        ClauseBankUpload clauseBankUpload = new ClauseBankUpload
                        {
                            DocFullName = activeDoc.Name,
                            FileID = (fileId == null) ? string.Empty : fileId,
                            ETag = (eTag == null) ? string.Empty : eTag,
                            FolderId = (parentFolderId ?? string.Empty),
                            FileTitle = (title ?? string.Empty),
                            DocContent = editedContent
                        };
                        // Only the bare name is sent, for example "Contract.docx" becomes
                        // "Contract"; an unsaved "Document1" has no extension and stays as it is.
                        clauseBankUpload.DocFullName = Path.GetFileNameWithoutExtension(clauseBankUpload.DocFullName);

                        // ScreenUpdating is turned back on in the finally block below, also when an
                        // exception is thrown during the upload or the property writes.
                        _application.ScreenUpdating = false;
                        // Returns the serialized response that the next line turns into a
                        // ClauseBankUploadResponse.
                        var result = Facade.OpenClauseBankFolder(clauseBankUpload);

                        ClauseBankUploadResponse response = (ClauseBankUploadResponse)CommonFunctions.DataContractDeserializeObject(result, typeof(ClauseBankUploadResponse));
                        // Because && binds tighter than ||, this means (response present and
                        // successful) or (document already linked). For example, response null and
                        // fileId "a1" still enters the branch and writes the old values back.
                        if (response != null && response.IsSuccess.ToBool() || !string.IsNullOrEmpty(fileId))
                        {
                            // Each property prefers a non-empty value from the response and
                            // otherwise keeps what was read before. When response is null, the ?.
                            // operator yields null, so the old value is used.
                            this.AddDocumentProperty(activeDoc, "LN Folder Item ID", MsoDocProperties.msoPropertyTypeString, !string.IsNullOrEmpty(response?.FileID) ? response.FileID : fileId);
                            this.AddDocumentProperty(activeDoc, "ETag", MsoDocProperties.msoPropertyTypeString, !string.IsNullOrEmpty(response?.ETag) ? response.ETag : eTag);
                            this.AddDocumentProperty(activeDoc, "LN Parent Folder ID", MsoDocProperties.msoPropertyTypeString, !string.IsNullOrEmpty(response?.FolderId) ? response.FolderId : parentFolderId);
                            this.AddDocumentProperty(activeDoc, "LN Folder Item Title", MsoDocProperties.msoPropertyTypeString, !string.IsNullOrEmpty(response?.DocumentName) ? response.DocumentName : title);
                            propertiesWritten = true;
                            // An empty Path means the document was never saved to disk, so only
                            // already saved documents are written. Setting Saved to false makes
                            // Save write even when Word sees no other edits, and setting it to
                            // true afterwards leaves the document clean.
                            if (!string.IsNullOrEmpty(activeDoc.Path))
                            {
                                activeDoc.Saved = false;
                                activeDoc.Save();
                                activeDoc.Saved = true;
                            }
                        }
                    }
                    finally
                    {
                        _application.ScreenUpdating = true;
                        // This covers a failed upload on an unlinked document and any exception
                        // thrown inside the try. It runs before the catch blocks below.
                        if (!propertiesWritten)
                            this.RestoreDocumentProperties(activeDoc, fileId, eTag, parentFolderId, title);
                    }
                }
            }
            catch (TelbenoAuthenticationException authenticationEx)
            {
                // The message is built as "wa_ErrorMessage:" + message + "|" + session id + "||".
                // The same layout is used in the general catch.
                Instrumentation.Current.InstrumentLog(InstrumentationHelper.PrepareInstrumentationData
                   (InstrumentationFunctionality.AddToClauseBank_ButtonClicked.ToString(),
                    InstrumentationCategory.Error.ToString(),
                    OfficeAppType.Word.ToString(),
                    null,
                    null,
                    null,
                    null,
                    "wa_ErrorMessage:" + authenticationEx.Message.ToString() + "|" + Preferences.Current.LNSessionId.ToString() + "||"));
                // Signs the user out after the failure is logged; the document properties have
                // already been restored by the inner finally by this point.
                Facade.SignOutFromZalsatia();
            }
            catch (Exception ex)
            {
                Instrumentation.Current.InstrumentLog(InstrumentationHelper.PrepareInstrumentationData
                    (InstrumentationFunctionality.AddToClauseBank_ButtonClicked.ToString(),
                    InstrumentationCategory.Error.ToString(),
                    OfficeAppType.Word.ToString(),
                    null,
                    null,
                    null,
                    null,
                    "wa_ErrorMessage:" + ex.Message.ToString() + "|" + Preferences.Current.LNSessionId.ToString() + "||"));
                // Writes the exception to the add-in trace in addition to the instrumentation
                // entry above; the user is not signed out for these errors.
                AddInTrace.WriteException(ex);
            }
        }

        //property handling functionality
        private string ReadDocumentProperty(Microsoft.Office.Interop.Word.Document activeDocument, string propertyName)
        {
            // Passes through to ManageDocumentProperties; the click handler treats a null result
            // as "property absent".
            return ManageDocumentProperties.ReadDocumentProperty(activeDocument, propertyName);
        }

        private void DeleteDocumentProperty(Microsoft.Office.Interop.Word.Document activeDocument, string propertyName)
        {
            ManageDocumentProperties.DeleteDocumentProperty(activeDocument, propertyName);
        }

        private void AddDocumentProperty(Microsoft.Office.Interop.Word.Document activeDocument, string propertyName, Microsoft.Office.Core.MsoDocProperties propType, object propValue)
        {
            ManageDocumentProperties.AddDocumentProperty(activeDocument, propertyName, propType, propValue);
        }

        /// <summary>
        /// Only non-null values are added back, so a property that was absent before the click
        /// stays absent. An empty string that was read is still written back.
        /// </summary>
        private void RestoreDocumentProperties(Microsoft.Office.Interop.Word.Document activeDocument, string fileId, string eTag, string parentFolderId, string title)
        {
            if (fileId != null)
                this.AddDocumentProperty(activeDocument, "LN Folder Item ID", MsoDocProperties.msoPropertyTypeString, fileId);
            if (eTag != null)
                this.AddDocumentProperty(activeDocument, "ETag", MsoDocProperties.msoPropertyTypeString, eTag);
            if (parentFolderId != null)
                this.AddDocumentProperty(activeDocument, "LN Parent Folder ID", MsoDocProperties.msoPropertyTypeString, parentFolderId);
            if (title != null)
                this.AddDocumentProperty(activeDocument, "LN Folder Item Title", MsoDocProperties.msoPropertyTypeString, title);
        }
    }
}
