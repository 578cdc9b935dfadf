/*
 * Holds the add-in's machine-local configuration, gathered from the generated user settings
 * object, the machine registry and the appSettings section of the config file. The constructor
 * checks the per-user config file first and deletes or repairs it. It then records whether the
 * add-in is network deployed and copies stored settings into properties through Initialize, which
 * sets the product first because the registry path depends on it. Last, it derives the
 * installation type from the copied values. Tile and tree settings are cached lazily and written
 * back only when sticky settings are enabled.
 */
namespace Symenex.DocumentAnalysis.AddIn
{
    using System;
    using System.Configuration;
    using System.Deployment.Application;
    using System.Drawing;
    using System.IO;

    using Microsoft.Win32;

    using Symenex.Common;
    using Symenex.DocumentAnalysis.AddIn.Properties;
    using Symenex.DocumentAnalysis.AddIn.UI;
    using Symenex.DocumentAnalysis.AddIn.UI.ViewModels;
    using Symenex.DocumentAnalysis.AnalysisClient.Authorization;
    using Symenex.DocumentAnalysis.AnalysisClient.Interfaces;
    using Symenex.Licensing;

    /// <summary>
    /// Settings for Document Analysis that will only be stored on the local machine.
    /// </summary>
    internal class AddInConfiguration : IConfiguration, IServerData, IAuthorizationData, IStorable
    {
        /// <summary>
        /// Registry.GetValue takes a full path that starts with the hive name, so the hive is
        /// spelled out. RegistryKey appends a product folder to this base.
        /// </summary>
        private const string RegistryKeyBase = "HKEY_LOCAL_MACHINE" + "\\" + "SOFTWARE" + "\\" + "Symenex" + "\\";

        /// <summary>
        /// The same path under Wow6432Node, the node where 64-bit Windows keeps keys written by
        /// 32-bit applications. GetRegistryValue tries this path first.
        /// </summary>
        private const string RegistryKeyBaseWow = "HKEY_LOCAL_MACHINE" + "\\" + "SOFTWARE" + "\\" + "Wow6432Node" + "\\" + "Symenex" + "\\";

        private const string RibbonOptionValue = "RibbonOption";

        private const string RibbonOptionCustomKey = "RibbonOptionCustomPath";

        private const string RegValueCustomerId = "CustomerId";

        private const string RegValueIsTelemetryEnabled = "CustomerExperienceImprovementProgram";

        private const string ProductNameContractCompanion = "Contract Companion";

        private const string ProductNameLitigationCompanion = "Litigation Companion";

        private const string ProductNameWriterCompanion = "DocXtools for Life Sciences";

        private const string RegistryKeyFolderLifeSciences = "DocXtoolsForLifeSciences";

        private const string RegistryKeyFolderContractCompanion = "ContractCompanionClient";

        private const string ProductTypeLitigationCompanion = "LitigationCompanion";

        /// <summary>
        /// The backing store for most settings below. Many setters write through to it and call
        /// Save at once, while the auto-properties only copy its values once, in Initialize.
        /// </summary>
        private readonly Symenex.DocumentAnalysis.AddIn.Properties.Settings _appSettings;

        /// <summary>
        /// Built on first read from ProductName and then reused, so a later change of product does
        /// not move the storage folder.
        /// </summary>
        private string _storageDirectory;

        /// <summary>
        /// Null means "load from the stored string on the next read". ResetStickySettingsToDefault
        /// sets it back to null so that defaults are rebuilt.
        /// </summary>
        private TileSettings _tileSettings;

        private TreeSettings _treeSettings;

        /// <summary>
        /// The order matters. The config file is checked before anything reads settings.
        /// IsClickOnceApplication must be set before Initialize, which branches on it. InstallType
        /// comes last because it reads OAuth and ServerBaseAddress, which Initialize fills.
        /// </summary>
        public AddInConfiguration(Symenex.DocumentAnalysis.AddIn.Properties.Settings appSettings)
        {
            this.ValidateConfigFile(appSettings);

            this._appSettings = appSettings;
            this.IsClickOnceApplication = ApplicationDeployment.IsNetworkDeployed;
            if (this.IsClickOnceApplication)
            {
                // PublishVersion is only given a value here, so it stays null when the add-in is
                // not network deployed.
                this.PublishVersion = ApplicationDeployment.CurrentDeployment.CurrentVersion.ToString();
            }

            this.Initialize();
            this.InstallType = this.GetInstallationType();
        }

