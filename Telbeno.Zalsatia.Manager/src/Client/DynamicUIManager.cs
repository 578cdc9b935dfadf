/*
 * Builds the XML context document for a selected item. GetContextBasedData first normalises the
 * requested page name and calls SetLsaDetails to find the citation and entity that match the
 * search text. It then picks a template id from the page, the adaptation and that citation, and
 * gets the template through GetDUIforPageId or GetDUITemplate, both of which read and fill the
 * shared DuiTemplateList cache. The template's %...% placeholders are replaced with URL-encoded
 * search text, citation and entity fields, preferences and dates, and the text is parsed so its
 * Data elements become the returned document. Matches, cache and result live in instance fields,
 * so each call overwrites what the previous one left.
 */
using System;
using Telbeno.Zalsatia.Manager;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;

using Telbeno.Zalsatia.ExceptionHandler;
using Telbeno.Zalsatia.ClientProxy;

using BRALATRA.ZALSATIA.Shared.Contracts.Data;
using System.Windows.Forms;
using Telbeno.Zalsatia.Common;
using System.Windows;
using System.Web;
using System.Net;
using Telbeno.Zalsatia.Helper;
using Telbeno.Zalsatia.Diagnostics.Service;

namespace Telbeno.ZALSATIA.Manager.Client
{
    public class DynamicUIManager
    {
        /// <summary>
        /// SetLsaDetails recreates this on every call, so afterwards it holds only the citation
        /// matched for the current search text, or empty fields when nothing matched or the context
        /// was null.
        /// </summary>
        private CitationData _citation = null;
        /// <summary>
        /// Cache of template text keyed by page id, shared by GetDUIforPageId and GetDUITemplate.
        /// Entries are only added, never removed, so a later request for the same key is served
        /// without a service call.
        /// </summary>
        private Dictionary<string, string> _duiTemplateList = null;
        private bool _igonoreDelivery = false;
        /// <summary>
        /// Holds the last parsed result and survives between calls. When a call's template is
        /// empty, or a page handled by the final else finds no Data elements, GetContextBasedData
        /// returns the previous call's document, or null before any.
        /// </summary>
        private XDocument m_contextDocument = null;

        /// <summary>
        /// Setting this replaces the whole cache, so entries assigned here are used instead of
        /// service calls. A null value is tolerated because GetContextBasedData and
        /// GetSearchCategoryList create an empty dictionary before any lookup.
        /// </summary>
        public Dictionary<string, string> DuiTemplateList
        {
            get { return _duiTemplateList; }
            set { _duiTemplateList = value; }
        }

