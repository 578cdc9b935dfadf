using System;
using System.Xml.Linq;
using Telbeno.Zalsatia.Helper;
using Telbeno.Zalsatia.Logger;

namespace Telbeno.Zalsatia.Preferences.ViewModel
{
    using Preferences = Telbeno.Zalsatia.Helper.Preferences;

    /// <summary>
    /// ViewModel class for CheckQuotes
    /// </summary>
    class CheckQuotesViewModel : WorkSpaceViewModel
    {
        /// <summary>
        /// Private variable
        /// </summary>
        private bool _checkquotes;

        /// <summary>
        /// Gets or sets the CheckQuotes.
        /// </summary>
        /// <value>
        ///	<c>true</c> if checkquotes; otherwise, <c>false</c>.
        /// </value>
        public bool CheckQuotes
        {
            get { return _checkquotes; }
            set
            {
                _checkquotes = value;
                OnPropertyChanged("CheckQuotes");
            }
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="CheckQuotesViewModel"/> class.
        /// </summary>
        /// <param name="mergedConfigElement">The merged config element.</param>
        public CheckQuotesViewModel(XElement mergedConfigElement)
        {
            try
            {
                // Reads the flag from the top level of the user preferences; a failure is only
                // traced, leaving CheckQuotes false.
                CheckQuotes = Preferences.Current.GetPreferencePropertyFlg("checkquotes", Preferences.Current.UserPreferencesElement, null);
            }
            catch (System.Exception ex)
            {
                AddInTrace.WriteException(ex);
            }
        }

        /// <summary>
        /// Save Check Quotes preference in userprefs.xml
        /// </summary>
        /// <param name="userPreferences">User Preferences</param>
        /// <returns>True or false.</returns>
        internal override bool SaveSettings(XElement userPreferences)
        {
            try
            {
                if (userPreferences == null)
                    return false;

                //Remove Check Quotes node if it is already there before add
                if (userPreferences.Element("checkquotes") != null)
                    userPreferences.Element("checkquotes").Remove();

                // Only one checkquotes node is kept because any existing one is removed first. The
                // bool is written as "True" or "False" in the value attribute, the same attribute
                // the constructor reads back.
                userPreferences.Add(new XElement("checkquotes",
                    new XAttribute("value", CheckQuotes)));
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
