/*
 * Wires the embedded document-analysis add-in into Word: the host passes its factory, add-in, task
 * panes and application to SetWordComponents, then CC_SetComponents creates the embedded add-in
 * and starts building its API object in the background. Ribbon handlers then route each button to
 * that API through GetApi. GetApi returns the cached object or builds one from configuration,
 * clearing the per-user Symenex folder first. Registry checks report whether the companion client
 * is installed and whether enabling it is allowed. A single shared instance holds all this state,
 * so SetWordComponents must run before CC_SetComponents, and both before any pane or API member.
 */
using System;
using System.IO;
using System.Linq;
using Telbeno.Zalsatia.Common;
using Telbeno.Zalsatia.Helper;
using Telbeno.Zalsatia.Logger;
using Telbeno.Zalsatia.Manager;
using Microsoft.Office.Core;
using Microsoft.Office.Tools;
using Microsoft.Office.Tools.Word;
using Microsoft.Win32;
using Symenex.DocumentAnalysis.AddIn;
using WordApp = Microsoft.Office.Interop.Word.Application;
using Window = Microsoft.Office.Interop.Word.Window;
using System.Reflection;

namespace Telbeno.Zalsatia.ContractCompanion
{
    public partial class ContractCompanionModule
    {
        /// <summary>
        /// Runs once, before Instance or any other member of the type is first used, so
        /// AssemblyLoader.InterceptResolves is in place before the add-in assemblies are touched.
        /// </summary>
        static ContractCompanionModule()
        {
            AssemblyLoader.InterceptResolves();
        }

        private static ContractCompanionModule _contractCompanionModule;
        /// <summary>
        /// Null until CC_SetComponents copies _customTaskPanes into it. Every pane query and both
        /// API builders read this field, not the one set by SetWordComponents.
        /// </summary>
        private Microsoft.Office.Tools.CustomTaskPaneCollection CustomTaskPanes;
        private ApplicationFactory _appfactory;
        private AddInBase _addIn;
        private CustomTaskPaneCollection _customTaskPanes;
        private WordApp _wordApp;
        /// <summary>
        /// Cached API object. GetApi returns it once set, and GetApiAsync replaces it each time it
        /// completes.
        /// </summary>
        private ISymenexApi _subwayApi;

        /// <summary>The document-analysis add-in embedded in this one, made by CC_SetComponents.</summary>
        public ThisAddIn MicrosystemAddIn { get; private set; }

        #region Constructor
        /// <summary>
        /// Creates the single instance on first access and returns that same object afterwards.
        /// </summary>
        public static ContractCompanionModule Instance
        {
            get
            {
                if (_contractCompanionModule == null)
                {
                    _contractCompanionModule = new ContractCompanionModule();
                }
                return _contractCompanionModule;
            }
        }
        #endregion

        public bool IsContractCompanionPaneActive
        {
            get
            {
                // Takes the first pane in the active Word window whose control comes from a
                // Symenex assembly. The result is false when no such pane exists or when it is
                // hidden.
                CustomTaskPane contractCompanionPane = CustomTaskPanes.Where(
                    pane => IsActiveContractCompanionPane(pane)).FirstOrDefault();

                return (contractCompanionPane != null && contractCompanionPane.Visible);
            }
        }

        public void SetWordComponents(ApplicationFactory factory, AddInBase addIn, CustomTaskPaneCollection customTaskPanes, WordApp wordApp)
        {
            _appfactory = factory;
            _addIn = addIn;
            _customTaskPanes = customTaskPanes;
            _wordApp = wordApp;
            // Loads the named UI assembly as soon as the Word components are stored. The returned
            // Assembly is discarded.
            ChangeResources();
        }

        private void ChangeResources()
        {
            // Loads by display name, so the assembly must be resolvable from the add-in's probing
            // paths or from a resolve handler.
            Assembly.Load("Symenex.DocumentAnalysis.AddIn.UI");
        }

        public void CC_SetComponents()
        {
            try
            {
                CustomTaskPanes = _customTaskPanes;
                // The embedded add-in needs _appfactory, so SetWordComponents must have run first.
                MicrosystemAddIn = new ThisAddIn(_appfactory, null);
                // Starts an async void call that is not awaited. Control returns before the API
                // exists, and _subwayApi stays null until that call completes.
                GetApiAsync();
            }
            catch(Exception ex)
            {
                ex.WriteException();
            }
        }

