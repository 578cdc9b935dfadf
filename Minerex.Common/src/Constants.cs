namespace Minerex.Common
{
    /// <summary>Shared constants of the Minerex code.</summary>
    public static class Constants
    {
        /// <summary>The placeholder in message templates that the citation replaces.</summary>
        public const string CITE = "%CITE%";
        public const string STRING_EMPTY = "";
        public const char CHAR_NULL = '\0';
        /// <summary>The stand-in character for removed characters ('¬').</summary>
        public const char CHAR_SPECIAL_NULL = '\u00AC';
        /// <summary>The answer of a search that found nothing.</summary>
        public const int RET_NOT_FOUND = -1;

        public static class NUMERIC
        {
            public const int ZERO = 0;
            public const int ONE = 1;
            public const int TWO = 2;
        }
    }
}
