/*
 * Backs the get-cited-documents preferences pane. The constructor copies six settings from the
 * merged configuration's preferences/getciteddocs section into bindable properties. SaveSettings
 * writes them back as a fresh getciteddocs child of the user preferences element. ToXml writes the
 * properties under the same element names the constructor reads, so a save followed by a reload
 * brings every value back unchanged. SaveGCD sits between the two: it produces the XML string and
 * keeps a parsed copy in GCDPreferences, while four read-only visibility properties are worked out
 * from the configured adaptation on each read.
 */
namespace Telbeno.Zalsatia.Preferences.ViewModel
{
    using System;
    using System.Collections.Generic;
    using System.Xml.Linq;
    using Telbeno.Zalsatia.Logger;
    using Telbeno.Zalsatia.Helper;
    using Telbeno.Zalsatia.Common;
    using Telbeno.Zalsatia.Diagnostics.Service;

    /// <summary>
    /// This pane is responsible for handling interactions between view and data for Getcitedview.xaml
    /// </summary>
    internal class GetCitedViewModel : WorkSpaceViewModel
    {
        /// <summary>
        /// Gets Show negative signals property
        /// </summary>
        private bool _showNegativeSignalsOnly;
        public bool ShowNegativeSignalsOnly
        {
            get
            {
                return _showNegativeSignalsOnly;
            }
            set
            {
                _showNegativeSignalsOnly = value;
                OnPropertyChanged("ShowNegativeSignalsOnly");
            }
        }
        private bool _donotshowSignals;

        /// <summary>
        /// Gets Show/DoNot Show Signals Property
        /// </summary>
        public bool GCDShowSignals
        {
            // The field stores the inverse. Its default of false therefore means signals are shown
            // when no donotshowsignalsGCD entry exists.
            get { return !_donotshowSignals; }
            set
            {
                _donotshowSignals = !value;
                OnPropertyChanged("GCDShowSignals");
            }
        }
        private bool _includeSignalParentheticalsinGCD;
        /// <summary>
        /// Gets Include Signal Parentheical Property
        /// </summary>
        public bool IncludeSignalParentheicalGCD
        {
            get
            {
                return _includeSignalParentheticalsinGCD;
            }
            set
            {
                _includeSignalParentheticalsinGCD = value;
                OnPropertyChanged("IncludeSignalParentheicalGCD");
            }
        }

        /// <summary>
        /// /// Gets Separete Signal &amp; Parentheical in GCD Property
        /// </summary>
        private bool _separateParentheticalCiteinGCD;
        public bool SeparateParentheticalCiteinGCD
        {
            get
            {
                return _separateParentheticalCiteinGCD;
            }
            set
            {
                _separateParentheticalCiteinGCD = value;
                OnPropertyChanged("SeparateParentheticalCiteinGCD");
            }
        }

        private string options;
        public string Options
        {
            get
            {
                return options;
            }
            set
            {
                options = value;
                OnPropertyChanged("Options");
            }
        }

        /// <summary>
        /// These back the four visibility getters below. Each getter overwrites its field on every
        /// read, so a field only holds the last computed result.
        /// </summary>
        private bool _isParenteticalVisible;
        private bool _isParenteticalVisibleCaseBase;
        private bool _isParenteticalVisibleforGCD;
        private bool _isParenteticalVisibleforCases;

