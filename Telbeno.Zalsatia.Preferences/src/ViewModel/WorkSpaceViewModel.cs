/*
 * Base for preference view models: it holds a config element, offers an overridable save hook that
 * by default reports success without touching its input, and raises change notifications for data
 * binding. Derived models write their values into the user preferences element in SaveSettings and
 * call OnPropertyChanged from their setters.
 */
using System;
using System.ComponentModel;
using System.Xml.Linq;
using Telbeno.Zalsatia.Logger;

namespace Telbeno.Zalsatia.Preferences.ViewModel
{
    public abstract class WorkSpaceViewModel : INotifyPropertyChanged 
    {
        public XElement OfficeConfigElement
        {
            get;
            set;
        }

        #region Internal Methods
        /// <summary>
        /// Saving the user inserted values as a xelement
        /// </summary>
        /// <returns>bool</returns>
        internal virtual bool SaveSettings(XElement userPreferences)
        {
            try
            {
                // Models with nothing to store count as saved.
                return true;
            }
            catch (Exception ex)
            {
                AddInTrace.WriteException(ex);
                return false;
            }
        }
        #endregion

        #region Events

        /// <summary>
        /// PropertyChanged event
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Onpropertychanged event
        /// </summary>
        /// <param name="propertyName">property name</param>
        protected virtual void OnPropertyChanged(string propertyName)
        {
            try
            {
                // The local copy keeps a handler removed after the null check from causing a null
                // call.
                var handler = PropertyChanged;
                if (handler != null)
                {
                    var e = new PropertyChangedEventArgs(propertyName);
                    handler(this, e);
                }
            }
            catch (Exception ex)
            {
                // Subscriber exceptions are logged and swallowed, so the calling setter still
                // completes.
                AddInTrace.WriteException(ex);
            }
        }
        #endregion
    }
}
