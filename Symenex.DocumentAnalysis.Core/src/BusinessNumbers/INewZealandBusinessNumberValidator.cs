using System;

namespace Symenex.DocumentAnalysis.Core.BusinessNumbers
{
    /// <summary>
    /// Contract for algorithms that validate New Zealand Business Numbers.
    /// </summary>
    internal interface INewZealandBusinessNumberValidator
    {
        /// <summary>
        /// Takes the number as a raw string.
        /// </summary>
        Boolean Validate(String nzbn);
    }
}