        /// <summary>
        /// Only the BryceDocumentAnalysisForLifeSciencesComparison product gets its own folder;
        /// every other product, LitigationCompanion included, reads the ContractCompanionClient
        /// folder. Product must already be set, which Initialize ensures by calling SetProductKey
        /// before it reads the registry.
        /// </summary>
        private string RegistryKey
        {
            get { return RegistryKeyBase + (this.Product == SymenexProduct.BryceDocumentAnalysisForLifeSciencesComparison ? RegistryKeyFolderLifeSciences : RegistryKeyFolderContractCompanion); }
        }

        private string RegistryKeyWow
        {
            get { return RegistryKeyBaseWow + (this.Product == SymenexProduct.BryceDocumentAnalysisForLifeSciencesComparison ? RegistryKeyFolderLifeSciences : RegistryKeyFolderContractCompanion); }
        }

        /// <inheritdoc />
        public bool IsClickOnceApplication { get; }

        /// <inheritdoc />
        public void ResetStickySettingsToDefault()
        {
            // Both the cache and the stored string are cleared. The next TileSettings read then
            // loads from a null string and applies the filter defaults again.
            this._tileSettings = null;
            this._appSettings.TileSettings = null;
            this._treeSettings = null;
            this._appSettings.TreeSettings = null;
            // Saving here makes the reset persist even if the caller never calls Save.
            this._appSettings.Save();
        }

        /// <inheritdoc />
        public void Save()
        {
            // When sticky settings are off, the stored tile and tree strings keep their previous
            // values. Reading TileSettings or TreeSettings below creates the cached objects if
            // they were never read.
            if (this.EnableStickySettings)
            {
                this._appSettings.TileSettings = this.TileSettings.Save();
                this._appSettings.TreeSettings = this.TreeSettings.Save();
            }

            this._appSettings.Save();
        }

        /// <inheritdoc />
        public void SetProductKey(string productKey)
        {
            // Maps the key's product onto the value the rest of the class uses. For example, a key
            // whose product is ContractCompanion, with ProductType "litigationcompanion", ends as
            // LitigationCompanion.
            SymenexProductKey mpk = new SymenexProductKey(productKey);
            this.Product = mpk.Product;

            // If this is Document Analysis for Life Sciences.
            if (mpk.Product == SymenexProduct.DocumentAnalysisForLifeSciences)
            {
                // The raw life-sciences product is always replaced by this value, so ProductName
                // and the registry folder never see the raw one.
                this.Product = SymenexProduct.BryceDocumentAnalysisForLifeSciencesComparison;
            }

            if (mpk.Product == SymenexProduct.ContractCompanion)
            {
                // ProductType reads _appSettings, so this method needs that field assigned first.
                // The constructor does this before calling Initialize. The comparison ignores
                // case.
                if (string.Equals(this.ProductType, ProductTypeLitigationCompanion, StringComparison.InvariantCultureIgnoreCase))
                {
                    this.Product = SymenexProduct.LitigationCompanion;
                }
            }

            // The unparsed key is kept; IsTelemetryEnabledForCustomer parses it again on each
            // read.
            this.ProductKey = productKey;
        }

