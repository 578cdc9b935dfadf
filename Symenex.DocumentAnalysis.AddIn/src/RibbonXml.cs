/*
 * Supplies Word's ribbon with its XML markup and answers the ribbon's callbacks for the add-in's
 * buttons and toggles. GetCustomUI reads the markup file chosen by configuration and adjusts it
 * for the running Word version. Office then calls Ribbon_Load, which stores the IRibbonUI handle
 * that InvalidateRibbbon later uses to make Office ask again for labels, tips and states. Clicks,
 * toggle changes and the ISymenexApi methods all forward to Globals.ThisAddIn, so the class keeps
 * no state beyond the Word version and that handle. Text callbacks look up the control id first,
 * then use the control's Tag for ids starting with buttonT_ or buttonPartial_.
 */
using System;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Controls;
using Microsoft.Office.Core;
using Symenex.DocumentAnalysis.AddIn.UI;
using Symenex.DocumentAnalysis.AddIn.UI.Helpers;
using Symenex.DocumentAnalysis.AddIn.UI.ViewModels;
using Symenex.DocumentAnalysis.AddIn.UI.ViewModels.Settings;
using Symenex.DocumentAnalysis.AddIn.UI.Views.Settings;
using Symenex.Licensing;
using stdole;

namespace Symenex.DocumentAnalysis.AddIn
{
    /// <summary>
    /// Office finds ribbon callbacks by the names written in the XML and calls them through COM, so
    /// the class must be COM visible and the public callback names must match the markup exactly.
    /// </summary>
    [ComVisible(true)]
    public class RibbonXml : IRibbonExtensibility, ISymenexApi
    {
        /// <summary>
        /// Major Word version given at construction; GetCustomUI uses it to pick namespace and
        /// label rewrites, and 0 or less turns both rewrites off.
        /// </summary>
        private readonly int _wordVersion;
        /// <summary>
        /// Null until Office calls Ribbon_Load; InvalidateRibbbon checks for null, so calling it
        /// earlier does nothing.
        /// </summary>
        private IRibbonUI _ribbon;

        /// <summary>
        /// Namespace strings for the older and newer customUI schemas; markup files are written
        /// against the newer one and downgraded in GetCustomUI when Word is too old for it.
        /// </summary>
        private const string Ns2007 = "http://schemas.microsoft.com/office/2006/01/customui";
        private const string Ns2010 = "http://schemas.microsoft.com/office/2009/07/customui";

        /// <summary>
        /// Each constant holds the whole label attribute, quotes included, so the Replace in
        /// GetCustomUI only changes that attribute value and not the same word elsewhere in the
        /// markup.
        /// </summary>
        private const string NameCapitalized = @"label=""Belrorix""";
        private const string NameUppercase = @"label=""BELRORIX""";

        /// <summary>
        /// Second pair of label attributes, rewritten the same way as the pair above and only for
        /// Word version 15.
        /// </summary>
        private const string NameCapitalizedLS = @"label=""DocXtools QC""";
        private const string NameUppercaseLS  = @"label=""DOCXTOOLS QC""";

        /// <summary>
        /// The version is fixed for the object's lifetime, so the markup returned by GetCustomUI is
        /// decided once per instance.
        /// </summary>
        public RibbonXml(int wordVersion)
        {
            _wordVersion = wordVersion;
        }

        /// <summary>
        /// Settable from outside but readable only inside this class.
        /// </summary>
        public Microsoft.Office.Interop.Word.Application Word { private get; set; }

        /// <summary>
        /// Litigation and Melsatix have their own about screentip. Every other product falls back
        /// to the general one.
        /// </summary>
        private string RibbonAboutScreentip
        {
            // Resolved on each read from Configuration.Product, so a product change is picked up
            // the next time Office asks for the screentip.
            get
            {
                switch (Configuration.Product)
                {
                    case SymenexProduct.Litigation:
                        return Properties.Resources.RibbonAboutButtonScreentipLitigation;
                    case SymenexProduct.Melsatix:
                        return Properties.Resources.RibbonAboutButtonScreentipMelsatix;
                    default:
                        return Properties.Resources.RibbonAboutButtonScreentip;
                }
            }
        }

