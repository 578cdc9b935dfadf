/*
 * Edits one dictionary term in a category. It wraps a DictionarySetting and exposes the term's
 * text and its ignored or recognized status. A save is attempted whenever the text changes or a
 * status button is pressed, and the API is called only if validation passes. Delete removes a
 * saved term through the API first and a new term only locally. Rows come from CreateNew (unsaved,
 * IsNew set) or CreateFromApiEntity, and expanding one row collapses the others in the parent
 * category. Validation requires text that is non-empty and unique among the parent's terms.
 */
using System.Threading.Tasks;
using System.Windows.Input;
using System.Windows.Threading;
using Microsoft.Practices.EnterpriseLibrary.Common.Utility;
using Symenex.DocumentAnalysis.AddIn.UI.Api;
using Symenex.DocumentAnalysis.AddIn.UI.Properties;
using Symenex.DocumentAnalysis.AnalysisClient.Data.Settings;
using Microsoft.Practices.EnterpriseLibrary.Validation.Validators;
using System;
using System.Linq;
using System.Threading;

namespace Symenex.DocumentAnalysis.AddIn.UI.ViewModels.Settings
{
  /// <summary>
  /// Makes the Enterprise Library validator run the [SelfValidation] methods at the end of this
  /// class.
  /// </summary>
  [HasSelfValidation]
  public class SettingsTermEditViewModel : ValidatedViewModel
  {

    private readonly IAnalysisClientWordUi _api;
    /// <summary>
    /// Captured on the constructing thread so the background timer in TryToSave can clear SaveText
    /// back on that thread.
    /// </summary>
    private readonly Dispatcher _dispatcher;
    private readonly SettingsDefaultCategoryViewModel _parentCategory;
    private DictionarySetting _apiEntity;
    private bool _isExpanded;
    private bool _isIgnored;
    private bool _isRemoving;
    private string _saveText;
    private string _text = string.Empty;

    private SettingsTermEditViewModel( DictionarySetting apiEntity, SettingsDefaultCategoryViewModel parentCategory, IAnalysisClientWordUi api, string defaultInputValue = "" )
    {
      // New rows keep this default text, because their entity's ResourceName is empty and the
      // ApiEntity setter then leaves _text alone. Loaded rows with a name get it replaced by that
      // name.
      Text = defaultInputValue;

      ApiEntity = apiEntity;
      _parentCategory = parentCategory;
      _api = api;
      _dispatcher = Dispatcher.CurrentDispatcher;
      RecognizeCommand = new DelegateCommand( Recognize );
      IgnoreCommand = new DelegateCommand( Ignore );
      DeleteCommand = new DelegateCommand( Delete );
    }

    /// <summary>
    /// Reading this property writes the current Id, text and status into the wrapped entity before
    /// returning it, so every API call and collection removal sees the row's present state.
    /// </summary>
    public DictionarySetting ApiEntity
    {
      get
      {
        _apiEntity.Id = Id;
        _apiEntity.ResourceName = Text;
        // An ignored row is stored as "Remove" and a recognized one as "Add".
        _apiEntity.ResourceType = IsIgnored ? "Remove" : "Add";
        return _apiEntity;
      }

      set
      {
        _apiEntity = value;
        Id = _apiEntity.Id;
        if ( !string.IsNullOrEmpty( _apiEntity.ResourceName ) )
        {
          // Writes the field directly, so loading raises no change notification and starts no
          // save.
          _text = _apiEntity.ResourceName;
        }

        // Any ResourceType other than "Remove", including null, counts as recognized.
        IsIgnored = _apiEntity.ResourceType == "Remove";
      }
    }

    public int Id { get; set; }

    public bool IsNew { get; set; }

    #region CommandPropreties
    public ICommand RecognizeCommand { get; private set; }

    public ICommand IgnoreCommand { get; private set; }

    public ICommand DeleteCommand { get; private set; }
    #endregion

    #region Properties
    public string HintText => Resources.SettingsTermEditTextBoxHint;

    public string DeleteButtonText => Resources.SettingsTermDeleteButtonText;

    public string IgnoreButtonText => Resources.SettingsTermIgnoreButtonText;

    public string RecognizeButtonText => Resources.SettingsTermRecognizeButtonText;

    /// <summary>
    /// Derived from _isIgnored; the IsIgnored setter raises change notification for both
    /// properties.
    /// </summary>
    public string IgnoreStatusText => _isIgnored ? Resources.SettingsTermIgnoredText : Resources.SettingsTermRecognizedText;

    public bool IsIgnored
    {
      get { return _isIgnored; }
      set
      {
        if ( value == _isIgnored )
        {
          return;
        }
        _isIgnored = value;
        OnPropertyChanged( nameof(IsIgnored) );
        OnPropertyChanged( nameof(IgnoreStatusText) );
      }
    }

    public string Text
    {
      get { return _text; }
      set
      {
        if ( value == _text )
        {
          return;
        }
        _text = value;
        OnPropertyChanged( nameof(Text) );
        // Each real text change, however small, starts an asynchronous save attempt.
        TryToSave();
      }
    }

    public string SaveText
    {
      get { return _saveText; }
      set
      {
        if ( value == _saveText )
        {
          return;
        }
        _saveText = value;
        OnPropertyChanged( nameof(SaveText) );
      }
    }

