/*
 * Turns a serialized analysis response into citation, entity and cite-context collections on a
 * Context, and submits documents for entity and citation analysis. Analyze deserializes the
 * response string. BuildCitations, BuildEntities and BuildCiteContext then map each list of data
 * objects into the client's types. BuildCitations hands each item to CreateCitation, which appends
 * to one StringBuilder shared across the whole loop. Offsets arrive as comma-separated
 * start:length pairs and are tied to Word story types, either from a supplied story name or by
 * asking the TelbenoDocument for the story at that position. CreateCitationObject builds a single
 * citation from a configured URL template, and FindCitations posts the document to the
 * AnalyzeEntities endpoint and translates its failures.
 */
using System;
using System.Web;
using System.Text;
using System.Linq;
using System.Windows.Forms;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Telbeno.Zalsatia.Common;
using Minerex.Common;
using Telbeno.Zalsatia.Logger;
using Telbeno.Zalsatia.Helper;
using BRALATRA.ZALSATIA.Shared.Contracts.Data;
using Telbeno.Zalsatia.ExceptionHandler;
using Telbeno.Zalsatia.ClientProxy;
using Minerex.AbstractDocLibrary;
using Telbeno.Zalsatia.Helper.ViewModels;

namespace Telbeno.ZALSATIA.Manager.Client
{
    /// <summary>
    /// Derives from MinerexManager, from which FindCitations takes BackgroundFeatures, DocumentText
    /// and GetEntitySourceNames.
    /// </summary>
    public class AnalyzeManager : MinerexManager
    {
        public AnalyzeManager()
            : base()
        {

        }

        /// <summary>
        /// Returns null only when telbenoDoc is null; otherwise returns the same context,
        /// unchanged if result is empty or cannot be parsed. Citations are filled only when
        /// CitationList is present, and entities come from the same response.
        /// </summary>
        public Context Analyze(string result, Context context, TelbenoDocument telbenoDoc, List<DTCitations> dtCitesList = null)
        {
            if (telbenoDoc == null)
            {
                return null;
            }

            // Only IOException and SecurityException are caught here, and each is rethrown as a
            // TelbenoServiceException with the original as its inner exception; any other
            // exception reaches the caller unchanged, for example the ArgumentException from
            // Enum.Parse on an unknown story name, or a FormatException from a non-numeric offset.
            try
            {
                ErrdResponse response = null;

                if (!string.IsNullOrEmpty(result))
                {
                    // GetCitationDetails logs parse errors and returns null, so a malformed result
                    // reaches neither branch below.
                    response = GetCitationDetails(result);
                }

                if (response != null && response.CitationList != null)
                {
                    // When dtCitesList is given, it is indexed by each citation's Id to supply
                    // story-based positions in place of the Offsets text; see BuildCitations.
                    Collection<ICitation> citations = BuildCitations(response.CitationList, telbenoDoc, dtCitesList);
                    context.SetCitationCollection(citations);

                    // Sequence citations starting at #1. 
                    for (int ndx = 1; ndx <= context.Citations.Count(); ndx++)
                    {
                        context.Citations[ndx - 1].Start = ndx;
                    }

                    // Entities are set only when EntityList is present, since BuildEntities
                    // iterates it directly.
                    if (response.EntityList != null)
                    {
                        context.SetEntityCollection(BuildEntities(response.EntityList, telbenoDoc));
                    }
                    // Cite contexts are read only in this branch, so a response that has contexts
                    // but no CitationList leaves them unset.
                    if (response.CiteContexts != null)
                    {
                        context.InitCiteContexts(BuildCiteContext(response.CiteContexts));
                    }
                }
                else if (response != null && response.EntityList != null)
                {
                    // Without a CitationList, only the entities are applied; the context's
                    // citations and cite contexts stay as they were.
                    context.SetEntityCollection(BuildEntities(response.EntityList, telbenoDoc));
                }
            }
            catch (System.IO.IOException IOex)// check IOException as Web exceptions are raised as IOExceptions in Http Sync calls
            {
                throw new TelbenoServiceException("Exception occurred while posting to web service.", IOex);
            }
            catch (System.Security.SecurityException securityex)
            {
                throw new TelbenoServiceException("Security exception occurred while communicating with web service.", securityex);
            }

            return context;
        }