        /// <summary>
        /// Same product switch as the about screentip: Litigation and Melsatix get their own text,
        /// any other product gets the default.
        /// </summary>
        private string RibbonAnalyzeButtonScreentip
        {
            get
            {
                switch (Configuration.Product)
                {
                    case SymenexProduct.Litigation:
                        return Properties.Resources.RibbonAnalyzeButtonScreentipLitigation;
                    case SymenexProduct.Melsatix:
                        return Properties.Resources.RibbonAnalyzeButtonScreentipMelsatix;
                    default:
                        return Properties.Resources.RibbonAnalyzeButtonScreentip;
                }
            }
        }

        /// <summary>
        /// Read by getSupertip for both buttonAnalyze and buttonDashboard; cases are ordered
        /// differently from the screentip switch but map the same products to their own text.
        /// </summary>
        private string RibbonAnalyzeButtonSupertip
        {
            get
            {
                switch (Configuration.Product)
                {
                    case SymenexProduct.Melsatix:
                        return Properties.Resources.RibbonAnalyzeButtonSupertipMelsatix;
                    case SymenexProduct.Litigation:
                        return Properties.Resources.RibbonAnalyzeButtonSupertipLitigation;
                    default:
                        return Properties.Resources.RibbonAnalyzeButtonSupertip;
                }
            }
        }

        /// <summary>
        /// Invalidate makes Office call every get callback again (getLabel, getEnabled, getPressed
        /// and so on), which is how state changes elsewhere reach the ribbon.
        /// </summary>
        internal void InvalidateRibbbon()
        {
            _ribbon?.Invalidate();
        }

        #region IRibbonExtensibility Members

        /// <summary>
        /// Called by Office once when loading the ribbon; the returned string is the whole customUI
        /// markup, so a read failure in GetFileText propagates to Office here.
        /// </summary>
        public string GetCustomUI(string ribbonId)
        {
            // Get name of ribbon configuration file from configuration
            var resourceName = GetRibbonConfigurationFileName();
            // Null or empty covers both an unset RibbonOption and a "Custom" option whose
            // RibbonPath is empty; either falls back to the default file name.
            if (string.IsNullOrEmpty(resourceName))
            {
                resourceName = "Ribbon.xml";
            }

            // Get text of ribbon configuration file
            string retVal = GetFileText(resourceName);

            // Switch out namespace if using version 2007 (Word 12) of the CustomUI
            if (_wordVersion <= 12 && _wordVersion > 0)
            {
                // Versions 1 to 12 get the older namespace; 0 or negative is treated as unknown
                // and left unchanged. For example, 12 is rewritten, while 14 and 0 keep the file's
                // namespace.
                retVal = retVal.Replace(Ns2010, Ns2007);
            }

            // Only exactly 15 gets upper-case labels; 14 or 16 keep the capitalized form from the
            // file.
            if (_wordVersion == 15)
            {
                retVal = retVal.Replace(NameCapitalized, NameUppercase);
                retVal = retVal.Replace(NameCapitalizedLS, NameUppercaseLS);
            }

            return retVal;
        }
        
        /// <summary>
        /// The name is resolved to a full path by PathHelper before reading, so a plain name like
        /// "Ribbon.xml" and a custom path both work as long as the resolved file exists.
        /// </summary>
        private string GetFileText(string resourceName)
        {
            return System.IO.File.ReadAllText(PathHelper.ResolveFilePath(resourceName));
        }

        /// <summary>
        /// RibbonOption holds either a file name to use directly or the literal "Custom", which
        /// switches to the separately configured RibbonPath. For example, "Custom" with RibbonPath
        /// set to a file gives that path, and any other option value is returned unchanged.
        /// </summary>
        private string GetRibbonConfigurationFileName()
        {
            var option = Configuration.RibbonOption;

            // The comparison is case-sensitive, so "custom" in lower case is used as a file name
            // itself.
            return option == "Custom" ? Configuration.RibbonPath : option;
        }

