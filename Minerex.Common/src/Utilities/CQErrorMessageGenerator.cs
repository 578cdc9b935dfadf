/*
 * Maps each DocumentFindingErrors value to a message template, held by one lazily created shared
 * instance. Templates built with Constants.CITE get the citation put in by
 * getDocumentFindingErrorsMessage. GetDocumentFindingErrorEnum goes the other way: it turns each
 * template into a prefix and returns the first key whose prefix starts the given text. The other
 * methods build on that lookup to test text, to recognise no-suggestion messages, or to turn a
 * single-cite message into its this-citation form.
 */
using Minerex.Common.Data;
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using static Minerex.Common.Data.CheckQuotesStructs;

namespace Minerex.Common.Utilities
{
    public class CQErrorMessageGenerator
    {

        private Dictionary<DocumentFindingErrors, string> DOC_ERRORS_AND_MESSAGES;

        private static CQErrorMessageGenerator theInstance;

        public static CQErrorMessageGenerator GetInstance()
        {
            if (theInstance == null)
                theInstance = new CQErrorMessageGenerator();

            return theInstance;
        }

        private CQErrorMessageGenerator()
        {
            InitializeErrorMessages();
        }

        private void InitializeErrorMessages()
        {
            // The early return keeps a second call from adding duplicate keys, which
            // Dictionary.Add would reject with an exception.
            if (DOC_ERRORS_AND_MESSAGES == null)
                DOC_ERRORS_AND_MESSAGES = new Dictionary<DocumentFindingErrors, string>();

            if (DOC_ERRORS_AND_MESSAGES.Keys.Count > 0)
                return;

            DOC_ERRORS_AND_MESSAGES.Add(DocumentFindingErrors.NoDocFoundSingleCite, "Cited document not found");
            DOC_ERRORS_AND_MESSAGES.Add(DocumentFindingErrors.MultipleDocsFoundSingleCite, "Multiple documents found for <cite>.");
            DOC_ERRORS_AND_MESSAGES.Add(DocumentFindingErrors.NoSuggestionSingleCite, "No matching quote found in " + Constants.CITE + ".");

            DOC_ERRORS_AND_MESSAGES.Add(DocumentFindingErrors.NoDocFoundThisCite, "No document could be found for this citation: " + Constants.CITE);
            DOC_ERRORS_AND_MESSAGES.Add(DocumentFindingErrors.MultipleDocsFoundThisCite, "Multiple documents found for this citation: " + Constants.CITE);
            DOC_ERRORS_AND_MESSAGES.Add(DocumentFindingErrors.NoSuggestionThisCite, "No matching quote found in this citation: " + Constants.CITE);
            DOC_ERRORS_AND_MESSAGES.Add(DocumentFindingErrors.NoMatchInEither, "Unable to find this quote in either of the adjacent citations.");
            DOC_ERRORS_AND_MESSAGES.Add(DocumentFindingErrors.COULD_NOT_FIND_BOOKMARK, "No citation data could be found for this citation: " + Constants.CITE);
        }

        /// <summary>
        /// Returns the first key, in dictionary enumeration order, whose template prefix starts
        /// theText; NotAnError if none does. NoMatchInEither has no citation part, so its whole
        /// text must be the prefix.
        /// </summary>
        public DocumentFindingErrors GetDocumentFindingErrorEnum(String theText)
        {
            // Matches the literal "<cite>" followed by any number of dots, so "for <cite>."
            // shrinks to "for ".
            var removeCitation = new Regex("<cite>" + @"\.*");

            foreach (DocumentFindingErrors d in DOC_ERRORS_AND_MESSAGES.Keys)
            {
                String theMessage = removeCitation.Replace(DOC_ERRORS_AND_MESSAGES[d], "");
                // Templates built with Constants.CITE are cut at that text, since only the part
                // up to it makes a reliable prefix.
                int citeIndex = theMessage.IndexOf(Constants.CITE);
                if (citeIndex >= 0)
                    theMessage = theMessage.Substring(0, citeIndex);
                if (theText.StartsWith(theMessage))
                    return d;
            }

            return DocumentFindingErrors.NotAnError;
        }

        public bool isADocumentFindingErrorMessage(String errorMessage)
        {
            if (String.IsNullOrEmpty(errorMessage))
                return false;

            if (GetDocumentFindingErrorEnum(errorMessage) != DocumentFindingErrors.NotAnError)
                return true;

            return false;
        }

        /// <summary>
        /// The default empty citation simply drops the placeholder. A key with no template would
        /// make the indexer throw KeyNotFoundException.
        /// </summary>
        public String getDocumentFindingErrorsMessage(DocumentFindingErrors docFindingError, String citation = "")
        {
            if (docFindingError == DocumentFindingErrors.NotAnError)
                return "";

            return DOC_ERRORS_AND_MESSAGES[docFindingError].Replace(Constants.CITE, citation);
        }

        /// <summary>
        /// Text that is not one of the three single-cite errors yields the plain
        /// NoDocFoundSingleCite template, not an empty string.
        /// </summary>
        public String GetAThisCiteErrorFromSingleCiteError(String currentText, String theCitation)
        {
            switch (GetDocumentFindingErrorEnum(currentText))
            {
                case DocumentFindingErrors.NoDocFoundSingleCite:
                    return getDocumentFindingErrorsMessage(DocumentFindingErrors.NoDocFoundThisCite, theCitation);
                case DocumentFindingErrors.MultipleDocsFoundSingleCite:
                    return getDocumentFindingErrorsMessage(DocumentFindingErrors.MultipleDocsFoundThisCite, theCitation);
                case DocumentFindingErrors.NoSuggestionSingleCite:
                    return getDocumentFindingErrorsMessage(DocumentFindingErrors.NoSuggestionThisCite, theCitation);

                default:
                    return DOC_ERRORS_AND_MESSAGES[DocumentFindingErrors.NoDocFoundSingleCite];
            }
        }


        public Boolean isNoSuggestion(String s)
        {
            // The constructor has already filled the table, so this returns at once.
            InitializeErrorMessages();

            DocumentFindingErrors eval = GetDocumentFindingErrorEnum(s);
            if (eval == DocumentFindingErrors.NoSuggestionThisCite || eval == DocumentFindingErrors.NoSuggestionSingleCite)
            {
                return true;
            }

            return false;
        }
    }
}
