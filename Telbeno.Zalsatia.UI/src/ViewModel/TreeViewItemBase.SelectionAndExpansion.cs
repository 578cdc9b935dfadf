/*
 * Holds a tree item's selected and expanded flags for a bound tree view and raises PropertyChanged
 * only when either flag actually changes. Both setters go through OnPropertyChanged, which derived
 * view models also call and may override.
 */
using System;
using Telbeno.Zalsatia.Logger;
using System.ComponentModel;

namespace Telbeno.Zalsatia.UI.ViewModel
{
    public partial class TreeViewItemBase: INotifyPropertyChanged
    {
        private bool isSelected;
        private bool isExpanded;

        /// <summary>
        /// Get\Set whether the item is selected
        /// </summary>
        public bool IsSelected
        {
            get { return this.isSelected; }
            set
            {
                // Assigning the current value does nothing, so writing the same value again raises
                // no event.
                if (value != this.isSelected)
                {
                    this.isSelected = value;
                    this.OnPropertyChanged("IsSelected");
                }
            }
        }

        /// <summary>
        /// Get\Set whether the item is expanded
        /// </summary>
        public bool IsExpanded
        {
            get { return this.isExpanded; }
            set
            {
                if (value != this.isExpanded)
                {
                    this.isExpanded = value;
                    this.OnPropertyChanged("IsExpanded");
                }
            }
        }

        /// <summary>
        /// Property ChangedEvent
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Property changedEvent
        /// </summary>
        /// <param name="propertyName"></param>
        protected virtual void OnPropertyChanged(string propertyName)
        {
            try
            {
                // The handler is copied to a local first, so a subscriber removed between the null
                // check and the call cannot lead to a null invocation.
                PropertyChangedEventHandler handler = this.PropertyChanged;
                if (handler != null)
                {
                    var e = new PropertyChangedEventArgs(propertyName);
                    handler(this, e);
                }
            }
            catch (Exception ex)
            {
                // An exception from any handler is logged and swallowed, so the setter that
                // triggered the notification still completes.
                AddInTrace.WriteException(ex);
            }
        }
    }
}
