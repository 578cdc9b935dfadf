/*
 * Base for settings menu entries whose page is created on demand. SettingsWereChanged stays false
 * until GetContent has built the page and that page reports saved changes. The definitions entry
 * builds its category page on the first call and returns the same instance afterwards.
 */
using Symenex.DocumentAnalysis.AddIn.UI.Api;
using Symenex.DocumentAnalysis.AnalysisClient.Data.Settings;

namespace Symenex.DocumentAnalysis.AddIn.UI.ViewModels.Settings
{
  public abstract class SettingsMenuItemViewModel : BaseViewModel
  {
    /// <summary>
    /// Null until a subclass's GetContent first creates it.
    /// </summary>
    protected SettingsContentViewModel Content;

    protected SettingsMenuItemViewModel( string name )
    {
      Name = name;
    }

    public string Name { get; private set; }
    public string DefaultInputValue { get; protected set; }

    public bool SettingsWereChanged
    {
      // An entry that was never opened reports no changes.
      get { return (Content != null) && Content.HasSavedChanges; }
    }

    public abstract SettingsContentViewModel GetContent();
  }

  public class SettingsMenuItemDefinitionsViewModel : SettingsMenuItemViewModel
  {
    private readonly IAnalysisClientWordUi _api;
    private readonly SettingsResponse _settingsData;

    public SettingsMenuItemDefinitionsViewModel( string name, IAnalysisClientWordUi api, SettingsResponse settingsData )
      : base( name )
    {
      _api = api;
      _settingsData = settingsData;
    }

    public override SettingsContentViewModel GetContent()
    {
      // Lazy creation keeps one page per entry, so edits survive reopening the entry from the
      // menu.
      if ( Content == null )
      {
        Content = new SettingsDefinitionsCategoryViewModel( Name, _api, _settingsData );
      }

      return Content;
    }
  }

}
