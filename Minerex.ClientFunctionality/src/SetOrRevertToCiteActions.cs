/*
 * Handles two actions on a citation in the Word document: reverting a set-aside cite back to a
 * citation, and marking a cite as not a citation. GetCiteToRevert checks the current selection and
 * maps its ignore-type bookmark to an entry in the shared Cites list of the CheckCiteFormat
 * instance. RevertToCitation and SetCiteNotACitation then walk that list, regroup cites by master
 * name, flag members that are separated from their group by other cites, and collect the affected
 * cites into a returned list and into the caller's secondTree list. When a child cite follows a
 * parent in a group, UpdateChildCite decomposes the kernel data of both cites and rebuilds the
 * child's current_string from the parent's text, swapping pin pages, parentheticals or sections.
 */
using Minerex.AbstractDocLibrary;
using Minerex.Common.Utilities;
using Telbeno.Zalsatia.ExceptionHandler;
using Telbeno.Zalsatia.Helper;
using Telbeno.Zalsatia.Manager;
using Microsoft.Office.Interop.Word;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using System.Windows.Forms;

namespace Minerex.ClientFunctionality
{
    public partial class SetOrRevertToCiteActions
    {
        #region Variables
        /// <summary>
        /// Supplies the Word document (ODoc) and the shared Cites list that every method here reads
        /// and mutates in place.
        /// </summary>
        CheckCiteFormat _ccf;

        /// <summary>
        /// Bound to the same document; SetCiteNotACitation uses it to rename a cite when marking it
        /// as not a citation.
        /// </summary>
        protected CheckCiteFormatHelpers ccfHelperMethods;
        #endregion

        #region Constructor
        /// <summary>
        /// Constructor to obtain the CheckCiteFormat instance
        /// </summary>
        /// <param name="ccf"></param>
        public SetOrRevertToCiteActions(CheckCiteFormat ccf)
        {
            this._ccf = ccf;
            // The helper is built from ccf.ODoc, so a null ccf fails here with a
            // NullReferenceException.
            this.ccfHelperMethods = new CheckCiteFormatHelpers(ccf.ODoc);
        }
        #endregion

        /// <summary>
        /// Get the DTCCite to be reverted.
        /// </summary>
        /// <returns></returns>
        public DocToolsCite GetCiteToRevert()
        {
            // Trace
            MinerexClientMethodLogger logger = new MinerexClientMethodLogger(MethodBase.GetCurrentMethod());

            // Stays null when the selection holds no ignore-type bookmark or no cite in the list
            // has that bookmark's name, so callers must handle a null result.
            DocToolsCite cite = null;

            try
            {
                // Selection validation message
                Selection curSelection = _ccf.ODoc.Application.Selection;

                // An insertion point or a selection of fewer than three characters is rejected
                // before any bookmark is inspected.
                if (curSelection.Type == WdSelectionType.wdSelectionIP || curSelection.Range.Text.Length < 3)
                    throw new CheckCiteFormatException(@"Selection too short to contain a valid citation.");

                // Checks run in order, cheapest first; each failure throws a
                // CheckCiteFormatException with a user-facing message.
                if (curSelection.Paragraphs.Count > 1)
                    throw new CheckCiteFormatException(@"Selection too large to contain a valid citation (e.g. multiple paragraphs).");

                // Any hyperlink in the selection also rejects it.
                if (curSelection.Hyperlinks.Count > 0)
                    throw new CheckCiteFormatException("Selection contains invalid element(s).");

                Utility.Instance.trimRange(_ccf.ODoc.Application.Selection.Range);

                List<Bookmark> citeBookmarks = new List<Bookmark>();

                // Every bookmark in the selection is scanned, and a known-citation bookmark aborts
                // the whole lookup even if an ignore bookmark was already collected.
                foreach (Bookmark bm in _ccf.ODoc.Application.Selection.Range.Bookmarks)
                {
                    // Pumps the Windows message loop between bookmarks so Word's UI stays
                    // responsive while a long bookmark collection is read.
                    System.Windows.Forms.Application.DoEvents();

                    string bookmarkName = bm.Name;

                    // Any bookmark that matches one of the three known-citation checks means the
                    // text is already a live citation, so there is nothing to revert.
                    if (WordHelpers.IsCitrusBookmark(bookmarkName) || WordHelpers.IsPsychBookmark(bookmarkName) || WordHelpers.IsCitrusTempBookmark(bookmarkName))
                        throw new CheckCiteFormatException("Selection contains known citation.");


                    // Only ignore-type bookmarks become revert candidates.
                    if (WordHelpers.IsCitrusIgnoreBookmark(bookmarkName))
                        citeBookmarks.Add(bm);
                }

                // The handler is disabled only after all the checks pass, so the exception paths
                // above leave it as it was.
                VBAMacros.DisableSelectionHandler();

                if (citeBookmarks.Count > 0)
                {
                    // Only the first collected bookmark is used; if the selection spans several
                    // ignore bookmarks, the rest are dropped.
                    Bookmark bm = citeBookmarks[0];
                    System.Windows.Forms.Application.DoEvents();

                    // Get the CCF item corresponding to the bookmark.
                    cite = _ccf.Cites.Find(x => x.name == bm.Name);
                }
            }
            catch (Exception e)
            {
                //If exception occurs while finding the CCF item
                MinerexClientLoggingManager.Instance.LogException(MethodBase.GetCurrentMethod(), e);
                // Rethrown after logging, so callers see the validation messages above.
                throw e;
            }
            finally
            {
                // Runs on both the success path and the failure path, so each entry trace is
                // paired with an exit.
                logger.LogMethodExit();
            }

            return cite;
        }

