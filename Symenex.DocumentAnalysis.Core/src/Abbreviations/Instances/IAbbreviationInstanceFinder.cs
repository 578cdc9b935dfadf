namespace Symenex.DocumentAnalysis.Core.Abbreviations.Instances
{
    /// <summary>
    /// Contract for algorithms that find instances of abbreviations in a document.
    /// </summary>
    internal interface IAbbreviationInstanceFinder
        : IBaseAbbreviationsInstanceFinder<IAbbreviation, IAbbreviationInstance, IAbbreviationInstanceCollection>
    {
    }
}
