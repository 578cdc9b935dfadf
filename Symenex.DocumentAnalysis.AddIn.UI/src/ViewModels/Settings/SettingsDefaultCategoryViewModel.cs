/*
 * Settings page for a single dictionary category. The constructor picks the entries of the given
 * SettingsResponse whose category matches this page's name and wraps each one as an editable term
 * row. Terms and DictionaryEntries change together whenever a term is added or removed. The
 * allowed edit actions decide which status buttons show and the starting status of new terms.
 * Child rows call SettingsHasChanged after a successful server save or delete, which is how
 * HasSavedChanges becomes true.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;
using Symenex.DocumentAnalysis.AddIn.UI.Api;
using Symenex.DocumentAnalysis.AddIn.UI.Properties;
using Symenex.DocumentAnalysis.AnalysisClient.Data.Settings;

namespace Symenex.DocumentAnalysis.AddIn.UI.ViewModels.Settings
{
  public class SettingsDefaultCategoryViewModel : SettingsContentViewModel
  {
    private readonly IAnalysisClientWordUi _api;
    private readonly SettingsResponse _settingsData;
    private readonly SettingsTermEditActions _termEditActions;

    /// <summary>
    /// The defaultInputValue given here becomes the starting text of rows created by New.
    /// </summary>
    public SettingsDefaultCategoryViewModel( string name, IAnalysisClientWordUi api, SettingsResponse settingsData, SettingsTermEditActions termEditActions, string defaultInputValue )
    {
      Name = name;

      _settingsData = settingsData;
      _api = api;
      _termEditActions = termEditActions;

      DefaultInputValue = defaultInputValue;

      List<SettingsTermEditViewModel> terms = new List<SettingsTermEditViewModel>();

      // Category matching ignores case through ToLower, so an entry in "Names" appears on a page
      // called "names".
      foreach ( DictionarySetting term in settingsData.DictionaryEntries.Where(x => x.Category.ToLower() == name.ToLower()) )
      {
        SettingsTermEditViewModel termVm = SettingsTermEditViewModel.CreateFromApiEntity( term, this, _api );
        terms.Add( termVm );
      }

      Terms = new System.Collections.ObjectModel.ObservableCollection<SettingsTermEditViewModel>( terms );

      // All enables both actions, OnlyIgnore and OnlyRecognize enable one each, and any other
      // value enables neither.
      CanIgnore = _termEditActions == SettingsTermEditActions.All ||
                  _termEditActions == SettingsTermEditActions.OnlyIgnore;
      CanRecognize = _termEditActions == SettingsTermEditActions.All ||
                     _termEditActions == SettingsTermEditActions.OnlyRecognize;

      NewCommand = new DelegateCommand( New );
    }

    /// <summary>
    /// Set only by SettingsHasChanged, and never reset to false here.
    /// </summary>
    public override bool HasSavedChanges { get; protected set; }

    public bool CanRecognize { get; set; }
    public bool CanIgnore { get; set; }

    public string Name { get; private set; }

    public System.Collections.ObjectModel.ObservableCollection<SettingsTermEditViewModel> Terms { get; set; }

    public ICommand NewCommand { get; private set; }

    public string NewButtonText => Resources.SettingsTermNewButtonText;

    /// <summary>
    /// Keeps the UI list and the settings data in step. The ApiEntity getter first writes the row's
    /// current Id, text and status into the entity it returns.
    /// </summary>
    public void RemoveTermFromCollection( SettingsTermEditViewModel term )
    {
      Terms.Remove( term );
      _settingsData.DictionaryEntries.Remove( term.ApiEntity );
    }

    /// <summary>
    /// Called by child rows once the server has accepted a save or removal.
    /// </summary>
    public void SettingsHasChanged()
    {
      HasSavedChanges = true;
    }

    #region Command Methods

    /// <summary>
    /// The new row is added before it is expanded, so expanding it collapses every other row and
    /// validates it against siblings that already include it. Only then is its entity added to the
    /// settings data.
    /// </summary>
    private void New()
    {
      SettingsTermEditViewModel termVm = SettingsTermEditViewModel.CreateNew( this, _api, _termEditActions, DefaultInputValue );
      Terms.Add( termVm );
      termVm.IsExpanded = true;
      _settingsData.DictionaryEntries.Add( termVm.ApiEntity );
    }

    #endregion
  }
}
