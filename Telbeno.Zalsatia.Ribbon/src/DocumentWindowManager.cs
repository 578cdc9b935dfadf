using System.Collections.Generic;

using Microsoft;
using Microsoft.Office.Interop.Word;

namespace Telbeno.Zalsatia.Ribbon
{
    /// <summary>
    /// This class manages the Document windows (1 per document).
    /// </summary>
    public static class DocumentWindowManager
    {
        #region private variables

        /// <summary>
        /// One DocumentWindow per Document, matched by the dictionary's default equality on the
        /// interop reference. Entries are only ever added here, never removed.
        /// </summary>
        private static Dictionary<Microsoft.Office.Interop.Word.Document, DocumentWindow> _documentWindowDictionary = new Dictionary<Microsoft.Office.Interop.Word.Document, DocumentWindow>();
        #endregion
        #region public properties
        /// <summary>
        /// Properties lists all the available documents
        /// </summary>
		public static System.Collections.Generic.Dictionary<Microsoft.Office.Interop.Word.Document, DocumentWindow> DocumentWindowsList
        {
            get { return _documentWindowDictionary; }
        }
        #endregion
		#region public methods 
        /// <summary>
        /// Get the document window
        /// </summary>
        /// <param name="searchDoc">Word document object whose window is required to get</param>
        /// <returns>Returns the Document window for the opened document</returns>
		public static DocumentWindow GetDocumentWindow(Microsoft.Office.Interop.Word.Document searchDoc)
        {
            DocumentWindow result = null;

            if (_documentWindowDictionary.TryGetValue(searchDoc, out result))
            {
                return result;
            }
            else
            {
                result = new DocumentWindow(searchDoc);
                // Cannot hit a duplicate key, because TryGetValue has just reported the key
                // absent. This assumes a single calling thread, since the dictionary is not
                // synchronized.
                _documentWindowDictionary.Add(searchDoc, result);
                return result;
            }
        }
		#endregion
    }
}
