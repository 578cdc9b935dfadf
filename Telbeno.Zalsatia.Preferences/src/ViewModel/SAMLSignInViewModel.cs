using Telbeno.Zalsatia.Common;
using Telbeno.Zalsatia.Helper;
using Telbeno.Zalsatia.Logger;
using Microsoft.Win32;
using System;
using System.Windows;
using System.Xml.Linq;
using Telbeno.Zalsatia.Diagnostics.Service;

namespace Telbeno.Zalsatia.Preferences.ViewModel
{
    /// <summary>

    /// Holds functionality for the view of Telbeno Advanced SAML SignIn preferences.

    /// </summary>

    /// <seealso cref="ViewModel.WorkSpaceViewModel" />

    public class SAMLSignInViewModel : WorkSpaceViewModel
    {
        #region PRIVATE MEMBER VARIABLES

        private SignInSettingsViewModel m_SignInSettingsViewModel;
        private XElement m_MergedConfigElement;

        /// <summary>
        /// Starts with progress shown, so the view shows sign-in progress before the first status
        /// update arrives.
        /// </summary>
        private SignInStatusEventArgs m_SignInStatus = new SignInStatusEventArgs() { ShowProgress = true };

        private PreferenceCallerType m_CallerType;

        #endregion

        #region DATA MEMBERS

        /// <summary>

        /// Gets the sign in settings view model.

        /// </summary>

        /// <value>

        /// The sign in settings.

        /// </value>

        public SignInSettingsViewModel SignInSettingsViewModel
        {
            get { return m_SignInSettingsViewModel; }
            set
            {
                m_SignInSettingsViewModel = value;
                OnPropertyChanged("SignInSettingsViewModel");
            }
        }

        /// <summary>

        /// OfficeConfigElement and UserConfigElemnt merged together.(UserConfigElement overwrites OfficeConfigElement values)

        /// </summary>

        public XElement MergedConfigElement
        {
            get
            {
                if (m_MergedConfigElement == null)
                {
                    // Reset runs before the configuration element is read, so the merge starts
                    // from freshly reloaded preferences.
                    Helper.Preferences.Current.ResetPreferences();
                    m_MergedConfigElement = Helper.Preferences.Current.ConfigDocument.Element("configuration");

                    // Merge User settings
                    m_MergedConfigElement.Add(Helper.Preferences.Current.UserPreferencesElement);
                }
                return m_MergedConfigElement;
            }
            set
            {
                m_MergedConfigElement = value;
            }
        }

        /// <summary>

        /// Status of SignIn.

        /// </summary>

        public SignInStatusEventArgs SignInStatus
        {
            get
            {
                return m_SignInStatus;
            }
            private set
            {
                m_SignInStatus = value;
                base.OnPropertyChanged("SignInStatus");
            }
        }

        double _signInDialogWidth = 600;

        /// <summary>

        /// Gets the dialog window width of sign in settings.

        /// </summary>

        /// <value>

        /// The sign in setting dialog width.

        /// </value>

        public double SignInDialogWidth
        {
            get
            {
                return _signInDialogWidth;
            }
            set
            {
                _signInDialogWidth = value;
                // The name raised here differs from the property name SignInDialogWidth.
                base.OnPropertyChanged("SignInDialogueWidth");
            }
        }

        double _signInDialogHeight = 600;

        /// <summary>

        /// Gets the dialog window height of sign in settings.

        /// </summary>

        /// <value>

        /// The sign in setting dialog height.

        /// </value>

        public double SignInDialogHeight
        {
            get
            {
                return _signInDialogHeight;
            }
            set
            {
                _signInDialogHeight = value;
                base.OnPropertyChanged("SignInDialogHeight");
            }
        }


        #endregion



        /// <summary>

        /// Initializes a new instance of the <see cref="SAMLSignInViewModel"/> class.

        /// </summary>

        public SAMLSignInViewModel(PreferenceCallerType caller)
        {
            try
            {
                m_CallerType = caller;

                // The settings view model is created before the dialog size is read, so it exists
                // even when reading the saved size throws.
                LoadSignInSettings();

                double dialogHeight = Helper.Preferences.Current.SignInDialogHeight;
                double dialogWidth = Helper.Preferences.Current.SignInDialogWidth;

                // A saved height of zero or less falls back to 600; a saved value equal to the
                // current 600 also just keeps 600.
                if ((dialogHeight > 0) && (dialogHeight != SignInDialogHeight))  //modified and saved user dialog height
                {
                    SignInDialogHeight = dialogHeight;
                }
                else
                {
                    SignInDialogHeight = 600; //default dialog height
                }

                // Width follows the same rule as height: only a positive saved value is used,
                // otherwise 600.
                if ((dialogWidth > 0) && (dialogWidth != SignInDialogWidth))  //modified and saved user dialog width
                {
                    SignInDialogWidth = dialogWidth;
                }
                else
                {
                    SignInDialogWidth = 600; //default dialog width
                }
            }
            catch (Exception e)
            {
                AddInTrace.WriteException(e);
            }


        }

        /// <summary>

        /// Save the height and width of the SignIn dialog.

        /// </summary>

        public void SaveDialogSize(string dialogHeight, string dialogWidth)
        {
            try
            {
                // The size arrives as strings and is passed on unparsed; any failure is only
                // logged.
                Helper.Preferences.Current.SaveSignInDialogSize(dialogHeight, dialogWidth);
            }
            catch (Exception e)
            {
                AddInTrace.WriteException(e);
            }

        }

        /// <summary>

        /// Loads sign in settings view model.

        /// </summary>

        private void LoadSignInSettings()
        {
            try
            {
                if (m_SignInSettingsViewModel == null)
                {
                    m_SignInSettingsViewModel = new SignInSettingsViewModel();
                }
                else
                {
                    // On a repeat load the existing instance is kept and only its browser reset
                    // flag is cleared.
                    m_SignInSettingsViewModel.ResetBrowser = false;
                }
            }
            catch (Exception e)
            {
                AddInTrace.WriteException(e);
            }
        }

        /// <summary>

        /// Updates the sign in status and exceptions.

        /// </summary>

        /// <param name="e">The e.</param>

        internal void UpdateSignInStatus(SignInStatusEventArgs e)
        {
            try
            {
                // Goes through the property setter so the view is notified that the status
                // changed.
                SignInStatus = e;
            }
            catch (Exception ex)
            {
                AddInTrace.WriteException(ex);
            }

        }
    }
}