        /// <summary>
        /// GetCitedViewModel
        /// </summary>
        public GetCitedViewModel(XElement mergedConfigElement)
        {
            // Any exception is logged in the catch and leaves every property not yet assigned at
            // its default. This includes a NullReferenceException from a missing preferences,
            // getciteddocs or defaultformat element.
            try
            {
                this.OfficeConfigElement = mergedConfigElement;

                // The section is loaded only when the Preferences helper reports default get-cited
                // settings. Otherwise every property keeps its field default, with Options null
                // and IncludeHyperlinksinDoc true.
                if (Preferences.Current.DefaultGetCitedDocs != null)
                {
                    // Unlike the optional flags below, defaultformat is read without a presence
                    // check, so its absence stops all the loading that follows.
                    Options = OfficeConfigElement.Element("preferences").Element("getciteddocs").Element("defaultformat").Attribute("value").Value;

                    // Each optional flag is parsed only if its element exists. Convert.ToBoolean
                    // accepts "true" or "false" in any case, and any other text throws
                    // FormatException into the catch.
                    if (OfficeConfigElement.Element("preferences").Element("getciteddocs").Element("includesignalparentheticalsinGCD") != null)
                    {
                        IncludeSignalParentheicalGCD = Convert.ToBoolean(OfficeConfigElement.Element("preferences").Element("getciteddocs").Element("includesignalparentheticalsinGCD").Attribute("value").Value);
                    }

                    if (OfficeConfigElement.Element("preferences").Element("getciteddocs").Element("includeHyperlinkinGCD") != null)
                    {
                        IncludeHyperlinksinDoc = Convert.ToBoolean(OfficeConfigElement.Element("preferences").Element("getciteddocs").Element("includeHyperlinkinGCD").Attribute("value").Value);
                    }

                    // This flag comes through the Preferences helper's get-cited section rather
                    // than from the merged element the other settings use.
                    SeparateParentheticalCiteinGCD = Preferences.Current.GetPreferencePropertyFlg("separateparentheticalciteinGCD", Preferences.Current.GetCitedDocsElement, "getciteddocs");

                    if (OfficeConfigElement.Element("preferences").Element("getciteddocs").Element("onlyshownegativesignalsGCD") != null)
                    {
                        ShowNegativeSignalsOnly = Convert.ToBoolean(OfficeConfigElement.Element("preferences").Element("getciteddocs").Element("onlyshownegativesignalsGCD").Attribute("value").Value);
                    }

                    if (OfficeConfigElement.Element("preferences").Element("getciteddocs").Element("donotshowsignalsGCD") != null)
                    {
                        // The value is negated here and again by the setter, so the field ends up
                        // equal to the XML value. For example, donotshowsignalsGCD="true" gives
                        // GCDShowSignals false and _donotshowSignals true.
                        GCDShowSignals = !(Convert.ToBoolean(OfficeConfigElement.Element("preferences").Element("getciteddocs").Element("donotshowsignalsGCD").Attribute("value").Value));
                    }
                }
            }
            catch (Exception ex)
            {
                AddInTrace.WriteException(ex);
            }

        }

        /// <summary>
        /// Saving the Get Cited Preferences.
        /// </summary>
        /// <param name="userPreferences"></param>
        /// <returns></returns>
        internal override bool SaveSettings(XElement userPreferences)
        {
            try
            {
                // A null target returns false without logging the click or writing anything.
                if (userPreferences == null)
                    return false;

                // Logs the save click. The caller type is passed through when it is Word or
                // PowerPoint and reported as Word otherwise. The current Options text is attached,
                // so a null Options throws before the old section is touched and the method
                // returns false.
                Instrumentation.Current.InstrumentLog(InstrumentationHelper.PrepareInstrumentationData(Common.InstrumentationFunctionality.ZALSATIA_Plugin_Preferences.ToString(),
                               Common.InstrumentationCategory.GCDPreferenceUpdateClick.ToString(),
                               (InstrumentationEventSink.CallerType.ToString().Equals(Telbeno.Zalsatia.Common.OfficeAppType.ZALSATIA_Word.ToString()) || InstrumentationEventSink.CallerType.ToString().Equals(Telbeno.Zalsatia.Common.OfficeAppType.ZALSATIA_PowerPoint.ToString()))
                               ? InstrumentationEventSink.CallerType.ToString() : Telbeno.Zalsatia.Common.OfficeAppType.ZALSATIA_Word.ToString(),
                               null, null, null, null, options.ToString()));

                // Removing the existing getciteddocs child before adding keeps a single such
                // section. The replacement is appended as the last child.
                if (userPreferences.Element("getciteddocs") != null)
                    userPreferences.Element("getciteddocs").Remove();
                // If serialising fails, SaveGCD returns null and XElement.Parse throws. The catch
                // then returns false, with the old section already removed.
                userPreferences.Add(XElement.Parse(SaveGCD()));
                return true;
            }
            catch (Exception ex)
            {
                AddInTrace.WriteException(ex);
                return false;
            }
        }
        public XElement GCDPreferences { get; set; }
        /// <summary>
        /// Availability of IncludeParentheticalsTOA control
        /// </summary>
        public bool IsParenteticalVisible
        {
            get
            {
                // True only under the guided citation adaptation. Because it is worked out on
                // every read, a change of adaptation shows the next time the view asks.
                _isParenteticalVisible = TelbenoConfiguration.TelbenoConfigurationInstance.Adaptation.Equals(TelbenoAdaptation.ADAPT_GUIDED_CITATION);
                return _isParenteticalVisible;
            }
        }
        /// <summary>
        /// Availability of GetCitedParenthicalsVisible control
        /// </summary>
        public bool IsParenteticalVisibleCaseBase
        {
            get
            {
                // True for the Quantum or consumer adaptation; IsParenteticalVisibleforCases
                // applies the same test.
                _isParenteticalVisibleCaseBase = TelbenoConfiguration.TelbenoConfigurationInstance.Adaptation.Equals(TelbenoAdaptation.ADAPT_LN_ZALSATIA_QUANTUM) || TelbenoConfiguration.TelbenoConfigurationInstance.Adaptation.Equals(TelbenoAdaptation.ADAPT_LN_ZALSATIA_CONSUMER);
                return _isParenteticalVisibleCaseBase;
            }
        }
        /// <summary>
        /// Availability of GetCitedParenthicalsVisible GCD control
        /// </summary>
        public bool IsParenteticalVisibleforGCD
        {
            get
            {
                // True for the guided citation or ECD adaptation.
                _isParenteticalVisibleforGCD = TelbenoConfiguration.TelbenoConfigurationInstance.Adaptation.Equals(TelbenoAdaptation.ADAPT_GUIDED_CITATION) || TelbenoConfiguration.TelbenoConfigurationInstance.Adaptation.Equals(TelbenoAdaptation.ADAPT_ECD);
                return _isParenteticalVisibleforGCD;
            }
        }

