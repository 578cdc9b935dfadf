using Minerex.AbstractDocLibrary;
using Minerex.Common.Utilities;
using Telbeno.Zalsatia.ClientFacade;
using Telbeno.Zalsatia.ClientProxy;
using Telbeno.Zalsatia.Common;
using Telbeno.Zalsatia.Manager;
using Telbeno.Zalsatia.Logger;
using Microsoft.Office.Interop.Word;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using System.Xml.Linq;
using System.Xml.XPath;
using Telbeno.Zalsatia.Helper;
using Task = System.Threading.Tasks.Task;

namespace Minerex.ClientFunctionality
{
    public partial class CheckCiteFormat : IDisposable
    {
        private bool disposed = false;
        Microsoft.Office.Interop.Word.Application wdApp;
        private Document oDoc;
        private static ManagedCiteWorker managedCiteWorker;
        public List<DocToolsCite> Cites;

        private CheckCiteFormatHelpers ccfHelperMethods;
        private DocToolsCite selectedCitation;

        public Microsoft.Office.Interop.Word.Document ODoc { get => oDoc; set => oDoc = value; }
        public WordAbstractDoc WDoc { get => wDoc; set => wDoc = value; }
        public DocToolsCite SelectedCitation { get => selectedCitation; set => selectedCitation = value; }

        public event CiteListUpdate OnCiteListUpdate;

        public CheckCiteFormat(Document document)
        {
            _zalsatiaApi = ZalsatiaAPI.Instance;
            wdApp = document.Application;
            oDoc = document;
            ccfHelperMethods = new CheckCiteFormatHelpers(document);

            if (VBAMacrosWorker.Instance.ZalsatiaApi == null)
                VBAMacrosWorker.Instance.ZalsatiaApi = _zalsatiaApi;

            // These handlers come from shared instances that outlive this object, so Dispose must
            // detach them to stop them calling into it later.
            VBAMacrosWorker.Instance.citeListRefreshed += VBAMacrosWorker_citeListRefreshed;
            VBAMacros.citeFormatChanged += citeFormatChanged;

            // A failure to undo an earlier analysis is logged and construction still goes on.
            try
            {
                AddInTrace.WriteInfo("Calling zalsatiaAPI.UndoAnalysis(document)", TraceLevel.Info);
                _zalsatiaApi.UndoAnalysis(document);
            }
            catch (Exception x)
            {
                MinerexClientLoggingManager.Instance.LogException(MethodBase.GetCurrentMethod(), x);
            }

        }

        public void Dispose()
        {

            VBAMacrosWorker.Instance.citeListRefreshed -= VBAMacrosWorker_citeListRefreshed;
            VBAMacros.citeFormatChanged -= citeFormatChanged;
            this.Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
            if (!this.disposed && !disposing)
            {
                this.Dispose();
            }
            this.disposed = true;
        }

        public void FireCiteListUpdate()
        {

            if (OnCiteListUpdate != null)
            {

                OnCiteListUpdate(this, new EventArgs());

            }
        }

        public List<DocToolsCite> get_parent_list(DocToolsCite cite, int elements_before, int elements_after)
        {
            List<DocToolsCite> managedCites = new List<DocToolsCite>();

            // Returns the non-ignored top-level cites, those whose refers_to is null, in list
            // order.
            foreach (DocToolsCite citation in this.Cites)
            {
                if (!citation.isIgnored)
                {
                    if (citation.refers_to == null)
                    {
                        managedCites.Add(citation);
                    }
                }
            }

            return managedCites;
        }
        public List<DocToolsCite> GetAutoCorrectList()
        {
            List<DocToolsCite> autocorrectList = new List<DocToolsCite>();

            if (this.oDoc == null)
                throw new ArgumentNullException("Document");

            foreach (DocToolsCite curCite in this.Cites)
            {
                // DoEvents keeps Word responsive during long lists. Event handlers, including the
                // cite list refresh, may run in the middle of the loop, so Cites must not be
                // replaced while it runs.
                System.Windows.Forms.Application.DoEvents(); 

                // Only cites with exactly one suggestion are auto-correctable, and their bookmark
                // must still be in the document so the correction has a range to write to.
                if (curCite.suggestions != null && curCite.suggestions.Count == 1 && curCite.isCorrectable
                    && !curCite.isConfirmed && !curCite.isIgnored)
                {
                    if (this.oDoc.Bookmarks.Exists(curCite.name))
                        autocorrectList.Add(curCite);
                }
            }

            return autocorrectList;

        }

