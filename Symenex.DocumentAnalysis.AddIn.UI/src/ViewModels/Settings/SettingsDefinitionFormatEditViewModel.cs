/*
 * Edits one defined-term format row inside the definitions settings category and saves the whole
 * category to the analysis client whenever a valid change is made. ApiEntity converts in both
 * directions through the two mappers: setting it copies an entity onto the row, and reading it
 * writes the row back into the held entity. Each setter for a stored format field raises change
 * notification, rebuilds the preview where the shown text depends on it, and calls TryToSave,
 * which does nothing until UILoaded has been called. The parent category owns the list of rows,
 * and each row reads that list for saving, deletion, accordion collapse and the uniqueness check.
 */
using Microsoft.Practices.EnterpriseLibrary.Common.Utility;
using Microsoft.Practices.EnterpriseLibrary.Validation;
using Microsoft.Practices.EnterpriseLibrary.Validation.Validators;
using Symenex.DocumentAnalysis.AddIn.UI.Api;
using Symenex.DocumentAnalysis.AddIn.UI.Mappers;
using Symenex.DocumentAnalysis.AddIn.UI.Properties;
using Symenex.DocumentAnalysis.AnalysisClient.Data.Settings;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Input;
using System.Windows.Threading;

namespace Symenex.DocumentAnalysis.AddIn.UI.ViewModels.Settings
{
    /// <summary>
    /// HasSelfValidation makes Enterprise Library run the SelfValidation methods below. The two
    /// without a Ruleset belong to the default ruleset, and the two named ones run only when
    /// validation is asked for "PrecedingField" or "FollowingField".
    /// </summary>
    [HasSelfValidation]
    public class SettingsDefinitionFormatEditViewModel : ValidatedViewModel
    {
        private readonly IAnalysisClientWordUi _api;

        private readonly IMapper<DefinedTermSetting, SettingsDefinitionFormatEditViewModel> _mapper =
            new ApiDefinitionFormatToDefinitionFormatEditViewModelMapper();

        private readonly IMapper<SettingsDefinitionFormatEditViewModel, DefinedTermSetting> _mapperBack =
            new DefinitionFormatEditViewModelToApiDefinitionFormatMapper();

        /// <summary>
        /// Captured in the constructor so the timer thread started by TryToSave can post the
        /// clearing of SaveText back to the thread that created the row.
        /// </summary>
        private readonly Dispatcher _dispatcher;

        /// <summary>
        /// Owner of the shared Formats list, used as the source of all rows to save, to collapse
        /// and to compare for uniqueness.
        /// </summary>
        private readonly SettingsDefinitionsCategoryViewModel _parentCategory;

        private DefinedTermSetting _apiEntity;

        private bool _bold;

        private DefinitionFormatBrackets _brackets;

        private DefinitionFormatCapitalization _capitalization;

        private string _followingTextToAdd;

        private bool _isExpanded;

        private bool _isRemoving;

        /// <summary>
        /// Stays false until UILoaded, so the setter calls made by the mapper while the constructor
        /// loads the entity do not trigger a save.
        /// </summary>
        private bool _isUILoaded;

        private bool _italic;

        private string _precedingTextToAdd;

        private SettingsDefinitionFormatPreviewViewModel _preview;

        private DefinitionFormatQuotes _quotes;

        private string _saveText;

        private bool _underline;

        private SettingsDefinitionFormatEditViewModel(DefinedTermSetting apiEntity,
            SettingsDefinitionsCategoryViewModel parentCategory, IAnalysisClientWordUi api)
        {
            // The collections and the First default are set before ApiEntity so the mapper has
            // collections to fill, and Capitalization keeps First unless the mapper assigns
            // another value.
            Preceding = new ObservableCollection<string>();
            Following = new ObservableCollection<string>();
            Capitalization = DefinitionFormatCapitalization.First;
            ApiEntity = apiEntity;
            _parentCategory = parentCategory;
            _api = api;
            _dispatcher = Dispatcher.CurrentDispatcher;
            // Built after mapping so the first preview reflects the loaded entity.
            UpdatePreview();
            AddPrecedingCommand = new DelegateCommand(AddPreceding);
            AddFollowingCommand = new DelegateCommand(AddFollowing);
            DeleteCommand = new DelegateCommand(Delete);
            DeletePrecedingCommand = new DelegateCommand<string>(DeletePreceding);
            DeleteFollowingCommand = new DelegateCommand<string>(DeleteFollowing);
        }

