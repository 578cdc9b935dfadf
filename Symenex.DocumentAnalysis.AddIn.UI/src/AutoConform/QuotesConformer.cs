/*
 * Normalizes quote characters in a Word range to the straight or curly style chosen at
 * construction, using Word find-and-replace through the FindExecute delegate. Init must run first:
 * it records the installed interface language and sets Word's AutoFormatAsYouTypeReplaceQuotes
 * option, which then governs the quote style the replacements produce. When the installed language
 * id is in SupportedFrenchLanguageCodes, any « and » in the range are then turned into curly
 * double quotes.
 */
using System;
using System.Collections.Generic;
using Microsoft.Office.Core;
using Microsoft.Office.Interop.Word;
using Symenex.Common;

namespace Symenex.DocumentAnalysis.AddIn.UI.AutoConform
{
	public class QuotesConformer : IConformer
	{
		private int _installedLanguageId;

		private readonly QuotesType _quotesType;
		private readonly FindExecute _findExecute;
		private const char Nbsp = (char)160;

		/// <summary>
		/// Each key is a straight quote mapped to itself and its right curly form; left curly
		/// quotes are not listed.
		/// </summary>
		private static readonly Dictionary<char, HashSet<char>> SingleDoubleQuoteLists =
			new Dictionary<char, HashSet<char>>
			{
				{'\'', new HashSet<char>{'\'',  '’'}},
				{'"',  new HashSet<char>{'"',  '”'}}
			};
		/// <summary>
		/// Left/right curly pairs that ProcessString uses to turn a right quote after a
		/// non-breaking space into the left one, so NBSP+’ becomes NBSP+‘.
		/// </summary>
		private static readonly HashSet<char[]> PairsQuotes =
			new HashSet<char[]>
			{
				new[] {'‘', '’'},
				new[] {'“', '”'}
			};

		private static readonly HashSet<int> SupportedFrenchLanguageCodes = new HashSet<int>
		{
			0xc0c
		};

		public QuotesConformer(QuotesType type, FindExecute findExecute)
		{
			_quotesType = type;
			_findExecute = findExecute;
		}

		public void Init(Range range)
		{
			_installedLanguageId = range.Document.Application.LanguageSettings.get_LanguageID(
				MsoAppLanguageID.msoLanguageIDInstall);

			switch (_quotesType)
			{
				case QuotesType.Straight:
					range.Application.Options.AutoFormatAsYouTypeReplaceQuotes = false;
					break;

				case QuotesType.Curly:
					range.Application.Options.AutoFormatAsYouTypeReplaceQuotes = true;
					break;
			}
		}

		public void ProcessSingleChar(Range range)
		{
			// Only the first character of the range is checked, and it is overwritten with the
			// straight key character.
			foreach (var replaceWith in SingleDoubleQuoteLists.Keys)
			{
				if (SingleDoubleQuoteLists[replaceWith].Contains(range.Text[0]))
				{
					range.Text = replaceWith.ToString();
					CorrectFrenchQuotesIfNeeded(range);
					return;
				}
			}
		}

		public void ProcessString(Range range)
		{
			try
			{
				range.Document.Application.ScreenUpdating = false;

				foreach (var replaceWith in SingleDoubleQuoteLists.Keys)
				{
					if (IsRangeContainsReplacebleChars(range, SingleDoubleQuoteLists[replaceWith]))
					{
						// The search and replacement text are the same straight quote, so the
						// result depends on the quote option set in Init.
						_findExecute(range, replaceWith.ToString(), replaceWith.ToString());
						CorrectFrenchQuotesIfNeeded(range);
					}
				}

				foreach (var quoteChars in PairsQuotes)
				{
					var quoteStringWithNbsp = $"{Nbsp}{quoteChars[1]}";
					if (range.Text.Contains(quoteStringWithNbsp))
					{
						_findExecute(range, quoteStringWithNbsp, $"{Nbsp}{quoteChars[0]}");
						CorrectFrenchQuotesIfNeeded(range);
					}
				}
			}
			finally
			{
				range.Document.Application.ScreenUpdating = true;
			}
		}

		private void CorrectFrenchQuotesIfNeeded(Range range)
		{
			if (SupportedFrenchLanguageCodes.Contains(_installedLanguageId))
			{
				// The option is switched off for these two replacements so Word keeps the curly
				// quotes, then restored.
				var prevOption =
					range.Application.Options.AutoFormatAsYouTypeReplaceQuotes;
				range.Application.Options.AutoFormatAsYouTypeReplaceQuotes = false;
				_findExecute(range, '«'.ToString(), '“'.ToString());
				_findExecute(range, '»'.ToString(), '”'.ToString());
				range.Application.Options.AutoFormatAsYouTypeReplaceQuotes = prevOption;
			}
		}

		public string GetUndoLabel()
		{
			return Properties.Resources.AutoConformQuotesUndoLabel;
		}

		private static bool IsRangeContainsReplacebleChars(Range range, IEnumerable<char> replacebleChars)
		{
			var rangeText = range.Text;
			foreach (var c in replacebleChars)
			{
				if (rangeText.Contains(c))
				{
					return true;
				}
			}
			return false;
		}
	}
}
