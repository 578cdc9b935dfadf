/*
 * Generic tree node view model with display text, a title, a list of children of type TChild, and
 * selection and expansion state for a bound tree view.
 */
using System.Collections.Generic;
using System.Runtime.CompilerServices;

namespace Symenex.DocumentAnalysis.AddIn.UI.ViewModels
{
    public class BaseTreeViewItem<TChild> : BaseViewModel
    {
        private bool _isExpanded;
        private bool _isSelected;

        public string Text { get; set; }
        public string Title { get; set; }
        /// <summary>
        /// Children is a plain List, so adding or removing entries raises no change notification.
        /// </summary>
        public List<TChild> Children { get; set; }

        public bool IsSelected
        {
            get
            {
                return _isSelected;
            }
            set
            {
                // Both setters return early when the value is unchanged, so PropertyChanged fires
                // only on a real change.
                if (value.Equals(_isSelected))
                {
                    return;
                }

                _isSelected = value;
                OnPropertyChanged();
            }
        }

        public bool IsExpanded
        {
            get
            {
                return _isExpanded;
            }
            set
            {
                if (value.Equals(_isExpanded))
                {
                    return;
                }

                _isExpanded = value;
                OnPropertyChanged();
            }
        }
    }
}