        /// <summary>
        /// Deserializes the analysis string into an ErrdResponse through
        /// CommonFunctions.DataContractDeserializeObject; a thrown exception is logged to the trace
        /// and becomes null, and so does a null result.
        /// </summary>
        private ErrdResponse GetCitationDetails(string result)
        {
            try
            {
                ErrdResponse response = (ErrdResponse)CommonFunctions.DataContractDeserializeObject(result, typeof(ErrdResponse));
                if (response != null)
                {
                    return response;
                }
            }
            catch (Exception ex)
            {
                AddInTrace.WriteException(ex);
            }
            return null;
        }

        /// <summary>
        /// Maps each CitationData to a CitationBE, keeping input order. A citation takes the DT
        /// path only when dtCitesList has an entry at the index derived from its Id; otherwise it
        /// takes the plain path, which positions it from its Offsets text.
        /// </summary>
        private Collection<ICitation> BuildCitations(List<CitationData> citations, TelbenoDocument telbenoDoc, List<DTCitations> dtCitesList = null)
        {
            Collection<ICitation> citationCollection = new Collection<ICitation>();
            StringBuilder citationBuilder = new StringBuilder("");
            foreach (CitationData cite in citations)
            {
                CitationBE telbenoCite = null;
                int citeIndex = cite.Id.ToInt(int.MaxValue);
                // The list is used only when its Count exceeds the index: with a five-entry list,
                // index 4 uses dtCitesList[4], while an index of 5 or more takes the else branch.
                if (dtCitesList != null && dtCitesList.Count > citeIndex)
                {
                    var dtCite = dtCitesList[citeIndex];
                    StoryType dtStoryType = null;
                    // With a Story, the entry's Start and End become the citation's single offset
                    // and its FullText can be used. Without a Story, dtCite is set to null, so
                    // CreateCitation falls back to parsing cite.Offsets and ignores that entry
                    // entirely.
                    if (dtCite.Story != null)
                    {
                        dtStoryType = new StoryType();
                        dtStoryType.End = dtCite.End;
                        dtStoryType.Start = dtCite.Start;
                        // Enum.Parse requires Story to be a WdStoryType member name or numeric
                        // value and throws ArgumentException otherwise.
                        dtStoryType.WordStoryType = (Microsoft.Office.Interop.Word.WdStoryType)Enum.Parse(typeof(Microsoft.Office.Interop.Word.WdStoryType), dtCite.Story);
                        dtStoryType.IsDTEntity = true;
                    }
                    else
                    {
                        dtCite = null;
                    }
                    telbenoCite = CreateCitation(telbenoDoc, citationBuilder, cite, dtStoryType, dtCite);
                    // Id, CiteUrl and ShepardReportUrl are assigned here rather than in
                    // CreateCitation, and both branches set them the same way.
                    telbenoCite.Id = cite.Id;
                    telbenoCite.CiteUrl = cite.CiteUrl;
                    telbenoCite.ShepardReportUrl = cite.ShepardReportUrl;
                    citationCollection.Add(telbenoCite);
                }
                else
                {
                    telbenoCite = CreateCitation(telbenoDoc, citationBuilder, cite);
                    telbenoCite.Id = cite.Id;
                    telbenoCite.CiteUrl = cite.CiteUrl;
                    telbenoCite.ShepardReportUrl = cite.ShepardReportUrl;
                    citationCollection.Add(telbenoCite);
                }
                // DoEvents lets the Windows Forms message loop handle pending UI messages between
                // citations while a long list is built.
                Application.DoEvents();
            }
            return citationCollection;
        }