        /// <summary>
        /// Perform action of reverting the selected citation object to its original form
        /// </summary>
        /// <param name="cite"></param>
        /// <param name="secondTree"></param>
        public List<DocToolsCite> RevertToCitation(DocToolsCite cite, List<DocToolsCite> secondTree)
        {
            // The document check below throws too, so no list is touched when either input is
            // missing.
            if (cite == null)
            {
                throw new ArgumentNullException("cite");
            }

            if (_ccf.ODoc == null)
            {
                throw new ArgumentNullException("document");
            }

            List<DocToolsCite> updatedCites = new List<DocToolsCite>();
            ManagedCiteWorker worker = new ManagedCiteWorker();

            // Splits the kernel data into a key/value map; its "master_name" entry, when present,
            // becomes the cite's new group.
            var decomposedValues = worker.decomposeCitrusCite(cite.kernel_data, false);

            // The old master is kept before being overwritten, so the old group's members can be
            // told apart in the walk below.
            string citeMaster = cite.master;

            if (decomposedValues.ContainsKey("master_name"))
            {
                cite.master = decomposedValues["master_name"];
            }

            // The reverted cite is flagged both correctable and suspected.
            cite.isCorrectable = true;
            cite.isSuspected = true;

            List<DocToolsCite> citelist = new List<DocToolsCite>();
            bool isIntermediatCitation = false;
            bool intermediateCite = false;

            DocToolsCite succeedingCite = null;

            // Walks the whole Cites list in stored order. Example: A (the reverted cite, index 1),
            // B (other group, index 2), C (group X, index 3), with A's new master X. A gets X and
            // is added unflagged; B becomes succeedingCite and sets the flag; C goes into citelist
            // and updatedCites with IntermediateCite true.
            foreach (DocToolsCite cited in _ccf.Cites)
            {
                // Cites still under the old master are skipped, except the reverted cite itself,
                // whose master is moved to the new one.
                if (cited.master.Equals(citeMaster))
                {
                    if (cite.readOrderIndex.Equals(cited.readOrderIndex))
                    {
                        cited.master = cite.master;
                    }
                    else
                    {
                        continue;
                    }
                }

                // Members of the new group, including the reverted cite, are all added to
                // updatedCites; only those with a higher readOrderIndex also go into citelist.
                if (!string.IsNullOrWhiteSpace(cited.master) && cited.master.Equals(cite.master))
                {
                    if (cite.readOrderIndex < cited.readOrderIndex)
                    {
                        isIntermediatCitation = false;
                        citelist.Add(cited);
                    }
                    else
                    {
                        // A member at or before the reverted cite marks the following non-members
                        // as intermediate.
                        isIntermediatCitation = true;
                    }

                    // The flag carries over from the non-member cites seen since the previous
                    // member, and is reset after each member.
                    cited.IntermediateCite = intermediateCite;
                    updatedCites.Add(cited);
                    intermediateCite = false;
                }
                else
                {
                    // A non-member inherits the state of the previous member; any non-member after
                    // the reverted cite sets the flag.
                    intermediateCite = isIntermediatCitation;

                    if (cite.readOrderIndex < cited.readOrderIndex)
                    {
                        intermediateCite = true;

                        // Only the first non-member after the reverted cite counts, and only if no
                        // later group member has been seen yet.
                        if (citelist.Count.Equals(0) && succeedingCite == null)
                        {
                            succeedingCite = cited;
                        }
                    }
                }
            }

            // The group of that first following cite is rebuilt into secondTree, skipping cites
            // that still carry the old master.
            if (succeedingCite != null)
            {
                GetSucceedingCiteList(secondTree, succeedingCite, citeMaster);
            }

            // secondTree is filled only as a side effect; entries are appended, and the list is
            // not cleared first.
            return updatedCites;
        }

