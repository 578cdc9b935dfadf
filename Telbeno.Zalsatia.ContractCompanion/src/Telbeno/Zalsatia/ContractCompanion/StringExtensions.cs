namespace Telbeno.Zalsatia.ContractCompanion
{
    /// <summary>
    /// The Contract Companion product key is kept obfuscated in the configuration; Symenex.Common's
    /// StringObfuscator turns it back (an empty value stays empty, and the key check then refuses it).
    /// </summary>
    internal static class StringExtensions
    {
        internal static string Decrypt(this string value) => new Symenex.Common.StringObfuscator().Decrypt(value);
    }
}
