namespace Symenex.DocumentAnalysis.Core.RelatedDocuments
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;
    using System.Text;

    using NaturalLanguageProcessor;

    using Symenex.DocumentAnalysis.Core.Common;
    using Core.Common.Plus;

    using Properties;

    /// <summary>
    /// MicroEngine to flag results that occur in related documents.
    /// </summary>
    internal class MicroEngineRelatedDocuments : AEngine
    {
        /// <summary>
        /// The Document id of the main document.
        /// </summary>
        private static int MAIN_DOCUMENT_ID = 0;

        #region Class Methods
        /// <summary>
        /// Method - The 'Think' method.
        /// </summary>
        /// <param name="preferences">The Preferences.</param>
        /// <param name="response">
        /// The <see cref="SoftResponse"/>.
        /// </param>
        public override void Think(SoftResponse response, PreferencesPlus preferences)
        {
            ProcessTokens(response);
        }

        /// <summary>
        /// The process tokens.
        /// </summary>
        /// <param name="response">
        /// The response.
        /// </param>
        private static void ProcessTokens(SoftResponse response)
        {
            // With one document there is nothing related to mention.
            if (response.Lists == null || response.Documents == null
                || response.Documents.Count == 1)
            {
                return;
            }

            var documentNameLookup = GetDocumentNameLookup(response);

            for (int i = 0; i < response.Lists.Count; i++)
            {
                MicroEngineResultPlus microEngineResult = response.Lists[i] as MicroEngineResultPlus;

                if (microEngineResult == null)
                {
                    continue;
                }

                if (microEngineResult.Sources == null || microEngineResult.Sources.Count == 0)
                {
                    continue;
                }

                bool mainDocument;
                var splitByDocumentCounts = GetSplitByDocumentCounts(microEngineResult, out mainDocument);

                // A finding that lies wholly in the main document is left as it is. A finding that
                // also lies in another document is flagged and gets a message.
                if (splitByDocumentCounts.Count == 1 && mainDocument)
                {
                    continue;
                }

                microEngineResult.GuiState = microEngineResult.GuiState | EGuiState.RelatedDocuments;

                // An anchor found outside the main document gets one line naming the anchor's own
                // document. A first source without tokens is skipped, as elsewhere.
                if (microEngineResult.Sources[0].Anchor && microEngineResult.Sources[0].TokenIds != null
                    && microEngineResult.Sources[0].TokenIds.Count > 0
                    && microEngineResult.Sources[0].TokenIds[0].DocumentId != MAIN_DOCUMENT_ID)
                {
                    FormatTheMessage(documentNameLookup, microEngineResult);
                    continue;
                }

                FormatTheMessage(splitByDocumentCounts, documentNameLookup, microEngineResult);
            }
        }

        /// <summary>
        /// Formats the message when the anchor is found in another document.
        /// </summary>
        /// <param name="documentNameLookup">The document name lookup.</param>
        /// <param name="microEngineResult">The micro engine result.</param>
        private static void FormatTheMessage(
            Dictionary<int, string> documentNameLookup, MicroEngineResultPlus microEngineResult)
        {
            if (microEngineResult == null || microEngineResult.Sources == null
                || microEngineResult.Sources.Count == 0 || microEngineResult.Sources[0].TokenIds == null
                || microEngineResult.Sources[0].TokenIds.Count == 0)
            {
                return;
            }

            var documentId = microEngineResult.Sources[0].TokenIds[0].DocumentId;
            // The builder is new, so this length check never passes here.
            StringBuilder message = new StringBuilder();

            // add some space between the existing message and the new message being added to it.
            if (message.Length > 0)
            {
                message.Append(Environment.NewLine);
            }

            var documentsMessageFormatString = Resources.RelatedDocumentsOccurenceFound;

            // Throws KeyNotFoundException if the document id is not in response.Documents.
            message.Append(string.Format(documentsMessageFormatString, documentNameLookup[documentId]));

            if (!string.IsNullOrEmpty(microEngineResult.Message))
            {
                // Any earlier message stays first, followed by a line break and then the new text.
                message.Insert(0, Environment.NewLine);
                message.Insert(0, microEngineResult.Message);
            }

            microEngineResult.Message = message.ToString();
        }

        /// <summary>
        /// Formats the message.
        /// </summary>
        /// <param name="splitByDocumentCounts">The split by document counts.</param>
        /// <param name="documentNameLookup">The document name lookup.</param>
        /// <param name="microEngineResult">The micro engine result.</param>
        private static void FormatTheMessage(
            Dictionary<int, int> splitByDocumentCounts,
            Dictionary<int, string> documentNameLookup,
            MicroEngineResultPlus microEngineResult)
        {
            // Ids are sorted, so lines come in document id order. The main document gets no line.
            var documentIds = splitByDocumentCounts.Keys.ToList();
            documentIds.Sort();

            StringBuilder message = new StringBuilder();
            for (int j = 0; j < documentIds.Count; j++)
            {
                var documentId = documentIds[j];
                if (documentId == MAIN_DOCUMENT_ID)
                {
                    continue;
                }

                var documentCount = splitByDocumentCounts[documentId];

                // add some space between the existing message and the new message being added to it.
                if (message.Length > 0)
                {
                    message.Append(Environment.NewLine);
                }

                string documentsMessageFormatString;
                // The singular text is used for exactly one occurrence. For example, counts {0:2,
                // 3:1, 5:4} give a singular line for 3 and a plural line for 5.
                if (documentCount == 1)
                {
                    documentsMessageFormatString = Resources.RelatedDocumentsOccurencesFoundSingular;
                }
                else
                {
                    documentsMessageFormatString = Resources.RelatedDocumentsOccurencesFoundPlural;
                }

                message.Append(string.Format(documentsMessageFormatString, documentCount, documentNameLookup[documentId]));
            }

            if (!string.IsNullOrEmpty(microEngineResult.Message))
            {
                message.Insert(0, Environment.NewLine);
                message.Insert(0, microEngineResult.Message);
            }

            microEngineResult.Message = message.ToString();
        }

        /// <summary>
        /// Gets the split by document counts.
        /// </summary>
        /// <param name="microEngineResult">The micro engine result.</param>
        /// <param name="mainDocument">if set to <c>true</c> [main document].</param>
        /// <returns>The Dictionary of occurrence counts by document id.</returns>
        private static Dictionary<int, int> GetSplitByDocumentCounts(
            MicroEngineResultPlus microEngineResult, out bool mainDocument)
        {
            Dictionary<int, int> splitByDocumentCounts = new Dictionary<int, int>();
            mainDocument = false;

            for (int i = 0; i < microEngineResult.Sources.Count; i++)
            {
                var microEnginePhrase = microEngineResult.Sources[i];
                if (microEnginePhrase.TokenIds == null || microEnginePhrase.TokenIds.Count == 0)
                {
                    continue;
                }

                // Each source counts once, for the document of its first token, so a phrase that
                // runs across documents is counted only under its start.
                if (!splitByDocumentCounts.ContainsKey(microEnginePhrase.TokenIds[0].DocumentId))
                {
                    splitByDocumentCounts[microEnginePhrase.TokenIds[0].DocumentId] = 1;
                }
                else
                {
                    splitByDocumentCounts[microEnginePhrase.TokenIds[0].DocumentId]++;
                }

                if (microEnginePhrase.TokenIds[0].DocumentId == MAIN_DOCUMENT_ID)
                {
                    mainDocument = true;
                }
            }

            return splitByDocumentCounts;
        }

        /// <summary>
        /// Gets the document name lookup.
        /// </summary>
        /// <param name="response">The micro engine response.</param>
        /// <returns>The Dictionary of document name lookup.</returns>
        private static Dictionary<int, string> GetDocumentNameLookup(SoftResponse response)
        {
            Dictionary<int, string> documentNameLookup = new Dictionary<int, string>();
            foreach (var document in response.Documents)
            {
                // Only the file name is shown. If the name ends in a separator, GetFileName
                // returns empty and the full name is used.
                var fileName = Path.GetFileName(document.Name);
                if (string.IsNullOrEmpty(fileName))
                {
                    fileName = document.Name; 
                }

                // A repeated id overwrites, so the last document with that id gives the name.
                documentNameLookup[document.Id] = fileName;
            }

            return documentNameLookup;
        }
        #endregion
    }
}