        #endregion

        /// <summary>
        /// Read through Globals.ThisAddIn on every access, so it always reflects the add-in's
        /// current configuration rather than a copy taken at construction.
        /// </summary>
        public IConfiguration Configuration => Globals.ThisAddIn.Configuration;

        /// <summary>
        /// Passes true to RunAnalysis, the same call buttonAnalyze makes in onAction, so the API
        /// and the ribbon button behave the same.
        /// </summary>
        public void OpenTaskPane()
        {
            Globals.ThisAddIn.RunAnalysis(true);
        }

        public void OpenDashboard()
        {
            Globals.ThisAddIn.RunDashboard();
        }

        public void OpenTile(string tileId)
        {
            Globals.ThisAddIn.RunTileAnalysis(tileId);
        }

        public void OpenSettings()
        {
            Globals.ThisAddIn.OpenSettings();
        }

        public void EnableActiveDrafting(bool enable)
        {
            Globals.ThisAddIn.EnableActiveDrafting(enable);
        }

        public void RefreshResults()
        {
            Globals.ThisAddIn.RefreshResults();
        }

        /// <summary>
        /// Gives ISymenexApi callers the same dispatch by control id and Tag that Office gets
        /// through onAction.
        /// </summary>
        public void OnRibbonAction(IRibbonControl control)
        {
            onAction(control);
        }

        /// <summary>
        /// Raised only through OnSettingsClicked below; the null-conditional invoke means raising
        /// it with no subscribers does nothing.
        /// </summary>
        public event RoutedEventHandler SettingsClicked;

        /// <summary>
        /// Internal so other add-in code can raise the event with this ribbon object as sender.
        /// </summary>
        internal void OnSettingsClicked(RoutedEventArgs routedEventArgs)
        {
            SettingsClicked?.Invoke(this, routedEventArgs);
        }

        public event RoutedEventHandler HelpClicked;

        internal void OnHelpClicked(RoutedEventArgs routedEventArgs)
        {
            HelpClicked?.Invoke(this, routedEventArgs);
        }

        /// <summary>
        /// Builds a new view and view model on each read, bound to whatever dashboard is active at
        /// that moment; callers that keep the control should keep the one they got.
        /// </summary>
        public UserControl SettingsControl => new SettingsMainControlView
        {
            DataContext = new SettingsMainControlViewModel(Globals.ThisAddIn.ActiveDashboard)
        };

        #region Ribbon Callbacks

        /// <summary>
        /// Office's onLoad callback; storing the handle here is what lets InvalidateRibbbon refresh
        /// the ribbon later.
        /// </summary>
        public void Ribbon_Load(IRibbonUI ribbonUi)
        {
            _ribbon = ribbonUi;
        }
        
        /// <summary>
        /// loadImage callback: Office passes the image name from the markup and expects an
        /// IPictureDisp back, so the image is looked up by name and then converted to an icon
        /// picture.
        /// </summary>
        public IPictureDisp LoadImage(string imageName)
        {
            return Helpers.GetIcon(Helpers.GetImage(imageName));
        }

        /// <summary>
        /// One getEnabled callback serves every control that uses it; all are gated by the add-in's
        /// general enabled state, and the print-to-PDF button has an extra condition.
        /// </summary>
        public bool getEnabled(IRibbonControl control)
        {
            var retVal = Globals.ThisAddIn.ButtonGetEnabled();

            // The extra check runs only when the general state is already true. For example,
            // general state true, id buttonPrintToPDF and active proofing off gives false; general
            // state false gives false for every control.
            if (retVal && control.Id == "buttonPrintToPDF")
            {
                retVal = Globals.ThisAddIn.ActiveProofingEnabled;
            }

            return retVal;
        }

