/*
 * Panel code-behind that loads its XAML and marks selection-changed events handled.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

namespace Symenex.DocumentAnalysis.AddIn.UI.Views
{
    public partial class ConformQuotesPanelView
    {

        public ConformQuotesPanelView()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Setting Handled stops the SelectionChanged event from routing on to enclosing elements.
        /// </summary>
        private void Selector_OnSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            e.Handled = true;
        }
    }
}