        public DefinedTermSetting ApiEntity
        {
            get
            {
                // Writes the row's current state into the held entity before returning it, so
                // every read, including the per-row reads in TryToSave and Delete, carries the
                // latest edits.
                _mapperBack.Map(this, ref _apiEntity);
                return _apiEntity;
            }
            set
            {
                _apiEntity = value;
                // A local is needed because this cannot be passed by ref to the mapper.
                var viewModel = this;
                _mapper.Map(_apiEntity, ref viewModel);
            }
        }

        public int Id { get; set; }
        public bool IsNew { get; set; }

        public ICommand AddPrecedingCommand { get; private set; }
        public ICommand AddFollowingCommand { get; private set; }
        public ICommand DeleteCommand { get; private set; }
        public ICommand DeletePrecedingCommand { get; private set; }
        public ICommand DeleteFollowingCommand { get; private set; }

        public string QuotesLabel
        {
            get { return Resources.SettingsDefinitionsQuotesLabel; }
        }

        public string BracketsLabel
        {
            get { return Resources.SettingsDefinitionsBracketsLabel; }
        }

        public string FormattingLabel
        {
            get { return Resources.SettingsDefinitionsFormattingLabel; }
        }

        public string CapitalizationLabel
        {
            get { return Resources.SettingsDefinitionsCapitalizationLabel; }
        }

        public string PrecedingLabel
        {
            get { return Resources.SettingsDefinitionsPrecedingLabel; }
        }

        public string FollowingLabel
        {
            get { return Resources.SettingsDefinitionsFollowingLabel; }
        }

        public string AddButtonText
        {
            get { return Resources.SettingsDefinitionsAddButtonText; }
        }

        public string DeleteButtonText
        {
            get { return Resources.SettingsTermDeleteButtonText; }
        }

        public SettingsDefinitionFormatPreviewViewModel Preview
        {
            get { return _preview; }
            set
            {
                // The first assignment, while _preview is still null, always notifies; later ones
                // notify only when the value differs.
                if (_preview != null && _preview.Equals(value))
                {
                    return;
                }
                _preview = value;
                OnPropertyChanged("Preview");
            }
        }

        public ObservableCollection<string> Following { get; set; }
        public ObservableCollection<string> Preceding { get; set; }

        public DefinitionFormatCapitalization Capitalization
        {
            get { return _capitalization; }
            set
            {
                if (_capitalization == value)
                {
                    return;
                }
                _capitalization = value;
                OnPropertyChanged("Capitalization");
                TryToSave();
            }
        }

        public bool Underline
        {
            get { return _underline; }
            set
            {
                if (_underline == value)
                {
                    return;
                }
                _underline = value;
                OnPropertyChanged("Underline");
                TryToSave();
            }
        }

        public bool Italic
        {
            get { return _italic; }
            set
            {
                if (_italic == value)
                {
                    return;
                }
                _italic = value;
                OnPropertyChanged("Italic");
                TryToSave();
            }
        }

        public bool Bold
        {
            get { return _bold; }
            set
            {
                if (_bold == value)
                {
                    return;
                }
                _bold = value;
                OnPropertyChanged("Bold");
                TryToSave();
            }
        }

        public DefinitionFormatBrackets Brackets
        {
            get { return _brackets; }
            set
            {
                if (_brackets == value)
                {
                    return;
                }
                _brackets = value;
                OnPropertyChanged("Brackets");
                // Quotes, brackets and the two text lists are the only edits that rebuild the
                // preview; the other style setters only notify and save.
                UpdatePreview();
                TryToSave();
            }
        }

        public DefinitionFormatQuotes Quotes
        {
            get { return _quotes; }
            set
            {
                if (_quotes == value)
                {
                    return;
                }
                _quotes = value;
                OnPropertyChanged("Quotes");
                UpdatePreview();
                TryToSave();
            }
        }

        /// <summary>
        /// Input box text for the next preceding entry; changing it does not save, and AddPreceding
        /// validates it before use.
        /// </summary>
        public string PrecedingTextToAdd
        {
            get { return _precedingTextToAdd; }
            set
            {
                if (value == _precedingTextToAdd)
                {
                    return;
                }
                _precedingTextToAdd = value;
                OnPropertyChanged("PrecedingTextToAdd");
            }
        }