        /// <summary>
        /// Perform action on the selected citation object to set it to Not a Citation
        /// </summary>
        /// <param name="cite"></param>
        /// <param name="secondTree"></param>
        public List<DocToolsCite> SetCiteNotACitation(DocToolsCite cite, List<DocToolsCite> secondTree)
        {
            if (cite == null)
            {
                throw new ArgumentNullException("cite");
            }

            if (_ccf.ODoc == null)
            {
                throw new ArgumentNullException("document");
            }

            List<DocToolsCite> updatedCites = new List<DocToolsCite>();
            DocToolsCite succeedingCite = null;

            // A cite with a master has its group collected into updatedCites by GetCiteList, which
            // also returns the first non-member after it.
            if (!string.IsNullOrWhiteSpace(cite.master))
            {
                string citeMaster = cite.master;

                succeedingCite = GetCiteList(updatedCites, cite, citeMaster);
            }
            else
            {
                // A cite without a master takes its context from its neighbours instead;
                // updatedCites stays empty on this path.
                string parentCiteMaster = string.Empty;

                foreach (DocToolsCite cited in _ccf.Cites)
                {
                    // Each earlier cite overwrites parentCiteMaster, so the last earlier cite in
                    // list order wins.
                    if (cited.readOrderIndex < cite.readOrderIndex)
                    {
                        parentCiteMaster = cited.master;
                    }
                    else if (!cited.readOrderIndex.Equals(cite.readOrderIndex) && succeedingCite == null)
                    {
                        if (string.IsNullOrWhiteSpace(cited.master))
                        {
                            cited.master = parentCiteMaster;
                        }
                        succeedingCite = cited;
                    }
                }
            }

            // The handler stays disabled while the cite is renamed and regrouped, and is enabled
            // again before returning.
            VBAMacros.DisableSelectionHandler();

            // The renamed cite is moved under the sentinel master "IGNORED_CITE_MASTER", which
            // GetCiteList skips.
            cite.name = ccfHelperMethods.MarkAsNotACite(cite.name);
            cite.master = "IGNORED_CITE_MASTER";
            cite.isIgnored = true;
            cite.isUnknown = true;

            if (succeedingCite != null)
            {
                // Passing the sentinel as ignoredMasterName keeps this cite out of the rebuilt
                // group of the following cite.
                GetSucceedingCiteList(secondTree, succeedingCite, cite.master);
            }

            VBAMacros.EnableSelectionHandler();

            return updatedCites;
        }

        /// <summary>
        /// Get the succeeding cite object based on the cite object to be updated
        /// This object is used to get the list till it doesn't fall into existing object master list
        /// </summary>
        /// <param name="secondTree"></param>
        /// <param name="succeedingCite"></param>
        /// <param name="ignoredMasterName"></param>
        private void GetSucceedingCiteList(List<DocToolsCite> secondTree, DocToolsCite succeedingCite, string ignoredMasterName)
        {
            // Holds the last group member that comes before succeedingCite; until one is found,
            // members at or after it are not added.
            DocToolsCite parentCite = null;
            bool intermediateCite = false;

            string succeedingCiteMaster = succeedingCite.master;

            foreach (DocToolsCite cited in _ccf.Cites)
            {
                // Excludes the old or sentinel master. A null master on any cite in the list would
                // throw on this Equals call.
                if (cited.master.Equals(ignoredMasterName))
                {
                    continue;
                }

                // Only members of succeedingCite's group are collected, and they are appended to
                // the caller's secondTree.
                if (!string.IsNullOrWhiteSpace(cited.master) && cited.master.Equals(succeedingCiteMaster))
                {
                    if (succeedingCite.readOrderIndex > cited.readOrderIndex)
                    {
                        // An earlier member is added, and each later earlier member replaces
                        // parentCite, so the nearest preceding member becomes the parent.
                        cited.IntermediateCite = intermediateCite;
                        parentCite = cited;
                        secondTree.Add(cited);
                    }
                    else if (succeedingCite.readOrderIndex.Equals(cited.readOrderIndex) && parentCite != null)
                    {
                        // Rebuilds the succeeding cite's text from its parent; parentCheckNeeded
                        // is false, so the case path always treats it as a non-parent.
                        UpdateChildCite(parentCite, cited, secondTree, false);

                        cited.IntermediateCite = intermediateCite;
                        secondTree.Add(cited);
                    }
                    else if (parentCite != null)
                    {
                        // Members after succeedingCite are added only when a parent exists.
                        cited.IntermediateCite = intermediateCite;
                        secondTree.Add(cited);
                    }

                    intermediateCite = false;
                }
                else if (parentCite != null && parentCite.readOrderIndex < cited.readOrderIndex)
                {
                    intermediateCite = true;
                }
            }
        }

        /// <summary>
        /// Get the cite list to revert a specific cite
        /// </summary>
        /// <param name="citeList"></param>
        /// <param name="cite"></param>
        /// <param name="masterName"></param>
        private DocToolsCite GetCiteList(List<DocToolsCite> citeList, DocToolsCite cite, string masterName)
        {
            // The return value: the first non-member after the cite, found before any later group
            // member.
            DocToolsCite firstSucceedingCite = null;
            List<DocToolsCite> nestedChildCites = new List<DocToolsCite>();
            bool intermediateCite = false;
            bool intermediateSucceedingCite = false;

            foreach (DocToolsCite cited in _ccf.Cites)
            {
                // Called for every cite in the list, including the ones skipped below.
                UpdateCiteRange(cited);

                // Cites already marked not-a-citation are left out of every group.
                if (cited.master.Equals("IGNORED_CITE_MASTER"))
                {
                    continue;
                }

                if (!string.IsNullOrWhiteSpace(cited.master) && cited.master.Equals(masterName))
                {
                    // The cite itself is not added to its own list.
                    if (!cite.readOrderIndex.Equals(cited.readOrderIndex))
                    {
                        if (cite.readOrderIndex < cited.readOrderIndex)
                        {
                            intermediateSucceedingCite = false;

                            // Only the first member after the cite gets its text rebuilt from the
                            // cite. isParentCite inside is true only if citeList is still empty,
                            // meaning no earlier member was added. Example: members at indexes 2
                            // (the cite), 5 and 7 give only 5 a rebuilt text.
                            if (nestedChildCites.Count.Equals(0))
                            {
                                UpdateChildCite(cite, cited, citeList, true);
                            }

                            nestedChildCites.Add(cited);
                        }
                        else
                        {
                            // Members before the cite are still added to citeList, and they make
                            // the following non-members intermediate.
                            intermediateSucceedingCite = true;
                        }

                        //Mark the intermediate cite flag
                        cited.IntermediateCite = intermediateCite;
                        citeList.Add(cited);
                        intermediateCite = false;
                    }
                    else
                    {
                        continue;
                    }
                }
                else
                {
                    // The non-member cases mirror RevertToCitation: the flag is inherited from the
                    // last member, or set by any cite after this one.
                    intermediateCite = intermediateSucceedingCite;

                    if (cite.readOrderIndex < cited.readOrderIndex)
                    {
                        intermediateCite = true;

                        if (nestedChildCites.Count.Equals(0) && firstSucceedingCite == null)
                        {
                            firstSucceedingCite = cited;
                        }
                    }
                }
            }
            // Null if a later member appears before any non-member, or if no cite follows.
            return firstSucceedingCite;
        }

