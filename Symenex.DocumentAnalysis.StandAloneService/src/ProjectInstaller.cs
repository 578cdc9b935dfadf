/*
 * Registers the analysis engine as an automatically started Windows service that runs under the
 * LocalSystem account. Username and Password stay null because LocalSystem is a built-in account.
 */
using System.ComponentModel;
using System.Configuration.Install;

namespace Symenex.DocumentAnalysis.StandAloneService
{
    /// <summary>
    /// RunInstaller(true) lets installation tools such as installutil find and run this installer.
    /// </summary>
    [RunInstaller(true)]
    public class ProjectInstaller : Installer
    {
        /// <summary>
        /// InitializeComponent builds the process and service installers and adds both to
        /// Installers.
        /// </summary>
        public ProjectInstaller()
        {
            InitializeComponent();
        }

        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>       
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null)) components.Dispose();
            base.Dispose(disposing);
        }

        #region Component Designer generated code

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.serviceProcessInstaller1 = new System.ServiceProcess.ServiceProcessInstaller();
            this.serviceInstaller1 = new System.ServiceProcess.ServiceInstaller();
            this.serviceController1 = new System.ServiceProcess.ServiceController();

            // serviceProcessInstaller1
            this.serviceProcessInstaller1.Account = System.ServiceProcess.ServiceAccount.LocalSystem;
            this.serviceProcessInstaller1.Password = null;
            this.serviceProcessInstaller1.Username = null;

            // serviceInstaller1
            this.serviceInstaller1.Description = "Local Service for running document analysis";
            this.serviceInstaller1.DisplayName = "Symenex.AnalysisEngine";
            this.serviceInstaller1.ServiceName = "Symenex.AnalysisEngine.Service";
            this.serviceInstaller1.StartType = System.ServiceProcess.ServiceStartMode.Automatic;

            this.Installers.AddRange(new System.Configuration.Install.Installer[] {  
            this.serviceProcessInstaller1,
            this.serviceInstaller1});

        }


        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components;
        private System.ServiceProcess.ServiceProcessInstaller serviceProcessInstaller1;
        private System.ServiceProcess.ServiceInstaller serviceInstaller1;
        private System.ServiceProcess.ServiceController serviceController1;

        #endregion
    }
}
