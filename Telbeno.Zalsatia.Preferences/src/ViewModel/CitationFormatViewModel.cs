using System;
using System.Linq;
using System.Xml.Linq;
using System.Xml.XPath;

using Telbeno.Zalsatia.Common;
using Telbeno.Zalsatia.Diagnostics.Service;
using Telbeno.Zalsatia.Helper;
using Telbeno.Zalsatia.Logger;

namespace Telbeno.Zalsatia.Preferences.ViewModel
{
  using Preferences = Telbeno.Zalsatia.Helper.Preferences;

  /// <summary>
  /// View Model for CitationFormatViewModel preference
  /// </summary>
  public class CitationFormatViewModel : WorkSpaceViewModel
  {
    /// <summary>
    /// Gets and Sets the value of the Underline text of Radio button selected by the user as default citation format.
    /// </summary>
    public string Underline
    {
      get;
      set;
    }

    /// <summary>
    /// Gets and Sets the value of Italicized text of Radio button selected by the user as default citation format.
    /// </summary>
    public string Italicized
    {
      get;
      set;
    }

    /// <summary>
    /// Title for the citation format options
    /// </summary>
    public string CitationFormatTitle
    {
      get;
      set;
    }

    /// <summary>
    /// Alternative message to be shown when 'Use Id in Citation' is not selected in preferences.
    /// </summary>
    public string CitationFormatNotIdText
    {
      get;
      set;
    }

    /// <summary>
    /// Message to be shown when if Shepard's signal is not provided while looking Shepardizing a long form citation.
    /// </summary>
    public string CcfShepSignalText
    {
      get;
      set;
    }

    /// <summary>
    /// Holds the value of Citation format selected by the user.
    /// </summary>
    XElement m_DefaultFormat;

    /// <summary>
    /// Holds the citation format's xml from configuration.
    /// </summary>
    XElement m_CitationFormatFromConfig;

    /// <summary>
    /// Holds the value to identify if long form citation to be used.
    /// </summary>
    bool m_UseIdInShortFormCitation;

    /// <summary>
    /// Holds the value of case name, italicized/underline.
    /// </summary>
    string m_CaseNameId;

    /// <summary>
    /// Holds value of whether user want to show the spacing suggestion immediately after case name in reporter.Default value is true i.e. user wants to see spacing suggestion.
    /// </summary>
    bool _doNotSuggestSpacinginBBReporter;

    /// <summary>
    /// Holds the value to identify if Spacing selection is enabled if Bluebook citation format is selected.
    /// </summary>
    bool _isEnabledSuggestSpacinginBBReporter;

    /// <summary>
    /// Holds value of whether user wants to Shepardize a citation format in the format of citation in cookies or converts the format to signal appropriate format.
    /// </summary>
    bool _ccfWithShepSignal;

    /// <summary>
    /// Holds value of whether Case Names should be Bold.
    /// </summary>
    bool _makePartyNamesBold;

    /// <summary>
    /// Holds value of ‘Exclude Citations in Document Heading' custom setting.
    /// </summary>
    bool _excludeCitationsInDocHeading;

    /// <summary>
    /// Holds value of whether Citations To Be Excluded In Quotes
    /// </summary>
    bool _excludeCiteInQuotes;


    /// <summary>
    /// Gets or sets the default citation format
    /// </summary>
    public XElement DefaultFormat
    {
      get
      {
        return m_DefaultFormat;
      }
      set
      {
        // Only a non-null value is stored, yet the instrumentation log and the change notice below
        // still run for null.
        if (value != null)
        {
          m_DefaultFormat = value;

          // The flag is read from the matching defaultformat in OfficeConfigElement, not from the
          // assigned element. The match is on its "value" attribute, so the config must hold a
          // defaultformat whose value equals the selected one.
          if (m_DefaultFormat.Attribute("isUnderlineEnabled") != null)
          {
            IsUnderlineEnabled = Convert.ToBoolean(
                                       OfficeConfigElement.Descendants("defaultformat")
                                                 .Where(node => node.Attribute("value").Value ==
                                                                DefaultFormat.Attribute("value").Value)
                                                 .FirstOrDefault().Attribute("isUnderlineEnabled").Value);
          }
        }

        Instrumentation.Current.InstrumentLog(InstrumentationHelper.PrepareInstrumentationData(InstrumentationFunctionality.CitationFormat.ToString(),
                                                InstrumentationCategory.DefaultFormatFP.ToString(), OfficeAppType.Word.ToString(), null, null, null, null, null));

        OnPropertyChanged("DefaultFormat");
      }
    }

