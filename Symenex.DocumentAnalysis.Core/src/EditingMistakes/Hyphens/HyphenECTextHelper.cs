using Symenex.DocumentAnalysis.Core.Properties;
using Symenex.NaturalLanguageProcessor;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Symenex.DocumentAnalysis.Core.EditingMistakes.Hyphens
{
	/// <summary>
	/// This static class helps build messages for the hyphen check
	/// </summary>
	class HyphenECTextHelper
	{
		/// <summary>
		/// Categories with a fixed title format take priority over the caller's title text.
		/// </summary>
		private static readonly Dictionary<HyphenatedTokenCategory, string> TitleFormats = new Dictionary<HyphenatedTokenCategory, string>
		{
			{HyphenatedTokenCategory.Fraction, Resources.HyphenationECFractionTitle},
			{HyphenatedTokenCategory.Number, Resources.HyphenationECNumberTitle},
			{HyphenatedTokenCategory.Direction, Resources.HyphenationECDirectionTitle}
		};

		/// <summary>
		/// A phrase category missing from this table yields an empty message.
		/// </summary>
		private static readonly Dictionary<HyphenatedTokenCategory, string> TextInserts = new Dictionary<HyphenatedTokenCategory, string>
		{
			{HyphenatedTokenCategory.DocumentHyphenation, Resources.HyphenationECPhraseInsert},
			{HyphenatedTokenCategory.Prefix, Resources.HyphenationECPrefixInsert},
			{HyphenatedTokenCategory.Fraction, Resources.HyphenationECFractionInsert},
			{HyphenatedTokenCategory.Number, Resources.HyphenationECNumberInsert},
			{HyphenatedTokenCategory.Direction, Resources.HyphenationECDirectionInsert}
		};

		private static readonly Dictionary<InstanceCategory, string> MessageFormats = new Dictionary<InstanceCategory, string>
		{
			{InstanceCategory.Space, Resources.HyphenationECMoreSpaces},
			{InstanceCategory.Hyphen, Resources.HyphenationECMoreHyphens},
			{InstanceCategory.Compound, Resources.HyphenationECMoreCompound}
		};

		/// <summary>
		/// Builds the text.
		/// </summary>
		/// <param name="category">The category.</param>
		/// <param name="titleText">The title text.</param>
		/// <param name="instances">The instances.</param>
		public static string BuildText(HyphenatedTokenCategory category, string titleText, IEnumerable<IEnumerable<IToken>> instances, bool multipleUniqueTexts)
		{
			if (!instances.Any())
				return "";
			// When all instances read the same, that phrase itself becomes the title.
			if(!multipleUniqueTexts)
				return TokenHelper.GetCombinedText(instances.First());

			return BuildText(category, titleText, true);
		}

		/// <summary>
		/// Builds the text.
		/// </summary>
		/// <param name="category">The category.</param>
		/// <param name="titleText">The title text.</param>
		/// <param name="multipleUniqueTexts">if set to <c>true</c> [multiple unique texts].</param>
		public static string BuildText(HyphenatedTokenCategory category, string titleText, bool multipleUniqueTexts)
		{
			string longText = "";
			var mutlipleText = multipleUniqueTexts ? Resources.HyphenationECMultipleIssueInsert : "";
			// The format receives the multiple-issue insert, or an empty string, as its only
			// argument. Trim removes spacing left by an empty insert.
			if (TitleFormats.TryGetValue(category, out longText))
				return string.Format(longText, mutlipleText).Trim();
			if (!string.IsNullOrEmpty(titleText))
				return string.Format("{0} {1}", titleText, mutlipleText).Trim();
			return "";
		}

		/// <summary>
		/// Builds the message.
		/// </summary>
		/// <param name="instanceType">Type of the instance.</param>
		/// <param name="phraseType">Type of the phrase.</param>
		/// <param name="multipleMostCommon">if set to <c>true</c> [multiple most common].</param>
		public static string BuildMessage(InstanceCategory instanceType, HyphenatedTokenCategory phraseType, bool multipleMostCommon = false)
		{
			string phraseTypeText;
			// A tie uses the "equal formats" message and ignores which category happened to sort
			// last.
			if (multipleMostCommon && TextInserts.TryGetValue(phraseType, out phraseTypeText))
				return string.Format(Resources.HyphenationECMultipleEqualFormats, phraseTypeText);

			string format;
			// Both the instance format and the phrase insert must exist, or the message is empty.
			if (MessageFormats.TryGetValue(instanceType, out format) &&
				TextInserts.TryGetValue(phraseType, out phraseTypeText))
				return string.Format(format, phraseTypeText);
			return "";
		}
	}
}
