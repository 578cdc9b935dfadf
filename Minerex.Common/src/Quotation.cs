using System;
using System.Runtime.Serialization;
using Minerex.Common.Data;

namespace Minerex.Common
{
    /// <summary>
    /// A quotation found in the document: its text, the document range holding it (a Word range,
    /// kept untyped so this library needs no Word reference), the user's cite and the alternate
    /// cite, with the check's results.
    /// </summary>
    [DataContract]
    public class Quotation
    {
        public enum QuoteTypeEnum
        {
            IsFullQuote,
            IsPartialxlink,
            IsBlockQuote
        }

        public Quotation(string userQuote, dynamic quoteRange, dynamic cite, dynamic alternateCite)
        {
            this.userQuote = userQuote;
            this.quoteRange = quoteRange;
            this.cite = cite;
            this.alternateCite = alternateCite;
        }

        [DataMember] public string userQuote;
        public dynamic quoteRange;
        public dynamic cite;
        public dynamic alternateCite;
        [DataMember] public QuoteTypeEnum quoteType;
        /// <summary>The Levenshtein cost of the best match in the cited document.</summary>
        [DataMember] public int levCost;
        [DataMember] public string fullCaseText;
        [DataMember] public string caseTextForQuote;
        [DataMember] public bool ForwardSearchDuplicate;
        /// <summary>The cite the quote is checked against, as written in the document.</summary>
        [DataMember] public string citation;
        /// <summary>The source text the quote should read, as the check found it.</summary>
        [DataMember] public string suggestedQuote;
        public bool isManaged;
    }

    /// <summary>The partial text result of abstracting a large Word document.</summary>
    public class LargeDocumentWordAbstractResult
    {
        public string Text { get; set; }
        public bool IsComplete { get; set; }
    }
}
