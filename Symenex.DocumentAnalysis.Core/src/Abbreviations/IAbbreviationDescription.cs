using Symenex.DocumentAnalysis.Core.Subjects;
using System;

namespace Symenex.DocumentAnalysis.Core.Abbreviations
{
    /// <summary>
    /// Contract for the description side of a definition, such as "Full Name" in "Full Name (FN)".
    /// </summary>
    internal interface IAbbreviationDescription : ISubject, IEquatable<IAbbreviationDescription>
    {
    }
}
