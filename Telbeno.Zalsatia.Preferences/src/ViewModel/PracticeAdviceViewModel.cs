using System.Collections.ObjectModel;

using System;

using System.Windows;

using System.Xml.Linq;


using Telbeno.Zalsatia.Logger;

using System.Windows.Input;

using System.Collections.Generic;

using System.Linq;

using Telbeno.Zalsatia.Helper;

using Telbeno.Zalsatia.Common;

using Telbeno.Zalsatia.Diagnostics.Service;
using System.Web.Script.Serialization;
using System.Net;
using System.IO;

namespace Telbeno.Zalsatia.Preferences.ViewModel
{
    /// <summary>

    /// Holds functionality for the view of the management of the Telbeno Practice Advice preferences.

    /// </summary>

    /// <seealso cref="ViewModel.WorkSpaceViewModel" />

    public class PracticeAdviceViewModel : WorkSpaceViewModel
    {


        /// <summary>

        /// Practice Advice Modules Collection.

        /// </summary>

        public IEnumerable<XElement> PracticeAdviceModules { get; set; }

        private ObservableCollection<XElement> m_selectedPracticeAdviceModules;

        /// <summary>

        /// Selected Practice Advice Modules Collection.

        /// </summary>

        public ObservableCollection<XElement> SelectedPracticeAdviceModules
        {
            get { return m_selectedPracticeAdviceModules; }
            private set { m_selectedPracticeAdviceModules = value; }
        }

        /// <summary>

        /// Gets or sets a value indicating whether this instance is loading.

        /// </summary>

        /// <value>

        /// <c>true</c> if this instance is loading; otherwise, <c>false</c>.

        /// </value>

        public Boolean IsLoading { get; set; }

        /// <summary>

        /// Initializes a new instance of the <see cref="PracticeAdviceViewModel"/> class.

        /// </summary>

        /// <param name="mainConfigElement">The main configuration element.</param>

        public PracticeAdviceViewModel(XElement mainConfigElement)
        {
            try
            {
                // The element must be stored before the request so that a failure in the web call
                // still leaves the view model holding its configuration.
                OfficeConfigElement = mainConfigElement;
                this.IsLoading = true;
                HttpWebRequest req = (HttpWebRequest)HttpWebRequest.Create(new Uri(TelbenoConfiguration.TelbenoConfigurationInstance.GetSingleValue("LCADomainUrl").ToLower() + "/lpa/ModuleInfo"));
                req.Method = "GET";

                // The remember cookie is split into tokens and indexes 0 to 2 are sent as request
                // headers below; a cookie with fewer parts throws here and the outer catch leaves
                // the module lists null.
                string[] tokens = CommonFunctions.GetLPATokens(CommonFunctions.GetRememberCookie(CookieHelper.GetUriCookieContainer(new Uri(TelbenoConfiguration.TelbenoConfigurationInstance.GetSingleValue("CookieDomainUrl")))));

               // The caller type is logged as-is only for Word or PowerPoint; any other caller is
               // recorded as Word.
               Instrumentation.Current.InstrumentLog(InstrumentationHelper.PrepareInstrumentationData(InstrumentationFunctionality.Switch_App_Opened.ToString(), InstrumentationCategory.Contents.ToString(), InstrumentationEventSink.CallerType.ToString().Equals(OfficeAppType.OFFICE_WORD.ToString()) || InstrumentationEventSink.CallerType.ToString().Equals(OfficeAppType.OFFICE_POWERPOINT.ToString())?(InstrumentationEventSink.CallerType.ToString()):(OfficeAppType.OFFICE_WORD.ToString())));


                req.Accept = "application/atom+xml";
                req.ContentType = "application/json; charset=utf-8";
                req.Headers.Add("X-LN-Session", tokens[2]);
                req.Headers.Add("X-LN-Application", tokens[1]);
                req.Headers.Add("X-LN-Request", tokens[0]);
                req.AutomaticDecompression = DecompressionMethods.GZip | DecompressionMethods.Deflate;
                req.ContentLength = 0;

                // Stays empty when the request fails or the status is not OK, so the deserializer
                // below gets an empty string.
                string jsonRequest = string.Empty;

                // to retrieve LPA settings from service
                try
                {
                    using (System.Net.HttpWebResponse resp = (HttpWebResponse)req.GetResponse())
                    {
                        if (resp.StatusCode == HttpStatusCode.OK)
                        {
                            using (StreamReader sr = new StreamReader(resp.GetResponseStream()))
                            {
                                if (sr != null)
                                    jsonRequest = sr.ReadToEnd();
                            }
                        }
                    }
                }
                catch (WebException ex)
                {
                    Telbeno.Zalsatia.Logger.AddInTrace.WriteException(ex);
                }

                JavaScriptSerializer js = new JavaScriptSerializer();
                // The body is expected to be a flat JSON object of module key to display text;
                // nested values make this throw and the outer catch skips the rest of the setup.
                var modules = js.Deserialize<Dictionary<string, string>>(jsonRequest);

                // Create xml to load in listbox.
                XElement practiceAdviceModules = new XElement("practiceadvice");
                // If the deserializer returns null for an empty body, this loop throws and both
                // module lists stay unset.
                foreach (KeyValuePair<string, string> modulesPair in modules)
                {
                    // Modules with an empty display text are dropped, so they can never be listed
                    // or selected.
                    if (!string.IsNullOrEmpty(modulesPair.Value))
                    {
                        XElement modulefinal = new XElement("checkbox",
                            new XAttribute("name", "module"),
                            new XAttribute("value", modulesPair.Key),
                            modulesPair.Value
                            );
                       // LpaHome is excluded from the choices, so it never appears in the list or
                       // the saved selection.
                       if (modulefinal.Attribute("value").Value != "LpaHome")
                           practiceAdviceModules.Add(modulefinal);
                    }
                }

                m_selectedPracticeAdviceModules = new ObservableCollection<XElement>();

                // This is a deferred query over the built element, so each enumeration walks the
                // checkbox children again.
                PracticeAdviceModules = practiceAdviceModules.Elements("checkbox");

                //Add modules into selected modules list (text are same as listed in xml)
                if (OfficeConfigElement.Element("preferences").Elements("practiceadvicemodules").Any())
                {

                    // Assumes a preferences element exists; without it, the Any call above throws
                    // a null reference and the outer catch ends setup.
                    ObservableCollection<XElement> selectedAdviceModule = new ObservableCollection<XElement>(OfficeConfigElement.Element("preferences").Element("practiceadvicemodules").Elements("checkbox")); ;
                     
                    XElement selectedElem = null;
                    foreach (var item in selectedAdviceModule)
                    {
                        // Saved choices are matched by display text, not by key, so a module whose
                        // text changes on the service drops out of the selection; saved entries
                        // that match nothing are ignored.
                        selectedElem = PracticeAdviceModules.FirstOrDefault(elem => elem.Value.Equals(item.Value));
                        if (selectedElem != null)
                        {
                            // The same element instance from the available list is added, so the
                            // list box can match selected items by reference.
                            m_selectedPracticeAdviceModules.Add(selectedElem);
                        }
                    }
                }
                else
                {
                    // With no saved preference, every available module starts selected.
                    foreach (var item in PracticeAdviceModules)
                    {
                        m_selectedPracticeAdviceModules.Add(item);
                    }
                }

            }
            catch (Exception e)
            {
                AddInTrace.WriteException(e);
            }

        }

