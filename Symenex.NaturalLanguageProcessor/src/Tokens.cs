using System;
using System.Collections.Generic;
using Symenex.NaturalLanguageProcessor;
using Symenex.Common;
using System.Collections.Concurrent;

namespace Symenex.NaturalLanguageProcessor
{
    #region enums
    public enum DateMessageCategory
    {
        /// <summary>
        /// Categories for warnings raised about dates in text.
        /// </summary>
        None,
        // Typo/grammar 
        Typo,
        // Casing/pronoun issue.
        Case,
        // Example: 1901 is not a leap year, but it was stated that it was February 29, 1901
        OutOfRange,
        // Example:
        // it was stated that March 18th was the day of the wedding, but, March 18th was a Sunday,
        // and the wedding is stated to have taken place on a Tuesday in [sentence part with the error]
        Ambiguous,
        // Date is antiquated, and that may not be intended.
        Obsolete,
        // Examples: "creation date of January 12th, 1900 after the second day of the month, January ..."
        // "creation date of January 12th, 1900, after the 1st day of the month, January ..."
        // "creation date on it three different dates-- January 12th, February 15th, and March 18th."
        Conflicting,
        // Example: 12-36-1903
        Invalid,
        // Example: December 25th, 2016
        Redundant,
        // Questionable data is defined as something that is
        // inconsistent in usage, or is uncommon, or unusual.  It is more of a catch-all than a true error
        // Example: 10-13-17 (two-digit year is less common and may be ambiguous)
        Questionable
    }

    public enum EInPinCodeMap
    {
        Office = 0,
        Division = 1,
        Region = 2,
        Circle = 3,
        City = 4,
        District = 5,
        State = 6
    }

    /// <summary>
    /// Several names share values, so these flags can't be told apart after combining:
    /// StrongIfPrecededByAmpersand equals MayBePrecededByAmpersand and MayBePrecededByComma equals
    /// AlwaysStrong.
    /// </summary>
    [Flags]
    public enum IncorporatedFlag
    {
        None = 0,
        StrongIfPrecededByAmpersand = 1,
        MayBePrecededByAmpersand = 1,
        MayBePrecededByComma = 2,
        AlwaysStrong = 2
    }

    /// <summary>
    /// Not flags; values are single choices, so Tense (3) is not Plural combined with Possessive.
    /// </summary>
    public enum NaturalWordVariation
    {
        None = 0,
        Plural = 1,
        Possessive = 2,
        Tense = 3
    }

    public enum TokenMatch
    {
        None = 0,
        Partial = 1,
        Exact = 2
    }

    /// <summary>
    /// Bit flags that can be combined; All is 31, the sum of every other value, so it includes
    /// Other.
    /// </summary>
    [Flags]
    public enum TokenMatcherStartsWithFilter
    {
        None = 0,
        Letter = 1,
        Digit = 2,
        WhiteSpace = 4,
        Punctuation = 8,
        Other = 16,
        All = 31
    }

    #endregion

    /// <summary>
    /// Called when a dictionary tree sequence is found between startToken and endToken; returns a
    /// token to the caller.
    /// </summary>
    public delegate ISequentialToken DictionaryStringTreeSequenceFound(TokenLinkedList tokens, ISequentialToken startToken,
        ISequentialToken endToken, DictionaryStringTreeNode root, DictionaryStringTreeNode endingNode);

    /// <summary>
    /// May move currentToken forward through the ref parameter while finding the matching child
    /// node.
    /// </summary>
    public delegate DictionaryStringTreeNode DictionaryStringTreeSequenceHelpMatchChild(TokenLinkedList tokens,
        ref ISequentialToken currentToken, DictionaryStringTreeNode currentNode, string text);

    public delegate double TypoReplacementScore(string originalSentence, string replacementSentence,
        string originalWord, string replacementWord);

    public interface IDictionaryTreeNode<TKeyType, TNodeType>
        where TNodeType : class, IDictionaryTreeNode<TKeyType, TNodeType>
    {
        TNodeType Parent { get; set; }
        Dictionary<TKeyType, TNodeType> Children { get; set; }
        bool IsValidAsLeaf { get; set; }
        Guid Id { get; set; }
        int Count { get; set; }
    }

    public interface IMetaTokenize
    {
        void Begin(ISequentialTokenCollection collection);
        void End(ISequentialTokenCollection collection);
        char Peek(int relativeOffset = 0);
        ISequentialToken Create(int length);
        void Add(ISequentialTokenCollection collection, ISequentialToken token, bool isDiscardRecommended);
    }

    /// <summary>
    /// Names of strategies for choosing between overlapping tokens; the strings are compared by
    /// value, so renaming one changes which configuration entries match it.
    /// </summary>
    public static class WinStrategy
    {
        // Ex: the only (winner or competitor) acceptable is 270300
        public const string Suppressor = "Suppressor";
        // Ex: Suppressor acceptable is 2703 or 270300 (Longer)
        public const string LongerOrSuppressor = "LongerOrSuppressor";
        public const string SuppressorIfEquals = "SuppressorIfEquals";
        public const string SuppressorIfEqualsOrLonger = "SuppressorIfEqualsOrLonger";
        // Either Winner or Competitor is acceptable
        public const string LongerOrBoth = "LongerOrBoth";

        // if suppressor is number and target is correctly cased, and equal accept suppressor token
        public const string TargetIfEqualsAndSuppressorContainsCategoryOrLonger = "TargetIfEqualsAndSuppressorContainsCategoryOrLonger";

        // If target contains Number then retain both, else suppressor if equal or longer
        public const string BothIfTargetContainsCategoryElseSuppressorIfEqualsOrLonger = "BothIfTargetContainsCategoryElseSuppressorIfEqualsOrLonger";

        // If target contains Number then retain both, else suppressor longer, else competitor
        public const string BothIfTargetContainsCategoryElseLongerOrSuppressor = "BothIfTargetContainsCategoryElseLongerOrSuppressor";

        // Parts with addresses aren't merged with other addresses or parts.
        public const string LongerOrSuppressorIfNotMeetAsAddress = "LongerOrSuppressorIfNotMeetAsAddress";
    }
}
