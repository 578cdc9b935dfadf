using Symenex.DocumentAnalysis.Core.Common;
using Symenex.DocumentAnalysis.Core.Helpers;
using Symenex.NaturalLanguageProcessor;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace Symenex.DocumentAnalysis.Core.EditingMistakes.Hyphens
{
    /// <summary>
    /// This class helps build the token result for hyphenation more easily.
    /// </summary>
    internal class HyphenationECResultBuilder
    {
        /// <summary>
        /// Each form of the phrase (spaced, hyphenated, closed) collects its occurrences here.
        /// </summary>
        public Dictionary<InstanceCategory, HashSet<IEnumerable<IToken>>> Instances = new Dictionary<InstanceCategory, HashSet<IEnumerable<IToken>>>
		{
			{InstanceCategory.Space, new HashSet<IEnumerable<IToken>>()},
			{InstanceCategory.Hyphen, new HashSet<IEnumerable<IToken>>()},
			{InstanceCategory.Compound, new HashSet<IEnumerable<IToken>>()}
		};

	    /// <summary>
	    /// These are the separators written into a fix when it unifies on each category.
	    /// </summary>
	    private Dictionary<InstanceCategory, string> Replacements = new Dictionary<InstanceCategory, String>
	    {
		    {InstanceCategory.Space , " "},
			{InstanceCategory.Hyphen, "-"},
			{InstanceCategory.Compound, ""}
	    };

		HyphenatedTokenCategory Category;
		string TitleText;
		bool _multipleUniqueTextsInAllInstances = false;
		string hyphenationInconsistencyGroup = MicroEngineGroupNames.GroupsByGroup[EGroupName.EditingMistakesHyphenation].GroupNameId;

		/// <summary>
		/// Initializes a new instance of the <see cref="HyphenationECResultBuilder"/> class.
		/// </summary>
		/// <param name="category">The category.</param>
		/// <param name="titleText">The title text.</param>
		public HyphenationECResultBuilder(HyphenatedTokenCategory category, string titleText = "")
		{
			Category = category;
			TitleText = titleText;
			NavigationInstances = new List<IEnumerable<IToken>>();
			AllInstances = new List<IEnumerable<IToken>>();
		}

		/// <summary>
		/// Gets the navigation instances.
		/// </summary>
		public List<IEnumerable<IToken>> NavigationInstances { get; private set; }

		/// <summary>
		/// Gets all instances.
		/// </summary>
		public List<IEnumerable<IToken>> AllInstances { get; private set; }

		/// <summary>
		/// Gets a value indicating whether [multiple unique texts].
		/// </summary>
		/// <value>
		///   <c>true</c> if [multiple unique texts]; otherwise, <c>false</c>.
		/// </value>
		public bool MultipleUniqueTexts { get { return _multipleUniqueTextsInAllInstances; } }

		/// <summary>
		/// Gets the result.
		/// </summary>
		public TokenResult GetResult()
		{
			string simpleCheck;
			bool singleUndercountedUseCheck;
			string undercountedSimpleProbe;

			// order categories so we unify on the group with more instances
			var ordered = Instances.OrderBy(pair => pair.Value.Count());
			var firstCategory = ordered.Last().Key;
			var firstCategoryCount = ordered.Last().Value.Count();
			var usedCategoryCount = 0;

			bool multipleMostCommon = false;
			simpleCheck = "";

			singleUndercountedUseCheck = false;
			undercountedSimpleProbe = "";

			foreach (var pair in ordered)
			{
				if (pair.Value.Any())
				{
					usedCategoryCount++;
				}
				// Once set, the tie flag stays true for every later category, so those categories
				// also go to navigation.
				if (pair.Key != firstCategory && pair.Value.Count == firstCategoryCount)
				{
					multipleMostCommon = true;
				}

				// Navigation lists only the minority forms, or every form when there is a tie.
				if (pair.Key != firstCategory || multipleMostCommon)
				{
					NavigationInstances.AddRange(pair.Value);
					foreach (var value in pair.Value)
					{
						// singleUndercountedUseCheck becomes true only if the navigated instances
						// differ after normalization. That flag chooses between showing the phrase
						// itself and showing a generic title.
						CheckForMultipleUniqueTexts(value, ref singleUndercountedUseCheck, ref simpleCheck);
					}
				}
				AllInstances.AddRange(pair.Value);
				foreach (var value in pair.Value)
				{
					CheckForMultipleUniqueTexts(value, ref _multipleUniqueTextsInAllInstances, ref undercountedSimpleProbe);
				}
			}
			// If fewer than two categories occur, the phrase is written one way throughout and no
			// warning is produced.
			if (usedCategoryCount < 2)
				return null;

			var result = new TokenResult(new List<IToken>(), hyphenationInconsistencyGroup, "", "", TokenResultSeverity.Error);

			foreach (var pair in Instances)
				foreach (var tokenSet in pair.Value)
			{
				// With a tie there is no majority form to unify on, so instances are listed
				// without a fix.
				if(multipleMostCommon)
				{
					result.AddToTextSources(tokenSet.ToList());
					continue;
				}
				if (pair.Key != firstCategory)
				{
					result.AddToTextSources(tokenSet.ToList());
					var currentPhrase = result.TextSources.Last();
					var magicText = MakeReplacementText(tokenSet, pair.Key, firstCategory);
					// The fix replaces the phrase at markup index 0 with the majority form.
					currentPhrase.FixMarkups = new Dictionary<int, string> { { 0, magicText } };
				}
			}

			result.Message = HyphenECTextHelper.BuildMessage(firstCategory, this.Category, multipleMostCommon);
			result.Text = HyphenECTextHelper.BuildText(this.Category, TitleText, NavigationInstances, singleUndercountedUseCheck);

			return result;
		}

		/// <summary>
		/// Checks for multiple unique texts.
		/// </summary>
		/// <param name="instance">The instance.</param>
		/// <param name="multipleFound">if set to <c>true</c> [multiple found].</param>
		/// <param name="simpleForm">The simple form.</param>
		private void CheckForMultipleUniqueTexts(IEnumerable<IToken> instance, ref bool multipleFound, ref string simpleForm)
		{
			if(multipleFound)
			{
				return;
			}
			string compound = TokenHelper.GetCombinedText(instance);
			// Hyphens become spaces and the text is lowercased and singularized. So "Well-known"
			// and "well knowns" reduce to the same simple form, and only real wording differences
			// set the flag.
			compound = compound.Replace('-', ' ');
			compound = compound.ToLower();
			compound = new PluralPossessiveHelper(compound).First();
			// The first instance only seeds the comparison text.
			if(simpleForm == "")
			{
				simpleForm = compound;
				return;
			}
			if (compound != simpleForm)
			{
				multipleFound = true;
			}
		}

		/// <summary>
		/// Makes the replacement text.
		/// </summary>
		/// <param name="tokens">The tokens.</param>
		/// <param name="currentCategory">The current category.</param>
		/// <param name="newCategory">The new category.</param>
		/// <returns></returns>
		public String MakeReplacementText(IEnumerable<IToken> tokens, InstanceCategory currentCategory, InstanceCategory newCategory)
		{
			StringBuilder text = new StringBuilder();
			text.Append(TokenHelper.GetCombinedText(tokens));
			var replacementText = Replacements[newCategory];
			if(currentCategory == InstanceCategory.Compound)
			{
				// A closed compound is split only when it starts with "north" or "south", after
				// their five letters. For example, "northeast" to a hyphen gives "north-east".
				// Other closed compounds come back unchanged.
				if (text.ToString().ToLower().StartsWith("north") || text.ToString().ToLower().StartsWith("south"))
				{
					text.Insert(5, replacementText);
				}
			}
			else
			{
				// Spaced and hyphenated forms swap every separator, so "north east" becomes
				// "northeast" when unifying on Compound.
				text.Replace(" ", replacementText).Replace("-", replacementText);
			}
			return text.ToString();
		}
	}
}
