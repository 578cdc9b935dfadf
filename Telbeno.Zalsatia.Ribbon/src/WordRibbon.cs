/*
 * Builds the ribbon markup that Word loads for this add-in and answers the ribbon callbacks named
 * in that markup. Word first asks GetCustomUI for the markup, which picks an XML file by
 * adaptation and hands it to GetResourceText. GetResourceText fixes the customUI namespace for the
 * Office version, merges in a context menu and a backstage group, then fills the dropdowns and the
 * citation format menu. RibbonLoad then stores the ribbon handle that every Invalidate method
 * relies on, and the visibility getters read user entitlements from Preferences.Current.
 * getCiteFormatCheckmarkImage reads m_WordApp, which MarkTextAsCite and SeeCitationAsDetails fill
 * from the window they receive while it is still null.
 */
using System;
using System.Linq;
using Office = Microsoft.Office.Core;
using MSWord = Microsoft.Office.Interop.Word;
using Telbeno.Zalsatia.Common;
using Telbeno.Zalsatia.Helper;
using Telbeno.Zalsatia.Logger;
using System.ComponentModel;
using System.Runtime.InteropServices;
using System.Xml.Linq;
using System.Windows.Forms;
using System.Drawing;
using Telbeno.Zalsatia.Manager;
using Telbeno.Zalsatia.TaskPane;
using Telbeno.Zalsatia.Diagnostics.Service;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.Xml.XPath;


namespace Telbeno.Zalsatia.Ribbon
{
    /// <summary>
    /// Represents word ribbon UI buttons.
    /// </summary>
    [ComVisible(true)]
    public partial class WordRibbon : AbstractRibbon, Office.IRibbonExtensibility
    {
        #region Variable Declaration
        /// <summary>
        /// Ribbon handle passed to RibbonLoad; it stays null until Word calls that method, and the
        /// control-specific Invalidate methods dereference it without a null check.
        /// </summary>
        private Office.IRibbonUI m_ribbon;
        /// <summary>
        /// Word application object, taken lazily from a window's Application property in
        /// MarkTextAsCite or SeeCitationAsDetails and read by getCiteFormatCheckmarkImage.
        /// </summary>
        private MSWord.Application m_WordApp;
        private bool _isWordCtrlClickHyperlinkToOpenChanged;
        private bool _wordCtrlClickHyperlinkToOpen;
        private bool saveAsOnSaveWithChange;
        private bool firstTimeSaveOrSaveAs;
        /// <summary>
        /// Static, so every WordRibbon instance reports the same value through IsDocToolEnabled.
        /// </summary>
        private static bool _isDocToolEnabled;
        /// <summary>
        /// Background worker used to invalidate ribbon depending on the doc tool enabled status
        /// </summary>
        private BackgroundWorker _initTabWorker;
        #endregion

        /// <summary>
        /// Static property, so its value is shared by every instance rather than held per ribbon.
        /// </summary>
        public static bool IsLastDocumentCloseEvent
        {
            get { return _isLastDocumentCloseEvent; }
            set { _isLastDocumentCloseEvent = value; }
        }
        #region Properties

        /// <summary>
        /// Inticates whether state of word ctrl click in open hyperlink has changed by user
        /// </summary>
        public bool IsWordCtrlClickHyperlinkToOpenChanged
        {
            get
            {
                return _isWordCtrlClickHyperlinkToOpenChanged;
            }
            set
            {
                _isWordCtrlClickHyperlinkToOpenChanged = value;
            }
        }