        public string FollowingTextToAdd
        {
            get { return _followingTextToAdd; }
            set
            {
                if (value == _followingTextToAdd)
                {
                    return;
                }
                _followingTextToAdd = value;
                OnPropertyChanged("FollowingTextToAdd");
            }
        }

        public string SaveText
        {
            get { return _saveText; }
            set
            {
                if (value == _saveText)
                {
                    return;
                }
                _saveText = value;
                OnPropertyChanged("SaveText");
            }
        }

        public bool IsExpanded
        {
            get { return _isExpanded; }
            set
            {
                if (value == _isExpanded)
                {
                    return;
                }
                _isExpanded = value;
                OnPropertyChanged("IsExpanded");
                // Expanding works like an accordion: every other row in the category is collapsed
                // and this row is validated at once. Collapsing does neither, so the Collapse
                // calls on other rows do not cascade.
                if (_isExpanded)
                {
                    CollapseOtherRows();
                    Validate();
                }
            }
        }

        public bool IsRemoving
        {
            get { return _isRemoving; }
            set
            {
                if (value == _isRemoving)
                {
                    return;
                }
                _isRemoving = value;
                OnPropertyChanged("IsRemoving");
            }
        }

        /// <summary>
        /// Builds a row for a fresh entity; IsNew stays true until the first successful save, and
        /// Delete depends on it.
        /// </summary>
        public static SettingsDefinitionFormatEditViewModel CreateNew(
            SettingsDefinitionsCategoryViewModel parentCategory, IAnalysisClientWordUi api)
        {
            return new SettingsDefinitionFormatEditViewModel(new DefinedTermSetting(), parentCategory, api)
            {
                IsNew = true
            };
        }

        public static SettingsDefinitionFormatEditViewModel CreateFromApiEntity(DefinedTermSetting apiEntity,
            SettingsDefinitionsCategoryViewModel parentCategory, IAnalysisClientWordUi api)
        {
            return new SettingsDefinitionFormatEditViewModel(apiEntity, parentCategory, api);
        }

        public void UILoaded()
        {
            _isUILoaded = true;
        }

        /// <summary>
        /// Flattens all format fields into one comma-joined string that ValidateUniqueness compares
        /// between rows. For example Bold on, Italic and Underline off, Capitalization First,
        /// Quotes Double, Brackets None, Preceding holding "the" and an empty Following give
        /// True,False,False,First,Double,None,the, with a trailing comma for the empty list.
        /// </summary>
        public override string ToString()
        {
            return string.Join(",",
                Bold, Italic, Underline, Capitalization, Quotes, Brackets, string.Join(",", Preceding),
                string.Join(",", Following));
        }

        private void DeletePreceding(string text)
        {
            // Remove drops only the first equal string, so if the same text was added twice one
            // copy remains.
            Preceding.Remove(text);
            UpdatePreview();
            TryToSave();
        }

        private void DeleteFollowing(string text)
        {
            Following.Remove(text);
            UpdatePreview();
            TryToSave();
        }

        private async void Delete()
        {
            // A saved row is deleted by saving the category list without it, and the row leaves
            // the collection only if that save succeeds. IsRemoving stays true for the duration of
            // the call.
            if (!IsNew)
            {
                IsRemoving = true;
                // Works on a copy so Formats is not changed before the save result is known.
                var formats = _parentCategory.Formats.ToList();
                formats.Remove(this);
                var formatsApiEntities =
                    formats.Select(x => x.ApiEntity).ToList();
                if (await _api.SettingsSaveDefinitionFormats(formatsApiEntities))
                {
                    _parentCategory.RemoveFormatFromCollection(this);
                    _parentCategory.SettingsHasChanged();
                }
                IsRemoving = false;
            }
            else
            {
                // A row that has never saved successfully exists only locally, so it is dropped
                // without calling the API.
                _parentCategory.RemoveFormatFromCollection(this);
            }
        }

