namespace Symenex.DocumentAnalysis.Core.Abbreviations.Instances
{
    /// <summary>
    /// Contract for algorithms that find instances of abbreviation descriptions in a document.
    /// </summary>
    internal interface IDescriptionInstanceFinder
        : IBaseAbbreviationsInstanceFinder<IAbbreviationDescription, IAbbreviationDescriptionInstance, IDescriptionInstanceCollection>
    {
    }
}