    /// <summary>
    /// Counter used to log the case name selection only once.
    /// </summary>
    int cutRedundantLogs = 1;

    /// <summary>
    /// Holds the value to check Underline is enabled.
    /// </summary>    
    bool isUnderlineEnabled = true;

    /// <summary>
    /// Gets or sets the value to check Underline is enabled.
    /// </summary>
    public bool IsUnderlineEnabled
    {
      get
      {
        return isUnderlineEnabled;
      }
      set
      {
        isUnderlineEnabled = value;

        // When underline is turned off, the case name style moves to the radio whose value is
        // "Italicized". Such a radio must exist in OfficeConfigElement.
        if (!isUnderlineEnabled)
        {
          CaseNameId = OfficeConfigElement.Descendants("radio")
                                          .Where(node => node.Attribute("value").Value == "Italicized")
                                          .FirstOrDefault().Attribute("id").Value;
        }

        OnPropertyChanged("IsUnderlineEnabled");
      }
    }

    /// <summary>
    /// Gets or sets the value to identify whether long form citation to be used.
    /// </summary>
    public bool UseIdInShortFormCitation
    {
      get
      {
        return m_UseIdInShortFormCitation;
      }
      set
      {
        m_UseIdInShortFormCitation = value;

        // A call from CheckCiteFormatSuggestionDialog is logged as Word; any other caller is
        // logged under its own caller type.
        if (InstrumentationEventSink.CallerType.ToString().Equals("CheckCiteFormatSuggestionDialog"))
        {
          Instrumentation.Current.InstrumentLog(InstrumentationHelper.PrepareInstrumentationData(InstrumentationFunctionality.CitationFormat.ToString(),
                                              InstrumentationCategory.UseIdInShortFormCitationFP.ToString(), OfficeAppType.Word.ToString(), null, null, null, null, null));
        }
        else
        {
          Instrumentation.Current.InstrumentLog(InstrumentationHelper.PrepareInstrumentationData(InstrumentationFunctionality.CitationFormat.ToString(),
                                              InstrumentationCategory.UseIdInShortFormCitationFP.ToString(), InstrumentationEventSink.CallerType.ToString(), null, null, null, null, null));
        }
      }
    }

    /// <summary>
    /// Gets or sets the value of whether user want to show the spacing suggestion immediately after case name in reporter
    /// </summary>
    public bool DoNotSuggestSpacinginBBReporter
    {
      get
      {
        return _doNotSuggestSpacinginBBReporter;
      }
      set
      {
        _doNotSuggestSpacinginBBReporter = value;
        OnPropertyChanged("DoNotSuggestSpacinginBBReporter");
      }
    }


    /// <summary>
    /// Gets or sets the value to identify if Spacing selection is enabled if Bluebook citation format is selected.
    /// </summary>
    public bool IsEnabledSuggestSpacinginBBReporter
    {
      get
      {
        return _isEnabledSuggestSpacinginBBReporter;
      }
      set
      {
        _isEnabledSuggestSpacinginBBReporter = value;
        OnPropertyChanged("IsEnabledSuggestSpacinginBBReporter");
      }
    }

    /// <summary>
    /// Gets or sets the value whether user want to Shepardize a citation format in the format of citation in cookies
    /// or converts the format to signal appropriate format.
    /// </summary>
    public bool CcfWithShepSignal
    {
      get
      {
        return _ccfWithShepSignal;
      }
      set
      {
        _ccfWithShepSignal = value;
      }
    }

    /// <summary>
    /// Gets or sets the value of whether Case Names should be Bold.
    /// </summary>
    public bool MakePartyNameBold
    {
      get
      {
        return _makePartyNamesBold;
      }
      set
      {
        _makePartyNamesBold = value;
      }
    }

    /// <summary>
    /// Gets or sets the value whether Citations to be excluded in the quotes.
    /// </summary>
    public bool ExcludeCiteInQuotes
    {
      get
      {
        return _excludeCiteInQuotes;
      }
      set
      {
        _excludeCiteInQuotes = value;
      }
    }