        /// <summary>
        /// Runs in a fixed order: page renames, citation lookup, template choice, placeholder
        /// filling, then XML parsing, and each step keys off the page value the earlier steps
        /// produced. appType is used only for the timing log and additionalParameters only for the
        /// PracticeAdvisor page. Only TelbenoAuthenticationException and FormatException are
        /// translated here; anything else, including XML parse errors, reaches the caller.
        /// </summary>
        public XDocument GetContextBasedData(Context context, string searchText, string jurisdictionId, string page, string additionalParameters, string appType)
        {
            try
            {
                //extraction for context parameters.
                string docId = string.Empty;
                string cchId = string.Empty;
                string naviParm = string.Empty;
                string ftId = string.Empty;
                Boolean isSingleDoc = false;
                string citeUrl = string.Empty;
                string responseData = string.Empty;

                string pId = string.Empty;
                string genericHref = string.Empty;

                if (!string.IsNullOrEmpty(searchText))
                {
                    // Trimmed before SetLsaDetails runs, because matching there compares this text
                    // with trimmed citation and entity text, and a stray space would prevent any
                    // match.
                    searchText = searchText.Trim();
                    // Under Word2007Resource, a search starting with "shep:" (any case) on a page
                    // other than the four excluded ones becomes "searchreport". Its
                    // !Contains("searchreport") test keeps that name out of the report branch, so
                    // the template is fetched by name. At parse time it still counts as a report
                    // page and keeps only the last Data element.
                    if (TelbenoConfiguration.TelbenoConfigurationInstance.Adaptation.Equals(TelbenoAdaptation.Word2007Resource) && !page.Contains("2-my-computer")
                        && !page.Contains("2-workfolders") && !page.Contains("2-web") && !page.Contains("2-archivedsearch")
                        && searchText.StartsWith("shep:", StringComparison.CurrentCultureIgnoreCase))
                    {
                        page = "searchreport";
                    }
                }

                //clear results ..format to the input value
                SetLsaDetails(context, searchText);
                // A pin-point id takes precedence: the report id and pin page id are read only
                // when no pin-point id is present. Later, at most one of the two URL fragments is
                // filled and the other is removed.
                if (!string.IsNullOrEmpty(_citation.PinPointId))
                {
                    naviParm = _citation.PinPointId;
                }
                else if (!string.IsNullOrEmpty(_citation.reportId))
                {
                    ftId = _citation.reportId;
                    pId = _citation.pinPageId;
                }
                string caseNameForDelivery = _citation.CaseNameForDelivery;
                docId = _citation.DocumentId;
                cchId = _citation.ContentComponentId;
                string shId = _citation.ShepardId;
                citeUrl = _citation.CiteUrl;
                // Encoded once here. Whether it is empty also decides below whether a mixed-case
                // template or the plain 2-telbeno page is used.
                string customFilter = HttpUtility.UrlEncode(_citation.CustomFilter);
                isSingleDoc = _citation.IsSingleDoc;
                string hrefMulti = _citation.HrefMulti;
                string contentType = string.Empty;
                if (!string.IsNullOrEmpty(hrefMulti))
                {
                    // The content type comes from the full href, before any urn:contentItem:
                    // suffix is cut off below.
                    contentType = GetContentType(hrefMulti, page);
                    if (hrefMulti.Contains("urn:contentItem:"))
                    {
                        // Keeps the text before the marker minus one more character, which drops
                        // the separator. For "a/doc/urn:contentItem:ABC" the marker starts at
                        // index 6, and Substring(0, 5) leaves "a/doc".
                        var lastIndexOfUrn = hrefMulti.IndexOf("urn:contentItem:");
                        hrefMulti = hrefMulti.Substring(0,lastIndexOfUrn-1);
                    }

                }

                // The practice-advice page is served by the PracticeAdvisor template and switch
                // arm; the match ignores case.
                if (!string.IsNullOrWhiteSpace(page) && page.Equals("2-telbeno-practice-advice", StringComparison.CurrentCultureIgnoreCase))
                {
                    page = "PracticeAdvisor";
                }

                if (!string.IsNullOrEmpty(page))
                {
                    // The cache must exist before either template helper runs, because both index
                    // it without a null check.
                    if (DuiTemplateList == null)
                    {
                        DuiTemplateList = new Dictionary<string, string>();
                    }
                    // Entity pages and "case" share one path that times the template fetch and
                    // fills the date placeholders. Every other page name falls through to the
                    // report, forms-browse or generic branches.
                    if (page == "Attorney" || page == "Company" || page == "Firm" || page == "Judge"
                        || page == "Organization" || page == "TermOfArt" || page == "case")
                    {
                        //Today's Date
                        var todayDate = DateTime.Today.Date;
                        // %TODAY% is filled with today's date and %LAST_THREE_MONTH% with the date
                        // three months earlier, both as short date strings in the current culture.
                        var todayPlusOneYear = todayDate.ToShortDateString();
                        var lastThreeMonthDate = DateTime.Today.AddMonths(-3).ToShortDateString();
                        // The measured span covers only the template lookup below, including cache
                        // hits that make no service call.
                        var instrumentationStartTime = DateTime.Now;
                        DUITemplateRequest duiTemplateForPage = new DUITemplateRequest();
                        duiTemplateForPage.PageId = page;
                        // Pages other than "case" always take this branch. "case" takes it only
                        // when the matched citation supplied both a document id and a content
                        // component id; otherwise it falls to the mixed-case handling.
                        if ((!string.IsNullOrEmpty(docId) && !string.IsNullOrEmpty(cchId)) || (!page.Equals("case")))
                        {
                            if (page.Equals("case"))
                            {
                                page = "Document";
                            }
                            // Under Word1510934, an href classed as "nz legislation" switches any
                            // page in this group, entity pages included, to the NZLegislation
                            // template and switch arm.
                            if (TelbenoConfiguration.TelbenoConfigurationInstance.Adaptation.Equals(TelbenoAdaptation.Word1510934) && contentType == "nz legislation")
                            {
                                page = "NZLegislation";
                            }
                            duiTemplateForPage.PageId = page;
                            responseData = GetDUIforPageId(duiTemplateForPage);
                        }
                        else
                        {
                            //Mixed case: pick the template from the HrefMulti of the citation.
                            hrefMulti = hrefMulti ?? string.Empty;
                            // The checks run in order, so an href holding both "cases" and
                            // "statutes" goes to tablecase. The template id (such as
                            // case_tablecase) is the cache key, while the separate page value
                            // selects the switch arm. A null href is treated as empty and ends in
                            // the generic case.
                            if (hrefMulti.Contains("cases"))
                            {
                                duiTemplateForPage.PageId = "case_tablecase";
                                page = "tablecase";
                            }
                            else if(hrefMulti.Contains("statutes"))
                            {
                                duiTemplateForPage.PageId = "case_multiple";
                                page = "multiplecitationcase";
                            }
                            else
                            {
                                //any other url that is opened is a generic one.
                                string[] arrayHref = hrefMulti.Split('/');
                                // The last '/'-separated segment becomes %GENERIC_HREF%:
                                // "a/b/doc7" gives "doc7", and an href ending in '/' gives an
                                // empty string.
                                genericHref = arrayHref[arrayHref.Length - 1];
                                duiTemplateForPage.PageId = "case_generic";
                                page = "genericcase";

                            }
                            // The mixed-case templates are used only with a filter and more than
                            // one document; otherwise the plain 2-telbeno page is shown instead.
                            if (!string.IsNullOrEmpty(customFilter) && !isSingleDoc)
                            {
                                responseData = GetDUIforPageId(duiTemplateForPage);
                            }
                            else
                            {
                                // The fallback fetches by name through GetDUITemplate, and with
                                // page now "2-telbeno" the switch's default arm fills it.
                                page = "2-telbeno";
                                responseData = GetDUITemplate(page);
                            }

                        }
                        var instrumentationEndTime = DateTime.Now;
                        // Logged under the DUIServiceTimeLog name with appType, after the template
                        // is obtained and before any placeholder is replaced.
                        Instrumentation.Current.InstrumentLog(InstrumentationHelper.PreparePerformanceInstrumentationData("DUIServiceTimeLog", string.Empty, appType, instrumentationStartTime, instrumentationEndTime));
                        // Unlike the switch below, these three replacements run even when
                        // searchText is empty. UrlEncode turns spaces into '+', so "Smith v Jones"
                        // becomes "Smith+v+Jones".
                        responseData = responseData.Replace("%TODAY%", todayPlusOneYear)
                            .Replace("%LAST_THREE_MONTH%", lastThreeMonthDate)
                            .Replace("%SEARCH_TERM%", HttpUtility.UrlEncode(searchText));
                    }
                    else if (page.Contains("report") && !page.Contains("searchreport"))
                    {
                        DUITemplateRequest reportRequest = new DUITemplateRequest();
                        string reportPageId;
                        // Word1001039 and Word1510934 use casebase_report and Word1001040 uses
                        // citator_report; other adaptations use the page name itself as the
                        // template id.
                        if (TelbenoConfiguration.TelbenoConfigurationInstance.Adaptation.Equals(TelbenoAdaptation.Word1001039)
                            || TelbenoConfiguration.TelbenoConfigurationInstance.Adaptation.Equals(TelbenoAdaptation.Word1510934))
                        {
                            reportPageId = "casebase_report";
                        }
                        else if (TelbenoConfiguration.TelbenoConfigurationInstance.Adaptation.Equals(TelbenoAdaptation.Word1001040))
                        {
                            reportPageId = "citator_report";
                        }
                        else
                        {
                            reportPageId = page;
                        }
                        reportRequest.PageId = reportPageId;
                        // When the citation is not a single document, the multiplepart_report
                        // template is used whatever template id the adaptation chose above.
                        if (isSingleDoc)
                        {
                            responseData = GetDUIforPageId(reportRequest);
                        }
                        else
                        {
                            reportRequest.PageId = "multiplepart_report";
                            responseData = GetDUIforPageId(reportRequest);
                        }
                    }

                    //Condition for getting content on lpaformsbrowse
                    else if (page.Contains("2-telbeno-forms-browse"))
                    {
                        // %MODULE_ID% takes only the first entry of the semicolon-separated
                        // LpaFormsModules preference: "M1;M2" gives "M1" and a single "M1" is used
                        // whole. An empty or null preference removes the placeholder.
                        responseData = GetDUITemplate(page);
                        string moduleId = string.Empty;
                        if (!string.IsNullOrEmpty(Preferences.Current.LpaFormsModules))
                        {
                            if (Preferences.Current.LpaFormsModules.Contains(';'))
                            {
                                moduleId = Preferences.Current.LpaFormsModules.Split(';')[0];
                            }
                            else
                            {
                                moduleId = Preferences.Current.LpaFormsModules;
                            }
                            responseData = responseData.Replace("%MODULE_ID%", moduleId);
                        }
                        else
                        {
                            responseData = responseData.Replace("%MODULE_ID%", string.Empty);
                        }
                    }
                    else
                    {
                        // All remaining pages, including searchreport, PracticeAdvisor and the
                        // 2-telbeno pages, fetch the template named by the page itself.
                        responseData = GetDUITemplate(page);
                    }
                }
                // The switch and the jurisdiction, firm and pin-point replacements below run only
                // for a non-empty search text. With an empty one, the template keeps those
                // placeholders as fetched.
                if (!string.IsNullOrEmpty(searchText))
                {
                    switch (page)
                    {
                        case "Attorney":
                        case "Judge":
                            searchText = HttpUtility.UrlEncode(searchText);
                            // _entity is only overwritten when an entity's display text matches.
                            // With no match, these names come from an earlier call's match or stay
                            // as a new EntityData left them; string.Replace with a null value
                            // removes the placeholder.
                            responseData = responseData.Replace("%FIRST_NAME%", _entity.FirstName)
                                .Replace("%LAST_NAME%", _entity.LastName).Replace("%SEARCH_TERM%", searchText).Replace("%DISPLAY%", searchText);
                            break;
                        case "Company":
                            searchText = HttpUtility.UrlEncode(searchText);
                            responseData = responseData.Replace("%DISPLAY%", searchText).Replace("%SEARCH_TERM%", searchText);
                            break;
                        case "Firm":
                            searchText = HttpUtility.UrlEncode(searchText);
                            responseData = responseData.Replace("%SEARCH_TERM%", searchText).Replace("%DISPLAY%", searchText);
                            break;
                        case "Organization":
                            searchText = HttpUtility.UrlEncode(searchText);
                            responseData = responseData.Replace("%DISPLAY%", searchText).Replace("%SEARCH_TERM%", searchText);
                            break;
                        case "TermOfArt":
                            searchText = HttpUtility.UrlEncode(searchText);
                            responseData = responseData.Replace("%DISPLAY%", searchText).Replace("%SEARCH_TERM%", searchText);
                            break;
                        case "GlossaryTerm":
                            searchText = HttpUtility.UrlEncode(searchText);
                            responseData = responseData.Replace("%DISPLAY%", searchText).Replace("%SEARCH_TERM%", searchText);
                            break;
                        case "PracticeAdvisor":
                            // LpaFormsSearch fills the forms module ids and sets %CONTENTTYPE% to
                            // Forms. PracticeAdvice fills the practice-advice modules with
                            // "Practical Guidance". Any other value fills the practice-advice
                            // modules and leaves %CONTENTTYPE% untouched. Both comparisons are
                            // ordinal and case-sensitive.
                            if (!string.IsNullOrWhiteSpace(additionalParameters) && additionalParameters.Equals("LpaFormsSearch"))
                            {
                                searchText = HttpUtility.UrlEncode(searchText);
                                responseData = responseData.Replace("%SEARCH_TERM%", searchText).Replace("%MODULE_IDS%", Preferences.Current.LpaFormsModules != null ? Preferences.Current.LpaFormsModules : string.Empty).Replace("%CONTENTTYPE%", "Forms");
                            }
                            else if (!string.IsNullOrWhiteSpace(additionalParameters) && additionalParameters.Equals("PracticeAdvice"))
                            {
                                searchText = HttpUtility.UrlEncode(searchText);
                                responseData = responseData.Replace("%SEARCH_TERM%", searchText).Replace("%MODULE_IDS%", Preferences.Current.PracticeAdviceModules != null ? Preferences.Current.PracticeAdviceModules : string.Empty).Replace("%CONTENTTYPE%", "Practical Guidance");
                            }
                            else
                            {
                                searchText = HttpUtility.UrlEncode(searchText);
                                responseData = responseData.Replace("%SEARCH_TERM%", searchText).Replace("%MODULE_IDS%", Preferences.Current.PracticeAdviceModules != null ? Preferences.Current.PracticeAdviceModules : string.Empty);
                            }
                            break;
                        case "case":
                            searchText = HttpUtility.UrlEncode(searchText);
                            responseData = responseData.Replace("%NAME%", searchText.Replace("%SEARCH_TERM%", searchText)).Replace("%DOCUMENT_ID%", docId).Replace("%CONTENT_COMPONENT_ID%", cchId)
                                .Replace("%DOCUMENT_URL%", hrefMulti).Replace("%DOC_TITLE%", WebUtility.HtmlDecode(searchText));
                            break;
                        case "Document":
                            searchText = HttpUtility.UrlEncode(searchText);
                            // Fills the identifiers of the matched citation and its href, which
                            // may have been shortened at the urn:contentItem: marker above.
                            responseData = responseData.Replace("%NAME%", searchText.Replace("%SEARCH_TERM%", searchText)).Replace("%DOCUMENT_ID%", docId).Replace("%CONTENT_COMPONENT_ID%", cchId)
                                .Replace("%DOCUMENT_URL%", hrefMulti).Replace("%DOC_TITLE%", WebUtility.HtmlDecode(searchText));
                            if (!string.IsNullOrEmpty(citeUrl))
                            {
                                // The cite URL is parsed as a query string. When it is empty, none
                                // of the three optional parameters below is applied and their
                                // placeholders stay in the template; a missing priceplan likewise
                                // leaves %PRICE_PLAN% in place.
                                var nvc = HttpUtility.ParseQueryString(citeUrl);
                                
                             if (nvc != null && nvc.Get("priceplan") != null)
                                {
                                    responseData = responseData.Replace("%PRICE_PLAN%", nvc.Get("priceplan"));
                                }

                                // Only the exact lower-case strings true and false are copied. Any
                                // other value, such as True, or a missing key removes the whole
                                // &amp;iscasebase= fragment, so the link carries no such
                                // parameter.
                                if (nvc != null && nvc.Get("iscasebase") != null
                                    && ((nvc.Get("iscasebase") == "true") || (nvc.Get("iscasebase") == "false")))
                                {
                                    responseData = responseData.Replace("%CASE_BASE%", nvc.Get("iscasebase"));
                                }
                                else
                                {
                                    responseData = responseData.Replace("&amp;iscasebase=%CASE_BASE%","");
                                }

                                // Same rule as iscasebase: an exact true or false is copied, and
                                // anything else drops the &amp;isparallel= fragment.
                                if (nvc != null && nvc.Get("isparallel") != null
                                    && ((nvc.Get("isparallel") == "true") || (nvc.Get("isparallel") == "false")))
                                {
                                    responseData = responseData.Replace("%PARALLEL_CITE%", nvc.Get("isparallel"));
                                }
                                else
                                {
                                    responseData = responseData.Replace("&amp;isparallel=%PARALLEL_CITE%", "");
                                }


                            }

                            // %DOC_ID% is emptied when the href already contains the document id
                            // and otherwise receives it. With docId "D1", an href "a/D1" gives ""
                            // and "a/X" gives "D1".
                            responseData = hrefMulti.Contains(docId) ? responseData.Replace("%DOC_ID%", "") : responseData.Replace("%DOC_ID%", docId);
                            break;
                        case "multiplecitationcase":
                            searchText = HttpUtility.UrlEncode(searchText);
                            responseData = responseData.Replace("%NAME%", searchText.Replace("%SEARCH_TERM%", searchText)).Replace("%DOCUMENT_ID%", docId).Replace("%CUSTOM_FILTER%", customFilter);
                            _igonoreDelivery = true;
                            break;
                        case "tablecase":
                            searchText = HttpUtility.UrlEncode(searchText);
                            responseData = responseData.Replace("%NAME%", searchText.Replace("%SEARCH_TERM%", searchText)).Replace("%DOCUMENT_ID%", docId).Replace("%CUSTOM_FILTER%", customFilter);
                            _igonoreDelivery = true;
                            break;
                        case "genericcase":
                            searchText = HttpUtility.UrlEncode(searchText);
                            responseData = responseData.Replace("%NAME%", searchText.Replace("%SEARCH_TERM%", searchText)).Replace("%DOCUMENT_ID%", docId).Replace("%CUSTOM_FILTER%", customFilter)
                                .Replace("%GENERIC_HREF%",genericHref);
                            _igonoreDelivery = true;
                            break;
                        case "report":
                            searchText = HttpUtility.UrlEncode(searchText);
                            // Reached only when the page is exactly "report"; it fills the Shepard
                            // id and content component id of the matched citation.
                            responseData = responseData.Replace("%NAME%", searchText).Replace("%SHEPARD_ID%", shId).Replace("%SEARCH_TERM%", searchText).Replace("%CONTENT_COMPONENT_ID%", cchId);
                            break;
                        case "2-workfolders":
                            searchText = HttpUtility.UrlEncode(searchText);
                            responseData = responseData.Replace("%SEARCH_TERM%", searchText);
                            break;
                        case "NZLegislation":
                            searchText = HttpUtility.UrlEncode(searchText);
                            responseData = responseData.Replace("%NAME%", searchText.Replace("%SEARCH_TERM%", searchText)).Replace("%DOCUMENT_ID%", docId).Replace("%CONTENT_COMPONENT_ID%", cchId)
                                .Replace("%DOCUMENT_URL%", hrefMulti).Replace("%DOC_TITLE%", WebUtility.HtmlDecode(searchText));

                            responseData = hrefMulti.Contains(docId) ? responseData.Replace("%DOC_ID%", "") : responseData.Replace("%DOC_ID%", docId);
                            break;
                        default:
                            searchText = HttpUtility.UrlEncode(searchText);
                            // Covers every page without its own arm, such as 2-telbeno and
                            // searchreport. It fills the search term, the content type derived
                            // from the href (empty for 2-telbeno) and the practice-advice module
                            // ids.
                            responseData = responseData.Replace("%SEARCH_TERM%", searchText).Replace("%CONTENT_TYPE%", contentType)
                                .Replace("%MODULE_IDS%", Preferences.Current.PracticeAdviceModules != null ? Preferences.Current.PracticeAdviceModules : string.Empty);
                            break;
                    }

                    // Word2007Resource always sends an empty jurisdiction id, whatever the caller
                    // passed.
                    if (TelbenoConfiguration.TelbenoConfigurationInstance.Adaptation.Equals(TelbenoAdaptation.Word2007Resource))
                    {
                        jurisdictionId = string.Empty;
                    }

                    // CategoryName is XML-escaped because the filled template is parsed as XML
                    // below: "A & B" becomes "A &amp; B".
                    responseData = responseData
                                    .Replace("%JURISDICTION_ID%", jurisdictionId != null ? jurisdictionId : string.Empty)
                                    .Replace("%MY_FIRM%", Preferences.Current.CategoryName != null ? System.Security.SecurityElement.Escape(Preferences.Current.CategoryName) : string.Empty);

                    // With a pin-point id, %PIN_POINT_ID% is filled and the report/pin-page query
                    // fragment is removed. Without one, the pin-point fragment is removed, and the
                    // report fragment is filled from ftId and pId, or removed when there is no
                    // report id. For example, a citation with only report id R and pin page 5
                    // keeps "&amp;reportId=R&amp;pinPageId=5" and loses "&amp;pinpointid=...".
                    if (!string.IsNullOrEmpty(naviParm))
                    {
                        if (responseData.Contains("%PIN_POINT_ID%"))
                        {
                            responseData = responseData.Replace("%PIN_POINT_ID%", naviParm);
                        }
                        if (responseData.Contains("&amp;reportId=%REPORT_ID%&amp;pinPageId=%PIN_PAGE_ID%"))
                        {
                            responseData = responseData.Replace("&amp;reportId=%REPORT_ID%&amp;pinPageId=%PIN_PAGE_ID%", string.Empty);
                        }
                    }
                    else
                    {
                        if (responseData.Contains("&amp;pinpointid=%PIN_POINT_ID%"))
                        {
                            responseData = responseData.Replace("&amp;pinpointid=%PIN_POINT_ID%", string.Empty);
                        }
                        if (!string.IsNullOrEmpty(ftId))
                        {
                            if (responseData.Contains("%REPORT_ID%"))
                            {
                                responseData = responseData.Replace("%REPORT_ID%", ftId).Replace("%PIN_PAGE_ID%", pId);
                            }
                        }
                        else
                        {
                            if (responseData.Contains("&amp;reportId=%REPORT_ID%&amp;pinPageId=%PIN_PAGE_ID%"))
                            {
                                responseData = responseData.Replace("&amp;reportId=%REPORT_ID%&amp;pinPageId=%PIN_PAGE_ID%", string.Empty);
                            }
                        }
                    }
                }

                if (!string.IsNullOrEmpty(responseData))
                {
                    // Parsing needs well-formed XML; parse failures are not caught by this method
                    // and reach the caller.
                    var t = XDocument.Parse(responseData);
                    var data = t.Descendants("Data");
                    if (page == "case")
                    {
                        XElement lastElements = t.Descendants("Data").First();
                        if (lastElements != null)
                        {
                            m_contextDocument = new XDocument(lastElements);
                        }
                    }
                    else if (page.Contains("report"))
                    {
                        // Report pages, including searchreport, keep only the last Data element of
                        // the template.
                        XElement lastElements = t.Descendants("Data").Last();
                        if (lastElements != null)
                        {
                            m_contextDocument = new XDocument(lastElements);
                        }
                    }
                    else
                    {
                        // Other pages wrap the Data elements found into a new document; when none
                        // are found, m_contextDocument keeps its earlier value.
                        if (data.Count() != 0)
                            m_contextDocument = new XDocument(data);
                    }
                }
                return m_contextDocument;
            }
            catch (TelbenoAuthenticationException ex)
            {
                // Authentication failures are re-raised as a new TelbenoAuthenticationException
                // without the original as inner exception; a FormatException is wrapped below with
                // the original kept.
                throw new TelbenoAuthenticationException();
            }
            catch (FormatException ex)
            {
                throw new TelbenoServiceException("Exception occurred while formatting command string for query", ex);
            }
        }

