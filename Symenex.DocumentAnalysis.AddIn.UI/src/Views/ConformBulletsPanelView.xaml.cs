using System.Windows.Controls;

namespace Symenex.DocumentAnalysis.AddIn.UI.Views
{
    /// <summary>
    /// Interaction logic for ConformBulletsPanelView.xaml
    /// </summary>
    public partial class ConformBulletsPanelView
    {
        /// <summary>
        /// Constructor
        /// </summary>
        public ConformBulletsPanelView()
        {
            InitializeComponent();
        }

        // FYI: This is needed to receive SelectionChanged and PropertyChanged events from ComboBox.
        // Apparently the there is a keyboard input focus issue when ComboBox opens. See https://support.microsoft.com/en-us/kb/933085/en-au for a definition.
        private void Selector_OnSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Marking the event handled keeps it from bubbling to parent selectors, which the
            // existing note ties to combo box focus trouble.
            e.Handled = true;
        }
    }
}
