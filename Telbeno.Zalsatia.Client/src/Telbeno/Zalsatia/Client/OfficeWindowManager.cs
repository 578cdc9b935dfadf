using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using Microsoft.Office.Core;
using Microsoft.Office.Interop.Word;
using Microsoft.Office.Tools;
using Telbeno.Zalsatia.ClientFacade;
using Telbeno.Zalsatia.Common;
using Telbeno.Zalsatia.Gadgets;
using Telbeno.Zalsatia.Logger;

namespace Telbeno.Zalsatia.Client
{
    /// <summary>
    /// Keeps one OfficeWindow per Office window: made the first time the window is asked for
    /// (window activation, document open, a ribbon click in it) and dropped when its document closes.
    /// </summary>
    public class OfficeWindowManager
    {
        private static readonly OfficeWindowManager current = new OfficeWindowManager();
        private CustomTaskPaneCollection taskPanes;
        private bool closeHooked;

        public static OfficeWindowManager Current { get { return current; } }

        /// <summary>The tracked windows, keyed by the Office window.</summary>
        public Dictionary<object, IOfficeWindow> Windows { get; private set; }
        public IClient AddIn { get; private set; }
        public IRibbonUI Ribbon { get; set; }
        /// <summary>The add-in's API on documents (cite format, undo analysis), set by the ribbon.</summary>
        public IZalsatiaAPI ZalsatiaApi { get; set; }
        public PaneManager PaneMgr { get; set; }
        public bool IsInitialized { get; private set; }
        public string AddInId { get; private set; }

        /// <summary>The window last asked for.</summary>
        public object ActiveWindow { get; private set; }

        private OfficeWindowManager()
        {
            Windows = new Dictionary<object, IOfficeWindow>();
        }

        /// <summary>Binds the manager to the add-in and the task pane collection its windows' panes go in.</summary>
        public void Init(CustomTaskPaneCollection customTaskPanes, IClient addIn, object addInId)
        {
            taskPanes = customTaskPanes;
            TaskPaneManager.AddinContext.TaskPanes = customTaskPanes;
            AddIn = addIn;
            AddInId = Convert.ToString(addInId);
            IsInitialized = true;
        }

        /// <summary>The tracked window for the context (a Window, a Document or null for the active one), made when missing.</summary>
        public IOfficeWindow GetOfficeWindow(object context, bool matchDocument = false)
        {
            // The tab's start-up work ends on a worker thread when the host gives no UI
            // synchronization context, while a click asks for the same window on the UI thread.
            lock (Windows)
            {
                return GetOrAddOfficeWindow(context, matchDocument);
            }
        }

        private IOfficeWindow GetOrAddOfficeWindow(object context, bool matchDocument)
        {
            var officeWindow = matchDocument ? HaveOfficeWindowUsingDocument(context, true) : HaveOfficeWindow(context);
            if (officeWindow != null)
            {
                return officeWindow;
            }
            object window = WindowOf(context);
            Document document = DocumentOf(context);
            if (window == null || document == null)
            {
                return null;
            }
            CustomTaskPane pane = taskPanes == null ? null : taskPanes.FirstOrDefault(p => p.Window == window && p.Control is RightHandPane) ?? taskPanes.Add(new RightHandPane(), TelbenoConfiguration.TelbenoConfigurationInstance.BrandName ?? string.Empty, window);
            if (!closeHooked)
            {
                // One handler for the application: a closing document's windows are dropped.
                document.Application.DocumentBeforeClose += ApplicationDocumentBeforeClose;
                closeHooked = true;
            }
            officeWindow = new WordWindow(document, window, pane);
            if (pane != null)
            {
                ((RightHandPane)pane.Control).OfficeWindow = officeWindow;
            }
            Windows[window] = officeWindow;
            ActiveWindow = window;
            AddInTrace.WriteInfo("OfficeWindowManager: window added for " + document.Name);
            return officeWindow;
        }

        /// <summary>The tracked window for the context, or null.</summary>
        public IOfficeWindow HaveOfficeWindow(object context)
        {
            object window = WindowOf(context);
            IOfficeWindow officeWindow;
            if (window != null && Windows.TryGetValue(window, out officeWindow) && !officeWindow.IsClosed)
            {
                ActiveWindow = window;
                return officeWindow;
            }
            return null;
        }

        /// <summary>The tracked window for the context, or (matchDocument) any tracked window showing the same document.</summary>
        public IOfficeWindow HaveOfficeWindowUsingDocument(object context, bool matchDocument)
        {
            var officeWindow = HaveOfficeWindow(context);
            if (officeWindow != null || !matchDocument)
            {
                return officeWindow;
            }
            Document document = DocumentOf(context);
            return document == null ? null : Windows.Values.FirstOrDefault(w => !w.IsClosed && w.Document == document);
        }

        private void ApplicationDocumentBeforeClose(Document document, ref bool cancel)
        {
            RemoveOfficeWindows(document);
        }

        /// <summary>Drops the windows of a closing document and their panes.</summary>
        public void RemoveOfficeWindows(Document document)
        {
            lock (Windows)
            {
                foreach (var entry in Windows.Where(w => w.Value.Document == document).ToList())
                {
                    entry.Value.IsClosed = true;
                    if (entry.Value.Pane != null && taskPanes != null)
                    {
                        taskPanes.Remove(entry.Value.Pane);
                    }
                    Windows.Remove(entry.Key);
                }
            }
        }

        private static object WindowOf(object context)
        {
            if (context is Window) return context;
            if (context is IRibbonControl) return WindowOf(((IRibbonControl)context).Context);
            var document = context as _Document;
            if (document != null) return document.ActiveWindow;
            return null;
        }

        private static Document DocumentOf(object context)
        {
            var window = context as Window;
            if (window != null) return window.Selection.Range.Document;
            return context as Document;
        }
    }

    public static class RibbonExtensions
    {
        /// <summary>Invalidates one control of the ribbon.</summary>
        public static void Invalidate(this IRibbonUI ribbon, string controlId)
        {
            ribbon.InvalidateControl(controlId);
        }
    }
}