        /// <summary>
        /// Saves the whole category, not just this row: after validation every row's ApiEntity is
        /// read and sent in one call. SaveText goes from empty to the saving text to the saved text
        /// and clears one second after success; on failure it is cleared and IsNew and the parent's
        /// change flag stay as they were.
        /// </summary>
        public async void TryToSave()
        {
            if (!_isUILoaded)
            {
                return;
            }
            SaveText = string.Empty;
            // The short delay yields so the view can render the cleared SaveText before validation
            // and the save begin.
            await UpdateUiInstantly();

            // Nothing is sent while this row fails the default ruleset.
            if (Validate())
            {
                var formatsApiEntities = _parentCategory.Formats.Select(x => x.ApiEntity).ToList();
                SaveText = Resources.SettingsEditSavingText;
                if (!await _api.SettingsSaveDefinitionFormats(formatsApiEntities))
                {
                    SaveText = string.Empty;
                    return;
                }
                IsNew = false;
                _parentCategory.SettingsHasChanged();
                SaveText = Resources.SettingsEditSavedText;
                // A background thread waits one second and then posts the clear to the captured
                // dispatcher, so the clear runs on the thread that created the row.
                new Thread(() =>
                {
                    Thread.Sleep(1000);
                    _dispatcher.BeginInvoke(new Action(() => { SaveText = string.Empty; }));
                }).Start();
            }
        }

        private Task UpdateUiInstantly()
        {
            return Task.Delay(TimeSpan.FromMilliseconds(10));
        }

        private void AddPreceding()
        {
            // Adds the typed text only if it passes the PrecedingField ruleset, that is, it is
            // neither null nor empty; the input is cleared after the add and before the save.
            if (Validate("PrecedingField"))
            {
                Preceding.Add(PrecedingTextToAdd);
                UpdatePreview();
                PrecedingTextToAdd = string.Empty;
                TryToSave();
            }
        }

        private void AddFollowing()
        {
            // Same flow as AddPreceding, checked by the FollowingField ruleset.
            if (Validate("FollowingField"))
            {
                Following.Add(FollowingTextToAdd);
                UpdatePreview();
                FollowingTextToAdd = string.Empty;
                TryToSave();
            }
        }

        private void UpdatePreview()
        {
            // A new preview instance is assigned each time so the Preview property changes and
            // bound views re-read the computed strings.
            Preview = new SettingsDefinitionFormatPreviewViewModel(this);
        }

        private void CollapseOtherRows()
        {
            // ForEach is the Enterprise Library enumerable extension; the Equals check keeps the
            // calling row expanded.
            _parentCategory.Formats.ForEach(x =>
            {
                if (!x.Equals(this))
                {
                    x.Collapse();
                }
            });
        }

        private void Collapse()
        {
            IsExpanded = false;
        }

        [SelfValidation(Ruleset = "PrecedingField")]
        private void ValidateEmptyPrecedingField(ValidationResults results)
        {
            if (string.IsNullOrEmpty(PrecedingTextToAdd))
            {
                results.AddResult(new ValidationResult(
                    Resources.SettingsDefinitionsPrecedingFollowingValidationMessageEmptyInput, this, null, null, null));
            }
        }

        [SelfValidation(Ruleset = "FollowingField")]
        private void ValidateEmptyFollowingField(ValidationResults results)
        {
            if (string.IsNullOrEmpty(FollowingTextToAdd))
            {
                results.AddResult(new ValidationResult(
                    Resources.SettingsDefinitionsPrecedingFollowingValidationMessageEmptyInput, this, null, null, null));
            }
        }

        /// <summary>
        /// Rejects a format with no visible effect: no quotes, no brackets, no bold, italic or
        /// underline, and no preceding or following text. Capitalization is not counted, so a
        /// format that only sets capitalization is rejected.
        /// </summary>
        [SelfValidation]
        private void ValidateEmptyFormat(ValidationResults results)
        {
            if (Quotes == DefinitionFormatQuotes.None &&
                Brackets == DefinitionFormatBrackets.None &&
                !Bold &&
                !Italic &&
                !Underline &&
                !Preceding.Any() &&
                !Following.Any())
            {
                results.AddResult(new ValidationResult(
                    Resources.SettingsDefinitionsValidationMessageEmptyFormat, this, null, null, null));
            }
        }

        /// <summary>
        /// Fails when another row in the category has the same ToString text. Both rows then report
        /// the error, since each finds the other.
        /// </summary>
        [SelfValidation]
        private void ValidateUniqueness(ValidationResults results)
        {
            if (_parentCategory.Formats.Any(x => !x.Equals(this) && x.ToString() == ToString()))
            {
                results.AddResult(new ValidationResult(
                    Resources.SettingsDefinitionsValidationMessageUniqueness, this, null, null, null));
            }
        }
    }
}
