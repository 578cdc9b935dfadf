/*
 * Code-behind for a risk tile that stops its dashboard's animation once the donut finishes
 * animating.
 */
using System.Windows;
using Symenex.DocumentAnalysis.AddIn.UI.ViewModels.TileDashboard;

namespace Symenex.DocumentAnalysis.AddIn.UI.Controls
{
    public partial class RiskAssessmentTileControl
    {
        public RiskAssessmentTileControl()
        {
            this.InitializeComponent();
        }

        /// <summary>
        /// Null whenever DataContext is not a TileViewModel, in which case the null-conditional
        /// call skips TurnOffAnimation.
        /// </summary>
        private TileViewModel ViewModel => DataContext as TileViewModel;

        private void DonutControl_OnAnimationCompleted(object sender, RoutedEventArgs e)
        {
            ViewModel?.Dashboard.TurnOffAnimation();
        }
    }
}