        private void UpdateChildCite(DocToolsCite cite, DocToolsCite childCite, List<DocToolsCite> cites, bool parentCheckNeeded)
        {
            ManagedCiteWorker worker = new ManagedCiteWorker();

            // Both kernels are decomposed into key maps; citeProp gathers parts from the parent
            // (document), and its Dtc-prefixed fields come from the child.
            var document = worker.decomposeCitrusCite(cite.kernel_data, false);
            var childDocument = worker.decomposeCitrusCite(childCite.kernel_data, false);

            var citeProp = new CiteProperties();
            bool isSecondaryPubCache = false;

            if (document.ContainsKey("CourtParenthetical"))
            {
                // The year comes from the court parenthetical with its trailing whitespace
                // trimmed.
                citeProp.Year = document["CourtParenthetical"].TrimEnd();
            }

            // The parent's pin is taken from the first of four keys present, in this priority. The
            // later branches collapse runs of whitespace, e.g. "12,   13" becomes "12, 13".
            if (document.ContainsKey("Reporter.__PinPages"))
            {
                citeProp.PinPage = document["Reporter.__PinPages"].Trim();
            }
            else if (document.ContainsKey("Reporter.PubDom.__PinPages"))
            {
                citeProp.PinPage = document["Reporter.PubDom.__PinPages"];
                citeProp.PinPage = Regex.Replace(citeProp.PinPage, @"\s+", " ").Trim();
            }
            else if (document.ContainsKey("Reporter.PubDom.__PinParas"))
            {
                citeProp.PinPage = document["Reporter.PubDom.__PinParas"];
                citeProp.PinPage = Regex.Replace(citeProp.PinPage, @"\s+", " ").Trim();
                // Records that the parent's pin came from paragraph numbers; only then may the
                // child's __PinParas key be used below.
                isSecondaryPubCache = true;
            }
            else if (document.ContainsKey("PERCParallelCite.__PinPages"))
            {
                citeProp.PinPage = document["PERCParallelCite.__PinPages"];
                citeProp.PinPage = Regex.Replace(citeProp.PinPage, @"\s+", " ").Trim();
            }

            if (document.ContainsKey("Reporter.NextReporter.__PinPages"))
            {
                // The pin in the parallel (next) reporter is kept separately and handled in its
                // own pass.
                citeProp.NextReporterPinPage = document["Reporter.NextReporter.__PinPages"];
                citeProp.NextReporterPinPage = Regex.Replace(citeProp.NextReporterPinPage, @"\s+", " ").Trim();
            }

            // Check if the dtc component exists
            if (childDocument.ContainsKey("__CaseParentheticalLocal"))
            {
                // The child's own parenthetical is wrapped in its left and right parts. Example:
                // "(", "holding x " and ")" become "(holding x)", because the text is trimmed
                // before the right part is added.
                citeProp.ChildParenthetical = childDocument["__CaseParentheticalLocal"];

                if (childDocument.ContainsKey("NY L Paren"))
                {
                    citeProp.ChildParenthetical = childDocument["NY L Paren"] + citeProp.ChildParenthetical;
                }

                if (childDocument.ContainsKey("NY R Paren"))
                {
                    citeProp.ChildParenthetical = citeProp.ChildParenthetical.Trim() + childDocument["NY R Paren"];
                }
            }

            if (document.ContainsKey("Reporter"))
            {
                // Whitespace is collapsed so the reporter can be found inside the citation text
                // later.
                citeProp.Reporter = document["Reporter"];
                citeProp.Reporter = Regex.Replace(citeProp.Reporter, @"\s+", " ").Trim();
            }

            if (childDocument.ContainsKey("Reporter.__PinPages"))
            {
                // The child's pin uses a similar priority; the paragraph key applies only when the
                // parent also used paragraphs, otherwise __PinParas.First and then a bare
                // __PinPages are tried.
                citeProp.DtcPinPage = childDocument["Reporter.__PinPages"].Trim();
            }
            else if (childDocument.ContainsKey("Reporter.PubDom.__PinPages"))
            {
                citeProp.DtcPinPage = childDocument["Reporter.PubDom.__PinPages"];
                citeProp.DtcPinPage = Regex.Replace(citeProp.DtcPinPage, @"\s+", " ").Trim();
            }
            else if (childDocument.ContainsKey("Reporter.PubDom.__PinParas") & isSecondaryPubCache)
            {
                citeProp.DtcPinPage = childDocument["Reporter.PubDom.__PinParas"];
                citeProp.DtcPinPage = Regex.Replace(citeProp.DtcPinPage, @"\s+", " ").Trim();
            }
            else if (childDocument.ContainsKey("Reporter.PubDom.__PinParas.First"))
            {
                citeProp.DtcPinPage = childDocument["Reporter.PubDom.__PinParas.First"];
                citeProp.DtcPinPage = Regex.Replace(citeProp.DtcPinPage, @"\s+", " ").Trim();
            }
            else if (childDocument.ContainsKey("__PinPages"))
            {
                citeProp.DtcPinPage = childDocument["__PinPages"];
                citeProp.DtcPinPage = Regex.Replace(citeProp.DtcPinPage, @"\s+", " ").Trim();
            }

            if (childDocument.ContainsKey("Reporter.NextReporter.__PinPages"))
            {
                citeProp.NextReporterDtcPinPage = childDocument["Reporter.NextReporter.__PinPages"];
                citeProp.NextReporterDtcPinPage = Regex.Replace(citeProp.NextReporterDtcPinPage, @"\s+", " ").Trim();
            }

            if (document.ContainsKey("Parenthetical.__CaseParentheticalLocal.CiteList.Citation1.CaseName"))
            {
                // The case names are only used to trim padded copies of themselves inside the
                // parentheticals.
                citeProp.CaseName = document["Parenthetical.__CaseParentheticalLocal.CiteList.Citation1.CaseName"];
            }

            if (childDocument.ContainsKey("Parenthetical.__CaseParentheticalLocal.CiteList.Citation1.CaseName"))
            {
                citeProp.DtcCaseName = childDocument["Parenthetical.__CaseParentheticalLocal.CiteList.Citation1.CaseName"];
            }

            if (document.ContainsKey("Parenthetical"))
            {
                citeProp.Parenthetical = document["Parenthetical"];

                if (!string.IsNullOrWhiteSpace(citeProp.CaseName))
                {
                    // A padded case name inside the parenthetical is replaced by its trimmed form.
                    citeProp.Parenthetical = citeProp.Parenthetical.Replace(citeProp.CaseName, citeProp.CaseName.Trim());
                }

                // For California citations the parenthetical is dropped
                if (WordHelpers.WordVariableExists(_ccf.ODoc, "_CITRUS_JURISDICTION").Equals("california", StringComparison.OrdinalIgnoreCase))
                {
                    citeProp.Parenthetical = string.Empty;
                }
            }

            // The law-review parts let UpdateCaseCiteProperty cut a bracketed court segment out of
            // the parent text.
            if (document.ContainsKey("Reporter.PubDomLa"))
            {
                // Reporter.PubDomLa = law review secondary cite w/ court
                citeProp.ReporterPubDom = document["Reporter.PubDomLa"];
            }

            if (document.ContainsKey("Reporter.PubDomLa.LA"))
            {
                citeProp.ReporterPubDomLa = document["Reporter.PubDomLa.LA"];
            }

            if (document.ContainsKey("Reporter.PubDomLa.__LaPage"))
            {
                citeProp.ReporterPubDomLaPage = document["Reporter.PubDomLa.__LaPage"];
            }

            if (childDocument.ContainsKey("Parenthetical"))
            {
                citeProp.DtcParenthetical = childDocument["Parenthetical"];

                if (!string.IsNullOrWhiteSpace(citeProp.DtcCaseName))
                {
                    citeProp.DtcParenthetical = citeProp.DtcParenthetical.Replace(citeProp.DtcCaseName, citeProp.DtcCaseName.Trim());
                }

                // For California citations the parenthetical is dropped
                if (WordHelpers.WordVariableExists(_ccf.ODoc, "_CITRUS_JURISDICTION").Equals("california", StringComparison.OrdinalIgnoreCase))
                {
                    // An empty child parenthetical means nothing is appended to the text later.
                    citeProp.DtcParenthetical = string.Empty;
                }
            }

            // The section symbol is read only from the child, yet it is stripped from both the
            // parent's section and the child's section.
            if (childDocument.ContainsKey("StateStatute.__SectionOrSections.RequiredSectionSymbol.SectionSymbol"))
            {
                citeProp.SectionSymbol = childDocument["StateStatute.__SectionOrSections.RequiredSectionSymbol.SectionSymbol"].Trim();
            }
            else if (childDocument.ContainsKey("__SectionOrSections.RequiredSectionSymbol.SectionSymbol"))
            {
                citeProp.SectionSymbol = childDocument["__SectionOrSections.RequiredSectionSymbol.SectionSymbol"].Trim();
            }

            if (document.ContainsKey("StateStatute.__SectionOrSections"))
            {
                citeProp.Section = document["StateStatute.__SectionOrSections"].Trim();

                // Only the symbol itself is removed, after the trim; e.g. "§ 12" becomes " 12",
                // keeping its leading space.
                if (citeProp.SectionSymbol != null && citeProp.Section.Contains(citeProp.SectionSymbol))
                {
                    citeProp.Section = citeProp.Section.Replace(citeProp.SectionSymbol, string.Empty);
                }
            }
            else if (document.ContainsKey("__SectionOrSections"))
            {
                citeProp.Section = document["__SectionOrSections"].Trim();

                if (citeProp.SectionSymbol != null && citeProp.Section.Contains(citeProp.SectionSymbol))
                {
                    citeProp.Section = citeProp.Section.Replace(citeProp.SectionSymbol, string.Empty);
                }
            }

            if (childDocument.ContainsKey("StateStatute.__SectionOrSections"))
            {
                citeProp.DtcSection = childDocument["StateStatute.__SectionOrSections"].Trim();

                if (citeProp.SectionSymbol != null && citeProp.DtcSection.Contains(citeProp.SectionSymbol))
                {
                    citeProp.DtcSection = citeProp.DtcSection.Replace(citeProp.SectionSymbol, string.Empty);
                }
            }
            else if (childDocument.ContainsKey("__SectionOrSections"))
            {
                citeProp.DtcSection = childDocument["__SectionOrSections"].Trim();

                if (citeProp.SectionSymbol != null && citeProp.DtcSection.Contains(citeProp.SectionSymbol))
                {
                    citeProp.DtcSection = citeProp.DtcSection.Replace(citeProp.SectionSymbol, string.Empty);
                }
            }

            // True only when the caller asks for the check and no cite has been collected yet.
            bool isParentCite = false;
            if (parentCheckNeeded)
            {
                if (cites.Count.Equals(0))
                {
                    isParentCite = true;
                }
            }

            // Pin pages take priority and go to case handling, sections go to statute handling,
            // and otherwise the child simply copies the parent's text.
            if (!string.IsNullOrWhiteSpace(citeProp.PinPage) || !string.IsNullOrWhiteSpace(citeProp.DtcPinPage))
            {
                // A null Reporter becomes an empty string, because it is later used as regex input
                // in GetReporterText.
                citeProp.Reporter = !string.IsNullOrWhiteSpace(citeProp.Reporter)
                                        ? citeProp.Reporter
                                        : string.Empty;

                UpdateCaseCiteProperty(childCite, cite.current_string, citeProp, isParentCite);
            }
            else if (!string.IsNullOrWhiteSpace(citeProp.Section) || !string.IsNullOrWhiteSpace(citeProp.DtcSection))
            {
                // The statute path also receives the parent's bookmark name.
                UpdateStatuteCiteProperty(childCite, cite.name, cite.current_string, citeProp);
            }
            else
            {
                childCite.current_string = cite.current_string;
            }
        }