    /// <summary>
    /// Gets or sets a value indicating whether ‘Exclude Citations in Document Heading’ custom setting
    /// </summary>
    public bool ExcludeCitationsInDocHeading
    {
      get
      {
        // The getter reads from the stored preferences, and only does so when a tableofauthorities
        // element exists, so the shared value wins over the field.
        if (Preferences.Current.UserPreferencesElement.Element("tableofauthorities") != null)
        {
          if (!Preferences.Current.ExcludeCitesinDocHeading.Equals(_excludeCitationsInDocHeading))
          {
            _excludeCitationsInDocHeading = Preferences.Current.ExcludeCitesinDocHeading;
          }
        }
        return _excludeCitationsInDocHeading;
      }
      set
      {
        _excludeCitationsInDocHeading = value;
        // The field is always updated, but the shared preference is written only when
        // tableofauthorities exists and the value differs.
        if (Preferences.Current.UserPreferencesElement.Element("tableofauthorities") != null)
        {
          if (!Preferences.Current.ExcludeCitesinDocHeading.Equals(value))
          {
            Preferences.Current.ExcludeCitesinDocHeading = value;
          }
        }
        OnPropertyChanged("ExcludeCitationsInDocHeading");
      }
    }

    /// <summary>
    /// Gets characters to be replaced by Radio buttons in CitationFormatNote element.
    /// </summary>
    public XElement CitationFormatNote
    {
      get;
      set;
    }

    /// <summary>
    ///  Gets the XElement to indicate subTitle element.
    /// </summary>
    public XElement CitationFormatSubTitle
    {
      get;
      set;
    }

    /// <summary>
    /// Gets the XElement to indicate Title for CaseNameId Element.
    /// </summary>
    public XElement CaseNameHeading
    {
      get;
      set;
    }

    /// <summary>
    /// Gets the XElement to show format.
    /// </summary>
    public XElement CitationFormatText
    {
      get;
      set;
    }

    /// <summary>
    /// Gets the Case name id in CaseNameHeading element like italics or underline.
    /// </summary>
    public string CaseNameId
    {
      get
      {
        return m_CaseNameId;
      }
      set
      {
        // A null or empty id is ignored, but the log and the change notice still fire.
        if (!string.IsNullOrEmpty(value))
        {
          m_CaseNameId = value;
        }

        // The counter starts at 1 and is raised after the first log, so the case name selection is
        // logged once for each instance.
        if (cutRedundantLogs == 1)
        {
          Instrumentation.Current.InstrumentLog(InstrumentationHelper.PrepareInstrumentationData(InstrumentationFunctionality.CitationFormat.ToString(),
                                              InstrumentationCategory.CaseNameFP.ToString(), OfficeAppType.Word.ToString(), null, null, null, null, null));

          cutRedundantLogs++;
        }

        OnPropertyChanged("CaseNameId");
      }
    }

    /// <summary>
    /// Gets all the citation formats from configuration.
    /// </summary>
    public System.Collections.Generic.IEnumerable<XElement> DefaultFormats
    {
      get
      {
        if (OfficeConfigElement != null)
        {
          // This returns null rather than an empty sequence when no config element is set, so
          // callers must check for null.
          return OfficeConfigElement.XPathSelectElements("citationformat/defaultformats/defaultformat");
        }

        return null;
      }
    }

    /// <summary>
    /// Gets Citation Format from configuration
    /// </summary>
    public XElement CitationFormatFromConfig
    {
      get
      {
        return m_CitationFormatFromConfig;
      }
    }

