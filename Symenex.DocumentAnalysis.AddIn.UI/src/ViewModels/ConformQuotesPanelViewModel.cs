/*
 * Backs a panel that converts the quotation marks in a Word document to one chosen style. The
 * constructor fills a default collection view with every QuotesType value, preselects one from the
 * item's message and seeds CurrentOption from it. OnConform passes CurrentOption to
 * AutoConformer.ConformQuotes and marks the item fixed. If that call throws, it shows a warning
 * dialog instead.
 */
using System;
using System.ComponentModel;
using System.Windows.Data;
using System.Windows.Input;
using Microsoft.Office.Interop.Word;
using Symenex.Common;
using Symenex.DocumentAnalysis.AddIn.UI.AutoConform;
using Symenex.DocumentAnalysis.AddIn.UI.Properties;
using Symenex.DocumentAnalysis.Core.Common;
using Symenex.DocumentAnalysis.AddIn.UI.ViewModels;

namespace Symenex.DocumentAnalysis.AddIn.UI.ViewModels
{
    public class ConformQuotesPanelViewModel : BaseViewModel
    {
        private readonly Document _document;
        private readonly ItemViewModel _item;
        private QuotesType _currentOption;

        public ConformQuotesPanelViewModel(Document document, ItemViewModel item)
        {
            _document = document;
            _item = item;

            var options = EnumHelper.EnumToList<QuotesType>();

            Options = CollectionViewSource.GetDefaultView(options);

            // A curly-quotes message selects Straight and a straight-quotes message selects Curly.
            // Any other message leaves the view on its default current item, which is the first
            // value of a non-empty list.
            if (item.Message == Shared.InconsistentCurlyQuotesMessage)
            {
                Options.MoveCurrentTo(QuotesType.Straight);
            }
            else if (item.Message == Shared.InconsistentStraightQuotesMessage)
            {
                Options.MoveCurrentTo(QuotesType.Curly);
            }

            // Reads back whichever value the view now points at, so the setter's equality guard
            // starts from the preselected option.
            CurrentOption = (QuotesType)Options.CurrentItem;

            ConformCommand = new DelegateCommand(OnConform);
        }

        public ICommand ConformCommand { get; private set; }

        public string ConformButtonText => Resources.ConformQuotesButtonText;

        public ICollectionView Options { get; }

        public QuotesType CurrentOption
        {
            get { return _currentOption; }
            set
            {
                if (value.Equals(_currentOption))
                {
                    return;
                }
                _currentOption = value;
                OnPropertyChanged(nameof(CurrentOption));
            }
        }

        private void OnConform()
        {
            try
            {
                AutoConformer.ConformQuotes(_document, CurrentOption);
                _item.IsFixed = true;
            }
            catch (Exception)
            {
                // The item stays unfixed on failure. Analysis is re-run only when the dialog
                // returns true for its refresh button.
                if (ShowDialogWithRefreshButton(Resources.WarningMessageFixErrors))
                {
                    _item?.Data?.Analyze(AnalysisInitiatingAction.Refresh, null);
                }
            }
        }
    }
}