        private void UpdateCaseCiteProperty(DocToolsCite childCite, string citationString, CiteProperties citeProp, bool isParentCite = false)
        {
            // Stays empty unless a bracketed law-review court segment is found.
            string updateCitationString = string.Empty;
            string updatedCitationString;

            // Skipped for a parent cite, and when there is no law-review text.
            if (!isParentCite && !string.IsNullOrWhiteSpace(citeProp.ReporterPubDom))
            {
                // Gives -1 when there is no LA part; otherwise the position of the LA text inside
                // the PubDom text.
                int startIndex = citeProp.ReporterPubDomLa == null ? -1 : citeProp.ReporterPubDom.IndexOf(citeProp.ReporterPubDomLa);

                // The LA text must follow "(" directly. Example: in "5 L.Rev. 10 (Ct. App.) 12",
                // "Ct. App." starts at 13, the head is "5 L.Rev. 10 " and the tail after the last
                // ")" is " 12".
                if (startIndex > 0 && citeProp.ReporterPubDom[startIndex - 1].Equals('('))
                {
                    string beginString = citeProp.ReporterPubDom.Substring(0, startIndex - 1);

                    // Get ending String including ) as well
                    int index = citeProp.ReporterPubDom.LastIndexOf(')') + 1;
                    string lastString = string.Empty;

                    // index is at most Length, so the tail after the last ")" is taken; it is
                    // empty when ")" is the last character.
                    if (citeProp.ReporterPubDom.Length >= index)
                    {
                        lastString = citeProp.ReporterPubDom.Substring(citeProp.ReporterPubDom.LastIndexOf(')') + 1);
                    }

                    updateCitationString = beginString + lastString;
                    // Any padded page number in the result is replaced by its trimmed form.
                    if (!string.IsNullOrEmpty(citeProp.ReporterPubDomLaPage))
                        updateCitationString = updateCitationString.Replace(citeProp.ReporterPubDomLaPage, citeProp.ReporterPubDomLaPage.Trim());
                }
            }

            if (!string.IsNullOrWhiteSpace(updateCitationString))
            {
                // Swaps the full PubDom text in the parent's string for the version without the
                // court segment.
                citationString = citationString.Replace(citeProp.ReporterPubDom, updateCitationString);
            }

            updatedCitationString = citationString;

            if (!string.IsNullOrWhiteSpace(citeProp.Parenthetical))
            {
                // The parent's own parenthetical is removed from the text the child will get.
                updatedCitationString = updatedCitationString.Replace(citeProp.Parenthetical.Trim(), string.Empty);
            }

            if (!string.IsNullOrWhiteSpace(citeProp.DtcParenthetical))
            {
                // The child's parenthetical is appended, and whitespace is collapsed so the
                // removal above leaves no double spaces.
                updatedCitationString = updatedCitationString + " " + citeProp.DtcParenthetical;
                updatedCitationString = Regex.Replace(updatedCitationString, @"\s+", " ").Trim();
            }

            if (!string.IsNullOrWhiteSpace(citeProp.NextReporterPinPage) || !string.IsNullOrWhiteSpace(citeProp.NextReporterDtcPinPage))
            {
                // Parallel-reporter pins are handled first, and their result feeds the main pin
                // pass.
                updatedCitationString = ProcessChildCite(childCite, updatedCitationString, citeProp.NextReporterPinPage, citeProp.NextReporterDtcPinPage, citeProp.Reporter);
            }

            // This pass writes childCite.current_string from the text built above.
            ProcessChildCite(childCite, updatedCitationString, citeProp.PinPage, citeProp.DtcPinPage, citeProp.Reporter);

            if (!string.IsNullOrWhiteSpace(citeProp.ChildParenthetical))
            {
                // The child's own parenthetical is added back if the rebuilt text lacks it.
                if (!childCite.current_string.Contains(citeProp.ChildParenthetical))
                {
                    childCite.current_string = childCite.current_string.Trim() + " " + citeProp.ChildParenthetical;
                }
            }
        }

