/*
 * Backs the link-to-cites preferences pane. The constructor fills five flags from the merged
 * configuration and from the Preferences helper's link-to-cites section. SaveSettings replaces the
 * user preferences' linktocites child with XML that ToXml builds under the same element names, so
 * saved values reload unchanged. Two Visibility properties control optional parts of the view: one
 * depends on the user's entitlements and the other on the configured adaptation.
 */
namespace Telbeno.Zalsatia.Preferences.ViewModel
{
    using System;
    using System.Xml.Linq;
    using System.Windows;

    using Telbeno.Zalsatia.Common;
    using Telbeno.Zalsatia.Logger;
    using Telbeno.Zalsatia.Helper;
    using Telbeno.Zalsatia.Diagnostics.Service;

    /// <summary>
    /// This pane is responsible for handling interactions between view and data for LinkToCitesView.xaml
    /// </summary>
    internal class LinkToCitesViewModel : WorkSpaceViewModel
    {
        private bool _includeSignalParentheticalsinLinkToCite;
        public bool IncludeSignalParentheicalLinkToCite
        {
            get
            {
                return _includeSignalParentheticalsinLinkToCite;
            }
            set
            {
                _includeSignalParentheticalsinLinkToCite = value;
                OnPropertyChanged("IncludeSignalParentheicalLinkToCite");
            }
        }

        private bool _separateParentheticalCiteinLinkToCite;
        public bool SeparateParentheticalCiteinLinkToCite
        {
            get
            {
                return _separateParentheticalCiteinLinkToCite;
            }
            set
            {
                _separateParentheticalCiteinLinkToCite = value;
                OnPropertyChanged("SeparateParentheticalCiteinLinkToCite");
            }
        }

        private bool _doNotLinkCiteWithOutFulldoc;
        public bool DoNotLinkCiteWithOutFulldoc
        {
            get
            {
                return _doNotLinkCiteWithOutFulldoc;
            }
            set
            {
                _doNotLinkCiteWithOutFulldoc = value;
                OnPropertyChanged("DoNotLinkCiteWithOutFulldoc");
            }
        }

        private bool _createHyperlinksInToa;
        public bool CreateLtcHyperlinksInToa
        {
            get
            {
                return _createHyperlinksInToa;
            }
            set
            {
                _createHyperlinksInToa = value;
                OnPropertyChanged("CreateLtcHyperlinksInToa");
            }
        }

        /// <summary>
        /// Stays collapsed unless the constructor finds both the DocTools and TableOfAuthorities
        /// entitlements.
        /// </summary>
        private System.Windows.Visibility _ltcHyperlinksInToaVisibility = Visibility.Collapsed;
        public System.Windows.Visibility LtcHyperlinksInToaVisibility
        {
            get
            {
                return _ltcHyperlinksInToaVisibility;
            }
            set
            {
                _ltcHyperlinksInToaVisibility = value;
                OnPropertyChanged("LtcHyperlinksInToaVisibility");
            }
        }

        private bool createLinksonCaseCitations;
        public bool CreateLinksonCaseCitations
        {
            get
            {
                return createLinksonCaseCitations;
            }
            set
            {
                createLinksonCaseCitations = value;
                OnPropertyChanged("CreateLinksonCaseCitations");
            }
        }

