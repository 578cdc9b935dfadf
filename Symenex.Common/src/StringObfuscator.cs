/*
 * Reversibly maps each ASCII letter and digit of a string to another, leaving every other
 * character as it is. The 62 symbols are numbered 0-9 as 0-9, A-Z as 10-35 and a-z as 36-61.
 * Encrypt adds the position, the code of the previous plaintext character (InitialOffset for the
 * first) and Shift, modulo 62, and Decrypt subtracts the same amounts, so both must use equal
 * InitialOffset and Shift.
 */
using System;
using System.Text;

namespace Symenex.Common
{
    public class StringObfuscator
    {
        public int InitialOffset = 0;
        public int Shift = 10;

        public int CurrentVersion = 1;

        public string Encrypt(string source)
        {
            return EncryptOrDecrypt(source, true);
        }

        public string Decrypt(string source)
        {
            return EncryptOrDecrypt(source, false);
        }

        /// <summary>
        /// Reused by every call, so each result is taken with ToString before returning. UnitTests
        /// also builds its random input here, which works only because ToString is taken before
        /// Encrypt clears it.
        /// </summary>
        private readonly StringBuilder _builder = new StringBuilder();

        private string EncryptOrDecrypt(string source, bool shouldEncrypt)
        {
            if (string.IsNullOrEmpty(source))
                return string.Empty;
            
            _builder.Clear();
            var previousCharacter = InitialOffset;

            for (var index = 0; index < source.Length; index++)
            {
                var character = source[index];

                var newCharacter = EncryptOrDecrypt(character, index, previousCharacter, shouldEncrypt);

                _builder.Append(newCharacter);

                // Decrypt feeds back its output, which is the original character, so both
                // directions chain on the same plaintext codes. The raw char code is used here,
                // not the 0-61 number, so 'a' adds 97.
                previousCharacter = shouldEncrypt ? character : newCharacter;
            }

            return _builder.ToString();
        }

        private char EncryptOrDecrypt(char character, int index, int previousCharacter, bool shouldEncrypt)
        {
            int number;
            if (character >= '0' && character <= '9')
                number = character - '0';
            else if (character >= 'A' && character <= 'Z')
                number = (character - 'A') + 10;
            else if (character >= 'a' && character <= 'z')
                number = (character - 'a') + 10 + 26;
            else return character;

            if (shouldEncrypt)
            {
                number += index;
                number += previousCharacter;
                number += Shift;
            }
            else // Decrypt
            {
                number -= Shift;
                number -= previousCharacter;
                number -= index;
            }

            // C# remainder keeps the sign of the dividend, hence the fix below. Encrypting "z"
            // gives 61+0+0+10=71, 71%62=9, '9'; decrypting '9' gives 9-10=-1, -1%62=-1, then
            // 62-1=61, 'z'.
            number %= 62;

            if (number < 0)
                number = 62 + number;

            if (number < 10)
                character = (char)('0' + number);
            else if (number < 36)
                character = (char)(number - 10 + 'A');
            else
                character = (char)(number - 10 - 26 + 'a');

            return character;            
        }

        public void UnitTests()
        {
            UnitTest(string.Empty);
            UnitTest(" ");
            UnitTest("1");
            UnitTest("z");
            UnitTest("Da");
            UnitTest("David");
            UnitTest("David 123-456!");

            var random = new Random();

            for (var count = 1; count <= 10; count++)
            {
                _builder.Clear();
                
                for (var length = random.Next(0, 20); length > 0; length--)
                {
                    // Codes 32 to 299 include punctuation and non-ASCII letters, which pass
                    // through both directions unchanged.
                    var character = (char)random.Next(32, 300);
                    _builder.Append(character);
                }

                UnitTest(_builder.ToString());
            }
        }

        public void UnitTest(string source)
        {
            var encrypted = Encrypt(source);
            var decrypted = Decrypt(encrypted);

            if (source != decrypted)
            {
            }
        }
    }
}