        private string ProcessChildCite(DocToolsCite childCite, string citeString, string pinPage, string dtcPinPage, string citeReporter)
        {
            // Regex pattern for at p. {pinpage}, at {pinpage} and p. {pinpage}, {pinpage}
            string pattern = @"\bat p. {0}\b|\bat pp. {0}\b|\bp. {0}\b|\bat {0}\b|\b, {0}\b";
            // The {0} placeholders are filled with a pin through string.Format. The comma forms
            // decide whether a pin can be swapped in place.
            string commaPattern = @"\b, {0}\b|\b, p. {0}\b";
            // Defaults to the whole reporter; it is cut to the text before the pin when the
            // parent's pin appears inside it.
            string updatedREporterText = citeReporter;

            // There are three cases: the child has a different pin (swap it in), the child has no
            // pin (strip the parent's pin), or both pins are equal (copy the text).
            if ((!string.IsNullOrWhiteSpace(dtcPinPage) && !dtcPinPage.Equals(pinPage)))
            {
                string pagePattern = string.Empty;
                string childPagePattern = string.Empty;

                if (!string.IsNullOrWhiteSpace(dtcPinPage))
                {
                    // The child's pin phrase as it appears in the child's current text, e.g. "at
                    // 210"; empty if none is found.
                    childPagePattern = GetChildPagePattern(childCite.current_string, pattern, dtcPinPage);
                }

                if (!string.IsNullOrWhiteSpace(pinPage))
                {
                    pagePattern = GetPagePattern(citeString, pattern, pinPage);
                    updatedREporterText = GetReporterText(citeReporter, pattern, pinPage);
                }

                if (!string.IsNullOrWhiteSpace(pagePattern))
                {
                    // Example: for parent "Smith v. Jones, 100 F.3d 200, 205" with pin 205 and
                    // child pin 210, the pagePattern is ", 205", the comma form matches, and the
                    // text becomes "..., 200, 210".
                    string updatedPattern = GetUpdatedPagePattern(citeString, pagePattern, childPagePattern, commaPattern, pinPage, dtcPinPage);

                    if (!string.IsNullOrWhiteSpace(updatedPattern))
                    {
                        string searchPattern = string.Format(@"\b{0}\b", pagePattern);
                        citeString = Regex.Replace(citeString, searchPattern, updatedPattern);
                        pagePattern = updatedPattern;
                    }
                    else
                    {
                        // Reached only when the child has its own phrase but the parent's pin is
                        // not in comma form; the parent's phrase, e.g. "at 205", is replaced by
                        // the child's phrase, e.g. "at 210".
                        citeString = Regex.Replace(citeString, pagePattern, childPagePattern, RegexOptions.IgnoreCase);
                        pagePattern = childPagePattern;
                    }
                }
                else
                {
                    // When the parent's pin is not found in the text, the child's phrase is passed
                    // on unchanged.
                    pagePattern = childPagePattern;
                }

                UpdateChildCiteCurrentString(childCite, citeString, updatedREporterText, pagePattern, pattern);
            }
            else if (string.IsNullOrWhiteSpace(dtcPinPage))
            {
                // A child with no pin takes the parent's text minus the parent's pin phrase; "Id"
                // cites keep the full text.
                Match match = Regex.Match(citeString, string.Format(pattern, pinPage), RegexOptions.IgnoreCase);

                if (childCite.current_string.StartsWith("Id", StringComparison.InvariantCultureIgnoreCase))
                {
                    childCite.current_string = citeString;
                }
                else
                {
                    childCite.current_string = match.Success ? citeString.Replace(match.Value, string.Empty) : citeString;
                }
            }
            else
            {
                // Equal pins: the child copies the parent's text unchanged.
                childCite.current_string = citeString;
            }

            return citeString;
        }

