/*
 * Hashes a string with SHA-256 over its UTF-8 bytes and returns the 32-byte digest as 64 uppercase
 * hexadecimal characters.
 */
using System.Security.Cryptography;
using System.Text;

namespace Symenex.Common {

  public class CryptoHelper {

    //-----------------------------------------------------------------------------------------------

    public static string HashSha256(string stringToHash) {
      byte[] bytes = SHA256.Create().ComputeHash(Encoding.UTF8.GetBytes(stringToHash));
      StringBuilder builder = new StringBuilder();
      // Each byte becomes two uppercase digits through "X2", so 10 gives "0A" and the output
      // length stays fixed.
      foreach (byte b in bytes)
        builder.Append(b.ToString("X2"));
      return builder.ToString();
    }

    //-----------------------------------------------------------------------------------------------

  }

}
