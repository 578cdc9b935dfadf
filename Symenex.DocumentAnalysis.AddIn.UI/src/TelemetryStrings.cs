/*
 * Holds the fixed text used as telemetry event names, metric names, dimension keys and dimension
 * values, so every call site that records the same thing sends the same text. The group headings
 * mark which constants are events, metrics, custom dimensions or values. Fourteen members hold
 * composite-format placeholders and must go through string.Format before use. Twelve of them end
 * in Format; MetricMicroEngineTime and EventMarkIncomplete also take one argument.
 */
namespace Symenex.DocumentAnalysis.AddIn.UI {
	/// <summary>
	/// Has only const members and no state. The text of a const is copied into each referencing
	/// assembly when that assembly is compiled, so a changed value reaches another assembly only
	/// after it is rebuilt.
	/// </summary>
	public class TelemetryStrings {
		/// <summary>
		/// Changing any of these texts changes the event name that every recorder sends, so older
		/// and newer records no longer share a name.
		/// </summary>
		public const string EventAddinStartup = "Startup";
		public const string EventLiveLinkAnalysis = "Live-Link Analysis";
		public const string EventManualAnalysis = "Run Manual Analysis";

		// AddinStartup metric properties
		public const string PropertyXmlCategory = "XML Size (category)";
		public const string PropertyWebServerVersion = "Web Server Version";
		/// <summary>
		/// The key text actually sent is "DocumentSessionId", not the constant's name, and anything
		/// reading the telemetry sees that text.
		/// </summary>
		public const string PropertyDocumentHash = "DocumentSessionId";

		// Metric metric properties
		public const string MetricXmlSize = "XML Size (bytes)";
		/// <summary>
		/// These metric names carry their unit in the text. Values recorded under the "(ms)" names
		/// must be milliseconds, so a two-second analysis is recorded as 2000, and MetricXmlSize is
		/// in bytes.
		/// </summary>
		public const string MetricAnalysisTime = "Time - Analysis (ms)";
		public const string MetricTransmissionTime = "Time - Transmission (ms)";
		public const string MetricServiceTotalTime = "Time - Service Total (ms)";
		public const string MetricTotalIssuesFound = "Total Issues Found";
		public const string MetricTotalItemsFound = "Total Items Found";

		// Analysis metric tile properties
		public const string MetricTileIssuesFoundFormat = "Issues Found - {0}";
		/// <summary>
		/// Takes one argument placed after the dash: string.Format(MetricTileItemsFoundFormat,
		/// "Dates") yields "Items Found - Dates".
		/// </summary>
		public const string MetricTileItemsFoundFormat = "Items Found - {0}";
		/// <summary>
		/// The argument goes in front: string.Format(MetricMicroEngineTime, "Scan") yields "Scan
		/// Time (ms)", and the value recorded under it is in milliseconds.
		/// </summary>
		public const string MetricMicroEngineTime = "{0} Time (ms)";

		// Analysis metric values
		public const string ValueDocumentVerySmallFormat = "Very Small (0 - {0})";
		/// <summary>
		/// These size labels take their bounds as arguments. Very Small fixes its lower bound at 0
		/// and takes only the upper bound, while Small, Medium and Large take lower and upper
		/// bounds: string.Format(ValueDocumentSmallFormat, 50, 200) gives "Small (50 - 200)". A
		/// format with a {1} placeholder throws FormatException when given only one argument.
		/// </summary>
		public const string ValueDocumentSmallFormat = "Small ({0} - {1})";
		public const string ValueDocumentMediumFormat = "Medium ({0} - {1})";
		public const string ValueDocumentLargeFormat = "Large ({0} - {1})";
		/// <summary>
		/// Takes only the lower bound of the open-ended top bucket: with 5000 it gives "Very Large
		/// (5000 and larger)".
		/// </summary>
		public const string ValueDocumentVeryLargeFormat = "Very Large ({0} and larger)";

		// Analysis custom dimensions
		public const string AnalysisLanguage = "AnalysisLanguage";

