using Microsoft.Office.Interop.Word;
using Telbeno.Zalsatia.WordRake.Integration;

namespace Telbeno.Zalsatia.WordRake
{
    /// <summary>The rake as the ribbon drives it: runs the pass, acts on its suggestions and says when none are left.</summary>
    public class WordRakeManager
    {
        private static readonly WordRakeManager current = new WordRakeManager();

        public static WordRakeManager Current { get { return current; } }

        /// <summary>True when the document has no suggestion left, so the rake need not stay open.</summary>
        public bool undoRake { get; private set; }

        public void InitWordRake()
        {
            undoRake = false;
            WRManager.Current.Close();
        }

        /// <summary>Marks the document's needless words as suggestions (tracked deletions).</summary>
        public void PerformRake(Document doc)
        {
            WordRakeIntegration.PerformRake(doc);
            WRManager.Current.Refresh(doc);
            Update();
        }

        public void Accept(Document doc) { WRManager.Current.Accept(doc); Update(); }
        public void AcceptGotoNext(Document doc) { WRManager.Current.AcceptGotoNext(doc); Update(); }
        public void Reject(Document doc) { WRManager.Current.Reject(doc); Update(); }
        public void RejectAll(Document doc) { WRManager.Current.RejectAll(doc); Update(); }
        public void RejectGotoNext(Document doc) { WRManager.Current.RejectGotoNext(doc); Update(); }

        /// <summary>Ends the rake on the document; suggestions not yet settled stay in it as tracked changes.</summary>
        public void CloseRake(Document doc)
        {
            WRManager.Current.Close();
        }

        private void Update()
        {
            undoRake = WRManager.Current.NavigationModel.WRMatches.Count == 0;
        }
    }
}