        public void HideCCTaskPanes(bool activeDocOnly = true)
        {
            try 
            {
                if (activeDocOnly)
                {
                    // Hides the first companion pane in the active window, if there is one.
                    CustomTaskPane contractCompanionPane = CustomTaskPanes.Where(
                    pane => IsActiveContractCompanionPane(pane)).FirstOrDefault();

                    if (contractCompanionPane != null)
                        contractCompanionPane.Visible = false;
                }
            }
            catch (Exception ex)
            {
                ex.WriteException();
            }
        }

        /// <summary>
        /// A pane belongs to the companion when it is in the active Word window and its control
        /// comes from an assembly whose full name contains "Symenex".
        /// </summary>
        private bool IsActiveContractCompanionPane(CustomTaskPane pane)
        {
            return (pane.Window == _wordApp.ActiveWindow
                    && pane.Control.GetType().Assembly.FullName.Contains("Symenex"));
        }

        public ISymenexApi GetApi()
        {
            // Once the API is cached, later calls skip the folder cleanup and the configuration
            // reads.
            if (_subwayApi != null)
                return _subwayApi;

            // Clears the files in the Symenex folder before each new API object is created.
            DeleteEagleEyeFile();

            var configKey = TelbenoConfiguration.TelbenoConfigurationInstance.GetSingleValue("CCProductKey");
            // Telemetry comes from the CCEnableTelemetry setting. OAuth is turned off and its
            // fields are left empty. The product key is the decrypted CCProductKey value, and the
            // server address comes from CCServiceBaseAddress.
            bool enableTelemetry = TelbenoConfiguration.TelbenoConfigurationInstance.GetSingleValue("CCEnableTelemetry").ToBool();

            _subwayApi = MicrosystemAddIn.GetApi(
                        _wordApp,
                        _addIn,
                        CustomTaskPanes,
                        new ApiSettings
                        {
                            CustomerId = Preferences.Current.CurrentTelbenoUserId,
                            OAuthClientId = string.Empty,
                            OAuthClientSecret = string.Empty,
                            OAuthEnabled = false,
                            EnableTelbenoAdvance = true,
                            EnableGoogleScholar = false,
                            OAuthServerBaseAddress = string.Empty,
                            ProductKey = configKey.Decrypt(),
                            ServerBaseAddress = CommonFunctions.GetConfigValue("CCServiceBaseAddress"),
                            TelemetryEnabledForUser = enableTelemetry
                        }
                        );

            return _subwayApi;
        }

        /// <summary>
        /// Builds the same settings as GetApi but does not check the cache, so each call builds a
        /// new API object. Because the method is async void, callers cannot await it. Any failure,
        /// including one from the awaited call, is logged here and leaves _subwayApi as it was.
        /// </summary>
        public async void GetApiAsync()
        {
            try
            {
            DeleteEagleEyeFile();

            var configKey = TelbenoConfiguration.TelbenoConfigurationInstance.GetSingleValue("CCProductKey");
            bool enableTelemetry = TelbenoConfiguration.TelbenoConfigurationInstance.GetSingleValue("CCEnableTelemetry").ToBool();

            var api = await MicrosystemAddIn.GetApiAsync(
                        _wordApp,
                        _addIn,
                        CustomTaskPanes,
                        new ApiSettings
                        {
                            CustomerId = Preferences.Current.CurrentTelbenoUserId,
                            OAuthClientId = string.Empty,
                            OAuthClientSecret = string.Empty,
                            OAuthEnabled = false,
                            EnableTelbenoAdvance = true,
                            EnableGoogleScholar = false,
                            OAuthServerBaseAddress = string.Empty,
                            ProductKey = configKey.Decrypt(),
                            ServerBaseAddress = CommonFunctions.GetConfigValue("CCServiceBaseAddress"),
                            TelemetryEnabledForUser = enableTelemetry
                       }
                       );

            // If GetApi has already built an API object in the meantime, this assignment replaces
            // it.
            _subwayApi = api;
            }
            catch (Exception ex)
            {
                ex.WriteException();
            }
        }

        public void CCActiveDraftingUndo()
        {
            // Goes through GetApi, so the API object is built on demand if none is cached yet.
            GetApi().EnableActiveDrafting(false);
        }

