/*
 * Models one abbreviation as two trimmed text forms and renders it two ways. DisplayForm puts the
 * short form first, in parentheses. DefinitionForm puts the meaning first, with the short form in
 * parentheses or brackets. FromDisplayForm parses display text back into an instance, so text
 * built by DisplayForm round-trips through it.
 */
using Symenex.DocumentAnalysis.AddIn.UI.WordUtilities;
using Symenex.DocumentAnalysis.Core.Common;
using System.Collections.Generic;

namespace Symenex.DocumentAnalysis.AddIn.UI.Abbreviations
{
	// Carries data describing an abbreviation.
	public class Abbreviation
	{
		// The abbreviation being defined.  Could be "WHO", for example.
		public WordText AbbreviationForm { get; set; }

		// The meaning of the abbreviation.  Could be "World Health Organization", for example.
		public WordText DescriptionForm { get; set; }

		// The delimiters used in the definition form
		private char _startDelimiter;
		private char _endDelimiter;

		/// <summary>
		/// Null forms are left unset rather than defaulted. The delimiter flag affects only
		/// DefinitionForm, because DisplayForm always uses parentheses.
		/// </summary>
		public Abbreviation(WordText abbreviationForm, WordText descriptionForm = null, bool useBracketDelimiters = false)
		{
			if (abbreviationForm != null)
			{
				AbbreviationForm = abbreviationForm.Trim();
			}

			if(descriptionForm != null)
			{
				DescriptionForm = descriptionForm.Trim();
			}
			_startDelimiter = useBracketDelimiters ? Characters.OpenBracket : Characters.OpenParenthesis;
			_endDelimiter = useBracketDelimiters ? Characters.CloseBracket : Characters.CloseParenthesis;
		}

		/// <summary>
		/// Parses text such as "(WHO) World Health Organization": the first parenthesized group
		/// becomes AbbreviationForm ("WHO") and every other character becomes DescriptionForm,
		/// whose leading space the constructor trims. Returns null when either part is empty, for
		/// example text with no parentheses.
		/// </summary>
		public static Abbreviation FromDisplayForm(
			WordText displayForm
		)
		{
			Abbreviation abbreviation = null;

			var description = new List<WordCharacter>();
			var abbreviationForm = new List<WordCharacter>();
			bool inParen = false;
			int parenLevel = 0;
			foreach (var wordCharacter in displayForm.AsCharacters)
			{
				if (wordCharacter.Character == Characters.OpenParenthesis)
				{
					++parenLevel;
					// An opening parenthesis starts the group only while nothing has been
					// collected for it yet; later ones are kept as ordinary characters on
					// whichever side they fall.
					if (description.Count == 0)
					{
						inParen = true;
					}
					else if (inParen)
					{
						description.Add(wordCharacter);
					}
					else
					{
						abbreviationForm.Add(wordCharacter);
					}
				}
				else if(wordCharacter.Character == Characters.CloseParenthesis)
				{
					--parenLevel;
					if (inParen)
					{
						// parenLevel tracks nesting, so in "(A (B)) text" the inner pair stays
						// inside the group and only the parenthesis that brings the level back to
						// zero ends it.
						if (parenLevel == 0)
						{
							inParen = false;
						}
						else
						{
							description.Add(wordCharacter);
						}
					}
					else
					{
						abbreviationForm.Add(wordCharacter);
					}
				}
				else if (inParen)
				{
					description.Add(wordCharacter);
				}
				else
				{
					abbreviationForm.Add(wordCharacter);
				}
			}
			if ((description.Count > 0) && (abbreviationForm.Count > 0))
			{
				var descriptionText = new WordText(description);
				var abbreviationText = new WordText(abbreviationForm);
				abbreviation = new Abbreviation(descriptionText, abbreviationText);
			}

			return abbreviation;
		}

		// Form of Abbreviation that we'll show the user and add to the document
		public WordText DisplayForm
		{
			get
			{
				// Both forms must be set, because this getter and DefinitionForm read them without
				// a null check.
				var abbreviationForm = AbbreviationForm.AsCharacters;
				var descriptionForm = DescriptionForm.AsCharacters;
				var displayForm = new List<WordCharacter>();
				displayForm.Add(new WordCharacter(Characters.OpenParenthesis));
				displayForm.AddRange(abbreviationForm);
				displayForm.Add(new WordCharacter(Characters.CloseParenthesis));
				displayForm.Add(new WordCharacter(Characters.Space));
				displayForm.AddRange(descriptionForm);

				return new WordText(displayForm);
			}
		}

		/// <summary>
		/// Produces, for example, "World Health Organization (WHO)", or "World Health Organization
		/// [WHO]" when built with bracket delimiters.
		/// </summary>
		public WordText DefinitionForm
		{
			get
			{
				var abbreviationForm = AbbreviationForm.AsCharacters;
				var descriptionForm = DescriptionForm.AsCharacters;
				var definitionForm = new List<WordCharacter>();
				definitionForm.AddRange(descriptionForm);
				definitionForm.Add(new WordCharacter(Characters.Space));
				definitionForm.Add(new WordCharacter(_startDelimiter));
				definitionForm.AddRange(abbreviationForm);
				definitionForm.Add(new WordCharacter(_endDelimiter));

				return new WordText(definitionForm);
			}
		}

		public override string ToString()
		{
			return DisplayForm.Text;
		}
	}
}
