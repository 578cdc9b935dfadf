using Microsoft.Office.Interop.Word;
using Telbeno.Zalsatia.Common;
using Telbeno.Zalsatia.Diagnostics.Service;
using Telbeno.Zalsatia.Helper;
using Telbeno.Zalsatia.TaskPaneManager;

namespace Telbeno.Zalsatia.Ribbon
{
    /// <summary>
    /// Ribbon work shared by the ribbon and the add-in: whether the add-in's tab was opened for a
    /// document, and running a search chosen from the search menus.
    /// </summary>
    public static class RibbonHelper
    {
        /// <summary>Records that the add-in's tab was opened for the document.</summary>
        public static void LNTabClicked(Document document)
        {
            AddinContext.GetDocumentWrapper(document).IsLNTabClicked = true;
        }

        /// <summary>True once the add-in's tab was opened for the document.</summary>
        public static bool IsLNTabClicked(Document document)
        {
            return AddinContext.GetDocumentWrapper(document).IsLNTabClicked;
        }

        /// <summary>Logs a search run from a menu, with the source searched.</summary>
        public static void InstrumentSearchLog(string selectedItem, string category, string appType)
        {
            Instrumentation.Current.InstrumentLog(InstrumentationHelper.PrepareInstrumentationData(InstrumentationFunctionality.ZalsaRen_Word_Search.ToString(), category, appType, null, null, null, null, "wa_SearchSource:" + selectedItem + "|"));
        }

        /// <summary>Opens the window's search pane on the window's SearchText and SelectedItem.</summary>
        public static void ExecuteSearch(IOfficeWindow researcher)
        {
            if (researcher == null)
            {
                return;
            }
            researcher.IsClosed = false;
            researcher.MessageManagerUI.OpenRhp(researcher.Pane.Visible, PreferenceCallerType.searchMenu);
            researcher.ShowCustomTaskPane();
        }
    }
}
