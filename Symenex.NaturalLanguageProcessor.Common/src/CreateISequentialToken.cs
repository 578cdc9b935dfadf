namespace Symenex.NaturalLanguageProcessor
{
    /// <summary>
    /// Function delegate for creating a new token.
    /// </summary>
    /// <returns>Returns a newly created sequential token, filled with default values.</returns>
    public delegate ISequentialToken CreateISequentialToken();
}