        /// <summary>
        /// Copies each EntityData's fields onto a new Entity and then parses its Offsets string.
        /// The entity is added to the collection before its offsets are built, so an entity whose
        /// pairs are all skipped is still returned, with an empty Offsets collection.
        /// </summary>
        private Collection<Entity> BuildEntities(List<EntityData> entities, TelbenoDocument telbenoDoc)
        {
            Collection<Entity> entityCollection = new Collection<Entity>();
            foreach (EntityData entity in entities)
            {
                Entity telbenoEntity = new Entity();
                telbenoEntity.Display = entity.Display;
                telbenoEntity.Id = entity.Id;
                telbenoEntity.EntityType = entity.EntityType;
                telbenoEntity.FirstName = entity.FirstName;
                telbenoEntity.LastName = entity.LastName;
                telbenoEntity.ABN = entity.ABN;
                telbenoEntity.ACN = entity.ACN;
                telbenoEntity.Class = entity.Class;
                telbenoEntity.CompanyType = entity.CompanyType;
                telbenoEntity.CurrentNameStartDate = entity.CurrentNameStartDate;
                telbenoEntity.DateOfRegistration = entity.DateOfRegistration;
                telbenoEntity.DisplayName = entity.DisplayName;
                telbenoEntity.FormerNames = entity.FormerNames;
                telbenoEntity.ModifiedSinceLastReport = entity.ModifiedSinceLastReport;
                telbenoEntity.PreviousStateOfRegistration = entity.PreviousStateOfRegistration;
                telbenoEntity.Status = entity.Status;
                telbenoEntity.SubClass = entity.SubClass;
                telbenoEntity.TypeName = entity.TypeName;
                telbenoEntity.UserText = entity.UserText;
                telbenoEntity.StateRegistrationNumber = entity.StateRegistrationNumber;
                telbenoEntity.BusinessNameStatus = entity.BusinessNameStatus;
                telbenoEntity.DateOfCancellation = entity.DateOfCancellation;
                telbenoEntity.FormerStateNumber = entity.FormerStateNumber;
                telbenoEntity.RenewalDate = entity.RenewalDate;
                telbenoEntity.CompanyURL = entity.CompanyURL;
                telbenoEntity.CompanyDate = entity.CompanyDate;
                entityCollection.Add(telbenoEntity);
                string offsets = entity.Offsets;
                telbenoEntity.InitOffsets(new Collection<Offset>());
                // Offsets is a comma-separated list of start:length pairs; for example,
                // "10:5,40:3" yields offsets at 10 with length 5 and at 40 with length 3.
                // Convert.ToInt32 throws FormatException on a non-numeric part.
                string[] modarray = offsets.Split(new char[] { ',' });
                foreach (string mod in modarray)
                {
                    string[] val = mod.Split(new char[] { ':' });
                    // A piece without a second part, so with no length, is skipped.
                    if (val.Count() > Constants.NUMERIC.TWO - 1)
                    {
                        int startRange = Convert.ToInt32(val[Constants.NUMERIC.ZERO], System.Globalization.CultureInfo.CurrentCulture);
                        StoryType storyType;
                        // With a Story name, the offset is tied to that story type, and End is the
                        // start plus the length: the pair 10:5 gives Start 10 and End 15.
                        if (entity.Story != null)
                        {
                            storyType = new StoryType();
                            storyType.WordStoryType = (Microsoft.Office.Interop.Word.WdStoryType)Enum.Parse(typeof(Microsoft.Office.Interop.Word.WdStoryType), entity.Story);
                            storyType.Start = startRange;
                            storyType.End = startRange + Convert.ToInt32(val[Constants.NUMERIC.ONE], System.Globalization.CultureInfo.CurrentCulture);
                            storyType.IsDTEntity = true;
                        }
                        else
                        {
                            // The story is looked up from the document position; positions that
                            // map to no story are dropped, as in CreateCitation.
                            storyType = telbenoDoc.GetStoryType(startRange);
                            if (storyType == null)
                            {
                                continue;
                            }
                            storyType.IsDTEntity = false; 
                        }
                        telbenoEntity.Offsets.Add(new Offset
                        {
                            WordStoryType = storyType,
                            Position = startRange,
                            Length = Convert.ToInt32(val[Constants.NUMERIC.ONE], System.Globalization.CultureInfo.CurrentCulture)
                        });
                    }
                }
            }
            return entityCollection;
        }

        /// <summary>
        /// Copies each CiteContextData field by field into a CiteContext, in input order, calling
        /// DoEvents between items as BuildCitations does.
        /// </summary>
        private Collection<CiteContext> BuildCiteContext(List<CiteContextData> citeContextList)
        {
            Collection<CiteContext> citeContextCollection = new Collection<CiteContext>();
            foreach (CiteContextData citeContext in citeContextList)
            {
                CiteContext citeData = new CiteContext();
                citeData.Signal = citeContext.Signal;
                citeData.End = citeContext.End;
                citeData.Href = citeContext.Href;
                citeData.Number = citeContext.Number;
                citeData.Start = citeContext.Start;
                citeContextCollection.Add(citeData);
                Application.DoEvents();
            }
            return citeContextCollection;
        }

