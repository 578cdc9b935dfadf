/*
 * Code-behind for a panel that, when each text block loads, replaces its content with formatted
 * runs built from the bound quality-check item's title. The title is read as WordML when the item
 * flags it so, and otherwise as text with no formatting. It is then passed through the
 * abbreviation's description form and turned into inlines sized to the block's own font.
 */
using System.Windows;
using System.Windows.Controls;
using Symenex.DocumentAnalysis.AddIn.UI.ViewModels;
using Symenex.DocumentAnalysis.AddIn.UI.WordUtilities;

namespace Symenex.DocumentAnalysis.AddIn.UI.Views
{
    /// <summary>
    /// Interaction logic for AbbreviationCollisionPanelView.xaml
    /// </summary>
    public partial class AbbreviationCollisionPanelView
    {
        /// <summary>
        /// Constructor
        /// </summary>
        public AbbreviationCollisionPanelView()
        {
            InitializeComponent();
        }

        private void TextBlock_Loaded(object sender, RoutedEventArgs e)
        {
            var textBlock = sender as TextBlock;
            if (textBlock != null)
            {
                var dataContext = textBlock.DataContext as QualityCheckItemViewModel;
                if (dataContext != null)
                {
                    var wordMlRunsAsInlines = RunsHelper.GetInlinesFromWordMlRuns(
                        Abbreviations.Abbreviation.FromDisplayForm(
                            dataContext.IsTitleWordML
                                ? new WordText(dataContext.TitleWordML)
                                : WordText.FromStringWithNoFormatting(dataContext.Title)).DescriptionForm.AsWrappedRuns,
                        textBlock.FontSize);

                    // Clearing first drops whatever the binding or template already placed in the
                    // block, so the new runs replace that content instead of being appended after
                    // it.
                    textBlock.Inlines.Clear();
                    textBlock.Inlines.AddRange(wordMlRunsAsInlines);
                }
            }
        }
    }
}
