/*
 * Lets the user choose a bullet size and conform the bullets in all of an item's source ranges in
 * the Word document to that size.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows.Data;
using System.Windows.Input;
using Microsoft.Office.Interop.Word;
using Symenex.Common;
using Symenex.DocumentAnalysis.AddIn.UI.AutoConform;
using Symenex.DocumentAnalysis.AddIn.UI.Properties;

namespace Symenex.DocumentAnalysis.AddIn.UI.ViewModels
{
    public class ConformBulletsPanelViewModel : BaseViewModel
    {
        private readonly ItemViewModel _item;
        /// <summary>
        /// Each source's lazy range is resolved only when Conform runs.
        /// </summary>
        private readonly IList<SourceViewModel> _sources;

        /// <summary>
        /// Starts at the enum's default value; the current item of the options view is not applied
        /// to it.
        /// </summary>
        private BulletSize _currentOption;

        public ConformBulletsPanelViewModel(IList<SourceViewModel> sources, ItemViewModel item)
        {
            _sources = sources;
            _item = item;

            // Offers every BulletSize value, in the order EnumHelper lists them.
            var options = EnumHelper.EnumToList<BulletSize>();

            Options = CollectionViewSource.GetDefaultView(options);

            ConformCommand = new DelegateCommand(OnConform);
        }

        public ICommand ConformCommand { get; private set; }

        public string ConformButtonText
        {
            get
            {
                return Resources.ConformBulletsButtonText;
            }
        }

        public ICollectionView Options { get; }

        public BulletSize CurrentOption
        {
            get { return _currentOption; }
            set
            {
                // Change notification is raised only when the value actually changes.
                if (value.Equals(_currentOption))
                {
                    return;
                }

                _currentOption = value;
                OnPropertyChanged("CurrentOption");
            }
        }

        private void OnConform()
        {
            try
            {
                // The item is marked fixed only on success; on any failure it stays unfixed and
                // the user is offered a refresh.
                AutoConformer.ConformBullets(_sources.Select(s => s.LazyRange.Range).ToList(), CurrentOption);
                _item.IsFixed = true;
            }
            catch(Exception)
            {
                if (ShowDialogWithRefreshButton(Resources.WarningMessageFixErrors))
                {
                    // Can't refresh here because we can't guarantee that the document has been refreshed enough for
                    // us to fix bullets.  However by losing the click activation we will force it to finish rendering.
                    _item?.Data?.Analyze(AnalysisInitiatingAction.Refresh);
                }
            }
        }

    }
}
