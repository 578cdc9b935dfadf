using System.ComponentModel;
using Telbeno.Zalsatia.Common;
using Telbeno.Zalsatia.UI.ViewModel;

namespace Telbeno.Zalsatia.UI.ViewModel
{
    /// <summary>
    /// TreeViewItemBase with properties and Change event for Tree View Population
    /// </summary>
    public class TreeViewItemBase : INotifyPropertyChanged
    {
        /// <summary>
        /// Defined Private Members for Tree View
        /// </summary>
        private bool _isExpanded = false;
        /// <summary>
        /// Nullable so that a tri-state binding can be used. The code here only ever sets true.
        /// </summary>
        private bool? _isSelected = false;

        /// <summary>
        /// IsExpanded Property
        /// </summary>
        public bool IsExpanded
        {
            get { return _isExpanded; }
            set
            {
                _isExpanded = value;
                OnPropertyChanged("IsExpanded");
            }
        }

        /// <summary>
        /// IsSelected Property
        /// </summary>
        public bool? IsSelected
        {
            get { return _isSelected; }
            set
            {
                _isSelected = value;
                OnPropertyChanged("IsSelected");
            }
        }

        /// <summary>
        /// Property Change Event for TreeView
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// Every setter raises the event even when the value has not changed.
        /// </summary>
        protected virtual void OnPropertyChanged(string propertyName)
        {
            // The handler is read twice. If it is unsubscribed between the check and the call on
            // another thread, the call would throw.
            if (this.PropertyChanged != null)
            {
                this.PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }
    }
}
