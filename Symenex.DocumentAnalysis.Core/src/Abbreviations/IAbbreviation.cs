using Symenex.DocumentAnalysis.Core.Subjects;
using System;

namespace Symenex.DocumentAnalysis.Core.Abbreviations
{
    /// <summary>
    /// Contract for the abbreviation side of a definition, such as "FN" in "Full Name (FN)".
    /// </summary>
    internal interface IAbbreviation : ISubject, IEquatable<IAbbreviation>
    {
    }
}
