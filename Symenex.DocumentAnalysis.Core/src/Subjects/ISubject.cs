using Symenex.NaturalLanguageProcessor;
using System;
using System.Collections.Generic;

namespace Symenex.DocumentAnalysis.Core.Subjects
{
    /// <summary>
    /// Contract for all subjects in a document opposed to document's instances of the subject.
    /// </summary>
    internal interface ISubject : IEquatable<ISubject>
    {
        /// <summary>
        /// LowestTokenId and FirstToken locate the subject in the document.
        /// </summary>
        IEnumerable<IToken> Tokens { get; }
        Int32 LowestTokenId { get; }

        /// <summary>
        /// Token form used when searching for the subject.
        /// </summary>
        IEnumerable<IToken> FindFormat { get; }

        IToken FirstToken { get; }
    }
}
