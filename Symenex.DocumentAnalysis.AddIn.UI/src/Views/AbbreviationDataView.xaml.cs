/*
 * Code-behind for an abbreviation data view built on the shared base data view; it loads its XAML
 * and gives the base class the name of its items container.
 */
using System.Windows;
using System.Windows.Controls;
using Symenex.DocumentAnalysis.AddIn.UI.Views.TileDashboard;

namespace Symenex.DocumentAnalysis.AddIn.UI.Views
{
    /// <summary>
    /// Interaction logic for AbbreviationDataView.xaml
    /// </summary>
    public partial class AbbreviationDataView : BaseDataView
    {
        /// <summary>
        /// Constructor
        /// </summary>
        public AbbreviationDataView() : base()
        {
            InitializeComponent();
        }

        /// <inheritdoc />
        protected override string ItemContainerName => ItemsContainer.Name;
    }
}
