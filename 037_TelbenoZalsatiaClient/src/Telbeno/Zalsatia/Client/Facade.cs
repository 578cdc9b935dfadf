using System;
using System.IO;
using System.Reflection;
using Telbeno.Zalsatia.ClientProxy;
using Telbeno.Zalsatia.Common;
using Telbeno.Zalsatia.Helper;
using Telbeno.Zalsatia.Logger;

namespace Telbeno.Zalsatia.Client
{
    /// <summary>
    /// The ribbon's way in to sign-in, preferences, client ID and the folder uploads. The sign-in,
    /// preference and client ID dialogs belong to the Preferences assembly, which is built on this
    /// one, so its helpers' Execute* methods are called by name, as the communication model calls
    /// the panes'.
    /// </summary>
    public static class Facade
    {
        private const string PreferencesHelper = "Telbeno.Zalsatia.Preferences.PreferencesDialogHelper, Telbeno.Zalsatia.Preferences";
        private const string ClientIdHelper = "Telbeno.Zalsatia.Preferences.ClientIdHelpers, Telbeno.Zalsatia.Preferences";

        /// <summary>True when the user is signed in, entitled and has a client ID where one is needed; otherwise the dialogs that fix it are shown and the answer is false.</summary>
        public static bool ValidateAndOpenForms(bool checkOnlySignIn = false)
        {
            return Execute(PreferencesHelper, "ExecuteValidateAndOpenForms", checkOnlySignIn) as bool? ?? false;
        }

        public static bool ValidateSAMLAuthentication()
        {
            return Execute(PreferencesHelper, "ExecuteValidateSAMLAuthentication") as bool? ?? false;
        }

        public static void ShowPreferenceForm(PreferenceCallerType callerType)
        {
            Execute(PreferencesHelper, "ExecuteShowPreferencesDialog", callerType);
        }

        public static void ShowPreferenceFormFromSuggestionDialog()
        {
            Execute(PreferencesHelper, "ExecuteShowPreferencesFromSuggestionDialog");
        }

        public static void SaveUserPreferenceToDb(string userPreference)
        {
            Execute(PreferencesHelper, "SaveUserPreferenceToDb", userPreference);
        }

        public static void ShowClientIdForm()
        {
            Execute(ClientIdHelper, "ExecuteShowClientIdDialog");
        }

        /// <summary>Ends the session: session cookies dropped, the user set to "None" and the entitlement cleared.</summary>
        public static void SignOutFromZalsatia()
        {
            try
            {
                CookieHelper.ClearSessionCookies();
                Preferences.Current.LNSessionId = string.Empty;
                Preferences.Current.HasSignedOutHappened = true;
                Preferences.Current.SaveCurrentTelbenoUserId("None");
                Preferences.Current.UpdateEntitlement(null);
            }
            catch (Exception ex)
            {
                AddInTrace.WriteException(ex);
            }
        }

        /// <summary>Puts the document in its work folder (a new file, or a new version of the file it came from); the answer as WorkFoldersUploadResponse XML.</summary>
        public static string OpenWorkFolder(WorkFoldersUpload upload)
        {
            var proxy = new WorkFolderServiceClient();
            var response = new WorkFoldersUploadResponse { FileID = upload.FileID, FolderId = upload.FolderId, DocumentName = string.IsNullOrEmpty(upload.FileTitle) ? Path.GetFileName(upload.DocFullName) : upload.FileTitle };
            bool isSuccess;
            if (string.IsNullOrEmpty(upload.FileID))
            {
                var metaData = proxy.UploadWorkFolderFile(upload.FolderId, ClientIdManager.RetrieveClientIdValue(), upload, out isSuccess);
                response.FileID = metaData.FolderId;
                response.ETag = metaData.ETAG;
            }
            else
            {
                response.ETag = proxy.UpdateWorkFolderFile(upload, out isSuccess);
            }
            response.IsSuccess = isSuccess.ToString();
            return CommonFunctions.DataContractSerialize(typeof(WorkFoldersUploadResponse), response);
        }

        /// <summary>Puts the document in the clause bank; the answer as ClauseBankUploadResponse XML.</summary>
        public static string OpenClauseBankFolder(ClauseBankUpload upload)
        {
            var proxy = new WorkFolderServiceClient();
            var response = new ClauseBankUploadResponse { FileID = upload.FileID, FolderId = upload.FolderId, DocumentName = string.IsNullOrEmpty(upload.FileTitle) ? Path.GetFileName(upload.DocFullName) : upload.FileTitle };
            bool isSuccess;
            if (string.IsNullOrEmpty(upload.FileID))
            {
                var metaData = proxy.UploadClauseBankFolderItem(upload.FolderId, ClientIdManager.RetrieveClientIdValue(), upload, out isSuccess);
                response.FileID = metaData.FolderId;
                response.ETag = metaData.ETAG;
            }
            else
            {
                response.ETag = proxy.UpdateClauseBankFile(upload, out isSuccess);
            }
            response.IsSuccess = isSuccess.ToString();
            return CommonFunctions.DataContractSerialize(typeof(ClauseBankUploadResponse), response);
        }

        /// <summary>Calls the named method on the helper (its Current or Instance, else a new one); null when the helper is not there.</summary>
        internal static object Execute(string helperType, string methodName, params object[] arguments)
        {
            try
            {
                Type type = Type.GetType(helperType, false);
                if (type == null)
                {
                    AddInTrace.WriteError("Facade: " + helperType + " is not available.");
                    return null;
                }
                MethodInfo method = type.GetMethod(methodName, BindingFlags.Public | BindingFlags.Instance | BindingFlags.Static);
                if (method == null)
                {
                    return null;
                }
                object target = null;
                if (!method.IsStatic)
                {
                    PropertyInfo current = type.GetProperty("Current", BindingFlags.Public | BindingFlags.Static) ?? type.GetProperty("Instance", BindingFlags.Public | BindingFlags.Static);
                    target = current != null ? current.GetValue(null, null) : Activator.CreateInstance(type);
                }
                return method.Invoke(target, arguments.Length == 0 ? null : arguments);
            }
            catch (TargetInvocationException ex)
            {
                // The helper's own exception (an expired session among them) goes to the caller as thrown.
                System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(ex.InnerException ?? ex).Throw();
                return null;
            }
        }
    }
}
