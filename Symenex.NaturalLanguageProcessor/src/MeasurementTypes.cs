namespace Symenex.NaturalLanguageProcessor
{
    /// <summary>
    /// The results of MicroDictionaries.IsUnit, which counts the words of the unit it found:
    /// NotFound when there is none, Length (1) for a one-word unit; above Length the following
    /// word belongs to the unit too.
    /// </summary>
    public static class MeasurementTypes
    {
        public const int NotFound = 0;
        public const int Length = 1;
    }
}
