using System.Collections.Generic;
using System.Linq;
using Microsoft.Office.Interop.Word;
using Telbeno.Zalsatia.WordRake.Integration;

namespace Telbeno.Zalsatia.WordRake
{
    /// <summary>One suggestion of the rake: the words it marked deleted and where they stand.</summary>
    public class WRNavigationEntry
    {
        public string Entry { get; set; }
        public int Start { get; set; }
        public int End { get; set; }
    }

    /// <summary>The rake's suggestions in the document, in document order, and the one at the selection.</summary>
    public class WRNavigationModel
    {
        public WRNavigationModel()
        {
            WRMatches = new List<WRNavigationEntry>();
        }

        public List<WRNavigationEntry> WRMatches { get; private set; }
        public WRNavigationEntry DocumentSelectionWRNavigationEntry { get; set; }
        public bool IsSuggestionListRepopulationNeeded { get; set; }
    }

    /// <summary>
    /// Acts on the rake's suggestions (its tracked deletions): accept or reject the one at the selection
    /// and move on, or all of them; the navigation model lists those left.
    /// </summary>
    public class WRManager
    {
        private static readonly WRManager current = new WRManager();

        public static WRManager Current { get { return current; } }

        /// <summary>The suggestions of the last raked document; null when no rake is open.</summary>
        public WRNavigationModel NavigationModel { get; private set; }

        /// <summary>Accepts every suggestion: the needless words go.</summary>
        public void Accept(Document doc)
        {
            foreach (Revision suggestion in WordRakeIntegration.Suggestions(doc))
                suggestion.Accept();
            Refresh(doc);
        }

        public void AcceptGotoNext(Document doc)
        {
            Revision suggestion = SuggestionAtSelection(doc);
            if (suggestion != null) suggestion.Accept();
            Refresh(doc);
            GotoNext(doc);
        }

        /// <summary>Rejects the suggestion at the selection: its words stay.</summary>
        public void Reject(Document doc)
        {
            Revision suggestion = SuggestionAtSelection(doc);
            if (suggestion != null) suggestion.Reject();
            Refresh(doc);
        }

        public void RejectAll(Document doc)
        {
            foreach (Revision suggestion in WordRakeIntegration.Suggestions(doc))
                suggestion.Reject();
            Refresh(doc);
        }

        public void RejectGotoNext(Document doc)
        {
            Reject(doc);
            GotoNext(doc);
        }

        public bool IsSuggestionSelected(Document doc)
        {
            return SuggestionAtSelection(doc) != null;
        }

        public bool IsDocHasPendingSuggestion(Document doc)
        {
            return WordRakeIntegration.Suggestions(doc).Count > 0;
        }

        /// <summary>Lists the document's suggestions afresh.</summary>
        internal void Refresh(Document doc)
        {
            var model = new WRNavigationModel { IsSuggestionListRepopulationNeeded = true };
            model.WRMatches.AddRange(WordRakeIntegration.Suggestions(doc).Select(r => new WRNavigationEntry { Entry = r.Range.Text, Start = r.Range.Start, End = r.Range.End }));
            NavigationModel = model;
        }

        internal void Close()
        {
            NavigationModel = null;
        }

        private static Revision SuggestionAtSelection(Document doc)
        {
            Range selection = doc.ActiveWindow.Selection.Range;
            return WordRakeIntegration.Suggestions(doc).FirstOrDefault(r => selection.Start == selection.End
                ? r.Range.Start <= selection.Start && selection.Start < r.Range.End
                : r.Range.Start < selection.End && selection.Start < r.Range.End);
        }

        /// <summary>Selects the next suggestion after the selection (the first one past the last).</summary>
        private static void GotoNext(Document doc)
        {
            List<Revision> suggestions = WordRakeIntegration.Suggestions(doc);
            if (suggestions.Count == 0) return;
            int from = doc.ActiveWindow.Selection.Range.Start;
            (suggestions.FirstOrDefault(r => r.Range.Start >= from) ?? suggestions[0]).Range.Select();
        }
    }
}
