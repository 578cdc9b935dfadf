/*
 * Two enums for abbreviations: which form of an entry is meant (abbreviation, description or
 * definition), and how an insert attempt ended.
 */
namespace Symenex.DocumentAnalysis.AddIn.UI.Abbreviations
{
    public enum AbbreviationForm
    {
        Abbreviation,
        Description,
        Definition
    }

    public enum InsertResult
    {
        BadLocation,
        DescriptionEmpty,
        DescriptionUnknown,
        Success
    }
}
