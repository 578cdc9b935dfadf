namespace Symenex.DocumentAnalysis.AddIn
{
    using System.Drawing;

    /// <summary>
    /// Internal settings used to contacting legacy api from the add-in.
    /// </summary>
    public class ApiSettings
    {
        /// <summary>
        /// Gets or sets the product key.
        /// </summary>
        public string ProductKey { get; set; }

        /// <summary>
        /// Gets or sets the customer id.
        /// </summary>
        public string CustomerId { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether telemetry is enabled for user.
        /// </summary>
        public bool? TelemetryEnabledForUser { get; set; }

        /// <summary>
        /// Gets or sets the server base address.
        /// </summary>
        public string ServerBaseAddress { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether OAuth is enabled.
        /// </summary>
        public bool? OAuthEnabled { get; set; }

        /// <summary>
        /// Gets or sets the OAuth server base address.
        /// </summary>
        public string OAuthServerBaseAddress { get; set; }

        /// <summary>
        /// Gets or sets the OAuth client identifier.
        /// </summary>
        public string OAuthClientId { get; set; }

        /// <summary>
        /// Gets or sets the OAuth client secret.
        /// </summary>
        public string OAuthClientSecret { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether white label is enabled.
        /// </summary>
        public bool? EnableWhiteLabel { get; set; }

        /// <summary>
        /// Gets or sets the white label title text.
        /// </summary>
        public string WhiteLabelTitleText { get; set; }

        /// <summary>
        /// Gets or sets the type of the dashboard.
        /// </summary>
        public UI.ViewModels.DashboardType? DashboardType { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether sticky settings are enabled.
        /// </summary>
        public bool? EnableStickySettings { get; set; }

        /// <summary>
        /// Gets or sets the color of the active draft used not defined.
        /// </summary>
        public Color ActiveDraftingUsedNotDefinedColor { get; set; }

        /// <summary>
        /// Gets or sets the color of the active draft defined not used.
        /// </summary>
        public Color ActiveDraftingDefinedNotUsedColor { get; set; }

        /// <summary>
        /// Gets or sets the color of the active drafting inconsistent capitalization.
        /// </summary>
        public Color ActiveDraftingInconsistentCapitalizationColor { get; set; }

        /// <summary>
        /// Gets or sets the color of the active drafting definition.
        /// </summary>
        public Color ActiveDraftingDefinitionColor { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether google scholar is enabled.
        /// </summary>
        public bool? EnableGoogleScholar { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether Telbeno Advance is enabled.
        /// </summary>
        public bool? EnableTelbenoAdvance { get; set; }

        /// <summary>
        /// Gets or sets the analysis language.
        /// </summary>
        public string AnalysisLanguage { get; set; }
    }
}
