namespace Telbeno.Zalsatia.Preferences.ViewModel
{
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.Collections.Specialized;
    using System.Diagnostics.CodeAnalysis;
    using System.Linq;
    using System.Xml.Linq;
    using Telbeno.Zalsatia.Common;
    using Telbeno.Zalsatia.Diagnostics.Service;
    using Telbeno.Zalsatia.Helper;
    using Telbeno.Zalsatia.Logger;

    /// <summary>
    /// Loads the saved drafting background features by matching them against the config's available
    /// checkboxes, saves them back, and logs usage when selections change.
    /// </summary>
    public class AdvancedSettingsViewModel : WorkSpaceViewModel
    {
        /// <summary>
        /// Defining private variable
        /// </summary>
        private ObservableCollection<XElement> m_selectedGoverningLaws;
        private ObservableCollection<XElement> m_selectedAgreements;
        private ObservableCollection<XElement> m_selectedAreaOfLaws;
        private ObservableCollection<XElement> m_selectedBackgroundFeatures;
        private XElement m_selectedSampleAreaOfLaws;
        private XElement m_selectedTypeOfSample;
        private XElement m_selectedSampleGoverningLaws;
        private bool m_showSamplesForm;
        private bool m_showClausesForm;
        private bool _SeparateParentheticalCiteinAnalysis;
        private bool _isParentheticalVisible;

        /// <summary>
        /// Gets or sets the IsTransactionMode
        /// </summary>
        public bool IsTranactionMode { get; set; }

        /// <summary>
        /// Gets or sets the GoverningLaws
        /// </summary>
        public IEnumerable<XElement> GoverningLaws { get; set; }

        /// <summary>
        /// Gets the list of selected governing laws
        /// </summary>
        public ObservableCollection<XElement> SelectedGoverningLaws
        {
            get { return m_selectedGoverningLaws; }
            private set { m_selectedGoverningLaws = value; }
        }

        /// <summary>
        /// Gets the list of selected agreements
        /// </summary>
        public ObservableCollection<XElement> SelectedAgreements
        {
            get { return m_selectedAgreements; }

            private set
            {
                m_selectedAgreements = value;
                OnPropertyChanged("SelectedAgreements");
            }
        }

        /// <summary>
        /// Gets or sets the areas of law
        /// </summary>
        public IEnumerable<XElement> AreaOfLaws { get; set; }

        /// <summary>
        /// Gets the list of selected areaOfLaws
        /// </summary>
        public ObservableCollection<XElement> SelectedAreaOfLaws
        {
            get { return m_selectedAreaOfLaws; }

            private set { m_selectedAreaOfLaws = value; }
        }

        /// <summary>
        /// Background features list for Drafting
        /// </summary>
        public IEnumerable<XElement> BackgroundFeatures { get; set; }

