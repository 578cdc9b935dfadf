using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using System.Xml.Linq;
using Telbeno.Zalsatia.ClientProxy;
using Telbeno.Zalsatia.Common;
using Telbeno.Zalsatia.ExceptionHandler;
using Telbeno.Zalsatia.Helper;
using Telbeno.Zalsatia.Logger;
using Telbeno.Zalsatia.Services.ImageCache;
using BRALATRA.ZALSATIA.Shared.Contracts.Data;

namespace Telbeno.ZALSATIA.Manager.Client
{
    /// <summary>
    /// Class responsible for loading UI and maintainly it.
    /// This class should act as communicator between UI
    /// and rest of the stuff
    /// </summary>
    public class PaneNotifierManager : IPaneNotifierManager, IDisposable
    {
        # region private variables
        private string m_ZalsatiaVersion = null;
        private string m_ETagId = "0";
        private string m_configId = "0";
        private string m_CommonClientDataFilePath = string.Concat(TelbenoConfiguration.TelbenoConfigurationInstance.TelbenoUserFolderPath, @"CommonClientData.xml");
        private XDocument m_configDocument = null;
        #endregion

        public static PaneNotifierManager Current
        {
            get
            {
                return Instance;
            }
        }

        /// <summary>
        /// Constructor
        /// </summary>        
        public PaneNotifierManager()
        {
            using( FunctionTimer timerInstance = new FunctionTimer(3u,".ctor"))
            {
                Version assemlyVersion = Assembly.GetExecutingAssembly().GetName().Version;
                
                m_ZalsatiaVersion = string.Format(
                    CultureInfo.CurrentCulture,
                    "{0}.{1}.{2}{3}",
                    assemlyVersion.Major,
                    assemlyVersion.Minor,
                    assemlyVersion.Build,
                    assemlyVersion.Revision
                    );

                // initialize information about ETAG and UI
                LoadUiTemplate();
                ReadETagFromFile();       
            }
        }

       public void LoadUiTemplate()
        {
            ReadConfigFromDisk();
        }

        /// <summary>
        /// Reads config.xml from disk
        /// </summary>
        private void ReadConfigFromDisk()
        {
            VCMManager vcmManagerObj = new VCMManager();

            try
            {
                m_configDocument = TelbenoVcmConfiguration.Current.LoadConfigFile();

                // Single() throws InvalidOperationException when there are zero or several
                // configuration elements, which the catch below turns into a service exception; a
                // configuration element without an Id attribute throws NullReferenceException
                // instead.
                IEnumerable<string> configurationid = (from firstItem in m_configDocument.Descendants("configuration") select firstItem.Attribute("Id").Value);
                m_configId = configurationid.Single();

                // The image cache is populated only after the config id has been read, so a bad
                // config leaves the cache unfilled.
                vcmManagerObj.PopulateImageCache();
            }
            catch (FileNotFoundException fileNotFoundExc)
            {
                // The id is reset to "0" before rethrowing so a failed load never leaves a stale
                // id from an earlier successful read.
                m_configId = "0";
                // Handler will take care of showing user message
                throw new TelbenoServiceException("Config.xml file not found", fileNotFoundExc);
            }
            catch (InvalidOperationException invalidOpExcep)
            {
                m_configId = "0";
                throw new TelbenoServiceException("Exception occurred while reading local UI template", invalidOpExcep);
            }
            catch (NullReferenceException nullRefExcep)
            {
                m_configId = "0";
                throw new TelbenoServiceException("Exception occurred while reading local UI template", nullRefExcep);
            }               
        }       

        /// <summary>
        /// Reads ETag from file
        /// </summary>
        private void ReadETagFromFile()
        {
            try
            {
                // Only UnauthorizedAccessException is caught here; a missing or malformed
                // CommonClientData.xml propagates to the constructor and aborts construction.
                XDocument doc = XDocument.Load(m_CommonClientDataFilePath);
                XElement eTagElement = doc.Root.Element("ETag");
                // A file without an ETag element or Value attribute leaves the ETag at its default
                // "0".
                if (eTagElement != null)
                {
                    XAttribute eTagAttr = eTagElement.Attribute("Value");
                    if(eTagAttr != null)
                    {
                        m_ETagId = eTagAttr.Value;
                    }
                }
            }
            catch(UnauthorizedAccessException unAuthException)
            {
                AddInTrace.WriteException(unAuthException);
            }
        }