        public List<DocToolsCite> GetBatchUseCurrentCiteList()
        {
            List<DocToolsCite> useCurrentList = new List<DocToolsCite>();

            if (this.oDoc == null)
                throw new ArgumentNullException("Document");

            foreach (DocToolsCite curCite in this.Cites)
            {
                System.Windows.Forms.Application.DoEvents();

                // Top-level cites qualify through a single correctable suggestion or through being
                // not understandable. Short cites are judged through their chain of parents.
                if (curCite.refers_to == null)
                {
                    if (curCite.suggestions != null && curCite.suggestions.Count == 1 && curCite.isCorrectable && !curCite.isConfirmed)
                    {
                        if (this.oDoc.Bookmarks.Exists(curCite.name))
                        {
                            useCurrentList.Add(curCite);
                        }
                    }
                    else if (curCite.isNotUnderstandable && !curCite.isConfirmed && this.oDoc.Bookmarks.Exists(curCite.name))
                    {
                        // if not understandable, also add
                        useCurrentList.Add(curCite);
                    }
                }
                else
                {
                    // add if it is not aleady confirmed and the parent is correctable or confirmed
                    AddChildCiteToList(useCurrentList, curCite, curCite.refers_to);
                }
            }

            return useCurrentList;
        }
        private void AddChildCiteToList(List<DocToolsCite> useCurrentList, DocToolsCite cite, DocToolsCite parentCite)
        {
            // A child with exactly one correctable suggestion is decided on its own, whatever its
            // parents are. It is added only if its bookmark still exists.
            if (cite.suggestions != null && cite.suggestions.Count == 1 && cite.isCorrectable && !cite.isConfirmed)
            {
                if (this.oDoc.Bookmarks.Exists(cite.name))
                {
                    useCurrentList.Add(cite);
                }
                return;
            }
            // Otherwise an unconfirmed child is added as soon as the nearest ancestor that is
            // correctable or confirmed is found. A confirmed child, or an unconfirmed one whose
            // chain ends without such an ancestor, is not added.
            if (!cite.isConfirmed)
            {
                if (parentCite.isCorrectable || parentCite.isConfirmed)
                {
                    if (this.oDoc.Bookmarks.Exists(cite.name))
                    {
                        useCurrentList.Add(cite);
                    }
                    return;
                }
            }
            // The climb goes through refers_to one level per call and ends when an ancestor has no
            // parent. If refers_to links ever formed a cycle, the climb would not stop.
            if (parentCite.refers_to != null)
            {
                AddChildCiteToList(useCurrentList, cite, parentCite.refers_to);
            }
        }

