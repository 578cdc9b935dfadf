/*
 * Runs a sign-in dialog whose view model is fed by static sign-in status events from
 * WebBrowerSettings. The handlers are subscribed in the constructor and removed in Window_Closed.
 * In hidden mode the window never shows itself: the first sign-in status change closes it and, if
 * one was supplied, closes the progress form with a result. On OK the de-duplicated preference
 * instrumentation events are logged. Every exit path resets the shared instrumentation sink.
 */
using Telbeno.Zalsatia.Common;
using Telbeno.Zalsatia.Diagnostics.Service;
using Telbeno.Zalsatia.Helper;
using Telbeno.Zalsatia.Logger;
using Telbeno.Zalsatia.Preferences.UserControls;
using Telbeno.Zalsatia.Preferences.ViewModel;
using System;
using System.Collections.ObjectModel;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Windows.Controls;

namespace Telbeno.Zalsatia.Preferences
{
    /// <summary>
    /// Interaction logic for SAMLSignInWindow.xaml
    /// </summary>
    public partial class SAMLSignInWindow
    {
        #region Private members

        /// <summary>
        /// View model bound as DataContext; every status event not handled here is forwarded to it.
        /// </summary>
        private SAMLSignInViewModel m_pwVM;
        /// <summary>
        /// Kept so btnOK_Click can choose between synchronous and asynchronous logging.
        /// </summary>
        private PreferenceCallerType m_caller;
        /// <summary>
        /// Owned by this window once passed in: it is closed and disposed on the first sign-in
        /// status change, then set to null.
        /// </summary>
        private ProgressForm signInProgress = null;

        #endregion

        #region Public Methods

        /// <summary>
        /// Constructor
        /// </summary>
        [SuppressMessage("Microsoft.Design", "CA1026:DefaultParametersShouldNotBeUsed")]
        public SAMLSignInWindow(
            PreferenceCallerType caller, bool isHiddenMode, ProgressForm progressForm = null)
        {
            try
            {
                m_caller = caller;
                // Static sink state, so instrumentation events recorded while this dialog is open
                // are tagged with this caller until ClearInstrumentationData resets it.
                InstrumentationEventSink.CallerType = caller;

                // Must run before pictureBox and other XAML elements are touched below.
                InitializeComponent();
                // The browser token is cleared first so that a non-blank value after the dialog
                // means a sign-in from this window.
                Helper.Preferences.Current.LNA2TokenInBrowser = string.Empty;
                // Created before the event subscriptions so a status event never finds m_pwVM
                // null.
                m_pwVM = new SAMLSignInViewModel(caller);
                // These static event subscriptions are removed when the window closes.
                WebBrowerSettings.OnStatusUpdated += new UpdateStatusDelegate(SignInSettings_OnStatusUpdated);
                WebBrowerSettings.OnSigninStatusChanged += new UpdateStatusDelegate(SignInSettings_OnSigninStatusChanged);
                this.DataContext = m_pwVM;
                pictureBox.Image = global::Telbeno.Zalsatia.Preferences.Resources.PrefrencesWait;
                // A hidden window is closed by SignInSettings_OnSigninStatusChanged rather than by
                // the user.
                this.Visibility = isHiddenMode ? System.Windows.Visibility.Hidden : System.Windows.Visibility.Visible;

                // Null when the window is shown visibly, in which case no progress result is
                // reported.
                this.signInProgress = progressForm;
            }
            catch (Exception exception)
            {
                // The exception is logged and swallowed, so the window can still be shown partly
                // initialised, for example with no DataContext.
                AddInTrace.WriteException(exception);
            }

        }

        private void SignInSettings_OnStatusUpdated(object sender, SignInStatusEventArgs e)
        {
            try
            {
                // Events raised with no sender are ignored entirely, including sign-out.
                if (sender == null)
                {
                    return;
                }
                // The sign-out message text is matched exactly; on a match the window closes with
                // a false result.
                if (e.Message.Equals("Sign Out Successfully"))
                {
                    this.DialogResult = false;
                    this.Close();
                    return;
                }
                // Any other message, including sign-in progress text, only updates the view model.
                m_pwVM.UpdateSignInStatus(e);

            }
            catch (Exception exception)
            {
                AddInTrace.WriteException(exception);
            }
        }

