using System;
using System.Net;
using System.IO;
using System.Web.Script.Serialization;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Xml.Linq;

using Telbeno.Zalsatia.Logger;
using Telbeno.Zalsatia.Common;
using Telbeno.Zalsatia.Diagnostics.Service;
using Telbeno.Zalsatia.Helper;
namespace Telbeno.Zalsatia.Preferences.ViewModel
{
  /// <summary>
  /// ViewModel class for Forms and Modules preferences
  /// </summary>
  public class FormsViewModel : WorkSpaceViewModel
  {
    /// <summary>
    /// Lpa form modules set by user.
    /// </summary>
    private ObservableCollection<XElement> m_selectedFormsModulesLPA;

    /// <summary>
    /// All lpa form modules.
    /// </summary>
    public IEnumerable<XElement> FormsModulesLPA { get; set; }

    /// <summary>
    /// Gets the user selectedforms and modules
    /// </summary>
    [SuppressMessage("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
    public ObservableCollection<XElement> SelectedFormsModulesLPA
    {
      get
      {
        return m_selectedFormsModulesLPA;
      }
      private set
      {
        m_selectedFormsModulesLPA = value;
      }
    }



    /// <summary>
    /// Gets or sets a value indicating whether Forms and Modules couldbe retrieved from securit service.
    /// </summary>
    public bool IsLoading { get; set; }

    /// <summary>
    /// Constructor for Forms and Modules
    /// </summary>
    public FormsViewModel(XElement mainConfigElement)
    {
      try
      {
        OfficeConfigElement = mainConfigElement;

        /// Set as true and it will set to false when source binding completed.
        IsLoading = true;

        // The URL is lowercased in full, path included. Any exception from this point is caught by
        // the outer handler, which leaves FormsModulesLPA and the selection null.
        HttpWebRequest request = (HttpWebRequest)WebRequest.Create(new Uri(TelbenoConfiguration.TelbenoConfigurationInstance.GetSingleValue("LCADomainUrl").ToLower() + "/lpa/ModuleInfo"));
        request.Method = "GET";

        // Setting LPA tokens.
        string[] lpaToken = CommonFunctions.GetLPATokens(CommonFunctions.GetRememberCookie(CookieHelper.GetUriCookieContainer(new Uri(TelbenoConfiguration.TelbenoConfigurationInstance.GetSingleValue("CookieDomainUrl")))));

        Instrumentation.Current.InstrumentLog(InstrumentationHelper.PrepareInstrumentationData(InstrumentationFunctionality.CitationFormat.ToString(),
                                              InstrumentationCategory.PreferencesForms.ToString(), InstrumentationEventSink.CallerType.ToString().Equals(OfficeAppType.Word.ToString()) ||
                                              InstrumentationEventSink.CallerType.ToString().Equals(OfficeAppType.PowerPoint.ToString()) ? InstrumentationEventSink.CallerType.ToString() : OfficeAppType.Word.ToString(), null, null, null,null, null));

        request.Accept = "application/atom+xml";
        // The token array must have at least three entries. Index 0 is sent as the request header,
        // 1 as the application header and 2 as the session header.
        request.Headers.Add("X-LN-Session", lpaToken[2]);
        request.Headers.Add("X-LN-Application", lpaToken[1]);
        request.Headers.Add("X-LN-Request", lpaToken[0]);
        request.AutomaticDecompression = DecompressionMethods.GZip | DecompressionMethods.Deflate;
        request.ContentLength = 0;
        string forms = string.Empty;

        // A failed or non-OK response leaves forms empty, and the empty string is then passed to
        // Deserialize.
        try
        {
          using (HttpWebResponse webResponse = (HttpWebResponse)request.GetResponse())
          {
            if (webResponse.StatusCode == HttpStatusCode.OK)
            {
              using (StreamReader sr = new StreamReader(webResponse.GetResponseStream()))
              {
                if (sr != null)
                {
                  forms = sr.ReadToEnd();
                }
              }
            }
          }
        }
        catch (Exception exc)
        {
          AddInTrace.WriteException(exc);
        }

        JavaScriptSerializer oJS = new JavaScriptSerializer();
        // The service must return a flat JSON object of string keys and string values. The key
        // becomes the module value and the value becomes its display text.
        Dictionary<string, string> formsFromService = oJS.Deserialize<Dictionary<string, string>>(forms);

        // construct xml from this response
        XElement xmlElements = new XElement("practiceadvice");
        foreach (KeyValuePair<string, string> element in formsFromService)
        {
          if (!string.IsNullOrEmpty(element.Value))
          {
            XElement checkboxElement = new XElement("checkbox", new XAttribute("name", "module"), new XAttribute("value", element.Key), element.Value);
            // Entries with empty text, and the LpaHome entry, are never offered as modules.
            if (checkboxElement.Attribute("value").Value != "LpaHome")
            {
              xmlElements.Add(checkboxElement);
            }
          }
        }

        /// Create structure for user prefernce
        m_selectedFormsModulesLPA = new ObservableCollection<XElement>();

        /// LPA form modules from the module info service.
        FormsModulesLPA = xmlElements.Elements("checkbox");

        // Checking for user preferences.
        if (OfficeConfigElement.Element("preferences")
          .Elements("lpaformsmodules").Any())
        {
          ObservableCollection<XElement> userSelectedModules = new ObservableCollection<XElement>(
                                                              OfficeConfigElement.Element("preferences")
                                                                                 .Element("lpaformsmodules")
                                                                                 .Elements("checkbox"));

          XElement existingFormsModuleLPA = null;
          foreach (XElement item in userSelectedModules)
          {
            // Finding the old preference in the existing list of lpa form modules.
            existingFormsModuleLPA = FormsModulesLPA.FirstOrDefault(elem => elem.Value.Equals(item.Value));
            if (existingFormsModuleLPA != null)
            {
              // Marked the user prefenrce as checked.
              m_selectedFormsModulesLPA.Add(existingFormsModuleLPA);
            }
          }
        }
        else
        {
          // With no saved preference, every module starts out selected.
          foreach (XElement formModule in FormsModulesLPA)
          {
            m_selectedFormsModulesLPA.Add(formModule);
          }
        }
      }
      catch (Exception exc)
      {
        AddInTrace.WriteException(exc);
      }
    }

    /// <summary>
    /// Save preferences related to Forms and Modules
    /// </summary>
    /// <param name="userPreferences">        
    /// "UserPreferences";
    /// </param>
    /// <returns>
    /// true when Save succeed.
    /// </returns>    
    internal override bool SaveSettings(XElement userPreferences)
    {
      try
      {
        if (userPreferences == null)
        {
          return false;
        }

        // Modules were never loaded, so the stored module list is kept as it is.
        if (SelectedFormsModulesLPA == null)
        {
          return true;
        }

        if (userPreferences.Elements("lpaformsmodules").Any())
        {
          userPreferences.Element("lpaformsmodules").Remove();
        }

        // If SaveLPAFormsModules returns null, Parse throws and the save returns false after the
        // old element has already been removed.
        userPreferences.Add(XElement.Parse(SaveLPAFormsModules()));

        return true;
      }
      catch (Exception exc)
      {
        AddInTrace.WriteException(exc);
        return false;
      }
    }

    /// <summary>
    /// Get the forms and modules in xml format.
    /// </summary>
    /// <returns>FormsModuleLpa as xml</returns>
    public string SaveLPAFormsModules()
    {
      try
      {
        return ToXml("lpaformsmodules",
                               SelectedFormsModulesLPA);
      }
      catch (Exception exc)
      {
        AddInTrace.WriteException(exc);
        return null;
      }
    }

    /// <summary>
    /// Convert user preferences to XML
    /// </summary>
    /// <param name="preferenceName">Preference name.</param>
    /// <param name="preferenceItems">Preference items.</param>
    /// <returns>Preference Xml</returns>
    public static string ToXml(string preferenceName, ObservableCollection<XElement> preferenceItems)
    {
      // The selected elements are added to the new parent, which copies any element that already
      // has a parent, so the service list is left unchanged.
      return new XElement(preferenceName, preferenceItems).ToString();
    }
  }
}
