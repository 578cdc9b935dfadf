using System;
using System.Threading;
using Telbeno.Zalsatia.Common;

namespace Telbeno.Zalsatia.Helper.ViewModels
{
    /// <summary>What a progress form shows (percent, message) and the cancel request the running job watches.</summary>
    public class ProgressFormViewModel
    {
        private readonly CancellationTokenSource cancellation = new CancellationTokenSource();
        private bool isCancelEnabled = true;

        /// <summary>Raised whenever the percent, the message or the cancel state changes (on the caller's thread).</summary>
        public event EventHandler ProgressChanged;

        public int Percent { get; private set; }

        public string Message { get; private set; }

        public CancellationToken CancelToken
        {
            get { return cancellation.Token; }
        }

        public bool IsCancelEnabled
        {
            get { return isCancelEnabled; }
            set { isCancelEnabled = value; OnProgressChanged(); }
        }

        public bool IsCancelVisible { get; private set; } = true;

        /// <summary>Shows or hides the cancel button (a job that cannot stop halfway hides it).</summary>
        public void SetCancelVisiblity(bool visible)
        {
            IsCancelVisible = visible;
            OnProgressChanged();
        }

        /// <summary>Shows the step <paramref name="state"/> (a resource key such as "MarkingDoc", or plain text), percent unchanged.</summary>
        public void UpdateProgress(string state)
        {
            UpdateProgress(Percent, state);
        }

        /// <summary>Shows <paramref name="percent"/> (0-100) and the step <paramref name="state"/>.</summary>
        public void UpdateProgress(int percent, string state)
        {
            Percent = Math.Max(0, Math.Min(100, percent));
            Message = Translate(state);
            OnProgressChanged();
        }

        /// <summary>Asks the running job to stop.</summary>
        public void Cancel()
        {
            cancellation.Cancel();
        }

        private static string Translate(string state)
        {
            if (string.IsNullOrEmpty(state))
            {
                return string.Empty;
            }
            // "RetrievingDoc (3 of 10)": the key is the first word, the rest stays.
            int space = state.IndexOf(' ');
            string key = space < 0 ? state : state.Substring(0, space);
            string text = CommonFunctions.GetFromResource(key);
            return string.IsNullOrEmpty(text) ? state : text + (space < 0 ? string.Empty : state.Substring(space));
        }

        private void OnProgressChanged()
        {
            EventHandler handler = ProgressChanged;
            if (handler != null)
            {
                handler(this, EventArgs.Empty);
            }
        }
    }
}