        /// <summary>
        /// Works on the per-user settings file only, before _appSettings is stored. Every exception
        /// is caught, so a broken file never stops construction.
        /// </summary>
        private void ValidateConfigFile(Symenex.DocumentAnalysis.AddIn.Properties.Settings appSettings)
        {
            // Catch any errors messages relating to an invalid config file and try to fix them.
            try
            {
                Configuration config = ConfigurationManager.OpenExeConfiguration(ConfigurationUserLevel.PerUserRoamingAndLocal);
                if (config.HasFile)
                {
                    ConfigurationSectionGroup configSection = config.SectionGroups["userSettings"];
                    if (configSection != null)
                    {
                        // If any userSettings section name contains either marker, the whole file
                        // is deleted, not only that section.
                        foreach (string key in configSection.Sections.Keys)
                        {
                            if (key.Contains("Subway") || key.Contains("ContractCompanion"))
                            {
                                File.Delete(config.FilePath);
                                // The file is gone, so the remaining section names need no check.
                                break;
                            }
                        }
                    }
                }
                else
                {
                    // Attempt to upgrade sticky settings if they exist, otherwise attempt to repair using a reset.
                    try
                    {
                        // With no user file yet, Upgrade copies values from the settings of a
                        // previous application version if any exist. If that throws, Reset returns
                        // every setting to its default.
                        appSettings.Upgrade();
                    }
                    catch (Exception)
                    {
                        appSettings.Reset();
                    }
                }
            }
            catch (ConfigurationErrorsException configurationError)
            {
                // The inner exception carries the name of the file that failed to parse. If the
                // inner exception is of another type, nothing is deleted and the error is dropped.
                ConfigurationErrorsException configError = configurationError.InnerException as ConfigurationErrorsException;
                if (configError != null)
                {
                    File.Delete(configError.Filename);
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Gets the given registry value, using a Wow node if it exists.
        /// </summary>
        /// <param name="valueName">The registry vaue to search for.</param>
        /// <param name="defaultValue">The default to return.</param>
        /// <returns>The value found, or default value if not found.</returns>
        private object GetRegistryValue(string valueName, object defaultValue)
        {
            // Registry.GetValue returns null only when the key path does not exist; if the key
            // exists but the value is missing, it returns defaultValue. So the non-Wow key is read
            // only when the Wow key is absent altogether. If the Wow key exists without the value,
            // the default comes back from it.
            return Registry.GetValue(this.RegistryKeyWow, valueName, defaultValue) ?? Registry.GetValue(this.RegistryKey, valueName, defaultValue);
        }

        /// <summary>
        /// Gets the installation type (i.e., where is the service located) based on settings.
        /// </summary>
        /// <returns>The installation type.</returns>
        private InstallationType GetInstallationType()
        {
            // OAuth wins over the address: with OAuth on, the type is Cloud even if the
            // address contains localhost. A null ServerBaseAddress with OAuth off throws here.
            return this.OAuth ? InstallationType.Cloud :
                    this.ServerBaseAddress.Contains("localhost") ? InstallationType.Offline : InstallationType.OnPremise;
        }

        /// <summary>
        /// SetProductKey runs first because RegistryKey and RegistryKeyWow pick their folder from
        /// Product. All other values are plain copies, taken once, so later edits to _appSettings
        /// do not reach these auto-properties.
        /// </summary>
        private void Initialize()
        {
            this.SetProductKey(this._appSettings.ProductKey);
            this.ServerBaseAddress = this._appSettings.ServerBaseAddress;
            this.OAuth = this._appSettings.OAuth;
            this.OAuthServerBaseAddress = this._appSettings.OAuthServerBaseAddress;
            this.OAuthClientId = this._appSettings.OAuthClientId;
            this.OAuthClientSecret = this._appSettings.OAuthClientSecret;
            this.SettingsUrl = this._appSettings.SettingsUrl;
            this.HelpUrl = this._appSettings.HelpUrl;
            this.AbbreviationHelpUrl = this._appSettings.AbbreviationHelpUrl;
            this.RelatedDocumentHelpUrl = this._appSettings.RelatedDocumentsHelpUrl;
            this.CreateAccountUrl = this._appSettings.CreateAccountUrl;
            this.ForgotPasswordUrl = this._appSettings.ForgotPasswordUrl;
            this.TelemetryKey = this._appSettings.TelemetryKey;
            this.TraceToCloud = this._appSettings.TraceToTheCloud;
            this.LookupBaseAddress = this._appSettings.LookupBaseAddress;
            this.EnableWhiteLabel = this._appSettings.EnableWhiteLabel;
            this.WhiteLabelTitleText = this._appSettings.WhiteLabelTitleText;
            this.PrivacyPolicyUrl = this._appSettings.PrivacyPolicyUrl;
            // A network-deployed add-in reads nothing from the registry: it uses a fixed ribbon
            // file name, enables telemetry for the user and leaves CustomerId empty.
            if (this.IsClickOnceApplication)
            {
                this.RibbonPath = string.Empty;
                this.RibbonOption = "ClickOnceRibbonXml.txt";
                this.IsTelemetryEnabledForUser = true;
                this.CustomerId = string.Empty;
            }
            else
            {
                // The location must be obtained from the registry.
                var option = this.GetRegistryValue(RibbonOptionValue, string.Empty);
                var value = string.Empty;
                // Null comes back only when neither registry key exists; the option then stays
                // empty.
                if (option != null)
                {
                    value = option.ToString();
                }

                var customXmlLocation = string.Empty;
                // The match is exact and case-sensitive. Only "Custom" causes the custom path to
                // be read; for any other option RibbonPath stays empty.
                if (value == "Custom")
                {
                    option = this.GetRegistryValue(RibbonOptionCustomKey, string.Empty);
                    if (option != null)
                    {
                        customXmlLocation = option.ToString();
                    }
                }

                // Telemetry stays on only when neither key exists. If a key exists, only a value
                // whose text is "1" turns it on. For example, a DWORD 0 gives "0", which is false.
                // A key without this value returns the empty default, which is also false.
                var isTelemetryEnabled = true;
                option = this.GetRegistryValue(RegValueIsTelemetryEnabled, string.Empty);
                if (option != null)
                {
                    isTelemetryEnabled = option.ToString() == "1";
                }

                var customerId = string.Empty;
                option = this.GetRegistryValue(RegValueCustomerId, string.Empty);
                if (option != null)
                {
                    customerId = option.ToString();
                }

                // Properties are assigned only after every read has finished, so each one gets
                // either the registry result or its empty or true default.
                this.RibbonPath = customXmlLocation;
                this.RibbonOption = value;
                this.IsTelemetryEnabledForUser = isTelemetryEnabled;
                this.CustomerId = customerId;
            }
        }

        #region Config section

        /// <inheritdoc />
        public bool UseCompression => this._appSettings.UseCompression;

        /// <inheritdoc />
        public string ProductType => this._appSettings.ProductType;

        /// <inheritdoc />
        public bool EnableSplitScreen
        {
            get
            {
                return this._appSettings.EnableSplitScreen;
            }

            set
            {
                // This setter does not save; the change persists only when Save is later called.
                this._appSettings.EnableSplitScreen = value;
            }
        }

        /// <inheritdoc />
        public string InternalClientVersion => this._appSettings.InternalClientVersion;

        /// <inheritdoc />
        public string ApplicationVersion => AssemblyHelper.Version();

        /// <inheritdoc />
        public string PublishVersion { get; }

        /// <inheritdoc />
        public bool IsTelemetryEnabledForCustomer
        {
            get
            {
                /* This model is confusing at best.  It is a base of on by default and
                 * then when we get a valid product key on older licenses key we used to
                 * turn it off by default unless that explicit value is set.  We are now
                 * explicitly using that value and thus are only overriding it with this
                 * current code, not with the default return, but with an explicit false */
                bool result = true;
                // Recomputed on every read. If the stored key fails CheckValidity with an error
                // that IsThisOnlyAWarning does not accept, the result stays true. Otherwise the
                // key's own Telemetry flag decides.
                SymenexProductKey mpk = new SymenexProductKey();
                SymenexProductKeyError err = mpk.CheckValidity(this.ProductKey, SymenexProduct.ContractCompanion, 3);
                if (err == SymenexProductKeyError.NoError ||
                    SymenexProductKey.IsThisOnlyAWarning(err))
                {
                    result = mpk.Telemetry;
                }

                return result;
            }
        }

        /// <inheritdoc />
        public string AboutInfoEmail => System.Configuration.ConfigurationManager.AppSettings["AboutInfoEmail"];

        /// <inheritdoc />
        public string AboutInfoPhone => System.Configuration.ConfigurationManager.AppSettings["AboutInfoPhone"];

        /// <inheritdoc />
        public string SettingsNameSpecifics => System.Configuration.ConfigurationManager.AppSettings["SettingsNameSpecifics"];

        /// <inheritdoc />
        public string SettingsNameReferences => System.Configuration.ConfigurationManager.AppSettings["SettingsNameReferences"];

        /// <inheritdoc />
        public string SettingsNameCommonTerms => System.Configuration.ConfigurationManager.AppSettings["SettingsNameCommonTerms"];

        /// <inheritdoc />
        public string SettingsNameTermRisks => System.Configuration.ConfigurationManager.AppSettings["SettingsNameTermRisks"];

        /// <inheritdoc />
        public string SettingsNameDefinitions => System.Configuration.ConfigurationManager.AppSettings["SettingsNameDefinitions"];

        /// <inheritdoc />
        public string SettingsNameImportExport => System.Configuration.ConfigurationManager.AppSettings["SettingsNameImportExport"];

        /// <inheritdoc />
        public string SettingsNameGeneral => System.Configuration.ConfigurationManager.AppSettings["SettingsNameGeneral"];

        /// <inheritdoc />
        public string SettingsNameUpgrade => System.Configuration.ConfigurationManager.AppSettings["SettingsNameUpgrade"];

        /// <inheritdoc />
        public string SettingsNameImproperPhrases => System.Configuration.ConfigurationManager.AppSettings["SettingsNameImproperPhrases"];

        /// <inheritdoc />
        public string SettingsNameRegional => System.Configuration.ConfigurationManager.AppSettings["SettingsNameRegional"];

        /// <inheritdoc />
        public bool DisableMultipleDocuments
        {
            get
            {
                bool isDisabled = false;
                // A missing or empty entry gives false without parsing.
                string value = System.Configuration.ConfigurationManager.AppSettings["DisableMultipleDocuments"];
                if (!string.IsNullOrEmpty(value))
                {
                    // bool.TryParse accepts "true" or "false" in any case. On any other text it
                    // sets isDisabled to false, so unparsable values also count as not disabled.
                    bool.TryParse(value, out isDisabled);
                }

                return isDisabled;
            }
        }

        /// <inheritdoc />
        public string StorageDirectory
        {
            get
            {
                // The cached path is returned even if Product has changed since the first read.
                if (this._storageDirectory != null)
                {
                    return this._storageDirectory;
                }

                //// load the values
                string tempPath = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData, Environment.SpecialFolderOption.Create);
                // GetFolderPath is asked to create the roaming application data folder if it is
                // missing. The Symenex and product subfolders are only combined into the path, not
                // created.
                tempPath = Path.Combine(tempPath, "Symenex");
                // For example, Contract Companion gives the Roaming AppData folder, then Symenex,
                // then Contract Companion. An unmatched product gives an empty name and the path
                // ends at Symenex.
                this._storageDirectory = Path.Combine(tempPath, this.ProductName);

                return this._storageDirectory;
            }
        }

        #endregion
        #region Local settings

        /// <inheritdoc />
        public InstallationType InstallType { get; }

        /// <inheritdoc />
        public string RibbonOption { get; set; }

        /// <inheritdoc />
        public string RibbonPath { get; set; }

        /// <inheritdoc />
        public string ProductKey { get; set; }

        /// <inheritdoc />
        public SymenexProduct Product { get; private set; }

        /// <inheritdoc />
        public string ProductName
        {
            get
            {
                var result = string.Empty;
                // Products not listed here, such as the raw life-sciences value that SetProductKey
                // always replaces, leave the name empty.
                switch (this.Product)
                {
                    case SymenexProduct.LitigationCompanion:
                        result = ProductNameLitigationCompanion;
                        break;
                    case SymenexProduct.ContractCompanion:
                        result = ProductNameContractCompanion;
                        break;
                    case SymenexProduct.BryceDocumentAnalysisForLifeSciencesComparison:
                        result = ProductNameWriterCompanion;
                        break;
                }

                return result;
            }
        }

        /// <inheritdoc />
        public bool IsTelemetryEnabledForUser { get; set; }

        /// <inheritdoc />
        public string CustomerId { get; set; }

        #endregion

        #region Sticky settings

        /// <inheritdoc />
        public string ServerBaseAddress { get; set; }

        /// <inheritdoc />
        public string LookupBaseAddress { get; set; }

        /// <inheritdoc />
        public bool OAuth { get; set; }

        /// <inheritdoc />
        public string OAuthServerBaseAddress { get; set; }

        /// <inheritdoc />
        public string OAuthClientId { get; set; }

        /// <inheritdoc />
        public string OAuthClientSecret { get; set; }

        /// <inheritdoc />
        public string SettingsUrl { get; set; }

        /// <inheritdoc />
        public string HelpUrl { get; set; }

        /// <inheritdoc />
        public string AbbreviationHelpUrl { get; set; }

        /// <inheritdoc />
        public string RelatedDocumentHelpUrl { get; set; }

        /// <inheritdoc />
        public string CreateAccountUrl { get; set; }

        /// <inheritdoc />
        public string ForgotPasswordUrl { get; set; }

        /// <inheritdoc />
        public string ServerVersion { get; set; }

        /// <inheritdoc />
        public string TelemetryKey { get; set; }

        /// <inheritdoc />
        public bool TraceToCloud { get; set; }

        /// <inheritdoc />
        public bool EnableWhiteLabel { get; set; }

        /// <inheritdoc />
        public string WhiteLabelTitleText { get; set; }

        /// <inheritdoc />
        public string PrivacyPolicyUrl { get; set; }

        /// <inheritdoc />
        public string MenuOrder
        {
            get
            {
                return this._appSettings.MenuOrder;
            }

            set
            {
                // Like EnableSplitScreen, this setter and the next two do not save. Their values
                // persist on the next Save call.
                this._appSettings.MenuOrder = value;
            }
        }

        /// <inheritdoc />
        public string HiddenTiles
        {
            get
            {
                return this._appSettings.HiddenTiles;
            }

            set
            {
                this._appSettings.HiddenTiles = value;
            }
        }

        /// <inheritdoc />
        public bool EnableStickySettings
        {
            get
            {
                return this._appSettings.EnableStickySettings;
            }

            set
            {
                this._appSettings.EnableStickySettings = value;
            }
        }

        /// <inheritdoc />
        public TileSettings TileSettings
        {
            get
            {
                bool defaultValue = false;
                // Loading happens once per cache lifetime. After the setter below or a reset, the
                // next read either returns the assigned copy or reloads from the stored string.
                if (this._tileSettings == null)
                {
                    this._tileSettings = new TileSettings();
                    this._tileSettings.Load(this._appSettings.TileSettings);

                    // FilterOffIfUnspecified is a semicolon-separated list of filter names. Each
                    // name that has no stored default gets false, and existing defaults are kept.
                    // For example, "A;B" with A stored as true keeps A true and adds B as false.
                    foreach (string filter in this._appSettings.FilterOffIfUnspecified.Split(';'))
                    {
                        if (!this._tileSettings.FilterDefaults.DefaultValue(filter, out defaultValue))
                        {
                            // This notnullable one was not found. So add it with value of false.
                            this._tileSettings.FilterDefaults.SetDefaultValue(filter, false);
                        }
                    }
                }

                return this._tileSettings;
            }

            set
            {
                // The setter stores a copy through the TileSettings constructor, so the caller's
                // object is not kept. The filter-default pass above does not run for the assigned
                // value. Nothing reaches _appSettings until Save runs with sticky settings on.
                this._tileSettings = new TileSettings(value);
            }
        }

        /// <inheritdoc />
        public TreeSettings TreeSettings
        {
            get
            {
                if (this._treeSettings == null)
                {
                    this._treeSettings = new TreeSettings();
                    this._treeSettings.Load(this._appSettings.TreeSettings);
                }

                return this._treeSettings;
            }

            set
            {
                // Same pattern as TileSettings: a copy is cached and is serialized only by Save
                // when sticky settings are enabled.
                this._treeSettings = new TreeSettings(value);
            }
        }

        /// <inheritdoc />
        public bool IsWarningOutOfDateMessageSuppressed
        {
            get
            {
                // Suppression is bound to the version that was current when it was set. For
                // example, suppressing at one ApplicationVersion stores that string. After an
                // update the stored string no longer matches, so the warning shows again.
                return this._appSettings.WarningOutOfDateMessageSuppressedVersion == this.ApplicationVersion;
            }

            set
            {
                // Clearing stores an empty string, which never equals a real version.
                this._appSettings.WarningOutOfDateMessageSuppressedVersion = value ? this.ApplicationVersion : string.Empty;
                // Save also serializes tile and tree settings when sticky settings are on, so this
                // setter and the ones below can write those too.
                this.Save();
            }
        }

        /// <inheritdoc />
        public bool SuppressInsertCommentMessage
        {
            get
            {
                return this._appSettings.SuppressInsertCommentMessage;
            }

            set
            {
                this._appSettings.SuppressInsertCommentMessage = value;
                this.Save();
            }
        }

        /// <inheritdoc />
        public DashboardType DashboardType
        {
            get
            {
                DashboardType result;
                // A missing or unknown stored name falls back to the tile dashboard;
                // case is ignored.
                if (!Enum.TryParse(this._appSettings.DashboardType, true, out result))
                {
                    result = DashboardType.Tile;
                }

                return result;
            }

            set
            {
                // The enum name is stored, so the getter's parse always reads back the same value.
                this._appSettings.DashboardType = value.ToString();
                this.Save();
            }
        }

        /// <inheritdoc />
        public Color ActiveDraftingUsedNotDefinedColor
        {
            get
            {
                return this._appSettings.ActiveDraftingUsedNotDefinedColor;
            }

            set
            {
                // The colour setters, like the other setters below, persist at once through Save.
                this._appSettings.ActiveDraftingUsedNotDefinedColor = value;
                this.Save();
            }
        }

        /// <inheritdoc />
        public Color ActiveDraftingDefinedNotUsedColor
        {
            get
            {
                return this._appSettings.ActiveDraftingDefinedNotUsedColor;
            }

            set
            {
                this._appSettings.ActiveDraftingDefinedNotUsedColor = value;
                this.Save();
            }
        }

        /// <inheritdoc />
        public Color ActiveDraftingInconsistentCapitalizationColor
        {
            get
            {
                return this._appSettings.ActiveDraftingInconsistentCapitalizationColor;
            }

            set
            {
                this._appSettings.ActiveDraftingInconsistentCapitalizationColor = value;
                this.Save();
            }
        }

        /// <inheritdoc />
        public Color ActiveDraftingDefinitionColor
        {
            get
            {
                return this._appSettings.ActiveDraftingDefinitionColor;
            }

            set
            {
                this._appSettings.ActiveDraftingDefinitionColor = value;
                this.Save();
            }
        }

        /// <inheritdoc />
        public bool AuthoritiesUsePassim
        {
            get
            {
                return this._appSettings.AuthoritiesUsePassim;
            }

            set
            {
                this._appSettings.AuthoritiesUsePassim = value;
                this.Save();
            }
        }

        /// <inheritdoc />
        public bool AuthoritiesDivideFederalState
        {
            get
            {
                return this._appSettings.AuthoritiesDivideFederalState;
            }

            set
            {
                this._appSettings.AuthoritiesDivideFederalState = value;
                this.Save();
            }
        }

        /// <inheritdoc />
        public bool AuthoritiesRemoveFieldCodes
        {
            get
            {
                return this._appSettings.AuthoritiesRemoveFieldCodes;
            }

            set
            {
                this._appSettings.AuthoritiesRemoveFieldCodes = value;
                this.Save();
            }
        }

        /// <inheritdoc />
        public bool AuthoritiesKeepFormatting
        {
            get
            {
                return this._appSettings.AuthoritiesKeepFormatting;
            }

            set
            {
                this._appSettings.AuthoritiesKeepFormatting = value;
                this.Save();
            }
        }

        /// <inheritdoc />
        public bool AuthoritiesCombineTocToa
        {
            get
            {
                return this._appSettings.AuthoritiesCombineTocToa;
            }

            set
            {
                this._appSettings.AuthoritiesCombineTocToa = value;
                this.Save();
            }
        }


        /// <inheritdoc />
        public bool EnableGoogleScholar
        {
            get
            {
                return this._appSettings.EnableGoogleScholar;
            }

            set
            {
                this._appSettings.EnableGoogleScholar = value;
                this.Save();
            }
        }

        /// <inheritdoc />
        public bool EnableTelbenoAdvance
        {
            get
            {
                return this._appSettings.EnableTelbenoAdvance;
            }

            set
            {
                this._appSettings.EnableTelbenoAdvance = value;
                this.Save();
            }
        }

        /// <inheritdoc />
        public bool EnableFastcase
        {
            get
            {
                return this._appSettings.EnableFastcase;
            }

            set
            {
                this._appSettings.EnableFastcase = value;
                this.Save();
            }
        }

        /// <inheritdoc />
        public string TelemetryUrlOverride => this._appSettings.TelemetryUrlOverride;

        /// <inheritdoc />
        public string AnalysisLanguage
        {
            get
            {
                return this._appSettings.AnalysisLanguage;
            }

            set
            {
                // AnalysisLanguage is stored as plain text; nothing here checks it against a list
                // of languages.
                this._appSettings.AnalysisLanguage = value;
                this.Save();
            }
        }

        #endregion
    }
}