        private void SignInSettings_OnSigninStatusChanged(object sender, SignInStatusEventArgs e)
        {
            try
            {
                if (sender == null)
                {
                    return;
                }
                // Sign-in and failure are handled the same way apart from ScreenResult: the
                // progress form is released once and set to null so a later event cannot close it
                // again, and a hidden window closes itself.
                if (e.IsSignedIn)
                {
                    if (this.signInProgress != null)
                    {
                        this.signInProgress.ScreenResult = true;
                        this.signInProgress.Close();
                        this.signInProgress.Dispose();
                        this.signInProgress = null;
                    }

                    if (this.Visibility == System.Windows.Visibility.Hidden)
                    {
                        this.Close();
                    }
                }
                else
                {
                    if (this.signInProgress != null)
                    {
                        this.signInProgress.ScreenResult = false;
                        this.signInProgress.Close();
                        this.signInProgress.Dispose();
                        this.signInProgress = null;
                    }

                    if (this.Visibility == System.Windows.Visibility.Hidden)
                    {
                        this.Close();
                    }
                }

                // Runs even after a hidden window has just closed itself, so the view model sees
                // every status change.
                m_pwVM.UpdateSignInStatus(e);

            }
            catch (Exception exception)
            {
                AddInTrace.WriteException(exception);
            }
        }

        private void Window_Closed(object sender, System.EventArgs e)
        {
            try
            {
                WebBrowerSettings.OnStatusUpdated -= SignInSettings_OnStatusUpdated;
                WebBrowerSettings.OnSigninStatusChanged -= SignInSettings_OnSigninStatusChanged;
                // Sizes are passed as strings formatted with the current culture, for example
                // "450" and "600".
                this.m_pwVM.SaveDialogSize(this.ActualHeight.ToString(),
                    this.ActualWidth.ToString());
                // Also reached after OK or Cancel have already cleared the sink; clearing twice is
                // harmless.
                ClearInstrumentationData();
            }
            catch (Exception exception)
            {
                AddInTrace.WriteException(exception);
            }
        }

        private void btnOK_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            try
            {
                // Duplicate preference events are removed with InstrumentationEventComparer before
                // they are submitted.
                var distinctPrefEvents = InstrumentationEventSink.PreferencesEvents.Distinct(new InstrumentationEventComparer());
                // The distinct sequence is built once into this collection, which is then handed
                // to the logger.
                Collection<InstrumentationData> submitCollection = new Collection<InstrumentationData>();
                foreach (InstrumentationData data in distinctPrefEvents)
                {
                    submitCollection.Add(data);
                }
                // Manual callers log synchronously; every other caller logs asynchronously.
                if (m_caller == PreferenceCallerType.Manual)
                {
                    // Manual callers wait for the log to finish before the dialog closes.
                    Instrumentation.Current.InstrumentLogSync(submitCollection);
                }
                else
                {
                    Instrumentation.Current.InstrumentLog(submitCollection);
                }

                ClearInstrumentationData();
                // Setting DialogResult on a window opened with ShowDialog closes it. An exception
                // earlier in this method skips this line, and the dialog stays open.
                this.DialogResult = true;
            }
            catch (Exception exception)
            {
                AddInTrace.WriteException(exception);
            }
        }

        /// <summary>
        /// Static because it touches only the shared sink. It is called from OK, Cancel and
        /// Window_Closed.
        /// </summary>
        static void ClearInstrumentationData()
        {
            try
            {
                // Guards against the sink never having created its event list.
                if (InstrumentationEventSink.PreferencesEvents != null)
                {
                    InstrumentationEventSink.PreferencesEvents.Clear();
                }
                // Resets the caller type so later events are not attributed to this dialog.
                InstrumentationEventSink.CallerType = PreferenceCallerType.InitialStart;
            }
            catch (Exception exception)
            {
                AddInTrace.WriteException(exception);
            }
        }

        private void btnCancel_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            try
            {
                // Closing with false reports a cancelled sign-in. Events are discarded without
                // being logged.
                this.DialogResult = false;
                ClearInstrumentationData();
            }
            catch (Exception exception)
            {
                AddInTrace.WriteException(exception);
            }
        }

        #endregion
    }


}
