/*
 * Builds one "; "-separated string for copying from a list of result items. Each item contributes
 * its citation lookup values when it has any, and its title otherwise.
 */
using System.Collections.Generic;
using System.Linq;
using Symenex.DocumentAnalysis.AddIn.UI.ViewModels;
using Symenex.DocumentAnalysis.AnalysisClient.Data.Analysis.Response;

namespace Symenex.DocumentAnalysis.AddIn.UI.Helpers
{
    internal class ItemViewModelHelper
    {
        public static string GetCitationCopyString(List<ItemViewModel> items)
        {
            string copyString = string.Empty;
            foreach (var item in items)
            {
                if (item.CitationLookups != null && item.CitationLookups.Count > 0)
                {
                    string citationValue = string.Join("; ", item.CitationLookups.Select(i => i.Value));
                    // Duplicates are dropped by a substring test against the text built so far, so
                    // order matters. Titles "Act 2" then "Act" give just "Act 2", while "Act" then
                    // "Act 2" give "Act; Act 2". An item with several citations is joined first
                    // and tested as one block.
                    if (!copyString.Contains(citationValue))
                    {
                        if (!string.IsNullOrEmpty(copyString))
                        {
                            copyString += "; ";
                        }
                        copyString += citationValue;
                    }
                }
                else
                {
                    if (!copyString.Contains(item.Title))
                    {
                        if (!string.IsNullOrEmpty(copyString))
                        {
                            copyString += "; ";
                        }
                        copyString += item.Title;
                    }
                }
            }
            return copyString;
        }
    }
}
