/*
 * Holds the Analyze Document preference page state. The constructor picks the offered checkboxes
 * from the config element by entitlement and adaptation, then preselects those whose "value"
 * attribute matches a checkbox saved under preferences/backgroundfeatures. SaveSettings swaps the
 * backgroundfeatures node in the user preferences for the XML built by SaveAnalyzeDocument and
 * ToXml, then appends the parenthetical flag. Defining CODE_ANALYSIS keeps the conditional
 * SuppressMessage attribute in the build.
 */
#define CODE_ANALYSIS

using Telbeno.Zalsatia.Helper;
using Telbeno.Zalsatia.Common;
using Telbeno.Zalsatia.Logger;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Linq;
using System.Xml.Linq;
using System.Diagnostics.CodeAnalysis;
using Telbeno.Zalsatia.Services;
using Telbeno.Zalsatia.Diagnostics.Service;

namespace Telbeno.Zalsatia.Preferences.ViewModel
{
    using Preferences = Telbeno.Zalsatia.Helper.Preferences;

    /// <summary>
    /// ViewModel class for AnalyzeDocument
    /// </summary>
    public class AnalyzeDocumentViewModel : WorkSpaceViewModel
    {
        #region Private Variables
        /// <summary>
        /// Items are the same XElement instances found in AnalyzeDocumentFeatures, matched by their
        /// "value" attribute, not saved copies.
        /// </summary>
        private ObservableCollection<XElement> m_selectedAnalyzeDocumentFeatures;
        private bool _SeparateParentheticalCiteinAnalysis;
        /// <summary>
        /// Only a cache for the getter, which overwrites it on every read.
        /// </summary>
        private bool _isParentheticalVisible;
        #endregion

        #region Public Properties

        /// <summary>
        /// Gets the analyze document features.
        /// </summary>
        /// <value>
        /// The analyze document features.
        /// </value>
        public IEnumerable<XElement> AnalyzeDocumentFeatures { get; set; }