    /// <summary>
    /// Constructer for Citation View
    /// </summary>
    public CitationFormatViewModel(XElement mainConfigElement)
    {
      try
      {
        OfficeConfigElement = mainConfigElement;
        XAttribute attribute = null;

        if (Preferences.Current.DefaultCitationFormat != null && Preferences.Current.DefaultCitationFormat.HasValue)
        {
          // The match ignores case. Setting DefaultFormat here also drives IsUnderlineEnabled and
          // may switch CaseNameId to italic.
          DefaultFormat = OfficeConfigElement.Descendants("defaultformat").Where(
          node => node.Attribute("value").Value.ToUpper() == Preferences.Current.DefaultCitationFormat.Value.ToUpper())
                                              .FirstOrDefault();
        }

        if (Preferences.Current.UseIdInShortFormCitation != null)
        {
          attribute = Preferences.Current.UseIdInShortFormCitation.Attribute("value");

          if (attribute != null)
          {
            if (!bool.TryParse(attribute.Value, out m_UseIdInShortFormCitation))
            {
              m_UseIdInShortFormCitation = false;
            }

            // The stored value is inverted: the saved attribute holds the opposite of
            // UseIdInShortFormCitation, and SaveSettings inverts it again on write. For example, a
            // stored "true" gives false here, and an unparsable value gives true.
            m_UseIdInShortFormCitation = !m_UseIdInShortFormCitation;
          }
        }

        if (Preferences.Current.MakePartyNameBold != null)
        {
          attribute = Preferences.Current.MakePartyNameBold.Attribute("value");

          if (attribute != null)
          {
            Boolean makePartyNameBold = false;
            // An unparsable value leaves the bold flag at its default of false.
            if (Boolean.TryParse(attribute.Value, out makePartyNameBold))
            {
              _makePartyNamesBold = makePartyNameBold;
            }
          }
        }

        _ccfWithShepSignal = Preferences.Current.CCFShepSignalFlag;

        _excludeCiteInQuotes = Preferences.Current.ExcludeCiteinQuoteFlag;

        // This goes through the property setter, so it also writes back to Preferences.Current and
        // raises the change notice.
        ExcludeCitationsInDocHeading = Preferences.Current.ExcludeCitationsInDocHeading;

        if (Preferences.Current.ConfigDocument != null)
        {
          m_CitationFormatFromConfig = Preferences.Current.ConfigDocument.XPathSelectElement("configuration/citationformat");
        }

        if (m_CitationFormatFromConfig != null)
        {
          // The order of the radio elements matters: the first is taken as the underline text and
          // the second as the italic text. ElementAt throws if fewer than two are present.
          Underline = m_CitationFormatFromConfig.Elements("radio").ElementAt(0).Value;
          Italicized = m_CitationFormatFromConfig.Elements("radio").ElementAt(1).Value;

          CitationFormatTitle = m_CitationFormatFromConfig.Element("title").Value;
          CitationFormatNotIdText = Resources.CitationFormatNotIdText;
          CcfShepSignalText = Resources.CcfShepSignalText;

          if (Preferences.Current.CaseName != null)
          {
            attribute = Preferences.Current.CaseName.Attribute("value");

            if (attribute != null)
            {
              // When no radio matches the stored case name, no id is taken from the preference.
              XElement e = m_CitationFormatFromConfig.Descendants("radio").FirstOrDefault(element =>
                                      element.Attribute("value").Value.ToUpper() == attribute.Value.ToUpper());

              if (e != null)
              {
                attribute = e.Attribute("id");

                // An id already set by the IsUnderlineEnabled setter (the italic fallback) is not
                // overwritten.
                if (attribute != null && string.IsNullOrEmpty(m_CaseNameId))
                {
                  m_CaseNameId = attribute.Value;
                }
              }
            }
          }

          // The p ids are fixed slots in the config: 1 is the subtitle, 2 the note, 3 the case
          // name heading and 4 the format text.
          CitationFormatNote = m_CitationFormatFromConfig.XPathSelectElement("p[@id='2']");
          CitationFormatSubTitle = m_CitationFormatFromConfig.XPathSelectElement("p[@id='1']");
          CaseNameHeading = m_CitationFormatFromConfig.XPathSelectElement("p[@id='3']");
          CitationFormatText = m_CitationFormatFromConfig.XPathSelectElement("p[@id='4']");
        }

        DoNotSuggestSpacinginBBReporter = Preferences.Current.DoNotSuggestSpacinginBBReporter;
        // Spacing suggestions can only be changed when the selected format's value is exactly
        // "Bluebook", compared case-sensitively.
        if ((DefaultFormat != null &&
          !string.IsNullOrEmpty(DefaultFormat.Attribute("value").Value) &&
          DefaultFormat.Attribute("value").Value == "Bluebook"))
        {
          IsEnabledSuggestSpacinginBBReporter = true;
        }
        else
        {
          IsEnabledSuggestSpacinginBBReporter = false;
        }

      }
      catch (Exception exc)
      {
        AddInTrace.WriteException(exc);
      }
    }

