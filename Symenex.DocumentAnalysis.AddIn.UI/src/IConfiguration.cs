/*
 * Describes the add-in configuration as one object that combines the server, authorization and
 * storage contracts with UI preferences. Most members are read-write settings, such as URLs, tile
 * and tree layout, markup colours, authority-table options and lookup switches. Versions, product,
 * telemetry key and installation type have getters only. Save is the member for persisting values,
 * and ResetStickySettingsToDefault restores the sticky group.
 */
using System.Drawing;
using Microsoft.Win32;
using Symenex.DocumentAnalysis.AddIn.UI.ViewModels;
using Symenex.DocumentAnalysis.AnalysisClient.Authorization;
using Symenex.DocumentAnalysis.AnalysisClient.Interfaces;
using Symenex.Licensing;

namespace Symenex.DocumentAnalysis.AddIn.UI
{
    public interface IConfiguration : IServerData, IAuthorizationData, IStorable
    {
        string MenuOrder { get; set; }
        string HiddenTiles { get; set; }
        string PrivacyPolicyUrl { get; set; }
        void ResetStickySettingsToDefault();
        TileSettings TileSettings { get; set; }
        TreeSettings TreeSettings { get; set; }
        /// <summary>
        /// Switch for the sticky behaviour that ResetStickySettingsToDefault resets.
        /// </summary>
        bool EnableStickySettings { get; set; }
        bool IsWarningOutOfDateMessageSuppressed { get; set; }
        bool SuppressInsertCommentMessage { get; set; }

        string SettingsUrl { get; set; }
        string HelpUrl { get; set; }
        string AbbreviationHelpUrl { get; set; }
        string RelatedDocumentHelpUrl { get; set; }
        string CreateAccountUrl { get; set; }
        string ForgotPasswordUrl { get; set; }
        string ServerVersion { get; set; }
        string RibbonOption { get; set; }
        string RibbonPath { get; set; }
        /// <summary>
        /// Telemetry has two switches: the per-user one can be set here, while the per-customer one
        /// has only a getter.
        /// </summary>
        bool IsTelemetryEnabledForUser { get; set; }
        bool IsTelemetryEnabledForCustomer { get; }
        /// <summary>
        /// Three separate read-only version strings. PerformAnalysis takes both an app version and
        /// an internal client version as distinct arguments.
        /// </summary>
        string InternalClientVersion { get; }
        string ApplicationVersion { get; }
        string PublishVersion { get; }
        SymenexProduct Product { get; }
        string ProductName { get; }

        string AboutInfoPhone { get; }
        string AboutInfoEmail { get; }

        /// <summary>
        /// Display names for the individual settings pages. They have getters only, so they cannot
        /// be changed through this interface.
        /// </summary>
        string SettingsNameSpecifics { get; }
        string SettingsNameReferences { get; }
        string SettingsNameCommonTerms { get; }
        string SettingsNameTermRisks { get; }
        string SettingsNameDefinitions { get; }
        string SettingsNameImportExport { get; }
        string SettingsNameGeneral { get; }
        string SettingsNameUpgrade { get; }
        string SettingsNameImproperPhrases { get; }
        string SettingsNameRegional { get; }

        bool DisableMultipleDocuments { get; }
        bool IsClickOnceApplication { get; }

        bool TraceToCloud { get; }
        /// <summary>
        /// A key for Telemetry and Error registration
        /// </summary>
        string TelemetryKey { get; }

        InstallationType InstallType { get; }

        bool EnableSplitScreen  { get; set; }
        string LookupBaseAddress { get; set; }

        /// <summary>
        /// Chooses between the Tree and Tile dashboards defined in the ViewModels enums.
        /// </summary>
        DashboardType DashboardType { get; set; }

        bool EnableWhiteLabel { get; set; }
        string WhiteLabelTitleText { get; set; }

        /// <summary>
        /// System.Drawing colours, not WPF ones, one for each active-drafting markup category that
        /// MarkupCategory also names.
        /// </summary>
        System.Drawing.Color ActiveDraftingUsedNotDefinedColor { get; set; }
        System.Drawing.Color ActiveDraftingDefinedNotUsedColor { get; set; }
        System.Drawing.Color ActiveDraftingInconsistentCapitalizationColor { get; set; }
        System.Drawing.Color ActiveDraftingDefinitionColor { get; set; }

        /// <summary>
        /// Options for building a table of authorities. Each is an independent boolean.
        /// </summary>
        bool AuthoritiesUsePassim { get; set; }
        bool AuthoritiesDivideFederalState { get; set; }
        bool AuthoritiesRemoveFieldCodes { get; set; }
        bool AuthoritiesKeepFormatting { get; set; }
        bool AuthoritiesCombineTocToa { get; set; }

        bool EnableGoogleScholar { get; set; }
        bool EnableTelbenoAdvance { get; set; }
        bool EnableFastcase { get; set; }

        /// <summary>
        /// Language code string. PerformAnalysis takes a matching analysisLanguage argument whose
        /// default is "EN".
        /// </summary>
        string AnalysisLanguage { get; set; }

        /// <summary>
        /// Getter only, unlike the other URL members, so it cannot be overridden through this
        /// interface.
        /// </summary>
        string TelemetryUrlOverride { get;}

        void Save();
    }
}
