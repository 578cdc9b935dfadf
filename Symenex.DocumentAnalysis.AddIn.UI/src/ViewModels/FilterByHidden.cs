/*
 * Provides the filter-panel entry for hidden results, which the log events call "Ignored". Its
 * caption text depends on the product set in the parent panel's configuration. Toggling IsEnabled
 * refreshes the parent, UpdateCount counts every hidden result, and the select command only logs.
 */
using System;
using System.Linq;
using System.Windows.Input;
using Symenex.DocumentAnalysis.AddIn.UI.Loggers;
using Symenex.DocumentAnalysis.AddIn.UI.Properties;
using Symenex.DocumentAnalysis.AddIn.UI.ViewModels.TileDashboard;
using Symenex.Licensing;

namespace Symenex.DocumentAnalysis.AddIn.UI.ViewModels
{
    public class FilterByHidden : BaseViewModel, IFilterBy
    {
        private readonly FilterPanelViewModel _parent;
        private int _count;
        private bool _isEnabled;
        public const string FilterIdName = "HiddenFilter";

        public FilterByHidden(FilterPanelViewModel parent, bool defaultEnabled = true)
        {
            _parent = parent;

            _isEnabled = defaultEnabled;
            SelectCommand = new DelegateCommand(OnSelectCommand);
        }

        public bool IsEnabled
        {
            get { return _isEnabled; }
            set
            {
                if (value == _isEnabled)
                    return;

                _isEnabled = value;
                // The refresh happens before the notice, so the parent sees the new value.
                _parent.Refresh();
                OnPropertyChanged();
            }
        }

        public string FilterId { get { return FilterIdName; } }

        public string Caption
        {
            get
            {
                // The text is picked on every read, so it follows the configuration at the moment
                // the binding reads it. Writing Coach gets its own text, and all other products
                // share one.
                return _parent.Configuration.Product != SymenexProduct.WritingCoach
                           ? Resources.ResultsFilterHiddenText
                           : Resources.ResultsFilterHiddenTextWC;
            }
        }

        public int Count
        {
            get { return _count; }
            private set
            {
                if (value == _count)
                    return;

                _count = value;
                OnPropertyChanged();
                OnPropertyChanged("CaptionWithCount");
            }
        }

        public void UpdateCount(System.Collections.Generic.List<IFilterableItem> results)
        {
            // Counts all hidden items whatever their flag or group, while the other filters leave
            // hidden items out of their counts.
            Count = results.Count(i => i.IsHidden);
        }

        public string CaptionWithCount { get { return String.Format("{0} ({1})", Caption, Count); } }

        public ICommand SelectCommand { get; private set; }

        /// <summary>
        /// Accepts every hidden item and nothing else.
        /// </summary>
        public bool Accept(IFilterableItem itemViewModel) { return itemViewModel.IsHidden; }

        private void OnSelectCommand()
        {
            AddinLogger.Instance.RecordEvent(IsEnabled ? "Filter - Check Ignored" : "Filter - Uncheck Ignored");
        }
    }
}