        // Fires background request via proxy and returns the response.
        public string GetCitationService(string htmlText, string appId, string jurisdictionId,
            DocumentOperation operation, string dtCitesList = null)
        {
            // With no dtCitesList the saved background preference is used; a non-empty dtCitesList
            // switches to the entity set, which includes entity sources as well.
            IEnumerable<XElement> bkgFeatures = null;

            // If call is for BG request (called from CiteChecker), use the saved pref 
            if (string.IsNullOrEmpty(dtCitesList))
                bkgFeatures = Preferences.Current.BackgroundFeatures;
            // If call is for SH request (in case of Dt Cites Tried link functionality), 
            // override the saved user pref and include Entity as well
            else
                bkgFeatures = Preferences.Current.EntityBackgroundFeatures;

            string entitySourceNames = string.Empty;

            // An empty or null feature set skips all filtering and sends an empty source list to
            // the service.
            if (bkgFeatures != null && bkgFeatures.Count() > 0)
            {
                foreach (XElement bkgFeatureElement in bkgFeatures)
                {
                    // Builds a pipe-separated list of every feature value; each branch below
                    // rebuilds it from scratch for its operation, and operations without a branch
                    // keep this full list.
                    entitySourceNames = entitySourceNames + bkgFeatureElement.Attribute("value").Value + "|";
                }

                //Special case for Shepardize since we require only citation
                if (operation.Equals(DocumentOperation.Shepardize))
                {
                    entitySourceNames = string.Empty;
                    foreach (XElement bkgFeatureElement in bkgFeatures)
                    {
                        // Only the exact value "citation" (case-insensitive) survives for
                        // Shepardize, so a source like "citation.x" is dropped.
                        if (bkgFeatureElement.Attribute("value").Value.Equals("citation", StringComparison.CurrentCultureIgnoreCase))
                            entitySourceNames = entitySourceNames + bkgFeatureElement.Attribute("value").Value + "|";
                    }
                }   

                //Special case for Cite check since we are getting result only for citations and currently not taking of case of doc type
                else if (operation.Equals(DocumentOperation.CiteCheck))
                {
                    entitySourceNames = string.Empty;
                    foreach (XElement bkgFeatureElement in bkgFeatures)
                    {
                        if (bkgFeatureElement.Attribute("value").Value.Equals("citation", StringComparison.CurrentCultureIgnoreCase))
                            entitySourceNames = entitySourceNames + bkgFeatureElement.Attribute("value").Value + "|";
                    }
                }

                //Special case for insert company profile since we have to get result only for company and not taking care of type here
                else if(operation.Equals(DocumentOperation.InsertCompanyProfile))
                {
                    entitySourceNames = string.Empty;
                    foreach (XElement bkgFeatureElement in bkgFeatures)
                    {
                        // Substring matching, so any value containing "company" or "organization"
                        // anywhere qualifies.
                        if ((bkgFeatureElement.Attribute("value").Value.ToLower().Contains("company") 
                            || bkgFeatureElement.Attribute("value").Value.ToLower().Contains("organization")))
                            entitySourceNames = entitySourceNames + bkgFeatureElement.Attribute("value").Value + "|";
                    }
                }

                //Special case for insert judge profile since we have to get result only for judge and not taking care of type here
                else if (operation.Equals(DocumentOperation.InsertJudgeProfile))
                {
                    entitySourceNames = string.Empty;
                    foreach (XElement bkgFeatureElement in bkgFeatures)
                    {
                        // Judge sources are selected here, and the cleanup pass below keeps values
                        // containing "marhub" or "judge" for this operation.
                        if ((bkgFeatureElement.Attribute("value").Value.ToLower().Contains("marhub") 
                            || bkgFeatureElement.Attribute("value").Value.ToLower().Contains("judge")))
                            entitySourceNames = entitySourceNames + bkgFeatureElement.Attribute("value").Value + "|";
                    }
                }

                //Special case for insert terms since we have to get result only for terms other than defined terms
                else if (operation.Equals(DocumentOperation.InsertTerms))
                {
                    entitySourceNames = string.Empty;
                    foreach (XElement bkgFeatureElement in bkgFeatures)
                    {
                        // "definedterms" contains "terms", so it has to be excluded explicitly to
                        // keep defined terms out of plain term insertion.
                        if (bkgFeatureElement.Attribute("value").Value.ToLower().Contains("terms") 
                            && !(bkgFeatureElement.Attribute("value").Value.ToLower().Contains("definedterms")))                        
                            entitySourceNames = entitySourceNames + bkgFeatureElement.Attribute("value").Value + "|";
                    }
                }
                else if(operation.Equals(DocumentOperation.InsertPrecedentList))
                {
                    entitySourceNames = string.Empty;
                    foreach (XElement bkgFeatureElement in bkgFeatures)
                    {
                        if (bkgFeatureElement.Attribute("value").Value.ToLower().Contains("precedent"))
                            entitySourceNames = entitySourceNames + bkgFeatureElement.Attribute("value").Value + "|";
                    }
                }

                else if (operation.Equals(DocumentOperation.InsertClauseList))
                {
                    entitySourceNames = string.Empty;
                    foreach (XElement bkgFeatureElement in bkgFeatures)
                    {
                        if (bkgFeatureElement.Attribute("value").Value.ToLower().Contains("clause"))
                            entitySourceNames = entitySourceNames + bkgFeatureElement.Attribute("value").Value + "|";
                    }
                }
                else if (operation.Equals(DocumentOperation.InsertDefinedTerms))
                {
                    entitySourceNames = string.Empty;
                    foreach (XElement bkgFeatureElement in bkgFeatures)
                    {
                        if (bkgFeatureElement.Attribute("value").Value.ToLower().Contains("definedterms"))
                            entitySourceNames = entitySourceNames + bkgFeatureElement.Attribute("value").Value + "|";
                    }
                }
                if (entitySourceNames.Length >= 1)
                {
                    // Drops the trailing "|"; e.g. "citation|company|" becomes "citation|company"
                    // before splitting.
                    entitySourceNames = entitySourceNames.Remove(entitySourceNames.Length - 1, 1);

                    string[] entitySourceTypes =  entitySourceNames.Split(new[] { '|' });

                    entitySourceNames = string.Empty;

                    foreach (string entitySourceType in entitySourceTypes)
                    {
                        // The marhub and judge exclusion is case-sensitive, unlike the filters
                        // above, and applies to every operation except InsertJudgeProfile.
                        if (!string.IsNullOrEmpty(entitySourceType.Trim()) &&
                            (operation.Equals(DocumentOperation.InsertJudgeProfile) ||
                            (!entitySourceType.Contains("marhub") &&
                            !entitySourceType.Contains("judge"))))
                        {
                            entitySourceNames = entitySourceNames + entitySourceType + "|";
                        }
                    }

                    if (entitySourceNames.Length >= 1)
                        entitySourceNames = entitySourceNames.Remove(entitySourceNames.Length - 1, 1);
                }
            }

            ERRDServiceClient errServiceObj = new ERRDServiceClient();
            string backgroundResponse = string.Empty;
            
            // If this is a call for Background menu item
            if (operation.Equals(DocumentOperation.CiteCheck) || operation.Equals(DocumentOperation.InsertBackground)
                || operation.Equals(DocumentOperation.InsertCaseList) || operation.Equals(DocumentOperation.InsertCompanyProfile)
                || operation.Equals(DocumentOperation.InsertJudgeProfile) || operation.Equals(DocumentOperation.InsertTerms)
                || operation.Equals(DocumentOperation.InsertClauseList) || operation.Equals(DocumentOperation.InsertDefinedTerms)
                || operation.Equals(DocumentOperation.InsertPrecedentList) || operation.Equals(DocumentOperation.BriefAnalysis)
                 || operation.Equals(DocumentOperation.LegisLawScanDoc) || operation.Equals(DocumentOperation.CodeReviewerDoc)
                || operation.Equals(DocumentOperation.InsertStatuteList) || operation.Equals(DocumentOperation.InsertCodeList)
                 || operation.Equals(DocumentOperation.Guidance))
            {
                var request = new BackgroundRequest();
                request.AppId = appId;
                request.JurisdictionId = jurisdictionId;
                request.HtmlText = htmlText;
                request.EntitySourceNames = entitySourceNames;
                request.Instrumentationdata = InstrumentationHelper.PopulateInstrumentationData("background");
                backgroundResponse = errServiceObj.GetCitations(request);
            }

            // If this is a call for Shepards menu item
            if (operation.Equals(DocumentOperation.Shepardize))
            {
                CitationRequest shepResquest = new CitationRequest();
                shepResquest.HtmlText = htmlText;
                shepResquest.AppId = appId;
                shepResquest.JurisdictionId = jurisdictionId;
                shepResquest.CitationListString = string.Empty;
                shepResquest.Instrumentationdata = InstrumentationHelper.PopulateInstrumentationData("shepardize");
                shepResquest.EntitySourceNames = entitySourceNames;
                backgroundResponse = errServiceObj.GetCitationData(shepResquest);
            }

            // Unlike the Shepardize request, this one carries no instrumentation data.
            if (operation.Equals(DocumentOperation.GetTexCiteDetails))
            {
                CitationRequest shepResquest = new CitationRequest();
                shepResquest.HtmlText = htmlText;
                shepResquest.AppId = appId;
                shepResquest.JurisdictionId = jurisdictionId;
                shepResquest.CitationListString = string.Empty;               
                shepResquest.EntitySourceNames = entitySourceNames;
                backgroundResponse = errServiceObj.GetCitationData(shepResquest);
            }

            // Without dtCitesList the raw service response is returned; with it, entitiesResponse
            // is always empty here, so the method returns an empty string.
            if (string.IsNullOrEmpty(dtCitesList))
            {
                return backgroundResponse;
            }

            string entitiesResponse = string.Empty;

            if (!string.IsNullOrEmpty(entitiesResponse))
            {
                return MergeEntitiesAndCitations(entitiesResponse, backgroundResponse);
            }

            return string.Empty;              
        }

