using System;
using Telbeno.Zalsatia.TaskPaneManager;

namespace Telbeno.Zalsatia.TaskPane
{
    /// <summary>The document tools panes' part of the add-in: started with the add-in, before the window manager binds the panes to the add-in's task pane collection.</summary>
    public class TaskPaneAddinImpl
    {
        public void Startup(object sender, EventArgs e)
        {
            AddinContext.Clear();
        }
    }

    /// <summary>Texts of the document tools panes.</summary>
    public static class TaskPaneResources
    {
        public const string TelbenoForMicrosoftOfficeText = "Telbeno® for Microsoft® Office";
        public const string TOAInsertMessage = "A Table of Authorities will be inserted at the cursor position. Do you want to continue?";
        public const string UpdateTOALabel = "The Table of Authorities will be updated. Do you want to continue?";
        public const string NoCitationsFound = "No citations were found in the document.";
    }
}