        public DocToolsCite GetParentCite(DocToolsCite childCite)
        {
            DocToolsCite parentCite = null;

            //skip child if
            //parent was not expected or
            //creation of the word variable for the original text was not possible or
            //user clicked close but without saving corrections from minerex or netdocs
            if (string.IsNullOrWhiteSpace(childCite.master)
                || childCite.isUnmanaged || childCite.isNotUnderstandable
                || childCite.isIgnored)
                return parentCite;

            string master = childCite.master;

            if (!string.IsNullOrEmpty(master) && master.StartsWith("___RESULTS_"))
            {
                int difference = -1;

                // compare by __RESULTS_ and read order
                foreach (DocToolsCite curCite in this.Cites)
                {
                    // stop once we have found ourselves Dude!
                    if (curCite.name.Equals(childCite.name))
                        break;

                    if (!string.IsNullOrEmpty(curCite.master)
                        && curCite.master.Equals(master))
                    {
                        int newDifference = (int)Math.Abs(childCite.readOrderIndex - curCite.readOrderIndex);
                        if (difference == -1 || difference > newDifference)
                        {
                            difference = newDifference;
                            parentCite = curCite;
                        }
                    }
                }
            }
            else
            {
                // reach out to parent cite - if fail by space, it might be faldo
                string childCitation = Regex.Replace(master, @"\s", "");
                foreach (DocToolsCite curCite in this.Cites)
                {
                    string parentCitation = Regex.Replace(curCite.fullText, @"\s", "");

                    // this is it
                    if (childCitation.Equals(parentCitation))
                    {
                        // When a match is found, the child's master is overwritten with the
                        // parent's master, and the parent's text is appended to the child's
                        // suggestions, which must be non-null here.
                        childCite.master = curCite.master;
                        parentCite = curCite;
                        childCite.suggestions.Add(curCite.fullText);
                        break;
                    }
                }
            }

            return parentCite;
        }
        public string MarkUpDifferences(string original, string proposed)
        {
            string markedUpVersion = string.Empty;
            string addedStart = "<added>";
            string addedEnd = "</added>";

            original = CommonFunctions.CorrectString(original);
            proposed = CommonFunctions.CorrectString(proposed);

            string tagStart = "<u>";
            string tagEnd = "</u>";

            // Italic replaces underline as the emphasis tag once either text contains "<i>". Bold
            // is always handled on its own.
            if (proposed.Contains("<i>") || original.Contains("<i>"))
            {
                tagStart = "<i>";
                tagEnd = "</i>";
            }

            //if there is an attribute with partial bold / italic change the original only send markOrderList to CTS
            //If there is difference in Attribute in original, send only proposed
            string xmlToBeConverted = string.Empty;
            List<string> markOrderList = null;
            // Only one side keeps its formatting. If the original is tagged, its tags are stripped
            // and the proposed text stays as it is. Otherwise, if the proposed text is tagged, its
            // formatting is recorded in markOrderList and the tags are stripped, to be put back
            // word by word after the diff.
            if (original.Contains(tagStart) || original.Contains("<b>"))
            {
                original = original.Replace(tagStart, string.Empty).Replace(tagEnd, string.Empty).Replace("<b>", string.Empty).Replace("</b>", string.Empty);
            }
            else if (proposed.Contains(tagStart) || proposed.Contains("<b>"))
            {
                xmlToBeConverted = CommonFunctions.ConvertToXml(proposed);
                proposed = proposed.Replace(tagStart, string.Empty).Replace(tagEnd, string.Empty).Replace("<b>", string.Empty).Replace("</b>", string.Empty);
            }

            if (!string.IsNullOrWhiteSpace(xmlToBeConverted))
            {
                // The proposed text is wrapped in a single root element so that its runs of plain
                // text and its tagged runs can be walked as sibling nodes in document order.
                IEnumerable<XNode> nodes = XElement.Parse("<converted>" + xmlToBeConverted + "</converted>").Nodes();
                markOrderList = new List<string>();
                string combinedText = string.Empty;
                foreach (XNode node in nodes)
                {
                    string tempString = node.ToString();
                    if (tempString.Contains(tagStart) || tempString.Contains("<b>"))
                    {
                        string startBoldItalicTag = (tempString.Contains("<b>") ? "<b>" : string.Empty) + (tempString.Contains(tagStart) ? tagStart : string.Empty);
                        string endBoldItalicTag = (tempString.Contains(tagStart) ? tagEnd : string.Empty) + (tempString.Contains("<b>") ? "</b>" : string.Empty);
                        // Splitting on a captured space keeps the spaces as entries, so
                        // combinedText is rebuilt exactly as the plain text reads. For the value
                        // "our cause" the entries are "our", " " and "cause".
                        string[] wordList = Regex.Split(XElement.Parse(tempString).Value, @"( )");
                        foreach (string singleWord in wordList)
                        {
                            combinedText = combinedText + singleWord;
                            if (!string.IsNullOrWhiteSpace(singleWord))
                            {
                                Regex regex = new Regex(Regex.Escape(singleWord));
                                // wordCount is how many times the word occurs as a substring of
                                // the text read so far, not as a whole word. If "the" is tagged
                                // and has already appeared once, its entry becomes
                                // "the;<b>the</b>;2", and that count later picks the second match
                                // in the marked-up text.
                                MatchCollection matches = regex.Matches(combinedText);
                                int wordCount = matches.Count;
                                // Each entry has the form word;taggedWord;occurrence, for example
                                // "cause;<b>cause</b>;1". The split on ';' further down relies on
                                // the word itself containing no ';'.
                                markOrderList.Add(singleWord + ";" + startBoldItalicTag + singleWord + endBoldItalicTag + ";" + wordCount);
                            }
                        }
                    }
                    else combinedText += tempString;
                }
            }

            // The capturing group keeps spaces and tags as tokens of their own. "a <i>b</i>"
            // splits into "a", " ", "", "<i>", "b", "</i>" and "". Empty strings show up wherever
            // two separators touch.
            string[] originalTokens = Regex.Split(original, @"( |<.*?>)");
            string[] proposedTokens = Regex.Split(proposed, @"( |<.*?>)");
            // Except and Intersect are set operations, so repeated tokens collapse. A word that
            // occurs anywhere in both texts counts as unchanged at every position where it appears
            // in the proposed text.
            List<string> additions = (from pt in proposedTokens.AsEnumerable()
                                      select pt).Except(from ot in originalTokens select ot).ToList(); // proposed - original
            List<string> deletions = (from ot in originalTokens.AsEnumerable()
                                      select ot).Except(proposedTokens).ToList(); // original - proposed

            List<string> unchanged = (from ot in originalTokens.AsEnumerable()
                                      select ot).Intersect(proposedTokens).ToList(); // in both original and proposed

            // Only proposed tokens are walked. A token found in deletions is also in
            // proposedTokens, so it can never be outside additions or unchanged, and no token in
            // the result comes only from the original.
            foreach (var x in proposedTokens)
            {
                if (x.Contains(tagStart) || x.Contains(tagEnd))
                    markedUpVersion = markedUpVersion + x;
                else if (additions.Contains(x))
                    markedUpVersion = markedUpVersion + addedStart + x + addedEnd;
                else if (deletions.Contains(x))
                    markedUpVersion = markedUpVersion + "<removed>" + x + "</removed>";
                else if (x.Length > 0)
                {
                    if (unchanged.Contains(x))
                        markedUpVersion = markedUpVersion + x;
                }

            }

            // Neighbouring added spans are merged: "<added>a</added> <added>b</added>" becomes
            // "<added>a b</added>", and any empty pair left over is dropped.
            markedUpVersion = markedUpVersion.Replace(addedEnd + addedStart, string.Empty).Replace(addedEnd + " " + addedStart, " ").Replace(addedStart + addedEnd, string.Empty);


            if (markOrderList != null && markOrderList.Count > 0)
            {
                foreach (string markDetails in markOrderList)
                {
                    var splitValue = markDetails.Split(new char[] { ';' });
                    //splitValue[0] contains the word that has attribute to be restored
                    //splitValue[1] contains the tagged word eg:<b>citation</b>
                    //splitValue[2] contains the word position
                    string tag = splitValue[0];
                    string replacement = splitValue[1];
                    int wordPosition = 0;
                    if (!int.TryParse(splitValue[2], out wordPosition))
                        continue;

                    // This test asks whether the word is a substring of one of the marker tag
                    // names, for example "added" or "removed". Such a word would also match inside
                    // the markers themselves, so the regex below matches the marker names as
                    // alternatives and only counts matches equal to the word.
                    if ("<added>".Contains(tag, StringComparison.OrdinalIgnoreCase)
                        || "</added>".Contains(tag, StringComparison.OrdinalIgnoreCase)
                        || "<removed>".Contains(tag, StringComparison.OrdinalIgnoreCase)
                        || "</removed>".Contains(tag, StringComparison.OrdinalIgnoreCase))
                    {
                        /*
                         * This condition handles the scenario in which the tag value in the array contains "added".
                         * As "added" tag is being shared by other attributes (eg:<added>our </b><b> cause</added><b>...)
                         * we have a custom regular expression that matches only the exact word to be modified.
                         * As the attribute is not updated when there is no added tag, the below part of the code handles additional tag.*/
                        string addedPattern = "(added>|removed>)|((" + Regex.Escape(tag) + ").*?)";
                        MatchCollection addTagCollection = Regex.Matches(markedUpVersion, addedPattern);
                        int matchCount = 0;

                        foreach (Match addMatch in addTagCollection)
                        {
                            int indexToReplace = 0;
                            // find the match to replace only if it is not the added tag and the word in question
                            if (addMatch.Success && addMatch.Value.Equals(tag, StringComparison.OrdinalIgnoreCase))
                            {
                                matchCount++;
                                /*
                                 * matchCount variable is added to indicate that the current match to be replaced is indeed the word in question.
                                 * As there is no way to differentiate between the occurance of same word in markedUpVersion,
                                 * we have the occurance count to find where the current value pair to be replaced.*/
                                if (matchCount.Equals(wordPosition))
                                {
                                    indexToReplace = addMatch.Index;
                                    markedUpVersion = markedUpVersion.Remove(indexToReplace, tag.Length);
                                    markedUpVersion = markedUpVersion.Insert(indexToReplace, replacement);
                                    break;
                                }
                            }
                        }
                        continue;
                    }
                    else
                    {
                        int indexToReplace = 0;
                        /*
                         * This condition handles the scenario in which the tag value in the array contains a bold tag.
                         * As bold tag is being shared by other attributes (eg:<added>our </b><b> cause</added><b>...)
                         * we have a custom regular expression that matches only the exact word to be modified.
                         * As this condition is located after the previous, in occurance in bold will not be affected by above replacement.*/
                        if (wordPosition > 1)
                        {
                            string pattern = "((" + Regex.Escape(tag) + ").*?)";
                            MatchCollection matchCollection = Regex.Matches(markedUpVersion, pattern);
                            if (matchCollection.Count >= wordPosition)
                            {
                                Match matchObject = matchCollection[wordPosition - 1];
                                if (matchObject.Success)
                                {
                                    indexToReplace = matchObject.Index;
                                    markedUpVersion = markedUpVersion.Remove(indexToReplace, tag.Length);
                                    markedUpVersion = markedUpVersion.Insert(indexToReplace, replacement);
                                }
                            }
                        }
                        else
                        {
                            /*
                             * This condition handles the scenario in which the first occurance of the tag value needs to be updated.
                             * At any given time, custom regular expression matching requires updating only the first occurance of the matching result.
                             * This condition implements the update for the same.*/
                            string tempPattern = "((" + Regex.Escape(tag) + ").*?)";
                            Match initialMatchObject = Regex.Match(markedUpVersion, tempPattern);
                            if (initialMatchObject.Success)
                            {
                                indexToReplace = initialMatchObject.Index;
                                markedUpVersion = markedUpVersion.Remove(indexToReplace, tag.Length);
                                markedUpVersion = markedUpVersion.Insert(indexToReplace, replacement);
                            }
                        }
                    }
                }
            }
            // Undoes the splitting into single words: "<b>our</b> <b>cause</b>" becomes "<b>our
            // cause</b>". The same is then done for the underline or italic tag and for the added
            // markers.
            markedUpVersion = markedUpVersion.Replace("</b>" + "<b>", string.Empty).Replace("</b>" + " " + "<b>", " ");

            markedUpVersion = markedUpVersion.Replace(tagEnd + tagStart, string.Empty).Replace(tagEnd + " " + tagStart, " ").Replace(addedEnd + addedStart, string.Empty).Replace(addedEnd + " " + addedStart, " ");
            return markedUpVersion;
        }
        private string CallMinerexManagerProcessDoc(string aDocXml)
        {
            try
            {

                MinerexServiceClient serviceClient = new MinerexServiceClient();

                return serviceClient.ExecuteProcessDoc(aDocXml);

            }
            catch (Exception x)
            {
                AddInTrace.WriteException(x);
                return null;
            }

        }