        /// <summary>
        /// Returns the 2-searchall template text, fetched once and then read from the cache. Any
        /// failure is logged and yields an empty string instead of an exception.
        /// </summary>
        public string GetSearchCategoryList
        {
            get
            {
                try
                {
                    if (DuiTemplateList == null)
                    {
                        DuiTemplateList = new Dictionary<string, string>();
                    }
                    return GetDUITemplate("2-searchall");
                }
                catch (Exception ex)
                {
                    Telbeno.Zalsatia.Logger.AddInTrace.WriteException(ex);
                    return string.Empty;
                }
            }
        }

        /// <summary>
        /// Looks up the request's PageId in the cache. On a miss, it sends the request unchanged to
        /// a new DynamicUIServiceClient and stores whatever text comes back, empty or not, under
        /// that PageId.
        /// </summary>
        private string GetDUIforPageId(DUITemplateRequest entity)
        {
            string data =string.Empty;
            if (DuiTemplateList.ContainsKey(entity.PageId))
            {
                data = DuiTemplateList[entity.PageId];
            }

            else
            {
                data = new DynamicUIServiceClient().GetDUIforPageId(entity);
                _duiTemplateList.Add(entity.PageId, data);
            }
            return data;
        }

        /// <summary>
        /// Uses the same cache as GetDUIforPageId, keyed by the page name; on a miss it builds its
        /// own request tagged with ClientUsed "VSTO Client". Because the cache is shared, a key
        /// first filled by either helper is returned by the other without a new request.
        /// </summary>
        private string GetDUITemplate(string pageId)
        {
            string value = string.Empty;
            if (DuiTemplateList.ContainsKey(pageId))
            {
                value = DuiTemplateList[pageId];
            }

            else
            {
                DynamicUIServiceClient client = new DynamicUIServiceClient();
                DUITemplateRequest entity = new DUITemplateRequest();
                entity.PageId = pageId;
                entity.ClientUsed = "VSTO Client";
                value = client.GetDUIforPageId(entity);
                _duiTemplateList.Add(pageId, value);
            }
            return value;
        }