    public bool IsExpanded
    {
      get { return _isExpanded; }
      set
      {
        if ( value == _isExpanded )
        {
          return;
        }

        _isExpanded = value;
        OnPropertyChanged( nameof(IsExpanded) );

        // Only expanding runs this. Collapsing siblings sets their IsExpanded to false, which
        // skips this branch, so there is no recursion, and the expanded row is revalidated.
        if ( _isExpanded )
        {
          CollapseOtherRows();
          Validate( "" );
        }
      }
    }

    public bool IsRemoving
    {
      get { return _isRemoving; }
      set
      {
        if ( value == _isRemoving )
        {
          return;
        }

        _isRemoving = value;
        OnPropertyChanged( nameof(IsRemoving) );
      }
    }
    #endregion

    public static SettingsTermEditViewModel CreateNew( SettingsDefaultCategoryViewModel parentCategory, IAnalysisClientWordUi api, SettingsTermEditActions editActions, string defaultInputValue = "" )
    {
      // New entities start as "Add" only under OnlyRecognize, so All and OnlyIgnore begin as
      // ignored.
      SettingsTermEditViewModel term = new SettingsTermEditViewModel( 
        new DictionarySetting()
        {
          Category = parentCategory.Name,
          ResourceName = string.Empty,
          ResourceType = editActions == SettingsTermEditActions.OnlyRecognize ? "Add" : "Remove"
        }, parentCategory, api, defaultInputValue );
      term.IsNew = true;

      return term;
    }

    public static SettingsTermEditViewModel CreateFromApiEntity( DictionarySetting apiEntity, SettingsDefaultCategoryViewModel parentCategory, IAnalysisClientWordUi api )
    {
      return new SettingsTermEditViewModel( apiEntity, parentCategory, api);
    }

    private void CollapseOtherRows()
    {
      _parentCategory.Terms.ForEach( x =>
      {
        // Skips this row so it stays expanded.
        if ( !x.Equals( this ) )
        {
          x.Collapse();
        }
      } );
    }

    private void Collapse()
    {
      IsExpanded = false;
    }

    #region CommandMethods
    private async void Delete()
    {
      // A saved term is removed from the collections only after the server confirms; IsRemoving
      // marks the wait and is cleared whatever the result.
      if ( !IsNew )
      {
        IsRemoving = true;
        if ( await _api.SettingsRemoveTerm( ApiEntity ) )
        {
          _parentCategory.RemoveTermFromCollection( this );
          _parentCategory.SettingsHasChanged();
        }

        IsRemoving = false;
        return;
      }

      // A term that has never been saved is only removed locally, with no API call and no change
      // flag on the parent.
      _parentCategory.RemoveTermFromCollection( this );
    }

    /// <summary>
    /// If the status is already recognized, the setter does nothing but the save is still
    /// attempted.
    /// </summary>
    private void Recognize()
    {
      IsIgnored = false;
      TryToSave();
    }

    private void Ignore()
    {
      IsIgnored = true;
      TryToSave();
    }
    #endregion

    #region CommonMethods
    /// <summary>
    /// Clears the status text, waits briefly, then validates; nothing is sent if validation fails.
    /// A non-zero id from the API, such as 42, becomes the row's Id, clears IsNew and marks the
    /// parent changed. A zero leaves the row as it was. The saved message is shown and then cleared
    /// about one second later.
    /// </summary>
    public async void TryToSave()
    {
      SaveText = string.Empty;
      await UpdateUiInstantly();
      if ( Validate( "" ) )
      {
        SaveText = Resources.SettingsEditSavingText;

        int newId = await _api.SettingsSaveTerm( ApiEntity );
        if ( newId != 0 )
        {
          Id = newId;
          IsNew = false;
          _parentCategory.SettingsHasChanged();
        }

        SaveText = Resources.SettingsEditSavedText;
        
        // Sleeping on a separate thread keeps the UI thread free; BeginInvoke moves the property
        // change back onto the dispatcher's thread.
        Thread thread = new Thread( () => 
        {
          Thread.Sleep(1000);
          _dispatcher.BeginInvoke( (Action)( () => SaveText = string.Empty ) );
        });

        thread.Start();
      }
    }

    private Task UpdateUiInstantly()
    {
      // The 10 ms await yields so pending UI work, such as showing the cleared SaveText, can run
      // before validation.
      return Task.Delay( TimeSpan.FromMilliseconds( 10 ) );
    }
    #endregion

    #region  Validations
    [SelfValidation]
    private void ValidateEmptyText( Microsoft.Practices.EnterpriseLibrary.Validation.ValidationResults results )
    {
      // Null or empty text fails validation, so a row with blank text is never sent to the API.
      if ( string.IsNullOrEmpty(Text) )
      {
        results.AddResult( new Microsoft.Practices.EnterpriseLibrary.Validation.ValidationResult( Resources.SettingsTermEditValidationMessageEmptyInput, this, null, null, null ) );
      }
    }

    [SelfValidation]
    private void ValidateUniqueness( Microsoft.Practices.EnterpriseLibrary.Validation.ValidationResults results )
    {
      // Compares exact, case-sensitive text with every other row in the parent, so "Acme" and
      // "acme" may coexist but two "Acme" rows both fail.
      if ( _parentCategory.Terms.Any( x => !x.Equals(this) && x.Text == Text ) )
      {
        results.AddResult( new Microsoft.Practices.EnterpriseLibrary.Validation.ValidationResult( Resources.SettingsTermEditValidationMessageUniqueness, this, null, null, null ) );
      }
    }
    #endregion
  }
}