        /// <summary>
        /// Update Citation in the Citation.List after applying reparenting
        /// </summary>
        /// <param name="theCites"></param>
        /// <param name="progressScreen"></param>
        public void UpdateMergeCites(List<DocToolsCite> theCites, dynamic progressScreen = null)
        {
            //if the citation being processed is managed, update the new text
            //in the bookmark ranges in the document
            updateManagedCitesText(theCites);

            //update progress screen
            if (progressScreen != null)
                progressScreen.UpdateProgress("ProcessingCites");
            System.Windows.Forms.Application.DoEvents();

            // Ignore bookmarks that have no cite yet are added as not-a-cite entries before the
            // merge, so the merge treats them like any other bookmarked cite.
            promoteNotACiteToDtCite();

            //take the latest version of all the cites we are merging
            //and places them in the global instance of the citation list
            Cites = MergeIntoCiteList(theCites);

            // Sorting comes last because the merge appends new cites at the end of the list.
            DocToolsCiteComparer comparer = new DocToolsCiteComparer(this.oDoc);
            Cites.Sort(comparer);
        }

        private void updateManagedCitesText(List<DocToolsCite> theCites)
        {
            //!!!NOTE!!!: citesList may contain duplicates in situations where we have performed partial processing
            //            while the citesList contains duplicates, the bookmark range may not evalaute to the row with the matching name
            //            it is for this reason we must update the bookmark text as we are iterating the citesList
            //            if done right bookmark range may be evaluated to different rows in same location of citesArray that lead it to contain updated text when the citesList does not

            foreach (DocToolsCite updatedCite in theCites)
            {
                if (updatedCite.isManaged && updatedCite.changed)
                    ccfHelperMethods.ReplaceBookmarkText(updatedCite);
            }
        }