        /// <summary>
        /// Both toggles report the same view-model flag, so they show pressed or unpressed
        /// together; any other control id returns false.
        /// </summary>
        public bool getPressed(IRibbonControl control)
        {
            var viewModel  = Globals.ThisAddIn.CurrentTaskPaneViewModel();

            // When there is no current task pane view model the result is false, so both toggles
            // show unpressed until a task pane exists.
            return ((control.Id == "toggleActiveDrafting"
                || control.Id == "toggleHighlightCitations"))
                 && (viewModel?.IsMarkupButtonPressed ?? false);
            
        }

        /// <summary>
        /// Office passes the new pressed state; each toggle forwards it to its own add-in method,
        /// and unknown ids are ignored.
        /// </summary>
        public void onToggleButtonAction(IRibbonControl control, bool isPressed)
        {
            if (control.Id == "toggleHighlightCitations")
            {
                Globals.ThisAddIn.HighlightCitations(isPressed);
            }
            else if (control.Id == "toggleActiveDrafting")
            {
                Globals.ThisAddIn.EnableActiveDrafting(isPressed);
            }
        }

        /// <summary>
        /// Prefix checks come first because tile buttons have generated ids; for those, the Tag,
        /// not the id, tells RunTileAnalysis or RunTilePartialAnalysis which tile to run. An id
        /// that matches none of the branches does nothing.
        /// </summary>
        public void onAction(IRibbonControl control)
        {
            // StartsWith here uses the current culture for comparison; with these ASCII prefixes
            // "buttonT_X" and "buttonPartial_X" match, while "buttonT" without the underscore does
            // not.
            if (control.Id.StartsWith("buttonT_"))
            {
                Globals.ThisAddIn.RunTileAnalysis(control.Tag);
            }
            else if (control.Id.StartsWith("buttonPartial_"))
            {
                Globals.ThisAddIn.RunTilePartialAnalysis(control.Tag);
            }
            else if (control.Id == "buttonAnalyze")
            {
                Globals.ThisAddIn.RunAnalysis(true);
            }
            else if (control.Id == "buttonDashboard")
            {
                Globals.ThisAddIn.RunDashboard();
            }
            else if (control.Id == "buttonSettings")
            {
                Globals.ThisAddIn.OpenSettings();
            }
            else if (control.Id == "buttonRefresh")
            {
                Globals.ThisAddIn.RefreshResults();
            }
            else if (control.Id == "buttonAbout")
            {
                Globals.ThisAddIn.OpenAboutDialog();
            }
            else if (control.Id == "buttonMarkIncomplete")
            {
                Globals.ThisAddIn.OpenMarkIncompleteContextMenu();
            }
            else if (control.Id == "buttonRemoveTOA")
            {
                Globals.ThisAddIn.RemoveTableOfAuthorities(true);
            }
            else if (control.Id == "buttonFlattenTOA")
            {
                Globals.ThisAddIn.FlattenTableOfAuthorities();
            }
            else if (control.Id == "buttonMarkCitation")
            {
                Globals.ThisAddIn.MarkCitation();
            }
            else if (control.Id == "buttonUpdateTOA")
            {
                Globals.ThisAddIn.UpdateToa();
            }
        }

