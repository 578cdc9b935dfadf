namespace Symenex.DocumentAnalysis.AddIn.UI.ViewModels
{
	using System;
	using System.Collections.Generic;
	using System.Threading;
	using System.Threading.Tasks;
	using System.Windows.Input;
	using System.Windows.Threading;
	using Abbreviations;
	using Api;
	using Core.Common;
	using Microsoft.Practices.EnterpriseLibrary.Validation;
	using Microsoft.Practices.EnterpriseLibrary.Validation.Validators;
	using Properties;
	using WordUtilities;

	/// <summary>
	/// The view model for the form used to add new or edit existing abbreviations.
	/// </summary>
	[HasSelfValidation]
	public class AbbreviationAddFormViewModel : ValidatedViewModel
	{

		private readonly AbbreviationDefinition _abbrDefinition;
		private readonly IAnalysisClientWordUi _api;
		private readonly Dispatcher _dispatcher;
		private readonly List<AbbreviationDefinition> _existingAbbreviations;
		private string _abbreviationRuns;
		private string _descriptionRuns;
		private bool _isAlwaysAbbreviate;
		private bool _isAlwaysExpand;
		private bool _isIncludeInLoa;
		private string _saveText;

		/// <summary>
		/// Initializes a new instance of the <see cref="AbbreviationAddFormViewModel"/>
		/// </summary>
		public AbbreviationAddFormViewModel(IAnalysisClientWordUi api,
											AbbreviationDefinition abbrDefinition,
		                                    List<AbbreviationDefinition> existingAbbreviations,
											bool isEditMode = false)
		{
			// Fields are filled through the setters, so a null form text becomes an empty string.
			AbbreviationRuns = abbrDefinition.Abbreviation.AbbreviationForm.AsRuns;
			DescriptionRuns = abbrDefinition.Abbreviation.DescriptionForm.AsRuns;
			IsIncludeInLoa = (abbrDefinition.LoaRule == ELoaRule.Include);
			// Set through ExpandRule so the two checkboxes start mutually exclusive.
			ExpandRule = abbrDefinition.ExpandRule;
			IsEditMode = isEditMode;

			_api = api;
			_abbrDefinition = abbrDefinition;
			_existingAbbreviations = existingAbbreviations;
			// Captured here so the delayed background thread in TryToSave can get back to the UI
			// thread.
			_dispatcher = Dispatcher.CurrentDispatcher;

			OkCommand = new DelegateCommand(OnOkClicked);
			CancelCommand = new DelegateCommand(OnCancelClicked);
		}

		/// <summary>
		/// A flag indicating which mode the form is set to: add or edit.
		/// </summary>
		public bool IsEditMode { get; }


		#region Commands

		/// <summary>
		/// Command bound to Ok button that saves the abbreviation.
		/// </summary>
		public ICommand OkCommand { get; private set; }

		/// <summary>
		/// Command bound to the Cancel button
		/// </summary>
		public ICommand CancelCommand { get; private set; }
		#endregion Commands

		#region UI Bindable Strings

		/// <summary>
		/// Just a label string.
		/// </summary>
		public string AbbreviationLabel
		{
			get { return Resources.AbbreviationAddFormAbbreviationLabel; }
		}

		/// <summary>
		/// Another label string.
		/// </summary>
		public string DescriptionLabel
		{
			get { return Resources.AbbreviationAddFormDescriptionLabel; }
		}

		/// <summary>
		/// Text of the Ok button.
		/// </summary>
		public string OkButtonText
		{
			get { return Resources.AbbreviationAddFormOkButtonText; }
		}

		/// <summary>
		/// Text of the Cancel button text
		/// </summary>
		public string CancelButtonText
		{
			get { return Resources.AbbreviationAddFormCancelButtonText; }
		}

		/// <summary>
		/// LOA checkbox text.
		/// </summary>
		public string LoaCheckBoxText
		{
			get { return Resources.AbbreviationAddFormLOACheckBoxText; }
		}

		/// <summary>
		/// Always Abbreviate checkbox text.
		/// </summary>
		public string AlwaysAbbreviateCheckBoxText
		{
			get { return Resources.AbbreviationAddFormAlwaysAbbreviateCheckBoxText; }
		}

		/// <summary>
		/// Always Expand checkbox text.
		/// </summary>
		public string AlwaysExpandCheckBoxText
		{
			get { return Resources.AbbreviationAddFormAlwaysExpandCheckBoxText; }
		}

		/// <summary>
		/// Tool tip bound to the Italic button
		/// </summary>
		public string ButtonToolTipItalic
		{
			get { return Resources.FormattingButtonToolTipItalic; }
		}

		/// <summary>
		/// Tool tip bound to the subscript button.
		/// </summary>
		public string ButtonToolTipSubscript
		{
			get { return Resources.FormattingButtonToolTipSubscript; }
		}

		/// <summary>
		/// Tool tip bound to the superscript button.
		/// </summary>
		public string ButtonToolTipSuperscript
		{
			get { return Resources.FormattingButtonToolTipSuperscript; }
		}

		/// <summary>
		/// Tool tip bound to the symbol button
		/// </summary>
		public string ButtonToolTipSymbol
		{
			get { return Resources.FormattingButtonToolTipSymbol; }
		}
		#endregion UI Bindable Strings


		#region UI Bindable Properties
		/// <summary>
		/// The string in the abbreviation control that represents the user-formatted words of the abbreviation.
		/// </summary>
		public string AbbreviationRuns
		{
			get
			{
				return _abbreviationRuns;
			}
			set
			{
				// Null is stored as empty so validation and WordText always receive a string; the
				// change is still announced.
				if (value == null)
				{
					_abbreviationRuns = string.Empty;
				}
				else if (value.Equals(_abbreviationRuns))
				{
					return;
				}
				else
				{
					_abbreviationRuns = value;
				}
				OnPropertyChanged("AbbreviationRuns");
			}
		}

		/// <summary>
		/// The string in the description control that represents the user-formatted words of the description.
		/// </summary>
		public string DescriptionRuns
		{
			get
			{
				return _descriptionRuns;
			}
			set
			{
				// Null is stored as empty, as for AbbreviationRuns.
				if (value == null)
				{
					_descriptionRuns = string.Empty;
				}
				else if (value.Equals(_descriptionRuns))
				{
					return;
				}
				else
				{
					_descriptionRuns = value;
				}
				OnPropertyChanged("DescriptionRuns");
			}
		}

		/// <summary>
		/// Display to user on save
		/// </summary>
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

		/// <summary>
		/// Is include in LOA
		/// </summary>
		public bool IsIncludeInLoa
		{
			get { return _isIncludeInLoa; }
			set
			{
				if (value == _isIncludeInLoa)
				{
					return;
				}
				_isIncludeInLoa = value;
				OnPropertyChanged("IsIncludeInLoa");
			}
		}

		/// <summary>
		/// Is always abbreviate
		/// </summary>
		public bool IsAlwaysAbbreviate
		{
			get { return _isAlwaysAbbreviate; }
			set
			{
				if (value == _isAlwaysAbbreviate)
				{
					return;
				}
				_isAlwaysAbbreviate = value;
				// Always-abbreviate and always-expand exclude each other; setting one clears the
				// other, and the equality guard ends the mutual recursion.
				if (_isAlwaysAbbreviate)
					IsAlwaysExpand = false;
				OnPropertyChanged("IsAlwaysAbbreviate");
			}
		}

		/// <summary>
		/// Is always expand
		/// </summary>
		public bool IsAlwaysExpand
		{
			get { return _isAlwaysExpand; }
			set
			{
				if (value == _isAlwaysExpand)
				{
					return;
				}
				_isAlwaysExpand = value;
				// Clears always-abbreviate; the equality guard in that setter stops the recursion.
				if (_isAlwaysExpand)
					IsAlwaysAbbreviate = false;
				OnPropertyChanged("IsAlwaysExpand");
			}
		}

		/// <summary>
		/// Expand rule
		/// </summary>
		public EExpandRule ExpandRule
		{
			get
			{
				// Abbreviate wins if both were somehow set, though the setters keep them
				// exclusive.
				return IsAlwaysAbbreviate
					? EExpandRule.AlwaysAbbreviate
					: IsAlwaysExpand ? EExpandRule.AlwaysExpand : EExpandRule.Normal;
			}
			set
			{
				// Values outside these three cases leave the checkboxes unchanged.
				switch (value)
				{
					case EExpandRule.Normal:
						IsAlwaysExpand = IsAlwaysAbbreviate = false;
						break;
					case EExpandRule.AlwaysAbbreviate:
						IsAlwaysAbbreviate = true;
						IsAlwaysExpand = false;
						break;
					case EExpandRule.AlwaysExpand:
						IsAlwaysAbbreviate = false;
						IsAlwaysExpand = true;
						break;
				}
			}
		}
		#endregion

		#region Events
		/// <summary>
		/// Represents the event fired just before the AbbreviationDefinition is saved.
		/// </summary>
		public event EventHandler<AbbreviationDefinition> Save;

		/// <summary>
		/// Represents the event fired just after the AbbreviationDefinition is saved.
		/// </summary>
		public event EventHandler<AbbreviationDefinition> Saved;

		/// <summary>
		/// Represents the event fired when the user clicks cancel.
		/// </summary>
		public event EventHandler CancelClicked;
		#endregion Events

		private void OnOkClicked()
		{
			TryToSave();
		}

		/// <summary>
		/// async void because it is started from a command; exceptions here are not observed by the
		/// caller.
		/// </summary>
		private async void TryToSave()
		{
			// Clearing and yielding lets the status text refresh before the slower work runs.
			SaveText = string.Empty;
			await UpdateUiInstantly();
			// The definition is changed before validation, so a failed validation still leaves the
			// edited values in the shared object.
			_abbrDefinition.Abbreviation.AbbreviationForm = new WordText(_abbreviationRuns);
			_abbrDefinition.Abbreviation.DescriptionForm = new WordText(_descriptionRuns);
			_abbrDefinition.LoaRule = IsIncludeInLoa ? ELoaRule.Include : ELoaRule.Omit;
			_abbrDefinition.ExpandRule = ExpandRule;
			// Validation covers the SelfValidation methods below: empty fields and uniqueness.
			if (Validate(""))
			{
				SaveText = Resources.SettingsEditSavingText;
				await UpdateUiInstantly();

				// Save lets the owner persist the definition; the saved text is shown only once
				// handlers return.
				OnSave();
				SaveText = Resources.SettingsEditSavedText;
				await UpdateUiInstantly();

				// The 500 ms pause runs on its own thread so the UI stays responsive, then the
				// dispatcher clears the text and raises Saved, which closes the dialog.
				new Thread(() =>
				{
					Thread.Sleep(500);
					_dispatcher.BeginInvoke(new Action(() =>
					{
						SaveText = string.Empty;
						OnSaved();
					}));
				}).Start();
			}
		}

		private void OnSave()
		{
			var handler = Save;
			if (handler != null)
			{
				handler(this, _abbrDefinition);
			}
		}

		private void OnSaved()
		{
			var handler = Saved;
			if (handler != null)
			{
				handler(this, _abbrDefinition);
			}
		}

	    private void OnCancelClicked()
		{
			FireEvent(CancelClicked);
		}

		/// <summary>
		/// A 10 ms delay yields the UI thread so bindings can render the pending SaveText change.
		/// </summary>
		private Task UpdateUiInstantly()
		{
			return Task.Delay(TimeSpan.FromMilliseconds(10));
		}

		#region Validation

		[SelfValidation]
		private void ValidateEmptyFields(ValidationResults results)
		{
			// An abbreviation or description left empty adds one error.
			if (string.IsNullOrEmpty(_abbreviationRuns) || string.IsNullOrEmpty(_descriptionRuns))
			{
				var result = new ValidationResult(Resources.AbbreviationAddFormValidationEmptyFields, this, null, null, null);
				results.AddResult(result);
			}
		}

		[SelfValidation]
		private void ValidateUniqueness(ValidationResults results)
		{
			// Round-tripping through WordText puts both values in the same run form as the stored
			// definitions before comparing.
			var abbreviation = new WordText(_abbreviationRuns).AsRuns;
			var description = new WordText(_descriptionRuns).AsRuns;

			// if we're in add mode, check for the uniqueness of the new abbreviation and its description
			if ((!IsEditMode && _existingAbbreviations.Exists(x => x.Abbreviation.AbbreviationForm.AsRuns.Equals(abbreviation))))
			{
				var result = new ValidationResult(Resources.AbbreviationAddFormValidationAbbrUniqueness, this, null, null, null);
				results.AddResult(result);
			}
			else if (_existingAbbreviations.Exists(x => x.Abbreviation.DescriptionForm.AsRuns.Equals(description) && !x.Abbreviation.AbbreviationForm.AsRuns.Equals(abbreviation)))
			{
				var result = new ValidationResult(Resources.AbbreviationAddFormValidationDescUniqueness, this, null, null, null);
				results.AddResult(result);
			}
		}
		#endregion

	}
}
