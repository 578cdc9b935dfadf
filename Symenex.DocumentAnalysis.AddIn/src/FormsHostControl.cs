namespace Symenex.DocumentAnalysis.AddIn
{
    using System;
    using log4net;
    using System.Windows;
    using System.Windows.Forms;
    using Symenex.DocumentAnalysis.AddIn.UI;
    using Symenex.DocumentAnalysis.AddIn.UI.Views;
    using Symenex.DocumentAnalysis.AddIn.UI.ViewModels;

    /// <summary>
    /// Implementation of the User Control defined by Word.
    /// </summary>
    /// <summary>
    /// Builds the task pane's view model when the control is created.
    /// </summary>
    public delegate TaskPaneViewModel CreateTaskPaneViewModelDelegate();

    public partial class FormsHostControl : UserControl, IDisposable
    {
        public TaskPaneViewModel ViewModel { get; }

        private static readonly ILog Logger = LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

        private System.ComponentModel.IContainer components;

        private System.Windows.Forms.Integration.ElementHost wpfHost;

        private TaskPaneView taskPane;

        /// <summary>
        /// Initializes a new instance of the <see cref="FormsHostControl"/> class.
        /// </summary>
        /// <param name="createModel">The delegate used to created the view model.</param>
        public FormsHostControl(CreateTaskPaneViewModelDelegate createModel)
        {
            // The view model is created before the controls, so it exists when the task pane's
            // DataContext is set.
            this.ViewModel = createModel();
            this.InitializeComponent();
            // Binding happens after InitializeComponent because taskPane is created there.
            this.taskPane.DataContext = this.ViewModel;
        }

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">If true, the method has been called directly or indirectly by a user's code.</param>
        protected override void Dispose(bool disposing)
        {
            Logger.Debug($"Dispose({disposing})");

            if (disposing)
            {
                this.components?.Dispose();
                // This control owns the view model it created and disposes it with itself.
                this.ViewModel?.Dispose();
            }

            // Always runs so Windows Forms frees the handle, even when only finalizing.
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.wpfHost = new System.Windows.Forms.Integration.ElementHost();
            this.taskPane = new TaskPaneView();
            this.SuspendLayout();

            // 
            // wpfHost
            // 
            this.wpfHost.Dock = System.Windows.Forms.DockStyle.Fill;
            this.wpfHost.Location = new System.Drawing.Point(0, 0);
            this.wpfHost.Name = "wpfHost";
            this.wpfHost.Size = new System.Drawing.Size(150, 150);
            this.wpfHost.TabIndex = 0;
            this.wpfHost.Text = "wpfHost";
            this.wpfHost.Child = this.taskPane;

            // 
            // FormsHostControl
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.wpfHost);
            this.Name = "FormsHostControl";
            this.ResumeLayout(false);
        }
    }
}