        /// <summary>
        /// Gets or sets the version of the ribbon.
        /// </summary>
        /// <value>The version.</value>
        private string Version { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether [word ctrl click hyperlink to open].
        /// </summary>
        /// <value>
        ///   <c>true</c> if [word ctrl click hyperlink to open]; otherwise, <c>false</c>.
        /// </value>
        public bool WordCtrlClickHyperlinkToOpen
        {
            get { return _wordCtrlClickHyperlinkToOpen; }
            set { _wordCtrlClickHyperlinkToOpen = value; }
        }

        /// <summary>
        /// Gets a value indicating whether document tools are enabled.
        /// </summary>
        public static bool IsDocToolEnabled
        {
            // Read-only here; the value comes from the static field, not from any per-instance
            // state.
            get { return WordRibbon._isDocToolEnabled; }
        }

        /// <summary>
        /// Determines whether [save as on save with change].
        /// </summary>
        public bool SaveAsOnSaveWithChange
        {
            get { return saveAsOnSaveWithChange; }
            set { saveAsOnSaveWithChange = value; }
        }

        /// <summary>
        /// Keeps track of first time save or save as operations 
        /// </summary>
        public bool FirstTimeSaveOrSaveAs
        {
            get { return firstTimeSaveOrSaveAs;}
            set { firstTimeSaveOrSaveAs = value; }
        }

        #endregion

        #region Constructors
        /// <summary>
        /// Default Constructor of WordRibbon.
        /// </summary>
        public WordRibbon()
        {
        }
        /// <summary>
        /// Initializes a new instance of the <see cref="WordRibbon"/> class.
        /// </summary>
        /// <param name="version">The version.</param>
        public WordRibbon(string version)
            : base(version, OfficeAppType.Word)
        {
            // GetResourceText compares this value with "12.0" and "15.0"; the parameterless
            // constructor leaves it null, and null takes the same path as any version other than
            // "12.0".
            Version = version;
        }
        #endregion

        #region Method Implementation
        /// <summary>
        /// Ribbons the load.
        /// </summary>
        /// <param name="ribbonUI"></param>
        public void RibbonLoad(Office.IRibbonUI ribbonUI)
        {
            try
            {
                // Both assignments must run before any per-control invalidation; storing the
                // handle on Manager.Ribbon as well lets code outside this class refresh the
                // ribbon.
                AddInTrace.WriteInfo("Ribbon is Loaded");
                m_ribbon = ribbonUI;                
                Manager.Ribbon = ribbonUI;
            }
            catch (Exception ex)
            {                
                AddInTrace.WriteException(ex);
            }
        }

        /// <summary>
        /// Gets the custom ui.
        /// </summary>
        /// <param name="RibbonID">The ribbon ID.</param>
        public string GetCustomUI(string RibbonID)
        {
            try
            {
                string customAdaptationName;
                // The LSUK adaptation uses the plain file name, while every other adaptation
                // appends its enum name; for example LFJou resolves to
                // LitigationTransactionalRibbonLFJou.xml.
                if (TelbenoConfiguration.TelbenoConfigurationInstance.Adaptation.Equals(TelbenoAdaptation.LSUK))
                {
                    customAdaptationName = String.Empty;
                }
                else
                {
                    customAdaptationName = TelbenoConfiguration.TelbenoConfigurationInstance.Adaptation.ToString();
                }
                // The folder path is joined with no separator in between, so TelbenoFolderPath
                // must already end with a backslash for the file to be found.
                string ribbonPath = TelbenoConfiguration.TelbenoConfigurationInstance.TelbenoFolderPath + String.Format("Ribbons\\WordRibbons\\LitigationTransactionalRibbon{0}.xml", customAdaptationName);
                return GetResourceText(ribbonPath);
            }
            catch (Exception ex)
            {
                // Any failure is shown to the user as well as logged, and null is returned in
                // place of markup.
                System.Windows.Forms.MessageBox.Show(ex.ToString(), "GetCustomUI");
                AddInTrace.WriteException(ex);
                return null;
            }
        }

        /// <summary>
        /// Gets the resource text.
        /// </summary>
        /// <param name="ribbonPath">The ribbon path.</param>
        /// <returns>Ribbon customUI</returns>
        private string GetResourceText(string ribbonPath)
        {
            try
            {
                // The whole file is parsed through the reader's underlying stream; a missing file
                // throws here and the catch below turns that into a null result.
                using (System.IO.StreamReader sr = new System.IO.StreamReader(ribbonPath))
                {
                    if (sr != null)
                    {
                        XDocument doc = XDocument.Load(sr.BaseStream);
                        // The 2006 namespace is kept only for version "12.0"; this variable is
                        // later passed to the dropdown and citation builders so their element
                        // lookups match the markup's namespace.
                        string customUIXmlNamespace = "http://schemas.microsoft.com/office/2006/01/customui";
                        string ribbonXML = doc.ToString();
                        // For every other version, including null, both the markup text and the
                        // lookup namespace switch to 2009, so the elements and the later searches
                        // stay in the same namespace.
                        if (Version != "12.0")
                        {
                            customUIXmlNamespace = "http://schemas.microsoft.com/office/2009/07/customui";
                            ribbonXML = ribbonXML.Replace("http://schemas.microsoft.com/office/2006/01/customui", "http://schemas.microsoft.com/office/2009/07/customui");
                            // Only on version "15.0" and only for the LFBen and LFMode adaptations
                            // is the Draft label rewritten in upper case; every other combination
                            // keeps the label as it is in the file.
                            if (Version == "15.0")
                            {
                                if (TelbenoConfiguration.TelbenoConfigurationInstance.Adaptation.Equals(TelbenoAdaptation.LFBen) ||
                                    TelbenoConfiguration.TelbenoConfigurationInstance.Adaptation.Equals(TelbenoAdaptation.LFMode))
                                {
                                    if (ribbonXML.Contains("label=\"Telbeno® Draft\""))
                                    {
                                        ribbonXML = ribbonXML.Replace("label=\"Telbeno® Draft\"", "label=\"TELBENO® DRAFT\"");
                                    }
                                }
                            }
                            // Returns null when ContextMenu.xml is missing or cannot be parsed,
                            // which the branches below treat as having no context menu to add.
                            XElement contextMenuXml = GetContextMenuXml();
                            string XmlWithBackstage = string.Empty;
                            // The Outlook status decides whether the pinned-items backstage group
                            // is built; the statuses None, TelbenoPresent and OutlookPresent skip
                            // it.
                            OutlookTelbenoStatus outlookTelbenoStatus = PinNotesHelper.CheckIfOutlookAndZalsatiaExist();
                            if (outlookTelbenoStatus == OutlookTelbenoStatus.None || outlookTelbenoStatus == OutlookTelbenoStatus.TelbenoPresent || outlookTelbenoStatus == OutlookTelbenoStatus.OutlookPresent)
                            {
                                // For the four listed adaptations the context menu is placed just
                                // before the closing customUI tag, which keeps it the last child
                                // of the root element.
                                if ((TelbenoConfiguration.TelbenoConfigurationInstance.Adaptation.Equals(TelbenoAdaptation.LSUK)
                                    || TelbenoConfiguration.TelbenoConfigurationInstance.Adaptation.Equals(TelbenoAdaptation.LFBen)
                                    || TelbenoConfiguration.TelbenoConfigurationInstance.Adaptation.Equals(TelbenoAdaptation.LFMode)
                                    || TelbenoConfiguration.TelbenoConfigurationInstance.Adaptation.Equals(TelbenoAdaptation.LFJou))
                                    && (contextMenuXml != null))
                                {
                                    // String.Replace changes every occurrence, which here means
                                    // the single closing root tag of a well-formed file.
                                    XmlWithBackstage = ribbonXML.Replace("</customUI>", contextMenuXml.ToString() + "</customUI>");
                                }
                                else
                                {
                                    // LINQ to XML writes an empty element as "<backstage />", so
                                    // this literal matches the placeholder exactly as
                                    // doc.ToString() produced it.
                                    XmlWithBackstage = ribbonXML.Replace("<backstage />", String.Empty);
                                }
                            }
                            else
                            {
                                // The element is built with no namespace, so its text carries no
                                // xmlns declaration and, once inserted and reparsed, it takes the
                                // document's default customUI namespace. It adds the group
                                // grpPinnedItems after GroupSendAsInternetFax under the Share
                                // category's SendUsingEmail task, with the OnShow callback on the
                                // backstage.
                                XElement backstageTab =
                                            new XElement("backstage",
                                                new XAttribute("onShow", "OnShow"),
                                                new XElement("tab",
                                                    new XAttribute("idMso", "TabShare"),
                                                    new XElement("firstColumn",
                                                        new XElement("taskFormGroup",
                                                            new XAttribute("idMso", "GroupShare"),
                                                            new XElement("category",
                                                                new XAttribute("idMso", "Share"),
                                                                new XElement("task",
                                                                    new XAttribute("idMso", "SendUsingEmail"),
                                                                    new XElement("group",
                                                                        new XAttribute("id", "grpPinnedItems"),
                                                                        new XAttribute("insertAfterMso", "GroupSendAsInternetFax"),
                                                                        new XAttribute("label", " ")
                                                                    )
                                                                )
                                                            )
                                                        )
                                                    )
                                                )
                                            );
                                // The four listed adaptations append the backstage, plus the
                                // context menu when one loaded, before the closing root tag; other
                                // adaptations only swap the placeholder, so they get the backstage
                                // only if their file contains "<backstage />".
                                if ((TelbenoConfiguration.TelbenoConfigurationInstance.Adaptation.Equals(TelbenoAdaptation.LSUK)
                                    || TelbenoConfiguration.TelbenoConfigurationInstance.Adaptation.Equals(TelbenoAdaptation.LFBen)
                                    || TelbenoConfiguration.TelbenoConfigurationInstance.Adaptation.Equals(TelbenoAdaptation.LFMode)
                                    || TelbenoConfiguration.TelbenoConfigurationInstance.Adaptation.Equals(TelbenoAdaptation.LFJou)))
                                    XmlWithBackstage = ribbonXML.Replace("</customUI>", backstageTab.ToString() + (contextMenuXml != null ? contextMenuXml.ToString() : String.Empty) + "</customUI>");
                                else
                                    XmlWithBackstage = ribbonXML.Replace("<backstage />", backstageTab.ToString());
                            }

                            // The merged text is reparsed so the later steps edit a tree that
                            // includes the inserted parts; malformed merged text throws and leads
                            // to a null result.
                            doc = XDocument.Parse(XmlWithBackstage);
                        }
                        // Both builders edit doc in place using the namespace chosen above, and
                        // the serialized tree after their changes is the returned markup.
                        ReadDropDownItemsFromConfig(doc, customUIXmlNamespace);
                        AddCitationFormats(doc, customUIXmlNamespace);
                        return doc.ToString();
                    }
                }
                return null;
            }
            catch (Exception ex)
            {
                // Any failure while reading, merging or parsing is only logged, and Word receives
                // null.
                AddInTrace.WriteException(ex);
                return null;
            }
        }

        [SuppressMessage("Microsoft.Design", "CA1024:UsePropertiesWhereAppropriate")]
        private XElement GetContextMenuXml()
        {
            try
            {
                // The file name is appended directly to the common user folder path, so that path
                // must end with a separator.
                XDocument doc = XDocument.Load(TelbenoConfiguration.TelbenoConfigurationInstance.TelbenoCommonUserFolderPath + "ContextMenu.xml");
                string contextMenuXml = doc.ToString();
                // Loading and reserializing the whole document means a missing or malformed file
                // throws before this check and is handled by the catch as null.
                if (String.IsNullOrEmpty(contextMenuXml))
                {
                    return null;
                }
                // Parsing the text again as an XElement keeps only the root element, dropping any
                // XML declaration, so it can be spliced into the ribbon markup.
                return XElement.Parse(contextMenuXml);

            }
            catch (Exception ex)
            {
                AddInTrace.WriteException(ex);
                return null;
            }
        }

        /// <summary>
        /// Adds the citation formats.
        /// </summary>
        /// <param name="ribbonDocument"></param>
        [SuppressMessage("Microsoft.Design", "CA1011:ConsiderPassingBaseTypesAsParameters")]
        private void AddCitationFormats(XDocument ribbonDocument, string ribbonNamespace)
        {
            // A null document means nothing to fill, so the method does nothing.
            if (ribbonDocument == null)
            {
                return;
            }

            try
            {
                // Names are qualified with the namespace passed in, so with version "12.0" they
                // match 2006 elements and otherwise 2009 elements.
                XName menuName = XName.Get("menu", ribbonNamespace);
                XName buttonName = XName.Get("button", ribbonNamespace);

                // Every menu element checked before the match must carry an id attribute, because
                // the lookup reads Value directly and a missing attribute throws into the catch
                // below.
                XElement citationFormatElement = ribbonDocument.Descendants(menuName).FirstOrDefault(id => id.Attribute("id").Value == "menuSetCiteFormat");
                if (citationFormatElement != null)
                {
                    // The menu's children from the file are cleared first so the menu is rebuilt
                    // from configuration each time the markup is produced.
                    citationFormatElement.RemoveNodes();
                    if (Preferences.Current.ConfigDocument != null)
                    {
                        // Each defaultformat entry becomes one button: its value feeds both the
                        // tag and the generated id, and its title becomes the label; an entry
                        // without value or title throws.
                        foreach (XElement item in Preferences.Current.ConfigDocument.XPathSelectElements("configuration/citationformat/defaultformats/defaultformat"))
                        {
                            // The getImage callback points at getCiteFormatCheckmarkImage, which
                            // relies on this tag being non-empty and on this id to decide which
                            // entry gets the checkmark.
                            citationFormatElement.Add(new XElement(buttonName,
                                new XAttribute("id", CitationFormat.GenerateId(item.Attribute("value").Value)),
                                new XAttribute("tag", item.Attribute("value").Value),
                                new XAttribute("label", item.Attribute("title").Value),
                                new XAttribute("onAction", "OnSetCiteFormatClick"),
                                new XAttribute("getImage", "getCiteFormatCheckmarkImage")
                                ));
                        }
                    }

                    // The fixed items follow the configured formats; the three separators get
                    // distinct ids because each control id in ribbon markup has to be unique.
                    XName menuSeparatorName = XName.Get("menuSeparator", ribbonNamespace);
                    citationFormatElement.Add(new XElement(menuSeparatorName, new XAttribute("id", "separator")));
                    citationFormatElement.Add(new XElement(buttonName,
                        new XAttribute("id", "btnRemoveCitationMetadata"),
                        new XAttribute("label", "Remove Citation Metadata"),
                        new XAttribute("onAction", "OnRemoveCitationMetadataClick"),
                        new XAttribute("getEnabled", "GetRemoveCitationMetadataEnabled")
                        ));

                    citationFormatElement.Add(new XElement(menuSeparatorName, new XAttribute("id", "separator1")));
                    citationFormatElement.Add(new XElement(buttonName,
                        new XAttribute("id", "btnRemoveHyperlink"),
                        new XAttribute("label", "Remove Hyperlinks"),
                        new XAttribute("onAction", "OnRemoveHyperlinkClick"),
                        new XAttribute("getEnabled", "GetRemoveHyperlinkEnabled")
                        ));

                    //Feature: Cite Preferences menu
                    citationFormatElement.Add(new XElement(menuSeparatorName, new XAttribute("id", "separator2")));
                    citationFormatElement.Add(new XElement(buttonName,
                        new XAttribute("id", "btnFormatOptions"),
                        new XAttribute("label", "Format Options..."),
                        new XAttribute("onAction", "OnCitePreferencesClick")
                        ));
                }
            }
            catch (Exception ex)
            {
                // Errors here are logged and also shown as a warning box with the resource
                // caption; the document keeps whatever changes were made before the failure.
                AddInTrace.WriteException(ex);
                MessageBox.Show(ex.Message,
                    CommonFunctions.GetFromResource("ZalsaRenCaption"),
                    MessageBoxButtons.OK,
                     MessageBoxIcon.Warning,
                    MessageBoxDefaultButton.Button1,
                    0);
            }
         }
        #endregion

        #region Callback of Ribbon UI

        /// <summary>
        /// Occurs when [on ribbon selection change].
        /// </summary>
        /// <param name="ctrl"></param>
        /// <param name="selectedId">The selected id.</param>
        /// <param name="index">The index.</param>
        public void OnRibbonSelectionChange(Office.IRibbonControl ctrl, string selectedId, int index)
        {
            try
            {
                // A null control or an index of -1 is treated as no selection and ignored.
                if (ctrl == null || index == -1)
                {
                    return;
                }
                if (selectedId == null)
                {
                    // The exception is caught straight away by the handler below, so a null id is
                    // only written to the trace and nothing reaches Word.
                    throw new ArgumentNullException("selectedId");
                }
            }
            catch (Exception ex)
            {
                AddInTrace.WriteException(ex);
            }
        }

        /// <summary>
        /// Gets the cite format checkmark image.
        /// </summary>
        /// <param name="ctrl"></param>
        /// <returns>Returns the checkmark image for current cite format.</returns>
        public Image getCiteFormatCheckmarkImage(Office.IRibbonControl ctrl)
        {
            try
            {
                // Buttons built by AddCitationFormats carry the format value as tag, so a missing
                // tag means the control is not one of those entries.
                if (ctrl == null || String.IsNullOrEmpty(ctrl.Tag))
                {
                    AddInTrace.WriteError("WordRibbon::getCiteFormatCheckmarkImage - Ribbon control is null.");
                    return null;
                }

                // Uses the Word application captured earlier; the window wrapper it returns
                // supplies the current citation format.
                IOfficeWindow window = Manager.GetOfficeWindow(m_WordApp.ActiveWindow, true);
                if (window == null)
                {
                    AddInTrace.WriteError("WordRibbon::getCiteFormatCheckmarkImage - Office window is null.");
                    return null;
                }

                CitationFormat format = CitationFormat.GetCitationFormat(window.CurrentCitationFormat);

                if (format == null || !format.HasValue)
                {
                    AddInTrace.WriteInfo("WordRibbon::getCiteFormatCheckmarkImage - Current citation format is null or has no value.");
                    AddInTrace.WriteInfo("WordRibbon::getCiteFormatCheckmarkImage - Retrieving current citation format again");
                    // A second attempt is made only when the window's document tools are not yet
                    // initialized; if they are, an empty format falls through and leads to null
                    // below.
                    if (!window.IsDocumentToolsInitialized)
                    {
                        // Initializing the document tools first lets the repeated lookup return a
                        // format; if it still has none, no image is returned.
                        DTHelpers.ValidateAndInitializeDocumentTools(window);
                        format = CitationFormat.GetCitationFormat(window.CurrentCitationFormat);
                        if (format == null || !format.HasValue)
                        {
                            return null;
                        }
                    }
                }

                System.Drawing.Image image = null;
                if (format != null)
                {
                    // The control id and the format id are compared in upper case, so they match
                    // regardless of casing; only the matching button gets the checkmark and every
                    // other button gets null.
                    if (ctrl.Id.ToUpper(CultureInfo.CurrentCulture) == format.Id.ToUpper(CultureInfo.CurrentCulture))
                    {
                        image = Resources.ResourceManager.GetObject("CheckMark") as System.Drawing.Image;
                        AddInTrace.WriteInfo("WordRibbon::getCiteFormatCheckmarkImage - Checkmark added against " + format.Value);
                    }
                    else
                    {
                        AddInTrace.WriteInfo("WordRibbon::getCiteFormatCheckmarkImage - Checkmark not added against " + format.Value);
                    }
                    return image;
                }
                return null;
            }
            catch (Exception ex)
            {
                AddInTrace.WriteException(ex);
                return null;
            }
        }

        /// <summary>
        /// Method to invalidate the specified control.
        /// </summary>
        /// <param name="controlId">The control id.</param>
        public override void Invalidate(string controlId)
        {
            try
            {
                // Calling this before RibbonLoad hits a null m_ribbon; the resulting exception is
                // only logged.
                m_ribbon.InvalidateControl(controlId);
            }
            catch (Exception ex)
            {
                AddInTrace.WriteException(ex);
            }
        }


        /// <summary>
        /// Invalidates this instance.
        /// </summary>
        public override void Invalidate()
        {
            try
            {
                // Unlike the single-control overload, a call made before RibbonLoad is quietly
                // skipped.
                if (m_ribbon != null)
                {
                    m_ribbon.Invalidate();
                }
            }
            catch (Exception ex)
            {
                AddInTrace.WriteException(ex);
            }
        }

        /// <summary>
        /// Used for invalidation of Shepardize UI element if it is disabled in preferences
        /// eg. lawyer profile
        /// </summary>
        public void InvalidateShepardUI()
        {
            try
            {
                // Both the document-tools and the non-document-tools variants are refreshed so
                // whichever one is present in the loaded markup re-queries its callbacks.
                m_ribbon.InvalidateControl("btnShowCitedCases");
                m_ribbon.InvalidateControl("btnShowCitedCasesForNonDT");
            }
            catch (Exception ex)
            {
                AddInTrace.WriteException(ex);
            }
        }

        /// <summary>
        /// Method for invalidation of Analyze &amp;; Search tools group ribbon elements.
        /// When DT is first enabled/disabled
        /// </summary>
        public void InvalidateAnalyzeSearchToolsGroup()
        {
            try
            {
                // Invalidating each id makes Word call that control's getter callbacks again, so
                // the buttons pick up the new document tools state.
                m_ribbon.InvalidateControl("btnFindAll");
                m_ribbon.InvalidateControl("btnForms");
                m_ribbon.InvalidateControl("btnAnalyze");
                m_ribbon.InvalidateControl("btnLegislationtitles");
                m_ribbon.InvalidateControl("btnOrganizations");
                m_ribbon.InvalidateControl("btnCompanies");
                m_ribbon.InvalidateControl("btnAttorneys");
                m_ribbon.InvalidateControl("btnJudges");
                m_ribbon.InvalidateControl("btnLawfirms");
                m_ribbon.InvalidateControl("btnLegalTerms");
                m_ribbon.InvalidateControl("btnLinkShepSignals");
                m_ribbon.InvalidateControl("btnEditthislist");
                m_ribbon.InvalidateControl("btnForms");
            }
            catch (Exception ex)
            {
                AddInTrace.WriteException(ex);
            }
        }

        /// <summary>
        /// Method for invalidation of Shepardizier tools group ribbon elements.
        /// When DT is first enabled/disabled.
        /// </summary>
        public void InvalidateShepardsToolsGroup()
        {
            try
            {
                // Covers the DT and non-DT variants together so the group refreshes whichever set
                // of controls is shown.
                m_ribbon.InvalidateControl("btnShowCitedCasesForNonDT");
                m_ribbon.InvalidateControl("btnRemoveCitationMetadataForNonDT");
                m_ribbon.InvalidateControl("btnShowCitedCases");
                m_ribbon.InvalidateControl("GetLinktoCiteLabel");
                m_ribbon.InvalidateControl("btnPermanentHyperlink");
                m_ribbon.InvalidateControl("btnShepPermanentHyperlink");
                m_ribbon.InvalidateControl("btnDTPaneCCF");
                m_ribbon.InvalidateControl("btnDTPaneCQ");
            }
            catch (Exception ex)
            {
                AddInTrace.WriteException(ex);
            }
        }

        /// <summary>
        /// Method to invalidate WordRake buttons
        /// </summary>
        private void InvalidateWordRakeButtons()
        {
            // Each call goes through Invalidate(string), which has its own catch, so one failed
            // control is logged and the next ones still run.
            Invalidate("btnWordRake");
            Invalidate("btnWordRakeAccept");
            Invalidate("btnWordRakeReject");
        }

        /// <summary>
        /// Mark text as cite
        /// </summary>
        /// <param name="window"></param>
        public void MarkTextAsCite(object window)
        {
            try
            {
                // The window is read with dynamic binding, so any object exposing an Application
                // property works here; one without it throws at run time and is only logged.
                if (m_WordApp == null)
                {
                    m_WordApp = ((dynamic)window).Application;
                }

                // Records a mark-text-as-cite click in the DocTools category for Word; the
                // remaining fields are left null.
                Instrumentation.Current.InstrumentLog(InstrumentationHelper.PrepareInstrumentationData(InstrumentationFunctionality.MarkTextAsCiteClick.ToString(), InstrumentationCategory.DocTools.ToString(),
                        OfficeAppType.Word.ToString(), null, null, null, null, null));
            }
            catch (Exception ex)
            {
                AddInTrace.WriteException(ex);
            }

        }

        /// <summary>
        /// Shows the selected citation as details in Citation Analyzer Pane.
        /// </summary>
        /// <param name="window">The window.</param>
        public void SeeCitationAsDetails(object window)
        {
            try
            {
                if (m_WordApp == null)
                {
                    // Same lazy capture as MarkTextAsCite; the first call that finds the field
                    // null decides which application object is kept.
                    m_WordApp = ((dynamic)window).Application;
                }
                // Records the click under the DocTools category for Word, with the remaining
                // fields left null.
                Instrumentation.Current.InstrumentLog(InstrumentationHelper.PrepareInstrumentationData(InstrumentationFunctionality.SeeCitationAsDetailsClick.ToString(), InstrumentationCategory.DocTools.ToString(),
                        OfficeAppType.Word.ToString(), null, null, null, null, null));
            }
            catch (Exception ex)
            {
                AddInTrace.WriteException(ex);
            }
        }

       #region Methods For Updating Document Tools Group                    
        /// <summary>
        /// Gets the doc tools  group visibility.
        /// </summary>
        /// <param name="ctrl">The control.</param>
        public bool GetDocToolsGroupVisibility(Office.IRibbonControl ctrl)
        {
            try
            {
                // A null control hides the group; an exception while reading the entitlement also
                // ends in false through the return after the catch.
                if (ctrl == null)
                {
                    return false;
                }
                // Visibility follows the user's DocTools entitlement directly.
                return Preferences.Current.TelbenoUserEntitlement.DocTools;
            }
            catch (Exception ex)
            {
                AddInTrace.WriteException(ex);
            }
            return false;
        }

        /// <summary>
        /// Gets the doc tools group visibility CCF.
        /// </summary>
        /// <param name="ctrl">The control.</param>
        public bool GetDocToolsGroupVisibilityCCF(Office.IRibbonControl ctrl)
        {
            try
            {
                if (ctrl == null)
                {
                    return false;
                }
                // Follows the CheckCiteFormat entitlement; null controls and errors give false.
                return Preferences.Current.TelbenoUserEntitlement.CheckCiteFormat;
            }
            catch (Exception ex)
            {
                AddInTrace.WriteException(ex);
            }
            return false;
        }

        /// <summary>
        /// Gets the doc tools group visibility CQ.
        /// </summary>
        /// <param name="ctrl">The control.</param>
        public bool GetDocToolsGroupVisibilityCQ(Office.IRibbonControl ctrl)
        {
            try
            {
                if (ctrl == null)
                {
                    return false;
                }
                // Follows the CheckQuotes entitlement; null controls and errors give false.
                return Preferences.Current.TelbenoUserEntitlement.CheckQuotes;
            }
            catch (Exception ex)
            {
                AddInTrace.WriteException(ex);
            }
            return false;
        }

        /// <summary>
        /// Gets the doc tools group visibility TOA.
        /// </summary>
        /// <param name="ctrl">The control.</param>
        public bool GetDocToolsGroupVisibilityTOA(Office.IRibbonControl ctrl)
        {
            try
            {
                if (ctrl == null)
                {
                    return false;
                }
                // Follows the TableOfAuthorities entitlement; null controls and errors give false.
                return Preferences.Current.TelbenoUserEntitlement.TableOfAuthorities;
            }
            catch (Exception ex)
            {
                AddInTrace.WriteException(ex);
            }
            return false;
        }

       #endregion

       #region Methods For Updating Contract Companion Group
       /// <summary>
       /// Gets the contract companion visibility.
       /// </summary>
       /// <param name="ctrl">The control.</param>
        public bool GetContractCompanionVisibility(Office.IRibbonControl ctrl)
        {
            try
            {
                // The installation check runs first, so the EagleEye entitlement is ignored when
                // the companion is not installed.
                if (!TelbenoConfiguration.TelbenoConfigurationInstance.IsContractCompanionInstalled)
                {
                    return false;
                }
                if (ctrl == null)
                {
                    return false;
                }
                return Preferences.Current.TelbenoUserEntitlement.EagleEye;
            }
            catch (Exception ex)
            {
                AddInTrace.WriteException(ex);
                return false;
            }
        }
       #endregion

       #region Methods For GCD
       /// <summary>
       /// Gets the non doc tools group visibility.
       /// </summary>
       /// <param name="ctrl">The control.</param>
        public bool GetNonDocToolsGroupVisibility(Office.IRibbonControl ctrl)
        {
            // Unlike the other getters, a null control yields true here, and nothing in this
            // method is guarded by a try block.
            if (ctrl == null)
            {
                return true;
            }
            // Shown only for users with GCD and without DocTools, so for a real control this group
            // and the doc tools group are never visible together.
            return (!Preferences.Current.TelbenoUserEntitlement.DocTools && Preferences.Current.TelbenoUserEntitlement.GCD);
        }
       #endregion        

       #region Methods For Context Menu
       /// <summary>
       /// Makes context menu visible in case of cases.
       /// </summary>
       /// <param name="ctrl">The control.</param>
       /// <returns>
       ///   <c>true</c> if [is context menu case visible] [the specified ctrl]; otherwise, <c>false</c>.
       /// </returns>
        public bool ContextMenuCaseGetVisible(Office.IRibbonControl ctrl)
        {
            try
            {
                if (ctrl == null)
                {
                    return false;
                }
                // Follows the Cases entitlement; null controls and errors give false.
                return Preferences.Current.TelbenoUserEntitlement.Cases;
            }
            catch (Exception ex)
            {
                AddInTrace.WriteException(ex);
                return false;
            }
        }

       /// <summary>
       /// Makes context visible in case of BPM.
       /// </summary>
       /// <param name="ctrl">The control.</param>
       /// <returns>
       ///   <c>true</c> if [is context menu BMP visible] [the specified ctrl]; otherwise, <c>false</c>.
       /// </returns>
        public bool ContextMenuBmpGetVisible(Office.IRibbonControl ctrl)
        {
            try
            {
                if (ctrl == null)
                {
                    return false;
                }
                // Follows the Bpm entitlement; null controls and errors give false.
                return Preferences.Current.TelbenoUserEntitlement.Bpm;
            }
            catch (Exception ex)
            {
                AddInTrace.WriteException(ex);
                return false;
            }
        }

        /// <summary>
        /// Makes context menu visible in case of clauses samples module.
        /// 'Insert navigable drafting clauses and samples'.
        /// </summary>
        /// <param name="ctrl">The control.</param>
        /// <returns>
        ///   <c>true</c> if [is context menu clauses samples visible] [the specified ctrl]; otherwise, <c>false</c>.
        /// </returns>
        public bool ContextMenuClausesSamplesGetVisible(Office.IRibbonControl ctrl)
        {
            try
            {
                if (ctrl == null)
                {
                    return false;
                }
                // The clauses and samples entry is hidden when the ribbon entitlement is either
                // LitigationOnly or LitigationAndDocTools.
                return (!Preferences.Current.TelbenoRibbonEntitlement.LitigationOnly &&
                    !Preferences.Current.TelbenoRibbonEntitlement.LitigationAndDocTools);
            }
            catch (Exception ex)
            {
                AddInTrace.WriteException(ex);
                return false;
            }
        }

        /// <summary>
        /// Shows Doc tools section of the context menu only when the user is entitled for document tools.
        /// </summary>
        /// <param name="ctrl">The control.</param>
        /// <returns>
        ///   <c>true</c> if [Doc tools section of the context menu is visible] [the specified ctrl]; otherwise, <c>false</c>.
        /// </returns>
        public bool ContextDTToolsGetVisible(Office.IRibbonControl ctrl)
        {
            try
            {
                if (ctrl == null)
                {
                    return false;
                }
                // Uses the same DocTools entitlement as the doc tools ribbon group, so the context
                // menu section and that group appear together.
                return Preferences.Current.TelbenoUserEntitlement.DocTools;
            }
            catch (Exception ex)
            {
                AddInTrace.WriteException(ex);
            }
            return false;
        }
       #endregion

        #region Methods For LPA
        /// <summary>
        /// Handles LPA Search context menu visibility.
        /// </summary>
        /// <param name="ctrl">The control.</param>
        /// <returns>
        ///   <c>true</c> if [is LPA Search Menu visible] [the specified ctrl]; otherwise, <c>false</c>.
        /// </returns>
        public bool LPASearchMenuGetVisible(Office.IRibbonControl ctrl)
        {
            try
            {
                // The control is not inspected; visibility needs the LPA entitlement and the LSUK
                // adaptation, and then follows LPASearch.
                if (Preferences.Current.TelbenoUserEntitlement.LPA)
                {
                    if (TelbenoConfiguration.TelbenoConfigurationInstance.Adaptation.Equals(TelbenoAdaptation.LSUK))
                    {
                        return Preferences.Current.TelbenoUserEntitlement.LPASearch;
                    }
                }                
                return false;
            }
            catch (Exception ex)
            {
                AddInTrace.WriteException(ex);
                return false;
            }
        }

        /// <summary>
        /// Handles Search In Practice Advice context menu visibility.
        /// </summary>
        /// <param name="ctrl">The control.</param>
        /// <returns>
        ///   <c>true</c> if [is Context Menu Search In Practice Advice Visible] [the specified ctrl]; otherwise, <c>false</c>.
        /// </returns>
        public bool ContextMenuSearchInPracticeAdviceGetVisible(Office.IRibbonControl ctrl)
        {
            try
            {
                // Uses the same rule as LPASearchMenuGetVisible: LPA entitlement, LSUK adaptation,
                // then the LPASearch entitlement.
                if (Preferences.Current.TelbenoUserEntitlement.LPA)
                {
                    if (TelbenoConfiguration.TelbenoConfigurationInstance.Adaptation.Equals(TelbenoAdaptation.LSUK))
                    {
                        return Preferences.Current.TelbenoUserEntitlement.LPASearch;
                    }
                }
                return false;
            }
            catch (Exception ex)
            {
                AddInTrace.WriteException(ex);
                return false;
            }
        }

        /// <summary>
        /// Handles Search In Forms context menu visibility
        /// </summary>
        /// <param name="ctrl">The control.</param>
        /// <returns>
        ///   <c>true</c> if [is Context Menu Search In Forms Visible] [the specified ctrl]; otherwise, <c>false</c>.
        /// </returns>
        public bool ContextMenuSearchInFormsGetVisible(Office.IRibbonControl ctrl)
        {
            try
            {
                // Same LPA and LSUK checks as the other LPA getters, but the final answer comes
                // from the LPAForms entitlement.
                if (Preferences.Current.TelbenoUserEntitlement.LPA)
                {
                    if (TelbenoConfiguration.TelbenoConfigurationInstance.Adaptation.Equals(TelbenoAdaptation.LSUK))
                    {
                        return Preferences.Current.TelbenoUserEntitlement.LPAForms;
                    }
                }
                return false;
            }
            catch (Exception ex)
            {
                AddInTrace.WriteException(ex);
                return false;
            }
        }
        #endregion
        #endregion      
    }
}