        private string GetChildPagePattern(string currentString, string pattern, string childPinPage)
        {
            string childPagePattern = string.Empty;
            // Returns the first match of any pin form, trimmed, or an empty string.
            Match match = Regex.Match(currentString, string.Format(pattern, childPinPage), RegexOptions.IgnoreCase);

            if (match.Success)
            {
                childPagePattern = match.Value.Trim();
            }

            return childPagePattern;
        }

        private string GetReporterText(string citeReporter, string pattern, string pinPage)
        {
            string reporter = string.Empty;
            Match match = Regex.Match(citeReporter, string.Format(pattern, pinPage), RegexOptions.IgnoreCase);

            if (match.Success)
            {
                // The reporter text up to the pin phrase; empty when the pin is not found in the
                // reporter.
                reporter = citeReporter.Substring(0, citeReporter.IndexOf(match.Value));
            }

            return reporter;
        }

        private string GetPagePattern(string citeString, string pattern, string pinPage)
        {
            string pagePattern = string.Empty;

            Match match = Regex.Match(citeString, string.Format(pattern, pinPage), RegexOptions.IgnoreCase);

            if (match.Success)
            {
                pagePattern = match.Value.Trim();
            }

            return pagePattern;
        }

        private string GetUpdatedPagePattern(string citeString, string pagePattern, string childPagePattern, string commaPattern, string pinPage, string dtcPinPage)
        {
            string updatedPattern = string.Empty;

            // When the child has a phrase, the numbers are swapped only if the parent's pin is in
            // comma form; when the child has none, they are always swapped.
            if (!string.IsNullOrWhiteSpace(childPagePattern))
            {
                Match match = Regex.Match(citeString, string.Format(commaPattern, pinPage), RegexOptions.IgnoreCase);

                if (match.Success)
                {
                    // Replace swaps every occurrence of pinPage within the phrase.
                    updatedPattern = pagePattern.Replace(pinPage, dtcPinPage).Trim();
                }
            }
            else
            {
                updatedPattern = pagePattern.Replace(pinPage, dtcPinPage).Trim();
            }

            return updatedPattern;
        }

