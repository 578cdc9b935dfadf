namespace Symenex.NaturalLanguageProcessor
{
    /// <summary>
    /// The codes NaturalWordHelper.GetFormOfPossessive returns.
    /// </summary>
    public static class FormOfPossessive
    {
        public const int None = 0;
    }
}