        /// <summary>
        /// Selected background features for Drafting
        /// </summary>
        [SuppressMessage("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        public ObservableCollection<XElement> SelectedBackgroundFeatures
        {
            get { return m_selectedBackgroundFeatures; }

            private set { m_selectedBackgroundFeatures = value; }
        }

        /// <summary>
        /// Editor addin: To toggle case Separate Parenthetical cite in Short Form Analysis
        /// </summary>
        public bool SeparateParentheticalCiteinAnalysis
        {
            get { return _SeparateParentheticalCiteinAnalysis; }
            set
            {
                _SeparateParentheticalCiteinAnalysis = value;
                OnPropertyChanged("SeparateParentheticalCiteinAnalysis");
            }
        }

        /// <summary>
        /// Editor addin: Parentheticals visible only for NetDocs
        /// </summary>
        public bool IsParentheticalVisible
        {
            get
            {
                _isParentheticalVisible = (TelbenoConfiguration.TelbenoConfigurationInstance.Adaptation.Equals(TelbenoAdaptation.NetDocuments)) ? (true) : (false);

                return _isParentheticalVisible;
            }
        }

        /// <summary>
        /// Gets or sets the current area of law name
        /// </summary>
        public XElement SelectedSampleAreaOfLaws
        {
            get
            {
                return m_selectedSampleAreaOfLaws;
            }

            set
            {
                m_selectedSampleAreaOfLaws = value;
            }
        }

        /// <summary>
        /// Gets or sets the selected type of sample
        /// </summary>
        public XElement SelectedTypeOfSample
        {
            get { return m_selectedTypeOfSample; }
            set
            {
                m_selectedTypeOfSample = value;
                // Every assignment logs a usage event, including ones made by binding during load,
                // not only changes the user makes.
                Instrumentation.Current.InstrumentLog(InstrumentationHelper.PrepareInstrumentationData(InstrumentationFunctionality.Preferences.ToString(), InstrumentationCategory.UsageSurveySample.ToString(), OfficeAppType.Word.ToString(), null, null, null, null, null));
            }
        }

        /// <summary>
        /// Gets or sets the selected sample governing law
        /// </summary>
        public XElement SelectedSampleGoverningLaws
        {
            get { return m_selectedSampleGoverningLaws; }
            set
            {
                m_selectedSampleGoverningLaws = value;
                Instrumentation.Current.InstrumentLog(InstrumentationHelper.PrepareInstrumentationData(InstrumentationFunctionality.Preferences.ToString(), InstrumentationCategory.UsageSurveySample.ToString(), OfficeAppType.Word.ToString(), null, null, null, null, null));
            }
        }

        /// <summary>
        /// Gets or sets the sample area of law name
        /// </summary>
        public IEnumerable<XElement> SampleAreaOfLaws { get; set; }

        /// <summary>
        /// Gets or sets the types of sample
        /// </summary>
        public IEnumerable<XElement> TypesOfSample { get; set; }

        /// <summary>
        /// Gets or sets the sample governing law
        /// </summary>
        public IEnumerable<XElement> SampleGoverningLaws { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether to show sample form
        /// </summary>
        public bool ShowSamplesForm
        {
            get { return m_showSamplesForm; }
            set
            {
                m_showSamplesForm = value;
                Instrumentation.Current.InstrumentLog(InstrumentationHelper.PrepareInstrumentationData(InstrumentationFunctionality.Preferences.ToString(), InstrumentationCategory.UsageSurveySample.ToString(), OfficeAppType.Word.ToString(), null, null, null, null, null));
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether to show the clause form
        /// </summary>
        public bool ShowClausesForm
        {
            get { return m_showClausesForm; }
            set
            {
                m_showClausesForm = value;
                Instrumentation.Current.InstrumentLog(InstrumentationHelper.PrepareInstrumentationData(InstrumentationFunctionality.Preferences.ToString(), InstrumentationCategory.UsageSurveyClause.ToString(), OfficeAppType.Word.ToString(), null, null, null, null, null));
            }
        }

        public bool IsLoading { get; set; }

        #region Constructor
        /// <summary>
        /// A constructor
        /// </summary>
        /// <param name="mainConfigElement"></param>
        public AdvancedSettingsViewModel(XElement mainConfigElement)
        {
            try
            {
                // Set first because everything below reads from it; any missing element makes the
                // catch log the error and leaves the view model partly initialized.
                this.OfficeConfigElement = mainConfigElement;
                this.IsLoading = true;
                this.m_selectedGoverningLaws = new ObservableCollection<XElement>();

                this.m_selectedAgreements = new ObservableCollection<XElement>();

                this.m_selectedAreaOfLaws = new ObservableCollection<XElement>();

                this.m_selectedBackgroundFeatures = new ObservableCollection<XElement>();

                // Handlers are attached before the saved features are added, so loading itself
                // fires the background-feature handler; its one-shot counter means only that first
                // event is logged.
                this.SelectedBackgroundFeatures.CollectionChanged += SelectedBackgroundFeatures_CollectionChanged;
                this.SelectedAreaOfLaws.CollectionChanged += SelectedAreaOfLaws_CollectionChanged;
                this.SelectedGoverningLaws.CollectionChanged += SelectedGoverningLaws_CollectionChanged;

                // Throws if the config has no "backgroundfeatures" element; the catch then leaves
                // the selection empty.
                this.BackgroundFeatures = this.OfficeConfigElement.Element("backgroundfeatures").Elements("checkbox");

                var backgroundFeaturesElement = this.OfficeConfigElement.Element("preferences").Element("backgroundfeatures");

                //if xml returns null, set values from DefaultPreferences
                if (backgroundFeaturesElement == null)
                    backgroundFeaturesElement = Preferences.Current.DefaultPreferencesElement.Element("backgroundfeatures");

                if (backgroundFeaturesElement != null)
                {
                    var backgroundFeaturesPreference = new ObservableCollection<XElement>(backgroundFeaturesElement.Elements("checkbox"));

                    XElement backGroundFeaturesConfig = null;

                    foreach (var item in backgroundFeaturesPreference)
                    {
                        // Each saved checkbox is replaced by the matching config element, so saved
                        // entries with no counterpart in the config are dropped and bindings see
                        // the config's own instances.
                        backGroundFeaturesConfig = this.BackgroundFeatures.FirstOrDefault(elem => elem.CompareXElement(item));
                        if (backGroundFeaturesConfig != null)
                        {
                            this.m_selectedBackgroundFeatures.Add(backGroundFeaturesConfig);
                        }
                    }

                    this.SeparateParentheticalCiteinAnalysis = Preferences.Current.GetPreferencePropertyFlg("separateparentheticalciteinAnalysis", backgroundFeaturesElement, "backgroundfeatures");
                }
                else
                    this.SeparateParentheticalCiteinAnalysis = false;

                this.IsTranactionMode = true;
                // Either litigation entitlement turns transaction mode off; all other users stay
                // in transaction mode.
                if (Preferences.Current.TelbenoRibbonEntitlement.LitigationOnly || Preferences.Current.TelbenoRibbonEntitlement.LitigationAndDocTools)
                {
                    this.IsTranactionMode = false;
                }
            }
            catch (Exception ex)
            {
                AddInTrace.WriteException(ex);
            }
        }

        #endregion

        /// <summary>
        /// Event which fires on collection changed for SelectedGoverningLaws
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void SelectedGoverningLaws_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            try
            {

                Instrumentation.Current.InstrumentLog(Telbeno.Zalsatia.Helper.InstrumentationHelper.PrepareInstrumentationData(InstrumentationFunctionality.Preferences.ToString(), InstrumentationCategory.UsageSurveyClause.ToString(), OfficeAppType.Word.ToString(), null, null, null, null, null));

            }
            catch (Exception ex)
            {
                AddInTrace.WriteException(ex);
            }
        }

        /// <summary>
        /// Starts at 1 and is raised after the first log, so the background-feature event is logged
        /// once per instance at most.
        /// </summary>
        private int cutRedundantLogs = 1;

        /// <summary>
        /// Event which fires on collection changed for SelectedBackgroundFeatures
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void SelectedBackgroundFeatures_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            try
            {
                if (cutRedundantLogs == 1)
                {
                    // LevelUp and TelbenoForWord adaptations log under the aggregate category;
                    // all other adaptations use the general survey category.
                    Instrumentation.Current.InstrumentLog(Telbeno.Zalsatia.Helper.InstrumentationHelper.PrepareInstrumentationData(InstrumentationFunctionality.DraftAdvisor.ToString(), (TelbenoConfiguration.TelbenoConfigurationInstance.Adaptation.Equals(TelbenoAdaptation.LevelUp) || TelbenoConfiguration.TelbenoConfigurationInstance.Adaptation.Equals(TelbenoAdaptation.TelbenoForWord)) ? InstrumentationCategory.AggrLexisforWord.ToString() : InstrumentationCategory.UsageSurvey.ToString(), OfficeAppType.Word.ToString(), null, null, null, null, null));
                    cutRedundantLogs++;
                }
            }
            catch (Exception ex)
            {
                AddInTrace.WriteException(ex);
            }
        }

        /// <summary>
        /// Event which fires on collection changed for SelectedAreaOfLaws
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void SelectedAreaOfLaws_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            try
            {
                Instrumentation.Current.InstrumentLog(Telbeno.Zalsatia.Helper.InstrumentationHelper.PrepareInstrumentationData(InstrumentationFunctionality.Preferences.ToString(), InstrumentationCategory.UsageSurveyClause.ToString(), OfficeAppType.Word.ToString(), null, null, null, null, null));
            }
            catch (Exception ex)
            {
                AddInTrace.WriteException(ex);
            }
        }

        /// <summary>
        /// Saving preferences
        /// </summary>
        /// <param name="userPreferences"></param>
        /// <returns></returns>
        internal override bool SaveSettings(XElement userPreferences)
        {
            try
            {
                if (null == userPreferences)
                    return false;

                var xeleBacgroundFeatures = userPreferences.Element("backgroundfeatures");
                // Nothing is written when the user preferences have no "backgroundfeatures"
                // element; the method still returns true.
                if (xeleBacgroundFeatures != null)
                {
                    // Clears all descendants, including the old parenthetical flag, before
                    // re-adding, so repeated saves do not pile up duplicates.
                    xeleBacgroundFeatures.Descendants().Remove();
                    foreach (var item in SelectedBackgroundFeatures)
                    {
                        // The elements still belong to the config tree; LINQ to XML adds a copy
                        // when an element already has a parent, so the config itself is not moved.
                        xeleBacgroundFeatures.Add(item);
                    }

                    //Add Separate Parenthetical cite in Short Form Analysis preferences
                    xeleBacgroundFeatures.Add(new XElement("separateparentheticalciteinAnalysis", new XAttribute("value", SeparateParentheticalCiteinAnalysis)));
                }

                return true;
            }
            catch (Exception ex)
            {
                AddInTrace.WriteException(ex);
                return false;
            }
        }
    }
}
