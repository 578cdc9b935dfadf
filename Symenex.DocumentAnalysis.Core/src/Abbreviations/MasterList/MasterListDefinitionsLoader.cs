/*
 * Turns master-list abbreviation entries into abbreviation definitions through the injected
 * aggregator. It then sets each definition's instance-form and LOA rules from the entry's strings.
 * The abbreviated and expanded forms are parsed as paragraph XML and tokenized before being
 * offered to the aggregator. The rule strings go through TryParse and then the static enum
 * converters on MasterListDataStoreAgent.
 */
using System;
using System.Collections.Generic;
using Symenex.DocumentAnalysis.Core.Abbreviations.QualityCheck;
using Symenex.NaturalLanguageProcessor;
using Symenex.DocumentAnalysis.Core.Common;
using static Symenex.DocumentAnalysis.Core.Common.Helpers.WordML;

namespace Symenex.DocumentAnalysis.Core.Abbreviations.MasterList
{
	internal class MasterListDefinitionsLoader : IMasterListDefinitionsLoader
	{
		internal MasterListDefinitionsLoader(IAbbreviationDefinitionAggregator definitionAggregator)
		{
			if (definitionAggregator == null)
			{
				throw new ArgumentNullException(nameof(definitionAggregator));
			}
			AbbreviationDefinitionAggregator = definitionAggregator;
		}

		private IAbbreviationDefinitionAggregator AbbreviationDefinitionAggregator { get; set; }

		/// <summary>
		/// When a results collection is given, each non-null TokenResult is appended. With null
		/// results the entries are still loaded but their outcomes are dropped. A null definitions
		/// collection does nothing.
		/// </summary>
		public void LoadDefinitions(ICollection<MasterListValueSetting> definitions, ICollection<TokenResult> loadDefinitionsResults)
		{
			if (definitions != null)
			{
				if (loadDefinitionsResults != null)
				{
					foreach (var definition in definitions)
					{
						var result = LoadDefinition(definition) as TokenResult;
						if (result != null)
						{
							loadDefinitionsResults.Add(result);
						}
					}
				}
				else
				{
					foreach (var definition in definitions)
					{
						LoadDefinition(definition);
					}
				}
			}
		}

		/// <summary>
		/// Returns null for a null entry or when either form does not yield a paragraph.
		/// </summary>
		private ITokenResult LoadDefinition(MasterListValueSetting masterListDefinition)
		{
			if (masterListDefinition != null)
			{
				var abbreviatedFormParagraph = Paragraph.FromXml(masterListDefinition.AbbreviatedForm);
				var expandedFormParagraph = Paragraph.FromXml(masterListDefinition.ExpandedForm);
				if (abbreviatedFormParagraph != null && expandedFormParagraph != null)
				{
					var abbreviatedFormTokens = abbreviatedFormParagraph.ToTokens();
					var expandedFormTokens = expandedFormParagraph.ToTokens();
					IAbbreviationDefinition abbreviationDefinition;
					var result = AbbreviationDefinitionAggregator.TryAddAbbreviationDefinition(abbreviatedFormTokens, expandedFormTokens, out abbreviationDefinition);
					// The rules are applied whenever the aggregator hands back a definition,
					// whatever result it reports.
					if (abbreviationDefinition != null)
					{
						abbreviationDefinition.InstanceForm = MasterListDataStoreAgent.ConvertToQualityCheckEnum(TryParse<EExpandRule>(masterListDefinition.ExpandRule));
						abbreviationDefinition.LoaInclusion = MasterListDataStoreAgent.ConvertToQualityCheckEnum(TryParse<ELoaRule>(masterListDefinition.LoaRule));
					}
					return result;
				}
			}
			return null;
		}

		/// <summary>
		/// Falls back to default(TEnum) when the string doesn't parse or parses to an undefined
		/// number, e.g. "7" for an enum without a member 7. That default then goes through
		/// ConvertToQualityCheckEnum like any parsed value.
		/// </summary>
		private static TEnum TryParse<TEnum>(string value) where TEnum : struct
		{
			TEnum enumOut;
			if (Enum.TryParse(value, out enumOut) && Enum.IsDefined(typeof(TEnum), enumOut))
			{
				return enumOut;
			}
			return default(TEnum);
		}
	}
}