        /// <summary>
        /// Returns an empty string for any control it does not know, which Office shows as a blank
        /// label.
        /// </summary>
        public string getLabel(IRibbonControl control)
        {
            var retVal = string.Empty;

            // First stage: fixed controls matched by exact id, with the analyze and dashboard
            // buttons sharing one label.
            switch (control.Id)
            {
                case "buttonAnalyze":
                case "buttonDashboard":
                    retVal = Properties.Resources.RibbonAnalyzeButtonLabel;
                    break;

                case "buttonSettings":
                    retVal = Properties.Resources.RibbonSettingsButtonLabel;
                    break;

                case "buttonRefresh":
                    retVal = Properties.Resources.RibbonRefreshButtonLabel;
                    break;

                case "buttonAbout":
                    retVal = Properties.Resources.RibbonAboutButtonLabel;
                    break;

                case "buttonMarkIncomplete":
                    retVal = Properties.Resources.RibbonMarkIncompleteButtonLabel;
                    break;

                case "buttonRemoveTOA":
                    retVal = Properties.Resources.RibbonRemoveToaButtonLabel;
                    break;

                case "buttonFlattenTOA":
                    retVal = Properties.Resources.RibbonFlattenToaButtonLabel;
                    break;

                case "toggleHighlightCitations":
                    retVal = Properties.Resources.RibbonToggleHighlightButtonLabel;
                    break;

                case "buttonMarkCitation":
                    retVal = Properties.Resources.RibbonMarkCitationButtonLabel;
                    break;

                case "toggleActiveDrafting":
                    retVal = Properties.Resources.MarkupUsedNotDefinedButtonLabel;
                    break;

                case "menuRemoveTOA":
                    retVal = Properties.Resources.RibbonRemoveUpdateMenuLabel;
                    break;

                case "buttonUpdateTOA":
                    retVal = Properties.Resources.RibbonUpdateToaButtonLabel;
                    break;
            }

            // Second stage for tile buttons: the Tag picks the label. Because no fixed id starts
            // with buttonT_, this never overwrites a first-stage result. For example, id
            // "buttonT_1" with Tag "TD" gets the definitions label, and an unknown Tag leaves the
            // empty string.
            if (control.Id.StartsWith("buttonT_")) {
                var product = Configuration.Product;
                // TII and TIIA map to the same incomplete-items label, so two tile buttons can
                // share text.
                switch (control.Tag)
                {
                    case "TRA":
                        retVal = Properties.Resources.RibbonRiskAssesmentButtonLabel;
                        break;
                    case "TS":
                        retVal = Properties.Resources.RibbonSpecificsButtonLabel;
                        break;

                    case "TCT":
                        retVal = Properties.Resources.RibbonCommonTermsButtonLabel;
                        break;

                    case "TDT":
                        retVal = Properties.Resources.RibbonIndefiniteButtonLabel;
                        break;

                    case "TD":
                        retVal = Properties.Resources.RibbonDefinitionsButtonLabel;
                        break;

                    case "TR":
                        retVal = Properties.Resources.RibbonReferencesButtonLabel;
                        break;

                    case "TP":
                        retVal = Properties.Resources.RibbonPhraseIssuesButtonLabel;
                        break;

                    case "TII":
                        retVal = Properties.Resources.RibbonIncompleteItemsButtonLabel;
                        break;

                    case "TRD":
                        retVal = Properties.Resources.RibbonRelatedDocsButtonLabel;
                        break;

                    case "TN":
                        retVal = Properties.Resources.RibbonNumberingIssuesButtonLabel;
                        break;

                    case "TEM":
                        retVal = Properties.Resources.RibbonEditingMistakesButtonLabel;
                        break;

                    case "TDTC":
                        retVal = Properties.Resources.RibbonDefinedTermCheckerButtonLabel;
                        break;

                    case "TCRC":
                        retVal = Properties.Resources.RibbonCrossReferenceCheckerButtonLabel;
                        break;

                    case "TFC":
                        retVal = Properties.Resources.RibbonFinalChecksCheckerButtonLabel;
                        break;

                    case "TAB":
                        retVal = Properties.Resources.RibbonDocumentAbbreviationsButtonLabel;
                        break;

                    case "TQC":
                        retVal = Properties.Resources.RibbonQualityCheckButtonLabel;
                        break;

                    case "TEMA":
                        // Only Melsatix gets its own label for TEMA. Every other product falls
                        // back to the TEM label.
                        retVal = (product==SymenexProduct.Melsatix)? Properties.Resources.RibbonEditingMistakesButtonLabelMelsatix : Properties.Resources.RibbonEditingMistakesButtonLabel;
                        break;

                    case "TABB":
                        retVal = Properties.Resources.RibbonInsertAbbreviationsButtonLabel;
                        break;

                    case "TIIA":
                        retVal = Properties.Resources.RibbonIncompleteItemsButtonLabel;
                        break;

                    case "TTOA":
                        retVal = Properties.Resources.RibbonTableOfAuthoritiesButtonLabel;
                        break;

                    default:
                        break;
                }
            }

            else if (control.Id.StartsWith("buttonPartial_"))
            {
                // Only TDTC has a selection-based label; any other Tag on a partial button gives
                // an empty label.
                switch (control.Tag)
                {
                    case "TDTC":
                        retVal = Properties.Resources.RibbonDefinedTermCheckerSelectionButtonLabel;
                        break;
                }
            }

            return retVal;
        }

