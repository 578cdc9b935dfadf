/*
 * Decides what the add-in's ribbon shows: each public Get…/…GetVisible callback reads flags from
 * Preferences.Current, its TelbenoUserEntitlement or TelbenoRibbonEntitlement, and often the
 * configured TelbenoAdaptation, then returns a visibility, size, image or tab label for one
 * control. Every ribbon callback wraps its body in try/catch, logs through AddInTrace and falls
 * back to false, the regular size or null, so a failed preference lookup hides or shrinks a
 * control rather than breaking the ribbon. GetPrecedentImageSize and GetImageToDisplay test the
 * same three ribbon entitlements, so a control drawn large also gets the large image set.
 * GetOriginalVisibility hands the control's window to GetOriginalDocumentVisible, which scans the
 * active document's custom properties and records matches in OriginallDocMetadata.
 * PasteHTMLContent wraps an HTML fragment in the clipboard HTML header built by HtmlClipboardData,
 * pastes it at the end of a document after a page break and bookmarks the pasted span.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Security.Principal;
using System.Text;
using System.Windows.Forms;
using Microsoft.Office.Core;
using Microsoft.Office.Interop.Word;
using WordApp = Microsoft.Office.Interop.Word.Application;
using Task = System.Threading.Tasks.Task;
using Telbeno.Zalsatia.ClientProxy;
using Telbeno.Zalsatia.Common;
using Telbeno.Zalsatia.ContractCompanion;
using Telbeno.Zalsatia.Helper;
using Telbeno.ZALSATIA.Manager;
using Telbeno.Zalsatia.ClientFacade;
using Telbeno.Zalsatia.Logger;
using System.IO.Compression;
using System.Text.RegularExpressions;
using System.ServiceProcess;
using System.Reflection;
using Microsoft.Win32;
using Telbeno.Zalsatia.Dialogs;
using IWin32Window = System.Windows.Interop.IWin32Window;
using System.Xml.XPath;
using System.Xml.Serialization;
using System.Drawing;
using System.IO.Packaging;
using System.ComponentModel;
using System.Globalization;
using Diag = System.Diagnostics;
using PT = Telbeno.Zalsatia.Common.PlatformType;
using System.Windows.Interop;
using Microsoft.Win32.SafeHandles;

namespace Telbeno.Zalsatia.Ribbon
{
    /// <summary>
    /// Class that carries out actions for custom UI elements in ACD UAT
    /// </summary>
    /// <remarks>
    /// Note: In COM Visible classes, public methods called from Ribbon must be suffixed by 
    /// 'OnAction'
    /// </remarks>
    public abstract partial class AbstractRibbon : IDisposable
    {
        /// <summary>
        /// Static, so one list is shared by every instance of every ribbon subclass for the life of
        /// the add-in; each listed Word document stays referenced while it remains in the list.
        /// </summary>
        public static List<Microsoft.Office.Interop.Word.Document> DocumentHistory = new List<Microsoft.Office.Interop.Word.Document>();
        /// <summary>
        /// Static flag shared across all ribbon instances, starting false.
        /// </summary>
        public static bool tabselected = false;

        private static WordApp _application = null;

        #region IRibbon Events

        /// <summary>
        /// Returns Large for the LitigationAndDocTools, LitigationOnly and TransactionalOnly ribbon
        /// entitlements and Regular for any other entitlement or on an exception. For example, a
        /// LitigationOnly user gets Large, while a LawSchool user gets Regular.
        /// </summary>
        public RibbonControlSize GetPrecedentImageSize(IRibbonControl ctrl)
        {
            try
            {
                // A null control returns Large before preferences are read, so this path cannot
                // throw.
                if (ctrl == null)
                    return RibbonControlSize.RibbonControlSizeLarge;
                else
                {
                    // The same three-flag test appears in GetImageToDisplay; keep both in step or
                    // a large button will be given a small image.
                    RibbonEntitlement legalRibbonEntitlement = Preferences.Current.TelbenoRibbonEntitlement;
                    if (legalRibbonEntitlement.LitigationAndDocTools || legalRibbonEntitlement.LitigationOnly || legalRibbonEntitlement.TransactionalOnly)
                        return RibbonControlSize.RibbonControlSizeLarge;
                    else
                        return RibbonControlSize.RibbonControlSizeRegular;
                }
            }
            catch (Exception e)
            {
                AddInTrace.WriteException(e);
            }

            return RibbonControlSize.RibbonControlSizeRegular;
        }

        /// <summary>
        /// Shown only when the user has the Litigation entitlement; a null control or a failed
        /// lookup hides it.
        /// </summary>
        public bool GetClausesSamplesVisibility(IRibbonControl ctrl)
        {
            try
            {
                if (ctrl == null)
                    return false;
                else
                    return Preferences.Current.TelbenoUserEntitlement.Litigation;
            }
            catch (Exception e)
            {
                AddInTrace.WriteException(e);
            }

            return false;
        }

        /// <summary>
        /// Chooses the "32" resource for each known button when the ribbon entitlement is one of
        /// the large-size three, otherwise the "16" resource when it is one of the five listed
        /// combinations. For example, LitigationOnly with Id "btnBMP" yields BMP32, and LawSchool
        /// with the same Id yields BMP16. An unknown Id, or an entitlement in neither group, yields
        /// null.
        /// </summary>
        public System.Drawing.Image GetImageToDisplay(IRibbonControl ctrl)
        {
            try
            {
                if (ctrl == null)
                    return null;
                else
                {
                    // Declared dynamic so the object returned by ResourceManager.GetObject
                    // converts to Image only at return; if the resource is not an Image, that
                    // conversion throws and the catch returns null.
                    dynamic image = null;

                    RibbonEntitlement legalRibbonEntitlement = Preferences.Current.TelbenoRibbonEntitlement;
                    // Tested before the small-image group, so when flags from both groups are set,
                    // a known Id gets the "32" image.
                    if (legalRibbonEntitlement.LitigationAndDocTools || legalRibbonEntitlement.LitigationOnly || legalRibbonEntitlement.TransactionalOnly)
                    {
                        switch (ctrl.Id)
                        {
                            case "btnBMP":
                                image = Resources.ResourceManager.GetObject("BMP32");
                                return image;
                            case "btnClausesContract":
                                image = Resources.ResourceManager.GetObject("ClausesContracts32");
                                return image;
                            case "btnFormsSamples":
                                image = Resources.ResourceManager.GetObject("SamplesForms32");
                                return image;
                            // An unknown Id in the first group does not return here; it falls
                            // through to the second group check and, if that also misses, ends as
                            // null.
                            default:
                                break;
                        }
                    }
                    // Reached only when the first group did not return, which covers both a
                    // different entitlement and an Id not listed in the first switch.
                    if (legalRibbonEntitlement.LitigationAndTransactional || legalRibbonEntitlement.LawSchool || legalRibbonEntitlement.LawSchoolWithoutPins || legalRibbonEntitlement.LitigationTransactionalAndDocTools || legalRibbonEntitlement.LawSchoolAndDocTools)
                    {
                        switch (ctrl.Id)
                        {
                            case "btnBMP":
                                image = Resources.ResourceManager.GetObject("BMP16");
                                break;
                            case "btnClausesContract":
                                image = Resources.ResourceManager.GetObject("ClausesContracts16");
                                break;
                            case "btnFormsSamples":
                                image = Resources.ResourceManager.GetObject("SamplesForms16");
                                break;
                            default:
                                break;
                        }
                        return image;
                    }
                    return image;
                }
                
            }
            catch (Exception ex)
            {
                AddInTrace.WriteException(ex);
                return null;
            }
        }

        public bool GetAnalyzeVisibility(IRibbonControl ctrl)
        {
            try
            {
                // Controlled only by the FindAll user entitlement; the control argument is not
                // used.
                return Preferences.Current.TelbenoUserEntitlement.FindAll;
            }
            catch (Exception ex)
            {
                AddInTrace.WriteException(ex);
                return false;
            }
        }

        /// <summary>
        /// Return the visibility for word rake feature from outlook
        /// </summary>
        /// <param name="ctrl">Ribbon control</param>
        /// <returns></returns>
        public bool GetWordRakeVisibilityOutlook(IRibbonControl ctrl)
        {
            try
            {
                return Preferences.Current.TelbenoUserEntitlement.WordRakeOutlook;
            }
            catch (Exception ex)
            {
                AddInTrace.WriteException(ex);
                return false;
            }
        }

        /// <summary>
        /// Return the visibility for WordRake feature but in Word.
        /// </summary>
        /// <param name="ctrl">Ribbon control</param>
        /// <returns></returns>
        public bool GetWordRakeVisibilityWord(IRibbonControl ctrl)
        {
            try
            {
                return Preferences.Current.TelbenoUserEntitlement.WordRakeWord;
            }
            catch (Exception ex)
            {
                AddInTrace.WriteException(ex);
                return false;
            }
        }

        public bool GetNonDocToolsShepardizeVisibility(IRibbonControl ctrl)
        {
            try
            {
                // No entitlement is consulted here; the control is shown in every case.
                return true;
            }
            catch (Exception ex)
            {
                AddInTrace.WriteException(ex);
                return false;
            }
        }


        public bool GetCitedDocsVisibility(IRibbonControl ctrl)
        {
            try
            {
                // Under the DTEIL adaptation the cited-documents control needs both GCD and
                // DocTools; in every other adaptation GCD alone decides. For example, a DTEIL user
                // with GCD but without DocTools sees nothing.
                if (TelbenoConfiguration.TelbenoConfigurationInstance.Adaptation.Equals(TelbenoAdaptation.DTEIL))
                {
                    return Preferences.Current.TelbenoUserEntitlement.GCD && Preferences.Current.TelbenoUserEntitlement.DocTools;
                }

                return Preferences.Current.TelbenoUserEntitlement.GCD;
            }
            catch (Exception ex)
            {
                AddInTrace.WriteException(ex);
                return false;
            }
        }

        public bool GetLinkToCiteVisibility(IRibbonControl ctrl)
        {
            try
            {
                // Controlled only by the LinkToCites user entitlement.
                return Preferences.Current.TelbenoUserEntitlement.LinkToCites;
            }
            catch (Exception ex)
            {
                AddInTrace.WriteException(ex);
                return false;
            }
        }

        public bool GetSearchVisibility(IRibbonControl ctrl)
        {
            try
            {
                // Returns true regardless of entitlement or control.
                return true;
            }
            catch (Exception ex)
            {
                AddInTrace.WriteException(ex);
                return false;
            }
        }

        /// <summary>
        /// To be used for internal debugging purposes only.
        /// </summary>
        /// <param name="ctrl"></param>
        /// <returns></returns>
        public bool GetOriginalVisibility(IRibbonControl ctrl)
        {
            try
            {
                if (ctrl == null)
                    return false;
                // The control's Context is the window hosting the ribbon; it is passed as dynamic
                // so GetOriginalDocumentVisible can reach its Application late-bound.
                dynamic window = ctrl.Context;
                // True only when the active document carries exactly one matching document-ID
                // property, as worked out in GetOriginalDocumentVisible.
                if (GetOriginalDocumentVisible(window)) // the value returned is based on if document is original, or different versions.
                {
                    return true;
                }
                return false;
            }
            catch (Exception ex)
            {
                AddInTrace.WriteException(ex);
                return false;
            }
        }

        #endregion //IRibbon Events

        #region CCMR
        // Method to convert HTML Data to String
        private static string HtmlClipboardData(System.Text.StringBuilder input)
        {
            // A null builder throws here; PasteHTMLContent, the caller in this class, catches and
            // logs it.
            if (!string.IsNullOrEmpty(input.ToString()))
            {
                // The pattern has no Singleline option, so the title must sit on one line for the
                // match to succeed; the greedy .* runs to the last </h1> on that line.
                const string pattern = @"<h1 id=""SS_DocumentTitle"">(?<content>.*)</h1>";
                Match headingMtach = Regex.Match(input.ToString(),pattern, RegexOptions.IgnoreCase);

                if (headingMtach.Success)
                {
                    // StringBuilder.Replace changes the caller's builder in place and replaces
                    // every occurrence of the matched heading text, turning the title into a 24px
                    // bold div.
                    input = input.Replace(headingMtach.Value, "<div style=\"font-size:24px\">"+ "<b>" + headingMtach.Groups["content"].Value + "</b>" +  "</div>");
                }
            }

            // Even empty input is wrapped in the span and the header below, giving a valid
            // clipboard block with an empty span as its fragment.
            input.Insert(0, "<SPAN>");
            input.Append("</SPAN>");

            // Formatting the header with four zeros gives its fixed length, because each offset is
            // padded to eight digits: 13 + 20 + 18 + 24 + 22 = 97 characters. StartHTML therefore
            // points at the first character of "<HTML>".
            int StartHTML_Value = string.Format(CultureInfo.InvariantCulture, "Version:1.0\r\nStartHTML:{0:00000000}\r\nEndHTML:{1:00000000}\r\nStartFragment:{2:00000000}\r\nEndFragment:{3:00000000}\r\n", 0, 0, 0, 0).Length;
            // The HTML, BODY and StartFragment marker prefix is 8 + 41 + 20 = 69 characters, so
            // StartFragment is 97 + 69 = 166.
            int StartFragment_Value = StartHTML_Value + "<HTML>\r\n<BODY style=\"Margin:0px 15px 0px 15px\">\r\n<!--StartFragment-->".Length;
            // The fragment's length is counted in UTF-8 bytes because the clipboard HTML format
            // measures offsets in bytes. The header and markers are plain ASCII, so their
            // character counts equal their byte counts. For input "abc", the wrapped
            // "<SPAN>abc</SPAN>" is 16 bytes, so EndFragment is 182.
            int EndFragment_Value = StartFragment_Value + Encoding.UTF8.GetByteCount(input.ToString());
            // The closing markers add 38 characters; continuing the example, EndHTML is 182 + 38 =
            // 220.
            int EndHTML_Value = EndFragment_Value + "\r\n<!--EndFragment-->\r\n</BODY>\r\n</HTML>".Length;

            // The real header must use the same format string as the zero-filled one above;
            // otherwise its length differs from StartHTML_Value and every offset becomes wrong.
            string headerString = string.Format(CultureInfo.InvariantCulture, "Version:1.0\r\nStartHTML:{0:00000000}\r\nEndHTML:{1:00000000}\r\nStartFragment:{2:00000000}\r\nEndFragment:{3:00000000}\r\n", StartHTML_Value, EndHTML_Value, StartFragment_Value, EndFragment_Value) + "<HTML>\r\n<BODY style=\"Margin:0px 15px 0px 15px\">\r\n<!--StartFragment-->";
            input.Insert(0, headerString);
            input.Append("\r\n<!--EndFragment-->\r\n</BODY>\r\n</HTML>");
            return input.ToString();
        }

        /// <summary>
        /// Method to paste HTML content into document. The document will be empty when this method is called.
        /// </summary>
        /// <param name="aDoc">Document in which HTML content will be pasted</param>
        /// <param name="htmlFragment">HTML Fragment that has to be pasted</param>
        public static void PasteHTMLContent(Microsoft.Office.Interop.Word.Document aDoc, System.Text.StringBuilder htmlFragment, int bookmarkNumber)
        {
            try
            {
                // We used to have wdWord11 as being the types of options for paste but that keeps failing
                // on machines where MSword 2012 version is not there. So, PasteSpecial wdPasteHTML is used.
                object missing = System.Reflection.Missing.Value;
                object type = Microsoft.Office.Interop.Word.WdPasteDataType.wdPasteHTML;

                // The HTML reaches Word through the system clipboard, which this method overwrites
                // and later clears.
                System.Windows.Forms.DataObject dataObject = new System.Windows.Forms.DataObject();

                //1. Insert the content
                object objWhat = Microsoft.Office.Interop.Word.WdCollapseDirection.wdCollapseEnd;

                // Collapsing the whole-document range to its end appends the break and the pasted
                // content after any existing text.
                Range rng = aDoc.Content;
                object objCollapse = WdCollapseDirection.wdCollapseEnd;

                rng.Collapse(ref objCollapse);

                // objCollapse is reused as the by-ref argument: first the collapse direction, then
                // the break type, and later the bookmark range.
                objCollapse = WdBreakType.wdPageBreak;
                rng.InsertBreak(ref objCollapse);

                // The clipboard must hold the formatted HTML before PasteSpecial runs; passing
                // false to SetDataObject means the data is not kept on the clipboard after the
                // application exits.
                dataObject.SetData(System.Windows.Forms.DataFormats.Html, HtmlClipboardData(htmlFragment));
                System.Windows.Forms.Clipboard.SetDataObject(dataObject,false);

                // The range end is read just before and just after the paste, so the bookmark
                // covers the span between those two positions.
                int fromPosition = rng.End;
                rng.PasteSpecial(ref missing, ref missing, ref missing, ref missing, ref type, ref missing, ref missing);

                int toPosition = rng.End;

                Microsoft.Office.Interop.Word.Bookmarks aDocBookMarks = aDoc.Bookmarks;

                // Calls that reuse a bookmarkNumber reuse the same bookmark name.
                string bName = "ACDBookmark" + bookmarkNumber.ToString();// Since ACD has only one bookmark insertion for only one bmp file
                objCollapse = ((_Document)aDoc).Range(fromPosition, toPosition);
                aDocBookMarks.Add(bName, objCollapse);
                // Clear runs only when every earlier step succeeded; if a step throws, the HTML
                // stays on the clipboard and the exception is only logged.
                System.Windows.Forms.Clipboard.Clear();
            }
            catch (Exception e)
            {
                AddInTrace.WriteException(e);
            }

        }

        #endregion

        /// <summary>
        /// Returns true only when exactly one distinct custom property name in the active document
        /// matches the LADocumentID pattern; none, several, a read failure, or a leading
        /// null-valued property gives false.
        /// </summary>
        private bool GetOriginalDocumentVisible(dynamic window)
        {
            Microsoft.Office.Interop.Word.Document aDoc = null;
            DocumentProperties objDocCustomProperties = null;

            try
            {
                // The Word application is taken from the window only the first time and then kept
                // in m_WordApp for later calls.
                if (m_WordApp == null)
                    m_WordApp = window.Application;
                aDoc = m_WordApp.ActiveDocument;

                objDocCustomProperties = aDoc.CustomDocumentProperties as DocumentProperties;

                // docText gathers "Name : value" lines only so the loop can tell whether any
                // non-null value has been seen yet.
                string docText = string.Empty;

                List<string> docMetadataCollection = new List<string>();

                if (objDocCustomProperties != null)
                {
                    foreach (DocumentProperty prop in objDocCustomProperties)
                    {
                        object value = null;
                        // Failures while reading one property are swallowed, so a single
                        // unreadable property is skipped rather than ending the scan.
                        try
                        {
                            value = prop.Value;

                            if (value != null)
                                docText += string.Format("{0} : {1}{2}", prop.Name, value, Environment.NewLine);

                            // If the first properties all have null values, docText is still empty
                            // and the method returns false at once, before any LADocumentID name
                            // is examined.
                            if (!string.IsNullOrEmpty(docText))
                            {
                                string docPropName = prop.Name;
                                if (docPropName.Contains("LADocumentID"))
                                {
                                    // The pattern requires "LADocumentID:urn:contentItem:"
                                    // followed by four hyphen-ended groups of four letters or
                                    // digits, one hyphen-ended group of five, and a final pair. It
                                    // is unanchored and case-insensitive, so it can match anywhere
                                    // in the name.
                                    string metatValue = String.Concat(@"LADocumentID:urn:contentItem:", @"([0-9A-Z]{4}\-){4}([A-Z0-9]{5}\-){1}([A-Z0-9]{2})");
                                    Regex regex = new Regex(metatValue, RegexOptions.IgnoreCase);

                                    // The pattern is tested against the property's name, not its
                                    // value, so the ID must be part of the name itself.
                                    bool matchesDocumentId = regex.Match(docPropName).Success;
                                    if (matchesDocumentId)
                                    {

                                        // A name is counted once per call, so a repeated name does
                                        // not push the count above one.
                                        if (!docMetadataCollection.Contains(docPropName))
                                        {
                                            docMetadataCollection.Add(docPropName);
                                            // The dictionary keeps the first list stored for a
                                            // document. Because the list is stored by reference,
                                            // names this call adds later also appear under that
                                            // key.
                                            if (!OriginallDocMetadata.ContainsKey(aDoc))
                                            {
                                                OriginallDocMetadata.Add(aDoc, docMetadataCollection);
                                            }
                                        }
                                    }
                                }
                            }
                            else
                            {
                                return false;
                            }
                        }
                        catch
                        {
                            
                        }

                    }
                }

                // Zero matches and two or more different matches both give false; only a count of
                // exactly one makes the control visible.
                if (docMetadataCollection.Count > 1 || docMetadataCollection.Count.Equals(0))
                {
                    return false;
                }
                else
                {
                    return true;
                }
            }
            catch (Exception ex)
            {
                AddInTrace.WriteException(ex);
                return false;
            }
            finally
            {
                // Runs on every exit, including the early return inside the loop, so the COM
                // properties collection is released each time.
                if (objDocCustomProperties != null)
                    Marshal.ReleaseComObject(objDocCustomProperties);
            }
        }
        public bool GetWorkFoldersVisibility(IRibbonControl ctrl)
        {
            try
            {
                // Controlled only by the WorkFolders user entitlement.
                return Preferences.Current.TelbenoUserEntitlement.WorkFolders;
            }
            catch (Exception ex)
            {
                AddInTrace.WriteException(ex);
                return false;
            }
        }
        public bool GetMyComputerVisibility(IRibbonControl ctrl)
        {
            try
            {
                // Controlled only by the MyComputer user entitlement.
                return Preferences.Current.TelbenoUserEntitlement.MyComputer;
            }
            catch (Exception ex)
            {
                AddInTrace.WriteException(ex);
                return false;
            }
        }

        public bool GetUploadWorkFoldersVisibility(IRibbonControl ctrl)
        {
            try
            {
                // Upload visibility follows the UploadFile entitlement, not WorkFolders.
                return Preferences.Current.TelbenoUserEntitlement.UploadFile;
            }
            catch (Exception ex)
            {
                AddInTrace.WriteException(ex);
                return false;
            }
        }

        //GetAddToClauseBankVisibility
        public bool GetAddToClauseBankVisibility(IRibbonControl ctrl)
        {
            try
            {
                // Controlled only by the ClauseBank user entitlement.
                return Preferences.Current.TelbenoUserEntitlement.ClauseBank;
            }
            catch (Exception ex)
            {
                AddInTrace.WriteException(ex);
                return false;
            }
        }

        public bool GetOpenWorkFoldersVisibility(IRibbonControl ctrl)
        {
            try
            {
                // Controlled only by the OpenFolders user entitlement.
                return Preferences.Current.TelbenoUserEntitlement.OpenFolders;
            }
            catch (Exception ex)
            {
                AddInTrace.WriteException(ex);
                return false;
            }
        }

        //GetTelbenoAdvanceVisibility
        public bool GetTelbenoAdvanceVisibility(IRibbonControl ctrl)
        {
            try
            {
                // Controlled only by the TelbenoAdvance user entitlement.
                return Preferences.Current.TelbenoUserEntitlement.TelbenoAdvance;
            }
            catch (Exception ex)
            {
                AddInTrace.WriteException(ex);
                return false;
            }
        }
        /// <summary>
        /// Visibility for Context Menu Search (On Right Click Search)
        /// </summary>
        public bool ContextMenuSearchGetVisible(IRibbonControl ctrl)
        {
            try
            {
                // Right-click search is shown for any non-null control, with no entitlement check.
                if (ctrl == null)
                {
                    return false;
                }
                else
                {
                    return true;
                }
               
            }
            catch (Exception ex)
            {
                AddInTrace.WriteException(ex);
                return false;
            }
        }
        public bool GetLegalTermsVisibility(IRibbonControl ctrl)
        {
            try
            {
                // The entity-type callbacks from here on read a per-user preference flag rather
                // than an entitlement.
                return Preferences.Current.LegalTermsvisible;
            }
            catch (Exception ex)
            {
                AddInTrace.WriteException(ex);
                return false;
            }
        }

        public bool GetDefinedTermsVisibility(IRibbonControl ctrl)
        {
            try
            {
                return Preferences.Current.DefinedTermsvisible;
            }
            catch (Exception ex)
            {
                AddInTrace.WriteException(ex);
                return false;
            }
        }

        public bool GetPrecedentVisibility(IRibbonControl ctrl)
        {
            try
            {
                // Read straight from the Precedentvisible preference, independent of the ribbon
                // entitlement that sizes the precedent image.
                return Preferences.Current.Precedentvisible;
            }
            catch (Exception ex)
            {
                AddInTrace.WriteException(ex);
                return false;
            }
        }

        public bool GetClausesVisibility(IRibbonControl ctrl)
        {
            try
            {
                return Preferences.Current.Clausesvisible;
            }
            catch (Exception ex)
            {
                AddInTrace.WriteException(ex);
                return false;
            }
        }

        //GetCaseCitationsVisibility
        public bool GetCaseCitationsVisibility(IRibbonControl ctrl)
        {
            try
            {
                // Controlled only by the CaseCitationsVisible preference.
                return Preferences.Current.CaseCitationsVisible;
            }
            catch (Exception ex)
            {
                AddInTrace.WriteException(ex);
                return false;
            }
        }

        public bool GetLegislationsVisibility(IRibbonControl ctrl)
        {
            try
            {
                // Controlled only by the LegislationtitlesVisible preference.
                return Preferences.Current.LegislationtitlesVisible;
            }
            catch (Exception ex)
            {
                AddInTrace.WriteException(ex);
                return false;
            }
        }

        public bool GetCompaniesVisibility(IRibbonControl ctrl)
        {
            try
            {
                return Preferences.Current.Companiesvisible;
            }
            catch (Exception ex)
            {
                AddInTrace.WriteException(ex);
                return false;
            }
        }

        public bool GetOrganizationVisibility(IRibbonControl ctrl)
        {
            try
            {
                return Preferences.Current.Organizationvisible;
            }
            catch (Exception ex)
            {
                AddInTrace.WriteException(ex);
                return false;
            }
        }

        public bool GetAttorneysVisibility(IRibbonControl ctrl)
        {
            try
            {
                // Controlled only by the AttorneyVisible preference.
                return Preferences.Current.AttorneyVisible;
            }
            catch (Exception ex)
            {
                AddInTrace.WriteException(ex);
                return false;
            }
        }

        //GetJudgesVisibility
        public bool GetJudgesVisibility(IRibbonControl ctrl)
        {
            try
            {
                return Preferences.Current.Judgesvisible;
            }
            catch (Exception ex)
            {
                AddInTrace.WriteException(ex);
                return false;
            }
        }

        public bool GetLawfirmsVisibility(IRibbonControl ctrl)
        {
            try
            {
                // Controlled only by the LawFirmVisible preference.
                return Preferences.Current.LawFirmVisible;
            }
            catch (Exception ex)
            {
                AddInTrace.WriteException(ex);
                return false;
            }
        }

        public bool GetFormsVisibility(IRibbonControl ctrl)
        {
            try
            {
                // Needs both LPA and LPAForms, the DTEIL adaptation, and then the FormsVisible
                // preference. For example, an entitled DTEIL user who has turned FormsVisible off
                // sees nothing, and every other adaptation always gets false.
                if (Preferences.Current.TelbenoUserEntitlement.LPA && Preferences.Current.TelbenoUserEntitlement.LPAForms)
                {
                    if (TelbenoConfiguration.TelbenoConfigurationInstance.Adaptation.Equals(TelbenoAdaptation.DTEIL))
                        return Preferences.Current.FormsVisible;
                }
                return false;
            }
            catch (Exception ex)
            {
                AddInTrace.WriteException(ex);
                return false;
            }
        }

        public bool GetLPAGroupVisibility(IRibbonControl ctrl)
        {
            try
            {
                // The outer test is an OR, so DTEIL users pass it without LPA, while other
                // adaptations need LPA. For example, a non-DTEIL user without LPA gets false even
                // with Cases.
                if (Preferences.Current.TelbenoUserEntitlement.LPA || TelbenoConfiguration.TelbenoConfigurationInstance.Adaptation.Equals(TelbenoAdaptation.DTEIL))
                {
                    // Inside, any one of LPASearch, LPAForms, Cases or Bpm makes the group
                    // visible.
                    if (Preferences.Current.TelbenoUserEntitlement.LPASearch || Preferences.Current.TelbenoUserEntitlement.LPAForms)
                    {
                        return true;
                    }
                    else
                    {
                        if (Preferences.Current.TelbenoUserEntitlement.Cases || Preferences.Current.TelbenoUserEntitlement.Bpm)
                        {
                            return true;
                        }
                        return false;
                    }
                }
                return false;
            }
            catch (Exception ex)
            {
                AddInTrace.WriteException(ex);
                return false;
            }
        }

        public bool GetPracticeAdviceRibbonVisibility(IRibbonControl ctrl)
        {
            try
            {
                // Shown only when both LPASearch and the DTEIL adaptation hold.
                if (Preferences.Current.TelbenoUserEntitlement.LPASearch)
                {
                    if (TelbenoConfiguration.TelbenoConfigurationInstance.Adaptation.Equals(TelbenoAdaptation.DTEIL))
                        return true;
                }
                return false;
            }
            catch (Exception ex)
            {
                AddInTrace.WriteException(ex);
                return false;
            }
        }

        public bool GetFormsRibbonVisibility(IRibbonControl ctrl)
        {
            try
            {
                // Shown only when both LPAForms and the DTEIL adaptation hold.
                if (Preferences.Current.TelbenoUserEntitlement.LPAForms)
                {
                    if (TelbenoConfiguration.TelbenoConfigurationInstance.Adaptation.Equals(TelbenoAdaptation.DTEIL))
                        return true;
                }
                return false;
            }
            catch (Exception ex)
            {
                AddInTrace.WriteException(ex);
                return false;
            }
        }

        public bool GetShepardsVisibility(IRibbonControl ctrl)
        {
            try
            {
                // An LPA-only user under DTEIL never sees this control, whatever citation
                // entitlements they hold.
                if (Preferences.Current.TelbenoUserEntitlement.LPAOnly)
                {
                    if (TelbenoConfiguration.TelbenoConfigurationInstance.Adaptation.Equals(TelbenoAdaptation.DTEIL))
                    {
                        return false;
                    }
                }

                // In Word any of GCD, LinkToCites or DocTools is enough; in any other Office
                // application only GCD counts. For example, a Word user with only DocTools sees
                // it, but the same user elsewhere does not.
                if (CurAppType.Equals(OfficeAppType.MSWORD))
                    return Preferences.Current.TelbenoUserEntitlement.GCD || Preferences.Current.TelbenoUserEntitlement.LinkToCites || Preferences.Current.TelbenoUserEntitlement.DocTools;
                return Preferences.Current.TelbenoUserEntitlement.GCD;
            }
            catch (Exception ex)
            {
                AddInTrace.WriteException(ex);
                return false;
            }
        }

        public bool GetTableOfContentVisibility(IRibbonControl ctrl)
        {
            try
            {
                // Outside DTEIL, or without DocTools, the method falls through to the final false.
                if (TelbenoConfiguration.TelbenoConfigurationInstance.Adaptation.Equals(TelbenoAdaptation.DTEIL) && Preferences.Current.TelbenoUserEntitlement.DocTools)
                {
                    return Preferences.Current.TableOfContents;
                }
            }
            catch (Exception ex)
            {
                AddInTrace.WriteException(ex);
                return false;
            }
            return false;
        }

        public string GetAddInTabName(IRibbonControl ctrl)
        {
            try
            {
                string RibbonTitle = string.Empty;
                // Version is split on dots and only its first component is compared; a null
                // Version throws and the catch returns null.
                string[] officeVersion = Version.Split('.');

                if (TelbenoConfiguration.TelbenoConfigurationInstance.Adaptation.Equals(TelbenoAdaptation.LTSWORD) || TelbenoConfiguration.TelbenoConfigurationInstance.Adaptation.Equals(TelbenoAdaptation.DTEIL))
                {
                    // When the first version component is "15", the label is upper-cased with
                    // current-culture rules: "ZALSAREN®", with the symbol unchanged.
                    if (officeVersion[0] == "15")
                        RibbonTitle = "ZalsaRen®".ToUpper();
                    else
                        RibbonTitle = "ZalsaRen®";


                }
                else if (TelbenoConfiguration.TelbenoConfigurationInstance.Adaptation.Equals(TelbenoAdaptation.LTDWORD) || (TelbenoConfiguration.TelbenoConfigurationInstance.Adaptation.Equals(TelbenoAdaptation.MATAD)))
                {
                    // The draft adaptations follow the same rule and show "TELBENO® DRAFT" under
                    // the same condition.
                    if (officeVersion[0] == "15")
                        RibbonTitle = "Telbeno® Draft".ToUpper();
                    else
                        RibbonTitle = "Telbeno® Draft";


                }
                // Any adaptation other than the four tested returns an empty string, which differs
                // from the null returned on an exception.
                return RibbonTitle;
            }
            catch (Exception ex)
            {
                AddInTrace.WriteException(ex);
                return null;
            }
        }
    }
}
