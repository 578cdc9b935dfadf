using Minerex.AbstractDocLibrary;
using Minerex.ClientFunctionality;
using Telbeno.ZALSATIA.Manager.Client;
using Telbeno.Zalsatia.Common;
using DTCitations = BRALATRA.ZALSATIA.Shared.Contracts.Data.DTCitations;
using Telbeno.Zalsatia.ExceptionHandler;
using Telbeno.Zalsatia.Helper;
using Telbeno.Zalsatia.Helper.ViewModels;
using Telbeno.Zalsatia.Logger;
using Microsoft.Office.Interop.Word;
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using Range = Microsoft.Office.Interop.Word.Range;

namespace Telbeno.Zalsatia.Ribbon.Helpers
{
    /// <summary>
    /// Finds Citations using Minerex
    /// </summary>
    public class FindDTCitations
    {
        /// <summary>
        /// Execute Minerex
        /// </summary>
        /// <param name="document">active document</param>
        /// <param name="telbenoDocument">Customxml holding info about stamping of document</param>
        /// <param name="operation">Enum defining the operation Document/Selection</param>
        /// <param name="progressScreen">Progress form</param>
        /// <param name="selectedRange">Word range of selected portion of document</param>
        /// <returns>Minerex citations</returns>
        public List<DTCitations> Execute(Document document, TelbenoDocument telbenoDocument, DocumentOperation operation, ProgressFormViewModel progressScreen = null, Range selectedRange = null, ProgressForm progressForm = null)
        {
            // Authentication and job-submission failures propagate to the caller. Any other
            // failure is traced and returns null, which callers must tell apart from an empty
            // list.
            try
            {
                List<DTCitations> dtCitations = null;
                // These timestamps bracket only GetCiteList, not the conversion loop below.
                PerformanceTimer.DTProcessStart = DateTime.Now;
                var findDocumentCites = new FindDocumentCites(document);
                MinerexManager.BackgroundFeatures = Preferences.Current.BackgroundFeatures;
                // MinerexManager is set through the type, so when telbenoDocument is null its
                // DocumentText keeps whatever an earlier call set.
                if (telbenoDocument != null)
                    MinerexManager.DocumentText = telbenoDocument.CustomXml;

                var docToolsCites = findDocumentCites.GetCiteList(operation.ToOperationName(), progressScreen, selectedRange);
                PerformanceTimer.DTProcessEnd = DateTime.Now;

                dtCitations = new List<DTCitations>();
                int index = 0;
                foreach (DocToolsCite cite in docToolsCites)
                {
                    string storyType = cite.story;
                    // A citation with a null story is never skipped.
                    if (storyType != null)
                    {
                        if (storyType == WdStoryType.wdCommentsStory.ToString())
                        {
                            //Continue - Skip Icon creation for comments.
                            continue;
                        }
                        else if (storyType == WdStoryType.wdPrimaryFooterStory.ToString())
                        {
                            //Continue - Skip Icon creation for Footer.
                            continue;
                        }
                        else if (storyType == WdStoryType.wdPrimaryHeaderStory.ToString() ||
                            (TelbenoConfiguration.TelbenoConfigurationInstance.GetSingleValue(storyType).ToLower(System.Globalization.CultureInfo.CurrentCulture) == "false"))
                        {
                            // Skip Icon creation for Header and Footer Story/Configuration.
                            continue;
                        }
                    }

                    var minerexCitation = new DTCitations
                    {
                        End = (int)cite.end,
                        FullText = CitationFormat.GetTrimmedCitation(cite.fullText),
                        ShortText = CitationFormat.GetTrimmedCitation(cite.shortText),
                        Start = (int)cite.start,
                        Story = cite.story, // Story type - Body,Text Box,Comment etc.
                        CiteType = cite.getCiteType.ToString(), // Cite Type - Case/Legislation. 
                        Index = cite.index,
                        IsParallel = cite.isParallel,
                        Parallel = cite.parallel,
                        Pattern = cite.pattern,
                        PinPage = cite.PinPage,
                        ReadOrderIndex = cite.readOrderIndex,
                        CitationIndex = index//need ordinal id for correct processing of the considering index as startcitationnumber
                    };
                    dtCitations.Add(minerexCitation);
                    index++;

                    // Pumps pending window messages for each citation so the progress form keeps
                    // repainting during long scans.
                    System.Windows.Forms.Application.DoEvents();
                }

                return dtCitations;
            }
            catch (TelbenoAuthenticationException)
            {
                throw new TelbenoAuthenticationException();
            }
            catch (JobSubmissionServerException ex)
            {
                throw ex;
            }
            catch (Exception ex)
            {
                AddInTrace.WriteException(ex);
                return null;
            }
        }
    }
}