    /// <summary>
    /// Save the user preferences related to Citation Format to LocalAppData.
    /// </summary>
    /// <param name="userPreferences">        
    /// "UserPreferences";
    /// </param>
    /// <returns>
    /// true when Save succeed.
    /// </returns>    
    internal override bool SaveSettings(XElement userPreferences)
    {
      XAttribute attribute = null;

      try
      {
        if (DefaultFormat != null)
        {
          // Updating the selected update format in user preferences.
          XElement element = userPreferences.XPathSelectElement("citationformat/defaultformat");

          if (element != null)
          {
            if (DefaultFormat != null)
            {
              // The whole element is replaced by the selected config element, so every attribute
              // it has is saved with it.
              element.ReplaceWith(DefaultFormat);
            }
          }
        }

        XElement useIdInShortFormCitation = userPreferences.XPathSelectElement("citationformat/useIdInShortFormatCitation");

        if (useIdInShortFormCitation != null)
        {
          attribute = useIdInShortFormCitation.Attribute("value");

          if (attribute != null)
          {
            // This is inverted to match the stored meaning that the constructor reads.
            attribute.Value = (!UseIdInShortFormCitation).ToString();
          }
        }

        XElement stripCcf = userPreferences.XPathSelectElement("citationformat/CCFWithShepSignal");

        if (stripCcf != null)
        {
          attribute = stripCcf.Attribute("value");

          if (attribute != null)
          {
            attribute.Value = _ccfWithShepSignal.ToString();
          }
        }
        else
        {
          XElement stripCCFElement = new XElement("CCFWithShepSignal", new XAttribute("value",_ccfWithShepSignal));
          // A missing element is created, which assumes a citationformat element exists. Without
          // one, Add throws and the save returns false.
          userPreferences.XPathSelectElement("citationformat").Add(stripCCFElement);
        }

        XElement excludeCiteinQuotes = userPreferences.XPathSelectElement("citationformat/excludeciteinquotes");

        if (excludeCiteinQuotes != null)
        {
          attribute = excludeCiteinQuotes.Attribute("value");

          if (attribute != null)
          {
            attribute.Value = _excludeCiteInQuotes.ToString();
          }
        }
        else
        {
          XElement excludeCiteinQuotesElement = new XElement("excludeciteinquotes", new XAttribute("value", _excludeCiteInQuotes));
          userPreferences.XPathSelectElement("citationformat").Add(excludeCiteinQuotesElement);
        }

        XElement doNotSuggestSpacinginBBReporter = userPreferences.XPathSelectElement("citationformat/ignorespacingsuggestioninreporter");

        if (doNotSuggestSpacinginBBReporter != null)
        {
          attribute = doNotSuggestSpacinginBBReporter.Attribute("value");

          if (attribute != null)
          {
            attribute.Value = DoNotSuggestSpacinginBBReporter.ToString();
          }
        }
        else
        {
          XElement doNotSuggestSpacinginBBReporterElement = new XElement("ignorespacingsuggestioninreporter", new XAttribute("value", DoNotSuggestSpacinginBBReporter));
          userPreferences.XPathSelectElement("citationformat").Add(doNotSuggestSpacinginBBReporterElement);
        }

        XElement partyNameInBold = userPreferences.XPathSelectElement("citationformat/PartyNameInBold");

        if (partyNameInBold != null)
        {
          attribute = partyNameInBold.Attribute("value");

          if (attribute != null)
          {
            attribute.Value = _makePartyNamesBold.ToString();
          }
        }
        else
        {
          XElement partyNameInBoldElement = new XElement("PartyNameInBold", new XAttribute("value", _makePartyNamesBold.ToString()));
          userPreferences.XPathSelectElement("citationformat").Add(partyNameInBoldElement);
        }

        XElement caseName = userPreferences.XPathSelectElement("citationformat/caseName");

        if (caseName != null && !string.IsNullOrEmpty(CaseNameId) && m_CitationFormatFromConfig != null)
        {
          attribute = caseName.Attribute("value");

          if (attribute != null)
          {
            // The id match ignores case. First throws when no radio has this id, which fails the
            // save.
            XElement element = m_CitationFormatFromConfig.Descendants("radio").First(
             element1 => element1.Attribute("id").Value.ToUpper() == CaseNameId.ToUpper());

            if (element != null)
            {
              XAttribute xAttribute = element.Attribute("value");
              if (xAttribute != null)
              {
                attribute.Value = xAttribute.Value;
              }
            }
          }
        }

        XElement tableOfAuthorities = userPreferences.Element("tableofauthorities");
        // When tableofauthorities is absent, this setting is not written.
        if (tableOfAuthorities != null && tableOfAuthorities.Element("excludecitationsindocheading") != null)
        {
          tableOfAuthorities.Element("excludecitationsindocheading").SetAttributeValue(
              "value", ExcludeCitationsInDocHeading.ToString().ToLower());
        }
        else if (tableOfAuthorities != null)
        {
          tableOfAuthorities.Add(new XElement("excludecitationsindocheading",
                               new XAttribute("value", ExcludeCitationsInDocHeading.ToString().ToLower())));
        }

        return true;
      }
      catch (Exception exc)
      {
        AddInTrace.WriteException(exc);
        return false;
      }
    }
  }
}
