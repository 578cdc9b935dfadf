using Word = Microsoft.Office.Interop.Word;

namespace Telbeno.Zalsatia.Ribbon
{
    /// <summary>
    /// Class to handle the window related tasks
    /// </summary>
    public class DocumentWindow
    {
        #region private variables
        private Microsoft.Office.Interop.Word.Document _currentDoc;
        /// <summary>
        /// Only stored here; whatever sets or reads it decides what "processing" means for this
        /// document.
        /// </summary>
        private bool _isProcessing;
        #endregion
        #region public properties
        /// <summary>
        /// Properties to get the current document
        /// </summary>
        public Microsoft.Office.Interop.Word.Document CurrentDocument
        {
            get { return _currentDoc; }
        }

        /// <summary>
        /// Properties for the IsProcessing flag.
        /// </summary>
        public bool IsProcessing
        {
            get { return _isProcessing; }
            set { _isProcessing = value; }
        }

        #endregion


        /// <summary>
        /// Constructor - accepts the word document as the input parameter
        /// </summary>
        /// <param name="doc">Word document</param>
        public DocumentWindow(Word.Document doc)
        {
            // The same Document reference is the key in DocumentWindowManager, so this object and
            // its dictionary entry refer to one document.
            _currentDoc = doc;
        }

    }
}