        /// <summary>
        /// Built like getLabel: exact id first, then the Tag for tile and partial buttons, with an
        /// empty string for anything unmatched.
        /// </summary>
        public string getScreentip(IRibbonControl control)
        {
            // Read once up front because only the TEMA case uses it; the analyze and about cases
            // read the product again through their own properties.
            var product = Configuration.Product;
            var retVal = string.Empty;

            switch (control.Id)
            {
                case "buttonAnalyze":
                case "buttonDashboard":
                    retVal = RibbonAnalyzeButtonScreentip;
                    break;

                case "buttonSettings":
                    retVal = Properties.Resources.RibbonSettingsButtonScreentip;
                    break;

                case "buttonRefresh":
                    retVal = Properties.Resources.RibbonRefreshButtonScreentip;
                    break;

                case "buttonAbout":
                    retVal = RibbonAboutScreentip;
                    break;

                case "buttonMarkIncomplete":
                    retVal = Properties.Resources.RibbonMarkIncompleteButtonScreentip;
                    break;

                case "buttonRemoveTOA":
                    retVal = Properties.Resources.RibbonRemoveToaButtonScreentip;
                    break;

                case "buttonFlattenTOA":
                    retVal = Properties.Resources.RibbonFlattenToaButtonScreentip;
                    break;

                case "toggleHighlightCitations":
                    retVal = Properties.Resources.RibbonHighlightToaButtonScreentip;
                    break;

                case "buttonMarkCitation":
                    retVal = Properties.Resources.RibbonMarkCitationButtonScreentip;
                    break;
                
                case "menuRemoveTOA":
                    retVal = Properties.Resources.RibbonRemoveUpdateMenuScreentip;
                    break;

                case "buttonUpdateTOA":
                    retVal = Properties.Resources.RibbonUpdateToaButtonScreentip;
                    break;

                case "buttonPrintToPDF":
                    retVal = Properties.Resources.RibbonButtonPrintToPDFScreentip;
                    break;
            }

            // Tags map to screentips in the same way as to labels; TII and TIIA again share one
            // text.
            if (control.Id.StartsWith("buttonT_"))
            {
                switch (control.Tag)
                {
                    case "TRA":
                        retVal = Properties.Resources.RibbonRiskAssesmentButtonScreentip;
                        break;
                    case "TS":
                        retVal = Properties.Resources.RibbonSpecificsButtonScreentip;
                        break;

                    case "TCT":
                        retVal = Properties.Resources.RibbonCommonTermsButtonScreentip;
                        break;

                    case "TDT":
                        retVal = Properties.Resources.RibbonIndefiniteButtonScreentip;
                        break;

                    case "TD":
                        retVal = Properties.Resources.RibbonDefinitionsButtonScreentip;
                        break;

                    case "TR":
                        retVal = Properties.Resources.RibbonReferencesButtonScreentip;
                        break;

                    case "TP":
                        retVal = Properties.Resources.RibbonPhraseIssuesButtonScreentip;
                        break;

                    case "TII":
                        retVal = Properties.Resources.RibbonIncompleteItemsButtonScreentip;
                        break;

                    case "TRD":
                        retVal = Properties.Resources.RibbonRelatedDocsButtonScreentip;
                        break;

                    case "TN":
                        retVal = Properties.Resources.RibbonNumberingIssuesButtonScreentip;
                        break;

                    case "TEM":
                        retVal = Properties.Resources.RibbonEditingMistakesButtonScreentip;
                        break;

                    case "TDTC":
                        retVal = Properties.Resources.RibbonDefinedTermCheckerButtonScreentip;
                        break;

                    case "TCRC":
                        retVal = Properties.Resources.RibbonCrossReferenceCheckerButtonScreentip;
                        break;

                    case "TFC":
                        retVal = Properties.Resources.RibbonFinalChecksCheckerButtonScreentip;
                        break;

                    case "TAB":
                        retVal = Properties.Resources.RibbonDocumentAbbreviationsButtonScreentip;
                        break;

                    case "TQC":
                        retVal = Properties.Resources.RibbonQualityCheckButtonScreentip;
                        break;

                    case "TEMA":
                        // As with the label, only Melsatix gets a different TEMA screentip.
                        retVal = (product == SymenexProduct.Melsatix)? Properties.Resources.RibbonEditingMistakesButtonScreentipMelsatix : Properties.Resources.RibbonEditingMistakesButtonScreentip;
                        break;

                    case "TABB":
                        retVal = Properties.Resources.RibbonInsertAbbreviationsButtonScreentip;
                        break;

                    case "TIIA":
                        retVal = Properties.Resources.RibbonIncompleteItemsButtonScreentip;
                        break;

                    case "TTOA":
                        retVal = Properties.Resources.RibbonTableOfAuthoritiesButtonScreentip;
                        break;
                }

            }

            else if (control.Id.StartsWith("buttonPartial_"))
            {
                // A partial button with any Tag other than TDTC keeps the empty screentip.
                var s = control.Tag;
                if (s == "TDTC")
                {
                    retVal = Properties.Resources.RibbonDefinedTermCheckerSelectionButtonScreentip;
                }
            }

            return retVal;
        }

