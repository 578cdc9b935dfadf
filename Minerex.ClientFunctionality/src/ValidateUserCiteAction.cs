/*
 * Validates a citation string the user typed for an existing cite bookmark. ValidateUserCite sends
 * partial document text containing that string to the Minerex service. From the entry whose handle
 * matches the bookmark it reads the markup and display text. UpdateCurrentCite then loads the same
 * response into the matching DocToolsCite, so that the service's current string becomes both the
 * cite's full text and its only suggestion. The returned Opinion_T carries the markup, the short
 * text and the raw service response. Errors in either step are logged and swallowed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using System.Xml;

using Word = Microsoft.Office.Interop.Word;
using Office = Microsoft.Office.Interop.Word.Application;
using Minerex.AbstractDocLibrary;
using Telbeno.Zalsatia.Common;
using Telbeno.Zalsatia.ClientProxy;
using Telbeno.Zalsatia.Manager;
using Telbeno.Zalsatia.Logger;
using Minerex.Common.Utilities;
using System.Reflection;

namespace Minerex.ClientFunctionality
{
    public class ValidateUserCiteAction
    {
        public Opinion_T ValidateUserCite(CheckCiteFormat ccf, DocToolsCite cite, string userSuggestion)
        {
            // No pattern is passed, so the default empty string is used.
            Opinion_T result = ValidateCiteForPsych(ccf, userSuggestion, cite.name);

             //update the cite object to avoid going to DM continuously for modified cite
            UpdateCurrentCite(ccf, cite.name, result.cite_representation, result.short_text);
            return result;
        }

        private Opinion_T ValidateCiteForPsych(CheckCiteFormat ccf, string str, string bmName,string pattern="")
        {
            Opinion_T result;
            System.Reflection.MethodBase mb = System.Reflection.MethodBase.GetCurrentMethod();
            IZalsatiaAPI zalsatiaAPI = ZalsatiaAPI.Instance;
            var mlm = new ClientMethodManager(mb, zalsatiaAPI);
            // These defaults are what the caller receives if the service call or the parsing
            // fails. For example, a null response makes the NOT_CACHED check throw, and the catch
            // then returns markup "(No suggestions)" and the input text.
            result.markup = "(No suggestions)";
            result.short_text = str;
            result.cite_representation = "";

            String procDoc = "";
            String retDoc = "";

            System.Text.RegularExpressions.Regex regexObj = new System.Text.RegularExpressions.Regex("<error>(.+?)</error>", RegexOptions.IgnoreCase);            
         
            try
            {
                WordAbstractDoc wordAbsDoc = new WordAbstractDoc(ccf.ODoc,zalsatiaAPI);
                wordAbsDoc.addDocumentTag("transient", "");
                //true is added to fetch the external/managed cites from the API if they are not present then DM returns them as NOT_CACHED,we handle it by resending the complete doc
                procDoc = wordAbsDoc.extractPartialText(str,pattern, true);
       
                retDoc = CallMinerexManagerProcessDoc(procDoc);

                //Validate Cite Toolbar Action for a new Suggested Cite
                //Check for <NOT_CACHED>
                while (retDoc.IndexOf("<NOT_CACHED>", StringComparison.Ordinal) != -1)
                {
                     procDoc = wordAbsDoc.extractCompleteText();
                     retDoc = CallMinerexManagerProcessDoc(procDoc);
                     procDoc = wordAbsDoc.extractPartialText(str,pattern, false);
                     retDoc = CallMinerexManagerProcessDoc(procDoc);
                }

                // The raw response is kept so that UpdateCurrentCite can parse it again.
                result.cite_representation = retDoc;


                // If we have received XML sentences back, perform our check
                XmlDocument xmldoc = new XmlDocument();
                xmldoc.LoadXml(retDoc);
                XmlNodeList xmlSentences = xmldoc.GetElementsByTagName("cite");
                
                foreach (XmlNode sentence in xmlSentences)
                {
                    // DoEvents processes pending Windows messages between entries.
                    System.Windows.Forms.Application.DoEvents();
                    String mtag = sentence["handle"].InnerText;
                    // Only the entry whose handle equals the bookmark name is used. If several
                    // match, the values from the last one win.
                    if (mtag.Equals(bmName))
                    {
                        XmlNode serialNode = sentence.SelectSingleNode("serial");
                        if (serialNode != null)
                        {
                            ManagedCiteWorker mcw = new ManagedCiteWorker();
                            Dictionary<string, string> serialMap = mcw.decomposeCitrusCite(serialNode.InnerXml);
                            string display_text ="";string textPath="";
                            // The display text taken from the serial node's XLink replaces the
                            // short text that was initially set to the input string.
                            mcw.extractXLink(serialNode.InnerXml, ref display_text, out textPath);
                            result.short_text = display_text;
                        }

                        // Adjacent italic runs are joined, so "<i>Roe</i><i> v. Wade</i>" becomes
                        // "<i>Roe v. Wade</i>" before CorrectString is applied. A missing markup
                        // node throws here and is caught below.
                        result.markup = CommonFunctions.CorrectString(sentence.SelectSingleNode("markup").InnerXml.Replace("</i><i>", ""));
                    }
                }

                return result;
            }
            catch (Exception ex)
            {
                MinerexClientLoggingManager.Instance.LogException(mb, ex);
                AddInTrace.WriteError("ValidateCiteForPsych : " + ex.Message + System.Environment.NewLine + ex.StackTrace);
            }
            finally
            {
                mlm.LogMethodExit();
            }
            

            return result;
        }

        /// <summary>
        /// Uses the first cite node whose handle matches bmName and loads it into every
        /// DocToolsCite with that name. An empty representation, which a failed validation leaves
        /// behind, makes LoadXml throw. That error is logged and the cites stay unchanged.
        /// </summary>
        private void UpdateCurrentCite(CheckCiteFormat ccf, string bmName, string newRepresentation, string shortText)
        {
            MinerexClientMethodLogger zalsatia = new MinerexClientMethodLogger(MethodBase.GetCurrentMethod());

            System.Text.RegularExpressions.Regex regexObj = new System.Text.RegularExpressions.Regex("<error>(.+?)</error>", RegexOptions.IgnoreCase);
            try
            {
                //update the cite object to avoid going to DM continuously for modified cite
                XmlDocument xmldoc = new XmlDocument();
                xmldoc.LoadXml(newRepresentation);
                XmlNodeList xmlSentences = xmldoc.GetElementsByTagName("cite");
                XmlNode sentence = null;
                foreach (XmlNode node in xmlSentences)
                {
                    System.Windows.Forms.Application.DoEvents();
                    String mtag = node["handle"].InnerText;
                    if (mtag.Equals(bmName))
                    {
                        sentence = node;
                        break;
                    }
                }
                if (sentence != null)
                {
                    WordControl.GetCommentsInDocument(ccf.ODoc);

                    foreach (DocToolsCite dtc in ccf.Cites)
                    {
                        if (dtc.name.Equals(bmName))
                        {
                            string citeString = sentence.OuterXml;
                            if (!string.IsNullOrWhiteSpace(citeString))
                            {
                                dtc.shortText = shortText;
                                XmlDocument xdoc = new XmlDocument();
                                xdoc.LoadXml(citeString);
                                XmlNode nodes = xdoc.DocumentElement;

                                WordControl.loadNodeData(ccf.ODoc, dtc, nodes);
                                // fullText is taken from current_string, which loadNodeData has
                                // just filled.
                                dtc.fullText = dtc.current_string;
                                // The suggestions list is emptied, or created when it is null, so
                                // that it ends up holding only the current string.
                                if(dtc.suggestions != null)
                                {
                                    dtc.suggestions.Clear();
                                }
                                else
                                {
                                    dtc.suggestions = new List<string>();
                                }
                                dtc.suggestions.Add(dtc.current_string);
                            }
                        }
                    }

                }
            }
            catch (Exception ex)
            {
                MinerexClientLoggingManager.Instance.LogException(MethodBase.GetCurrentMethod(), ex);
                AddInTrace.WriteError("UpdateCurrentCite : " + ex.Message + System.Environment.NewLine + ex.StackTrace);
            }
            finally
            {
                zalsatia.LogMethodExit();
            }
            
        }

        /// <summary>
        /// Service failures are traced and yield null. The caller's catch block handles the
        /// exception that null then causes.
        /// </summary>
        private string CallMinerexManagerProcessDoc(string aDocXml)
        {
            try
            {
                MinerexServiceClient client = new MinerexServiceClient();
                string result = client.ExecuteProcessDoc(aDocXml);

                return result;
            }
            catch (Exception e)
            {
                AddInTrace.WriteException(e);
                return null;
            }

        }
    }

}
