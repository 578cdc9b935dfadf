/*
 * Fix panel over a group of abbreviation items that lets the user choose which one to apply. The
 * constructor keeps one item per distinct description form, exposes them through the Options view
 * and selects the first. FixCommand and Fix both act through the selected option. After the
 * command runs, the fixed state and fix text are copied to every item passed in, including items
 * left out of the options. OnViewModelChanged is raised when the selection changes and after a
 * fix.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Threading.Tasks;
using System.Windows.Data;
using System.Windows.Input;
using Symenex.DocumentAnalysis.AddIn.UI.Abbreviations;
using Symenex.DocumentAnalysis.AddIn.UI.Helpers;
using Symenex.DocumentAnalysis.AddIn.UI.WordUtilities;
using Symenex.DocumentAnalysis.AddIn.UI.Properties;

namespace Symenex.DocumentAnalysis.AddIn.UI.ViewModels
{
    public class FixAbbreviationCollisionPanelViewModel : BaseViewModel, IFixTool
    {
        /// <summary>
        /// The event starts with an empty handler, so it can be raised without a null check.
        /// </summary>
        public event EventHandler OnViewModelChanged = (sender, args) => { };

        private readonly ICollection<QualityCheckItemViewModel> _items;
        private readonly IDictionary<string, QualityCheckItemViewModel> _itemsByText;
        private QualityCheckItemViewModel _currentOptionViewModel;
        public ICollectionView Options { get; }

        public FixAbbreviationCollisionPanelViewModel(ICollection<QualityCheckItemViewModel> items)
        {
            _items = items;
            _itemsByText = new Dictionary<string, QualityCheckItemViewModel>();
            // Items are keyed by the wrapped-runs text of their description form. Example: when
            // two items give the same description form, only the first becomes an option.
            foreach (var item in _items)
            {
                var wt = item.IsTitleWordML ? new WordText(item.TitleWordML) : WordText.FromStringWithNoFormatting(item.Title);
                var abbrev = Abbreviation.FromDisplayForm(wt);
                var descriptionText = abbrev.DescriptionForm.AsWrappedRuns;
                if (!_itemsByText.ContainsKey(descriptionText))
                {
                    _itemsByText.Add(descriptionText, item);
                }
            }

            // MoveCurrentToFirst and the assignment below make the first option selected from the
            // start.
            Options = CollectionViewSource.GetDefaultView(_itemsByText.Values);
            Options.MoveCurrentToFirst();
            CurrentOption = (QualityCheckItemViewModel)Options.CurrentItem;

            FixCommand = new DelegateCommand(OnFix, CanFix);
        }

        public ICommand FixCommand { get; private set; }

        public string FixText => _currentOptionViewModel.FixText;
        public string FixButtonText => Properties.Resources.ResultItemFixAbbreviationsButtonText;

        public QualityCheckItemViewModel CurrentOption
        {
            get
            {
                return _currentOptionViewModel;
            }

            set
            {
                if (value.Equals(_currentOptionViewModel))
                {
                    return;
                }

                _currentOptionViewModel = value;
                OnPropertyChanged("CurrentOption");
                OnViewModelChanged(this, new ItemChangedEventArgs(_currentOptionViewModel));
            }
        }

        public Task<bool> Fix()
        {
            return _currentOptionViewModel.Fix();
        }

        private bool CanFix()
        {
            var canFix = false;

            // Only the two known fix tool types are asked; for any other tool the command stays
            // disabled.
            if (_currentOptionViewModel.FixTool is FixAbbreviationsPanelViewModel viewModel)
                canFix = viewModel.FixCommand.CanExecute(null);
            else if (_currentOptionViewModel.FixTool is GenericFixPanelViewModel genericViewModel)
                canFix = genericViewModel.FixCommand.CanExecute(null);

            return canFix;
        }

        private void OnFix()
        {
            if (_currentOptionViewModel.FixTool is FixAbbreviationsPanelViewModel viewModel)
                viewModel.FixCommand.Execute(null);
            else if (_currentOptionViewModel.FixTool is GenericFixPanelViewModel genericViewModel)
                genericViewModel.FixCommand.Execute(null);

            // IsFixed is read from the option after its command has run, so a fix that did not
            // take marks every item unfixed.
            UpdateFixState(_currentOptionViewModel.IsFixed);
            OnViewModelChanged(this, new ItemChangedEventArgs(_currentOptionViewModel));
        }

        private void UpdateFixState(bool isFixed)
        {
            foreach (var item in _items)
            {
                item.IsFixed = isFixed;
                if (isFixed)
                {
                    // Every item gets the same text, derived from the selected option, so all of
                    // them show one outcome.
                    item.FixText = FixHelper.DetermineFixedItemText(_currentOptionViewModel);
                }
            }
        }
    }
}
