using System;
using System.ComponentModel;
using System.Drawing;
using System.Threading;
using System.Windows.Forms;
using Telbeno.Zalsatia.Common;
using Telbeno.Zalsatia.Helper.ViewModels;

namespace Telbeno.Zalsatia.Helper
{
    /// <summary>
    /// The modal "please wait" form of a long job. Either the caller queues the job and the job
    /// closes the form (setting ScreenResult when it succeeded), or, with a background worker, the
    /// form runs DoWork itself when shown and closes when it completes.
    /// </summary>
    public class ProgressForm : Form
    {
        public delegate void DoWorkEventHandler(object sender, DoWorkEventArgs e);

        public delegate void RunWorkerCompletedEventHandler(object sender, RunWorkerCompletedEventArgs e);

        public BackgroundWorker worker;

        private readonly bool useWorker;
        private readonly Label messageLabel = new Label();
        private readonly ProgressBar progressBar = new ProgressBar();
        private readonly Button cancelButton = new Button();

        public event DoWorkEventHandler DoWork;

        public event RunWorkerCompletedEventHandler WorkCompleted;

        /// <summary>
        /// Builds the dialog and always creates the worker, even when useBackgroundWorker is false;
        /// in that case the worker is simply never started.
        /// </summary>
        public ProgressForm(DocumentOperation operation, bool useBackgroundWorker = false)
        {
            useWorker = useBackgroundWorker;
            ViewModel = new ProgressFormViewModel();
            ViewModel.ProgressChanged += ViewModel_ProgressChanged;

            Text = TelbenoConfiguration.TelbenoConfigurationInstance.BrandName;
            FormBorderStyle = FormBorderStyle.FixedDialog;
            StartPosition = FormStartPosition.CenterScreen;
            ControlBox = false;
            ShowInTaskbar = false;
            ClientSize = new Size(360, 110);
            string title = CommonFunctions.GetFromResource(operation.ToString());
            messageLabel.SetBounds(12, 12, 336, 32);
            // Falls back to the operation's enum name when the resource has no text for it.
            messageLabel.Text = string.IsNullOrEmpty(title) ? operation.ToString() : title;
            progressBar.SetBounds(12, 48, 336, 18);
            cancelButton.SetBounds(273, 76, 75, 25);
            cancelButton.Text = "Cancel";
            cancelButton.Click += CancelButton_Click;
            Controls.AddRange(new Control[] { messageLabel, progressBar, cancelButton });

            worker = new BackgroundWorker { WorkerSupportsCancellation = true };
            worker.DoWork += Worker_DoWork;
            worker.RunWorkerCompleted += Worker_RunWorkerCompleted;
        }

        public ProgressFormViewModel ViewModel { get; private set; }

        /// <summary>Set true by the job when it finished with a result; false after a cancel or a failure.</summary>
        public bool ScreenResult { get; set; }

        public CancellationToken CancelToken
        {
            get { return ViewModel.CancelToken; }
        }

        protected override void OnShown(EventArgs e)
        {
            base.OnShown(e);
            // OnShown fires once per showing. The IsBusy check keeps RunWorkerAsync from being
            // called while a run is still going, which would throw.
            if (useWorker && !worker.IsBusy)
            {
                worker.RunWorkerAsync();
            }
        }

        private void Worker_DoWork(object sender, DoWorkEventArgs e)
        {
            // Runs on the worker's thread, so DoWork handlers must not touch controls. They set
            // e.Result or e.Cancel on the same args the worker reports back.
            DoWorkEventHandler handler = DoWork;
            if (handler != null)
            {
                handler(this, e);
            }
        }

        private void Worker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            // A job that completed still counts as failed when Cancel was pressed during it.
            ScreenResult = e.Error == null && !e.Cancelled && !CancelToken.IsCancellationRequested;
            RunWorkerCompletedEventHandler handler = WorkCompleted;
            if (handler != null)
            {
                handler(this, e);
            }
            // A WorkCompleted handler may already have closed and disposed the form.
            if (!IsDisposed)
            {
                Close();
            }
        }

        private void CancelButton_Click(object sender, EventArgs e)
        {
            // Signals the token first so a job watching CancelToken stops. CancelAsync only sets
            // CancellationPending, and the form closes on completion. Without a running worker the
            // form closes at once, whether or not the queued job is still running.
            ViewModel.Cancel();
            ScreenResult = false;
            if (worker.IsBusy)
            {
                worker.CancelAsync();
            }
            else
            {
                Close();
            }
        }

        private void ViewModel_ProgressChanged(object sender, EventArgs e)
        {
            if (IsDisposed)
            {
                return;
            }
            // Progress may be reported from any thread. BeginInvoke marshals to the UI thread
            // without blocking the reporter.
            if (InvokeRequired)
            {
                BeginInvoke(new Action(ShowProgress));
            }
            else
            {
                ShowProgress();
            }
        }

        private void ShowProgress()
        {
            // Percent must stay within 0 to 100, the bar's default range, or the setter throws.
            progressBar.Value = ViewModel.Percent;
            // An empty message keeps the text already shown.
            if (!string.IsNullOrEmpty(ViewModel.Message))
            {
                messageLabel.Text = ViewModel.Message;
            }
            cancelButton.Enabled = ViewModel.IsCancelEnabled;
            cancelButton.Visible = ViewModel.IsCancelVisible;
        }
    }
}
