using System.Windows.Documents;

namespace Symenex.DocumentAnalysis.AddIn.UI.WordUtilities
{
    /// <summary>
    /// Wrapper class for text runs in the rich textbox
    /// </summary>
    public class RichTextRun
    {
        /// <summary>
        /// Contains the text run
        /// </summary>
        public Run Run { get; set; }

        /// <summary>
        /// Contains the reference to the end index of the selection
        /// </summary>
        public TextPointer SelectionEndTextPointer { get; set; }

        /// <summary>
        /// Contains the reference to the start index of the selection
        /// </summary>
        public TextPointer SelectionStartTextPointer { get; set; }

        /// <summary>
        /// Contains the reference to the distance between the selection end
        /// and the start of this text run.
        /// </summary>
        public int OffsetToSelectionEnd { get; set; }

        /// <summary>
        /// Contains the reference to the distance between the selection start
        /// and the start of this text run.
        /// </summary>
        public int OffsetToSelectionStart { get; set; }

        /// <summary>
        /// Contains information about whether or not we should include
        /// text at the start of this run if it is found.
        /// </summary>
        public LogicalDirection DirectionStart { get; set; }

        /// <summary>
        /// Contains information about whether or not we should include
        /// this end if it is found.
        /// </summary>
        public LogicalDirection DirectionEnd { get; set; }
    }
}
