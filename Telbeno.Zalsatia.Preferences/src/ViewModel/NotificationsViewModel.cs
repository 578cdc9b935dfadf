/*
 * Loads and saves the single suppress-remove-metadata-reminder flag. The constructor reads it
 * through the Preferences helper from the user preferences element, passing no section name.
 * SaveSettings writes it straight under the given user preferences root.
 */
using Telbeno.Zalsatia.Logger;
using System;
using System.Xml.Linq;

namespace Telbeno.Zalsatia.Preferences.ViewModel
{
    /// <summary>
    /// This view is responsible for handling interactions between view and data for NotificationsView.xaml
    /// </summary>
    internal class NotificationsViewModel : WorkSpaceViewModel
    {
        /// <summary>
        /// Gets Remove Metadata Reminder.
        /// </summary>
        private bool _removeMetadataReminder;
        public bool RemoveMetadataReminder
        {
            get
            {
                return _removeMetadataReminder;
            }
            set
            {
                _removeMetadataReminder = value;
                OnPropertyChanged("RemoveMetadataReminder");
            }
        }

        public NotificationsViewModel(XElement mergedConfigElement)
        {
            try
            {
                // Any failure here is logged and leaves the reminder flag false.
                RemoveMetadataReminder = Helper.Preferences.Current.GetPreferencePropertyFlg("suppressRemoveMetadataReminder", Helper.Preferences.Current.UserPreferencesElement, null);
            }
            catch (Exception ex)
            {
                AddInTrace.WriteException(ex);
            }
        }

        /// <summary>
        /// Saving the Notification Preferences.
        /// </summary>
        /// <param name="userPreferences"></param>
        /// <returns></returns>
        internal override bool SaveSettings(XElement userPreferences)
        {
            try
            {
                // A null target returns false with nothing written.
                if (userPreferences == null)
                    return false;
                // Removing the old element first keeps a single suppressRemoveMetadataReminder
                // child. The new element is appended last, with its value written as "true" or
                // "false".
                if (userPreferences.Element("suppressRemoveMetadataReminder") != null)
                    userPreferences.Element("suppressRemoveMetadataReminder").Remove();

                userPreferences.Add(new XElement("suppressRemoveMetadataReminder", new XAttribute("value", this.RemoveMetadataReminder)));
                return true;
            }
            catch (Exception ex)
            {
                AddInTrace.WriteException(ex);
                return false;
            }
        }
    }
}