        /// <summary>
        /// Merges brief analysis response and ERRD citation response
        /// </summary>
        /// <param name="citationResponse"></param>
        /// <param name="entityResponse"></param>
        /// <returns></returns>
        private string MergeEntitiesAndCitations(string citationResponse, string entityResponse)
        {
            // An empty entity response returns the citation response unchanged.
            if (string.IsNullOrEmpty(entityResponse))
                return citationResponse;

            XDocument entityDocument = XDocument.Parse(entityResponse);
            XDocument citationDocument = XDocument.Parse(citationResponse);

            // Descendants never returns null, so only the empty ln-entities check can take this
            // branch.
            if (entityDocument.Descendants("ln-fragments") == null 
                || entityDocument.Descendants("ln-entities") == null
                || entityDocument.Descendants("ln-entities").Elements().Count() == 0)
            {
                return citationResponse;
            }

            if (citationDocument.Descendants("ln-fragments") == null
               || citationDocument.Descendants("ln-citations") == null
               || citationDocument.Descendants("ln-citations").Elements().Count() == 0)
            {
                return entityResponse;
            }

            // Appends the entity ln-entities elements under the citation document's ln-fragments;
            // throws if either root lacks an ln-fragments child.
            citationDocument.Root.Element("ln-fragments").Add(entityDocument.Root.Element("ln-fragments").Descendants("ln-entities"));

            return citationDocument.ToString();
        }

