/*
 * Produces a display name for a Word document and tests strings for characters not allowed in file
 * names. A saved document yields its full path. An unsaved one yields its active window caption
 * with configured trailing captions removed. Any exception along the way yields the literal
 * "Error".
 */
using Symenex.DocumentAnalysis.AnalysisClient.Word.Properties;
using Microsoft.Office.Interop.Word;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace Symenex.DocumentAnalysis.AnalysisClient.Word.WordUtilities
{
    public static class DocumentNameProcessing
    {
        public static string GetDocumentNameAdjusted(this Document document)
        {
            try
            {
                var documentName = document.FullName;
                // A whitespace-only FullName takes this branch too, but a non-blank FullName is
                // returned untrimmed.
                if (documentName == null || (string.IsNullOrEmpty(documentName.Trim())))
                {
                    //document never been saved
                    documentName = document.ActiveWindow.Caption.Trim();
                    // The purge list is one resource string split on the first character of the
                    // separator resource, with empty entries dropped.
                    var captionsToPurge = Resources.WINDOWS_CAPTIONS_TO_PURGE.Split(new[] { Resources.WINDOWS_CAPTIONS_TO_PURGE_SPLITER[0] }, StringSplitOptions.RemoveEmptyEntries);
                    for (var i = 0; i < captionsToPurge.Length; i++)
                    {
                        // Entries are checked in order with a lowercase suffix test. Each removal
                        // shortens the name before the next check, so several suffixes can be
                        // stripped in turn.
                        if (documentName.ToLower().EndsWith(captionsToPurge[i].ToLower()))
                        {
                            documentName = documentName.Substring(0, documentName.Length - captionsToPurge[i].Length).Trim();
                        }
                    }
                }
                return !string.IsNullOrEmpty(documentName) ? documentName : string.Empty;
            }
            catch
            {
                return "Error";
            }
        }

        /// <summary>
        /// Examines N.E.T. file/directory name invalid character which would cause an Exception
        /// </summary>
        /// <param name="stringToExamine">string which has to be checked</param>
        /// <returns>true/false depends on finded character</returns>
        public static bool CheckIfContainsInvalidFileNameCharacters(string stringToExamine)
        {
            // Init list of characters
            var invalidCharacters = Path.GetInvalidFileNameChars().ToList();
            // Collects every invalid character present; any one found makes the result true.
            var findetInvalidCharacters = CheckIfContainsCharacters(stringToExamine, invalidCharacters);
            if (findetInvalidCharacters != null && findetInvalidCharacters.Count > 0)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Returns the matching characters in list order, or an empty list when none occur.
        /// </summary>
        private static List<char> CheckIfContainsCharacters(string stringToExamine, List<char> characters)
        {
            var returnValue = new List<char>();
            for (var i = 0; i < characters.Count; i++)
            {
                if (stringToExamine.IndexOf(characters[i]) >= 0)
                {
                    returnValue.Add(characters[i]);
                }
            }
            return returnValue;
        }
    }
}