        private void UpdateChildCiteCurrentString(DocToolsCite childCite, string citeString, string reporter, string pagePattern, string pattern)
        {
            char ch = '\0';
            int charIndex = 0;

            // Finds the end of the reporter in citeString, or the last non-space character when no
            // reporter is found.
            ch = GetLastCharacterFromCurrentString(citeString, reporter, ref charIndex);

            // If that character is a comma, the child takes citeString as it is, with the pin
            // already swapped.
            if (!ch.Equals(','))
            {
                string remainingString = string.Empty;
                // Otherwise the text is split after charIndex: the head becomes the child's text
                // and the rest is appended after the pin.
                if (citeString.Length.Equals(charIndex))
                {
                    childCite.current_string = citeString;
                }
                else
                {
                    remainingString = citeString.Substring(charIndex + 1);
                    childCite.current_string = citeString.Substring(0, charIndex + 1);
                }

                // The pin phrase is inserted only when the head does not already contain it.
                if (!childCite.current_string.Contains(pagePattern))
                {
                    if (childCite.current_string.StartsWith("Id", StringComparison.InvariantCultureIgnoreCase))
                    {
                        // "Id" cites keep the "at" wording, joined with a space.
                        childCite.current_string = childCite.current_string + " " + pagePattern + remainingString;
                    }
                    else
                    {
                        // Other cites turn a leading "at", "at p." or "at pp." into a comma.
                        // Example: "at 210" becomes ", 210", while "p. 210" does not match and
                        // becomes " p. 210".
                        pattern = "at pp.|at p.|at";
                        Match match = Regex.Match(pagePattern, pattern, RegexOptions.IgnoreCase);

                        if (match.Success)
                        {
                            pagePattern = pagePattern.Replace(match.Value, ",");
                        }

                        if (!pagePattern.StartsWith(","))
                        {
                            pagePattern = " " + pagePattern;
                        }

                        childCite.current_string = childCite.current_string + pagePattern + remainingString;
                    }
                }
            }
            else
            {
                childCite.current_string = citeString;
            }
        }

        private char GetLastCharacterFromCurrentString(string citeString, string reporter, ref int charIndex)
        {
            char ch = '\0';

            if (!string.IsNullOrWhiteSpace(reporter) && citeString.Contains(reporter))
            {
                int reporterIndex = citeString.IndexOf(reporter.Trim());
                // Example: for "Smith, 100 F.3d 200, 205" with reporter "100 F.3d 200", the
                // reporter starts at 7 and has length 12, so charIndex is 19 and the character
                // there is ",".
                charIndex = reporterIndex + reporter.Trim().Length;

                if (!citeString.Length.Equals(charIndex))
                    ch = citeString[charIndex];
                else
                    ch = citeString[charIndex - 1];

                // Steps back over whitespace to the last non-space character, updating charIndex
                // as it goes.
                while (char.IsWhiteSpace(ch))
                {
                    charIndex = charIndex - 1;
                    ch = citeString[charIndex];
                }
            }
            else
            {
                // With no usable reporter, the last non-space character of the whole string is
                // used.
                charIndex = citeString.Length - 1;
                ch = citeString[charIndex];

                while (char.IsWhiteSpace(ch))
                {
                    charIndex = charIndex - 1;
                    ch = citeString[charIndex];
                }
            }

            return ch;
        }
    }
}
