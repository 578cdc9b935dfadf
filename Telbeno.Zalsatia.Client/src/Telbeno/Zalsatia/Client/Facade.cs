using System;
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
    /// the panes'; the upload windows belong to the UI assembly, built on this one too, and are
    /// created by name.
    /// </summary>
    public static class Facade
    {
        private const string PreferencesHelper = "Telbeno.Zalsatia.Preferences.PreferencesDialogHelper, Telbeno.Zalsatia.Preferences";
        private const string ClientIdHelper = "Telbeno.Zalsatia.Preferences.ClientIdHelpers, Telbeno.Zalsatia.Preferences";
        private const string WorkFolderWindow = "Telbeno.Zalsatia.UI.WorkfolderUploadfiles, Telbeno.Zalsatia.UI";
        private const string ClauseBankWindow = "Telbeno.Zalsatia.UI.AddToClauseBank, Telbeno.Zalsatia.UI";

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

        /// <summary>Opens the work folder upload window, where the user picks the folder and the document is put in it (a new file, or a new version of the file it came from); the answer, from the window's view model, as WorkFoldersUploadResponse XML.</summary>
        public static string OpenWorkFolder(WorkFoldersUpload upload)
        {
            dynamic viewModel = ShowUploadWindow(WorkFolderWindow, upload);
            return viewModel == null ? null : CommonFunctions.DataContractSerialize(typeof(WorkFoldersUploadResponse), new WorkFoldersUploadResponse { FileID = viewModel.FileID, ETag = viewModel.ETag, FolderId = viewModel.FolderID, DocumentName = viewModel.Title, IsSuccess = viewModel.IsSuccess.ToString() });
        }

        /// <summary>Opens the add to clause bank window, where the user picks the folder and the clause is put in it; the answer, from the window's view model, as ClauseBankUploadResponse XML.</summary>
        public static string OpenClauseBankFolder(ClauseBankUpload upload)
        {
            dynamic viewModel = ShowUploadWindow(ClauseBankWindow, upload);
            return viewModel == null ? null : CommonFunctions.DataContractSerialize(typeof(ClauseBankUploadResponse), new ClauseBankUploadResponse { FileID = viewModel.FileID, ETag = viewModel.ETag, FolderId = viewModel.FolderID, DocumentName = viewModel.Title, IsSuccess = viewModel.IsSuccess.ToString() });
        }

        /// <summary>Shows the named upload window with the upload until the user closes it; its view model then, or null when the window is not there.</summary>
        private static object ShowUploadWindow(string windowType, ClauseBankUpload upload)
        {
            Type type = Type.GetType(windowType, false);
            if (type == null)
            {
                AddInTrace.WriteError("Facade: " + windowType + " is not available.");
                return null;
            }
            dynamic window = Activator.CreateInstance(type, upload);
            window.ShowDialog();
            return window._viewModel;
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
