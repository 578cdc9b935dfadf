namespace Symenex.DocumentAnalysis.Core.Common
{
    /// <summary>
    /// Selects which part of an entry a list is built from.
    /// </summary>
    public enum EValueToList
    {
        Key,
        Value,
        Code,
        Symbol,
        Name,
        AllCategoryValues,
        Append,
        DelimitedValue,
        First,
        FirstWordOfValue,
        GroupNameId,
        Last,
        LastWordOfValue,
        List,
        No,
        NoList,
        Second,
        SingleValue,
        Split,
        Values,
        Yes,
        // MatcherBase's default: triggers are built from the entries' keys, as with Key.
        None = Key
    }
}