        private List<DocToolsCite> MergeIntoCiteList(List<DocToolsCite> theCites)
        {
            // The same list instance means nothing needs merging. Returning early also avoids
            // removing items from the list being read.
            if (theCites == Cites)
            {
                //CR: partial and full analyze but not merging
                return Cites;
            }
            else
            {
                //CR: WordHelpers.citusBookmarks covers partial analyze since we no longer get back IList<Citation>
                //CR: now we have to go through WordVariables to see what cite should be deleted from our list
                List<DocToolsCite> citesToRemove = new List<DocToolsCite>();
                // Cites whose bookmark has gone are collected first and removed afterwards,
                // because removing from a List inside its own foreach throws.
                foreach (DocToolsCite curCite in this.Cites)
                {
                    if (!oDoc.Bookmarks.Exists(curCite.name))
                    {
                        citesToRemove.Add(curCite);
                    }
                }
                foreach (DocToolsCite toRemove in citesToRemove)
                {
                    Cites.Remove(toRemove);
                }

                DocToolsCite currentCite;
                // Cites are matched by bookmark name. An existing entry is replaced in place so it
                // keeps its position, and an unknown one is appended. Iterating a copy lets
                // theCites change during the loop.
                foreach (DocToolsCite cite in theCites.ToList())
                {
                    if ((currentCite = Cites.Find(ttc => ttc.name.Equals(cite.name))) != null)
                    {
                        Cites[Cites.IndexOf(currentCite)] = cite;
                    }
                    else
                    {
                        Cites.Add(cite);
                    }
                }
                return Cites;
            }
        }

