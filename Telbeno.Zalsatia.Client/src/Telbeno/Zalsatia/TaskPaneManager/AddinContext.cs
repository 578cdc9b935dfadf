using System.Collections.Generic;
using System.Linq;
using Microsoft.Office.Interop.Word;
using Microsoft.Office.Tools;
using Telbeno.Zalsatia.Client;
using Telbeno.Zalsatia.Common;
using Telbeno.Zalsatia.WordRake;

namespace Telbeno.Zalsatia.TaskPaneManager
{
    /// <summary>The document tools pane each document can show.</summary>
    public enum TaskPaneType
    {
        CheckCiteFormat,
        CheckQuotes,
        TOA
    }

    /// <summary>The add-in's documents, each with its wrapper (document tools pane and state).</summary>
    public static class AddinContext
    {
        private static readonly Dictionary<Document, DocumentWrapper> wrappers = new Dictionary<Document, DocumentWrapper>();

        internal static CustomTaskPaneCollection TaskPanes { get; set; }

        /// <summary>The document's wrapper, made on first use; null for no document.</summary>
        public static DocumentWrapper GetDocumentWrapper(Document document)
        {
            if (document == null)
            {
                return null;
            }
            lock (wrappers)
            {
                foreach (var closed in wrappers.Where(w => w.Value.IsClosed).Select(w => w.Key).ToList())
                {
                    wrappers.Remove(closed);
                }
                DocumentWrapper wrapper;
                if (!wrappers.TryGetValue(document, out wrapper))
                {
                    wrapper = new DocumentWrapper(document);
                    wrappers.Add(document, wrapper);
                }
                return wrapper;
            }
        }

        internal static void Clear()
        {
            lock (wrappers)
            {
                wrappers.Clear();
            }
        }
    }

    /// <summary>A document with its document tools pane (check cite format, check quotes or TOA) and ribbon state.</summary>
    public class DocumentWrapper
    {
        private readonly Document document;
        private TaskPaneType paneType;
        private IOfficeWindow officeWindow;

        internal DocumentWrapper(Document document)
        {
            this.document = document;
        }

        internal bool IsClosed { get; set; }

        /// <summary>The document tools pane now shown for the document, if any.</summary>
        public CustomTaskPane AddInTaskPane { get; private set; }

        /// <summary>The document's tracked window.</summary>
        public IOfficeWindow OfficeWindow
        {
            get { return officeWindow ?? OfficeWindowManager.Current.GetOfficeWindow(document, true) as OfficeWindow; }
            set { officeWindow = value; }
        }

        public bool IsBackStageClicked { get; set; }
        public bool IsLNTabClicked { get; set; }

        public bool CCFVisible { get { return IsVisible(TaskPaneType.CheckCiteFormat); } set { SetVisible(TaskPaneType.CheckCiteFormat, value); } }
        public bool CQVisible { get { return IsVisible(TaskPaneType.CheckQuotes); } set { SetVisible(TaskPaneType.CheckQuotes, value); } }
        public bool TOAVisible { get { return IsVisible(TaskPaneType.TOA); } set { SetVisible(TaskPaneType.TOA, value); } }

        /// <summary>Makes and shows the document's pane of this type, which runs its tool on the document.</summary>
        public void CreateTaskPane(TaskPaneType type)
        {
            if (AddinContext.TaskPanes == null)
            {
                return;
            }
            paneType = type;
            AddInTaskPane = AddinContext.TaskPanes.Add(new DocumentToolsPane(type, document), type.ToString(), document.ActiveWindow);
            AddInTaskPane.Visible = true;
        }

        /// <summary>Runs the rake on the document: its needless words become suggestions to accept or reject.</summary>
        public void PerformRake()
        {
            WordRakeManager.Current.PerformRake(document);
        }

        /// <summary>Drops the document's pane.</summary>
        public void RemoveTaskPane()
        {
            if (AddInTaskPane != null && AddinContext.TaskPanes != null)
            {
                AddinContext.TaskPanes.Remove(AddInTaskPane);
            }
            AddInTaskPane = null;
        }

        private bool IsVisible(TaskPaneType type)
        {
            return AddInTaskPane != null && paneType == type && AddInTaskPane.Visible;
        }

        private void SetVisible(TaskPaneType type, bool visible)
        {
            if (AddInTaskPane != null && paneType == type)
            {
                AddInTaskPane.Visible = visible;
            }
        }
    }
}