        public void CC_OnAction(IRibbonControl control)
        {
            // Precedence: a non-empty Tag always opens a tile, even on the active-drafting button.
            // Otherwise the button_ActiveDrafting id turns drafting on. Any other control goes to
            // OnRibbonAction. For example, Tag "References" maps to tile "TR".
            if (!string.IsNullOrEmpty(control.Tag))
            {
                var tileId = GetTileID(control.Tag);
                GetApi().OpenTile(tileId);
            }
            else if(control.Id.Equals("button_ActiveDrafting"))
            {
                GetApi().EnableActiveDrafting(true);
            }
            else
            {
                GetApi().OnRibbonAction(control);                                     
            }            
        }

        private string GetTileID(string controlTag)
        {
            string tileID = string.Empty;

            // Tags map one to one to tile codes, except that "Summary" and any unrecognized tag
            // both map to "ALL". For example, "TermRisks" gives "TDT".
            switch(controlTag)
            {
                case "Summary":
                    tileID = "ALL";
                    break;
                case "DefinitionsList":
                    tileID = "TD";
                    break;
                case "TermRisks":
                    tileID = "TDT";
                    break;
                case "InconsistentNumbering":
                    tileID = "TN";
                    break;
                case "References":
                    tileID = "TR";
                    break;
                case "InconsistentPhrases":
                    tileID = "TP";
                    break;
                case "EditingMistakes":
                    tileID = "TEM";
                    break;
                case "Common":
                    tileID = "TCT";
                    break;
                case "Specifics":
                    tileID = "TS";
                    break;
                case "IncompleteItems":
                    tileID = "TII";
                    break;
                default:
                    tileID = "ALL";
                    break;
            }
            return tileID;
        }

        public bool IsContractCompanionInstalled()
        {
            try
            {
                var registryPath = @"SOFTWARE\Symenex\ContractCompanionClient\";
                // Checks the native registry view first, then the Wow6432Node path. The result is
                // true when either key exists.
                RegistryKey registryKey = Registry.LocalMachine.OpenSubKey(registryPath);

                if (registryKey == null)
                {
                    registryPath = @"SOFTWARE\Wow6432Node\Symenex\ContractCompanionClient\";
                    registryKey = Registry.LocalMachine.OpenSubKey(registryPath);
                }

                return registryKey == null ? false : true;
            }
            catch (Exception ex)
            {
                ex.WriteException();
            }

            // Reached only after an exception, so a failed registry read counts as installed.
            return true;
        }

        public bool CanEnableContractCompanion()
        {
            try
            {
                var registryPath = @"Software\Microsoft\Office\Word\Addins\Symenex.DocumentAnalysis.AddIn";
                RegistryKey registryKey = Registry.LocalMachine.OpenSubKey(registryPath);
                if (registryKey == null)
                {
                    registryPath = @"Software\Wow6432Node\Microsoft\Office\Word\Addins\Symenex.DocumentAnalysis.AddIn";
                    registryKey = Registry.LocalMachine.OpenSubKey(registryPath);
                }

                // An HKLM LoadBehavior other than "3" allows enabling. When HKLM has "3", only the
                // native HKCU path is consulted: HKCU "3" gives false, any other value gives true.
                // For example, HKLM "3" with HKCU "0" gives true.
                if (registryKey.GetValue("LoadBehavior").ToString().Equals("3"))
                {
                    registryPath = @"Software\Microsoft\Office\Word\Addins\Symenex.DocumentAnalysis.AddIn";
                    if (Registry.CurrentUser.OpenSubKey(registryPath).GetValue("LoadBehavior").ToString().Equals("3"))
                        return false;
                    else
                        return true;
                }
                else
                    return true;
            }
            catch (Exception ex)
            {
                ex.WriteException();
                // Any exception while reading the keys or values is logged, and enabling is
                // refused.
                return false;
            }
        }

        /// <summary>
        /// Deletes only the files directly under %AppData%\Symenex; subfolders and their
        /// contents stay. The first file that cannot be deleted stops the loop, and the error is
        /// logged rather than thrown.
        /// </summary>
        private void DeleteEagleEyeFile()
        {
            try {
                // Builds the path under the roaming AppData folder of the current user.
                string targetPath = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData) + @"\Symenex";
                // If the folder is missing, nothing is deleted and nothing is logged.
                if (Directory.Exists(targetPath))
                {
                    string[] folderList = Directory.GetFiles(targetPath);
                    foreach (var file in folderList)
                    {
                        File.Delete(file);
                    }
                }
            }
            catch (Exception ex)
            {
                ex.WriteException();
            }
        }
    }
}
