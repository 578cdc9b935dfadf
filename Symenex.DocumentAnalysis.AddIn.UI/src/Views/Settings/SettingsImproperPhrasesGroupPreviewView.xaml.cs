/*
 * Fills the text blocks of an improper-phrase group preview from the group's view model, taken
 * from each text block's own DataContext rather than from this control's. Phrase lists go through
 * ApplyPhrasesToTextBlock, which turns each phrase's escaped WordML runs into inlines through
 * RunsHelper. The settings list is instead joined into plain text. Both kinds use 14 point text
 * with a trailing character ellipsis.
 */
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Symenex.DocumentAnalysis.AddIn.UI.ViewModels.Settings;
using Symenex.DocumentAnalysis.AddIn.UI.WordUtilities;

namespace Symenex.DocumentAnalysis.AddIn.UI.Views.Settings
{
    /// <summary>
    /// Interaction logic for SettingsImproperPhrasesGroupPreviewView.xaml
    /// </summary>
    public partial class SettingsImproperPhrasesGroupPreviewView : UserControl
    {
        public SettingsImproperPhrasesGroupPreviewView()
        {
            InitializeComponent();
        }

        private SettingsImproperPhrasesGroupViewModel ViewModel => DataContext as SettingsImproperPhrasesGroupViewModel;

        private void GetSuggestedPhrases(object sender, RoutedEventArgs e)
        {
            if (sender is TextBlock textBlock)
            {
                // Suggested phrases are checked for null here, while improper phrases rely on the
                // null check inside ApplyPhrasesToTextBlock.
                if (textBlock.DataContext is SettingsImproperPhrasesGroupViewModel vm && vm.SuggestedPhrases != null)
                {
                    var phrases = vm.SuggestedPhrases;
                    ApplyPhrasesToTextBlock(phrases, textBlock);
                }
            }
        }

        private void GetImproperPhrases(object sender, RoutedEventArgs e)
        {
            if (sender is TextBlock textBlock)
            {
                if (textBlock.DataContext is SettingsImproperPhrasesGroupViewModel vm)
                {
                    var phrases = vm.ImproperPhrases;
                    ApplyPhrasesToTextBlock(phrases, textBlock);
                }
            }
        }

        private void ApplyPhrasesToTextBlock(System.Collections.ObjectModel.ObservableCollection<Core.Common.PhraseValueSetting> phrases, TextBlock textBlock)
        {
            // A null or empty list leaves the text block's existing content untouched rather than
            // clearing it.
            if (phrases != null && phrases.Any())
            {
                textBlock.Inlines.Clear();
                textBlock.TextTrimming = TextTrimming.CharacterEllipsis;
                for (var i = 0; i < phrases.Count(); i++)
                {
                    var inlines = RunsHelper.GetInlinesFromWordMlRuns(phrases[i].EscapedValue, 14);
                    textBlock.Inlines.AddRange(inlines);

                    // Two-space spacers go only between phrases: three phrases give three run
                    // groups and two spacers, with none after the last.
                    if (i < phrases.Count() - 1)
                    {
                        textBlock.Inlines.Add(new TextBlock { Text = "  ", FontSize = 14 });
                    }
                }
            }
        }

        private void GetSettings(object sender, RoutedEventArgs e)
        {
            if (sender is TextBlock textBlock)
            {
                if (textBlock.DataContext is SettingsImproperPhrasesGroupViewModel vm)
                {
                    // Null Settings leave the block as it is; otherwise Text is replaced outright,
                    // so items A and B become "A  B".
                    if (vm.Settings is { } settings)
                    {
                        textBlock.Text = string.Join("  ", settings);
                        textBlock.FontSize = 14;
                        textBlock.TextTrimming = TextTrimming.CharacterEllipsis;
                    }
                }
            }
        }
    }
}