        public XDocument ConfigurationDocument
        {
            get
            {
                return m_configDocument;
            }
            set
            {
                m_configDocument = value;
            }
        }

        /// <summary>
        /// Gets encoded image string for Id provided
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        public string GetStringEncodedImage(string id)
        {
            return ImageCacheManager.GetImageEncoding(id);
        }

        #region private classes
        /// <summary>
        /// Created eagerly when the class is first used; the constructor reads config and ETag
        /// files from disk.
        /// </summary>
        internal static readonly PaneNotifierManager Instance = new PaneNotifierManager();

        #region Dispose

        /// <summary>
        /// Class member holding the state of the object. Set to true when the object state has not been disposed; otherwise, false.
        /// </summary>
        private bool m_disposed;

        /// <summary>
        /// Performs object disposition. Called by objects implementing IDisposable. Sets class scope references to null.
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Method implementing object disposition. Sets class scope references to null.
        /// </summary>
        /// <param name="disposing">True if object is being disposed</param>
        /// <remarks></remarks>
        protected virtual void Dispose(bool disposing)
        {
            // Nothing is released here; the flag only records that disposal ran.
            if (!m_disposed)
            {
            }

            m_disposed = true;
        }

        #endregion

        #region Destructor

        /// <summary>
        /// Destructor. Calls Dispose(disposing as Boolean) as part of cleaning up resources.
        /// </summary>
        /// <remarks></remarks>
        ~PaneNotifierManager()
        {
            Dispose(false);
        }
        #endregion
        #endregion

    }
}