        /// <summary>

        /// Saves the view control settings.

        /// </summary>

        /// <param name="userPreferences">The user preferences.</param>

        internal override bool SaveSettings(XElement userPreferences)
        {
            try
            {

                // A null argument returns false without changing anything.
                if (userPreferences != null)
                {
                    // Modules were not loaded, so the saved selection is kept as it is.
                    if (SelectedPracticeAdviceModules == null)
                        return true;

                    //Save selected modules as :
                    // <preferences>
                    //  <practiceadvicemodules>
                    //      <checkbox value=""></checkbox>
                    //      <checkbox value=""></checkbox>
                    //      .........
                    //      .........
                    //      <checkbox value=""></checkbox>
                    //  </practiceadvicemodules>
                    // </preferences>
                    if (userPreferences.Elements("practiceadvicemodules").Any())
                    {
                        // Only the first existing block is removed, then a fresh one is appended;
                        // more than one existing block would leave older copies behind.
                        userPreferences.Element("practiceadvicemodules").Remove();
                    }


                    // If SavePracticeAdviceModules returns null, Parse throws and the catch makes
                    // this return false.
                    userPreferences.Add(XElement.Parse(SavePracticeAdviceModules()));
                    return true;
                  
                }
            }
            catch (Exception e)
            {
                AddInTrace.WriteException(e);
                
            }
            return false;
        }

        /// <summary>

        /// Gets the practice advice preferences.

        /// </summary>

        /// <value>

        /// The practice advice preferences.

        /// </value>

        public XElement PracticeAdvicePreferences { get; set; }

       

        /// <summary>

        /// Saves checked modules in the preference xml file.

        /// </summary>

        public string SavePracticeAdviceModules()
        {
            try
            {
                // get selected modules
                string xmlString = ToXml();

                if (!String.IsNullOrEmpty(xmlString))
                {
                    // Keeps a parsed copy of the last saved selection alongside the returned
                    // string.
                    PracticeAdvicePreferences = XElement.Parse(xmlString);
                }

                return xmlString;


            }
            catch (Exception e)
            {
                AddInTrace.WriteException(e);

                return null;
            }
        }

        /// <summary>

        /// Converts the selected modules to XML string.

        /// </summary>

        /// <returns>XML representation of the selected modules</returns>

        public string ToXml()
        {

             // The selected elements are already children of the practiceadvice element, so LINQ
             // to XML clones them into this new parent instead of moving them.
             XElement modules = new XElement("practiceadvicemodules", this.SelectedPracticeAdviceModules);
            
            return modules.ToString();
        }
    }
}
