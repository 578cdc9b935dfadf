/*
 * Code-behind for a login form control that copies the password box's text into its
 * LoginFormViewModel each time the text changes.
 */
using System.Windows;
using System.Windows.Controls;
using Symenex.DocumentAnalysis.AddIn.UI.ViewModels;

namespace Symenex.DocumentAnalysis.AddIn.UI.Views
{
    /// <summary>
    /// Interaction logic for LoginFormView.xaml
    /// </summary>
    public partial class LoginFormView : UserControl
    {
        public LoginFormView()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Casts DataContext directly, so it must already hold a LoginFormViewModel when a password
        /// is typed; any other type throws InvalidCastException.
        /// </summary>
        private LoginFormViewModel ViewModel
        {
            get { return (LoginFormViewModel)DataContext; }
        }

        private void PasswordBox_OnPasswordChanged(object sender, RoutedEventArgs e)
        {
            ViewModel.Password = PasswordBox.Password;
        }
    }
}