        /// <summary>
        /// Builds one CitationBE from cite. Its position comes from dtStoryType when one is given;
        /// otherwise it comes from each start:length pair in cite.Offsets whose start maps to a
        /// story in telbenoDoc. citationBuilder gets each Display followed by ";", so across a
        /// BuildCitations run it collects all displays, e.g. "A;B;".
        /// </summary>
        private CitationBE CreateCitation(TelbenoDocument telbenoDoc, StringBuilder citationBuilder, CitationData cite, StoryType dtStoryType = null, DTCitations dtCite = null)
        {
            CitationBE telbenoCite = new CitationBE();

            if (dtCite != null)
            {
                // Full text from dtCite takes priority; a null or empty FullText leaves the
                // property empty, so the case-name fallback below can still apply.
                telbenoCite.GetCitedDocsFullText = string.IsNullOrEmpty(dtCite.FullText) ? string.Empty : dtCite.FullText;
            }

            if (string.IsNullOrEmpty(telbenoCite.GetCitedDocsFullText) && !string.IsNullOrEmpty(cite.CaseName))
            {
                // Only the QUI and TX adaptations fall back to the case name. For the
                // RequestJudgmentHistory signal, a space and the display text are appended: case
                // name "A v B" with display "1 X 2" gives "A v B 1 X 2".
                if (TelbenoConfiguration.TelbenoConfigurationInstance.Adaptation == TelbenoAdaptation.QUI
                    || TelbenoConfiguration.TelbenoConfigurationInstance.Adaptation == TelbenoAdaptation.TX)
                {
                    telbenoCite.GetCitedDocsFullText = (cite.Signal == (int)CitationSignal.RequestJudgmentHistory) ? cite.CaseName + " " + cite.Display : cite.CaseName;
                }
            }

            telbenoCite.CaseName = cite.CaseName;
            telbenoCite.Display = cite.Display;
            citationBuilder.Append(telbenoCite.Display);
            citationBuilder.Append(";");
            telbenoCite.Link = cite.Link;
            telbenoCite.Shepardlink = cite.Shepardlink;
            telbenoCite.Name = cite.Name;
            telbenoCite.Reporter = cite.Reporter;
            telbenoCite.DocumentId = cite.DocumentId;
            telbenoCite.ContentComponentId = cite.ContentComponentId;
            telbenoCite.ShepardId = cite.ShepardId;
            telbenoCite.MultiSignalList = cite.MultiSignalList;
            telbenoCite.CustomFilter = cite.CustomFilter;
            telbenoCite.IsSingleDoc = cite.IsSingleDoc;
            telbenoCite.HrefMulti = cite.HrefMulti;
            telbenoCite.Signal = cite.Signal;
            telbenoCite.CaseNameForDelivery = cite.CaseNameForDelivery;
            // Outside the ID adaptation, every signal report URL that contains "searchstring" has
            // "&customfilter=" appended to its end.
            if (TelbenoConfiguration.TelbenoConfigurationInstance.Adaptation != TelbenoAdaptation.ID && telbenoCite.MultiSignalList != null)
            {
                foreach (SignalListData signal in telbenoCite.MultiSignalList)
                {
                    if (signal.ShepardSignalReportUrl.Contains("searchstring"))
                    {
                        signal.ShepardSignalReportUrl = signal.ShepardSignalReportUrl + "&customfilter=";
                    }
                }
            }
            telbenoCite.PinPointId = cite.PinPointId;
            telbenoCite.reportId = cite.reportId;
            telbenoCite.pinPageId = cite.pinPageId;
            string offsets = cite.Offsets;
            // Offsets is initialised before either branch adds to it. A citation given neither
            // dtStoryType nor Offsets text ends up with no offsets.
            telbenoCite.InitOffsets();

            if (dtStoryType != null)
            {
                // Length is End minus Start, so Start 100 and End 120 give a length of 20.
                telbenoCite.Offsets.Add(new Offset
                    {
                        WordStoryType = dtStoryType,
                        Position = dtStoryType.Start,
                        Length = dtStoryType.End - dtStoryType.Start
                    });
            }
            else if (offsets != null)
            {
                string[] modarray = offsets.Split(new char[] { ',' });
                foreach (string mod in modarray)
                {
                    string[] val = mod.Split(new char[] { ':' });
                    if (val.Count() > Constants.NUMERIC.TWO - 1)
                    {
                        int startRange = Convert.ToInt32(val[Constants.NUMERIC.ZERO], System.Globalization.CultureInfo.CurrentCulture);
                        // A pair whose start maps to no story in the document is skipped, so
                        // Offsets can hold fewer entries than there are pairs in the text.
                        StoryType storyType = telbenoDoc.GetStoryType(startRange);
                        if (storyType != null)
                        {
                            storyType.IsDTEntity = (dtCite != null);
                            telbenoCite.Offsets.Add(new Offset
                            {
                                WordStoryType = storyType,
                                Position = startRange,
                                Length = Convert.ToInt32(val[Constants.NUMERIC.ONE], System.Globalization.CultureInfo.CurrentCulture)
                            });
                        }
                    }
                }
            }

            return telbenoCite;
        }

