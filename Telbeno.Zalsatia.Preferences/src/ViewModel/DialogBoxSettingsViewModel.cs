/*
 * Holds two notification flags for the preferences dialog: whether the switching-pane message box
 * and the summary message box keyed showWordRakeSummaryMessageBox are shown. The constructor reads
 * both from the notifications element of the current user preferences. The properties raise change
 * notifications for binding. SaveSettings rewrites that element with the current values.
 */
using System;
using System.Xml.Linq;
using Telbeno.Zalsatia.Helper;
using Telbeno.Zalsatia.Logger;

namespace Telbeno.Zalsatia.Preferences.ViewModel
{
    using Preferences = Telbeno.Zalsatia.Helper.Preferences;

    class DialogBoxSettingsViewModel : WorkSpaceViewModel
    {
        #region Private Fields
        private bool showMessageBox;
        private bool _showMessageBoxForRake;
        #endregion
        #region Properties

        /// <summary>
        /// Bound flag for the showswitchingpanebox setting. Setting it raises PropertyChanged even
        /// when the value does not change.
        /// </summary>
        public bool ShowMessageBox
        {
            get
            {
                return showMessageBox;
            }
            set
            {
                showMessageBox = value;
                OnPropertyChanged("ShowMessageBox");
            }
        }

        /// <summary>
        /// Bound flag for the showWordRakeSummaryMessageBox setting, with the same notification
        /// behaviour.
        /// </summary>
        public bool ShowMessageBoxForRake
        {
            get
            {
                return _showMessageBoxForRake;
            }
            set
            {
                _showMessageBoxForRake = value;
                OnPropertyChanged("ShowMessageBoxForRake");
            }
        }

        /// <summary>
        /// Returns the notifications child of the current user preferences, or null when the
        /// preferences element or that child is missing. ShowMessageBoxElementForRake returns the
        /// very same element.
        /// </summary>
        public XElement ShowMessageBoxElement
        {
            get
            {
                if (Preferences.Current.UserPreferencesElement != null &&
                    Preferences.Current.UserPreferencesElement.Element("notifications") != null)
                    return Preferences.Current.UserPreferencesElement.Element("notifications");
                return null;
            }
        }

        public XElement ShowMessageBoxElementForRake
        {
            get
            {
                if (Preferences.Current.UserPreferencesElement != null &&
                    Preferences.Current.UserPreferencesElement.Element("notifications") != null)
                    return Preferences.Current.UserPreferencesElement.Element("notifications");
                return null;
            }
        }

        #endregion
        /// <summary>
        /// Initializes a new instance of DialogBoxSettingsViewModel.
        /// </summary>
        /// <param name="mergedConfigElement"></param>
        public DialogBoxSettingsViewModel(XElement mergedConfigElement)
        {
            try
            {
                // Each flag is read by key from the notifications element, which may be null here.
                // If a read throws, the exception is traced and any flag not yet read stays false.
                ShowMessageBox =
                    Preferences.Current.GetPreferencePropertyFlg("showswitchingpanebox", ShowMessageBoxElement,
                                                                         "notifications");
                ShowMessageBoxForRake = Preferences.Current.GetPreferencePropertyFlg("showWordRakeSummaryMessageBox",
                                                                                     ShowMessageBoxElementForRake,
                                                                                     "notifications");
            }
            catch (Exception ex)
            {
                AddInTrace.WriteException(ex);
            }
        }

        #region Methods

        /// <summary>
        /// Save Dialog box settings.
        /// </summary>
        /// <param name="userPreferences">XElement of user preferences to update.</param>
        /// <returns>Whether save is success or not.</returns>
        internal override bool SaveSettings(XElement userPreferences)
        {
            try
            {
                if (userPreferences != null)
                {
                    // Removing the old notifications child first stops the new one from sitting
                    // beside it.
                    if (userPreferences.Element("notifications") != null) userPreferences.Element("notifications").Remove();

                    // Both flags are written as value attributes, and LINQ to XML stores a bool in
                    // lowercase. For example, showswitchingpanebox gets value "true" when
                    // ShowMessageBox is set.
                    userPreferences.Add(new XElement("notifications",
                                                     new XElement("showswitchingpanebox",
                                                                  new XAttribute("value", ShowMessageBox)),
                                                     new XElement("showWordRakeSummaryMessageBox",
                                                                  new XAttribute("value", ShowMessageBoxForRake))));

                    return true;
                }

                // A null preferences element writes nothing and reports failure, as does any
                // exception caught below.
                return false;
            }
            catch (Exception ex)
            {
                AddInTrace.WriteException(ex);
                return false;
            }
        }

        #endregion
    }
}
