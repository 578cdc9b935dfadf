/*
 * Pairs an abbreviation with the user's ExpandRule and LoaRule choices and a flag marking it for
 * removal.
 */
using Symenex.DocumentAnalysis.AddIn.UI.Api;
using Symenex.DocumentAnalysis.Core.Common;

namespace Symenex.DocumentAnalysis.AddIn.UI.Abbreviations
{
	public class AbbreviationDefinition
	{
		// An abbreviation 
		public Abbreviation Abbreviation { get; }

		// Options chosen by the user
		public ELoaRule LoaRule { get; set; }
		public EExpandRule ExpandRule { get; set; }

		// Is this abbreviation currently marked for removal?
		public bool Removed { get; set; }

		public AbbreviationDefinition(Abbreviation abbreviation, EExpandRule expandRule = 0, ELoaRule loaRule = 0, bool removed = false)
		{
			Abbreviation = abbreviation;
			ExpandRule = expandRule;
			LoaRule = loaRule;
			Removed = removed;
		}

		/// <summary>
		/// Copies the rule choices and shares the same Abbreviation instance; Removed is not
		/// copied, so the copy starts with it false.
		/// </summary>
		public AbbreviationDefinition(AbbreviationDefinition otherDefinition)
		{
			Abbreviation = otherDefinition.Abbreviation;
			ExpandRule = otherDefinition.ExpandRule;
			LoaRule = otherDefinition.LoaRule;
		}
	}
}
