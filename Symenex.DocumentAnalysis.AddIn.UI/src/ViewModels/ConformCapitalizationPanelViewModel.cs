using Microsoft.Office.Interop.Word;
using Symenex.DocumentAnalysis.AddIn.UI.AutoConform;
using Symenex.DocumentAnalysis.AddIn.UI.Properties;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows.Data;
using System.Windows.Input;

namespace Symenex.DocumentAnalysis.AddIn.UI.ViewModels
{
    /// <summary>
    /// View model for controlling the capitalization popup controls
    /// </summary>
    public class ConformCapitalizationPanelViewModel : BaseViewModel
    {
        private readonly ItemViewModel _item;
        private readonly IList<SourceViewModel> _sources;

        private string _currentOption;
        
        /// <summary>
        /// The first option in the view becomes the initial choice, so an empty options list leaves
        /// it null.
        /// </summary>
        public ConformCapitalizationPanelViewModel(ItemViewModel item, IList<SourceViewModel> sources, IEnumerable<string> options)
        {
            _item = item;
            _sources = sources;

            Options = CollectionViewSource.GetDefaultView(options);// list of strings

            CurrentOption = (string)Options.CurrentItem;//current capitalization option

            ConformCommand = new DelegateCommand(OnConform);
        }

        private void OnConform()
        {
            try
            {
                // Every source range is resolved before any change is made, so a range that fails
                // to resolve stops the fix before it starts.
                var ranges = _sources.Select(s => s.LazyRange.Range).ToList();
                AutoConformer.ConformCapitalization(ranges, CurrentOption);
                _item.IsFixed = true;
            }
            catch (Exception)
            {
                if (ShowDialogWithRefreshButton(Resources.WarningMessageFixErrors))
                {
                    // Can't refresh here because we can't guarantee that the document has been refreshed enough for
                    // us to fix capitalization.  However by losing the click activation we will force it to finish rendering.
                    _item?.Data?.Analyze(AnalysisInitiatingAction.Refresh);
                }
            }
        }

        public string CurrentOption
        {
            get { return _currentOption; }
            set
            {
                if (string.Equals(value, _currentOption))
                {
                    return;
                }

                _currentOption = value;
                OnPropertyChanged("CurrentOption");
            }
        }

        public ICommand ConformCommand { get; private set; }

        public ICollectionView Options { get; }
    }
}
