/*
 * View model for the settings window. It builds the main settings control from the optional
 * dashboard, tile filter and default input text. Its close command asks that content whether
 * closing may proceed.
 */
using System.Windows.Input;

namespace Symenex.DocumentAnalysis.AddIn.UI.ViewModels.Settings
{
  public class SettingsDialogViewModel : WindowViewModel
  {
    #region Constructor

    public SettingsDialogViewModel( DashboardViewModelBase dashboard = null, SettingsMainControlViewModel.SettingsTileFilter filter = SettingsMainControlViewModel.SettingsTileFilter.None, string defaultInputValue = "" )
    {
      Content = new SettingsMainControlViewModel(dashboard, filter, defaultInputValue);
      CloseCommand = new DelegateCommand( HandleClose );
    }

    #endregion

    #region Command Methods
    private void HandleClose()
    {
      // The window closes only when the content's OnClose(true) returns true; otherwise it stays
      // open.
      if ( Content.OnClose( true ) )
      {
        RequestClose();
      }
    }
    #endregion

    #region Properties

    public ICommand CloseCommand { get; }

    public SettingsMainControlViewModel Content { get; }

    public string CloseButtonText => Properties.Resources.DialogsHeaderCloseButtonText;

    #endregion
  }
}
