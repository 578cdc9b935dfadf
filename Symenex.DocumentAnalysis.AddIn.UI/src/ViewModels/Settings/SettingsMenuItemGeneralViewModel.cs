/*
 * Provides the general settings menu entry: on the first GetContent call it builds a
 * SettingsGeneralViewModel from the stored api and dashboard, and it returns that cached instance
 * on later calls.
 */
using Symenex.DocumentAnalysis.AddIn.UI.Api;

namespace Symenex.DocumentAnalysis.AddIn.UI.ViewModels.Settings
{
  public class SettingsMenuItemGeneralViewModel : SettingsMenuItemViewModel
  {
    private readonly IAnalysisClientWordUi _api;
    private readonly DashboardViewModelBase _dashboard;

    public SettingsMenuItemGeneralViewModel(string name, IAnalysisClientWordUi api, DashboardViewModelBase dashboard)
      : base(name)
    {
      _api = api;
      _dashboard = dashboard;
    }

    public override SettingsContentViewModel GetContent()
    {
      return Content ?? (Content = new SettingsGeneralViewModel(Name, _api, _dashboard));
    }
  }
}
