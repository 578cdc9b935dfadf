/*
 * View code-behind that exposes its DataContext as the view model, forwards help clicks to it, and
 * renders each item's title. When an item's title TextBlock loads, the TitleWordML runs are
 * converted to WPF inlines twice, once at the title's font size and once at its tooltip's, so both
 * show the same formatted text.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using Symenex.DocumentAnalysis.AddIn.UI.ViewModels;
using Symenex.DocumentAnalysis.AddIn.UI.WordUtilities;

namespace Symenex.DocumentAnalysis.AddIn.UI.Views
{
    public partial class InsertAbbreviationsView
    {
        public InsertAbbreviationsView()
        {
            InitializeComponent();
        }

        /// <summary>
        /// The explicit cast yields null for a null DataContext but throws for a DataContext of
        /// another type.
        /// </summary>
        public InsertAbbreviationsViewModel ViewModel => (InsertAbbreviationsViewModel)DataContext;

        private void HelpButton_OnClick(object sender, RoutedEventArgs e)
        {
            ViewModel?.OpenHelp(e);
        }

        private void ItemTitleControl_OnLoaded(object sender, RoutedEventArgs e)
        {
            TextBlock title = sender as TextBlock;
            if (title == null)
            {
                return;
            }
            // The tooltip must be a TextBlock or null here; another tooltip type makes this cast
            // throw.
            TextBlock tip = (TextBlock) title.ToolTip;
            InsertAbbreviationsItemViewModel viewModel = title.DataContext as InsertAbbreviationsItemViewModel;
            if (tip != null && viewModel != null)
            {
                var inlines = RunsHelper.GetInlinesFromWordMlRuns(viewModel.TitleWordML, title.FontSize);
                // Existing inlines are cleared first so reloading the item replaces rather than
                // appends the text.
                title.Inlines.Clear();
                title.Inlines.AddRange(inlines);
                var tooltipInlines = RunsHelper.GetInlinesFromWordMlRuns(viewModel.TitleWordML, tip.FontSize);
                tip.Inlines.Clear();
                tip.Inlines.AddRange(tooltipInlines);
            }
        }
    }
}
