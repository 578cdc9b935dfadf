/*
 * Declares string-to-string Encrypt and Decrypt operations for implementers to supply.
 */
namespace Symenex.DocumentAnalysis.Core.Common
{
    public interface IBookmarksHelper
    {
        string Encrypt(string text);

        string Decrypt(string text);
    }
}
