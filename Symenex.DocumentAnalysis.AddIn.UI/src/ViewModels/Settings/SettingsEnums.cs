/*
 * Settings options for definition formatting and for term-editing actions. Several members carry a
 * StringValue attribute whose text differs from the member name, such as Curly with "CurlyBraces"
 * and Singular with "Single". Code that reads the attribute sees those texts, not the names.
 */
using Symenex.Common;

namespace Symenex.DocumentAnalysis.AddIn.UI.ViewModels.Settings
{
    public enum DefinitionFormatBrackets
    {
        /// <summary>
        /// None and DefaultNotUsed carry no StringValue, unlike the other bracket options.
        /// </summary>
        None,
        [StringValue("CurlyBraces")]
        Curly,
        [StringValue("SquareBrackets")]
        Square,
        [StringValue("Parenthesis")]
        Parenthesis,
        [StringValue("Chevron")]
        Chevrons,
        DefaultNotUsed
    }

    public enum DefinitionFormatCapitalization
    {
        /// <summary>
        /// This None carries "LowerCase", unlike the None members of the bracket and quote enums,
        /// which have no attribute.
        /// </summary>
        [StringValue("LowerCase")]
        None,
        [StringValue("Capitalized")]
        First,
        [StringValue("UpperCase")]
        Full
    }

    public enum DefinitionFormatQuotes
    {
        None,
        [StringValue("Double")]
        Double,
        [StringValue("Single")]
        Singular,
        DefaultNotUsed
    }

    public enum SettingsTermEditActions
    {
        All,
        OnlyIgnore,
        OnlyRecognize
    }
}
