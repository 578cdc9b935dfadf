using System;
using System.Collections.Generic;
using System.Windows;
using Microsoft.Shell;
using System.ServiceProcess;
using BRALATRA.ZALSATIA.AutoUpdater.Client.Utilities;

namespace BRALATRA.ZALSATIA.AutoUpdater.Client.UI
{
    /// <summary>
    /// This class provides AutoUpdater startup functionality
    /// </summary>
    public partial class App : Application, ISingleInstanceApp
    {

        private const string Unique = "ZalsaRen AutoUpdater";

        [STAThread]
        public static void Main()
        {
            // Only the first instance registered under Unique runs the app; a later launch returns
            // here without starting.
            if (SingleInstance<App>.InitializeAsFirstInstance(Unique))
            {
                var application = new App();
                application.InitializeComponent();
                application.Run();


                // Allow single instance code to perform cleanup operations
                SingleInstance<App>.Cleanup();
            }
        }


        /// <summary>
        /// A second launch's arguments arrive here; they are ignored and reported as handled.
        /// </summary>
        public bool SignalExternalCommandLineArgs(IList<string> args)
        {
            // handle command line arguments of second instance

            return true;
        }


        protected override void OnStartup(StartupEventArgs e)
        {
            base.OnStartup(e);
            // Created for its constructor's effects; the instance itself is not kept.
            new TaskDetails();
        }
    }
}