        private void promoteNotACiteToDtCite()
        {
            foreach (Bookmark bm in oDoc.Bookmarks)
            {
                if (WordHelpers.IsCitrusIgnoreBookmark(bm))
                {
                    DocToolsCite dtCite = Cites.Find(x => x.name == bm.Name);
                    if (dtCite == null)
                    {
                        dtCite = WordControl.promoteBmToCite(oDoc, bm.Name, DTCiteType.ignored);
                        Cites.Add(dtCite);
                    }
                }
            }
        }

        /// <summary>
        /// Toggling Managed/ Unmanaged, Auto RP and Creating a new parent
        /// </summary>
        /// <param name="child"></param>
        /// <param name="newParent"></param>
        public void UpdateParent(DocToolsCite child, DocToolsCite newParent)
        {
            WordAbstractDoc _wdaDoc = new WordAbstractDoc(oDoc, _zalsatiaApi);

            // A null parent means the child becomes unmanaged, and this is recorded in the
            // document before the forced parent is extracted.
            if (newParent == null)
            {
                WordControl wdControlHelper = new WordControl(oDoc);
                wdControlHelper.SetCiteUnmanagedCitation(child);
            }

            string xml = _wdaDoc.extractCitesAndForceParent(child, newParent, false);
            // returnedXml is null if the service call throws, and it is passed on as is.
            string returnedXml = CallMinerexManagerProcessDoc(xml);
            // The flags are set before ApplyReparentingChanges so that a managed parent's child is
            // treated as managed, correct and changed while the changes are applied.
            if (newParent != null && newParent.isManaged)
            {
                child.isManaged = true;
                child.isCorrect = true;
                child.changed = true;
            }
            ApplyReparentingChanges(child, newParent, returnedXml);

            //CR: Update Signal and Link from parent
            if (newParent != null)
            {
                child.CiteShepSignal = newParent.CiteShepSignal;
                child.CiteShepSignalLink = newParent.CiteShepSignalLink;

                if (newParent.isManaged)
                {
                    this.ccfHelperMethods.ManageCite(child, false);
                }
            }

            // The cite is looked up again by name, because the list may now hold a different
            // object for the same bookmark.
            this.selectedCitation = Cites.Find(citation => citation.name.Equals(child.name));
        }

