using Symenex.DocumentAnalysis.Core.Subjects;
using Symenex.NaturalLanguageProcessor;
using System;

namespace Symenex.DocumentAnalysis.Core.ImproperPhrases
{
    /// <summary>
    /// Contract for phrases found while analyzing a document.
    /// </summary>
    internal interface IPhrase : ISubject, IEquatable<ISubject>
    {
        /// <summary>
        /// False marks an improper phrase.
        /// </summary>
        Boolean IsProper { get; }
    }
}
