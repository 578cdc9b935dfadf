/*
 * A definition subject that pairs an abbreviation with its description and a token display format.
 * Through IAbbreviationQCProperties it also carries settable instance-form and LOA-inclusion
 * settings for quality checks.
 */
using Symenex.DocumentAnalysis.Core.Abbreviations.QualityCheck;
using Symenex.DocumentAnalysis.Core.Subjects;
using Symenex.NaturalLanguageProcessor;
using System;
using System.Collections.Generic;

namespace Symenex.DocumentAnalysis.Core.Abbreviations
{
    /// <summary>
    /// Contract for definitions found while analyzing a document.
    /// </summary>
    internal interface IAbbreviationDefinition : ISubject, IEquatable<ISubject>, IAbbreviationQCProperties
    {
        IAbbreviation Abbreviation { get; }

        IAbbreviationDescription Description { get; }

        IEnumerable<IToken> ResultDisplayFormat { get; }
    }
}