        /// <summary>
        /// Created once per instance and overwritten field by field on each match; it is never
        /// reset between calls.
        /// </summary>
        private EntityData _entity = new EntityData();
        /// <summary>
        /// Fills _citation and _entity from the context by matching the search text. Any exception,
        /// such as one from a null Citations collection, is logged and swallowed, leaving the
        /// fields as far as they were filled.
        /// </summary>
        private void SetLsaDetails(Context context, string searchText)
        {
            try
            {
                _citation = new CitationData();
                if (context != null)
                {
                    // Copies the first citation whose Display, Name or GetCitedDocsFullText equals
                    // the search text, ignoring case and the citation's surrounding spaces; later
                    // matches are ignored. For example, "smith v jones" matches a citation named "
                    // Smith v Jones ".
                    foreach (ICitation citation in context.Citations)
                    {
                        if (!string.IsNullOrEmpty(searchText))
                        {
                            if ((searchText.ToLower() == citation.Display.Trim().ToLower()) || (searchText.ToLower() == citation.Name.Trim().ToLower())
                                || (!string.IsNullOrEmpty(citation.GetCitedDocsFullText) && (searchText.ToLower() == citation.GetCitedDocsFullText.Trim().ToLower())))
                            {
                                _citation.DocumentId = citation.DocumentId;
                                _citation.ShepardId = citation.ShepardId;
                                _citation.ContentComponentId = citation.ContentComponentId;
                                _citation.CustomFilter = citation.CustomFilter;
                                _citation.HrefMulti = citation.HrefMulti;
                                _citation.IsSingleDoc = citation.IsSingleDoc;
                                _citation.PinPointId = citation.PinPointId;
                                _citation.reportId = citation.reportId;
                                _citation.pinPageId = citation.pinPageId;
                                _citation.CiteUrl = citation.CiteUrl;
                                _citation.Link = citation.Link;
                                break;
                            }
                        }
                    }

                    // Entities are matched on Display only, again taking the first match.
                    if (context.Entities != null)
                    {
                        foreach (Entity entity1 in context.Entities)
                        {
                            if (!string.IsNullOrEmpty(searchText))
                            {
                                if (searchText.ToLower() == entity1.Display.Trim().ToLower())
                                {
                                    _entity.Display = entity1.Display;
                                    _entity.FirstName = entity1.FirstName;
                                    _entity.LastName = entity1.LastName;
                                    _entity.ABN = entity1.ABN;
                                    _entity.ACN = entity1.ACN;
                                    _entity.Class = entity1.Class;
                                    _entity.CompanyType = entity1.CompanyType;
                                    _entity.CurrentNameStartDate = entity1.CurrentNameStartDate;
                                    _entity.DateOfRegistration = entity1.DateOfRegistration;
                                    _entity.DisplayName = entity1.DisplayName;
                                    _entity.FormerNames = entity1.FormerNames;
                                    _entity.ModifiedSinceLastReport = entity1.ModifiedSinceLastReport;
                                    _entity.PreviousStateOfRegistration = entity1.PreviousStateOfRegistration;
                                    _entity.Status = entity1.Status;
                                    _entity.SubClass = entity1.SubClass;
                                    _entity.TypeName = entity1.TypeName;
                                    _entity.UserText = entity1.UserText;
                                    _entity.StateRegistrationNumber = entity1.StateRegistrationNumber;
                                    _entity.BusinessNameStatus = entity1.BusinessNameStatus;
                                    _entity.DateOfCancellation = entity1.DateOfCancellation;
                                    _entity.FormerStateNumber = entity1.FormerStateNumber;
                                    _entity.RenewalDate = entity1.RenewalDate;
                                    _entity.CompanyURL = entity1.CompanyURL;
                                    _entity.CompanyDate = entity1.CompanyDate;
                                    break;
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Errors are not rethrown, so GetContextBasedData proceeds with whatever was
                // matched before the failure.
                Telbeno.Zalsatia.Logger.AddInTrace.WriteException(ex);
            }
        }

        /// <summary>
        /// Maps an href to a content type label; GB cases are grouped with AU cases, and the
        /// 2-telbeno page always gets an empty type.
        /// </summary>
        private string GetContentType(string href, string page)
        {
            string contentType = string.Empty;

            if (page.Equals("2-telbeno"))
            {
                contentType = string.Empty;
            }
            else if (href.Contains("legislation-au", StringComparison.CurrentCultureIgnoreCase))
            {
                contentType = "au legislation";
            }
            else if (href.Contains("legislation-nz", StringComparison.CurrentCultureIgnoreCase))
            {
                contentType = "nz legislation";
            }
            else if (href.Contains("cases-au", StringComparison.CurrentCultureIgnoreCase) || href.Contains("cases-gb", StringComparison.CurrentCultureIgnoreCase))
            {
                contentType = "au cases";
            }
            else if (href.Contains("cases-nz", StringComparison.CurrentCultureIgnoreCase))
            {
                contentType = "nz cases";
            }

            return contentType;
        }
    }
}