        public string ReadOriginalTextFromWordVariable(string bookmarkName)
        {
            MinerexClientMethodLogger executionLogger = new MinerexClientMethodLogger(MethodBase.GetCurrentMethod());
            string documentVariable;
            try
            {
                // If citation is greyed out i.e. it does not contain word document variablesnamed "UNDO_<<citation name>>"
                // that means we will not be able to highlight any text in the citation as original text has been lost.
                documentVariable = "UNDO_" + bookmarkName;
                // The original text can only be recovered while the UNDO_ variable for this
                // bookmark exists in the document.
                return WordHelpers.WordVariableExists(oDoc, documentVariable);
            }
            catch (Exception x)
            {
                MinerexClientLoggingManager.Instance.LogException(MethodBase.GetCurrentMethod(), x);
                throw x;
            }
            finally
            {
                executionLogger.LogMethodExit();
            }
        }

        private void VBAMacrosWorker_citeListRefreshed(object sender, VBAMacrosWorker.CiteEditedArgs e)
        {
            // The refresh is skipped when there is no event data or the bookmark has no range.
            if (e == null || e.bookmark.Range == null) return;

            FocusedAnalyzeAction analyzeAction = new FocusedAnalyzeAction(this);
            analyzeAction.FocusedAnalyze(e.bookmark.Range, false);
        }
    }
}
