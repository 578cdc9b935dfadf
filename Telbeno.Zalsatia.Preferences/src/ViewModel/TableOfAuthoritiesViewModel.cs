/*
 * Backs the Table of Authorities preferences page. It loads layout text, sort choices and court
 * lists from TOAUI.xml in the common user folder, and reads saved settings from the merged
 * configuration, falling back to the default preferences. It exposes them as change-notifying
 * properties for binding. The constructor fills the auto-correct options, runs FromXml, then
 * splits the federal and state court lists into three DataTables each, ticking the row whose name
 * equals SelectedJurisdiction. On save, SaveTOA logs instrumentation, copies the first ticked
 * court back into SelectedJurisdiction, serializes every property through ToXml and keeps the
 * result as ToaPreferences; SaveSettings swaps that element into the user preferences.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Threading;
using System.Xml.Linq;
using Telbeno.Zalsatia.Common;
using Telbeno.Zalsatia.CommunicationModel;
using Telbeno.Zalsatia.Diagnostics.Service;
using Telbeno.Zalsatia.Helper;
using Telbeno.Zalsatia.Logger;
using Helper = Telbeno.Zalsatia.Helper;
using Logger = Telbeno.Zalsatia.Logger;

namespace Telbeno.Zalsatia.Preferences.ViewModel
{
    /// <summary>
    /// Holds all Table of Authorities Preferences.
    /// </summary>
    public class TableOfAuthoritiesViewModel : WorkSpaceViewModel
    {
        /// <summary>
        /// Parsed TOAUI.xml document; only its tableofauthorities root is used, through
        /// ToaUIElement, for the description paragraphs, sort choices and court lists.
        /// </summary>
        private XDocument m_toaUIXMLDocument;
        bool _isRestoreDefaultContinue;
        string _selectedAutoCorrectOption;
        List<string> _autoCorrectOptions;
        bool _dontStandardizeMyCitation;
        bool _isGeneralPurposeTOALayout;
        /// <summary>
        /// Stays true until the constructor finishes without an exception. While it is set, the
        /// row-change handler skips logging, so rows added while the court tables are filled are
        /// not reported as user choices. If the constructor throws, it stays true for the life of
        /// the instance and no court selection is ever logged.
        /// </summary>
        private bool _isLoading = true;
        bool _usePassim;
        int _passimToaValue;
        bool _isJurisdictionTOALayout;
        bool _isCasesStatutesTOALayout;
        bool _isSeparateFederalAndStateCitations;
        bool _isIncludeRuleHeading;
        bool _excludeCitationsInDocHeading;
        bool _isCustomTOALayout;
        /// <summary>
        /// Name of the chosen court. It is compared by exact, case-sensitive equality against court
        /// names when the tables are filled, and rewritten from the ticked row by SetSelectedCourt
        /// on save; an empty string means no court.
        /// </summary>
        string _selectedJurisdiction;

        string _selectedSortOption;
        bool _removeModifiersFromSort;
        bool _includeCitationsInParentheticals;
        bool _includeRecordsCites;

        bool _mergeStatutoryCitations;
        bool _placePartyNamesOnSeparateLines;
        bool _includePagesHeading;
        bool _setPleadingLine;
        bool _excludeToaHeading;
        bool _excludePageBreak;
        bool _includeParagraphNumbersTag;
        bool _doNotResetPageNumber;

        /// <summary>
        /// Category heading style, written to the headings element; the _header fields below,
        /// together with HeadingName, go to the pageHeader element instead.
        /// </summary>
        string _headingFontName;
        decimal _headingFontSize;
        bool _headingFontBold;
        bool _categoryHeadingAllCaps;
        bool _headingFontUnderline;
        bool _headingFontItalics;
        bool _centerToaSubHeadings;

        string _headerFontName;
        decimal _headerFontSize;
        bool _headerFontBold;
        bool _headerAllCaps;
        bool _headerFontUnderline;
        bool _headerFontItalics;
        bool _centerToaHeading;
        string _headingName;

        string _entryFontName;
        decimal _entryFontSize;

        /// <summary>
        /// Chooses between the global and document-specific variants of the page; the description
        /// text and several visibility properties are derived from it.
        /// </summary>
        private TOAPreferenceType _preferenceType;

        /// <summary>
        /// Cleared only by CheckCustomLayoutChange, when the user confirms switching to the custom
        /// layout; nothing else in this class reads or sets it.
        /// </summary>
        public bool IsRestoreDefaultContinue
        {
            get { return _isRestoreDefaultContinue; }
            set { _isRestoreDefaultContinue = value; }
        }

        /// <summary>
        /// Sets value for Selected Auto Correct Option.
        /// </summary>
        public string SelectedAutoCorrectOption
        {
            get { return _selectedAutoCorrectOption; }
            set
            {
                _selectedAutoCorrectOption = value;
                // Any text other than exactly "AutoCorrect", including "Do Not AutoCorrect", turns
                // standardizing off, so the flag becomes true; null leaves the flag as it was. The
                // backing field is written directly, so the DontStandardizeMyCitation setter does
                // not run and the two setters never call each other.
                if (value != null)
                    _dontStandardizeMyCitation = value.Equals("AutoCorrect") ? false : true;                

                OnPropertyChanged("SelectedAutoCorrectOption");
            }
        }
        /// <summary>
        /// Gets value for AutoCorrect options.
        /// </summary>
        public List<string> AutoCorrectOptions
        {
            // The constructor fills this with exactly two entries before FromXml runs: index 0
            // means auto-correct and index 1 means do not. The DontStandardizeMyCitation setter
            // depends on that order.
            get { return _autoCorrectOptions; }
        }

        /// <summary>
        /// Sets value for DontStandardizeMyCitation.
        /// </summary>
        public bool DontStandardizeMyCitation
        {
            get { return _dontStandardizeMyCitation; }
            set
            {
                _dontStandardizeMyCitation = value;
                // Maps the flag onto the option list: true picks index 1 ("Do Not AutoCorrect")
                // and false picks index 0. With fewer than two options the selection is left
                // alone. The field is set directly, so the SelectedAutoCorrectOption setter does
                // not call back into this one.
                if (AutoCorrectOptions!=null && AutoCorrectOptions.Count > 1)
                {
                    _selectedAutoCorrectOption = AutoCorrectOptions[(_dontStandardizeMyCitation ? 1 : 0)];
                }                
                OnPropertyChanged("DontStandardizeMyCitation");
            }
        }

        /// <summary>
        /// Sets value for GeneralPurposeTOALayout.
        /// </summary>
        public bool IsGeneralPurposeTOALayout
        {
            get { return _isGeneralPurposeTOALayout; }
            set
            {
                // CheckCustomLayoutChange can refuse the new value after the user confirms a
                // switch to the custom layout. In that case the field keeps its old value and no
                // change is raised.
                if (CheckCustomLayoutChange(value))
                {
                    _isGeneralPurposeTOALayout = value;
                    OnPropertyChanged("IsGeneralPurposeTOALayout");
                }
            }
        }

        /// <summary>
        /// Sets value for UsePassim.
        /// </summary>
        public bool UsePassim
        {
            get { return _usePassim; }
            set
            {
                // Passim goes through the same custom-layout check as the layout radios, so
                // ticking it while the custom layout panel is shown can be vetoed by the prompt.
                if (CheckCustomLayoutChange(value))
                {
                    _usePassim = value;
                    OnPropertyChanged("UsePassim");
                }
            }
        }

        /// <summary>
        /// Sets value for PassimToaValue.
        /// </summary>
        public int PassimToaValue
        {
            // Neither gated nor range-checked; FromXml sets it to 5 when the saved settings carry
            // no passimPageReference element.
            get { return _passimToaValue; }
            set
            {
                _passimToaValue = value;
                OnPropertyChanged("PassimToaValue");
            }
        }

        /// <summary>
        /// Sets value for JurisdictionTOALayout.
        /// </summary>
        public bool IsJurisdictionTOALayout
        {
            get { return _isJurisdictionTOALayout; }
            set
            {
                // Same custom-layout gate as the general purpose layout.
                if (CheckCustomLayoutChange(value))
                {
                    _isJurisdictionTOALayout = value;
                    OnPropertyChanged("IsJurisdictionTOALayout");
                }
            }
        }

        /// <summary>
        /// Sets value for CasesStatutesTOALayout.
        /// </summary>
        public bool IsCasesStatutesTOALayout
        {
            get { return _isCasesStatutesTOALayout; }
            set
            {
                if (CheckCustomLayoutChange(value))
                {
                    _isCasesStatutesTOALayout = value;
                    OnPropertyChanged("IsCasesStatutesTOALayout");
                    // The two dependent options read this flag in their getters, so their changes
                    // are raised as well. Bound controls then re-read them and pick up the forced
                    // false when this layout is turned off.
                    OnPropertyChanged("IsSeparateFederalAndStateCitations");
                    OnPropertyChanged("IsIncludeRuleHeading");
                }
            }
        }

        /// <summary>
        /// Sets value for Separate Federal and State Citations.
        /// </summary>
        public bool IsSeparateFederalAndStateCitations
        {
            get
            {
                // Reading this while the cases-and-statutes layout is off clears the stored flag
                // rather than just hiding it. Turning the layout back on later shows false instead
                // of the earlier choice. ToXml and the save logging read it through this getter,
                // so they also see false under the other layouts.
                if (this.IsCasesStatutesTOALayout == false)
                    _isSeparateFederalAndStateCitations = false;

                return _isSeparateFederalAndStateCitations;
            }
            set
            {
                _isSeparateFederalAndStateCitations = value;
                OnPropertyChanged("IsSeparateFederalAndStateCitations");
            }
        }

        /// <summary>
        /// Sets value for Include Rule in Heading.
        /// </summary>
        public bool IsIncludeRuleHeading
        {
            get
            {
                // Same rule as IsSeparateFederalAndStateCitations: outside the cases-and-statutes
                // layout the stored value is cleared whenever it is read.
                if (this.IsCasesStatutesTOALayout == false)
                    _isIncludeRuleHeading = false;

                return _isIncludeRuleHeading;
            }
            set
            {
                _isIncludeRuleHeading = value;
                OnPropertyChanged("IsIncludeRuleHeading");
            }
        }

        /// <summary>
        /// Sets value for Exclude Citations In Doc Heading.
        /// </summary>
        public bool ExcludeCitationsInDocHeading
        {
            get
            {
                // Whenever the user preferences carry a tableofauthorities element, this flag is
                // tied to the global Preferences object. The getter copies the global value into
                // the field whenever the two differ, so the global value wins over one set here.
                // Without that element the local field is used alone.
                if (Helper.Preferences.Current.UserPreferencesElement.Element("tableofauthorities") != null)
                {
                    if (Helper.Preferences.Current.ExcludeCitesinDocHeading.Equals(_excludeCitationsInDocHeading)==false)
                        _excludeCitationsInDocHeading = Helper.Preferences.Current.ExcludeCitesinDocHeading;
                }
                return _excludeCitationsInDocHeading;
            }
            set
            {
                _excludeCitationsInDocHeading = value;
                // Pushes the new value to the global preference, writing only when it differs, so
                // the getter's copy-back returns the same value afterwards.
                if (Helper.Preferences.Current.UserPreferencesElement.Element("tableofauthorities") != null)
                {
                    if (Helper.Preferences.Current.ExcludeCitesinDocHeading!=value)
                        Helper.Preferences.Current.ExcludeCitesinDocHeading = value;
                }

                OnPropertyChanged("ExcludeCitationsInDocHeading");
            }
        }

        /// <summary>
        /// Gets value for Custom Layout Visbility.
        /// </summary>
        private System.Windows.Visibility _customLayoutVisibility = System.Windows.Visibility.Collapsed;
        /// <summary>
        /// Sets value for Custom TOA Layout.
        /// </summary>
        public bool IsCustomTOALayout
        {
            // Unlike the other layout radios this setter is not gated; CheckCustomLayoutChange
            // itself sets it to true.
            get { return _isCustomTOALayout; }
            set
            {
                _isCustomTOALayout = value;
                OnPropertyChanged("IsCustomTOALayout");
            }
        }

        /// <summary>
        /// Sets value for SelectedJurisdiction.
        /// </summary>
        public string SelectedJurisdiction
        {
            get { return _selectedJurisdiction; }
            set
            {
                // Setting this does not re-tick the court tables; rows are only marked against it
                // when the tables are built in the constructor.
                _selectedJurisdiction = value;
                OnPropertyChanged("SelectedJurisdiction");
            }
        }

        /// <summary>
        /// Sets value for SelectedSortOption.
        /// </summary>
        public string SelectedSortOption
        {
            get { return _selectedSortOption; }
            set
            {
                // ToXml writes this into both the title and the value attribute of
                // sortbytableofauthority. A null value makes ToXml throw, because an XAttribute
                // cannot hold null.
                _selectedSortOption = value;
                OnPropertyChanged("SelectedSortOption");
            }
        }

        /// <summary>
        /// Sets value for RemoveModifiersFromSort.
        /// </summary>
        public bool RemoveModifiersFromSort
        {
            get { return _removeModifiersFromSort; }
            set
            {
                _removeModifiersFromSort = value;
                OnPropertyChanged("RemoveModifiersFromSort");
            }
        }

        /// <summary>
        /// Sets value for Include Citations in Parentheticals.
        /// </summary>
        public bool IncludeCitationsInParentheticals
        {
            get { return _includeCitationsInParentheticals; }
            set
            {
                _includeCitationsInParentheticals = value;
                OnPropertyChanged("IncludeCitationsInParentheticals");
            }
        }

        /// <summary>
        /// Sets value for Include Records Cites.
        /// </summary>
        public bool IncludeRecordsCites
        {
            get { return _includeRecordsCites; }
            set
            {
                _includeRecordsCites = value;
                OnPropertyChanged("IncludeRecordsCites");
            }
        }

        /// <summary>
        /// Sets value for Merge Statutory Citations.
        /// </summary>
        public bool MergeStatutoryCitations
        {
            get { return _mergeStatutoryCitations; }
            set
            {
                _mergeStatutoryCitations = value;
                OnPropertyChanged("MergeStatutoryCitations");
            }
        }

        /// <summary>
        /// Sets value for Place Party Names On Separate Lines.
        /// </summary>
        public bool PlacePartyNamesOnSeparateLines
        {
            get { return _placePartyNamesOnSeparateLines; }
            set
            {
                _placePartyNamesOnSeparateLines = value;
                OnPropertyChanged("PlacePartyNamesOnSeparateLines");
            }
        }

        /// <summary>
        /// Sets value for Include Pages Heading.
        /// </summary>
        public bool IncludePagesHeading
        {
            get { return _includePagesHeading; }
            set
            {
                _includePagesHeading = value;
                OnPropertyChanged("IncludePagesHeading");
            }
        }

        /// <summary>
        /// Sets value for Set Pleading Line.
        /// </summary>
        public bool SetPleadingLine
        {
            get { return _setPleadingLine; }
            set
            {
                _setPleadingLine = value;
                OnPropertyChanged("SetPleadingLine");
            }
        }

        /// <summary>
        /// Sets value for Exclude TOA Heading.
        /// </summary>
        public bool ExcludeToaHeading
        {
            get { return _excludeToaHeading; }
            set
            {
                _excludeToaHeading = value;
                OnPropertyChanged("ExcludeToaHeading");
            }
        }

        /// <summary>
        /// Sets value for Exclude Page Break.
        /// </summary>
        public bool ExcludePageBreak
        {
            get { return _excludePageBreak; }
            set
            {
                _excludePageBreak = value;
                OnPropertyChanged("ExcludePageBreak");
            }
        }

        /// <summary>
        /// Sets value for Include Paragraph Numbers Tag.
        /// </summary>
        public bool IncludeParagraphNumbersTag
        {
            get { return _includeParagraphNumbersTag; }
            set
            {
                _includeParagraphNumbersTag = value;
                OnPropertyChanged("IncludeParagraphNumbers");
            }
        }

        /// <summary>
        /// Sets value for DoNotResetPageNumber.
        /// </summary>
        public bool DoNotResetPageNumber
        {
            get { return _doNotResetPageNumber; }
            set
            {
                _doNotResetPageNumber = value;
                OnPropertyChanged("DoNotResetPageNumber");
            }
        }

        /// <summary>
        /// Sets value for HeadingFontName.
        /// </summary>
        public string HeadingFontName
        {
            get { return _headingFontName; }
            set
            {
                _headingFontName = value;
                OnPropertyChanged("HeadingFontName");
            }
        }

        /// <summary>
        /// Sets value for HeadingFontSize.
        /// </summary>
        public decimal HeadingFontSize
        {
            get { return _headingFontSize; }
            set
            {
                // Keeps the previous size so it can be put back. The new value is stored and
                // announced first, then validated. If validation fails, a message box has already
                // been shown, and the old value is restored later through the current thread's
                // dispatcher at ApplicationIdle priority, after pending input and binding work.
                // The restore goes through this setter again, so it is validated too.
                var item = _headingFontSize;
                _headingFontSize = value;
                OnPropertyChanged("HeadingFontSize");
                // Validation works on the decimal's text. For example, 12 and 10.5 pass, 10.25
                // fails the one-decimal pattern, and 0 or 2000 fail the 1 to 1638 range.
                if (!ValidateFontSize(_headingFontSize.ToString()))
                {
                    Dispatcher.CurrentDispatcher.BeginInvoke(new Action(() => { HeadingFontSize = item; }), DispatcherPriority.ApplicationIdle);
                }
            }
        }

        /// <summary>
        /// Sets value for HeadingFontBold.
        /// </summary>
        public bool HeadingFontBold
        {
            get { return _headingFontBold; }
            set
            {
                _headingFontBold = value;
                OnPropertyChanged("HeadingFontBold");
            }
        }

        /// <summary>
        /// Sets value for CategoryHeadingAllCaps.
        /// </summary>
        public bool CategoryHeadingAllCaps
        {
            get { return _categoryHeadingAllCaps; }
            set
            {
                _categoryHeadingAllCaps = value;
                OnPropertyChanged("CategoryHeadingAllCaps");
            }
        }

        /// <summary>
        /// Sets value for HeadingFontUnderline.
        /// </summary>
        public bool HeadingFontUnderline
        {
            get { return _headingFontUnderline; }
            set
            {
                _headingFontUnderline = value;
                OnPropertyChanged("HeadingFontUnderline");
            }
        }

        /// <summary>
        /// Sets value for HeadingFontItalics.
        /// </summary>
        public bool HeadingFontItalics
        {
            get { return _headingFontItalics; }
            set
            {
                _headingFontItalics = value;
                OnPropertyChanged("HeadingFontItalics");
            }
        }

        /// <summary>
        /// Sets value for CenterToaSubHeadings.
        /// </summary>
        public bool CenterToaSubHeadings
        {
            get { return _centerToaSubHeadings; }
            set
            {
                _centerToaSubHeadings = value;
                OnPropertyChanged("CenterToaSubHeadings");
            }
        }

        /// <summary>
        /// Sets value for HeaderFontName.
        /// </summary>
        public string HeaderFontName
        {
            get { return _headerFontName; }
            set
            {
                _headerFontName = value;
                OnPropertyChanged("HeaderFontName");
            }
        }

        /// <summary>
        /// Sets value for FontSize.
        /// </summary>
        public decimal HeaderFontSize
        {
            get { return _headerFontSize; }
            set
            {
                // Same store, validate and deferred-rollback sequence as HeadingFontSize; the
                // captured old value is what the idle-time callback writes back.
                var item = _headerFontSize;
                _headerFontSize = value;
                OnPropertyChanged("HeaderFontSize");
                if (!ValidateFontSize(_headerFontSize.ToString()))
                {
                    Dispatcher.CurrentDispatcher.BeginInvoke(new Action(() => { HeaderFontSize = item; }), DispatcherPriority.ApplicationIdle);
                }
            }
        }

        /// <summary>
        /// Sets value for HeaderFontBold.
        /// </summary>
        public bool HeaderFontBold
        {
            get { return _headerFontBold; }
            set
            {
                _headerFontBold = value;
                OnPropertyChanged("HeaderFontBold");
            }
        }

        /// <summary>
        /// Sets value for HeaderAllCaps.
        /// </summary>
        public bool HeaderAllCaps
        {
            get { return _headerAllCaps; }
            set
            {
                _headerAllCaps = value;
                OnPropertyChanged("HeaderAllCaps");
            }
        }

        /// <summary>
        /// Sets value for HeaderFontUnderline.
        /// </summary>
        public bool HeaderFontUnderline
        {
            get { return _headerFontUnderline; }
            set
            {
                _headerFontUnderline = value;
                OnPropertyChanged("HeaderFontUnderline");
            }
        }

        /// <summary>
        /// Sets value for HeaderFontItalics.
        /// </summary>
        public bool HeaderFontItalics
        {
            get { return _headerFontItalics; }
            set
            {
                _headerFontItalics = value;
                OnPropertyChanged("HeaderFontItalics");
            }
        }

        /// <summary>
        /// Sets value for CenterToaHeading.
        /// </summary>
        public bool CenterToaHeading
        {
            get { return _centerToaHeading; }
            set
            {
                _centerToaHeading = value;
                OnPropertyChanged("CenterToaHeading");
            }
        }

        /// <summary>
        /// Sets value for TOA HeadingName.
        /// </summary>
        public string HeadingName
        {
            get { return _headingName; }
            set
            {
                _headingName = value;
                OnPropertyChanged("HeadingName");
            }
        }

        /// <summary>
        /// Sets value for EntryFontName.
        /// </summary>
        public string EntryFontName
        {
            get { return _entryFontName; }
            set
            {
                _entryFontName = value;
                OnPropertyChanged("EntryFontName");
            }
        }

        /// <summary>
        /// Sets value for EntryFontSize.
        /// </summary>
        public decimal EntryFontSize
        {
            get { return _entryFontSize; }
            set
            {
                // Same store, validate and deferred-rollback sequence as the heading and header
                // sizes.
                var item = _entryFontSize;
                _entryFontSize = value;
                OnPropertyChanged("EntryFontSize");
                if (!ValidateFontSize(_entryFontSize.ToString()))
                {
                    Dispatcher.CurrentDispatcher.BeginInvoke(new Action(() => { EntryFontSize = item; }), DispatcherPriority.ApplicationIdle);
                }
            }
        }
        /// <summary>
        /// Gets the value of Toa Preferences.
        /// </summary>
        public XElement ToaPreferences { get; set; }

        /// <summary>
        /// Gets the value of Toa Layout XML Preferences.
        /// </summary>
        public XElement ToaUIElement { get; set; }

        /// <summary>
        /// Gets the value of sortby authorities.
        /// </summary>
        public IEnumerable<XElement> SortByAuthorities
        {
            // Reads live from the TOAUI.xml tree on every access. It throws if the
            // sortbytableofauthorities element is missing, because Element returns null and
            // Elements is then called on it.
            get { return ToaUIElement.Element("sortbytableofauthorities").Elements("sortbytableofauthority"); }
        }

        /// <summary>
        /// Gets the value of Federal Court.
        /// </summary>
        public IEnumerable<XElement> FederalCourts { get; set; }

        /// <summary>
        /// Gets the value of StateCourts.
        /// </summary>
        public IEnumerable<XElement> StateCourts { get; set; }

        /// <summary>
        /// Gets and Sets value for FedCourts1
        /// </summary>
        public DataTable TblFederalCourts1 { get; set; }

        /// <summary>
        /// Gets and Sets value for FedCourts2
        /// </summary>
        public DataTable TblFederalCourts2 { get; set; }

        /// <summary>
        /// Gets and Sets value for FedCourts3
        /// </summary>
        public DataTable TblFederalCourts3 { get; set; }

        /// <summary>
        /// Gets and Sets value for StateCourts1
        /// </summary>
        public DataTable TblStateCourts1 { get; set; }

        /// <summary>
        /// Gets and Sets value for StateCourts2
        /// </summary>
        public DataTable TblStateCourts2 { get; set; }

        /// <summary>
        /// Gets and Sets value for StateCourts3
        /// </summary>
        public DataTable TblStateCourts3 { get; set; }

        /// <summary>
        /// Gets or Sets Table of Authorities Preference Type
        /// </summary>
        public TOAPreferenceType PreferenceType
        {
            get
            {
                // Plain field; changing it raises no notification, so the visibility and
                // description properties derived from it are only re-read when something else
                // prompts the binding.
                return _preferenceType;
            }
            set
            {
                _preferenceType = value;
            }
        }

        /// <summary>
        /// Gets DescriptionText based on Preference Type.
        /// </summary>
        public XElement GetDescriptionText
        {
            get
            {
                // Global preferences show the paragraph with id "1" and every other type the one
                // with id "0". The result is null when no such paragraph exists, and the filter
                // throws if any p element lacks an id attribute.
                if (PreferenceType == TOAPreferenceType.Global)
                    return ToaUIElement.Elements("p").Where(a => a.Attribute("id").Value == "1").FirstOrDefault();
                else return ToaUIElement.Elements("p").Where(a => a.Attribute("id").Value == "0").FirstOrDefault();
            }
        }

        /// <summary>
        /// Gets Visibility of Global TOA Checkbox based on Preference Type.
        /// </summary>
        public System.Windows.Visibility GlobalLayoutVisibility
        {
            get
            {
                if (PreferenceType == TOAPreferenceType.Global)
                    return System.Windows.Visibility.Visible;
                else
                    return System.Windows.Visibility.Collapsed;
            }
        }

        /// <summary>
        /// Gets Visibility of US preferences based on Adaptation.
        /// </summary>
        public System.Windows.Visibility USPreferenceVisibility
        {
            get
            {
                // Read from the configuration singleton on every access, so it follows the current
                // adaptation; any adaptation other than US English collapses the section.
                TelbenoAdaptation currentLocale = TelbenoConfiguration.TelbenoConfigurationInstance.Adaptation;
                if (currentLocale == TelbenoAdaptation.English_United_States)
                    return System.Windows.Visibility.Visible;
                else
                    return System.Windows.Visibility.Collapsed;
            }
        }

        /// <summary>
        /// Gets Visibility of CAN preferences based on Adaptation.
        /// </summary>
        public System.Windows.Visibility CAPreferenceVisibility
        {
            get
            {
                // Same lookup as the US visibility; only the Canadian English adaptation shows
                // these controls.
                TelbenoAdaptation currentLocale = TelbenoConfiguration.TelbenoConfigurationInstance.Adaptation;
                if (currentLocale == TelbenoAdaptation.English_Canada)
                    return System.Windows.Visibility.Visible;
                else
                    return System.Windows.Visibility.Collapsed;
            }
        }

        /// <summary>
        /// Gets Visibility of Document Specific Layout Settings.
        /// </summary>
        public System.Windows.Visibility DocumentSpecificLayoutVisibility
        {
            get
            {
                // Document-specific layout and the citation format note are exact opposites: the
                // first is Visible only for DocumentSpecific, the second Collapsed only for it.
                if (PreferenceType == TOAPreferenceType.DocumentSpecific)
                    return System.Windows.Visibility.Visible;
                else
                    return System.Windows.Visibility.Collapsed;
            }
        }
        /// <summary>
        /// Gets Visibility of Citation Format Note.
        /// </summary>
        public System.Windows.Visibility CitationFormatNoteVisibility
        {
            get
            {
                if (PreferenceType == TOAPreferenceType.DocumentSpecific)
                    return System.Windows.Visibility.Collapsed;
                else
                    return System.Windows.Visibility.Visible;
            }
        }

        /// <summary>
        /// Gets and Sets Custom Layout Visibility.
        /// </summary>
        public System.Windows.Visibility CustomLayoutVisibility
        {
            // Starts Collapsed. While it is Visible, CheckCustomLayoutChange asks for confirmation
            // before any gated layout option is turned on.
            get { return _customLayoutVisibility; }
            set
            {
                _customLayoutVisibility = value;
                OnPropertyChanged("CustomLayoutVisibility");
            }
        }

        /// <summary>
        /// Event to indicate Open Citations link is clicked.
        /// </summary>
        public event EventHandler OnCiteOpenClicked;

        /// <summary>
        /// Counter that starts at 1. The row-change handler logs only while it is 1 and then
        /// increments it, so at most one court-selection event is logged per instance after
        /// loading.
        /// </summary>
        private int cutRedundantLogs1 = 1;

        /// <summary>
        /// Constructor: TOA Core ViewModel.
        /// </summary>
        public TableOfAuthoritiesViewModel(XElement mergedConfigElement)
        {
            try
            {
                //loads the TOAUI.xml and gets the relevant information from it, then displays the info in the toa control
                m_toaUIXMLDocument = XDocument.Load(TelbenoConfiguration.TelbenoConfigurationInstance.TelbenoCommonUserFolderPath + "TOAUI.xml");
                ToaUIElement = m_toaUIXMLDocument.Element("tableofauthorities");
                // The merged configuration must contain a preferences element. Otherwise Element
                // returns null and the next dereference throws into the catch below.
                OfficeConfigElement = mergedConfigElement;
                ToaPreferences = OfficeConfigElement.Element("preferences").Element("tableofauthorities");
                // When the merged configuration has no saved TOA settings, the default preferences
                // element is used instead. If that is missing too, FromXml is skipped and every
                // option keeps its field default.
                if (ToaPreferences == null)
                    ToaPreferences = Helper.Preferences.Current.DefaultPreferencesElement.Element("tableofauthorities");

                // The options must exist before FromXml runs. The DontStandardizeMyCitation setter
                // it calls only syncs SelectedAutoCorrectOption when the list holds at least two
                // entries.
                if (_autoCorrectOptions == null)
                    _autoCorrectOptions = new List<string>();

                _autoCorrectOptions.Clear();
                _autoCorrectOptions.Add("AutoCorrect");
                _autoCorrectOptions.Add("Do Not AutoCorrect");

                if (ToaPreferences != null)
                {
                    // Runs before the court tables are built, so SelectedJurisdiction is already
                    // known when rows are ticked.
                    FromXml(ToaPreferences);

                }
                // Court lists come from the JurisdictionTOA radio in TOAUI.xml: federal courts as
                // radio children of FederalCourts and state courts as radio children of
                // StatesCourts. If either child is missing, the next Elements call throws.
                var jurisdictionElement = ToaUIElement.Elements("radio").Where(a => a.Attribute("id").Value == "JurisdictionTOA").FirstOrDefault();
                if (jurisdictionElement != null)
                {
                    var fedCourtsElement = jurisdictionElement.Element("FederalCourts");
                    FederalCourts = fedCourtsElement.Elements("radio");

                    var stateCourtsElement = jurisdictionElement.Element("StatesCourts");
                    StateCourts = stateCourtsElement.Elements("radio");

                    // Fills the tables while _isLoading is still true, so the RowChanged events
                    // raised by Rows.Add are not logged as user selections.
                    PopulateFedCourtsData();
                    PopulateStateCourtData();
                }
                // Reached only when nothing above threw; from here on, the first row change in any
                // court table is logged.
                _isLoading = false;
            }
            catch (Exception ex)
            {
                // Exceptions from the loading code are logged and swallowed, so the caller
                // receives an instance that may be only partly loaded.
                AddInTrace.WriteException(ex);

            }
        }

        /// <summary>
        /// To Populate state courts in three column format.
        /// </summary>
        void PopulateStateCourtData()
        {
            try
            {
                // Rows per column is the court count divided by three, rounded up, and the list is
                // split in order. With 52 courts colLimit is 18, so column one gets courts 0–17,
                // column two 18–35 and column three the remaining 16 (36–51). An empty list gives
                // three empty tables.
                int colLimit = GetNoOfRows(this.StateCourts.Count(), 3);

                // Creates fresh tables on every call, replacing any earlier ones along with their
                // handler wiring.
                InitializeStateCourtTables();
                for (int i = 0; i < colLimit; i++)
                {
                    DataRow dr = TblStateCourts1.NewRow();
                    dr[0] = this.StateCourts.ElementAt(i).Value;
                    // A row is ticked only when its name equals SelectedJurisdiction exactly. A
                    // court name that appears in both the federal and state lists is ticked in
                    // both.
                    if (this.StateCourts.ElementAt(i).Value == SelectedJurisdiction)
                    {
                        dr[1] = true;

                    }
                    else
                    {
                        dr[1] = false;
                    }
                    TblStateCourts1.Rows.Add(dr);
                }
                for (int i = colLimit; i < colLimit * 2; i++)
                {
                    DataRow dr = TblStateCourts2.NewRow();
                    dr[0] = this.StateCourts.ElementAt(i).Value;
                    if (this.StateCourts.ElementAt(i).Value == SelectedJurisdiction)
                    {
                        dr[1] = true;

                    }
                    else
                    {
                        dr[1] = false;
                    }
                    TblStateCourts2.Rows.Add(dr);
                }
                // The last column takes whatever remains, which can be fewer rows than the first
                // two.
                for (int i = colLimit * 2; i < this.StateCourts.Count(); i++)
                {
                    DataRow dr = TblStateCourts3.NewRow();
                    dr[0] = this.StateCourts.ElementAt(i).Value;
                    if (this.StateCourts.ElementAt(i).Value == SelectedJurisdiction)
                    {
                        dr[1] = true;

                    }
                    else
                    {
                        dr[1] = false;
                    }
                    TblStateCourts3.Rows.Add(dr);
                }

            }
            catch (Exception ex)
            {
                AddInTrace.WriteException(ex);

            }
        }

        /// <summary>
        /// To Populate federal courts in three column format.
        /// </summary>
        void PopulateFedCourtsData()
        {
            try
            {
                // Same three-column split as the state list. For example, 13 federal courts give
                // colLimit 5, so the columns hold 5, 5 and 3 rows.
                int colLimit = GetNoOfRows(this.FederalCourts.Count(), 3);

                InitializeFedCourtTables();
                for (int i = 0; i < colLimit; i++)
                {
                    DataRow dr = TblFederalCourts1.NewRow();
                    dr[0] = this.FederalCourts.ElementAt(i).Value;
                    if (this.FederalCourts.ElementAt(i).Value == SelectedJurisdiction)
                    {
                        dr[1] = true;

                    }
                    else
                    {
                        dr[1] = false;
                    }
                    TblFederalCourts1.Rows.Add(dr);
                }
                for (int i = colLimit; i < colLimit * 2; i++)
                {
                    DataRow dr = TblFederalCourts2.NewRow();
                    dr[0] = this.FederalCourts.ElementAt(i).Value;
                    if (this.FederalCourts.ElementAt(i).Value == SelectedJurisdiction)
                    {
                        dr[1] = true;

                    }
                    else
                    {
                        dr[1] = false;
                    }
                    TblFederalCourts2.Rows.Add(dr);
                }
                for (int i = colLimit * 2; i < this.FederalCourts.Count(); i++)
                {
                    DataRow dr = TblFederalCourts3.NewRow();
                    dr[0] = this.FederalCourts.ElementAt(i).Value;
                    if (this.FederalCourts.ElementAt(i).Value == SelectedJurisdiction)
                    {
                        dr[1] = true;

                    }
                    else
                    {
                        dr[1] = false;
                    }
                    TblFederalCourts3.Rows.Add(dr);
                }

            }
            catch (Exception ex)
            {
                AddInTrace.WriteException(ex);
            }
        }

        /// <summary>
        /// Initialize StateCourt tables.
        /// </summary>
        void InitializeStateCourtTables()
        {
            try
            {
                //first Column
                this.TblStateCourts1 = new DataTable();

                // Columns are added without a type, so both are string columns. The name goes in
                // column 0 and the tick in column 1, which is how the populate methods and
                // SetSelectedCourt index them.
                TblStateCourts1.Columns.Add("StateCourtName");
                TblStateCourts1.Columns.Add("IsStateCourtSelected");
                // All six tables, state and federal, share this one handler, so the once-only log
                // covers a change in any of them.
                TblStateCourts1.RowChanged += new DataRowChangeEventHandler(TblFederalCourts_RowChanged);


                //second column
                this.TblStateCourts2 = new DataTable();

                TblStateCourts2.Columns.Add("StateCourtName");
                TblStateCourts2.Columns.Add("IsStateCourtSelected");
                TblStateCourts2.RowChanged += new DataRowChangeEventHandler(TblFederalCourts_RowChanged);

                //Third Column
                this.TblStateCourts3 = new DataTable();

                TblStateCourts3.Columns.Add("StateCourtName");
                TblStateCourts3.Columns.Add("IsStateCourtSelected");
                TblStateCourts3.RowChanged += new DataRowChangeEventHandler(TblFederalCourts_RowChanged);
            }
            catch (Exception ex)
            {
                AddInTrace.WriteException(ex);
            }
        }

        /// <summary>
        /// Intitialize Federal Court tables.
        /// </summary>
        void InitializeFedCourtTables()
        {
            try
            {
                //first Column
                this.TblFederalCourts1 = new DataTable();

                // The federal tables use FedCourtName and IsFedCourtSelected. SetSelectedCourt
                // filters on these exact column names, which differ from the state tables' names.
                TblFederalCourts1.Columns.Add("FedCourtName");
                TblFederalCourts1.Columns.Add("IsFedCourtSelected");
                TblFederalCourts1.RowChanged += new DataRowChangeEventHandler(TblFederalCourts_RowChanged);


                //second column
                this.TblFederalCourts2 = new DataTable();

                TblFederalCourts2.Columns.Add("FedCourtName");
                TblFederalCourts2.Columns.Add("IsFedCourtSelected");
                TblFederalCourts2.RowChanged += new DataRowChangeEventHandler(TblFederalCourts_RowChanged);

                //Third Column
                this.TblFederalCourts3 = new DataTable();

                TblFederalCourts3.Columns.Add("FedCourtName");
                TblFederalCourts3.Columns.Add("IsFedCourtSelected");
                TblFederalCourts3.RowChanged += new DataRowChangeEventHandler(TblFederalCourts_RowChanged);
            }
            catch (Exception ex)
            {
                AddInTrace.WriteException(ex);
            }
        }

        /// <summary>
        /// To Log Instrumentation logs when Courts are selected.
        /// </summary>
        void TblFederalCourts_RowChanged(object sender, DataRowChangeEventArgs e)
        {
            try
            {
                // Logs once per instance: the first row change after loading, in any of the six
                // tables, sends a court-selection event and bumps the counter, so later changes
                // are ignored.
                if (!_isLoading && cutRedundantLogs1 == 1)
                {
                    // The caller type is reported as it is only when it is Word or Outlook; any
                    // other caller is reported as Outlook. Every instrumentation call in this
                    // class makes the same choice.
                    Instrumentation.Current.InstrumentLog(InstrumentationHelper.PrepareInstrumentationData(InstrumentationFunctionality.TOA_INSTRUMENTATION.ToString(), InstrumentationCategory.TOASelectJurisdictionByCourt.ToString(),
                                                                                                 InstrumentationEventSink.CallerType.ToString().Equals(OfficeAppType.WORD.ToString()) || InstrumentationEventSink.CallerType.ToString().Equals(OfficeAppType.OUTLOOK.ToString()) ? InstrumentationEventSink.CallerType.ToString() : OfficeAppType.OUTLOOK.ToString()));
                    cutRedundantLogs1++;
                }
            }
            catch (Exception ex)
            {
                AddInTrace.WriteException(ex);
            }
        }

        /// <summary>
        /// Calculate no of rows.
        /// </summary>
        private static int GetNoOfRows(int courtsCount, int noOfColumns)
        {
            // Floating division, then ceiling. For example, 52 courts in 3 columns is 17.33,
            // giving 18 rows; 0 courts gives 0.
            double rowCount = (double)courtsCount / noOfColumns;

            try
            {
                return (int)Math.Ceiling(rowCount);
            }
            catch (Exception ex)
            {
                AddInTrace.WriteException(ex);
                return (int)Math.Ceiling(rowCount);
            }
        }

        /// <summary>
        /// Sets SelectedCourt.
        /// </summary>
        private void SetSelectedCourt()
        {
            try
            {
                // Scans the tables in a fixed order, federal columns one to three and then state
                // columns one to three, and stops at the first table holding any ticked row. Only
                // the first ticked row of that table counts, so a federal choice always wins over
                // a state one.
                DataRow[] filteredRows = this.TblFederalCourts1.Select("IsFedCourtSelected = true");
                if (filteredRows.Count() == 0)
                {
                    filteredRows = this.TblFederalCourts2.Select("IsFedCourtSelected = true");
                }
                if (filteredRows.Count() == 0)
                {
                    filteredRows = this.TblFederalCourts3.Select("IsFedCourtSelected = true");
                }
                if (filteredRows.Count() == 0)
                {
                    filteredRows = this.TblStateCourts1.Select("IsStateCourtSelected = true");
                }
                if (filteredRows.Count() == 0)
                {
                    filteredRows = this.TblStateCourts2.Select("IsStateCourtSelected = true");
                }
                if (filteredRows.Count() == 0)
                {
                    filteredRows = this.TblStateCourts3.Select("IsStateCourtSelected = true");
                }
                // When nothing is ticked, the jurisdiction is cleared both in the stored
                // preferences and on the property. ToaPreferences must contain a JurisdictionCourt
                // element; otherwise the write throws into the catch below and
                // SelectedJurisdiction is left unchanged. The same happens when the tables were
                // never built.
                if (filteredRows.Count() == 0)
                {
                    ToaPreferences.Element("JurisdictionCourt").Value = string.Empty;
                    SelectedJurisdiction = string.Empty;
                }
                else
                {
                    // Column 0 holds the court name in both kinds of table.
                    ToaPreferences.Element("JurisdictionCourt").Value = filteredRows[0][0].ToString();
                    SelectedJurisdiction = filteredRows[0][0].ToString();
                }
            }
            catch (Exception ex)
            {
                AddInTrace.WriteException(ex);
            }
        }

        /// <summary>
        /// Summary: Save TOA settings
        /// Returns true/false.
        /// </summary>
        internal override bool SaveSettings(XElement userPreferences)
        {
            try
            {
                // Returns false without touching anything when there is nothing to write into or
                // no TOA settings were loaded.
                if (userPreferences == null)
                    return false;
                if (this.ToaPreferences == null)
                    return false;
                // The existing tableofauthorities child must exist, because Remove is called on
                // what Element returns; if it is absent, the call throws and false is returned.
                // The fresh element is appended at the end of the user preferences, and a null
                // result from SaveTOA makes Parse throw, which also returns false.
                userPreferences.Element("tableofauthorities").Remove();
                userPreferences.Add(XElement.Parse(SaveTOA()));
                return true;
            }
            catch (Exception ex)
            {
                AddInTrace.WriteException(ex);
                return false;
            }
        }

        /// <summary>
        /// Summary: TOA preferences are saved.
        /// </summary>
        public string SaveTOA()
        {
            try
            {
                // Order matters: the logging reads the current properties, then SetSelectedCourt
                // copies the ticked court into SelectedJurisdiction, and only after that does
                // ToXml serialize. The saved JurisdictionCourt therefore reflects the grid.
                NetInsightLogging();
                SetSelectedCourt();
                string xml = ToXml();
                // The stored element is replaced by a fresh parse of the output, so later saves
                // and SetSelectedCourt work on what was just written. A ToXml failure, such as a
                // null font name or sort option, is logged and yields null.
                if (!string.IsNullOrEmpty(xml))
                    ToaPreferences = XElement.Parse(xml);
                return xml;
            }
            catch (Exception ex)
            {
                AddInTrace.WriteException(ex);
                return null;
            }
        }

        /// <summary>
        /// For logging NetInsight Logs.
        /// </summary>
        private void NetInsightLogging()
        {
            // Sends one event for the save itself and one for the sort option, then one per option
            // that is turned on. Everything sits in one try, so the first failure ends the
            // logging; for example, a null SelectedSortOption throws on ToString and no later
            // events are sent. Logging failures never reach SaveTOA.
            try
            {
                //NetInsight - Track User clicking the Save TOA-specific changes button
                Instrumentation.Current.InstrumentLog(
                        InstrumentationHelper.PrepareInstrumentationData(InstrumentationFunctionality.TOA_SAVE_INSTRUMENTATION.ToString(),
                        InstrumentationCategory.TOASaveButtonSelected.ToString(),
                        InstrumentationEventSink.CallerType.ToString().Equals(OfficeAppType.WORD.ToString()) || InstrumentationEventSink.CallerType.ToString().Equals(OfficeAppType.OUTLOOK.ToString()) ? InstrumentationEventSink.CallerType.ToString() : OfficeAppType.OUTLOOK.ToString()));

                    //NetInsight - Track User selecting sorting rule
                    Instrumentation.Current.InstrumentLog(
                        InstrumentationHelper.PrepareInstrumentationData(InstrumentationFunctionality.TOA_SORT_INSTRUMENTATION.ToString(),
                        SelectedSortOption.ToString(),
                        InstrumentationEventSink.CallerType.ToString().Equals(OfficeAppType.WORD.ToString()) || InstrumentationEventSink.CallerType.ToString().Equals(OfficeAppType.OUTLOOK.ToString()) ? InstrumentationEventSink.CallerType.ToString() : OfficeAppType.OUTLOOK.ToString()));

                    // Only one layout is reported, checked in the order general purpose,
                    // jurisdiction, then cases and statutes; the custom layout sends no layout
                    // event.
                    if (IsGeneralPurposeTOALayout)
                        //NetInsight - Track User selecting use general purpose toa
                        Instrumentation.Current.InstrumentLog(
                            InstrumentationHelper.PrepareInstrumentationData(InstrumentationFunctionality.TOA_LAYOUT_INSTRUMENTATION.ToString(),
                                                                             InstrumentationCategory.TOAGeneralPurpose.ToString(),
                                                                             InstrumentationEventSink.CallerType.ToString().Equals(OfficeAppType.WORD.ToString()) || InstrumentationEventSink.CallerType.ToString().Equals(OfficeAppType.OUTLOOK.ToString()) ? InstrumentationEventSink.CallerType.ToString() : OfficeAppType.OUTLOOK.ToString()));
                    else if (IsJurisdictionTOALayout)
                        //NetInsight - Track User selecting use jurisdiction specific toa
                        Instrumentation.Current.InstrumentLog(
                            InstrumentationHelper.PrepareInstrumentationData(InstrumentationFunctionality.TOA_LAYOUT_INSTRUMENTATION.ToString(),
                                                                             InstrumentationCategory.TOAJurisdictionSpecific.ToString(),
                                                                             InstrumentationEventSink.CallerType.ToString().Equals(OfficeAppType.WORD.ToString()) || InstrumentationEventSink.CallerType.ToString().Equals(OfficeAppType.OUTLOOK.ToString()) ? InstrumentationEventSink.CallerType.ToString() : OfficeAppType.OUTLOOK.ToString()));
                    else if (IsCasesStatutesTOALayout)
                        //NetInsight - Track User selecting use cases and statutes toa
                        Instrumentation.Current.InstrumentLog(
                            InstrumentationHelper.PrepareInstrumentationData(InstrumentationFunctionality.TOA_LAYOUT_INSTRUMENTATION.ToString(),
                                                                             InstrumentationCategory.TOACasesAndStatutes.ToString(),
                                                                             InstrumentationEventSink.CallerType.ToString().Equals(OfficeAppType.WORD.ToString()) || InstrumentationEventSink.CallerType.ToString().Equals(OfficeAppType.OUTLOOK.ToString()) ? InstrumentationEventSink.CallerType.ToString() : OfficeAppType.OUTLOOK.ToString()));

                    // Read through the getter, so this is false unless the cases-and-statutes
                    // layout is on.
                    if (IsSeparateFederalAndStateCitations)
                        //NetInsight - Track User selecting checkbox separate citations by level of court
                        Instrumentation.Current.InstrumentLog(
                            InstrumentationHelper.PrepareInstrumentationData(InstrumentationFunctionality.TOA_LAYOUT_INSTRUMENTATION.ToString(),
                                                                             InstrumentationCategory.TOASepCitationsByLevelOfCourt.ToString(),
                                                                             InstrumentationEventSink.CallerType.ToString().Equals(OfficeAppType.WORD.ToString()) || InstrumentationEventSink.CallerType.ToString().Equals(OfficeAppType.OUTLOOK.ToString()) ? InstrumentationEventSink.CallerType.ToString() : OfficeAppType.OUTLOOK.ToString()));
                    if (IncludeCitationsInParentheticals)
                        //NetInsight - Track User selecting checkbox include citations in toa parentheticals
                        Instrumentation.Current.InstrumentLog(
                            InstrumentationHelper.PrepareInstrumentationData(InstrumentationFunctionality.TOA_CITES_INSTRUMENTATION.ToString(),
                                                                             InstrumentationCategory.TOAIncludeParentheticalCites.ToString(),
                                                                             InstrumentationEventSink.CallerType.ToString().Equals(OfficeAppType.WORD.ToString()) || InstrumentationEventSink.CallerType.ToString().Equals(OfficeAppType.OUTLOOK.ToString()) ? InstrumentationEventSink.CallerType.ToString() : OfficeAppType.OUTLOOK.ToString()));
                    if (IncludeParagraphNumbersTag)
                        //NetInsight - Track User selecting checkbox include paragraph number tag
                        Instrumentation.Current.InstrumentLog(
                            InstrumentationHelper.PrepareInstrumentationData(InstrumentationFunctionality.TOA_CITES_INSTRUMENTATION.ToString(),
                                                                             InstrumentationCategory.TOAExcludePageBreak.ToString(),
                                                                             InstrumentationEventSink.CallerType.ToString().Equals(OfficeAppType.WORD.ToString()) || InstrumentationEventSink.CallerType.ToString().Equals(OfficeAppType.OUTLOOK.ToString()) ? InstrumentationEventSink.CallerType.ToString() : OfficeAppType.OUTLOOK.ToString()));
                    if (IncludeRecordsCites)
                        //NetInsight - Track User selecting checkbox include records cites
                        Instrumentation.Current.InstrumentLog(
                            InstrumentationHelper.PrepareInstrumentationData(InstrumentationFunctionality.TOA_CITES_INSTRUMENTATION.ToString(),
                                                                             InstrumentationCategory.TOAIncludeRecordCites.ToString(),
                                                                             InstrumentationEventSink.CallerType.ToString().Equals(OfficeAppType.WORD.ToString()) || InstrumentationEventSink.CallerType.ToString().Equals(OfficeAppType.OUTLOOK.ToString()) ? InstrumentationEventSink.CallerType.ToString() : OfficeAppType.OUTLOOK.ToString()));

                    // The passim event carries the page threshold in an extra field formatted as
                    // wa_passimNum:<value>|. For example, the default threshold gives
                    // wa_passimNum:5|.
                    if (UsePassim)
                        //NetInsight - Track User selecting checkbox passim and value
                        Instrumentation.Current.InstrumentLog(
                            InstrumentationHelper.PrepareInstrumentationData(InstrumentationFunctionality.TOA_FORMAT_INSTRUMENTATION.ToString(),
                                                                             InstrumentationCategory.TOAIncludePassim.ToString(),
                                                                             InstrumentationEventSink.CallerType.ToString().Equals(OfficeAppType.WORD.ToString()) || InstrumentationEventSink.CallerType.ToString().Equals(OfficeAppType.OUTLOOK.ToString()) ? InstrumentationEventSink.CallerType.ToString() : OfficeAppType.OUTLOOK.ToString(),
                                                                             null, null, null, null, "wa_passimNum:" + PassimToaValue.ToString() + "|"));
                    if (PlacePartyNamesOnSeparateLines)
                        //NetInsight - Track User selecting checkbox place party names on separate line
                        Instrumentation.Current.InstrumentLog(
                            InstrumentationHelper.PrepareInstrumentationData(InstrumentationFunctionality.TOA_FORMAT_INSTRUMENTATION.ToString(),
                                                                             InstrumentationCategory.TOAPartyNameSeparateLines.ToString(),
                                                                             InstrumentationEventSink.CallerType.ToString().Equals(OfficeAppType.WORD.ToString()) || InstrumentationEventSink.CallerType.ToString().Equals(OfficeAppType.OUTLOOK.ToString()) ? InstrumentationEventSink.CallerType.ToString() : OfficeAppType.OUTLOOK.ToString()));
                

                
            }
            catch (Exception ex)
            {
                AddInTrace.WriteException(ex);
            }
        }

        /// <summary>
        /// Summary: Converts Preferences to XML String.
        /// </summary>
        public string ToXml()
        {
            // Builds a fixed shape that FromXml reads back. Layout radios go by id with a value
            // attribute, some flags are stored as element text and others as a value attribute,
            // and fonts are attributes on pageHeader, headings and entries. Booleans and decimals
            // come out as lowercase true/false and culture-independent numbers. A null sort
            // option, font name or heading name throws, since an XAttribute rejects null, while an
            // empty SelectedJurisdiction is fine as element text. Reading the properties here runs
            // their getters, including the global sync and the cases-layout clearing.
            return new XElement("tableofauthorities",
                                new XElement("radio", new XAttribute("id", "GenPurposeTOA"), new XAttribute("value", IsGeneralPurposeTOALayout)),
                                new XElement("radio", new XAttribute("id", "JurisdictionTOA"), new XAttribute("value", IsJurisdictionTOALayout)),
                                new XElement("radio", new XAttribute("id", "CasesStatutesTOA"), new XAttribute("value", IsCasesStatutesTOALayout)),
                                new XElement("radio", new XAttribute("id", "CustomTOA"), new XAttribute("value", IsCustomTOALayout)),
                                new XElement("separateFederalState", IsSeparateFederalAndStateCitations),
                                
                                new XElement("includeruleheading", new XAttribute("value", IsIncludeRuleHeading)),
                                new XElement("usepassim", UsePassim),
                                new XElement("passimPageReference", PassimToaValue),
                                new XElement("sortbytableofauthority", new XAttribute("title", SelectedSortOption), new XAttribute("value", SelectedSortOption), new XAttribute("RemoveModifiersFromSort", RemoveModifiersFromSort)),
                                new XElement("JurisdictionCourt", SelectedJurisdiction),
                                new XElement("includeCitationsInParentheticals", IncludeCitationsInParentheticals),
                                new XElement("includeParagraphNumbers", new XAttribute("value", IncludeParagraphNumbersTag)),
                                new XElement("includeRecordsCites", new XAttribute("value", IncludeRecordsCites)),
                                new XElement("mergetoaentries", new XAttribute("value", MergeStatutoryCitations)),
                                new XElement("partyNamesOnSeparateLines", PlacePartyNamesOnSeparateLines),
                                new XElement("includepagesheading", IncludePagesHeading),
                                new XElement("setpleadingline", SetPleadingLine),
                                new XElement("excludepagebreak", new XAttribute("value", ExcludePageBreak)),
                                new XElement("excludetoaheading", new XAttribute("value", ExcludeToaHeading)),
                                new XElement("donotresetpagenumber", new XAttribute("value", DoNotResetPageNumber)),
                                new XElement("pageHeader", new XAttribute("font", HeaderFontName), new XAttribute("fontSize", HeaderFontSize), new XAttribute("CenterHeader", CenterToaHeading), new XAttribute("bold", HeaderFontBold), new XAttribute("Underline", HeaderFontUnderline), new XAttribute("Italics", HeaderFontItalics), new XAttribute("headingName", HeadingName), new XAttribute("UpperCase", HeaderAllCaps)),
                                new XElement("headings", new XAttribute("font", HeadingFontName), new XAttribute("fontSize", HeadingFontSize), new XAttribute("CenterSubHeader", CenterToaSubHeadings), new XAttribute("bold", HeadingFontBold), new XAttribute("Underline", HeadingFontUnderline), new XAttribute("Italics", HeadingFontItalics), new XAttribute("UpperCase", CategoryHeadingAllCaps)),
                                new XElement("entries", new XAttribute("font", EntryFontName), new XAttribute("fontSize", EntryFontSize)),
                                new XElement("DontStandardizeMyCitation", new XAttribute("value", DontStandardizeMyCitation)),
                                new XElement("excludecitationsindocheading", new XAttribute("value", ExcludeCitationsInDocHeading.ToString().ToLower()))
                                ).ToString();
        }

        /// <summary>
        /// Converts XML String to Preferences.
        /// </summary>
        public void FromXml(string preferenceXml)
        {
            // Parse failures propagate to the caller; nothing is caught here or in the overload it
            // calls.
            XElement preferenceElement = XElement.Parse(preferenceXml);
            FromXml(preferenceElement);
        }

        /// <summary>
        /// Converts XML Element to Preferences.
        /// </summary>
        public void FromXml(XElement preferenceElement)
        {
            // The custom flag is set first, then the other three layouts through their gated
            // setters. If CustomLayoutVisibility is Visible, a layout read as true shows the
            // custom-layout prompt, and confirming it leaves that layout unchanged. There is no
            // try/catch, so any exception stops loading midway: earlier properties are updated and
            // later ones keep their old values.
            IsCustomTOALayout = RadioValueFromXml(preferenceElement, "CustomTOA");
            this.IsGeneralPurposeTOALayout = RadioValueFromXml(preferenceElement, "GenPurposeTOA");
            this.IsJurisdictionTOALayout = RadioValueFromXml(preferenceElement, "JurisdictionTOA");
            // The cases-and-statutes flag must be loaded before the separate-citations and
            // rule-heading flags below, because their getters clear them when this layout is off.
            this.IsCasesStatutesTOALayout = RadioValueFromXml(preferenceElement, "CasesStatutesTOA");

            // Missing elements are handled in two ways. Null checks like this one keep the current
            // value, while the XElementToBool calls below turn a missing element into false.
            XElement usePassim = preferenceElement.Element("usepassim");
            if (usePassim != null)
            {
                this.UsePassim = XElementToBool(usePassim);
            }
            XElement passElement = preferenceElement.Element("passimPageReference");
            if (passElement != null)
            {
                // Convert.ToInt32 throws on non-numeric text, which ends the load; an absent
                // element gives the default threshold of 5.
                this.PassimToaValue = Convert.ToInt32(passElement.Value);
            }
            else
            {
                this.PassimToaValue = 5;
            }
            // Read through XElementToBool, so a missing or malformed element turns the option off.
            this.IsSeparateFederalAndStateCitations = XElementToBool(preferenceElement.Element("separateFederalState"));
            this.IsIncludeRuleHeading = Helper.Preferences.Current.GetPreferencePropertyFlg("includeruleheading", preferenceElement, "tableofauthorities");
           
            XElement sortBy = preferenceElement.Element("sortbytableofauthority");
            if (sortBy != null)
            {
                XAttribute chLanguage = sortBy.Attribute("value");
                if (chLanguage != null)
                {
                    this.SelectedSortOption = chLanguage.Value;
                }
                // Convert.ToBoolean throws on text other than true or false. Unlike the TryParse
                // helpers, that aborts the rest of the load.
                chLanguage = sortBy.Attribute("RemoveModifiersFromSort");
                if (chLanguage != null)
                {
                    this.RemoveModifiersFromSort = Convert.ToBoolean(chLanguage.Value);
                }
            }

            // A thenbytableofauthority element, when present, overrides the sort option just read
            // from sortbytableofauthority; its value attribute is required.
            XElement thenBy = preferenceElement.Element("thenbytableofauthority");
            if (thenBy != null)
            {
                this.SelectedSortOption = thenBy.Attribute("value").Value;
            }
            

            // JurisdictionCourt is required: without it Element returns null and reading Value
            // throws, so nothing after this line is loaded.
            this.SelectedJurisdiction = preferenceElement.Element("JurisdictionCourt").Value;
            this.IncludeCitationsInParentheticals = XElementToBool(preferenceElement.Element("includeCitationsInParentheticals"));
            this.IncludeParagraphNumbersTag = Helper.Preferences.Current.GetPreferencePropertyFlg("includeParagraphNumbers", preferenceElement, "tableofauthorities");
            this.IncludeRecordsCites = Helper.Preferences.Current.GetPreferencePropertyFlg("includeRecordsCites", preferenceElement, "tableofauthorities");
            // Taken from the global preferences rather than from preferenceElement, so the flag
            // does not depend on which element is being loaded.
            ExcludeCitationsInDocHeading = Helper.Preferences.Current.ExcludeCitationsInDocHeading;
            XElement mergetoaentries = preferenceElement.Element("mergetoaentries");
            if (mergetoaentries != null)
            {
                XAttribute chStatutoryCitation = mergetoaentries.Attribute("value");
                if (chStatutoryCitation != null)
                {
                    // Same Convert.ToBoolean rule as RemoveModifiersFromSort; an absent element or
                    // attribute keeps the current value.
                    this.MergeStatutoryCitations = Convert.ToBoolean(chStatutoryCitation.Value);
                }
            }
            this.PlacePartyNamesOnSeparateLines = XElementToBool(preferenceElement.Element("partyNamesOnSeparateLines"));
            this.IncludePagesHeading = XElementToBool(preferenceElement.Element("includepagesheading"));
            this.SetPleadingLine = XElementToBool(preferenceElement.Element("setpleadingline"));
            ExcludeToaHeading = Helper.Preferences.Current.GetPreferencePropertyFlg("excludetoaheading", preferenceElement, "tableofauthorities");
            ExcludePageBreak = Helper.Preferences.Current.GetPreferencePropertyFlg("excludepagebreak", preferenceElement, "tableofauthorities");
            DoNotResetPageNumber = Helper.Preferences.Current.GetPreferencePropertyFlg("donotresetpagenumber", preferenceElement, "tableofauthorities");
            XElement pageHeader = preferenceElement.Element("pageHeader");
            if (pageHeader != null)
            {
                // Each header attribute is optional and overwrites its property only when present;
                // the others keep whatever they held before.
                XAttribute chAttr = pageHeader.Attribute("font");
                if (chAttr != null)
                {
                    this.HeaderFontName = chAttr.Value;
                }
                chAttr = pageHeader.Attribute("fontSize");
                if (chAttr != null)
                {
                    // Font sizes are written to the backing fields, not through the setters.
                    // Loading therefore skips ValidateFontSize and its message boxes and raises no
                    // change for the size. An unparsable size throws.
                    this._headerFontSize = Convert.ToDecimal(chAttr.Value);
                }
                chAttr = pageHeader.Attribute("CenterHeader");
                if (chAttr != null)
                {
                    this.CenterToaHeading = XAttributeToBool(chAttr);
                }
                chAttr = pageHeader.Attribute("bold");
                if (chAttr != null)
                {
                    this.HeaderFontBold = XAttributeToBool(chAttr);
                }
                chAttr = pageHeader.Attribute("Underline");
                if (chAttr != null)
                {
                    this.HeaderFontUnderline = XAttributeToBool(chAttr);
                }
                chAttr = pageHeader.Attribute("Italics");
                if (chAttr != null)
                {
                    this.HeaderFontItalics = XAttributeToBool(chAttr);
                }
                XAttribute chUpperCase = pageHeader.Attribute("UpperCase");
                if (chUpperCase != null)
                {
                    this.HeaderAllCaps = XAttributeToBool(chUpperCase);
                }
                // A header without a headingName attribute falls back to the default heading text
                // from resources.
                XAttribute chHeadingName = pageHeader.Attribute("headingName");
                if (chHeadingName != null)
                {
                    this.HeadingName = chHeadingName.Value;
                }
                else
                {
                    this.HeadingName = Resources.TOADefaultHeading;
                }
            }
            else
            {
                // With no pageHeader element, every header option is reset to the resource
                // defaults: bold on and all other styling off.
                this.HeaderFontName = Resources.TOADefaultFontName;
                this._headerFontSize = Convert.ToDecimal(Resources.TOADefaultFontSize);
                this.HeadingName = Resources.TOADefaultHeading;
                this.HeaderFontBold = true;
                this.HeaderFontUnderline = false;
                this.HeaderFontItalics = false;
                this.CenterToaHeading = false;
                this.HeaderAllCaps = false;
            }

            XElement tblheadings = preferenceElement.Element("headings");
            if (tblheadings != null)
            {
                XAttribute chAttr = tblheadings.Attribute("font");
                if (chAttr != null)
                {
                    this.HeadingFontName = chAttr.Value;
                }
                chAttr = tblheadings.Attribute("fontSize");
                if (chAttr != null)
                {
                    this._headingFontSize = Convert.ToDecimal(chAttr.Value);
                }
                chAttr = tblheadings.Attribute("CenterSubHeader");
                if (chAttr != null)
                {
                    this.CenterToaSubHeadings = XAttributeToBool(chAttr);
                }
                chAttr = tblheadings.Attribute("bold");
                if (chAttr != null)
                {
                    this.HeadingFontBold = XAttributeToBool(chAttr);
                }
                chAttr = tblheadings.Attribute("Underline");
                if (chAttr != null)
                {
                    this.HeadingFontUnderline = XAttributeToBool(chAttr);
                }
                chAttr = tblheadings.Attribute("Italics");
                if (chAttr != null)
                {
                    this.HeadingFontItalics = XAttributeToBool(chAttr);
                }
                XAttribute chUpperCase = tblheadings.Attribute("UpperCase");
                if (chUpperCase != null)
                {
                    this.CategoryHeadingAllCaps = XAttributeToBool(chUpperCase);
                }
            }
            else
            {
                // When the headings element is absent, the category headings get the same resource
                // defaults.
                this.HeadingFontName = Resources.TOADefaultFontName;
                this._headingFontSize = Convert.ToDecimal(Resources.TOADefaultFontSize);
                this.HeadingFontBold = true;
                this.HeadingFontUnderline = false;
                this.HeadingFontItalics = false;
                this.CenterToaSubHeadings = false;
                this.CategoryHeadingAllCaps = false;
            }

            XElement entries = preferenceElement.Element("entries");
            if (entries != null)
            {
                // Once entries exists, both attributes are required; a missing one makes Value
                // throw.
                EntryFontName = entries.Attribute("font").Value;
                _entryFontSize = Convert.ToDecimal(entries.Attribute("fontSize").Value);
            }
            else
            {
                EntryFontName = Resources.TOADefaultFontName;
                _entryFontSize = Convert.ToDecimal(Resources.TOADefaultFontSize);
            }
            // Loaded last. The setter also moves SelectedAutoCorrectOption to the matching option,
            // so the two stay in step; a missing element or attribute leaves both as they were.
            XElement donotStandardizeCitation = preferenceElement.Element("DontStandardizeMyCitation");
            if (donotStandardizeCitation != null)
            {
                XAttribute chAttr = donotStandardizeCitation.Attribute("value");
                if (chAttr != null)
                {
                    this.DontStandardizeMyCitation = Convert.ToBoolean(chAttr.Value);
                }
            }
        }

        /// <summary>
        /// To get value for respective preference.
        /// </summary>
        /// <param name="preferenceElement">preference element</param>
        /// <param name="elementId">preference id</param>
        /// <returns></returns>
        private static bool RadioValueFromXml(XElement preferenceElement, string elementId)
        {
            // Takes the first radio child whose id matches. A missing radio, or a missing or
            // unparsable value attribute, yields false. Every radio examined must carry an id
            // attribute, or the filter throws.
            bool radioValue = false;
            var radioElement = preferenceElement.Elements("radio").Where(a => a.Attribute("id").Value == elementId).FirstOrDefault();
            if (radioElement != null)
            {
                radioValue = XAttributeToBool(radioElement.Attribute("value"));
            }
            return radioValue;
        }

        /// <summary>
        /// To convert XELement To Bool.
        /// </summary>
        /// <param name="element">element to be checked</param>
        private static bool XElementToBool(XElement element)
        {
            // Boolean.TryParse accepts true and false in any letter case with surrounding
            // whitespace. Anything else, such as "1" or "yes", gives false, as does a missing
            // element.
            bool result = false;
            if (element != null)
            {
                Boolean.TryParse(element.Value, out result);
                return result;
            }
            return result;
        }

        /// <summary>
        /// To convert XAtribute to Bool.
        /// </summary>
        /// <param name="attribute">attribute to be checked</param>
        private static bool XAttributeToBool(XAttribute attribute)
        {
            // Same rules as XElementToBool, applied to an attribute's text.
            bool result = false;
            if (attribute != null)
            {
                Boolean.TryParse(attribute.Value, out result);
                return result;
            }
            return result;
        }

        /// <summary>
        /// To Check custom layout warning if there is a change in any other TOA preferences, when Custom layout is choosen.
        /// </summary>
        /// <param name="value">value to be checked</param>
        private bool CheckCustomLayoutChange(bool value)
        {
            // Confirmation is needed only to turn an option on while the custom layout panel is
            // shown. Turning an option off, or any change while the panel is collapsed, passes
            // straight through.
            if (this.CustomLayoutVisibility == System.Windows.Visibility.Visible)
            {
                if (value == true)
                {
                    // Button1 is the first button of the Yes/No pair. Choosing it selects the
                    // custom layout, clears IsRestoreDefaultContinue and returns false, so the
                    // calling setter drops its new value. The other answer returns true and the
                    // change goes ahead.
                    if (CustomMessageBox.Show(CommonFunctions.GetFromResource("TOACustomLayoutChangeMsg"), "Telbeno® for Microsoft® Office", CustomMessageButtons.YesNo, CustomMessageIcons.Question) == CustomMessageReturn.Button1)
                    {
                        IsRestoreDefaultContinue = false;
                        IsCustomTOALayout = true;
                        return false;
                    }
                }
            }
            return true;
        }

        /// <summary>
        /// Validates Font Size for the value entered.
        /// </summary>
        /// <param name="fontSizeText">value to be checked</param>
        public bool ValidateFontSize(string fontSizeText)
        {
            // The pattern needs at least one digit, optionally followed by a dot and exactly one
            // more digit. For example, 12 and 10.5 match, while 10.25, -3 and 1e2 do not.
            Regex regex = new Regex(@"^\d+(\.\d)?$");
            if (regex.IsMatch(fontSizeText))
            {
                double result;
                if (Double.TryParse(fontSizeText, out result))
                {
                    // The accepted range is 1 to 1638 inclusive; 0.5 and 1638.1 match the pattern
                    // but are rejected here with a warning.
                    if (result < 1 || result > 1638)
                    {
                        MessageBox.Show("The number must be between 1 and 1638.", CommonFunctions.GetFromResource("ZalsaRenCaption"), MessageBoxButton.OK, MessageBoxImage.Warning);
                        return false;
                    }
                }
            }
            else
            {
                // Text that fails the pattern gets a different warning. Both failures return
                // false, and the font size setters then restore the previous size.
                MessageBox.Show("This is not a valid number", CommonFunctions.GetFromResource("ZalsaRenCaption"), MessageBoxButton.OK, MessageBoxImage.Warning);
                return false;
            }
            return true;
        }

        /// <summary>
        /// Sends Open Citaion Format Tab Event.
        /// </summary>
        public void OpenCitationFormatTab()
        {
            // Raised with a null sender and null arguments; with no subscribers the call does
            // nothing.
            if (OnCiteOpenClicked != null)
            {
                OnCiteOpenClicked(null, null);
            }
        }
    }
}