        private Visibility ltconCaseCitesVisibility = Visibility.Collapsed;
        public System.Windows.Visibility LtconCaseCitesVisibility
        {
            get
            {
                // Once the guided citation adaptation is seen, the field stays Visible, because
                // this getter never sets it back to Collapsed. Other adaptations leave it
                // collapsed.
                if (TelbenoConfiguration.TelbenoConfigurationInstance.Adaptation == TelbenoAdaptation.ADAPT_GUIDED_CITATION)
                {
                    ltconCaseCitesVisibility = Visibility.Visible;
                }
                return ltconCaseCitesVisibility;
            }
        }
        public LinkToCitesViewModel(XElement mergedConfigElement)
        {
            try
            {
                this.OfficeConfigElement = mergedConfigElement;
                // Nothing is loaded unless the Preferences helper reports default link-to-cite
                // settings. In that case all flags stay false and both visibilities stay
                // collapsed.
                if (Preferences.Current.DefaultLinkToCites != null)
                {
                    // This is read from the merged element with no presence checks. A missing
                    // preferences, linktocites or includesignalparentheticalsinLTC element, or
                    // text that is not a boolean, throws into the catch. That skips the remaining
                    // flags and the entitlement check.
                    IncludeSignalParentheicalLinkToCite = Convert.ToBoolean(OfficeConfigElement.Element("preferences").Element("linktocites").Element("includesignalparentheticalsinLTC").Attribute("value").Value);

                    // The other four flags come through the Preferences helper, using the element
                    // names ToXml writes.
                    SeparateParentheticalCiteinLinkToCite = Preferences.Current.GetPreferencePropertyFlg("separateparentheticalciteinlinktocite", Preferences.Current.LinkToCitesElement, "linktocites");
                    DoNotLinkCiteWithOutFulldoc = Preferences.Current.GetPreferencePropertyFlg("donotlinkcitewithoutfulldoc", Preferences.Current.LinkToCitesElement, "linktocites");
                    CreateLtcHyperlinksInToa = Preferences.Current.GetPreferencePropertyFlg("createltchyperlinksintoa", Preferences.Current.LinkToCitesElement, "linktocites");
                    CreateLinksonCaseCitations = Preferences.Current.GetPreferencePropertyFlg("createlinksoncasecites", Preferences.Current.LinkToCitesElement, "linktocites");


                    // Both entitlements are required. The TOA hyperlink flag is still loaded and
                    // saved while its control stays hidden.
                    if (Preferences.Current.TelbenoUserEntitlement.DocTools && Preferences.Current.TelbenoUserEntitlement.TableOfAuthorities)
                    {
                        LtcHyperlinksInToaVisibility = Visibility.Visible;
                    }
                }
            }
            catch (Exception ex)
            {
                AddInTrace.WriteException(ex);
            }
        }

        /// <summary>
        /// Saving the Link To Cite Preferences.
        /// </summary>
        /// <param name="userPreferences"></param>
        /// <returns></returns>
        internal override bool SaveSettings(XElement userPreferences)
        {
            try
            {
                // A null target returns false before the click is logged.
                if (userPreferences == null)
                    return false;
                // The caller type is reported as Word unless it is Word or PowerPoint. Unlike the
                // get-cited pane, no option text is attached.
                Instrumentation.Current.InstrumentLog(InstrumentationHelper.PrepareInstrumentationData(Common.InstrumentationFunctionality.ZALSATIA_Plugin_Preferences.ToString(),
                               Common.InstrumentationCategory.LTCPreferenceUpdateClick.ToString(),
                               (InstrumentationEventSink.CallerType.ToString().Equals(Telbeno.Zalsatia.Common.OfficeAppType.ZALSATIA_Word.ToString()) || InstrumentationEventSink.CallerType.ToString().Equals(Telbeno.Zalsatia.Common.OfficeAppType.ZALSATIA_PowerPoint.ToString()))
                               ? InstrumentationEventSink.CallerType.ToString() : Telbeno.Zalsatia.Common.OfficeAppType.ZALSATIA_Word.ToString(),
                               null, null, null, null, null));
               // Removing before adding leaves exactly one linktocites section, appended as the
               // last child. If SaveLinkToCite returns null, Parse throws and the method returns
               // false with the old section already gone.
               if (userPreferences.Element("linktocites") != null)
                    userPreferences.Element("linktocites").Remove();
                userPreferences.Add(XElement.Parse(SaveLinkToCite()));
                return true;
            }
            catch (Exception ex)
            {
                AddInTrace.WriteException(ex);
                return false;
            }
        }

        public XElement LinkToCitePreferences { get; set; }

        public string SaveLinkToCite()
        {
            try
            {
                // The parsed copy is cached in LinkToCitePreferences while the string goes back to
                // the caller; null signals a failure.
                string xmldata = this.ToXml();
                if (!string.IsNullOrEmpty(xmldata))
                {
                    LinkToCitePreferences = XElement.Parse(xmldata);
                }
                return xmldata;
            }
            catch (Exception ex)
            {
                AddInTrace.WriteException(ex);
                return null;
            }
        }

        public string ToXml()
        {
            // Writes five children in a fixed order, with bools as "true"/"false" that
            // Convert.ToBoolean reads back.
            XElement root = new XElement("linktocites",
                                          new XElement("includesignalparentheticalsinLTC", new XAttribute("value", this.IncludeSignalParentheicalLinkToCite)),
                                          new XElement("separateparentheticalciteinlinktocite", new XAttribute("value", this.SeparateParentheticalCiteinLinkToCite)),
                                          new XElement("donotlinkcitewithoutfulldoc", new XAttribute("value", this.DoNotLinkCiteWithOutFulldoc)),
                                          new XElement("createltchyperlinksintoa", new XAttribute("value", this.CreateLtcHyperlinksInToa)),
                                          new XElement("createlinksoncasecites", new XAttribute("value", this.CreateLinksonCaseCitations)));
            return root.ToString();
        }
    }
}
