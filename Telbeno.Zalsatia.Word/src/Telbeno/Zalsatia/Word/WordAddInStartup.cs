using Telbeno.Zalsatia.Client;
using Telbeno.Zalsatia.Common;
using Telbeno.Zalsatia.Logger;
using Telbeno.Zalsatia.TaskPane;
using Telbeno.Zalsatia.TaskPaneManager;
using System;
using System.Linq;

namespace Telbeno.Zalsatia.Word
{
    public partial class WordAddIn
    {
        private TaskPaneAddinImpl _tpAddImpl;

        /// <summary>
        /// Called when [startup].
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The System.EventArgs instance containing the event data.</param>
        private void ThisAddInStartup(object sender, System.EventArgs e)
        {
            SetupLogging();
            Telbeno.Zalsatia.Ribbon.AbstractRibbon.Application = Application;

            // The task pane implementation has to start before the custom task panes are
            // initialised.
            _tpAddImpl = new TaskPaneAddinImpl();
            //To create the task pane instance
            _tpAddImpl.Startup(sender, e);
  
            InitialiseCustomTaskPanes();
            if (TelbenoConfiguration.TelbenoConfigurationInstance.IsContractCompanionInstalled)
            {
                ContractCompanion.ContractCompanionModule.Instance.SetWordComponents(Globals.Factory, this, CustomTaskPanes, Application);
                ContractCompanion.ContractCompanionModule.Instance.CC_SetComponents();
            }

            Application.WindowActivate += ApplicationWindowActivate;
            Application.DocumentBeforeClose += ApplicationDocumentBeforeClose;
            Application.WindowSelectionChange += ApplicationWindowSelectionChange;
            Application.MailMergeBeforeMerge += MailMergeBeforeEvent;
            Application.ProtectedViewWindowDeactivate += App_ProtectedWindowDeactivate;
            EnableSingleClickOnDocumentHyperlinks();

            //Logic to initiate pdf cleanup process
            InitiatePdfCleanUp();
        }

        /// <summary>
        /// Function is executed when word is closing either using window close button or from file -> exit option
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="System.EventArgs" /> instance containing the event data.</param>
        private void ThisAddInShutdown(object sender, System.EventArgs e)
        {
            //Logic to clear user session while shutting down ZALSATIA 
            if (IsClearSessionFilePresent)
            {
                ClearUserSession();
            }

            // Keys are copied to a list first, because removing from Manager.Windows while
            // enumerating it would throw.
            var officeWindowsToRemove = Manager.Windows.Where(wnd => wnd.Value is WordWindow).Select(wnd => wnd.Key).ToList();
            foreach (var officeWindow in officeWindowsToRemove)
                Manager.Windows.Remove(officeWindow);
        }
    }
}
