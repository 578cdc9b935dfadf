/*
 * Fills a context menu with one entry per marker from the incomplete-items repository.
 * SetMenuItems creates a single Insertion shared by all entries and wraps each marker in an item
 * view model. It renders that view model's Header markup into a trimmed TextBlock and binds the
 * menu item's command to the view model's OnClick. The menu items exist only after SetMenuItems is
 * called.
 */
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Controls;
using DotNetOpenAuth.Messaging;
using Microsoft.Office.Interop.Word;
using Symenex.DocumentAnalysis.AddIn.UI.IncompleteItems;
using Symenex.DocumentAnalysis.AddIn.UI.LiveLink;
using Symenex.DocumentAnalysis.AddIn.UI.Repositories;
using Symenex.DocumentAnalysis.AddIn.UI.WordUtilities;
using WpfTextBlock = System.Windows.Controls.TextBlock;
using WpfTextTrimming = System.Windows.TextTrimming;

namespace Symenex.DocumentAnalysis.AddIn.UI.ViewModels
{
    public class MarkIncompleteContextMenuViewModel : BaseViewModel
    {
        private readonly Application _application;
        private readonly IIncompleteItemsRepository _incompleteItemsRepository;
        private readonly ILiveLinkService _liveLinkService;

        public MarkIncompleteContextMenuViewModel(Application application,
            IIncompleteItemsRepository incompleteItemsRepository,
            ILiveLinkService liveLinkService)
        {
            _application = application;
            _incompleteItemsRepository = incompleteItemsRepository;
            MenuItems = new ObservableCollection<MenuItem>();
            _liveLinkService = liveLinkService;
        }

        public ObservableCollection<MenuItem> MenuItems { get; }

        /// <summary>
        /// Each call appends to MenuItems; existing entries are kept.
        /// </summary>
        public void SetMenuItems()
        {
            var insertion = new Insertion(_application, _liveLinkService);
            // Select is lazy, so the lambda below runs once per marker while AddRange enumerates
            // the sequence.
            MenuItems.AddRange(_incompleteItemsRepository.GetMarkers().Select(s =>
            {
                var viewModel = new MarkIncompleteContextMenuItemViewModel(insertion)
                {
                    Title = s.Title,
                    Body = s.Body,
                    Prefix = s.Prefix,
                    Postfix = s.Postfix,
                    Style = s.Style
                };
                // The text comes from the inlines added below rather than from Text.
                // CharacterEllipsis cuts long previews with "…", and font size 12 matches the size
                // passed to RunsHelper.
                var menu = new WpfTextBlock
                {
                    Text = string.Empty,
                    TextTrimming = WpfTextTrimming.CharacterEllipsis,
                    FontSize = 12d
                };
                menu.Inlines.AddRange(RunsHelper.GetInlinesFromWordMlRuns(viewModel.Header, 12d));
                // The item view model is kept alive only through the Command delegate bound here.
                return new MenuItem
                {
                    Header = menu,
                    Command = viewModel.OnClick
                };
            }));
        }
    }
}
