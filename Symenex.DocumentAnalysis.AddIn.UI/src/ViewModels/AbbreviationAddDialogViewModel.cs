namespace Symenex.DocumentAnalysis.AddIn.UI.ViewModels
{
	using System;
	using System.Collections.Generic;
	using Abbreviations;
	using Api;
	using Properties;

	/// <summary>
	/// The view model for the abbreviation add form's window.
	/// </summary>
	public class AbbreviationAddDialogViewModel : WindowViewModel
	{

		/// <summary>
		/// Initializes a new instance of <see cref="AbbreviationAddDialogViewModel"/>
		/// </summary>
		public AbbreviationAddDialogViewModel(IAnalysisClientWordUi api,
		                                      AbbreviationDefinition abbreviationDefinition,
		                                      List<AbbreviationDefinition> existingAbbreviations,
		                                      bool isEditMode = false)
		{
			// The form does the validation and saving; this dialog only relays its events and
			// closes the window.
			Form = new AbbreviationAddFormViewModel(api, abbreviationDefinition, existingAbbreviations, isEditMode);

			Form.Save += FormOnSave;
			Form.Saved += FormOnSaved;
			Form.CancelClicked += FormOnCancelClicked;

			// The title depends only on the mode chosen at construction; it cannot change later.
			Title = isEditMode ? Resources.AbbreviationEditDialogTitle : Resources.AbbreviationAddDialogTitle;
		}

		/// <summary>
		/// The dialog title.
		/// </summary>
		public string Title { get; }

		/// <summary>
		/// The form view model.
		/// </summary>
		public AbbreviationAddFormViewModel Form { get; set; }

		/// <summary>
		/// Occurs when formVM Save command is explicitly called.
		/// </summary>
		public event EventHandler<AbbreviationDefinition> Save;
		
		/// <summary>
		/// Re-raised with this dialog as sender so callers can persist the definition before the
		/// form reports Saved.
		/// </summary>
		private void FormOnSave(object sender, AbbreviationDefinition abbreviationDefinition)
		{
			var handler = Save;
			if(handler != null)
			{
				handler(this, abbreviationDefinition);
			}
		}

		/// <summary>
		/// Closing waits for Saved, which the form raises about half a second after saving so the
		/// saved text stays visible.
		/// </summary>
		private void FormOnSaved(object sender, AbbreviationDefinition abbreviationDefinition)
		{
			RequestClose();
		}

		private void FormOnCancelClicked(object sender, EventArgs eventArgs)
		{
			RequestClose();
		}
	}
}
