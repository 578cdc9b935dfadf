/*
 * Keeps a one-to-one pairing between Word documents and their custom task panes in two
 * dictionaries, so a lookup from either side is a single hash lookup. Add and both Remove
 * overloads change the two maps together, which keeps each the inverse of the other. The indexers
 * and Contains checks treat a null argument as absent rather than throwing.
 */
using System.Collections.Generic;
using Microsoft.Office.Tools;
using Wd = Microsoft.Office.Interop.Word;

namespace Symenex.DocumentAnalysis.AddIn
{
    internal class TaskPaneStorage
    {
        private readonly Dictionary<Wd.Document, CustomTaskPane> _byDocument = new Dictionary<Wd.Document, CustomTaskPane>();
        private readonly Dictionary<CustomTaskPane, Wd.Document> _byTaskPane = new Dictionary<CustomTaskPane, Wd.Document>();

        public CustomTaskPane this[Wd.Document document]
        {
            get
            {
                // Starts as null, so a null or unregistered document yields null instead of an
                // exception; the reverse indexer behaves the same way for panes.
                CustomTaskPane customTaskPane = null;

                if (document != null)
                {
                    _byDocument.TryGetValue(document, out customTaskPane);
                }

                return customTaskPane;
            }
        }

        public Wd.Document this[CustomTaskPane customTaskPane]
        {
            get
            {
                Wd.Document document = null;

                if (customTaskPane != null)
                {
                    _byTaskPane.TryGetValue(customTaskPane, out document);
                }

                return document;
            }
        }

        /// <summary>
        /// A live view of the dictionary's values, so later adds and removes show up in it.
        /// Changing the storage while enumerating it makes the enumerator throw.
        /// </summary>
        public Dictionary<Wd.Document, CustomTaskPane>.ValueCollection TaskPanes => _byDocument.Values;

        /// <summary>
        /// Dictionary.Add throws on a null or duplicate key, so a document or a pane can be
        /// registered only once; remove the old pair before registering a new one.
        /// </summary>
        public void Add(Wd.Document document, CustomTaskPane customTaskPane)
        {
            _byDocument.Add(document, customTaskPane);
            _byTaskPane.Add(customTaskPane, document);
        }

        public void Remove(Wd.Document document)
        {
            if (document != null && _byDocument.ContainsKey(document))
            {
                // The pane is read through the document entry before that entry is removed,
                // because afterwards nothing is left to find the reverse entry.
                _byTaskPane.Remove(_byDocument[document]);
                _byDocument.Remove(document);
            }
        }

        public void Remove(CustomTaskPane customTaskPane)
        {
            if (customTaskPane != null && _byTaskPane.ContainsKey(customTaskPane))
            {
                _byDocument.Remove(_byTaskPane[customTaskPane]);
                _byTaskPane.Remove(customTaskPane);
            }
        }

        public bool ContainsDocument(Wd.Document document)
        {
            return document != null &&
                          _byDocument.ContainsKey(document);
        }

        public bool ContainsTaskPane(CustomTaskPane customTaskPane)
        {
            return customTaskPane != null &&
                          _byTaskPane.ContainsKey(customTaskPane);
        }

        public int CustomTaskPaneCount => _byDocument?.Count ?? 0;
    }
}