		// Dashboard events
		public const string EventDashboardStartOptionFormat = "Dashboard - Starting Dashboard Type {0}";
		public const string EventTilesReordered = "Tiles Reordered";
		public const string EventTilesReconfigured = "Tiles Reconfigured";
		/// <summary>
		/// Puts the tile in the event name itself, so each tile yields a distinct name: "Dates"
		/// gives "Tile Opened - Dates".
		/// </summary>
		public const string EventTileOpenedFormat = "Tile Opened - {0}";

		// Dashboard custom dimensions
		public const string PropertyTileOpenSource = "Tile Open Source";
		public const string PropertyNewTileList = "New Tile List";
		public const string PropertyTilesAdded = "Tiles Added";
		public const string PropertyTilesRemoved = "Tiles Removed";

		// Dashboard filter events
		public const string EventFilterCheckFlagged = "Filter - Check Flagged";
		/// <summary>
		/// Flag, ignore and all filters come in check/uncheck pairs, so the direction of a toggle
		/// is part of the event name.
		/// </summary>
		public const string EventFilterUncheckFlagged = "Filter - Uncheck Flagged";
		public const string EventFilterCheckIgnored = "Filter - Check Ignored";
		public const string EventFilterUncheckIgnored = "Filter - Uncheck Ignored";
		public const string EventFilterCheckAll = "Filter - Check All";
		public const string EventFilterUncheckAll = "Filter - Uncheck All";
		/// <summary>
		/// The category goes into {0}: string.Format(EventFilterCheckCategoryFormat, "Dates") gives
		/// "Filter - Check Dates".
		/// </summary>
		public const string EventFilterCheckCategoryFormat = "Filter - Check {0}";
		public const string EventFilterUncheckCategoryFormat = "Filter - Uncheck {0}";

		// Results page events
		public const string EventRowCheck = "Row - Checked";
		/// <summary>
		/// Checking and unchecking a row are separate names, and so are moving forward and moving
		/// back through results.
		/// </summary>
		public const string EventRowUncheck = "Row - Unchecked";
		public const string EventMoveToNextRow = "Move to Next Result";
		public const string EventMoveToPreviousRow = "Move to Previous Result";
		public const string EventSelectRow = "Select Result";

		// Results page custom dimensions
		public const string PropertyWarningOrError = "Warning or Error";

		// Results page row actions
		public const string EventRowActionFix = "Fix Item(s)";
		public const string EventRowActionIgnore = "Ignore Item(s)";
		public const string EventRowActionHideOneSource = "Hide One Item Source";
		public const string EventRowActionHideAllSources = "Hide All Item Sources";
		public const string EventRowActionShowOneSource = "Show One Item Source";
		public const string EventRowActionShowAllSources = "Show All Item Sources";
		public const string EventCopyCitation = "Copy Citation";
		public const string EventRowActionForget = "Forget Item(s)";
		public const string EventRowActionShow = "Show Item(s)";
		public const string EventRowActionFlag = "Flag Item(s)";
		/// <summary>
		/// These two texts begin with "EventRowAction - ", unlike the other row-action names in
		/// this group.
		/// </summary>
		public const string EventRowActionCheckAll = "EventRowAction - Check All Clicked";
		public const string EventRowActionUnCheckAll = "EventRowAction - UnCheck All Clicked";
		public const string EventRowActionReport = "Report";
		public const string EventRowActionComment = "Comment";
		public const string EventRowActionAddAbbr = "Add Document Abbreviation";
		public const string EventRowActionEditAbbr = "Edit Document Abbreviation";
		public const string EventRowActionRemoveAbbr = "Remove Document Abbreviation(s)";
		public const string EventRowActionCopyMultipleCitations = "Copy Multiple Citations";

		//Results page item actions
		public const string PropertyTile = "Tile";
		/// <summary>
		/// PropertyTile and PropertyCategory are dimension keys and MetricItemCount is a metric
		/// name. The fix and assign actions each have separate single and all event names.
		/// </summary>
		public const string PropertyCategory = "Category";
		public const string MetricItemCount = "Item Count";
		public const string EventItemActionFixSingle = "Fix Single Issue";
		public const string EventItemActionFixAll = "Fix All Issues";
		public const string EventItemActionAssignSingle = "Assign Single Issue";
		public const string EventItemActionAssignAll = "Assign All Issues";
		public const string EventItemActionIgnoreInCategory = "Ignore Item in Category";
		public const string EventItemActionRecognizeCategory = "Recognize Item in Category";