        /// <summary>
        /// Gets the selected analyze document features.
        /// </summary>
        [SuppressMessage("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        public ObservableCollection<XElement> SelectedAnalyzeDocumentFeatures
        {
            get { return m_selectedAnalyzeDocumentFeatures; }
            private set { m_selectedAnalyzeDocumentFeatures = value; }
        }

        /// <summary>
        /// Boolean flag which indicates the ability to select/deselect the list of the background features.
        /// </summary>
        public bool IsLoading { get; set; }

        /// <summary>
        /// Seperate Parenthetical Cite in Analysis property added for LPA.
        /// </summary>
        public bool SeparateParentheticalCiteinAnalysis
        {
            // Defaults to false in the constructor and is later loaded from the saved
            // backgroundfeatures node, if one exists.
            get { return _SeparateParentheticalCiteinAnalysis; }
            set
            {
                _SeparateParentheticalCiteinAnalysis = value;
                // Raised on every set, even when the value does not change.
                OnPropertyChanged("SeparateParentheticalCiteinAnalysis");
            }
        }
        public bool IsParentheticalVisible
        {
            get
            {
                // Re-evaluated on each read and true only for the USLAWLPA2018 adaptation; no
                // change notification is raised for it.
                _isParentheticalVisible = TelbenoConfiguration.TelbenoConfigurationInstance.Adaptation.Equals(TelbenoAdaptation.USLAWLPA2018) ? true : false;
                return _isParentheticalVisible;
            }
        }
        /// <summary>
        /// Holds 1 until the first selection change has been logged, then 2, so instrumentation is
        /// written at most once per instance.
        /// </summary>
        private int cutRedundantLogs = 1;

        #endregion

        /// <summary>
        /// Constructor
        /// </summary>
        public AnalyzeDocumentViewModel(XElement mainConfigElement)
        {
            try
            {
                OfficeConfigElement = mainConfigElement;
                // Left true here; nothing in this class resets it.
                IsLoading = true;
                m_selectedAnalyzeDocumentFeatures = new ObservableCollection<XElement>();
                // Subscribed before preselection, so the Add calls below already fire the handler
                // and can write the instrumentation log during construction.
                SelectedAnalyzeDocumentFeatures.CollectionChanged += SelectedAnalyzeDocumentFeatures_CollectionChanged;

                IEnumerable<XElement> lpaAnalyzeFeatures = null;
                IEnumerable<XElement> parsedAnalyzeFeatures = null;
                // The LPA checkboxes are read only with the LPAForms entitlement, so without it
                // lpaAnalyzeFeatures stays null.
                if(OfficeConfigElement != null)
                {
                    var backAnalyze = OfficeConfigElement.Element("backgroundfeatures");
                    if (backAnalyze != null)
                        parsedAnalyzeFeatures = backAnalyze.Elements("checkbox");
                    if (Preferences.Current.TelbenoUserEntitlement.LPAForms)
                    {
                        var branlyze = OfficeConfigElement.Element("analyzedocumentfeatures");
                        if (branlyze != null)
                            lpaAnalyzeFeatures = branlyze.Elements("checkbox");
                    }
                }

                //AD entitlement condition for LPA Only entitlement.
                if (Preferences.Current.TelbenoUserEntitlement.LPAOnly
                    && TelbenoConfiguration.TelbenoConfigurationInstance.Adaptation.Equals(TelbenoAdaptation.USLAWLPA2018))
                {
                    // Relabels the "citation" checkbox in place, so the change stays on the shared
                    // config element. If that checkbox is absent, the exception goes to the catch
                    // below and the rest of the setup is skipped.
                    parsedAnalyzeFeatures.Where(x => x.Attribute("value").Value == "citation").FirstOrDefault().Value = "Cases, Statutes, and Regulations";
                    if(lpaAnalyzeFeatures != null)
                    {
                        // The LPA checkboxes come first, then the background ones. Concat is lazy
                        // and reflects the config nodes' children each time it is enumerated.
                        AnalyzeDocumentFeatures = lpaAnalyzeFeatures.Concat(parsedAnalyzeFeatures);
                    }
                    else
                    {
                        AnalyzeDocumentFeatures = parsedAnalyzeFeatures;
                    }
                }
                else if (Preferences.Current.TelbenoUserEntitlement.LPA
                    && TelbenoConfiguration.TelbenoConfigurationInstance.Adaptation.Equals(TelbenoAdaptation.USLAWLPA2018))
                {
                    if(lpaAnalyzeFeatures != null)
                    {
                        AnalyzeDocumentFeatures = lpaAnalyzeFeatures.Concat(parsedAnalyzeFeatures);
                    }
                    else
                    {
                        AnalyzeDocumentFeatures = parsedAnalyzeFeatures;
                    }
                }
                else
                {
                    // Outside LPA adaptation or entitlement, only the background checkboxes are
                    // offered.
                    AnalyzeDocumentFeatures = parsedAnalyzeFeatures;
                }

                SeparateParentheticalCiteinAnalysis = false;
                // Saved choices live under preferences/backgroundfeatures; with none saved, the
                // selection stays empty and the flag stays false.
                if (OfficeConfigElement.Element("preferences").Elements("backgroundfeatures").Any())
                {
                    var BackgroundElements = OfficeConfigElement.Element("preferences").Element("backgroundfeatures");

                    if (BackgroundElements != null)
                    {
                        var listElements = new ObservableCollection<XElement>(BackgroundElements.Elements("checkbox"));
                        XElement foundItem = null;

                        foreach (XElement item in listElements)
                        {
                            // Example: a saved checkbox with value="citation" selects the offered
                            // checkbox with value="citation". Saved entries with no offered match
                            // are dropped, and a saved duplicate adds the same element twice.
                            foundItem = AnalyzeDocumentFeatures.FirstOrDefault((XElement elem) => elem.Attribute("value").Value.Equals(item.Attribute("value").Value));
                            if (foundItem != null)
                            {
                                m_selectedAnalyzeDocumentFeatures.Add(foundItem);
                            }
                        }
                        // Read from the same saved backgroundfeatures node that supplied the
                        // checkboxes.
                        SeparateParentheticalCiteinAnalysis = Preferences.Current.GetPreferencePropertyFlg("separateparentheticalciteinAnalysis", BackgroundElements, "backgroundfeatures");
                    }
                }
            }
            catch (Exception ex)
            {
                // Failures are only logged, so the instance can be left with the selection and
                // flag only partly loaded.
                AddInTrace.WriteException(ex);
            }
        }

        /// <summary>
        /// Selecteds the analyze document features_ collection changed.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="NotifyCollectionChangedEventArgs"/> instance containing the event data.</param>
        private void SelectedAnalyzeDocumentFeatures_CollectionChanged(Object sender, NotifyCollectionChangedEventArgs e)
        {
            try
            {
                // Example: the first change logs and moves the counter to 2; every later change
                // finds 2 and skips logging.
                if (cutRedundantLogs == 1)
                {
                    Instrumentation.Current.InstrumentLog(InstrumentationHelper.PrepareInstrumentationData(InstrumentationFunctionality.LPAAnanlyzeDocument.ToString(),
                                                                                                  InstrumentationCategory.Productivity.ToString(),
                                                                                                  OfficeAppType.Word.ToString()));
                    cutRedundantLogs++;
                }
            }
            catch (Exception ex)
            {
                AddInTrace.WriteException(ex);
            }
        }

        /// <summary>
        /// Saves the settings.
        /// </summary>
        /// <param name="userPreferences">The user preferences.</param>
        /// <returns>True if the Analyze document preference settings were saved; otherwise, false.</returns>
        internal override bool SaveSettings(XElement userPreferences)
        {
            try
            {
                // Returns false without touching anything when there is no preferences element.
                if (userPreferences == null)
                    return false;

                // Remove Background features node if it is already there before add
                if (userPreferences.Elements("backgroundfeatures").Any())
                    userPreferences.Element("backgroundfeatures").Remove();

                // SaveAnalyzeDocument returns a string that is parsed again here. A null result
                // makes Parse throw, which the catch turns into false.
                userPreferences.Add(XElement.Parse(SaveAnalyzeDocument()));
                XElement backfeaures = userPreferences.Element("backgroundfeatures");
                if (backfeaures != null)
                {
                    // The flag is stored as a child element, and the bool attribute is written as
                    // "true" or "false".
                    backfeaures.Add(new XElement("separateparentheticalciteinAnalysis",
                        new XAttribute("value", SeparateParentheticalCiteinAnalysis)));
                }
                return true;
            }
            catch (Exception ex)
            {
                AddInTrace.WriteException(ex);
                return false;
            }
        }

        /// <summary>
        /// Analyze Document Preferences
        /// </summary>
        public XElement AnalyzeDocumentPreferences { get; set; }

        /// <summary>
        /// Save AnalyzeDocument preferences.
        /// </summary>
        /// <returns>The Backgroud preferences string.</returns>
        public string SaveAnalyzeDocument()
        {
            try
            {
                // ToXml can add to the selection before serializing, so saving may change
                // SelectedAnalyzeDocumentFeatures.
                string bgfeatures = ToXml();
                if (!string.IsNullOrEmpty(bgfeatures))
                {
                    // Keeps a parsed copy of the saved XML for callers that read
                    // AnalyzeDocumentPreferences.
                    AnalyzeDocumentPreferences = XElement.Parse(bgfeatures);
                }
                return bgfeatures;
            }
            catch (Exception ex)
            {
                AddInTrace.WriteException(ex);
                // Returns null instead of throwing, and AnalyzeDocumentPreferences keeps its
                // earlier value.
                return null;
            }
        }

        /// <summary>
        /// Converts to Xml.
        /// </summary>
        /// <returns>The Background features in xml format</returns>
        public string ToXml()
        {
            // Applies only to users with LPA but without LPAForms, for whom the constructor
            // offered no analyzedocumentfeatures checkboxes.
            if (Preferences.Current.TelbenoUserEntitlement.LPA && !Preferences.Current.TelbenoUserEntitlement.LPAForms)
            {
                var analyzeDocumentFeatures = OfficeConfigElement.Element("analyzedocumentfeatures");
                if (analyzeDocumentFeatures != null)
                {
                    var childrens = analyzeDocumentFeatures.Elements("checkbox");
                    if (childrens != null && childrens.FirstOrDefault() != null)
                    {
                        // Forces the first analyzedocumentfeatures checkbox into the selection
                        // once. The Contains check stops repeated saves from adding it again, and
                        // the Add fires the CollectionChanged handler.
                        if(!SelectedAnalyzeDocumentFeatures.Contains(childrens.FirstOrDefault()))
                            SelectedAnalyzeDocumentFeatures.Add(childrens.FirstOrDefault());
                    }
                }
            }
            // Wraps the selected checkboxes in a backgroundfeatures element, in selection order;
            // an empty selection gives an empty element.
            return new XElement("backgroundfeatures", SelectedAnalyzeDocumentFeatures).ToString();
        }
    }
}