        /// <summary>
        /// Works in the same two stages as getLabel, but a license check comes first and replaces
        /// every supertip.
        /// </summary>
        public string getSupertip(IRibbonControl control)
        {
            var product = Configuration.Product;
            var retVal = string.Empty;
            // While the product key is not validated, every control gets the same invalid-license
            // supertip and both lookup stages are skipped.
            if(!Globals.ThisAddIn.ProductKeyValidated)
            {
                retVal = Properties.Resources.RibbonInvalidLicenseKeySupertip;
                return retVal;
            }

            // Fixed controls matched by exact id; the analyze and dashboard buttons share the
            // product-dependent supertip property.
            switch (control.Id)
                {
                case "buttonAnalyze":
                case "buttonDashboard":
                    retVal = RibbonAnalyzeButtonSupertip;
                    break;

                case "buttonSettings":
                    // The Metadata product gets the general settings supertip; every other
                    // product, not only Litigation, gets the Litigation text.
                    retVal = (product == SymenexProduct.Metadata) ? Properties.Resources.RibbonSettingsButtonSupertip : Properties.Resources.RibbonSettingsButtonSupertipLitigation;
                    break;

                case "buttonRefresh":
                    retVal = Properties.Resources.RibbonRefreshButtonSupertip;
                    break;

                case "buttonAbout":
                    retVal = Properties.Resources.RibbonAboutButtonSupertip;
                    break;

                case "buttonMarkIncomplete":
                    retVal = Properties.Resources.RibbonMarkIncompleteButtonSupertip;
                    break;

                case "buttonRemoveTOA":
                    retVal = Properties.Resources.RibbonRemoveToaButtonSupertip;
                    break;

                case "buttonFlattenTOA":
                    retVal = Properties.Resources.StringFlattenToaButtonSupertip;
                    break;

                case "toggleHighlightCitations":
                    retVal = Properties.Resources.StringHighlightCitationsButtonSupertip;
                    break;

                case "buttonMarkCitation":
                    retVal = Properties.Resources.StringMarkCitationButtonSupertip;
                    break;

                case "buttonUpdateTOA":
                    retVal = Properties.Resources.StringUpdateToaButtonSupertip;
                    break;

                case "buttonPrintToPDF":
                    retVal = Properties.Resources.RibbonButtonPrintToPDFSupertip;
                    break;

                case "toggleActiveDrafting":
                    retVal = Properties.Resources.MarkupUsedNotDefinedButtonSupertip;
                    break;
            }

            // Tag lookup for tile buttons; as in the other text callbacks, ids with this prefix
            // never match the first switch, so nothing set there is overwritten.
            if (control.Id.StartsWith("buttonT_"))
            {
                switch (control.Tag)
                {
                    case "TRA":
                        retVal = Properties.Resources.RibbonRiskAssesmentButtonSupertip;
                        break;
                    case "TS":
                        retVal = Properties.Resources.RibbonSpecificsButtonSupertip;
                        break;

                    case "TCT":
                        retVal = Properties.Resources.RibbonCommonTermsButtonSupertip;
                        break;

                    case "TDT":
                        retVal = Properties.Resources.RibbonIndefiniteButtonSupertip;
                        break;

                    case "TD":
                        retVal = Properties.Resources.RibbonDefinitionsButtonSupertip;
                        break;

                    case "TR":
                        retVal = Properties.Resources.RibbonReferencesButtonSupertip;
                        break;

                    case "TP":
                        retVal = Properties.Resources.RibbonPhraseIssuesButtonSupertip;
                        break;

                    case "TII":
                        retVal = Properties.Resources.RibbonIncompleteItemsButtonSupertip;
                        break;

                    case "TRD":
                        retVal = Properties.Resources.RibbonRelatedDocsButtonSupertip;
                        break;

                    case "TN":
                        retVal = Properties.Resources.RibbonNumberingIssuesButtonSupertip;
                        break;

                    case "TEM":
                        retVal = Properties.Resources.RibbonEditingMistakesButtonSupertip;
                        break;

                    case "TDTC":
                        retVal = Properties.Resources.RibbonDefinedTermCheckerButtonSupertip;
                        break;

                    case "TCRC":
                        retVal = Properties.Resources.RibbonCrossReferenceCheckerButtonSupertip;
                        break;

                    case "TFC":
                        retVal = Properties.Resources.RibbonFinalChecksCheckerButtonSupertip;
                        break;

                    case "TAB":
                        retVal = Properties.Resources.RibbonDocumentAbbreviationsButtonSupertip;
                        break;

                    case "TQC":
                        retVal = Properties.Resources.RibbonQualityCheckButtonSupertip;
                        break;

                    case "TEMA":
                        // TEMA uses the same supertip for every product, even though its label and
                        // screentip differ for Melsatix.
                        retVal = Properties.Resources.RibbonEditingMistakesButtonSupertip;
                        break;

                    case "TABB":
                        retVal = Properties.Resources.RibbonInsertAbbreviationsButtonSupertip;
                        break;

                    case "TIIA":
                        retVal = Properties.Resources.RibbonIncompleteItemsButtonSupertip;
                        break;

                    case "TTOA":
                        retVal = Properties.Resources.RibbonTableOfAuthoritiesButtonSupertip;
                        break;
                }
            }

            else if (control.Id.StartsWith("buttonPartial_"))
            {
                // Only TDTC partial buttons get a selection-specific supertip; any other Tag
                // leaves an empty string.
                var s = control.Tag;
                if (s == "TDTC")
                {
                    retVal = Properties.Resources.RibbonDefinedTermCheckerSelectionButtonSupertip;
                }
            }

            // The empty string that comes back for unmatched controls is valid for Office, which
            // shows no supertip.
            return retVal;
        }
    

        #endregion
    }
}
