/*
 * Forwards the color chooser's user actions to a SettingsGeneralViewModel data context: a color
 * button hands its background color to SetColor, a disable action calls DisableCategory, and a
 * mouse handler stops an event from travelling further.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using Symenex.DocumentAnalysis.AddIn.UI.ViewModels.Settings;

namespace Symenex.DocumentAnalysis.AddIn.UI.Controls
{
    /// <summary>
    /// Interaction logic for ColorChooserControl.xaml
    /// </summary>
    public partial class ColorChooserControl
    {
        public ColorChooserControl()
        {
            InitializeComponent();
        }

        /// <summary>
        /// The color comes from the clicked button's own Background, so a sender that is not a
        /// Button, a background that is not a SolidColorBrush, or any other DataContext type makes
        /// the click do nothing.
        /// </summary>
        public void ColorButtonPressed(object sender, RoutedEventArgs routedEventArgs)
        {
            if (DataContext is SettingsGeneralViewModel dataContext)
            {
                if (sender is Button button)
                {
                    if (button.Background is SolidColorBrush buttonBrush)
                    {
                        dataContext.SetColor(buttonBrush.Color);
                    }
                }
            }
        }

        private void DisableColor(object sender, RoutedEventArgs e)
        {
            if (DataContext is SettingsGeneralViewModel dataContext)
            {
                dataContext.DisableCategory();
            }
        }

        /// <summary>
        /// Marking the mouse event handled keeps it from reaching ancestor handlers that skip
        /// handled events.
        /// </summary>
        private void PreventCascade(object sender, MouseButtonEventArgs e)
        {
            e.Handled = true;
        }
    }
}
