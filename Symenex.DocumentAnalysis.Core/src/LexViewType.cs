namespace Symenex.DocumentAnalysis.Core
{
    /// <summary> Enumeration of the types of LEX file which can be loaded. </summary>
    public enum LexViewType
    {
        /// <summary> The base form of a LEX file, looks in every column for abbreviations and definitions. </summary>
        Base,
        /// <summary> The singular and plural form of a LEX file, only looks to certain columns for abbreviations and descriptions</summary>
        SingularOrPlural
    }
}