        /// <summary>
        /// Fills the LcaFullDocumentUrl template from configuration, replacing the document id,
        /// content component id and href, and putting the URL-encoded searchTerm in place of
        /// %DOC_TITLE%. A one-citation collection is then stored on context when context is not
        /// null. Returns the filled URL, or an empty string after logging if any step throws.
        /// </summary>
        public string CreateCitationObject(Context context, string documentId, string contentComponentId, string searchTerm, string href)
        {
            string citeUrl = string.Empty;

            try
            {
                citeUrl = TelbenoConfiguration.TelbenoConfigurationInstance.GetSingleValue("LcaFullDocumentUrl");
                citeUrl = citeUrl.Replace("%DOCUMENT_ID%", documentId)
                        .Replace("%CONTENT_COMPONENT_ID%", contentComponentId)
                         .Replace("%DOCUMENT_URL%", href)
                        .Replace("%DOC_TITLE%", HttpUtility.UrlEncode(searchTerm));

                var citation = new CitationData()
                {
                    DocumentId = documentId,
                    ContentComponentId = contentComponentId,
                    Display = searchTerm,
                    HrefMulti = href,
                    CiteUrl = citeUrl
                };

                var citations = new List<CitationData>();
                citations.Add(citation);

                // telbenoDoc is passed as null. CreateCitation dereferences it only when parsing
                // Offsets text, and this citation is given none.
                var citationCollection = BuildCitations(citations, null, null);

                if (context != null)
                {
                    context.SetCitationCollection(citationCollection);
                }
            }
            catch (Exception ex)
            {
                AddInTrace.WriteException(ex);
                return string.Empty;
            }
            return citeUrl;
        }

        /// <summary>
        /// Sends the document text and the AbstractDoc to the ERRDService AnalyzeEntities endpoint
        /// and returns the cites it finds. Authentication and job-submission failures are rethrown;
        /// any other failure is logged and returns null, which callers must tell apart from an
        /// empty list.
        /// </summary>
        public List<DocToolsCite> FindCitations(Minerex.AbstractDocLibrary.AbstractDoc pDoc, string operation, ProgressFormViewModel progressViewModel,
    MinerexServiceClient minerexServiceObj)
        {
            List<DocToolsCite> tempCiteList = new List<DocToolsCite>();
            try
            {

                var entitySourceNames = GetEntitySourceNames(BackgroundFeatures, operation);
                var requestParams = new BRALATRA.ZALSATIA.Shared.Contracts.Data.ErrdDtRequest()
                {
                    JurisdictionId = "1",
                    HtmlText = DocumentText,
                    Document = pDoc,
                    Operation = operation,
                    EntitySourceNames = entitySourceNames
                };

                requestParams.Instrumentationdata.ClientUsed = "VSTO Client";
                var webServiceBaseUrl = minerexServiceObj.ServiceUrl + "/ERRDService/Process/AnalyzeEntities";

                // progressViewModel supplies both the progress reporting and the cancellation
                // token for the call.
                tempCiteList = minerexServiceObj.FindEntitiesAndCitations(webServiceBaseUrl, requestParams, progressViewModel, progressViewModel.CancelToken);
            }
            catch (JobSubmissionServerException)
            {
                // A new exception carrying the operation name replaces the caught one; the
                // authentication exception below is likewise replaced by a fresh instance.
                throw new JobSubmissionServerException(operation);
            }
            catch (TelbenoAuthenticationException)
            {
                throw new TelbenoAuthenticationException();
            }
            catch (AggregateException ae)
            {
                // Handle runs this predicate on each inner exception. An exception thrown inside
                // it stops the handling and propagates out of FindCitations.
                ae.Handle(exc =>
                {
                    if (exc is TelbenoAuthenticationException)
                    {
                        throw new TelbenoAuthenticationException();
                    }
                    else if (exc is JobSubmissionServerException)
                    {
                        throw exc;
                    }
                    // Other inner exceptions are logged and marked handled, so null is returned.
                    AddInTrace.WriteException(exc);
                    return true;
                });
                return null;
            }
            catch (System.Net.WebException webEx)
            {
                AddInTrace.WriteException(webEx);
                return null;
            }
            catch (Exception ex)
            {
                AddInTrace.WriteException(ex);
                return null;
            }

            return tempCiteList;
        }
    }
}
