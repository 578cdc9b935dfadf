namespace Telbeno.Zalsatia.Preferences
{
    using Telbeno.Zalsatia.Common;
    using Telbeno.Zalsatia.Diagnostics.Service;
    using Telbeno.Zalsatia.Helper;
    using Telbeno.Zalsatia.Logger;
    using Telbeno.Zalsatia.Preferences.UserControls;
    using Telbeno.Zalsatia.Preferences.ViewModel;
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.ComponentModel;
    using System.Diagnostics.CodeAnalysis;
    using System.Drawing;
    using System.Linq;
    using System.Windows;
    using System.Windows.Controls;

    /// <summary>
    /// Interaction logic for PreferencesWindow.xaml
    /// </summary>
    public partial class PreferencesWindow : Window
    {
        #region Member Variable

        /// <summary>
        /// View model built per dialog instance from the caller type; every button handler and
        /// status callback goes through it.
        /// </summary>
        private ViewModel.PreferencesWindowViewModel m_pwVM;
        /// <summary>
        /// Kept so OK can decide between a synchronous and an asynchronous instrumentation log.
        /// </summary>
        private PreferenceCallerType m_caller;

        #endregion

        /// <summary>
        /// Initializes a new instance of the <see cref="PreferencesWindow" /> class.
        /// </summary>
        /// <param name="caller">Indicates where from the dialog was opened</param>
        public PreferencesWindow(PreferenceCallerType caller)
        {
            try
            {
                m_caller = caller;

                // Set before the view model is created so events raised during construction carry
                // this caller type; reset to None when the data is cleared.
                InstrumentationEventSink.CallerType = caller;

                this.InitializeComponent();

                this.m_pwVM = new ViewModel.PreferencesWindowViewModel(caller);

                // The handler reads the view model, which is assigned a few lines earlier, so any
                // status raised before then is dropped by the catch.
                WebBrowerSettings.OnStatusUpdated += new UpdateStatusDelegate(SignInSettings_OnStatusUpdated);

                // The sign-out subscription exists only when the SAML auth file is found;
                // otherwise only the web sign-in message can close the dialog.
                if (CommonFunctions.IsSamlAuthFileFound)
                    SignOutSettingsViewModel.OnSignOutStatusUpdated += new Action<bool>(OnSignOutStatusUpdated_OnSignOutStatusUpdated);


                this.DataContext = this.m_pwVM;
                // Any exception above lands here and leaves the window partly set up, for example
                // without a DataContext.
                this.pictureBox.Image = global::Telbeno.Zalsatia.Preferences.Resources.PrefrencesWait;
            }
            catch (Exception ex)
            {
                AddInTrace.WriteException(ex);
            }

        }

        #region WindowEvents
        /// <summary>
        /// SignIn Status updated event.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e">SignInStatusEventArgs</param>
        private void SignInSettings_OnStatusUpdated(object sender, SignInStatusEventArgs e)
        {
            try
            {
                // A null sender is ignored, so a status raised without a source never closes the
                // dialog or changes the status text.
                if (null == sender)
                    return;

                // Exact, case-sensitive match on the message text; any other wording is treated as
                // a status update and the window stays open.
                if (e.Message.Equals("Sign Out Successfully"))
                {
                    // Setting DialogResult on a window shown with ShowDialog already closes it;
                    // Close is the path for a non-modal window.
                    this.DialogResult = false;
                    Close();
                }
                else
                    this.m_pwVM.UpdateSignInStatus(e);
            }
            catch (Exception ex)
            {
                AddInTrace.WriteException(ex);
            }
        }
        /// <summary>
        /// Closes the window when the user has signed out.
        /// </summary>
        /// <param name="isSignOut">if set to <c>true</c> [is sign out].</param>
        private void OnSignOutStatusUpdated_OnSignOutStatusUpdated(bool isSignOut)
        {
            try
            {
                if (isSignOut)
                {
                    this.DialogResult = false;
                    Close();
                }
            }
            catch (Exception ex)
            {
                AddInTrace.WriteException(ex);
            }
        }

        /// <summary>
        /// Handles the Closed event of the Window control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="EventArgs" /> instance containing the event data.</param>
        private void Window_Closed(object sender, EventArgs e)
        {
            try
            {
                // Runs on every close path, whether OK, Cancel or sign-out, so the user ID is
                // refreshed and events are cleared even when OK was not pressed. The closed window
                // stops listening to the static status events.
                WebBrowerSettings.OnStatusUpdated -= SignInSettings_OnStatusUpdated;
                SignOutSettingsViewModel.OnSignOutStatusUpdated -= OnSignOutStatusUpdated_OnSignOutStatusUpdated;
                if (m_pwVM != null)
                    m_pwVM.ReleaseStatusEvents();
                Preferences.Current.UpdateUserID();
                ClearInstrumentationData();
            }
            catch (Exception ex)
            {
                AddInTrace.WriteException(ex);
            }
        }


        private void btnOK_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                this.m_pwVM.SavePreferences();
                // Collapses events by Category using the comparer below; Information and Warning
                // events are never merged, so each one is kept.
                IEnumerable<InstrumentationData> unique = InstrumentationEventSink.PreferencesEvents.Distinct(new InstrumentationEventComparer());
                Collection<InstrumentationData> distinctEvents = new Collection<InstrumentationData>();
                foreach (InstrumentationData dataObj in unique)
                {
                    distinctEvents.Add(dataObj);
                }

                // Startup logs synchronously, likely so the events are written before start-up
                // goes on; every other caller logs asynchronously.
                if (PreferenceCallerType.Startup == m_caller)
                    Instrumentation.Current.InstrumentLogSync(distinctEvents);
                else
                    Instrumentation.Current.InstrumentLog(distinctEvents);

                // Cleared before DialogResult closes the window; Window_Closed clears again, which
                // is harmless on an empty list.
                this.ClearInstrumentationData();
                // Not reached if saving or logging throws, so the dialog stays open and the events
                // are kept.
                this.DialogResult = true;
            }
            catch (Exception ex)
            {
                AddInTrace.WriteException(ex);
            }
        }

        private void ClearInstrumentationData()
        {
            try
            {
                // Clear is skipped when the list is null, but the caller type is still reset.
                if (InstrumentationEventSink.PreferencesEvents != null)
                {
                    InstrumentationEventSink.PreferencesEvents.Clear();
                }
                InstrumentationEventSink.CallerType = PreferenceCallerType.None;
            }
            catch (Exception ex)
            {
                AddInTrace.WriteException(ex);
            }
        }


        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                this.DialogResult = false;
                this.ClearInstrumentationData();
            }
            catch (Exception ex)
            {
                AddInTrace.WriteException(ex);
            }
        }
        #endregion

    }

    /// <summary>
    /// class used to compare classification
    /// </summary>
    internal class InstrumentationEventComparer : IEqualityComparer<InstrumentationData>
    {
        /// <summary>
        /// Determines whether the specified object is equal to the current object.
        /// </summary>
        /// <param name="x">first object to compare</param>
        /// <param name="y">second object to compare</param>
        /// <returns>true if the those are equal otherwise false</returns>
        public bool Equals(InstrumentationData x, InstrumentationData y)
        {
            // Check whether the compared objects reference the same data.
            if (Object.ReferenceEquals(x, y)) return true;

            // Check whether any of the compared objects is null.
            if (Object.ReferenceEquals(x, null) || Object.ReferenceEquals(y, null))
                return false;

            // Ignore category Info and warning
            if (x.Category.Equals(InstrumentationCategory.Information.ToString()) || x.Category.Equals(InstrumentationCategory.Warning.ToString()))
                return false;

            // Check whether the classification are equal.
            return x.Category == y.Category;
        }

        /// <summary>
        /// to generate hash code
        /// </summary>
        /// <param name="obj"> object</param>
        /// <returns>hash code for the specified object</returns>
        public int GetHashCode(InstrumentationData obj)
        {
            // Null objects and null categories both hash to 0, so they share one bucket; Equals
            // still tells them apart.
            if (Object.ReferenceEquals(obj, null)) return 0;

            // Get hash code for the Category field if it is not null.
            return obj.Category == null ? 0 : obj.Category.GetHashCode();
        }
    }
}
