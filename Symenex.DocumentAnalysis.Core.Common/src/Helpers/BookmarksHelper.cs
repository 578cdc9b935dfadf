/*
 * Converts bookmark names to and from a form that begins with SymenexPrefix, passing everything
 * after the first character through one shared string encryptor in each direction.
 */
using Symenex.Common;
using System;

namespace Symenex.DocumentAnalysis.Core.Common.Helpers
{
    public class BookmarksHelper : IBookmarksHelper
    {
        public const string SymenexPrefix = "_9k";
        public const string TocPrefix = "_toc";

        private readonly StringObfuscator _obfuscator = new StringObfuscator();

        public string Encrypt( string text)
        {
            if (string.IsNullOrEmpty(text))
                return text;

            // The first character is discarded, and Decrypt always restores it as '_'; for example
            // "_ab" encrypts only "ab".
            var encrypted = $"{SymenexPrefix}{_obfuscator.Encrypt(text.Substring(1))}";

            if (encrypted.Length > 40)
                encrypted = encrypted.Substring(0, 40);

            return encrypted;
        }

        public string Decrypt(string text)
        {
            if (string.IsNullOrEmpty(text) || !text.StartsWith(SymenexPrefix))
                return text;

            return $"_{_obfuscator.Decrypt(text.Substring(SymenexPrefix.Length))}";
        }
    }
}