		// Results page item actions citation research
		public const string ResearchCitation = "Case Citation Research Clicked";
		/// <summary>
		/// Key for the chosen research source. The three Value constants that follow are the texts
		/// defined for it.
		/// </summary>
		public const string PropertyCitationResearchSource = "Case Research Source";
		public const string ValueResearchSourceGoogleScholar = "Google Scholar";
		public const string ValueResearchSourceTelbenoAdvance = "Telbeno Advance";
		public const string ValueResearchSourceFastcase = "Fastcase";

		// Results Page sort events
		public const string EventSortResults = "Sort Results";
		public const string PropertySortColumn = "Sort Column";
		public const string PropertySortDirection = "Sort Direction";
		/// <summary>
		/// The SortOn texts are display labels rather than member names: sorting on IsSelected is
		/// recorded as "Checked" and sorting on item count as "Frequency".
		/// </summary>
		public const string SortOnDocumentPoint = "Document Order";
		public const string SortOnIsSelected = "Checked";
		public const string SortOnItemsCount = "Frequency";
		public const string SortOnTitle = "Alphabetically";
		public const string SortOnGroup = "Category";

		// Tree Dashboard filter events
		public const string TreeFilterShowRisksOnly = "Tree Dashboard - Show Risks Only";
		/// <summary>
		/// Each tree dashboard filter choice, and each sort choice below, is its own event name
		/// rather than one event with a value.
		/// </summary>
		public const string TreeFilterShowAll = "Tree Dashboard - Show All";

		// Tree Dashboard sort events
		public const string TreeSortTypeDocument = "Tree Dashboard - Sort Document Order";
		public const string TreeSortTypeAlphabetic = "Tree Dashboard - Sort Alphabetic";

		// Results page events
		public const string EventBackFromResults = "Back From Results";
		public const string EventSearchResults = "Search Results";

		// Results page left nav events
		public const string EventHamburgerSortErrorsFirstCheck = "Hamburger - Check Sort Errors First";
		/// <summary>
		/// The sort-errors-first and split-screen entries are check/uncheck pairs. Refresh, clear,
		/// remove-comments and logout are single click events.
		/// </summary>
		public const string EventHamburgerSortErrorsFirstUncheck = "Hamburger - Uncheck Sort Errors First";
		public const string EventHamburgerSortByDocumentOrder = "Hamburger - Sort by Document Order Clicked";
		public const string EventHamburgerRefreshResults = "Hamburger - Refresh Results Clicked";
		public const string EventHamburgeClearFlaggedReviewed = "Hamburger - Clear Flagged, Reviewed Items Clicked";
		public const string EventHamburgeRemoveComments = "Hamburger - Remove Comments From All Items";
		public const string EventHamburgerLogout = "Hamburger - Logout Clicked";
		public const string EventHamburgerEnableSplitScreenCheck = "Hamburger - Check Enable Split Screen";
		public const string EventHamburgerEnableSplitScreenUncheck = "Hamburger - Uncheck Enable Split Screen";

		//Results page settings events
		public const string EventSettingsResetStickySettings = "Settings - Reset Sticky Settings";
		/// <summary>
		/// Resetting, enabling and disabling sticky settings, and each view switch, are separate
		/// event names.
		/// </summary>
		public const string EventSettingsEnableStickySettings = "Settings - Enable Sticky Settings";
		public const string EventSettingsDisableStickySettings = "Settings - Disable Sticky Settings";
		public const string EventSettingsSwitchToTileView = "Settings - Switch to Tile View";
		public const string EventSettingsSwitchToTreeView = "Settings - Switch to Tree View";

