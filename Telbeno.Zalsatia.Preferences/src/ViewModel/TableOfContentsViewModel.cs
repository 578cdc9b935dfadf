using System;
using System.Xml.Linq;
using Telbeno.Zalsatia.Helper;
using Telbeno.Zalsatia.Logger;

namespace Telbeno.Zalsatia.Preferences.ViewModel
{
    /// <summary>
    /// class for preferences table of contents
    /// </summary>
    internal class TableOfContentsViewModel : WorkSpaceViewModel
    {
        #region Private variables

        /// <summary>
        /// Backing field for TableOfContent; it stays false until the constructor's read succeeds.
        /// </summary>
        private bool _tableOfContents;

        #endregion
        #region Public Accessors

        /// <summary>
        ///    property to get and set preference value
        /// </summary>
        public bool TableOfContent
        {
            get
            {
                return _tableOfContents;
            }
            set
            {
                _tableOfContents = value;
                // Raised on every set, even when the value is unchanged, so bound controls
                // refresh.
                OnPropertyChanged("TableOfContent");
            }
        }

        #endregion

        #region Constructor

        /// <summary>
        ///    Initializes a new instance of the 
        ///    <see cref="TableOfContentsViewModel"/> class.
        /// </summary>
        /// <param name="mergedConfigElement">
        ///    The merged config element.
        /// </param>        
        public TableOfContentsViewModel(XElement mergedConfigElement)
        {
            // A failed read is only logged, so the page still opens with the flag left false.
            try
            {
                // Reads from the current user preferences, not from mergedConfigElement, which is
                // never used here.
                TableOfContent = Helper.Preferences.Current.GetPreferencePropertyFlg("tableofcontents",
                        Helper.Preferences.Current.UserPreferencesElement, null); 
            }
            catch (Exception ex)
            {
                AddInTrace.WriteException(ex);
            }
        }

        #endregion

        #region Internal methods


        /// <summary>
        ///    Saving the user inserted values as a xelement
        /// </summary>
        /// <param name="userPreferences"> The user preferences. </param>
        /// <returns>
        ///    The <see cref="bool"/>.
        /// </returns>
        internal override bool SaveSettings(XElement userPreferences)
        {
            try
            {
                // A null document is reported as a failed save instead of throwing.
                if (userPreferences == null) return false;
                // Only the first matching element is removed, so a document holding one entry
                // keeps exactly one after the save.
                if (userPreferences.Element("tableofcontents") != null)
                    userPreferences.Element("tableofcontents").Remove();

                // The bool is written as its string form, for example value="True".
                userPreferences.Add(new XElement("tableofcontents", 
                    new XAttribute("value", TableOfContent)));
                return true;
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
