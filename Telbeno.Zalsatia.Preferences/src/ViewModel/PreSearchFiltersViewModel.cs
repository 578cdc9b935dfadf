using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Xml.Linq;
using Telbeno.Zalsatia.Logger;

namespace Telbeno.Zalsatia.Preferences.ViewModel
{
    
    /// <summary>
    /// View model for the pre-search filters settings page.
    /// </summary>
    public class PreSearchFiltersViewModel : WorkSpaceViewModel
    {
        #region Data Members

        #region Private

        private ObservableCollection<XElement> m_selectedPreSearchFiltersModules;

        #endregion

        #endregion

        #region Properties

        /// <summary>
        /// The collection of available pre-search filter modules.
        /// </summary>
        public IEnumerable<XElement> PreSearchFiltersModules { get; set; }


        /// <summary>
        /// The collection of selected pre-search filter modules.
        /// </summary>
        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        public ObservableCollection<XElement> SelectedPreSearchFiltersModules
        {
            get { return m_selectedPreSearchFiltersModules; }
            private set { m_selectedPreSearchFiltersModules = value; }

        }

		/// <summary>
		/// Gets or sets a value indicating whether [is loading].
		/// </summary>
		/// <value>
		/// <c>true</c> if [is loading]; otherwise, <c>false</c>.
		/// </value>
		public bool IsLoading { get; set; }


        /// <summary>
        /// Replaces the pre-search filters modules setting in the user preferences
        /// </summary>
        /// <param name="userPreferences">XElement which contains all the user preferneces</param>
        /// <returns></returns>
        internal override bool SaveSettings(XElement userPreferences)
        {
            try
            {
                // With no preferences element there is nothing to write into, so this reports
                // failure.
                if (userPreferences == null)
                {
                    return false;
                }

                // Any earlier entry is removed first so the new one replaces it rather than
                // sitting beside it.
                if (userPreferences.Elements("presearchFiltersModules").Any())
                {
                    userPreferences.Element("presearchFiltersModules").Remove();
                }

                // If SavePreSearchFiltersModules returns null, Parse throws, the catch logs it,
                // and the method returns false with the old entry already removed.
                userPreferences.Add(XElement.Parse(SavePreSearchFiltersModules()));
                return true;

            }
            catch (Exception exception)
            {
                // Exceptions are logged and turned into a false result instead of propagating.
                AddInTrace.WriteException(exception);
                return false;
            }
        }

        #endregion


        #region PreSearchFilters Settings

        /// <summary>
        /// Preference setting 
        /// </summary>
        public XElement PreSearchFiltersPreferences { get; set; }

        /// <summary>
        /// Save the modules for PreSearchFilter Settings
        /// </summary>
        /// <returns>the string representation of the xml</returns>
        public string SavePreSearchFiltersModules()
        {
            try
            {
                string xml = ToXml();
                
                // The cached PreSearchFiltersPreferences is only updated when the conversion
                // produced text; otherwise it keeps its previous value.
                if (!string.IsNullOrEmpty(xml))
                {
                    PreSearchFiltersPreferences = XElement.Parse(xml);
                }

                return xml;
            }
            catch (Exception exception)
            {
                AddInTrace.WriteException(exception);
                return null;
            }
        }

        /// <summary>
        /// Convert the observable collection into xml format
        /// </summary>
        /// <returns>string representation of the xml</returns>
        public string ToXml()
        {
            // A null selection adds no content, so the result is an empty presearchFiltersModules
            // element rather than a missing one.
            var x = new XElement("presearchFiltersModules", m_selectedPreSearchFiltersModules);
            // The string is parsed again by the caller, so it must stay a single well-formed root
            // element.
            return x.ToString();
        }

        #endregion

    }

}