		// Results Page tree dashboard events
		public const string TreeDashboardCheckAll = "EventRowAction - Check All Clicked";
		public const string TreeDashboardUnCheckAll = "EventRowAction - UnCheck All Clicked";
		public const string TreeDashboardExpandAll = "Tree Dashboard - Expand All Clicked";
		public const string TreeDashboardCollapseAll = "Tree Dashboard - Collapse All Clicked";
		/// <summary>
		/// Takes the category as {0}: "Dates" gives "Category Opened - Dates".
		/// </summary>
		public const string TreeDashboardCategoryOpenedFormat = "Category Opened - {0}";

		//Abbreviation events
		public const string EventInsertAbbreviation = "Insert Abbreviation";
		/// <summary>
		/// Each abbreviation insertion kind, from a single expanded form to a whole list, has its
		/// own event name.
		/// </summary>
		public const string EventInsertExpandedForm = "Insert Abbreviation Expanded Form";
		public const string EventInsertDefinition = "Insert Abbreviation Definition";
		public const string EventInsertTableAbbreviations = "Insert Table Abbreviations";
		public const string EventInsertLoa = "Insert a List of Abbreviations";

		// Authorities events
		public const string EventCreateToaDialogDisplayed = "Display the Create Table of Authorities Dialog";
		public const string EventInsertToaIntoDocument = "Insert a Table of Authorities into the Document";

		// Table of Authorities Dimensions
		public const string PropertyAuthoritiesCombineTocToa = "Combine TOC/TOA";
		/// <summary>
		/// Dimension keys that describe the options chosen for a table of authorities.
		/// </summary>
		public const string PropertyAuthoritiesUsePassim = "Use Passim";
		public const string PropertyAuthoritiesDivideFederalState = "Divide Federal / State";
		public const string PropertyAuthoritiesPreserveFormatting = "Preserve Formatting";

		//Settings page events
		public const string EventOpenSettings = "Open Settings";
		/// <summary>
		/// UserAssistantOnline records EventOpenHelp, EventOpenCreateAccount and
		/// EventOpenForgotPassword just before it starts the matching URL.
		/// </summary>
		public const string EventOpenHelp = "Open Help";
		public const string EventOpenRelatedDialog = "Open Related Dialog";
		public const string EventOpenCreateAccount = "Open Create Account";
		public const string EventOpenForgotPassword = "Open Forgot Password";

		// AutoConform events
		public const string AutoConformBullets = "Auto Conform Bullets";
		/// <summary>
		/// The bullets and quotes events each pair with a Title key that names the chosen target.
		/// Capitalization has no such key here.
		/// </summary>
		public const string AutoConformBulletsSizeTitle = "Target bullets size";
		public const string AutoConformQuotes = "Auto Conform Quotes";
		public const string AutoConformQuotesTypeTitle = "Target quotes type";
		public const string AutoConformCapitalization = "Auto Conform Citation Capitalization";

		/// <summary>
		/// Takes one argument: string.Format(EventMarkIncomplete, "Dates") gives "Mark Incomplete -
		/// Dates".
		/// </summary>
		public const string EventMarkIncomplete = "Mark Incomplete - {0}";
		public const string EnableActiveProofing = "Enable Active Proofing";
		public const string DisableActiveProofing = "Disable Active Proofing";
		/// <summary>
		/// Key for the proofing type. ValueActiveProofingToa and ValueActiveProofingUsedNotDefined
		/// are the two values defined for it.
		/// </summary>
		public const string PropertyActiveProofing = "Active Proofing Type";
		public const string ValueActiveProofingToa = "Table of Authorities";
		public const string ValueActiveProofingUsedNotDefined = "Used Not Defined";
		/// <summary>
		/// PartialScanRun is an event name and PartialScanRunTileIdTitle is the key for the tile id
		/// it carries.
		/// </summary>
		public const string PartialScanRun = "Partial Scan Run";
		public const string PartialScanRunTileIdTitle = "Tile Id";
		/// <summary>
		/// Short shared texts that are not tied to one event, usable as dimension values such as
		/// flags or a sort direction.
		/// </summary>
		public const string Yes = "Yes";
		public const string No = "No";
		public const string Ascending = "Ascending";
		public const string Descending = "Descending";
	}
}
