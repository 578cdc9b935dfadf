/*
 * Represents one occurrence in the text where a defined abbreviation is used together with its
 * description, built from an abbreviation part and a description part. At construction it stamps
 * every token of both parts with a category, leaving inline comment tokens untagged, so that other
 * finders can recognise or skip these tokens.
 */
namespace Symenex.DocumentAnalysis.Core.Abbreviations.Instances
{
    using Symenex.NaturalLanguageProcessor;

    using Symenex.DocumentAnalysis.Core.Subjects;
    internal class DefinitionUsageInstance : InlineAbbreviationDefinition, IDefinitionUsageInstance
    {
        /// <summary>
        /// Formatting is checked over the instance's own tokens rather than over the base
        /// definition's.
        /// </summary>
        public override System.Collections.Generic.IEnumerable<IToken> FindFormat => Tokens;

        public InconsistencyKind Inconsistencies { get; set; }

        public bool IsInTable => SubjectTokens.IsInTable;

        public DefinitionUsageInstance(IAbbreviation abbreviation, IAbbreviationDescription description, string categoryToApply = "AbbreviationDefinitionUsageInstance")
            : base(abbreviation, description)
        {
            // A null or empty category turns the tagging off; null parts or null token lists are
            // simply skipped.
            if (!string.IsNullOrEmpty(categoryToApply))
            {
                if (abbreviation?.Tokens != null)
                {
                    foreach (var abbreviationToken in abbreviation.Tokens)
                    {
                        if (!abbreviationToken.HasCategory("InlineAbbreviationComment")) { abbreviationToken.AddCategories(categoryToApply); }
                    }
                }
                if (description?.Tokens != null)
                {
                    foreach (var descriptionToken in description.Tokens)
                    {
                        if (!descriptionToken.HasCategory("InlineAbbreviationComment")) { descriptionToken.AddCategories(categoryToApply); }
                    }
                }
            }
        }
    }
}