        /// <summary>
        /// Availability of GetCitedParenthicalsVisible Cases control
        /// </summary>
        public bool IsParenteticalVisibleforCases
        {
            get
            {
                _isParenteticalVisibleforCases = TelbenoConfiguration.TelbenoConfigurationInstance.Adaptation.Equals(TelbenoAdaptation.ADAPT_LN_ZALSATIA_QUANTUM) || TelbenoConfiguration.TelbenoConfigurationInstance.Adaptation.Equals(TelbenoAdaptation.ADAPT_LN_ZALSATIA_CONSUMER);
                return _isParenteticalVisibleforCases;
            }
        }

        /// <summary>
        /// Include Hyperlinks in GCD
        /// </summary>
        private bool includeHyperlinksinDoc = true;
        /// <summary>
        /// Defaults to true, and a configuration without an includeHyperlinkinGCD element leaves it
        /// that way. The setter raises no PropertyChanged, so a bound control is not told when the
        /// value changes.
        /// </summary>
        public bool IncludeHyperlinksinDoc
        {
            get
            {
                return includeHyperlinksinDoc;
            }
            set
            {
                includeHyperlinksinDoc = value;
            }
        }

        public string SaveGCD()
        {
            try
            {
                // The parsed copy is cached in GCDPreferences. The string itself is returned so
                // SaveSettings can parse it into its own element.
                string xmldata = ToXml();
                if (!string.IsNullOrEmpty(xmldata))
                {
                    GCDPreferences = XElement.Parse(xmldata);
                }
                return xmldata;
            }
            catch (Exception ex)
            {
                AddInTrace.WriteException(ex);
                // Null tells the caller serialising failed; GCDPreferences keeps whatever it held
                // before.
                return null;
            }
        }

        public string ToXml()
        {
            // Writes six children in a fixed order, with bools as "true"/"false" that
            // Convert.ToBoolean reads back. donotshowsignalsGCD stores the negation of
            // GCDShowSignals, matching the double negation in the constructor. A null Options
            // makes the XAttribute constructor throw ArgumentNullException.
            XElement root = new XElement("getciteddocs",
                                          new XElement("defaultformat", new XAttribute("value", this.Options)),
                                          new XElement("includesignalparentheticalsinGCD", new XAttribute("value", this.IncludeSignalParentheicalGCD)),
                                          new XElement("includeHyperlinkinGCD", new XAttribute("value", this.IncludeHyperlinksinDoc)),
                                          new XElement("separateparentheticalciteinGCD", new XAttribute("value", this.SeparateParentheticalCiteinGCD)),
                                          new XElement("onlyshownegativesignalsGCD", new XAttribute("value", this.ShowNegativeSignalsOnly)),
                                          new XElement("donotshowsignalsGCD", new XAttribute("value", !this.GCDShowSignals)));
            return root.ToString();
        }
    }
}
